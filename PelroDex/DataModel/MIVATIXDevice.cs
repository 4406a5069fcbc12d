/*
 * Describes a device type lookup with a code, a description, two risk fields and an active flag
 * that defaults to true.
 */
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("DeviceType")]
    [MIVATIXFeedName("f_Device")]
    [MIVATIXPrefix("De")]
    [MIVATIXItemTypeId(19)]
    [MIVATIXPrimaryKeyFeedName("de_pk")]
    public class MIVATIXDevice : MIVATIXBusinessObject
    {
        #region column names
        [MIVATIXFeedName("de_code")]
        public string DeCode { get; set; }
        
        [MIVATIXFeedName("de_description")]
        public string DeDescription { get; set; }
        
        /// <summary>
        /// Both risk values are kept as strings, and RiskFactor maps to riskFactor without the de_
        /// prefix that the other fields use.
        /// </summary>
        [MIVATIXFeedName("riskFactor")]
        public string RiskFactor { get; set; }
        
        [MIVATIXFeedName("de_riskLevel")]
        public string DeRiskLevel { get; set; }
        
        [MIVATIXFeedName("de_active")]
        public bool DeActive { get; set; } = true;
        #endregion
    }
}
