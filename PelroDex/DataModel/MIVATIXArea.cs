/*
 * Defines the area record as a business object whose properties each name a column in their
 * MIVATIXFeedName attribute, with computed properties left out of the SQLite table by
 * SQLite.Ignore. Area type is held as two nullable ids that FuWaCombinedId reads as one and splits
 * on write through an area-type lookup on the shared database connection. AreaType and Building
 * resolve their ids through BelongsToLookup. PullArea searches by building and room number, and
 * DuplicateObject copies a record while blanking its identifying fields. PerformInternalValidation
 * sets or clears named transient errors and may rewrite FuUnitNumber, which is also the record's
 * display number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvriDor; using EvriDor.DataModel;
using PelroDex.Screens.Inventory.Area;

namespace PelroDex.DataModel {
	/// <summary>
	/// The class attributes name the feed f_area, the primary-key column fu_pk, the Fu prefix, item
	/// type 7 and DetailScreen as the detail screen type.
	/// </summary>
	[MIVATIXSyncableModel, MIVATIXFeedCategory("OrganizationBusinessObjects"), MIVATIXFeedClass("Area"), MIVATIXFeedName("f_area"), MIVATIXPrefix("Fu"), MIVATIXLinkedDocumentsWindowId(1270), MIVATIXPrimaryKeyFeedName(column: "fu_pk"), MIVATIXItemTypeId(7), MIVATIXDetailScreenType(typeof(DetailScreen))]
	public class MIVATIXArea : MIVATIXBusinessObject {
		/// <summary>
		/// FullActive and FuActive are separate flags read from different columns; only FuActive
		/// starts true, and only FuActive is checked in PerformInternalValidation.
		/// </summary>
		[MIVATIXFeedName(column: "fu_activeComputed")]
		public bool FullActive { get; set; }
		[MIVATIXFeedName(column: "fu_active")]
		public bool FuActive { get; set; } = true;
		[MIVATIXFeedName(column: "fu_assignable")]
		public bool FuAssignable { get; set; }
		[MIVATIXFeedName(column: "apwa_description")]
		public string ApwaDescription { get; set; }
		[MIVATIXFeedName(column: "fu_apwa_fk")]
		public long? FuApwaId { get; set; }
		[MIVATIXFeedName(column: "fu_asbestos")]
		public bool FuAsbestos { get; set; }
		[MIVATIXFeedName(column: "fu_confinedSpace")]
		public bool FuConfinedSpace { get; set; }
		[MIVATIXFeedName(column: "fu_custodial")]
		public bool FuCustodial { get; set; }
		[MIVATIXFeedName(column: "fu_custodialPriority")]
		public int? FuCustodialPriority { get; set; }
		[MIVATIXFeedName(column: "fu_occupancy")]
		public decimal? FuOccupancy { get; set; }
		[MIVATIXFeedName(column: "fd_name")]
		public string FdName { get; set; }
		[MIVATIXFeedName(column: "fb_name")]
		public string FbName { get; set; }
		[MIVATIXFeedName(column: "ff_description")]
		public string FfDescription { get; set; }
		[MIVATIXFeedName(column: "wa_description")]
		public string WaDescription { get; set; }
		[MIVATIXFeedName(column: "was_description")]
		public string WasDescription { get; set; }
		[MIVATIXFeedName(column: "fu_hazardousMaterial")]
		public bool FuHazardousMaterial { get; set; }
		[MIVATIXFeedName(column: "fu_description")]
		public string FuDescription { get; set; }
		[MIVATIXFeedName(column: "fu_parent_fk")]
		public long? FuParentId { get; set; }
		[MIVATIXFeedName(column: "fu_inspectionRequired")]
		public bool FuInspectionRequired { get; set; }
		[MIVATIXFeedName(column: "ff_code")]
		public string FfCode { get; set; }
		[MIVATIXFeedName(column: "fnc_code")]
		public string FncCode { get; set; }
		[MIVATIXFeedName(column: "fnc_description")]
		public string FncDescription { get; set; }
		[MIVATIXFeedName(column: "fu_fnc_fk")]
		public long? FuFncId { get; set; }
		[MIVATIXFeedName(column: "lastInspected")]
		public DateTime? LastInspected { get; set; }
		[MIVATIXFeedName(column: "fu_lead")]
		public bool FuLead { get; set; }
		[MIVATIXFeedName(column: "fu_mold")]
		public bool FuMold { get; set; }
		[MIVATIXFeedName(column: "fu_phoneMain")]
		public string FuPhoneMain { get; set; }
		[MIVATIXFeedName(column: "fu_warrantyDate")]
		public DateTime? FuWarrantyDate { get; set; }
		[MIVATIXFeedName(column: "fu_parkingCount")]
		public int? FuParkingCount { get; set; }
		[MIVATIXFeedName(column: "fd_pk")]
		public long? FuFdId { get; set; }
		[MIVATIXFeedName(column: "fu_fb_fk")]
		public long? FuFbId { get; set; }
		[MIVATIXFeedName(column: "fu_ff_fk")]
		public long? FuFfId { get; set; }
		[MIVATIXFeedName(column: "fu_squareFootage")]
		public decimal? FuSquareFootage { get; set; }
		[MIVATIXFeedName(column: "fu_unitID")]
		public string FuUnitNumber { get; set; }
		[MIVATIXFeedName(column: "fu_parent_unitID")]
		public string FuParentUnitNumber { get; set; }
		[MIVATIXFeedName(column: "fu_roomNumber")]
		public string FuRoomNumber { get; set; }
		[MIVATIXFeedName(column: "udf_255Char1")]
		public string Udf255Char1 { get; set; }
		[MIVATIXFeedName(column: "udf_boolean1")]
		public bool UdfBoolean1 { get; set; }
		[MIVATIXFeedName(column: "fu_usableSquareFootage")]
		public decimal? FuUsableSquareFootage { get; set; }
		/// <summary>
		/// FuWaId and FuWasId are the two stored halves of the area type; FuWaCombinedId below
		/// names the same fu_wa_fk column under the opposite constraint string and is not stored
		/// itself.
		/// </summary>
		[MIVATIXFeedName(column: "fu_wa_fk", constraints: ">=7")]
		public long? FuWaId { get; set; }
		[MIVATIXFeedName(column: "fu_was_fk", constraints: ">=7")]
		public long? FuWasId { get; set; }
		[MIVATIXFeedName(column: "fu_wa_fk", constraints: "<7")]
		[SQLite.Ignore]
		public long? FuWaCombinedId {
			// FuWasId wins when set: with FuWasId 30 and FuWaId 12 this returns 30, with FuWasId
			// null it returns 12, and it returns null when both are null.
			get => FuWasId ?? FuWaId;
			set {
				// A null value skips the lookup, so SetCombinedIds gets null for both the
				// area-type id and its parent; the ?. operators keep a missing area type from
				// throwing.
				MIVATIXAreaType at = value.HasValue ? MIVATIXUtility.SharedDbConnection.FindById<MIVATIXAreaType>(value) : null;
				MIVATIXUtility.SetCombinedIds(value, out long? sid, out long? wid, at?.Id, at?.WaParentID);
				// Both halves are overwritten from the SetCombinedIds outputs, so any assignment
				// replaces the earlier FuWaId and FuWasId together.
				FuWaId = wid;
				FuWasId = sid;
			}
		}
		[MIVATIXFeedName(column: "originatedOnDeviceForServer")]
		public DateTime? OriginatedOnDeviceForServer { get; set; }
		[MIVATIXFeedName(column: "fuDpFk")]
		public long? FuDpId { get; set; }
		[MIVATIXFeedName(column: "dpName")]
		public string DpName { get; set; }
		[MIVATIXFeedName(column: "fuCstFk")]
		public long? FuCstId { get; set; }
		[MIVATIXFeedName(column: "cstCode")]
		public string CstCode { get; set; }
		[MIVATIXFeedName(column: "isGroupItem")]
		public bool IsGroupItem { get; set; }
		[MIVATIXFeedName(column: "flooringCode1", documentVersion: "5.1.42")]
		public string FuFlooringCode1 { get; set; }
		[MIVATIXFeedName(column: "flooringCode2", documentVersion: "5.1.42")]
		public string FuFlooringCode2 { get; set; }
		[MIVATIXFeedName(column: "flooringDescription1", documentVersion: "5.1.42")]
		public string FuFlooringDescription1 { get; set; }
		[MIVATIXFeedName(column: "flooringDescription2", documentVersion: "5.1.42")]
		public string FuFlooringDescription2 { get; set; }
		[MIVATIXFeedName(column: "fu_flrt1_fk", documentVersion: "5.1.42")]
		public long? FuFlrt1Id { get; set; }
		[MIVATIXFeedName(column: "fu_flrt2_fk", documentVersion: "5.1.42")]
		public long? FuFlrt2Id { get; set; }
		[MIVATIXFeedName(column: "fu_GIS_uniqueID")]
		public string FuGISUniqueNumber { get; set; }
		[MIVATIXFeedName(column: "fu_x_coordinate")]
		public decimal? FuXCoordinate { get; set; }
		[MIVATIXFeedName(column: "fu_y_coordinate")]
		public decimal? FuYCoordinate { get; set; }

		/// <summary>
		/// FuUnitNumber doubles as the display number, so a unit number rebuilt during validation
		/// also changes what is shown.
		/// </summary>
		[SQLite.Ignore]
		public override string RecordNumberForDisplay => FuUnitNumber;

		/// <summary>
		/// Maps each of six dependent types to the name of one of its properties; a new dictionary
		/// is built on every read, so changes to a returned instance are not kept.
		/// </summary>
		[SQLite.Ignore]
		public override Dictionary<Type, string> DependentClasses => new Dictionary<Type, string>() {
			{ typeof(MIVATIXAsset), "PFuId" },
			{ typeof(MIVATIXVehicle), "FvFuId" },
			{ typeof(MIVATIXEquipment), "FmFuId" },
			{ typeof(MIVATIXToolCrib), "CrFuId" },
			{ typeof(TMACEEquipment), "CeFuId" },
			{ typeof(TMAITEquipment), "ItfmFuId" }
		};

		/// <summary>
		/// Resolves through the combined id, so it finds the FuWasId area type when that is set and
		/// the FuWaId one otherwise.
		/// </summary>
		[SQLite.Ignore]
		public MIVATIXAreaType AreaType => BelongsToLookup<MIVATIXAreaType>(FuWaCombinedId);
		[SQLite.Ignore]
		public MIVATIXBuilding Building => BelongsToLookup<MIVATIXBuilding>(FuFbId);

		/// <summary>
		/// Passes the building id and the room number as search values, with a constraints entry
		/// naming both columns and the option flags as given. Each result is cast with as, so any
		/// item that is not an MIVATIXArea becomes a null entry in the list instead of throwing.
		/// </summary>
		public static async Task<List<MIVATIXArea>> PullArea(long building_id, string room_number) {
			return (await VStatic.For<MIVATIXArea>().LiveSearch(new Dictionary<string, object> {
				{ "fu_fb_fk", building_id },
				{ "fu_roomNumber|equals", room_number }, { "constraints", "fu_fb_fk, fu_roomNumber" } },
				new Dictionary<string, object> { { "hydrated", true }, { "rawConstraints", true }, { "searchIfEmpty", true } })).Select(x => x as MIVATIXArea).ToList();
		}

		/// <summary>
		/// The copy keeps every other value from the base duplicate but loses its unit number, room
		/// number and both user-defined fields; with FuRoomNumber null, validation builds no unit
		/// number until a room number is entered.
		/// </summary>
		public override MIVATIXBusinessObject DuplicateObject() {
			MIVATIXBusinessObject bo = base.DuplicateObject();
			if (bo is MIVATIXArea w) {
				w.FuUnitNumber = null;
				w.FuRoomNumber = null;
				w.UdfBoolean1 = false;
				w.Udf255Char1 = null;
			}
			return bo;
		}

		public override void PerformInternalValidation() {
			base.PerformInternalValidation();
			// A blank parent tag never raises the error; the == comparison is ordinal and
			// case-sensitive, so "A-1" and "a-1" count as different.
			if (!string.IsNullOrWhiteSpace(FuParentUnitNumber) && FuParentUnitNumber == FuUnitNumber) {
				SetTransientError("InternalParentTagCompare",
					MIVATIXUtility.Translate("iPadSystemMessages/msgParentChild", "Parent tag cannot be the same as the child tag."));
			} else {
				ClearTransientError("InternalParentTagCompare");
			}
			// Only the building id is tested here, not whether a building record exists for it.
			if (FuFbId == null) {
				SetTransientError("BuildingRequired",
					MIVATIXUtility.Translate("iPadSystemMessages/msgBuildingRequired", "Building is required"));
			}
			else {
				ClearTransientError("BuildingRequired");
			}

			// A unit number is built only when a room number is set, the building resolves with a
			// non-null FbCode, and Id is zero or below; records with a positive Id keep their
			// stored unit number.
			if ((FuRoomNumber != null) &&(Building?.FbCode!=null)&& (Id <= 0)) {
				// For example, building code B7 and room 204 give B7-204; an empty room number
				// still passes the null test and gives B7-.
				string newUnitNo = Building.FbCode + "-" + FuRoomNumber;
				if (!newUnitNo.Equals(FuUnitNumber)) {
					FuUnitNumber = newUnitNo;
				}


				// Any other stored area with the same unit ID counts as a clash. Records outside the
				// branch above keep whatever uniqueness error they last had.
				if (MIVATIXUtility.SharedDbConnection.HasOtherByUniqueName(typeof(MIVATIXArea), "FuUnitNumber", FuUnitNumber, Id)) {
					// The check runs after the rebuild above, so it tests the new unit number,
					// with this record's Id passed alongside it.
					SetTransientError("InternalTagUniqueness",
						MIVATIXUtility.Translate("iPadSystemMessages/msgUniqueUnitID", "Unit ID must be unique"));
				}else
				{
					ClearTransientError("InternalTagUniqueness");
				}
			}
			// Deactivation is refused only for group items: the error is set when FuActive is
			// false and IsGroupItem is true, and cleared in the other three combinations.
			if (FuActive) {
				ClearTransientError("InactivateGroupItem");
			} else {
				if (IsGroupItem) {
					SetTransientError("InactivateGroupItem",
						MIVATIXUtility.Translate("iPadSystemMessages/msgInactivateGroupItem", "This item is in an active group, de-activation is not permitted. Remove the item from the group or de-activate the group."));
				} else {
					ClearTransientError("InactivateGroupItem");
				}
			}
		}
	}
}
