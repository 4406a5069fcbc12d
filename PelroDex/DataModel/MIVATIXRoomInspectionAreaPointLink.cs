/*
 * Models one inspection point within an inspection area, with each property mapped to a feed
 * column by its MIVATIX attribute. Lookup properties resolve the point's area link, its
 * inspection, its rating and the exception links that point back to it, and each lookup runs again
 * on every read. Validation and the editability checks combine these: exceptions need a rating,
 * and both editing and request creation depend on the area link's IsAreaEditable.
 */
using System;
using System.Collections.Generic;
using EvriDor.DataModel;
using SQLite;
using EvriDor;

namespace PelroDex.DataModel
{
	[MIVATIXFeedCategory("RoomInspectionBusinessObjects")]
	[MIVATIXPrimaryKeyFeedName("irh_pk"), MIVATIXDependentModel, MIVATIXPrefix("Irh")]
	[MIVATIXFeedClass("RoomInspection"), MIVATIXFeedName("f_riInspectionAreaPointLink")]
	[MIVATIXItemTypeId(445)]
	[MIVATIXLinkedDocumentsWindowId(1422)]
	public class MIVATIXRoomInspectionAreaPointLink:MIVATIXBusinessObject
	{
		/// <summary>
		/// Runs the base validation first, then sets or clears the transient error keyed
		/// "ExcRequiresRatf". The else branch clears an error left by an earlier pass once a rating
		/// is chosen or the exceptions are removed.
		/// </summary>
		public override void PerformInternalValidation()
		{
			base.PerformInternalValidation ();
			// The getter runs a lookup on each read, so it is read once into a local.
			System.Collections.Generic.List<MIVATIXRoomInspectionAreaPointExceptionLink> exceptions = AreaPtExcptLink;
			// Example: IrhRatfId null with two exception links sets the error. Null with no links,
			// or any rating id with links, clears it. Only HasValue is tested, so a rating id of 0
			// passes.
			if (!IrhRatfId.HasValue && exceptions.Count>0) {
				SetTransientError("ExcRequiresRatf", MIVATIXUtility.Translate("iPadSystemMessages/msgRIPointExcpReqRating", "Point must have a rating in order to save exceptions"));
			} else {
				ClearTransientError ("ExcRequiresRatf");
			}
		}

		[MIVATIXFeedName("currentQuantity")]
		public Nullable<int> CurrentQuantity { get; set; }

		[MIVATIXFeedName("irh_comments")]
		public string IrhComments { get; set; }

		/// <summary>
		/// Key for the AreaLink lookup below.
		/// </summary>
		[MIVATIXFeedName("irh_iph_fk")]
		public Nullable<long> IrhIphId { get; set; }

		[MIVATIXFeedName("irh_itemCode")]
		public string IrhItemCode { get; set; }

		[MIVATIXFeedName("irh_itemDescription")]
		public string IrhItemDescription { get; set; }

		[MIVATIXFeedName("irh_item_fk")]
		public Nullable<long> IrhItemId { get; set; }

		[MIVATIXFeedName("irh_itemType_fk")]
		public Nullable<long> IrhItemTypeId { get; set; }

		[MIVATIXFeedName("irh_ptsf_fk")]
		public Nullable<long> IrhPtsfId { get; set; }

		[MIVATIXFeedName("irh_quantity")]
		public Nullable<int> IrhQuantity { get; set; }

		/// <summary>
		/// Drives validation, IsPointEditable and the Rating lookup.
		/// </summary>
		[MIVATIXFeedName("irh_ratf_fk")]
		public Nullable<long> IrhRatfId { get; set; }
		
		[MIVATIXFeedName("irh_wk_fk")]
		public Nullable<long> IrhWkId { get; set; }

		[MIVATIXFeedName("isLocked")]
		public Nullable<bool> IsLocked { get; set; }

		[MIVATIXFeedName("ptsf_sequence")]
		public Nullable<int> PtsfSequence { get; set; }
		
		[MIVATIXFeedName("pts_description")]
		public string PtsDescription { get; set; }

		[MIVATIXFeedName("pts_itemType_fk")]
		public Nullable<long> PtsItemTypeId { get; set; }

		[MIVATIXFeedName("rat_code")]
		public string RatCode { get; set; }

		[MIVATIXFeedName("rat_descirption")]
		public string RatDescription { get; set; }

		[MIVATIXFeedName("rat_score")]
		public Nullable<int> RatScore { get; set; }
		
		/// <summary>
		/// Key for both Inspection and CDInspection.
		/// </summary>
		[MIVATIXFeedName("iph_rinp_fk")]
		public Nullable<long> RinpId { get; set; }

		[MIVATIXFeedName("um_code")]
		public string UmCode { get; set; }

		[MIVATIXFeedName("um_description")]
		public string UmDescription { get; set; }

		[MIVATIXFeedName("wk_id")]
		public string WkId { get; set; }

		[MIVATIXFeedName("wk_name")]
		public string WkName { get; set; }

		[MIVATIXFeedName("irh_createTicket")]
		public bool CreateRequest { get; set; }

		/// <summary>
		/// CanCreateRequest reads this as a positive id or none.
		/// </summary>
		[MIVATIXFeedName("irh_log_fk")]
		public Nullable<long> IrhLogId { get; set; }

		/// <summary>
		/// The deficiency recorded at the point.
		/// </summary>
		[MIVATIXFeedName("CDDeficiencyId")]
		public Nullable<long> CDDeficiencyId { get; set; }

		#region Calculated or Property Backing Fields
		[Ignore]
		public MIVATIXRoomInspectionAreaLink AreaLink {
			get { return BelongsToLookup<MIVATIXRoomInspectionAreaLink>(IrhIphId); }
		}

		/// <summary>
		/// The area of the point's area link; the location field zooms into it.
		/// </summary>
		[Ignore]
		public long? FuId {
			// The null-conditional returns null when no area link is found.
			get { return AreaLink?.IphFuId; }
		}

		[Ignore]
		public MIVATIXRoomInspection Inspection {
			get { return BelongsToLookup<MIVATIXRoomInspection>(RinpId); }
		}

		[Ignore]
		public TMACDCustodialInspection CDInspection {
			// Resolves the same RinpId as Inspection, but against its own model type.
			get { return BelongsToLookup<TMACDCustodialInspection> (RinpId); }
		}

		[Ignore]
		public MIVATIXRoomInspectionFormRatingLink Rating {
			get { return BelongsToLookup<MIVATIXRoomInspectionFormRatingLink> (IrhRatfId); }
		}

		[Ignore]
		public List<MIVATIXRoomInspectionAreaPointExceptionLink> AreaPtExcptLink {
			// Exception links are matched on their IvhIrhId key.
			get { return HasManyLookup<MIVATIXRoomInspectionAreaPointExceptionLink >("IvhIrhId", false, true); }
		}

		/// <summary>
		/// Gathers the ValfId of each exception link, skipping those without one, in lookup order
		/// with duplicates kept. No exceptions gives an empty list.
		/// </summary>
		[Ignore]
		public List<long> ValfIdList
		{
			get
			{
				List<MIVATIXRoomInspectionAreaPointExceptionLink> exceptionsForPoint = AreaPtExcptLink;
				List<long> returnval = new List<long>();
				foreach (MIVATIXRoomInspectionAreaPointExceptionLink excpLink in exceptionsForPoint)
				{
					if (excpLink.ValfId.HasValue)
					{
						returnval.Add(excpLink.ValfId.Value);
					}
				}
				return returnval;
			}
		}

		#endregion

		[Ignore]
		public bool IsPointEditable
		{
			get
			{
				// A point with a positive rating and a SyncStatus of exactly "0" is locked.
				// Example: rating 12 with status "0" returns false, while rating 12 with any other
				// status falls through to the area check.
				if (IrhRatfId.HasValue && IrhRatfId.GetValueOrDefault() > 0 && SyncStatus == "0") return false;
				// Even an unrated point is locked when its area is not editable.
				if (AreaLink.IsAreaEditable == false) return false;
				return true;
			}
		}

		[Ignore]
		public bool CanCreateRequest
		{
			get
			{
				// GetValueOrDefault treats a null IrhLogId as 0. Example: IrhLogId 35 blocks a
				// request, while null or 0 allows one as long as the area is editable.
				if ((IrhLogId.GetValueOrDefault() > 0) || !AreaLink.IsAreaEditable)
				{
					return false;
				}

				return true;
			}
		}

		public override Dictionary<string, object> LocationFilterConstraintsForEntityType (Type destent)
		{
			// The point's location filter is whatever its area link returns.
			return this.AreaLink.LocationFilterConstraintsForEntityType (destent);
		}

	}
}
