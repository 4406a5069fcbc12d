/*
 * Carries a work order record tied to a room inspection: its number, request and completion dates,
 * descriptive text, location unit and item tag details. Two lookups resolve the related area link
 * and inspection from the keys stored with it. No behaviour beyond these mapped columns and
 * lookups is defined here.
 */
using System;
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
	[MIVATIXPrimaryKeyFeedName("wo_pk"), MIVATIXDependentModel, MIVATIXPrefix("Wo")]
	[MIVATIXFeedClass("WorkOrderHistory"), MIVATIXFeedName("f_WorkOrder")]
	[MIVATIXFeedCategory("TransactionBusinessObjects")]
	public class MIVATIXRoomInspectionWorkOrderHistory : MIVATIXBusinessObject {
		public MIVATIXRoomInspectionWorkOrderHistory() : base ()
		{

		}

		#region Columns
		/// <summary>
		/// Maps wo_pk, the same column the class declares as its primary key name.
		/// </summary>
		[MIVATIXFeedName("wo_pk")]
		public Nullable<long> WoId { get; set; }

		[MIVATIXFeedName("wo_number")]
		public string WoNumber { get; set; }

		/// <summary>
		/// Both dates are nullable, so a missing date stays null rather than becoming a default
		/// DateTime.
		/// </summary>
		[MIVATIXFeedName("wo_requestDate")]
		public Nullable<DateTime> WoRequestDate { get; set; }

		[MIVATIXFeedName("wo_completionDate")]
		public Nullable<DateTime> WoCompletionDate { get; set; }

		[MIVATIXFeedName("rc_name")]
		public string RcName { get; set; }

		[MIVATIXFeedName("pri_description")]
		public string PriDescription { get; set; }

		[MIVATIXFeedName("wc_description")]
		public string WcDescription { get; set; }

		[MIVATIXFeedName("wo_actionRequested")]
		public String WoActionRequested { get; set;}

		[MIVATIXFeedName("ivh_irh_fk")]
		public Nullable<long> IvhIrhId { get; set; }

		[MIVATIXFeedName("fu_unitid")]
		public string FuUnitNumber { get; set; }

		[MIVATIXFeedName("fu_description")]
		public string FuDescription { get; set; }

		[MIVATIXFeedName("woItemTypeString")]
		public string WoItemTypeString { get; set; }

		[MIVATIXFeedName("wo_itemType_fk")]
		public Nullable<long> WoItemTypeId { get; set; }

		[MIVATIXFeedName("tagNumber")]
		public string WoTagNumber { get; set; }

		[MIVATIXFeedName("tagDescription")]
		public string WoTagDescription { get; set; }

		/// <summary>
		/// Holds the iph_fu_fk column. AreaLink below uses it as its lookup key.
		/// </summary>
		[MIVATIXFeedName("iph_fu_fk")]
		public Nullable<long> FuId { get; set; }

		[MIVATIXFeedName("iph_rinp_fk")]
		public Nullable<long> RinpId { get; set; }
		#endregion

		#region Calculated properties and Backing Fields
		[Ignore]
		public MIVATIXRoomInspectionAreaLink AreaLink {
			// Resolved from FuId rather than from a dedicated area link id column. Inspection
			// resolves from RinpId, which holds iph_rinp_fk.
			get { return BelongsToLookup<MIVATIXRoomInspectionAreaLink>(FuId); }
		}

		[Ignore]
		public MIVATIXRoomInspection Inspection {
			get { return BelongsToLookup<MIVATIXRoomInspection>(RinpId); }
		}
		#endregion
	}
}
