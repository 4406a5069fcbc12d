using System;
using System.Collections.Generic;
using EvriDor.DataModel;
using EvriDor;
using PelroDex.Screens.Inventory.Equipment;
using SQLite;
using System.Linq;

namespace PelroDex.DataModel
{
    /// <summary>
    /// Represents an Equipment for MWI.
    /// </summary>
    [MIVATIXSyncableModel]
    [MIVATIXFeedCategory("ItemBusinessObjects")]
    [MIVATIXFeedClass("Equipment")]
    [MIVATIXFeedName("f_equipment")]
    [MIVATIXPrefix("Fm")]
    [MIVATIXDetailScreenType(typeof(DetailScreen))]
    [MIVATIXLinkedDocumentsWindowId(1276)]
    [MIVATIXPrimaryKeyFeedName("fm_pk")]
    [MIVATIXItemTypeId((long)MIVATIXItemType.Equipment)]
    public class MIVATIXEquipment : MIVATIXBusinessObject, ITMAMWI
    {
        /// <summary>
        /// Tag number is what identifies equipment in lists and headers, so a record without a tag
        /// shows an empty number here.
        /// </summary>
        public override string RecordNumberForDisplay =>
            FmTagNumber;

        /// <summary>
        /// Duplicating equipment starts from the base copy and then clears the per-unit
        /// identifiers, so the copy never carries the source's tag or serial number.
        /// </summary>
        public override MIVATIXBusinessObject DuplicateObject()
        {
            // The base copy may not be a MIVATIXEquipment, so the clearing below is guarded by a
            // type check and skipped otherwise.
            var newObject = base.DuplicateObject();

            // As required in the spec, blank out tag number and serial #, if present.
            if(newObject is MIVATIXEquipment newEquipment)
            {
                newEquipment.FmTagNumber = null;
                newEquipment.FmSerialNumber = null;
            }

            // Every other field, including location, type and model IDs, keeps the source value.
            return newObject;
        }

        /// <summary>
        /// Returns the MIVATIXEquipmentType object to which this object belongs.
        /// </summary>
        /// <value>The equipment type.</value>
        /// The getter for this property will, if the object was retrieved via a
        /// foreign key relationship, return the belonging object if it's already
        /// in memory. This only applies when the object has been hydrated via LINQ,
        /// and not from sync profile data.
        [Ignore]
        public MIVATIXEquipmentType EquipmentType =>
            BelongsToLookup<MIVATIXEquipmentType>(FmFcCombinedId);

        /// <summary>
        /// Returns the MIVATIXVendorMakeModel object to which this object belongs.
        /// </summary>
        /// <value>The vendor make model.</value>
        /// <remarks>
        /// The getter for this property will, if the object was retrieved via a
        /// foreign key relationship, return the belonging object if it's already
        /// in memory. This only applies when the object has been hydrated via LINQ,
        /// and not from sync profile data.
        /// </remarks>
        [Ignore]
        public MIVATIXVendorMakeModel VendorMakeModel =>
            BelongsToLookup<MIVATIXVendorMakeModel>(FmModId);

        /// <summary>
        /// Returns the MIVATIXMotor objects to which this object holds one or more IDs.
        /// </summary>
        /// <value>The list of MIVATIXMotors</value>
        /// <remarks>
        /// The getter for this property will, if the object was retrieved via a
        /// foreign key relationship, return the list of objects if they're
        /// already in memory. This only applies when the object has been hydrated via LINQ,
        /// and not from sync profile data.
        /// </remarks>
        [Ignore]
        public List<MIVATIXMotor> Motors =>
            HasManyLookup<MIVATIXMotor>("MoFmId", false, true);

        /// <summary>
        /// Gets a value indicating whether critical load verification is shown, per technician preference.
        /// </summary>
        /// <value>If the preference is set, <c>true</c>.</value>
        [Ignore]
        public bool HasCLV
        {
            get
            {
                // The preference is read on every get, so a change to the technician preference
                // shows up without reloading the equipment.
                var mivatixCLVShowPreference = MIVATIXTechnicianPref.GetPreferenceById((long)MIVATIXTechnicianPrefIDs.Mwi_ShowWorkCompletionScreenCLV);

                // A missing preference counts as not set, so HasCLV is false rather than throwing.
                return mivatixCLVShowPreference?.BoolValue ?? false;
            }
        }

        //
        // ITMAMWI
        //

        /// <summary>
        /// Gets the warranty expiration date for this equipment.
        /// </summary>
        [Ignore]
        public DateTime? MWIWarrantyExpires =>
            FmWarrantyExpires;

        /// <summary>
        /// The MWI members below only forward the stored fields, so shared MWI screens can read
        /// equipment without knowing its column names.
        /// </summary>
        [Ignore]
        public string MWITagNumber =>
            FmTagNumber;

        [Ignore]
        public string MWIModelNumber =>
            FmModelNumber;

        [Ignore]
        public string MWIDescription =>
            FmDescription;

        [Ignore]
        public string MWISerialNumber =>
            FmSerialNumber;

        [Ignore]
        public long? MWIDowntimeId =>
            DowntimeId;

        [Ignore]
        public long? MWIFdId =>
            FmFdId;

        [Ignore]
        public long? MWIFbId =>
            FmFbId;

        [Ignore]
        public long? MWIFfId =>
            FmFfId;

        [Ignore]
        public long? MWIFuId =>
            FmFuId;

        [Ignore]
        public string MWIFuUnitNumber =>
            FmUnitNumber;

        /// <summary>
        /// This forwards FuDescription, the unit description from the feed, not FmDescription.
        /// </summary>
        [Ignore]
        public string MWIFuDescription =>
            FuDescription;

        /// <summary>
        /// The equipment type ID of this object.
        /// </summary>
        [MIVATIXFeedName("fm_fc_fk", "<7")]
        [Ignore]
        public long? FmFcCombinedId
        {
            // A subtype ID wins over the parent type ID, so a record with both resolves to the
            // more specific subtype; with neither it is null.
            get => 
                FmFcsId ?? FmFcId;
            // The feed gives one combined type ID, for feed versions below 7 per the feed-name
            // filter; the setter splits it into parent and subtype columns, since only those two
            // are stored.
            set
            {
                // Need to copy this value down into FmFcId or FmFcsId. (Value is FcId)
                var MIVATIXEquipmentType = value == null ?
                    null :
                    MIVATIXUtility.SharedDbConnection.FindById<MIVATIXEquipmentType>(value);
                // The split needs the type record's own ID and parent link, so a type not yet in
                // the local database gives null for both and the result rests on SetCombinedIds
                // alone.
                MIVATIXUtility.SetCombinedIds(value,out long? parentId, out long? subtypeId, MIVATIXEquipmentType?.Id, MIVATIXEquipmentType?.FcParentId);
                // Both columns are always overwritten, so setting null clears any earlier parent
                // and subtype.
                FmFcId = parentId;
                FmFcsId = subtypeId; // SCCS0-subtype
            }
        }

        /// <summary>
        /// The system type ID of this object.
        /// </summary>
        [MIVATIXFeedName("fm_syt_fk", "<7")]
        [Ignore]
        public long? FmSytCombinedId
        {
            // Same rule as FmFcCombinedId: the subtype ID wins over the parent, and null when
            // neither is set.
            get => 
                FmSytsId ?? FmSytId;
            // System types are looked up in the equipment type table, the same table the equipment
            // type split uses.
            set
            {
                // Need to copy this value down into FmSytId or FmSytsId. (Value is FcId)
                var MIVATIXEquipmentType = value == null ?
                    null :
                    MIVATIXUtility.SharedDbConnection.FindById<MIVATIXEquipmentType>(value);
                // When the ID is not found locally, the split gets null ID and parent values.
                MIVATIXUtility.SetCombinedIds(value, out long? parentId, out long? subtypeId, MIVATIXEquipmentType?.Id, MIVATIXEquipmentType?.FcParentId);
                // Both columns are replaced on every set, so a null value clears them.
                FmSytId = parentId;
                FmSytsId = subtypeId; // SCCS0 - subtype
            }
        }

        /// <summary>
        /// The MIVATIX-provided description of this object.
        /// </summary>
        [MIVATIXFeedName("fm_description")]
        public String FmDescription { get; set; }

        /// <summary>
        /// The department ID of this object.
        /// </summary>
        [MIVATIXFeedName("fm_de_fk")]
        public long? FmDeId { get; set; }

        /// <summary>
        /// The DP ID of this object.
        /// </summary>
        [MIVATIXFeedName("fm_dp_fk")]
        public long? FmDpId { get; set; }

        /// <summary>
        /// The vendor model ID of this object.
        /// </summary>
        [MIVATIXFeedName("fm_mod_fk")]
        public long? FmModId { get; set; }

        /// <summary>
        /// The building ID of this object.
        /// </summary>
        [MIVATIXFeedName("fm_fb_fk")]
        public long? FmFbId { get; set; }

        /// <summary>
        /// The equipment Type ID of this object.
        /// </summary>
        [MIVATIXFeedName("fm_fc_fk", ">=7")]
        public long? FmFcId { get; set; }

        /// <summary>
        /// Subtype column, filled directly from feed version 7 onward; for older feeds the
        /// FmFcCombinedId setter fills it.
        /// </summary>
        [MIVATIXFeedName("fm_fcs_fk", ">=7")]
        public long? FmFcsId { get; set; }

        /// <summary>
        /// The floor ID of this object.
        /// </summary>
        [MIVATIXFeedName("fm_fd_fk")]
        public long? FmFdId { get; set; }

        /// <summary>
        /// The function ID of this object.
        /// </summary>
        [MIVATIXFeedName("fm_ff_fk")]
        public long? FmFfId { get; set; }

        /// <summary>
        /// The function variation ID of this object.
        /// </summary>
        [MIVATIXFeedName("fm_fv_fk")]
        public long? FmFvId { get; set; }

        /// <summary>
        /// The equipment / downtime incident ID of this object.
        /// </summary>
        [MIVATIXFeedName("FM_INC_FK")]
        public long? FmIncId { get; set; }

        /// <summary>
        /// The parent ID of this object.
        /// </summary>
        /// <remarks>
        /// This equipment item will be a child of other equipment items
        /// (with this value), and can have equipment items as children
        /// as well (with this value matching *this* equipment item's
        /// ID value).
        /// </remarks>
        [MIVATIXFeedName("fm_parent_fk")]
        public long? FmParentId { get; set; }

        /// <summary>
        /// The system ID of this object.
        /// </summary>
        [MIVATIXFeedName("fm_sy_fk")]
        public long? FmSyId { get; set; }

        /// <summary>
        /// Feed version 7 and up sends the system type parent and subtype separately; older feeds
        /// go through FmSytCombinedId.
        /// </summary>
        [MIVATIXFeedName("fm_syt_fk", ">= 7")]
        public long? FmSytId { get; set; }

        /// <summary>
        /// When set, this subtype ID takes precedence in FmSytCombinedId.
        /// </summary>
        [MIVATIXFeedName("fm_syts_fk", ">= 7")]
        public long? FmSytsId { get; set; }

        /// <summary>
        /// The unique tag number of this object, often assigned by the customer.
        /// </summary>
        [MIVATIXFeedName("fm_tagNumber")]
        public String FmTagNumber { get; set; }

        [MIVATIXFeedName("fm_conditionInventory")]
        public String FmConditionInventory { get; set; }

        [MIVATIXFeedName("fm_createdDate")]
        public DateTime? FmCreatedDate { get; set; }

        [MIVATIXFeedName("fm_lastCalibrationDate")]
        public DateTime? FmLastCalibrationDate { get; set; }

        [MIVATIXFeedName("fm_lastInventoryDate")]
        public DateTime? FmLastInventoryDate { get; set; }

        [MIVATIXFeedName("fm_modelNumber")]
        public String FmModelNumber { get; set; }

        /// <summary>
        /// The customer code of this object.
        /// </summary>
        [MIVATIXFeedName("cst_code")]
        public String CstCode { get; set; }

        [MIVATIXFeedName("disposed")]
        public bool? MIVATIXDisposed { get; set; }

        [MIVATIXFeedName("downtime")]
        public DateTime? DowntimeDate { get; set; }

        [MIVATIXFeedName("downtimePk")]
        public long? DowntimeId { get; set; }

        [MIVATIXFeedName("downtimeTypePk")]
        public long? DowntimeTypeId { get; set; }

        [MIVATIXFeedName("dp_name")]
        public String DpName { get; set; }

        [MIVATIXFeedName("fb_code")]
        public String FbCode { get; set; }

        [MIVATIXFeedName("fb_name")]
        public String FbName { get; set; }

        /// <summary>
        /// The description of the equipment type as assigned by the customer.
        /// </summary>
        [MIVATIXFeedName("fc_description")]
        public String FcDescription { get; set; }

        [MIVATIXFeedName("fcs_description")]
        public String FcsDescription { get; set; }

        [MIVATIXFeedName("fd_code")]
        public String FdCode { get; set; }

        [MIVATIXFeedName("fd_name")]
        public String FdName { get; set; }

        [MIVATIXFeedName("ff_code")]
        public String FfCode { get; set; }

        [MIVATIXFeedName("ff_description")]
        public String FfDescription { get; set; }

        [MIVATIXFeedName("fm_basePMDate")]
        public DateTime? FmBasePMDate { get; set; }

        [MIVATIXFeedName("fm_belt1Name")]
        public String FmBelt1Name { get; set; }

        [MIVATIXFeedName("fm_belt1Qty")]
        public int? FmBelt1Qty { get; set; }

        [MIVATIXFeedName("fm_belt1Size")]
        public String FmBelt1Size { get; set; }

        [MIVATIXFeedName("fm_belt2Name")]
        public String FmBelt2Name { get; set; }

        [MIVATIXFeedName("fm_belt2Qty")]
        public int? FmBelt2Qty { get; set; }

        [MIVATIXFeedName("fm_belt2Size")]
        public String FmBelt2Size { get; set; }

        [MIVATIXFeedName("fm_bmp")]
        public bool? FmBmp { get; set; }

        [MIVATIXFeedName("fm_buildingFixture")]
        public bool? FmBuildingFixture { get; set; }

        [MIVATIXFeedName("fm_certificationExpires")]
        public DateTime? FmCertificationExpires { get; set; }

        [MIVATIXFeedName("fm_cst_fk")]
        public long? FmCstId { get; set; }

        [MIVATIXFeedName("fm_defaultAccount_fk")]
        public long? FmDefaultAccountId { get; set; }

        [MIVATIXFeedName("fm_deviceNumber")]
        public String FmDeviceNumber { get; set; }

        [MIVATIXFeedName("fm_filterQty")]
        public String FmFilterQty { get; set; }

        [MIVATIXFeedName("fm_filterSize")]
        public String FmFilterSize { get; set; }

        [MIVATIXFeedName("fm_filterType")]
        public String FmFilterType { get; set; }

        [MIVATIXFeedName("fm_fu_fk")]
        public long? FmFuId { get; set; }

        [MIVATIXFeedName("fu_roomNumber")]
        public String FuRoomNumber { get; set; }

        [MIVATIXFeedName("FmLastInventoryLocation")]
        public String FmInventoryLocation { get; set; }

        [MIVATIXFeedName("fm_lastCertificationDate")]
        public DateTime? FmLastCertificationDate { get; set; }

        [MIVATIXFeedName("fm_leased")]
        public bool? FmLeased { get; set; }

        [MIVATIXFeedName("fm_lifeExpectancy")]
        public int? FmLifeExpectancy { get; set; }

        [MIVATIXFeedName("fm_make")]
        public String FmMake { get; set; }

        [MIVATIXFeedName("fm_mfg_fk")]
        public long? FmMfgId { get; set; }

        [MIVATIXFeedName("fm_ownerDp_fk")]
        public long? FmOwnerDpId { get; set; }

        /// <summary>
        /// The tag / parent asset number of this object, assigned by the customer.
        /// </summary>
        [MIVATIXFeedName("fm_parentTagNumber")]
        public String FmParentTagNumber { get; set; }

        [MIVATIXFeedName("fm_part1Serial")]
        public String FmPart1Serial { get; set; }

        [MIVATIXFeedName("fm_part1Mfg")]
        public String FmPart1Mfg { get; set; }

        [MIVATIXFeedName("fm_part1Model")]
        public String FmPart1Model { get; set; }

        [MIVATIXFeedName("fm_part1Name")]
        public String FmPart1Name { get; set; }

        [MIVATIXFeedName("fm_part1Type")]
        public String FmPart1Type { get; set; }

        [MIVATIXFeedName("fm_part2Serial")]
        public String FmPart2Serial { get; set; }

        [MIVATIXFeedName("fm_part2Mfg")]
        public String FmPart2Mfg { get; set; }

        [MIVATIXFeedName("fm_part2Model")]
        public String FmPart2Model { get; set; }

        [MIVATIXFeedName("fm_part2Name")]
        public String FmPart2Name { get; set; }

        [MIVATIXFeedName("fm_part2Type")]
        public String FmPart2Type { get; set; }

        [MIVATIXFeedName("fm_purchaseDate")]
        public DateTime? FmPurchaseDate { get; set; }

        /// <summary>
        /// One or more reference / AutoCAD IDs of this equipment.
        /// </summary>
        /// <remarks>
        /// Currently just a placeholder / raw value.
        /// </remarks>
        [MIVATIXFeedName("rclinks")]
        public String FmRcIdList { get; set; }

        [MIVATIXFeedName("fm_registeredDate")]
        public DateTime? FmRegisteredDate { get; set; }

        /// <summary>
        /// Risk factor associated with not maintaining this equipment.
        /// </summary>
        [MIVATIXFeedName("fm_riskFactor")]
        public int? FmRiskFactor { get; set; }

        [MIVATIXFeedName("fm_riskLevelSource")]
        public String FmRiskLevelSource { get; set; }

        /// <summary>
        /// Location of the equipment within or outside the asset.
        /// </summary>
        [MIVATIXFeedName("fu_roomNumber")]
        public String FmRoomNumber { get; set; }

        /// <summary>
        /// These three have no feed name, so sync leaves them unset.
        /// </summary>
        public long? FmSCOClassId { get; set; }
        public long? FmSCOObjectId { get; set; }
        public long? FmSCOSystemId { get; set; }

        [MIVATIXFeedName("fm_secondaryId")]
        public String FmSecondaryId { get; set; }

        [MIVATIXFeedName("fm_serialNumber")]
        public String FmSerialNumber { get; set; }

        [MIVATIXFeedName("fm_serviceContract")]
        public bool? FmServiceContract { get; set; }

        [MIVATIXFeedName("fm_serviceContractExpires")]
        public DateTime? FmServiceContractExpires { get; set; }

        [MIVATIXFeedName("fm_serviceContractPhone")]
        public String FmServiceContractPhone { get; set; }

        [MIVATIXFeedName("fm_serviceInteruption")]
        public String FmServiceInteruption { get; set; }

        [MIVATIXFeedName("fm_ss_fk")]
        public long? FmSsId { get; set; }

        [MIVATIXFeedName("fm_status")]
        public String FmStatus { get; set; }

        /// <summary>
        /// Additional information about where this equipment is within or outside the asset.
        /// </summary>
        [MIVATIXFeedName("fm_subLocation")]
        public String FmSubLocation { get; set; }

        [MIVATIXFeedName("fu_unitID")]
        public String FmUnitNumber { get; set; }

        /// <summary>
        /// Warranty expiration for coverage on this equipment.
        /// </summary>
        [MIVATIXFeedName("fm_warrantyExpires")]
        public DateTime? FmWarrantyExpires { get; set; }

        [MIVATIXFeedName("fm_wk_fk")]
        public long? FmWkId { get; set; }

        [MIVATIXFeedName("fu_description")]
        public String FuDescription { get; set; }

        /// <summary>
        /// Not nullable, so a missing feed value reads as false, while FmActive defaults to true.
        /// </summary>
        [MIVATIXFeedName("fm_activeComputed")]
        public bool FullActive { get; set; }

        /// <summary>
        /// Whether or not this equipment is active in the source system.
        /// </summary>
        [MIVATIXFeedName("fm_active")]
        public bool FmActive { get; set; } = true;

        /// <summary>
        /// Function variation tag, separate from this equipment's own FmTagNumber.
        /// </summary>
        [MIVATIXFeedName("fv_tagNumber")]
        public String FvTagNumber { get; set; }

        [MIVATIXFeedName("mfg_name")]
        public String MfgName { get; set; }

        [MIVATIXFeedName("OutofService")]
        public bool? OutOfService { get; set; }

        [MIVATIXFeedName("owner_dp_name")]
        public String OwnerDpName { get; set; }

        /// <summary>
        /// The description of the equipment's type/subtype in the source system.
        /// </summary>
        [MIVATIXFeedName("syt_description")]
        public String SytDescription { get; set; }

        [MIVATIXFeedName("syts_description")]
        public String SytsDescription { get; set; }

        [MIVATIXFeedName("udf_255Char1")]
        public String Udf255Char1 { get; set; }

        [MIVATIXFeedName("udf_boolean1")]
        public bool? UdfBoolean1 { get; set; }

        [MIVATIXFeedName("wk_LastFirstName")]
        public String WkLastFirstName { get; set; }

        /// <summary>
        /// The preferred related content ID.
        /// </summary>
        [MIVATIXFeedName("preferred_rc_fk")]
        public long? PreferredRcId { get; set; }

        [MIVATIXFeedName("usageFlatRate")]
        public decimal? UsageFlatRate { get; set; }

        [MIVATIXFeedName("usageUnit")]
        public String UsageUnit { get; set; }

        [MIVATIXFeedName("usageUnitCost")]
        public decimal? UsageUnitCost { get; set; }

        [MIVATIXFeedName("isGroupItem")]
        public bool IsGroupItem { get; set; }

        [MIVATIXFeedName("fm_GIS_uniqueID")]
        public String FmGISUniqueID { get; set; }

        [MIVATIXFeedName("fm_MatterportLink")]
        public String FmMatterportLink { get; set; }

        [MIVATIXFeedName("fm_ratingDate")]
        public DateTime? FmRatingDate { get; set; }

        [MIVATIXFeedName("fm_ratingValue")]
        public long? FmRatingValue { get; set; }

        [MIVATIXFeedName("fm_x_coordinate")]
        public decimal? FmXCoordinate { get; set; }

        [MIVATIXFeedName("fm_y_coordinate")]
        public decimal? FmYCoordinate { get; set; }

        /// <summary>
        /// Maps the same feed field, fu_unitID, as FmUnitNumber, so both hold the same feed value
        /// after sync.
        /// </summary>
        [MIVATIXFeedName("fu_unitID")]
        public String FuUnitNumber { get; set; }
    }
}
