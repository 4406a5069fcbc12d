/*
 * Represents a room inspection record mapped from the f_riInspection feed, exposing its area, form
 * rating, point exception and inspector links as lookup properties.
 * AdditionalEncapsulationObjectMethods lists those property names with their record types, and
 * ShouldForceUnhydratedEncapsulation singles out the area link type; both override base-class
 * hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriDor.DataModel;
using EvriDor.UI;
using PelroDex.Screens.RoomInspection;

namespace PelroDex.DataModel
{
		[MIVATIXSyncableModel]
		[MIVATIXFeedCategory("RoomInspectionBusinessObjects")]
		[MIVATIXFeedClass("RoomInspection")]
		[MIVATIXFeedName("f_riInspection")]
		[MIVATIXPrefix("Rinp")]
		[MIVATIXDetailScreenType(typeof(DetailScreen))]
		[MIVATIXPrimaryKeyFeedName("rinp_pk")]

		public class MIVATIXRoomInspection : MIVATIXBusinessObject
		{
			[MIVATIXFeedName("ifm_code")]
			public string IfmCode { get; set; }
			[MIVATIXFeedName("ifm_description")]
			public string IfmDescription { get; set; }
			[MIVATIXFeedName("ift_code")]
			public string IftCode { get; set; }
			[MIVATIXFeedName("ift_description")]
			public string IftDescription { get; set; }
			[MIVATIXFeedName("ifts_code")]
			public string IftsCode { get; set; }
			[MIVATIXFeedName("ifts_description")]
			public string IftsDescription { get; set; }
			[MIVATIXFeedName("irt_code")]
			public string IrtCode { get; set; }
			[MIVATIXFeedName("irt_description")]
			public string IrtDescription { get; set; }
			[MIVATIXFeedName("irts_code")]
			public string IrtsCode { get; set; }
			[MIVATIXFeedName("irts_description")]
			public string IrtsDescription { get; set; }
			[MIVATIXFeedName("rc_code")]
			public string RcCode { get; set; }
			[MIVATIXFeedName("rc_name")]
			public string RcName { get; set; }
			[MIVATIXFeedName("rinp_closeDate")]
			public DateTime? RinpCloseDate { get; set; }
			[MIVATIXFeedName("rinp_custodial")]
			public virtual bool RinpCustodial
			{
				get
				{
					return IsRICustodial;
				}

				set
				{
					value = IsRICustodial;
				}
			}
			[MIVATIXFeedName("rinp_description")]
			public string RinpDescription { get; set; }
			[MIVATIXFeedName("rinp_ifm_fk")]
			public long? RinpIfmId { get; set; }
			[MIVATIXFeedName("rinp_inspectionDate")]
			public DateTime? RinpInspectionDate { get; set; }
			[MIVATIXFeedName("rinp_irt_fk")]
			public long? RinpIrtId { get; set; }
			[MIVATIXFeedName("rinp_number")]
			public int? RinpNumber { get; set; }
			[MIVATIXFeedName("rinp_pk")]
			public int? RinpId { get; set; }
			[MIVATIXFeedName("rinp_rc_fk")]
			public long? RinpRcId { get; set; }
			[MIVATIXFeedName("ifm_lt_fk")]
			public long? IfmLtFk { get; set; }

			[SQLite.Ignore]
			public override Dictionary<string, Type> AdditionalEncapsulationObjectMethods
			{
				get
				{
					// Builds a new dictionary on each read. The keys match property names on this
					// class, and the dotted key reaches RatingsGeneratingException on each
					// FormPointExceptions entry; Add throws on a duplicate key.
					var encapsulationProperties = new Dictionary<string, Type>();
					encapsulationProperties.Add("AreaLinks", typeof(MIVATIXRoomInspectionAreaLink));
					encapsulationProperties.Add("FormRatings", typeof(MIVATIXRoomInspectionFormRatingLink));
					encapsulationProperties.Add("FormPointExceptions", typeof(MIVATIXRoomInspectionFormPointExceptionLink));
					encapsulationProperties.Add("FormPointExceptions.RatingsGeneratingException", typeof(MIVATIXRoomInspectionFormPointExceptionRatingLink));
					encapsulationProperties.Add("Inspectors", typeof(MIVATIXRoomInspectionPersonnelLink));

					return encapsulationProperties;
				}
			}

			public override bool ShouldForceUnhydratedEncapsulation(Type t)
			{
				// Area links always answer true; every other type gets the base answer.
				if (t == typeof(MIVATIXRoomInspectionAreaLink))
				{
					return true;
				}
				return base.ShouldForceUnhydratedEncapsulation(t);
			}
			[SQLite.Ignore]
			public List<MIVATIXRoomInspectionFormRatingLink> FormRatings
			{
				get
				{
					// Matched on the inspection's form id, RinpIfmId, rather than this
					// inspection's own key, so inspections sharing a form see the same ratings.
					return DbConnection.QueryForRecords(typeof(MIVATIXRoomInspectionFormRatingLink), "RatfIfmId", RinpIfmId).Cast<MIVATIXRoomInspectionFormRatingLink>().ToList();
				}
			}

			[SQLite.Ignore]
			public List<MIVATIXRoomInspectionFormPointExceptionLink> FormPointExceptions
			{
				get
				{
					// Uses the same form-level matching as FormRatings, through PtsfIfmId.
					return DbConnection.QueryForRecords(typeof(MIVATIXRoomInspectionFormPointExceptionLink), "PtsfIfmId", RinpIfmId).Cast<MIVATIXRoomInspectionFormPointExceptionLink>().ToList();
				}
			}

			[SQLite.Ignore]
			public List<MIVATIXRoomInspectionAreaLink> AreaLinks
			{
				get
				{
					return HasManyLookup<MIVATIXRoomInspectionAreaLink>("IphRinpId");
				}
			}

			[SQLite.Ignore]
			public List<MIVATIXRoomInspectionPersonnelLink> Inspectors
			{
				get
				{
					return HasManyLookup<MIVATIXRoomInspectionPersonnelLink>("RinpwkRinpId");
				}
			}

			/// <summary>
			/// Always false here; it is virtual so a subtype can return true, which RinpCustodial
			/// then reports.
			/// </summary>
			[SQLite.Ignore]
			public virtual bool IsRICustodial
			{
				get
				{
					return false;
				}
			}

			public override bool InheritsStateFromChildren
			{
				get
				{
					return false;
				}
			}
		}
}
