/*
 * Links an exception recorded against an inspection point to its form exception entry, mapped from
 * the f_riInspectionAreaPointExceptionLink feed. Assigning FormIvhValfId fills the copied ids by
 * walking from the point link up to its area link and inspection.
 */
using System;
using EvriDor.DataModel;
using EvriDor.UI;

namespace PelroDex.DataModel
{
    [MIVATIXDependentModel]
		[MIVATIXFeedCategory("RoomInspectionBusinessObjects")]
    [MIVATIXFeedClass("RoomInspectionHistory")]
		[MIVATIXFeedName("f_riInspectionAreaPointExceptionLink", null)]
		[MIVATIXPrefix("Ivh")]
		[MIVATIXPrimaryKeyFeedName("ivh_pk")]

		public class MIVATIXRoomInspectionAreaPointExceptionLink : MIVATIXBusinessObject
		{
			[MIVATIXFeedName("iph_pk")]
			public long? IphId { get; set; }

			[MIVATIXFeedName("iph_rinp_fk")]
			public long? IphRinpId { get; set; }

			[MIVATIXFeedName("irh_pk")]
			public long? IrhId { get; set; }

			[MIVATIXFeedName("ivh_clnt_fk")]
			public long? IvhClntId { get; set; }

			[MIVATIXFeedName("ivh_ex_fk")]
			public long? IvhExId { get; set; }

			[MIVATIXFeedName("ivh_irh_fk")]
			public long? IvhIrhId { get; set; }

			[MIVATIXFeedName("ivh_quantity")]
			public int? IvhQuantity { get; set; }

			[MIVATIXFeedName("ivh_valf_fk")]
			public long? IvhValfId { get; set; }

			[MIVATIXFeedName("ivh_wo_fk")]
			public long? IvhWoId { get; set; }

			[MIVATIXFeedName("val_description")]
			public string ValDescription { get; set; }

			[MIVATIXFeedName("valf_pk")]
			public long? ValfId { get; set; }

			[MIVATIXFeedName("val_pk")]
			public long? ValId { get; set; }

			[MIVATIXFeedName("wo_number")]
			public string WoNumber { get; set; }

			[SQLite.Ignore]
			public MIVATIXRoomInspectionAreaPointLink AreaPointLink
			{
				get
				{
					return BelongsToLookup<MIVATIXRoomInspectionAreaPointLink>(IvhIrhId);
				}
			}

			[SQLite.Ignore]
			public MIVATIXRoomInspectionFormPointExceptionLink FormExceptionPointLink
			{
				get
				{
					return
					    BelongsToLookup<MIVATIXRoomInspectionFormPointExceptionLink>(IvhValfId);
				}
			}

			/// <summary>
			/// Order matters here. IvhValfId is set first because FormExceptionPointLink looks it
			/// up. IvhIrhId must already refer to a point link whose area link and inspection
			/// resolve, otherwise the chained lookups dereference null and throw.
			/// </summary>
			[SQLite.Ignore]
			public long? FormIvhValfId
			{
				set
				{
					IvhValfId = value;
					ValfId = value;
					ValId = FormExceptionPointLink.ValfValId;
					IphId = AreaPointLink.AreaLink.Id;
					IphRinpId = AreaPointLink.AreaLink.Inspection.Id;
					IrhId = IvhIrhId;
				}

				get
				{
					return IvhValfId;
				}
			}

			public override bool IsBlankObject
			{
				get
				{
					// A null IvhValfId converts to an empty string, so the record counts as blank
					// until a form exception is chosen.
					return String.IsNullOrEmpty(IvhValfId.ToString());
				}
			}
		}
}
