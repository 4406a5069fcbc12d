using EvriDor.DataModel;

namespace PelroDex.DataModel
{
    /// <summary>
    /// A dependent model that links an audit item (caifu_cai_fk) to the record referenced by
    /// caifu_fu_fk. The quantity, factor and inspection values are stored per link.
    /// </summary>
    [MIVATIXDependentModel]
    [MIVATIXFeedCategory("OrganizationBusinessObjects")]
    [MIVATIXFeedClass("Area")]
    [MIVATIXFeedName("f_custodialAreaAuditItemLink")]
    [MIVATIXPrefix("Caifu")]
    [MIVATIXPrimaryKeyFeedName("caifu_pk")]
    public class MIVATIXCustodialAreaAuditItemLink : MIVATIXBusinessObject
    {
        #region column names
        [MIVATIXFeedName("caifu_fu_fk")]
        public int CaifuFuID { get; set; }

        [MIVATIXFeedName("caifu_cai_fk")]
        public int CaifuCaiID { get; set; }

        [MIVATIXFeedName("caifu_quantity")]
        public int CaifuQuantity { get; set; }

        [MIVATIXFeedName("caifu_factor")]
        public int CaifuFactor { get; set; }

        [MIVATIXFeedName("caifu_inspection")]
        public int CaifuInspection { get; set; }

        /// <summary>
        /// Descriptions are denormalized from the related audit item tables so they can be shown
        /// without a join.
        /// </summary>
        [MIVATIXFeedName("cai_description")]
        public string CaiDescription { get; set; }

        [MIVATIXFeedName("cais_description")]
        public string CaisDescription { get; set; }

        /// <summary>
        /// A record counts as blank when the audit item key is not set. The base class
        /// uses this flag to judge whether the object holds data.
        /// </summary>
        public override bool IsBlankObject { get { return CaifuCaiID == 0; } }
        #endregion
    }
}
