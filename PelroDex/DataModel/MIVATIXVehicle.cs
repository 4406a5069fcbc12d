/*
 * Defines the syncable vehicle record, whose stored fields are tied to feed names by attributes
 * and partly exposed through ITMAMWI via read-only MWI properties. DuplicateObject builds a copy
 * through the base and blanks the fields that identify a single vehicle. PerformInternalValidation
 * sets or clears two named transient errors, one for tag uniqueness and one for deactivating a
 * group item. The vehicle type is kept as a type id and a sub-type id, FvTvId and FvTvsId.
 * FvTvCombinedId merges them into one value for the fv_tv_fk mapping marked "<7" and splits an
 * incoming value back through MIVATIXUtility.SetCombinedIds.
 */
using System;
using EvriDor;
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
	/// <summary>
	/// The detail screen and linked-documents window are bound here by attribute. The class also
	/// implements ITMAMWI, whose members are the MWI properties further down.
	/// </summary>
	[MIVATIXSyncableModel]
	[MIVATIXLinkedDocumentsWindowId(1279)]
	[MIVATIXPrefix("Fv")]
    [MIVATIXFeedCategory("ItemBusinessObjects")]
    [MIVATIXFeedClass("Vehicle")]
    [MIVATIXFeedName("f_vehicle")]
    [MIVATIXPrimaryKeyFeedName("fv_pk")]
    [MIVATIXItemTypeId(1)]
	[MIVATIXDetailScreenType(typeof(PelroDex.Screens.Inventory.Vehicle.DetailScreen))]
	class MIVATIXVehicle : MIVATIXBusinessObject, ITMAMWI
	{
        // MIVATIXBusinessObject
        public override string RecordNumberForDisplay => FvTagNumber;

        /// <summary>
        /// Copies through the base, then resets tag, VIN, state tag, serial number and two
        /// user-defined fields. A copy therefore never carries the tag that
        /// PerformInternalValidation checks for uniqueness, nor the other per-vehicle identifiers,
        /// while all other fields keep the base copy's values.
        /// </summary>
        public override MIVATIXBusinessObject DuplicateObject()
        {
            var returnValue = base.DuplicateObject();

            // The base method returns a MIVATIXBusinessObject, so the clearing only happens when the
            // copy really is a vehicle.
            if (returnValue is MIVATIXVehicle newVehicle)
            {
                newVehicle.FvTagNumber = null;
                newVehicle.FvVIN = null;
                newVehicle.FvStateTag = null;
                newVehicle.FvSerialNumber = null;
                newVehicle.UdfBoolean1 = false;
                newVehicle.Udf255Char1 = null;
            }

            return returnValue;
        }

        /// <summary>
        /// Runs base validation first, then two independent checks that each end by either setting
        /// or clearing their own error key. Running it again after an edit therefore removes an
        /// error that no longer applies.
        /// </summary>
        public override void PerformInternalValidation()
        {
            base.PerformInternalValidation();
            // The check looks for another stored vehicle with the same tag, and it is skipped
            // when SyncStatus is "0". An unsaved duplicate is flagged, and the record's own
            // stored row is not counted as a match.
            if (MIVATIXUtility.SharedDbConnection.HasOtherByUniqueName(typeof(MIVATIXVehicle), "FvTagNumber", FvTagNumber, Id)
                && (this.SyncStatus != "0"))
            {
                // The key set here is the one cleared in the else branch and must stay identical
                // to it, or a resolved duplicate would leave the error in place.
                this.SetTransientError("InternalTagUniqueness", MIVATIXUtility.Translate("iPadSystemMessages/msgUniqueTag", "Tag number must be unique"));
            }
            else
            {
                this.ClearTransientError("InternalTagUniqueness");
            }

            // Only an inactive vehicle is checked. FvActive false with IsGroupItem true sets the
            // error, FvActive false with IsGroupItem false clears it, and an active vehicle always
            // clears it.
            if (FvActive)
            {
                ClearTransientError("InactivateGroupItem");
            }
            else
            {
                if (IsGroupItem)
                {
                    this.SetTransientError("InactivateGroupItem", MIVATIXUtility.Translate("iPadSystemMessages/msgInactivateGroupItem", "This item is in an active group, de-activation is not permitted. Remove the item from the group or de-activate the group."));
                }
                else
                {
                    this.ClearTransientError("InactivateGroupItem");
                }
            }
        }

        // Related Object Helpers

         
        [SQLite.Ignore]
        [MIVATIXFeedName("fv_tv_fk", "<7")]
        public long? FvTvCombinedId
        {
            // Prefers the sub-type id: with FvTvsId 12 and FvTvId 5 it returns 12, and with
            // FvTvsId null it returns 5. The feed name fv_tv_fk is mapped here with "<7" and on
            // FvTvId with ">=7", so the two mappings cover complementary ranges of the same
            // condition.
            get
            {
                return this.FvTvsId ?? this.FvTvId;
            }
            // An incoming id is first looked up as a vehicle type. The value, that record's Id and
            // its TvParentId then go to SetCombinedIds, whose two out values always replace both
            // FvTvId and FvTvsId, even when the value is null or no record is found.
            set
            {
                var vehicleType = value.HasValue ?
                        MIVATIXUtility.SharedDbConnection.FindById<MIVATIXVehicleType>(value) : null;

                long? objectId = null;
                long? objectSubId = null; 
                MIVATIXUtility.SetCombinedIds(value, out objectId, out objectSubId, vehicleType?.Id, vehicleType?.TvParentId); 
                
                this.FvTvId = objectId; 
                this.FvTvsId = objectSubId; 
            }
        }

        /// <summary>
        /// Resolved from the combined id, so it returns the sub-type record when FvTvsId is set.
        /// Its TypeDescription and SubTypeDescription then yield the parent's description and its
        /// own.
        /// </summary>
        [SQLite.Ignore]
        public MIVATIXVehicleType VehicleType
        {
            get { return this.BelongsToLookup<MIVATIXVehicleType>(this.FvTvCombinedId); }
        }


        /// <summary>
        /// The MWI properties are read-only mirrors of stored fields for ITMAMWI. They are ignored
        /// by SQLite so no extra columns are created for them.
        /// </summary>
        [SQLite.Ignore]
        public DateTime? MWIWarrantyExpires => FvWarrantyDate;
        [SQLite.Ignore]
        public string MWITagNumber => FvTagNumber;
        [SQLite.Ignore]
        public string MWIModelNumber => FvModelNumber;
        [SQLite.Ignore]
        public string MWIDescription => FvDescription;
        [SQLite.Ignore]
        public string MWISerialNumber => FvSerialNumber;
        [SQLite.Ignore]
        public long? MWIDowntimeId => DowntimeId;
        [SQLite.Ignore]
        public long? MWIFdId => FvFdId;
        [SQLite.Ignore]
        public long? MWIFbId => FvFbId;
        [SQLite.Ignore]
        public long? MWIFfId => FvFfId;
        [SQLite.Ignore]
        public long? MWIFuId => FvFuId;
        [SQLite.Ignore]
        public string MWIFuUnitNumber => FvUnitNumber;
        [SQLite.Ignore]
        public string MWIFuDescription => FuDescription;
        #region Screen Data Context Properties


        [MIVATIXFeedName("fv_warrantyDate")]
        public DateTime? FvWarrantyDate { get; set; }

        [MIVATIXFeedName("fv_function")]
        public string FvFunctionDesc { get; set; }

        /// <summary>
        /// FvUnitNumber maps fu_unitID rather than an fv_ field, and MWIFuUnitNumber reads it.
        /// </summary>
        [MIVATIXFeedName("fu_unitID")]
        public string FvUnitNumber { get; set; }

        /// <summary>
        /// Uses the same feed name, fu_roomNumber, as FuRoomNumber further down, so both properties
        /// map it.
        /// </summary>
        [MIVATIXFeedName("fu_roomNumber")]
        public string FvRoomNumber { get; set; }

        /// <summary>
        /// FullActive is a separate computed flag from the feed and plays no part in validation,
        /// which reads only FvActive.
        /// </summary>
        [MIVATIXFeedName("fv_activeComputed")]
        public bool FullActive { get; set; }

        [MIVATIXFeedName("downtime")]
        public DateTime? DowntimeDate { get; set; }

        [MIVATIXFeedName("fv_sublocation")]
        public string FvSubLocation { get; set; }

        [MIVATIXFeedName("fv_fueltype_fk")]
        public long? FvFuelTypeId { get; set; }

        [MIVATIXFeedName("fv_object_fk")]
        public long? FvSCOObjectId { get; set; }

        /// <summary>
        /// Checked for uniqueness in PerformInternalValidation, cleared by DuplicateObject and used
        /// as the display record number.
        /// </summary>
        [MIVATIXFeedName("fv_tagNumber")]
        public string FvTagNumber { get; set; }

        [MIVATIXFeedName("fv_description")]
        public string FvDescription { get; set; }

        [MIVATIXFeedName("fv_make")]
        public string FvMake { get; set; }

        [MIVATIXFeedName("fv_modelNumber")]
        public string FvModelNumber { get; set; }

        [MIVATIXFeedName("fv_serialNumber")]
        public string FvSerialNumber { get; set; }

        [MIVATIXFeedName("fv_fd_fk")]
        public long? FvFdId { get; set; }

        [MIVATIXFeedName("fv_fb_fk")]
        public long? FvFbId { get; set; }

        [MIVATIXFeedName("fv_ff_fk")]
        public long? FvFfId { get; set; }

        [MIVATIXFeedName("fv_dp_fk")]
        public long? FvDpId { get; set; }

        [MIVATIXFeedName("dp_name")]
        public string DpName { get; set; }

        [MIVATIXFeedName("fv_cst_fk")]
        public long? FvCstId { get; set; }

        /// <summary>
        /// cst_code is also mapped on MIVATIXWarehouse.CstCode.
        /// </summary>
        [MIVATIXFeedName("cst_code")]
        public string CstCode { get; set; }

        [MIVATIXFeedName("fv_VIN")]
        public string FvVIN { get; set; }

        [MIVATIXFeedName("fv_beginningMileage")]
        public decimal? FvBeginningMileage { get; set; }

        [MIVATIXFeedName("fv_stateTag")]
        public string FvStateTag { get; set; }

        [MIVATIXFeedName("fv_engineType")]
        public string FvEngineType { get; set; }

        [MIVATIXFeedName("fv_engineLitres")]
        public string FvEngineLitres { get; set; }

        [MIVATIXFeedName("fv_numberPassengers")]
        public int? FvNumberPassengers { get; set; }

        [MIVATIXFeedName("fv_faaPaperworkRequired")]
        public bool FvFAAPaperworkRequired { get; set; }

        /// <summary>
        /// FvTvId and FvTvsId are the stored halves of the vehicle type, and FvTvCombinedId reads
        /// and writes both.
        /// </summary>
        [MIVATIXFeedName("fv_tv_fk", ">=7")]
        public long? FvTvId { get; set; }

        [MIVATIXFeedName("fv_tvs_fk", ">=7")]
        public long? FvTvsId { get; set; }

        [MIVATIXFeedName("fv_registeredDate")]
        public DateTime? FvRegisteredDate { get; set; }

        [MIVATIXFeedName("fv_purchaseDate")]
        public DateTime? FvPurchaseDate { get; set; }

        [MIVATIXFeedName("rclinks")]
        public string FvRcIdList { get; set; }

        [MIVATIXFeedName("fv_nextEmissionTestDate")]
        public DateTime? FvNextEmissionTestDate { get; set; }

        [MIVATIXFeedName("fv_lastEmissionTestDate")]
        public DateTime? FvLastEmissionTestDate { get; set; }

        [MIVATIXFeedName("fv_modelYear")]
        public string FvModelYear { get; set; }

        [MIVATIXFeedName("fv_numberCylinders")]
        public int? FvNumberCylinders { get; set; }

        [MIVATIXFeedName("fv_tireSize")]
        public string FvTireSize { get; set; }

        [MIVATIXFeedName("fv_transmission")]
        public string FvTransmission { get; set; }

        [MIVATIXFeedName("fv_inc_fk")]
        public long? FvIncId { get; set; }
        
        [MIVATIXFeedName("fv_conditionInventory")]
        public string FvConditionInventory { get; set; }

        [MIVATIXFeedName("fd_name")]
        public string FdName { get; set; }

        [MIVATIXFeedName("fb_name")]
        public string FbName { get; set; }

        [MIVATIXFeedName("tv_description")]
        public string TvDescription { get; set; }

        [MIVATIXFeedName("tvs_description")]
        public string TvsDescription { get; set; }

        [MIVATIXFeedName("ff_code")]
        public string FfCode { get; set; }

        [MIVATIXFeedName("fv_fu_fk")]
        public long? FvFuId { get; set; }

        [MIVATIXFeedName("fu_roomNumber")]
        public string FuRoomNumber { get; set; }

        [MIVATIXFeedName("fv_engineCubicInches")]
        public decimal? FvEngineCubicInches { get; set; }

        [MIVATIXFeedName("fv_bodyType")]
        public string FvBodyType { get; set; }

        [MIVATIXFeedName("fv_fleetNumber")]
        public string FvFleetNumber { get; set; }
         
        [MIVATIXFeedName("fv_scheduledReplacement")]
        public DateTime? FvScheduledReplacement { get; set; }

        [MIVATIXFeedName("fv_mfg_fk")]
        public long? FvMfgId { get; set; }

        [MIVATIXFeedName("mfg_name")]
        public string MfgName { get; set; }

        [MIVATIXFeedName("fv_lastSafety")]
        public DateTime? FvLastSafety { get; set; }

        [MIVATIXFeedName("fv_nextSafety")]
        public DateTime? FvNextSafety { get; set; }

        [MIVATIXFeedName("fv_insured")]
        public bool FvInsured { get; set; }

        [MIVATIXFeedName("fv_ownership")]
        public bool FvOwnership { get; set; }

        [MIVATIXFeedName("fv_use")]
        public bool FvUse { get; set; }

        [MIVATIXFeedName("fv_comment")]
        public string FvComment { get; set; }

        [MIVATIXFeedName("fv_createdDate")]
        public DateTime? FvCreatedDate { get; set; }

        [MIVATIXFeedName("fu_description")]
        public string FuDescription { get; set; }

        [MIVATIXFeedName("fv_lastInventoryDate")]
        public DateTime? FvLastInventoryDate { get; set; }

        [MIVATIXFeedName("fv_lastInventoryLocation")]
        public string FvLastInventoryLocation { get; set; }

        [MIVATIXFeedName("fv_wk_fk")]
        public long? FvWkId { get; set; }

        [MIVATIXFeedName("fv_function_fk")]
        public long? FvFunctionId { get; set; }

        [MIVATIXFeedName("udf_255Char1")]
        public string Udf255Char1 { get; set; }

        /// <summary>
        /// Both user-defined fields are reset, to false and null, when a vehicle is duplicated.
        /// </summary>
        [MIVATIXFeedName("udf_boolean1")]
        public bool UdfBoolean1 { get; set; }

		/// <summary>
		/// Maps the feed's Disposed flag. The MIVATIX prefix keeps it from clashing with the usual
		/// meaning of Disposed in .NET.
		/// </summary>
		[MIVATIXFeedName("Disposed")]
		public bool MIVATIXDisposed { get; set; }

        /// <summary>
        /// DowntimeId is exposed through MWIDowntimeId, while DowntimeDate comes from a separate
        /// downtime feed field.
        /// </summary>
        [MIVATIXFeedName("downtimePk")]
        public long? DowntimeId { get; set; }

        [MIVATIXFeedName("downtimeTypePk")]
        public long? DowntimeTypeId { get; set; }

        [MIVATIXFeedName("wk_LastFirstName")]
        public string WkLastFirstName { get; set; }

        [MIVATIXFeedName("preferred_rc_fk")]
        public long? PreferredRcID { get; set; }

        [MIVATIXFeedName("usageFlatRate")]
        public decimal? UsageFlatRate { get; set; }

        [MIVATIXFeedName("usageUnit")]
        public string UsageUnit { get; set; }

        [MIVATIXFeedName("usageUnitCost")]
        public decimal? UsageUnitCost { get; set; }

        /// <summary>
        /// Defaults to true for new instances. Together with IsGroupItem it decides the
        /// InactivateGroupItem error.
        /// </summary>
        [MIVATIXFeedName("fv_active")]
        public bool FvActive { get; set; } = true;
        [MIVATIXFeedName("isGroupItem")]
        public bool IsGroupItem { get; set; }

		[MIVATIXFeedName("fv_GIS_uniqueID")]
		public string FvGISUniqueID { get; set; }

        /* start Map Helper */
        [MIVATIXFeedName("fv_x_coordinate")]
        public decimal FvXCoordinate { get; set; }

        /// <summary>
        /// Both coordinates are non-nullable decimals, so a vehicle whose coordinates are never set
        /// holds 0 for each.
        /// </summary>
        [MIVATIXFeedName("fv_y_coordinate")]
        public decimal FvYCoordinate { get; set; }
        /* end Map Helper */
		#endregion
	}
}
