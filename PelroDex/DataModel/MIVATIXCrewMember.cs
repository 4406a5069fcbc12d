/*
 * Models one member of a crew. CrmCrwId links the member to its crew, and the worker's number,
 * names, shift and default trade arrive flattened in the same feed row. Technician resolves a
 * MIVATIXPersonnel from WkId through BelongsToLookup. Its SQLite Ignore attribute keeps it out of
 * the table mapping, so it is looked up on each read.
 */
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("CustodialBusinessObjects")]
    [MIVATIXFeedClass("Crew")]
    [MIVATIXFeedName("f_crewMember")]
    [MIVATIXPrefix("Crm")]
    [MIVATIXPrimaryKeyFeedName("crm_pk")]
    public class MIVATIXCrewMember : MIVATIXBusinessObject
    {
        #region column names
        [MIVATIXFeedName("crm_crw_fk")]
        public long? CrmCrwId { get; set; }
        
        /// <summary>
        /// CrmWkId and WkId are read from separate feed fields. Technician resolves through WkId,
        /// so changing only CrmWkId leaves the technician unchanged.
        /// </summary>
        [MIVATIXFeedName("crm_wk_fk")]
        public long? CrmWkId { get; set; }

        [MIVATIXFeedName("defaultTradeCode")]
        public string DefaultTradeCode { get; set; }
        
        [MIVATIXFeedName("defaultTradeDescription")]
        public string DefaultTradeDescription { get; set; }
        
        [MIVATIXFeedName("defaultTradePK")]
        public long? DefualtTradeId { get; set; }
        
        [IgnoreAttribute]
        public MIVATIXPersonnel Technician { get { return BelongsToLookup<MIVATIXPersonnel>(WkId); } }

        [MIVATIXFeedName("shft_code")]
        public string ShftCode { get; set; }
        
        [MIVATIXFeedName("shft_description")]
        public string ShftDescription { get; set; }
        
        [MIVATIXFeedName("wk_pk")]
        public long? WkId { get; set; }
        
        [MIVATIXFeedName("wk_id")]
        public string WkNumber { get; set; }
        
        [MIVATIXFeedName("WK_NAME")]
        public string WkFirstLastName { get; set; }
        
        [MIVATIXFeedName("WK_LST_1ST")]
        public string WkLastFirstName { get; set; }
        
        /// <summary>
        /// This shift key is a nullable decimal, unlike the long? keys elsewhere in this class.
        /// </summary>
        [MIVATIXFeedName("wk_shft_fk")]
        public decimal? WkShftId { get; set; }
        
        [MIVATIXFeedName("wk_active")]
        public bool WkActive { get; set; } = true;
        #endregion
    }
}
