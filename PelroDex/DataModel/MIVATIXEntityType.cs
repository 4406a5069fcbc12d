/*
 * Describes an entity type lookup with a code, a description and an active flag. OtParentID is a
 * nullable link to a parent type, so a null value lets a type have no parent.
 */
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("EntityType")]
    [MIVATIXFeedName("f_entityType")]
    [MIVATIXPrefix("Ot")]
    [MIVATIXPrimaryKeyFeedName("ot_pk")]
    [MIVATIXItemTypeId(17)]
    public class MIVATIXEntityType : MIVATIXBusinessObject
    {
        #region column names
        [MIVATIXFeedName("ot_description")]
        public string OtDescription { get; set; }

        [MIVATIXFeedName("ot_parent_fk")]
        public long? OtParentID { get; set; }

        [MIVATIXFeedName("ot_code")]
        public string OtCode { get; set; }

        /// <summary>
        /// New instances count as active by default.
        /// </summary>
        [MIVATIXFeedName("ot_active")]
        public bool OtActive { get; set; } = true;
        #endregion
    }
}
