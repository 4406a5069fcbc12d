using System;
using EvriDor;
using EvriDor.DataModel;
using PelroDex.Screens.Inventory.ITEquipment;

namespace PelroDex.DataModel
{
    /// <summary>
    /// The ITEquipment class, synced with the web service
    /// </summary>
    [MIVATIXSyncableModel]
    [MIVATIXFeedCategory("ItemBusinessObjects")]
    [MIVATIXFeedClass("ITEquipment")]
    [MIVATIXFeedName("f_ITEquipment")]
    [MIVATIXPrefix("Itfm")]
    [MIVATIXLinkedDocumentsWindowId(1876)]
    [MIVATIXPrimaryKeyFeedName("itfm_pk")]
    [MIVATIXItemTypeId(300)]
    [MIVATIXDetailScreenType(typeof(DetailScreen))]
    public class TMAITEquipment : MIVATIXBusinessObject, ITMAMWI
    {
        #region MIVATIXBusinessObject
        /// <summary>
        /// Gets the record number for display.
        /// </summary>
        /// <value>The record number for display.</value>
        public override string RecordNumberForDisplay
        {
            // The tag number serves as the displayed record number, so a record whose tag is null
            // or cleared shows no number.
            get { return ItfmTagNumber; }
        }

        /// <summary>
        /// Duplicates the current object.
        /// </summary>
        public override MIVATIXBusinessObject DuplicateObject()
        {
            // The base copy carries every synced field, so the identifying values are cleared
            // below to keep the duplicate from reusing them.
            var newObj = base.DuplicateObject();
            // The base method returns the general MIVATIXBusinessObject type; the fields are cleared
            // only when the copy really is a TMAITEquipment, otherwise it is returned as is.
            var equipObj = newObj as TMAITEquipment;
            if (equipObj != null)
            {
                // A tag number must be unique, as PerformInternalValidation enforces, so a copied
                // tag would fail validation straight away; the user has to enter a new one.
                equipObj.ItfmTagNumber = null;
                // The serial number belongs to one physical unit and is cleared for the same
                // reason as the tag.
                equipObj.ItfmSerialNumber = null;
            }
            // The base-typed reference is returned, which is the same object whose tag and serial
            // were cleared.
            return newObj;
        }

        /// <summary>
        /// Performs internal validation on itself
        /// Validation is performed by setting transient error messages
        /// </summary>
        public override void PerformInternalValidation()
        {
            // Base validation runs first so its transient errors are set before the tag check adds
            // or clears its own key.
            base.PerformInternalValidation();

            // Tag number must be unique, don't allow duplicate tags if more than one new equipment record exists in the system (10.08.01.42)
            if (MIVATIXUtility.SharedDbConnection.HasOtherByUniqueName(typeof(TMAITEquipment), "ItfmTagNumber", ItfmTagNumber, Id) &&
                SyncStatus != "0")
            {
                // The error key "InternalTagUniqueness" is what ClearTransientError removes below,
                // so both calls must use the same string. The error is raised only when another
                // record with this tag is found and SyncStatus is not "0"; with status "0" any match
                // is ignored and the error is cleared.
                SetTransientError("InternalTagUniqueness", MIVATIXUtility.Translate("iPadSystemMessages/msgUniqueTag", "Tag number must be unique"));
            }
            else ClearTransientError("InternalTagUniqueness");
        }
        #endregion

        #region MWI support
        /// <summary>
        /// Gets the type of the equipment.
        /// </summary>
        /// <value>The type of the equipment.</value>
        [SQLite.Ignore]
        public TMAITEquipmentType EquipmentType
        {
            // The lookup follows ItfmItfcId; when it is null or names no stored type, the result
            // depends on BelongsToLookup.
            get { return BelongsToLookup<TMAITEquipmentType>(ItfmItfcId, false); }
        }

        /// <summary>
        /// Gets the MWIWarrantyExpires.
        /// </summary>
        [SQLite.Ignore]
        public DateTime? MWIWarrantyExpires
        {
            // The MWI properties below are read-only wrappers around synced fields; they are
            // marked SQLite.Ignore so that no extra columns are stored for them.
            get { return ItfmWarrantyExpires; }
        }

        /// <summary>
        /// Gets the MWITagNumber.
        /// </summary>
        [SQLite.Ignore]
        public string MWITagNumber
        {
            get { return ItfmTagNumber; }
        }

        /// <summary>
        /// Gets the MWIModelNumber.
        /// </summary>
        [SQLite.Ignore]
        public string MWIModelNumber
        {
            get { return ItfmModelNumber; }
        }

        /// <summary>
        /// Gets the MWIDescription.
        /// </summary>
        [SQLite.Ignore]
        public string MWIDescription
        {
            get { return ItfmDescription; }
        }

        /// <summary>
        /// Gets the MWISerialNumber.
        /// </summary>
        [SQLite.Ignore]
        public string MWISerialNumber
        {
            get { return ItfmSerialNumber; }
        }

        /// <summary>
        /// Gets the MWIDowntimeId.
        /// </summary>
        [SQLite.Ignore]
        public long? MWIDowntimeId
        {
            // This is the synced downtime key, not an Itfm-prefixed field.
            get { return DowntimeId; }
        }

        /// <summary>
        /// Gets the MWIFdId.
        /// </summary>
        [SQLite.Ignore]
        public long? MWIFdId
        {
            get { return ItfmFdId; }
        }

        /// <summary>
        /// Gets the MWIFbId.
        /// </summary>
        [SQLite.Ignore]
        public long? MWIFbId
        {
            get { return ItfmFbId; }
        }

        /// <summary>
        /// Gets the MWIFfId.
        /// </summary>
        [SQLite.Ignore]
        public long? MWIFfId
        {
            get { return ItfmFfId; }
        }


        /// <summary>
        /// Gets the MWIFuId.
        /// </summary>
        [SQLite.Ignore]
        public long? MWIFuId
        {
            get { return ItfmFuId; }
        }

        /// <summary>
        /// Gets the MWIFuUnitNumber.
        /// </summary>
        [SQLite.Ignore]
        public string MWIFuUnitNumber
        {
            // This returns ItfmUnitNumber, which is fed from "fu_unitID".
            get { return ItfmUnitNumber; }
        }

        /// <summary>
        /// Gets the MWIFuDescription.
        /// </summary>
        [SQLite.Ignore]
        public string MWIFuDescription
        {
            // Unlike the neighbouring MWI properties, this reads the joined FuDescription field
            // rather than an Itfm-prefixed one.
            get { return FuDescription; }
        }
        #endregion

        #region Synced properties
        /// <summary>
        /// Gets or sets the item number.
        /// </summary>
        [MIVATIXFeedName("itfm_tagNumber")]
        public string ItfmTagNumber { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [MIVATIXFeedName("itfm_description")]
        public string ItfmDescription { get; set; }

        /// <summary>
        /// Gets or sets the ItfmModelNumber.
        /// </summary>
        [MIVATIXFeedName("itfm_modelNumber")]
        public string ItfmModelNumber { get; set; }

        /// <summary>
        /// Gets or sets the ItfmSerialNumber.
        /// </summary>
        [MIVATIXFeedName("itfm_serialNumber")]
        public string ItfmSerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the ItfmUnitNumber.
        /// </summary>
        [MIVATIXFeedName("fu_unitID")]
        public string ItfmUnitNumber { get; set; }

        /// <summary>
        /// Gets or sets the ItfmFdId.
        /// </summary>
        [MIVATIXFeedName("itfm_fd_fk")]
        public long? ItfmFdId { get; set; }

        /// <summary>
        /// Gets or sets the ItfmFbId.
        /// </summary>
        [MIVATIXFeedName("itfm_fb_fk")]
        public long? ItfmFbId { get; set; }

        /// <summary>
        /// Gets or sets the ItfmFfId.
        /// </summary>
        [MIVATIXFeedName("itfm_ff_fk")]
        public long? ItfmFfId { get; set; }

        /// <summary>
        /// Gets or sets the ItfmRoomNumber.
        /// </summary>
        [MIVATIXFeedName("fu_roomNumber")]
        public string ItfmRoomNumber { get; set; }

        /// <summary>
        /// Gets or sets the ItfmRcIdList.
        /// </summary>
        [MIVATIXFeedName("rclinks")]
        public string ItfmRcIdList { get; set; }

        /// <summary>
        /// Gets or sets the ItfmDpId.
        /// </summary>
        [MIVATIXFeedName("itfm_dp_fk")]
        public long? ItfmDpId { get; set; }

        /// <summary>
        /// Gets or sets the ItfmParentId.
        /// </summary>
        [MIVATIXFeedName("itfm_parent_fk")]
        public long? ItfmParentId { get; set; }

        /// <summary>
        /// Gets or sets the ItfmPurchaseDate.
        /// </summary>
        [MIVATIXFeedName("itfm_purchaseDate")]
        public DateTime? ItfmPurchaseDate { get; set; }

        /// <summary>
        /// Gets or sets the ItfmLifeExpectancy.
        /// </summary>
        [MIVATIXFeedName("itfm_lifeExpectancy")]
        public int? ItfmLifeExpectancy { get; set; }

        /// <summary>
        /// Gets or sets the ItfmIPAddress.
        /// </summary>
        [MIVATIXFeedName("itfm_IPAddress")]
        public string ItfmIPAddress { get; set; }

        /// <summary>
        /// Gets or sets the ItfmMACAddress.
        /// </summary>
        [MIVATIXFeedName("itfm_MACAddress")]
        public string ItfmMACAddress { get; set; }

        /// <summary>
        /// Gets or sets the ItfmIncId.
        /// </summary>
        [MIVATIXFeedName("itfm_INC_FK")]
        public long? ItfmIncId { get; set; }

        /// <summary>
        /// Gets or sets the ItfmActive.
        /// </summary>
        [MIVATIXFeedName("itfm_active")]
        public bool ItfmActive { get; set; } = true;

        /// <summary>
        /// Gets or sets the ItfmConditionInventory.
        /// </summary>
        [MIVATIXFeedName("itfm_conditionInventory")]
        public string ItfmConditionInventory { get; set; }

        /// <summary>
        /// Gets or sets the ItfmLeased.
        /// </summary>
        [MIVATIXFeedName("itfm_leased")]
        public bool ItfmLeased { get; set; }

        /// <summary>
        /// Gets or sets the ItfmBmp.
        /// </summary>
        [MIVATIXFeedName("itfm_bmp")]
        public bool ItfmBmp { get; set; }

        /// <summary>
        /// Gets or sets the ItfmRiskFactor.
        /// </summary>
        [MIVATIXFeedName("itfm_riskFactor")]
        public int? ItfmRiskFactor { get; set; }

        /// <summary>
        /// Gets or sets the ItfmItfcId.
        /// </summary>
        [MIVATIXFeedName("itfm_itfc_fk")]
        public long? ItfmItfcId { get; set; }

        /// <summary>
        /// Gets or sets the ItfmSubLocation.
        /// </summary>
        [MIVATIXFeedName("itfm_subLocation")]
        public string ItfmSubLocation { get; set; }

        /// <summary>
        /// Gets or sets the ItfmSsID.
        /// </summary>
        [MIVATIXFeedName("itfm_ss_fk")]
        public long? ItfmSsID { get; set; }

        /// <summary>
        /// Gets or sets the ItfmStatus.
        /// </summary>
        [MIVATIXFeedName("itfm_status")]
        public string ItfmStatus { get; set; }

        /// <summary>
        /// Gets or sets the ItfmCstId.
        /// </summary>
        [MIVATIXFeedName("itfm_cst_fk")]
        public long? ItfmCstId { get; set; }

        /// <summary>
        /// Gets or sets the ItfmWarrantyExpires.
        /// </summary>
        [MIVATIXFeedName("itfm_warrantyExpires")]
        public DateTime? ItfmWarrantyExpires { get; set; }

        /// <summary>
        /// Gets or sets the ItfmServiceContractPhone.
        /// </summary>
        [MIVATIXFeedName("itfm_serviceContractPhone")]
        public string ItfmServiceContractPhone { get; set; }

        /// <summary>
        /// Gets or sets the ItfmServiceContractExpires.
        /// </summary>
        [MIVATIXFeedName("itfm_serviceContractExpires")]
        public DateTime? ItfmServiceContractExpires { get; set; }

        /// <summary>
        /// Gets or sets the ItfmMajorTag.
        /// </summary>
        [MIVATIXFeedName("itfm_majorTag")]
        public string ItfmMajorTag { get; set; }

        /// <summary>
        /// Gets or sets the ItfmFvId.
        /// </summary>
        [MIVATIXFeedName("itfm_fv_fk")]
        public long? ItfmFvId { get; set; }

        /// <summary>
        /// Gets or sets the FvTagNumber.
        /// </summary>
        [MIVATIXFeedName("fv_tagNumber")]
        public string FvTagNumber { get; set; }

        /// <summary>
        /// Gets or sets the ItfmRegisteredDate.
        /// </summary>
        [MIVATIXFeedName("itfm_registeredDate")]
        public DateTime? ItfmRegisteredDate { get; set; }

        /// <summary>
        /// Gets or sets the ItfmWkId.
        /// </summary>
        [MIVATIXFeedName("itfm_assignedTo_wk_fk")]
        public long? ItfmWkId { get; set; }

        /// <summary>
        /// Gets or sets the ItfmLastInventoryDate.
        /// </summary>
        [MIVATIXFeedName("itfm_lastInventoryDate")]
        public DateTime? ItfmLastInventoryDate { get; set; }

        /// <summary>
        /// Gets or sets the DpName.
        /// </summary>
        [MIVATIXFeedName("dp_name")]
        public string DpName { get; set; }

        /// <summary>
        /// Gets or sets the CstCode.
        /// </summary>
        [MIVATIXFeedName("cst_code")]
        public string CstCode { get; set; }

        /// <summary>
        /// Gets or sets the OutOfService.
        /// </summary>
        [MIVATIXFeedName("OutofService")]
        public bool OutOfService { get; set; }

        /// <summary>
        /// Gets or sets the FdName.
        /// </summary>
        [MIVATIXFeedName("fd_name")]
        public string FdName { get; set; }

        /// <summary>
        /// Gets or sets the FbName.
        /// </summary>
        [MIVATIXFeedName("fb_name")]
        public string FbName { get; set; }

        /// <summary>
        /// Gets or sets the ItfcDescription.
        /// </summary>
        [MIVATIXFeedName("itfc_description")]
        public string ItfcDescription { get; set; }

        /// <summary>
        /// Gets or sets the ItfcsDescription.
        /// </summary>
        [MIVATIXFeedName("itfcs_description")]
        public string ItfcsDescription { get; set; }

        /// <summary>
        /// Gets or sets the WkLastFirstName.
        /// </summary>
        [MIVATIXFeedName("wk_LastFirstName")]
        public string WkLastFirstName { get; set; }

        /// <summary>
        /// Gets or sets the FfDescription.
        /// </summary>
        [MIVATIXFeedName("ff_description")]
        public string FfDescription { get; set; }

        /// <summary>
        /// Gets or sets the ItfmFuId.
        /// </summary>
        [MIVATIXFeedName("itfm_fu_fk")]
        public long? ItfmFuId { get; set; }

        /// <summary>
        /// Gets or sets the FuRoomNumber.
        /// </summary>
        [MIVATIXFeedName("fu_roomNumber")]
        public string FuRoomNumber { get; set; }

        /// <summary>
        /// Gets or sets the FuDescription.
        /// </summary>
        [MIVATIXFeedName("fu_description")]
        public string FuDescription { get; set; }

        /// <summary>
        /// Gets or sets the FfCode.
        /// </summary>
        [MIVATIXFeedName("ff_code")]
        public string FfCode { get; set; }

        /// <summary>
        /// Gets or sets the MIVATIXDisposed.
        /// </summary>
        [MIVATIXFeedName("Disposed")]
        public bool MIVATIXDisposed { get; set; }

        /// <summary>
        /// Gets or sets the FullActive.
        /// </summary>
        [MIVATIXFeedName("itfm_activeComputed")]
        public bool FullActive { get; set; }

        /// <summary>
        /// Gets or sets the ItfmParentTagNumber.
        /// </summary>
        [MIVATIXFeedName("itfm_parentTagNumber")]
        public string ItfmParentTagNumber { get; set; }

        /// <summary>
        /// Gets or sets the DowntimeDate.
        /// </summary>
        [MIVATIXFeedName("downtime")]
        public DateTime? DowntimeDate { get; set; }

        /// <summary>
        /// Gets or sets the DowntimeId.
        /// </summary>
        [MIVATIXFeedName("downtimePk")]
        public long? DowntimeId { get; set; }

        /// <summary>
        /// Gets or sets the DowntimeTypeId.
        /// </summary>
        [MIVATIXFeedName("downtimeTypePk")]
        public long? DowntimeTypeId { get; set; }

        /// <summary>
        /// Gets or sets the ItfmAssignedToWkId.
        /// </summary>
        [MIVATIXFeedName("itfm_assignedTo_wk_fk")]
        public long? ItfmAssignedToWkId { get; set; }

        /// <summary>
        /// Gets or sets the WkAssignedToFullName.
        /// </summary>
        [MIVATIXFeedName("assigned_fullName")]
        public string WkAssignedToFullName { get; set; }

        /// <summary>
        /// Gets or sets the ItfmLastInventoryLocation.
        /// </summary>
        [MIVATIXFeedName("itfm_lastInventoryLocation")]
        public string ItfmLastInventoryLocation { get; set; }

        /// <summary>
        /// Gets or sets the PreferredRcId.
        /// </summary>
        [MIVATIXFeedName("preferred_rc_fk")]
        public long? PreferredRcId { get; set; }

        /// <summary>
        /// Gets or sets the UsageFlatRate.
        /// </summary>
        [MIVATIXFeedName("usageFlatRate")]
        public decimal? UsageFlatRate { get; set; }

        /// <summary>
        /// Gets or sets the UsageUnit.
        /// </summary>
        [MIVATIXFeedName("usageUnit")]
        public string UsageUnit { get; set; }

        /// <summary>
        /// Gets or sets the UsageUnitCost.
        /// </summary>
        [MIVATIXFeedName("usageUnitCost")]
        public decimal? UsageUnitCost { get; set; }

        /// <summary>
        /// Gets or sets the IsGroupItem.
        /// </summary>
        [MIVATIXFeedName("isGroupItem")]
        public bool IsGroupItem { get; set; }

        /// <summary>
        /// Gets or sets the ItfmGISUniqueID.
        /// </summary>
        [MIVATIXFeedName("itfm_GIS_uniqueID")]
        public string ItfmGISUniqueID { get; set; }

        /// <summary>
        /// Gets or sets the ItfmXCoordinate.
        /// </summary>
        [MIVATIXFeedName("itfm_x_coordinate")]
        public decimal? ItfmXCoordinate { get; set; }

        /// <summary>
        /// Gets or sets the ItfmYCoordinate.
        /// </summary>
        [MIVATIXFeedName("itfm_y_coordinate")]
        public decimal? ItfmYCoordinate { get; set; }
        #endregion
    }
}
