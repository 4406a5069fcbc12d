/*
 * Describes a custodial template lookup that holds only a code and a description. Its attributes
 * name the feed category, class, feed name, prefix and primary-key field cdtp_pk.
 */
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("CDCustodialBusinessObjects")]
    [MIVATIXFeedClass("CDTemplate")]
    [MIVATIXFeedName("f_cdTemplate")]
    [MIVATIXPrefix("Cdtp")]
    [MIVATIXPrimaryKeyFeedName("cdtp_pk")]
    public class MIVATIXCustodialTemplate : MIVATIXBusinessObject
    {
        #region column names
        [MIVATIXFeedName("cdtp_code")]
        public string CdtpCode { get; set; }
        
        [MIVATIXFeedName("cdtp_description")]
        public string CdtpDescription { get; set; }
        #endregion
    }
}
