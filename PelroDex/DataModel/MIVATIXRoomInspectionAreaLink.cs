/*
 * Models one inspected area of a room inspection, mapped from the f_riInspectionAreaLink feed,
 * carrying its own iph_ columns along with joined fu_, wa_, fb_, fd_, ff_ and cdtp_ columns. Its
 * point links drive both validation and status. PerformInternalValidation raises a transient error
 * when any point has local errors. CompletionStatusCode derives a one-letter code from IphDate and
 * the points' ratings, and CompletionStatus turns it into translated text through
 * CompletionStatusLangstrings. A set IphDate both finalises the status and makes the area
 * read-only.
 */
using System;
using System.Collections.Generic;
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;
using PelroDex.Screens.RoomInspection;

namespace PelroDex.DataModel
{
		[MIVATIXSyncableModel]
		[MIVATIXFeedCategory("RoomInspectionBusinessObjects")]
		[MIVATIXFeedClass("RoomInspectionAreaLink")]
		[MIVATIXFeedName("f_riInspectionAreaLink")]
		[MIVATIXPrefix("Iph")]
		[MIVATIXDetailScreenType(typeof(DetailScreen))]
		[MIVATIXPrimaryKeyFeedName("iph_pk")]
		[MIVATIXItemTypeId((long)MIVATIXItemType.RoomInspection)]

		public class MIVATIXRoomInspectionAreaLink : MIVATIXBusinessObject
		{
			[MIVATIXFeedName("iph_rinp_fk")]
			public long? IphRinpId { get; set; }
			[MIVATIXFeedName("iph_fu_fk")]
			public long? IphFuId { get; set; }
			[MIVATIXFeedName("iph_date")]
			public DateTime? IphDate { get; set; }
			[MIVATIXFeedName("iph_sequence")]
			public long? IphSequence { get; set; }
			[MIVATIXFeedName("iph_occupant")]
			public string IphOccupant { get; set; }
			[MIVATIXFeedName("iph_occupantComments")]
			public string IphOccupantComments { get; set; }
			[MIVATIXFeedName("iph_inspectorComments")]
			public string IphInspectorComments { get; set; }
			[MIVATIXFeedName("sig_item_fk")]
			public long? SigItemId { get; set; }

			[MIVATIXFeedName("fu_pk")]
			public long? FuId { get; set; }
			[MIVATIXFeedName("fu_unitID")]
			public string FuUnitNumber { get; set; }
			[MIVATIXFeedName("fu_description")]
			public string FuDescription { get; set; }
			[MIVATIXFeedName("fu_roomNumber")]
			public string FuRoomNumber { get; set; }
			[MIVATIXFeedName("wa_description")]
			public string WaDescription { get; set; }
			[MIVATIXFeedName("was_description")]
			public string WasDescription { get; set; }
			[MIVATIXFeedName("fb_pk")]
			public long? FbId { get; set; }
			[MIVATIXFeedName("fb_code")]
			public string FbCode { get; set; }
			[MIVATIXFeedName("fb_name")]
			public string FbName { get; set; }
			[MIVATIXFeedName("fd_pk")]
			public long? FdId { get; set; }
			[MIVATIXFeedName("fd_code")]
			public string FdCode { get; set; }
			[MIVATIXFeedName("fd_name")]
			public string FdName { get; set; }
			[MIVATIXFeedName("ff_pk")]
			public long? FfId { get; set; }
			[MIVATIXFeedName("ff_code")]
			public string FfCode { get; set; }
			[MIVATIXFeedName("ff_description")]
			public string FfDescription { get; set; }
			[MIVATIXFeedName("fu_cdtp_fk")]
			public long? FuCdtpId { get; set; }
			[MIVATIXFeedName("areaCdtpCode")]
			public string AreaCdtpCode { get; set; }
			[MIVATIXFeedName("areaCdtpDescription")]
			public string AreaCdtpDescription { get; set; }
			[MIVATIXFeedName("iph_cdtp_fk")]
			public long? IphCdtpId { get; set; }
			[MIVATIXFeedName("cdtp_code")]
			public string CdtpCode { get; set; }
			[MIVATIXFeedName("cdtp_description")]
			public string CdtpDescription { get; set; }

			public override string RecordNumberForDisplay
			{
				get
				{
					// Shows the unit description in place of a record number.
					return FuDescription;
				}
			}

			public override void PerformInternalValidation()
			{
				// Base validation runs first; the point scan then adds or removes only the
				// PointError entry.
				base.PerformInternalValidation();
				var hasPointErrors = false;

				// Visits every point even after an error is found; only whether any point had
				// errors matters.
				foreach (var point in AreaPointLinks)
				{
					if (point.HasLocalErrors)
					{
						hasPointErrors = true;
					}
				}

				if (hasPointErrors)
				{
					SetTransientError("PointError", MIVATIXUtility.Translate("iPadSystemMessages/msgRIPointError", "One or more points contains errors"));
				}
				else
				{
					// Cleared explicitly so the error disappears once no point has errors.
					ClearTransientError("PointError");
				}
			}

			[SQLite.Ignore]
			public MIVATIXRoomInspection Inspection
			{
				get
				{
					return
					    BelongsToLookup<MIVATIXRoomInspection>(IphRinpId);
				}
			}

			/// <summary>
			/// Resolves the same IphRinpId key as Inspection, but as a TMACDCustodialInspection.
			/// </summary>
			[SQLite.Ignore]
			public TMACDCustodialInspection CDInspection
			{
				get
				{
					return
					    BelongsToLookup<TMACDCustodialInspection>(IphRinpId);
				}
			}

			[SQLite.Ignore]
			public List<MIVATIXRoomInspectionAreaPointLink> AreaPointLinks
			{
				get
				{
					return HasManyLookup<MIVATIXRoomInspectionAreaPointLink>("IrhIphId", false, false);
				}
			}

			[SQLite.Ignore]
			public List<MIVATIXRoomInspectionMWI> MaintenanceWorthyItems
			{
				get
				{
					return HasManyLookup<MIVATIXRoomInspectionMWI>("AreaId");
				}
			}

			[SQLite.Ignore]
			public List<MIVATIXSignature> Signatures
			{
				get
				{
					// Matches on both SigItemId and this record's ItemTypeId, through the shared
					// connection rather than DbConnection.
					var db = MIVATIXUtility.SharedDbConnection;
					var parms = new Dictionary<string, object>();
					parms.Add("SigItemId", SigItemId);
					parms.Add("SigItemTypeId", ItemTypeId);
					return db.QueryForRecords<MIVATIXSignature>(parms);
				}
			}

			[SQLite.Ignore]
			public override Dictionary<string, Type> AdditionalEncapsulationObjectMethods
			{
				get
				{
					// The keys name this class's properties, and the dotted key reaches
					// AreaPtExcptLink on each AreaPointLinks entry.
					var encapsulationProperties = new Dictionary<string, Type>();
					encapsulationProperties.Add("AreaPointLinks", typeof(MIVATIXRoomInspectionAreaPointLink));
					encapsulationProperties.Add("MaintenanceWorthyItems", typeof(MIVATIXRoomInspectionMWI));
					encapsulationProperties.Add("AreaPointLinks.AreaPtExcptLink", typeof(MIVATIXRoomInspectionAreaPointExceptionLink));
					encapsulationProperties.Add("Signatures", typeof(MIVATIXSignature));

					return encapsulationProperties;
				}
			}

			[SQLite.Ignore]
			public bool IsAreaEditable
			{
				get
				{
					// Areas are editable while they are not complete
					if (IphDate != null)
					{
						return false;
					}
					else
					{
						return true;
					}
				}
			}

			[SQLite.Ignore]
			public bool HasSignature
			{
				get
				{
					if (SigItemId != null)
					{
						return true;
					}
					return false;
				}
			}

			[SQLite.Ignore]
			public string CompletionStatusCode
			{
				get
				{
					// Once set to Complete, nothing can change it back to something else
					if (IphDate != null)
					{
						return "F";
					}
					// oneError only records that at least one point exists. Any rated point sets
					// oneRating, and any unrated one clears allRatings. Example: three points with
					// two IrhRatfId values give P, all three rated give C, none rated give I, and
					// no points give null.
					bool oneError = false;
					bool oneRating = false;
					bool allRatings = true;
					foreach (MIVATIXRoomInspectionAreaPointLink aplink in AreaPointLinks)
					{
						oneError = true;
						if (aplink.IrhRatfId != null)
						{
							oneRating = true;
						}
						else
						{
							allRatings = false;
						}
					}

					if (!oneError)
					{
						return null;
					}
					else if (allRatings)
					{
						return "C";
					}
					else if (oneRating)
					{
						return "P";
					}
					else
					{
						return "I";
					}
				}
			}

			/// <summary>
			/// Maps each status code to a language-string key and its English text, both passed to
			/// Translate.
			/// </summary>
			[SQLite.Ignore]
			Dictionary<string, Tuple<string, string>> CompletionStatusLangstrings { get; set; } = new Dictionary<string, Tuple<string, string>>
			{
				{ "I", Tuple.Create("lblStatusI", "Not Done") },
				{ "P", Tuple.Create("lblStatusP", "Partial") },
				{ "C", Tuple.Create("lblStatusC", "Complete") },
				{ "F", Tuple.Create("lblStatusF", "Final") }
			};

			[SQLite.Ignore]
			public string CompletionStatus
			{
				get
				{
					// A SyncStatus of "4" suppresses the status text entirely.
					if (SyncStatus == "4")
					{
						return null;
					}
					var code = CompletionStatusCode;
					if (code == null || !CompletionStatusLangstrings.ContainsKey(code))
					{
						code = "I";
					}
					var pair = CompletionStatusLangstrings[code];
					var mivatixLangStringPrefix = MIVATIXApi.SharedInstance.MIVATIXLangStringPrefix;
					// The language section name is the API prefix followed by
					// RoomInspectionsIdentity.
					return MIVATIXUtility.Translate(mivatixLangStringPrefix + "RoomInspectionsIdentity", pair.Item1, pair.Item2);
				}
			}
		}
}
