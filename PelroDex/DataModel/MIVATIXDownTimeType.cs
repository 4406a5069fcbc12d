/*
 * Describes a downtime type lookup with a code, a description, a failure-time flag and an active
 * flag that defaults to true.
 */
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("DownTimeType")]
    [MIVATIXFeedName("f_downtimeType")]
    [MIVATIXPrefix("Dt")]
    [MIVATIXItemTypeId(55)]
    [MIVATIXPrimaryKeyFeedName("dt_pk")]
    public class MIVATIXDownTimeType : MIVATIXBusinessObject
    {
        #region column names
        [MIVATIXFeedName("dt_code")]
        public string DtCode { get; set; }
        
        [MIVATIXFeedName("dt_description")]
        public string DtDescription { get; set; }
        
        /// <summary>
        /// This is a nullable link to another downtime type, so types can nest, and a null value
        /// lets a type have no parent.
        /// </summary>
        [MIVATIXFeedName("dt_parent_fk")]
        public long? DtParentID { get; set; }
        
        /// <summary>
        /// This is a plain bool with no initializer, so it is false until set.
        /// </summary>
        [MIVATIXFeedName("dt_failureTime")]
        public bool DtFailureTime { get; set; }
        
        [MIVATIXFeedName("dt_active")]
        public bool DtActive { get; set; } = true;
        #endregion
    }
}
