/*
 * Static lookup of status values. Besides code, description and project, a set of flags marks
 * which kinds of record each status applies to, and a further flag marks it active.
 */
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
	[MIVATIXFeedCategory("LookupBusinessObjects")]
	[MIVATIXPrimaryKeyFeedName("SS_PK"),MIVATIXStaticModel, MIVATIXPrefix("Ss")]
	[MIVATIXFeedClass("Status"), MIVATIXFeedName("f_status")]
	[MIVATIXItemTypeId(122)]
	public class MIVATIXStatus:MIVATIXBusinessObject
	{
		#region Properties

		/// <summary>
		/// Feed names mix the SS_ and ss_ prefixes. Each string names its feed column exactly as
		/// written, so the case must stay as it is.
		/// </summary>
		[MIVATIXFeedName("SS_DESCRIPTION")]
		public string SsDescription { get; set; }

		[MIVATIXFeedName("SS_CODE")]
		public string SsCode { get; set; }

		[MIVATIXFeedName("SS_PROJECT")]
		public string SsProject { get; set; }

		[MIVATIXFeedName("SS_workorder")]
		public bool SsWorkOrder { get; set; }

		[MIVATIXFeedName("SS_ceequipment")]
		public bool SsAppliesToCEEquipment { get; set; }

		[MIVATIXFeedName("SS_equipment")]
		public bool SsAppliesToEquipment { get; set; }

		[MIVATIXFeedName("SS_itequipment")]
		public bool SsAppliesToITEquipment { get; set; }

		[MIVATIXFeedName("SS_requestlog")]
		public bool SsAppliesToRequestLog { get; set; }

		[MIVATIXFeedName("SS_PurchaseRequest")]
		public bool SsAppliesToPurchaseRequest { get; set; }

		[MIVATIXFeedName("ss_inspectionFinding")]
		public bool SsAppliesToInspectionFinding { get; set; }

		/// <summary>
		/// New instances count as active until the flag is set.
		/// </summary>
		[MIVATIXFeedName("ss_active")]
		public bool SsActive { get; set; } = true;
	 	#endregion
	}
}
