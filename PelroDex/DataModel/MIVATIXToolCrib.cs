/*
 * Describes a tool record kept in the local SQLite store and exchanged through the f_toolcrib
 * feed, with each stored property tied to a feed column by its MIVATIXFeedName attribute.
 * Properties marked with SQLite's Ignore attribute get no column in the table and are computed
 * instead. The MWI group exposes the tool's own fields through the ITMAMWI interface.
 * CrTtCombinedId folds the type and subtype keys into one value. Setting it looks the id up on the
 * shared database connection and splits it back into CrTtId and CrTtsId.
 */
using System;
using SQLite;
using EvriDor;
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
    [MIVATIXSyncableModel]
    [MIVATIXFeedClass("Tool")]
    [MIVATIXPrefix("Cr")]
    [MIVATIXFeedName("f_toolcrib")]
	[MIVATIXLinkedDocumentsWindowId(1340)]
	[MIVATIXPrimaryKeyFeedName("cr_pk")]
	[MIVATIXItemTypeId(4)]
	[MIVATIXFeedCategory("MaterialBusinessObjects")]
	public class MIVATIXToolCrib : MIVATIXBusinessObject, ITMAMWI
    {
		/// <summary>
		/// Interface members that read tool fields; Ignore keeps them out of the tool table, so
		/// they add no columns.
		/// </summary>
		[Ignore]
		public DateTime? MWIWarrantyExpires => CrWarrantyDate;
		[Ignore]
		public String MWITagNumber => CrCode;
		[Ignore]
		public String MWIModelNumber => CrModelNumber;
		[Ignore]
		public String MWIDescription => CrToolName;
		[Ignore]
		public String MWISerialNumber => CrSerialNumber;
		/// <summary>
		/// The tool has no downtime field, so this member always returns null.
		/// </summary>
		[Ignore]
		public Int64? MWIDowntimeId => null;
		[Ignore]
		public Int64? MWIFdId => CrFdId;
		[Ignore]
		public Int64? MWIFbId => CrFbId;
		[Ignore]
		public Int64? MWIFfId => CrFfId;
		[Ignore]
		public Int64? MWIFuId => CrFuId;
		/// <summary>
		/// Always returns null, as MWIDowntimeId does.
		/// </summary>
		[Ignore]
		public String MWIFuUnitNumber => null;
		/// <summary>
		/// Comes from the FuDescription feed value rather than from a Cr-prefixed field.
		/// </summary>
		[Ignore]
		public String MWIFuDescription => FuDescription;

		/// <summary>
		/// Carries cr_tt_fk with the condition "&lt;7", the complement of "&gt;=7" on CrTtId and
		/// CrTtsId below. Ignore keeps this property out of the table, so the stored values live
		/// only in those two properties.
		/// </summary>
		[MIVATIXFeedName("cr_tt_fk", "<7")]
		[Ignore]
		public Int64? CrTtCombinedId
		{
			// Prefers the subtype key. With CrTtId 5 and CrTtsId 12 this returns 12; with CrTtsId
			// null it falls back to 5.
			get => CrTtsId ?? CrTtId;
			set
			{
				// A null value skips the database query. Otherwise the type record is read so its
				// own id and parent id can guide the split.
				var toolType = value.HasValue ? MIVATIXUtility.SharedDbConnection.FindById<MIVATIXToolType>(value) : null;
				Int64? ttId = null, ttsId = null;
				// SetCombinedIds decides the split from the incoming id plus the found type's Id
				// and TtParentId; when no record is found, both of those are passed as null.
				MIVATIXUtility.SetCombinedIds(value, out ttId, out ttsId, toolType?.Id, toolType?.TtParentId);
				// Both keys are assigned on every set, so an earlier subtype value does not
				// survive a new assignment.
				CrTtId = ttId;
				CrTtsId = ttsId;
			}
		}

		/// <summary>
		/// Looked up by the combined key, which is CrTtsId whenever that is set.
		/// </summary>
		[Ignore]
		public MIVATIXToolType ToolType => BelongsToLookup<MIVATIXToolType>(CrTtCombinedId, false);

		/// <summary>
		/// Defaults to true, so a tool created in code starts active. FullActive below is a
		/// separate value read from cr_activeComputed.
		/// </summary>
		[MIVATIXFeedName("cr_active")]
        public bool CrActive { get; set; } = true;
		[MIVATIXFeedName("cr_binLocation")]
		public String CrBinLocation { get; set; }
		[MIVATIXFeedName("cr_code")]
		public String CrCode { get; set; }
		[MIVATIXFeedName("cr_conditionInventory")]
		public String CrConditionInventory { get; set; }
		[MIVATIXFeedName("cr_createdDate")]
		public DateTime? CrCreatedDate { get; set; }
		[MIVATIXFeedName("cr_cst_fk")]
		public Int64? CrCstId { get; set; }
		[MIVATIXFeedName("cr_dp_fk")]
		public Int64? CrDpId { get; set; }
		[MIVATIXFeedName("cr_fb_fk")]
		public Int64? CrFbId { get; set; }
		[MIVATIXFeedName("cr_fd_fk")]
		public Int64? CrFdId { get; set; }
		[MIVATIXFeedName("cr_ff_fk")]
		public Int64? CrFfId { get; set; }
		[MIVATIXFeedName("cr_fu_fk")]
		public Int64? CrFuId { get; set; }
		[MIVATIXFeedName("fu_roomNumber")]
		public String FuRoomNumber { get; set; }
		[MIVATIXFeedName("cr_fv_fk")]
		public Int64? CrFvId { get; set; }
		[MIVATIXFeedName("cr_inc_fk")]
		public Int64? CrIncId { get; set; }
		[MIVATIXFeedName("cr_lastCalibration")]
		public DateTime? CrLastCalibration { get; set; }
		[MIVATIXFeedName("cr_lastInventoryDate")]
		public DateTime? CrLastInventoryDate { get; set; }
		[MIVATIXFeedName("cr_lastInventoryLocation")]
		public String CrLastInventoryLocation { get; set; }
		[MIVATIXFeedName("cr_modelNumber")]
		public String CrModelNumber { get; set; }
		[MIVATIXFeedName("cr_nextCalibration")]
		public DateTime? CrNextCalibration { get; set; }
		[MIVATIXFeedName("cr_purchaseCost")]
		public Decimal? CrPurchaseCost { get; set; }
		[MIVATIXFeedName("cr_purchaseDate")]
		public DateTime? CrPurchaseDate { get; set; }
		/// <summary>
		/// Held as a string, unlike the Int64? foreign keys, and filled from the rclinks feed
		/// value.
		/// </summary>
		[MIVATIXFeedName("rclinks")]
		public String CrRcId { get; set; }
		[MIVATIXFeedName("cr_registeredDate")]
		public DateTime? CrRegisteredDate { get; set; }
		[MIVATIXFeedName("cr_rentRate")]
		public Decimal? CrRentRate { get; set; }
		[MIVATIXFeedName("cr_rentUnit")]
		public String CrRentUnit { get; set; }
		/// <summary>
		/// Shares the fu_roomNumber feed name with FuRoomNumber above.
		/// </summary>
		[MIVATIXFeedName("fu_roomNumber")]
		public String CrRoomNumber { get; set; }
		/// <summary>
		/// These three SCO keys carry no feed-name attribute.
		/// </summary>
		public Int64? CrSCOClassId { get; set; }
		public Int64? CrSCOObjectId { get; set; }
		public Int64? CrSCOSystemId { get; set; }
		[MIVATIXFeedName("cr_serialNumber")]
		public String CrSerialNumber { get; set; }
		[MIVATIXFeedName("cr_sh_fk")]
		public Int64? CrShId { get; set; }
		[MIVATIXFeedName("cr_specialFunction")]
		public String CrSpecialFunction { get; set; }
		[MIVATIXFeedName("cr_subLocation")]
		public String CrSubLocation { get; set; }
		[MIVATIXFeedName("cr_toolGroup")]
		public String CrToolGroup { get; set; }
		[MIVATIXFeedName("cr_toolName")]
		public string CrToolName { get; set; }
		[MIVATIXFeedName("cr_tt_fk", ">=7")]
		public Int64? CrTtId { get; set; }
		[MIVATIXFeedName("cr_tts_fk", ">=7")]
		public Int64? CrTtsId { get; set; }
		[MIVATIXFeedName("fu_unitID")]
		public String CrUnitId { get; set; }
		[MIVATIXFeedName("cr_warrantyDate")]
		public DateTime? CrWarrantyDate { get; set; }
		[MIVATIXFeedName("cr_wk_fk")]
		public Int64? CrWkId { get; set; }
		[MIVATIXFeedName("cst_code")]
		public String CstCode { get; set; }
		[MIVATIXFeedName("Disposed")]
		public Boolean? Disposed { get; set; }
		[MIVATIXFeedName("dp_name")]
		public String DpName { get; set; }
		[MIVATIXFeedName("fb_name")]
		public String FbName { get; set; }
		[MIVATIXFeedName("fd_name")]
		public String FdName { get; set; }
		[MIVATIXFeedName("ff_code")]
		public String FfCode { get; set; }
		[MIVATIXFeedName("fu_description")]
		public String FuDescription { get; set; }
		[MIVATIXFeedName("cr_activeComputed")]
		public bool FullActive { get; set; }
		[MIVATIXFeedName("fv_tagNumber")]
		public String FvTagNumber { get; set; }
		[MIVATIXFeedName("preferred_rc_fk")]
		public Int64? PreferredRcId { get; set; }
		[MIVATIXFeedName("sh_name")]
		public String ShName { get; set; }
		[MIVATIXFeedName("tt_description")]
		public string TtDescription { get; set; }
		[MIVATIXFeedName("tts_description")]
		public string TtsDescription { get; set; }
		[MIVATIXFeedName("udf_255char1")]
		public String Udf255Char1 { get; set; }
		[MIVATIXFeedName("udf_boolean1")]
		public Boolean? UdfBoolean1 { get; set; }
		[MIVATIXFeedName("usageFlatRate")]
		public Decimal? UsageFlatRate { get; set; }
		[MIVATIXFeedName("usageUnit")]
		public String UsageUnit { get; set; }
		[MIVATIXFeedName("usageUnitCost")]
		public Decimal? UsageUnitCost { get; set; }
		[MIVATIXFeedName("wk_LastFirstName")]
		public String WkLastFirstName { get; set; }
		[MIVATIXFeedName("isGroupItem")]
		public bool IsGroupItem { get; set; }
		/// <summary>
		/// Non-nullable, so an unassigned checkout time reads as DateTime.MinValue. The checkout
		/// fields below all share the "5.1.43" attribute argument.
		/// </summary>
		[MIVATIXFeedName("th_checkedOut", "5.1.43")]
		public DateTime CheckoutThCheckedOut { get; set; }
		[MIVATIXFeedName("th_currentJob", "5.1.43")]
		public String CheckoutThCurrentJob { get; set; }
		/// <summary>
		/// Also non-nullable, so it holds DateTime.MinValue until a due date is assigned.
		/// </summary>
		[MIVATIXFeedName("th_dueBack", "5.1.43")]
		public DateTime CheckoutThDueBack { get; set; }
		[MIVATIXFeedName("th_pk", "5.1.43")]
		public Int64? CheckoutThId { get; set; }
		[MIVATIXFeedName("th_wk_fk", "5.1.43")]
		public Int64? CheckoutThWkId { get; set; }
		[MIVATIXFeedName("wk_name", "5.1.43")]
		public String CheckoutThWkLastFirstName { get; set; }
		[MIVATIXFeedName("cr_GIS_uniqueID")]
		public String CrGISUniqueID { get; set; }
		[MIVATIXFeedName("cr_x_coordinate")]
		public Decimal? CrXCoordinate { get; set; }
		[MIVATIXFeedName("cr_y_coordinate")]
		public Decimal? CrYCoordinate { get; set; }
		[MIVATIXFeedName("toolCheckedOut", "5.1.43")]
		public bool ToolCheckedOut { get; set; }

	}
}
