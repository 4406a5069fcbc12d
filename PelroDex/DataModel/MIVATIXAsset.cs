/*
 * Holds one asset record that syncs with the server and is stored locally, with each property
 * bound to a feed column by its attribute. PAcCombinedId maps one feed column onto two stored ids,
 * PAcId and PAcsId. The MWI members give read-only views of the asset's own fields through
 * ITMAMWI. DuplicateObject and PerformInternalValidation both run the base version first and then
 * adjust this type's fields or its named transient errors.
 */
using System;
using System.Linq;
using EvriDor; using EvriDor.DataModel;
using PelroDex.Screens.Inventory.Asset;

namespace PelroDex.DataModel
{
    /// <summary>
    /// Syncable asset record, keyed by p_pk; ITMAMWI exposes its fields through the MWI members
    /// below.
    /// </summary>
    [MIVATIXSyncableModel, MIVATIXFeedCategory("ItemBusinessObjects"), MIVATIXFeedClass("Asset"), MIVATIXFeedName("f_asset"), MIVATIXPrefix("P"), MIVATIXPrimaryKeyFeedName(column: "p_pk"), MIVATIXItemTypeId(2), MIVATIXDetailScreenType(typeof(DetailScreen)), MIVATIXLinkedDocumentsWindowId(1282)]
    internal class MIVATIXAsset : MIVATIXBusinessObject, ITMAMWI
	{
		/// <summary>
		/// PAcId and PAcCombinedId both name the p_ac_fk column, and their constraint strings
		/// "&gt;=7" and "&lt;7" exclude each other, so only one of the two bindings can apply to
		/// any compared value.
		/// </summary>
		[MIVATIXFeedName(column: "p_ac_fk", constraints: ">=7")]
        public long? PAcId { get; set; }
		[MIVATIXFeedName(column: "p_acs_fk", constraints: ">=7")]
		public long? PAcsId { get; set; }
		/// <summary>
		/// Same split as on areas: reads prefer the subtype id; writes look up the asset type and
		/// set both stored ids.
		/// </summary>
		[MIVATIXFeedName(column: "p_ac_fk", constraints: "<7")]
		[SQLite.Ignore]
		public long? PAcCombinedId
        {
            // Examples: PAcsId 12 with PAcId 5 reads 12, PAcsId null with PAcId 5 reads 5, and
            // both null reads null.
            get => PAcsId ?? PAcId;
            set
            {
                // A null value skips the lookup, and both PAcId and PAcsId are set from
                // SetCombinedIds.
                MIVATIXAssetType at = value.HasValue ? MIVATIXUtility.SharedDbConnection.FindById<MIVATIXAssetType>(value) : null;
				// When value is null, or FindById finds no stored asset type, at is null, so
				// SetCombinedIds gets only the raw value with null id and parent id.
				MIVATIXUtility.SetCombinedIds(value, out long? sid, out long? aid, at?.Id, at?.AcParentId);
                PAcId = aid;
                PAcsId = sid;
            }
        }
		/// <summary>
		/// FuRoomNumber and PRoomNumber both map to fu_roomNumber.
		/// </summary>
		[MIVATIXFeedName(column: "fv_tagNumber")]
        public string FvTagNumber { get; set; }
        [MIVATIXFeedName(column: "fu_roomNumber")]
        public string FuRoomNumber { get; set; }



        /// <summary>
        /// FullActive, from p_activeComputed, is a separate column from PActive; validation reads
        /// only PActive.
        /// </summary>
        [MIVATIXFeedName(column: "p_activeComputed")]
        public bool FullActive { get; set; }
        /// <summary>
        /// Defaulting to true means a new asset starts active, so the group-item deactivation check
        /// clears on its first validation.
        /// </summary>
        [MIVATIXFeedName(column: "p_active")]
        public bool PActive { get; set; } = true;
		[MIVATIXFeedName(column: "p_additionalDescription1")]
        public string PAdditionalDescription1 { get; set; }
		[MIVATIXFeedName(column: "p_additionalDescription2")]
        public string PAdditionalDescription2 { get; set; }
		[MIVATIXFeedName(column: "p_altTagNumber")]
        public string PAltTagNumber { get; set; }
		[MIVATIXFeedName(column: "p_assignedTo")]
        public string PAssignedTo { get; set; }
		[MIVATIXFeedName(column: "p_cst_fk")]
        public long? PCstId { get; set; }
		[MIVATIXFeedName(column: "cst_code")]
        public string CstCode { get; set; }
		[MIVATIXFeedName(column: "p_createdDate")]
        public DateTime? PCreatedDate { get; set; }
		[MIVATIXFeedName(column: "p_description")]
        public string PDescription { get; set; }
		[MIVATIXFeedName(column: "p_dp_fk")]
        public long? PDpId { get; set; }
		[MIVATIXFeedName(column: "p_fb_fk")]
        public long? PFbId { get; set; }
		[MIVATIXFeedName(column: "p_fd_fk")]
        public long? PFdId { get; set; }
		[MIVATIXFeedName(column: "p_ff_fk")]
        public long? PFfId { get; set; }
		/// <summary>
		/// MIVATIXArea.DependentClasses names this property by the string "PFuId", so renaming it
		/// also means changing that entry.
		/// </summary>
		[MIVATIXFeedName(column: "p_fu_fk")]
        public long? PFuId { get; set; }
		[MIVATIXFeedName(column: "p_fv_fk")]
        public long? PFvId { get; set; }
		[MIVATIXFeedName(column: "p_inc_fk")]
        public long? PIncId { get; set; }
		[MIVATIXFeedName(column: "p_lastInventoryCondition")]
        public string PLastInventoryCondition { get; set; }
		[MIVATIXFeedName(column: "p_lastInventoryDate")]
        public DateTime? PLastInventoryDate { get; set; }
		[MIVATIXFeedName(column: "p_lastInventoryLocation")]
        public string PLastInventoryLocation { get; set; }
		[MIVATIXFeedName(column: "p_miscComments")]
        public string PMiscComments { get; set; }
		[MIVATIXFeedName(column: "p_modelNumber")]
        public string PModelNumber { get; set; }
		[MIVATIXFeedName(column: "p_parent_fk")]
        public long? PParentId { get; set; }
		/// <summary>
		/// Validation compares this text with PTagNumber; it is independent of PParentId, which
		/// holds the parent's key.
		/// </summary>
		[MIVATIXFeedName(column: "p_parentTagNumber")]
        public string PParentTagNumber { get; set; }
		[MIVATIXFeedName(column: "p_quantity")]
        public int? PQuantity { get; set; }
		[MIVATIXFeedName(column: "p_registeredDate")]
        public DateTime? PRegisteredDate { get; set; }
		[MIVATIXFeedName(column: "rclinks")]
        public string PRcIdList { get; set; }
		[MIVATIXFeedName(column: "p_serialNumber")]
        public string PSerialNumber { get; set; }
		[MIVATIXFeedName(column: "p_sublocation")]
        public string PSubLocation { get; set; }
		/// <summary>
		/// PTagNumber drives RecordNumberForDisplay and MWITagNumber, and validation checks its
		/// uniqueness by the property name string "PTagNumber", so renaming it also means changing
		/// that string.
		/// </summary>
		[MIVATIXFeedName(column: "p_tagNumber")]
        public string PTagNumber { get; set; }
		[MIVATIXFeedName(column: "p_warrantyExpires")]
        public DateTime? PWarrantyExpires { get; set; }
		[MIVATIXFeedName(column: "p_wk_fk")]
        public long? PWkId { get; set; }
		[MIVATIXFeedName(column: "ac_description")]
        public string AcDescription { get; set; }
		[MIVATIXFeedName(column: "acs_description")]
        public string AcsDescription { get; set; }
		[MIVATIXFeedName(column: "dp_name")]
        public string DpName { get; set; }
		[MIVATIXFeedName(column: "fb_name")]
        public string FbName { get; set; }
		[MIVATIXFeedName(column: "fd_name")]
        public string FdName { get; set; }
		[MIVATIXFeedName(column: "ff_code")]
        public string FfCode { get; set; }
		[MIVATIXFeedName(column: "fu_description")]
        public string FuDescription { get; set; }
		/// <summary>
		/// Unit ID of the area the asset sits in, feeding MWIFuUnitNumber.
		/// </summary>
		[MIVATIXFeedName(column: "fu_unitID")]
        public string PUnitNumber { get;set; }
		/// <summary>
		/// PRoomNumber and FuRoomNumber are two separate properties bound to the same fu_roomNumber
		/// column.
		/// </summary>
		[MIVATIXFeedName(column: "fu_roomNumber")]
        public string PRoomNumber { get; set; }
		[MIVATIXFeedName(column: "Disposed")]
        public bool MIVATIXDisposed { get; set; }
		[MIVATIXFeedName(column: "wk_LastFirstName")]
        public string WkLastFirstName { get; set; }
		[MIVATIXFeedName(column: "p_object_fk")]
        public long? PSCOObjectId { get; set; }
		[MIVATIXFeedName(column: "usageUnitCost")]
        public decimal UsageUnitCost { get; set; }
		[MIVATIXFeedName(column: "usageUnit")]
        public string UsageUnit { get; set; }
		[MIVATIXFeedName(column: "usageFlatRate")]
        public decimal UsageFlatRate { get; set; }
		[MIVATIXFeedName(column: "preferred_rc_fk")]
        public long? PreferredRcId { get; set; }
		[MIVATIXFeedName(column: "udf_255Char1")]
        public string Udf255Char1 { get; set; }
		[MIVATIXFeedName(column: "udf_boolean1")]
        public bool UdfBoolean1 { get; set; }
        [MIVATIXFeedName(column: "isGroupItem")]
        public bool IsGroupItem { get; set; }
        [MIVATIXFeedName(column: "p_GIS_uniqueID")]
        public string PGISUniqueNumber { get; set; }
        [MIVATIXFeedName(column: "p_x_coordinate")]
        public decimal? PXCoordinate { get; set; }
        [MIVATIXFeedName(column: "p_y_coordinate")]
        public decimal? PYCoordinate { get; set; }


        /// <summary>
        /// A duplicate shows a null record number until a tag is entered, because DuplicateObject
        /// clears PTagNumber.
        /// </summary>
        [SQLite.Ignore]
        public override string RecordNumberForDisplay => PTagNumber;

        /// <summary>
        /// The MWI members are computed on every read and are not stored in SQLite, so they always
        /// reflect the current asset fields.
        /// </summary>
        [SQLite.Ignore]
        public DateTime? MWIWarrantyExpires => PWarrantyExpires;
        [SQLite.Ignore]
        public string MWITagNumber => PTagNumber;
        [SQLite.Ignore]
        public string MWIModelNumber => PModelNumber;
        [SQLite.Ignore]
        public string MWIDescription => PDescription;
        [SQLite.Ignore]
        public string MWISerialNumber => PSerialNumber;
        /// <summary>
        /// Assets have no downtime link through this interface, so it is always null.
        /// </summary>
        [SQLite.Ignore]
        public long? MWIDowntimeId => null;
        [SQLite.Ignore]
        public long? MWIFdId => PFdId;
        [SQLite.Ignore]
        public long? MWIFbId => PFbId;
        [SQLite.Ignore]
        public long? MWIFfId => PFfId;
        [SQLite.Ignore]
        public long? MWIFuId => PFuId;
        /// <summary>
        /// The area unit number comes from PUnitNumber (fu_unitID), while MWIFuId comes from PFuId;
        /// nothing here checks that the two refer to the same area.
        /// </summary>
        [SQLite.Ignore]
        public string MWIFuUnitNumber => PUnitNumber;
        [SQLite.Ignore]
        public string MWIFuDescription => FuDescription;

        /// <summary>
        /// Copies drop the tag and serial numbers and reset the two user-defined fields; everything
        /// else comes from the base copy.
        /// </summary>
        public override MIVATIXBusinessObject DuplicateObject()
        {
            // The base copy is made first and only then are the identifying fields cleared, so a
            // copy never keeps the original's tag or serial number.
            MIVATIXBusinessObject bo = base.DuplicateObject();
            if (bo is MIVATIXAsset w) {
                w.PTagNumber = null;
                w.PSerialNumber = null;
                w.UdfBoolean1 = false;
                w.Udf255Char1 = null;
            }
            return bo;
        }

        public override void PerformInternalValidation()
        {
            // Base rules run first. After that, three checks follow, and each one sets or clears
            // only its own error key, so they do not depend on one another's order.
            base.PerformInternalValidation();
            // Empty or whitespace parent tags are ignored, so an untagged asset does not clash
            // with itself.
            if (!string.IsNullOrWhiteSpace(PParentTagNumber) && PParentTagNumber == PTagNumber)
            {
                SetTransientError("InternalParentTagCompare",
                    MIVATIXUtility.Translate("iPadSystemMessages/msgParentChild", "Parent tag cannot be the same as the child tag."));
            }
            else
            {
                ClearTransientError("InternalParentTagCompare");
            }

            // Flags another stored asset with the same tag unless SyncStatus is "0". Unlike areas,
            // this runs for existing records too.
            if (MIVATIXUtility.SharedDbConnection.HasOtherByUniqueName(typeof(MIVATIXAsset), "PTagNumber", PTagNumber, Id)
                && SyncStatus != "0")
            {
                // Example: if another stored asset already has tag "A-100", this record with
                // SyncStatus "1" gets the error, but with SyncStatus "0" the error is cleared. Id
                // is passed so the lookup can tell this record apart from the others.
                SetTransientError("InternalTagUniqueness",
                    MIVATIXUtility.Translate("iPadSystemMessages/msgUniqueTag", "Tag number must be unique"));
            }
            else
            {
                ClearTransientError("InternalTagUniqueness");
            }
            // Deactivating a group item is refused; reactivating always clears the error.
            if (PActive)
            {
                ClearTransientError("InactivateGroupItem");
            }
            else
            {
                // Both inactive branches clear or set the same key, so a non-group item is never
                // blocked by a state left over from an earlier validation.
                if (IsGroupItem)
                {
                    // This uses the same message key and text as areas, so both record types show
                    // the same translated wording.
                    SetTransientError("InactivateGroupItem",
                        MIVATIXUtility.Translate("iPadSystemMessages/msgInactivateGroupItem", "This item is in an active group, de-activation is not permitted. Remove the item from the group or de-activate the group."));
                }
                else
                {
                    ClearTransientError("InactivateGroupItem");
                }
            }
        }
	}

}
