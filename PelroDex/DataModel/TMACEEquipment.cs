/*
 * Models one piece of equipment bound to feed fields by attributes and serves it through the
 * ITMAMWI members, which forward to the stored properties. Validation checks that the control
 * number is unique among stored equipment and that the check-in inspection flag comes with exactly
 * one repair center in the comma-separated list. Each problem is recorded as a named transient
 * error. Duplication copies through the base class and then nulls the control and serial numbers.
 * Two combined id properties pass one incoming value, with the looked-up equipment type's id and
 * parent id, to MIVATIXUtility.SetCombinedIds, which fills a type id and a sub-type id.
 */
using EvriDor;
using EvriDor.DataModel;
using PelroDex.Screens.Inventory.BiomedEquipment;
using SQLite;
using System;
using System.Linq;

namespace PelroDex.DataModel
{
    /// <summary>
    /// Summary description for TMACEEquipment.
    /// </summary>
    [MIVATIXFeedCategory("ItemBusinessObjects")]
    [MIVATIXFeedClass("CEEquipment")]
    [MIVATIXFeedName("f_CEEquipment")]
    [MIVATIXSyncableModel]
    [MIVATIXPrimaryKeyFeedName("ce_pk")]
    [MIVATIXItemTypeId((int)MIVATIXItemType.CEEquipment)]
    [MIVATIXPrefix("Ce")]
    [MIVATIXLinkedDocumentsWindowId(1281)]
    [MIVATIXDetailScreenType(typeof(DetailScreen))]
    public class TMACEEquipment : MIVATIXBusinessObject, ITMAMWI
    {
        /// <summary>
        /// The control number doubles as the display record number and as MWITagNumber, so a copy
        /// made by DuplicateObject has no display number until one is entered.
        /// </summary>
        public override string RecordNumberForDisplay { get { return this.CeControlNumber; } }

        /// <summary>
        /// Starts true on new instances.
        /// </summary>
        [MIVATIXFeedName("CE_ACTIVE")]
        public bool CeActive { get; set; } = true;

        #region Duplicate Functionality
        public override MIVATIXBusinessObject DuplicateObject()
        {
            // The copy comes from the base class, and the type check guards the cast; the control
            // and serial numbers are then nulled so that a copy does not clash in the uniqueness
            // check below or carry the source's serial.
            var dup = base.DuplicateObject();
            if (dup is TMACEEquipment eq)
            {
                eq.CeControlNumber = null;
                eq.CeSerialNumber = null;
            }
            return dup;
        }
        #endregion

        public override void PerformInternalValidation()
        {
            base.PerformInternalValidation();
            // Any other stored equipment with the same control number counts as a clash, except
            // when SyncStatus is "0". A null control number is also passed to the lookup.
            if (MIVATIXUtility.SharedDbConnection.HasOtherByUniqueName(typeof(TMACEEquipment), "CeControlNumber", CeControlNumber, Id) && SyncStatus != "0")
            {
                // The message text comes from MIVATIXUtility.Translate, with the English text as
                // the fallback argument; the error stays set until a later validation finds no
                // clash.
                SetTransientError("InternalTagUniqueness", MIVATIXUtility.Translate("iPadSystemMessages/msgUniqueTag", "Tag number must be unique"));
            }
            else
            {
                ClearTransientError("InternalTagUniqueness");
            }

            // Both check-in errors are cleared on every run so that a problem fixed since the last
            // validation does not linger.
            ClearTransientError("InternalCreateCheckinWO");
            ClearTransientError("InternalCreateCheckinWONoRC");
            // Only an explicit true triggers the checks; null and false skip them. For example,
            // "12,15" sets the multiple-RC error and returns, a null or empty list sets the no-RC
            // error, and "12" sets neither.
            if (CheckinTaskCreateInspectionWO.HasValue && CheckinTaskCreateInspectionWO.Value)
            {
                if (CeRcIdList != null && CeRcIdList.Contains(","))
                {
                    SetTransientError("InternalCreateCheckinWO", "Check-In Inspection WO cannot be created with multiple RCs selected");
                    // Returning here skips the empty-list check, which could not apply anyway
                    // because the list holds a comma.
                    return;
                }
                if (string.IsNullOrEmpty(CeRcIdList))
                {
                    SetTransientError("InternalCreateCheckinWONoRC", "Check-In Insepction WO cannot be created without a repair center selected");
                }
            }
        }

        #region MWI

        [Ignore]
        public string MWITagNumber { get { return this.CeControlNumber; } }

        [MIVATIXFeedName("ce_controlNumber")]
        public string CeControlNumber { get; set; }

        /// <summary>
        /// Bound to a different feed field from CeActive and, unlike it, starts false.
        /// </summary>
        [MIVATIXFeedName("ce_activeComputed")]
        public bool FullActive { get; set; }

        [Ignore]
        public string MWIModelNumber { get { return this.CeModelNumber; } }

        [Ignore]
        public string MWIDescription { get { return this.CeName; } }

        /// <summary>
        /// Always null for this model.
        /// </summary>
        [Ignore]
        public DateTime? MWIWarrantyExpires { get { return null; } }

        [Ignore]
        public string MWISerialNumber { get { return this.CeSerialNumber; } }

        /// <summary>
        /// The downtime id and the FD, FB, FF and FU members below pass the matching stored ids
        /// through unchanged.
        /// </summary>
        [Ignore]
        public long? MWIDowntimeId { get { return this.DowntimeId; } }

        [MIVATIXFeedName("downtimePK")]
        public long? DowntimeId { get; set; }

        [Ignore]
        public long? MWIFdId { get { return this.CeFdId; } }

        [MIVATIXFeedName("downtime")]
        public DateTime? DowntimeDate { get; set; }

        [MIVATIXFeedName("CE_FD_FK")]
        public long? CeFdId { get; set; }

        [Ignore]
        public long? MWIFbId { get { return this.CeFbId; } }

        [MIVATIXFeedName("CE_FB_FK")]
        public long? CeFbId { get; set; }

        [Ignore]
        public long? MWIFfId { get { return this.CeFfId; } }

        [MIVATIXFeedName("CE_FF_FK")]
        public long? CeFfId { get; set; }

        [Ignore]
        public long? MWIFuId { get { return this.CeFuId; } }

        [MIVATIXFeedName("CE_FU_FK")]
        public long? CeFuId { get; set; }

        [Ignore]
        public string MWIFuUnitNumber { get { return this.CeUnitNumber;  } }

        /// <summary>
        /// CeUnitNumber and FuUnitNumber are both bound to the feed field fu_unitID, as
        /// FuRoomNumber and CeRoomNumber both are to fu_roomNumber.
        /// </summary>
        [MIVATIXFeedName("fu_unitID")]
        public string CeUnitNumber { get; set; }

        [Ignore]
        public string MWIFuDescription { get { return this.FuDescription; } }
        #endregion

        /// <summary>
        /// The feed field CE_CC_FK is bound here with the qualifier "&lt;7" and on CeCcId with
        /// "&gt;=7"; [Ignore] keeps this combined value out of the SQLite table.
        /// </summary>
        [MIVATIXFeedName("CE_CC_FK", "<7")]
        [Ignore]
        public long? CeCcCombinedId
        {
            // Prefers the sub-type id: with CeCcsId 42 and CeCcId 7 it returns 42, and with
            // CeCcsId null it returns 7.
            get { return CeCcsId ?? CeCcId; }
            set
            {
                // A null value skips the database lookup, so SetCombinedIds then gets null for
                // both the type id and its parent id.
                TMACEEquipmentType type = value.HasValue ? DbConnection.FindById<TMACEEquipmentType>(value) : null;

                long? cs;
                long? c;
                MIVATIXUtility.SetCombinedIds(value, out c, out cs, type?.Id, type?.CcParentID);
                // Both stored ids are overwritten by the split, so setting this property replaces
                // any earlier CeCcId and CeCcsId.
                CeCcId = c;
                CeCcsId = cs;
            }
        }

        /// <summary>
        /// Works like CeCcCombinedId for the ce_syt_fk field. The getter prefers CeSytsId over
        /// CeSytId, and the setter resolves the value against TMACEEquipmentType, using its Id and
        /// CcParentID, before splitting it into CeSytId and CeSytsId.
        /// </summary>
        [MIVATIXFeedName("ce_syt_fk", "<7")]
        [Ignore]
        public long? CeSytCombinedId
        {
            get { return CeSytsId ?? CeSytId; }
            set
            {
                TMACEEquipmentType type = value.HasValue ? DbConnection.FindById<TMACEEquipmentType>(value) : null;

                long? cs;
                long? c;
                MIVATIXUtility.SetCombinedIds(value, out c, out cs, type?.Id, type?.CcParentID);
                CeSytId = c;
                CeSytsId = cs;
            }
        }

        /// <summary>
        /// Looks up the device record named by CeDeId on each read; the false flag is passed
        /// straight to BelongsToLookup.
        /// </summary>
        [Ignore]
        public MIVATIXDevice DeviceType { get { return BelongsToLookup<MIVATIXDevice>(this.CeDeId, false); } }

        /// <summary>
        /// cc_pk and ccs_Pk are held apart from CeCcId and CeCcsId, which the combined id property
        /// fills.
        /// </summary>
        [MIVATIXFeedName("cc_pk")]
        public long? CcId { get; set; }

        [MIVATIXFeedName("ccs_Pk")]
        public long? CcsId { get; set; }

        [MIVATIXFeedName("ce_bmp")]
        public int? CeBmp { get; set; }

        [MIVATIXFeedName("ce_ccs_fk", ">=7")]
        public long? CeCcsId { get; set; }

        [MIVATIXFeedName("downtimeTypePK")]
        public long? DowntimeTypeId { get; set; }

        [MIVATIXFeedName("CE_CST_FK")]
        public long? CeCstId { get; set; }

        [MIVATIXFeedName("CE_DE_FK")]
        public long? CeDeId { get; set; }

        [MIVATIXFeedName("CE_dp_FK")]
        public long? CeDpId { get; set; }

        [MIVATIXFeedName("ce_fv_fk")]
        public long? CeFvId { get; set; }

        [MIVATIXFeedName("CE_INC_FK")]
        public long? CeIncId { get; set; }

        [MIVATIXFeedName("fu_roomNumber")]
        public string FuRoomNumber { get; set; }

        [MIVATIXFeedName("ce_conditionInventory")]
        public string CeConditionInventory { get; set; }

        [MIVATIXFeedName("CE_lastInventoryDate")]
        public DateTime? CeLastInventoryDate { get; set; }

        [MIVATIXFeedName("CE_leaseExpiration")]
        public DateTime? CeLeaseExpiration { get; set; }

        [MIVATIXFeedName("CE_modelNumber")]
        public string CeModelNumber { get; set; }

        [MIVATIXFeedName("CE_NAME")]
        public string CeName { get; set; }

        [MIVATIXFeedName("CE_ownersdp_FK")]
        public long? CeOwnersDpId { get; set; }

        [MIVATIXFeedName("CE_PARENT_FK")]
        public long? CeParentId { get; set; }

        [MIVATIXFeedName("CE_Parent_Tag")]
        public string CeParentTag { get; set; }

        [MIVATIXFeedName("CE_propertyID")]
        public string CePropertyNumber { get; set; }

        [MIVATIXFeedName("CE_purchaseDate")]
        public DateTime? CePurchaseDate { get; set; }

        /// <summary>
        /// Holds comma-separated repair center ids; validation reads any comma as more than one
        /// center and a null or empty string as none.
        /// </summary>
        [MIVATIXFeedName("rclinks")]
        public string CeRcIdList { get; set; }

        [MIVATIXFeedName("CE_riskfactor")]
        public int? CeRiskFactor { get; set; }

        [MIVATIXFeedName("fu_roomNumber")]
        public string CeRoomNumber { get; set; }

        [MIVATIXFeedName("CE_serialNumber")]
        public string CeSerialNumber { get; set; }

        [MIVATIXFeedName("CE_SS_FK")]
        public long? CeSsId { get; set; }

        [MIVATIXFeedName("CE_STATUS")]
        public string CeStatus { get; set; }

        [MIVATIXFeedName("CE_subLOCATION")]
        public string CeSubLocation { get; set; }

        [MIVATIXFeedName("ce_syt_fk", ">=7")]
        public long? CeSytId { get; set; }

        [MIVATIXFeedName("ce_syts_fk", ">=7")]
        public long? CeSytsId { get; set; }

        [MIVATIXFeedName("fu_unitID")]
        public string FuUnitNumber { get; set; }

        /// <summary>
        /// Kept as a string, unlike the other date fields.
        /// </summary>
        [MIVATIXFeedName("CE_warrantyExpiration")]
        public string CeWarrantyExpiration { get; set; }

        /// <summary>
        /// syt_pk and syts_pk are held apart from CeSytId and CeSytsId, which CeSytCombinedId
        /// fills.
        /// </summary>
        [MIVATIXFeedName("syt_pk")]
        public long? SytId { get; set; }

        [MIVATIXFeedName("syts_pk")]
        public long? SytsId { get; set; }

        /// <summary>
        /// Bound to ce_pk, the same field the class names in MIVATIXPrimaryKeyFeedName.
        /// </summary>
        [MIVATIXFeedName("ce_pk")]
        public long? CeId { get; set; }

        [MIVATIXFeedName("CE_alttag")]
        public string CeAltTag { get; set; }

        [MIVATIXFeedName("CE_CC_FK", ">=7")]
        public long? CeCcId { get; set; }

        [MIVATIXFeedName("syt_description")]
        public string SytDescription { get; set; }

        [MIVATIXFeedName("syts_description")]
        public string SytsDescription { get; set; }

        [MIVATIXFeedName("cst_code")]
        public string CstCode { get; set; }

        [MIVATIXFeedName("dp_name")]
        public string DpName { get; set; }

        [MIVATIXFeedName("CE_LEASED")]
        public int? CeLeased { get; set; }

        [MIVATIXFeedName("CE_criticalAlarm")]
        public bool? CeCriticalAlarm { get; set; }

        [MIVATIXFeedName("owner_dp_name")]
        public string OwnerDpName { get; set; }

        [MIVATIXFeedName("fd_name")]
        public string FdName { get; set; }

        [MIVATIXFeedName("fb_name")]
        public string FbName { get; set; }

        [MIVATIXFeedName("cc_description")]
        public string CcDescription { get; set; }

        [MIVATIXFeedName("ccs_description")]
        public string CcsDescription { get; set; }

        [MIVATIXFeedName("CE_MOD_FK")]
        public long? CeModID { get; set; }

        [MIVATIXFeedName("ven_name")]
        public string VenName { get; set; }

        [MIVATIXFeedName("ff_description")]
        public string FfDescription { get; set; }

        [MIVATIXFeedName("de_code")]
        public string DeCode { get; set; }

        [MIVATIXFeedName("de_description")]
        public string DeDescription { get; set; }

        [MIVATIXFeedName("CE_VEN_FK")]
        public long? CeVenId { get; set; }

        [MIVATIXFeedName("fu_description")]
        public string FuDescription { get; set; }

        [MIVATIXFeedName("ff_code")]
        public string FfCode { get; set; }

        [MIVATIXFeedName("Disposed")]
        public int? MIVATIXDisposed { get; set; }

        [MIVATIXFeedName("CE_hippaCreates")]
        public bool? CeHippaCreates { get; set; }

        [MIVATIXFeedName("CE_hippaStores")]
        public bool? CeHippaStores { get; set; }

        [MIVATIXFeedName("CE_hippaTransmits")]
        public bool? CeHippaTransmits { get; set; }

        [MIVATIXFeedName("ce_basePMDate")]
        public DateTime? CeBasePMDate { get; set; }

        [MIVATIXFeedName("origBasePMDate")]
        public DateTime? OrigBasePMDate { get; set; }

        [MIVATIXFeedName("ceRiskLevelSource")]
        public string CeRiskLevelSource { get; set; }

        [MIVATIXFeedName("CE_MFG_FK")]
        public long? CeMfgId { get; set; }

        [MIVATIXFeedName("mfg_name")]
        public string MfgName { get; set; }

        [MIVATIXFeedName("ce_IncWK_FK")]
        public long? CeInvWkId { get; set; }

        [MIVATIXFeedName("wk_lastFirstName")]
        public string WkLastFirstName { get; set; }

        [MIVATIXFeedName("ce_lastInventoryLocation")]
        public string CeLastInventoryLocation { get; set; }

        /// <summary>
        /// Nullable; only true turns on the check-in repair center checks in
        /// PerformInternalValidation.
        /// </summary>
        [MIVATIXFeedName("checkinTaskCreateInspectionWO")]
        public bool? CheckinTaskCreateInspectionWO { get; set; }

        [MIVATIXFeedName("ce_GIS_uniqueID")]
        public string CeGISUniqueNumber { get; set; }

        [MIVATIXFeedName("ce_x_coordinate")]
        public decimal? CeXCoordinate { get; set; }

        [MIVATIXFeedName("ce_y_coordinate")]
        public decimal? CeYCoordinate { get; set; }

        [MIVATIXFeedName("preferred_rc_fk")]
        public long? PreferredRcId { get; set; }

        [MIVATIXFeedName("usageFlatRate")]
        public decimal? UsageFlatRate { get; set; }

        [MIVATIXFeedName("usageUnit")]
        public string UsageUnit { get; set; }

        [MIVATIXFeedName("usageUnitCost")]
        public decimal? UsageUnitCost { get; set; }

        [MIVATIXFeedName("isGroupItem")]
        public bool IsGroupItem { get; set; }
    }
}
