/*
 * Models a repair center from the f_repairCenter organization feed. It carries address and contact
 * fields, foreign-key ids for the work class, priority and the rc_ti_fk link, and the code and
 * description text of those related records held beside the ids. It is tagged with item type id
 * 125 and marked as a static model, while the other models here are syncable or dependent.
 */
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
	[MIVATIXFeedName("f_repairCenter", null)]
	[MIVATIXFeedCategory("OrganizationBusinessObjects")]
	[MIVATIXFeedClass("RepairCenter")]
	[MIVATIXPrimaryKeyFeedName("rc_pk")]
	[MIVATIXPrefix("Rc")]
	[MIVATIXItemTypeId(125)]
	[MIVATIXStaticModel]
	public class MIVATIXRepairCenter: MIVATIXBusinessObject
	{
		public MIVATIXRepairCenter()
		{
		}

		/// <summary>
		/// Address and contact fields are kept as plain strings, with no format checks in this
		/// class.
		/// </summary>
		[MIVATIXFeedName("rc_address1", null)]
		public string RcAddress1 { get; set; }
		[MIVATIXFeedName("rc_address2", null)]
		public string RcAddress2 { get; set; }
		[MIVATIXFeedName("rc_city", null)]
		public string RcCity { get; set; }
		[MIVATIXFeedName("rc_code", null)]
		public string RcCode { get; set; }
		[MIVATIXFeedName("rc_mailbox", null)]
		public string RcMailbox { get; set; }
		[MIVATIXFeedName("rc_name", null)]
		public string RcName { get; set; }
		[MIVATIXFeedName("rc_phone", null)]
		public string RcPhone { get; set; }
		[MIVATIXFeedName("rc_state", null)]
		public string RcState { get; set; }
		[MIVATIXFeedName("rc_zip", null)]
		public string RcZip { get; set; }
		[MIVATIXFeedName("rc_description", null)]
		public string RcDescription { get; set; }

		// FKs
		[MIVATIXFeedName("rc_wc_fk", null)]
		public long? RcWcId { get; set; }
		[MIVATIXFeedName("rc_pri_fk", null)]
		public long? RcPriId { get; set; }
		/// <summary>
		/// These flags are nullable, so null stays distinct from false. RcActive below is a plain
		/// bool.
		/// </summary>
		[MIVATIXFeedName("rc_PositionBasedRate", null)]
		public bool? RcPositionBasedRate { get; set; }
		[MIVATIXFeedName("rc_ti_fk", null)]
		public long? RcTiId { get; set; }

		[MIVATIXFeedName("ti_code", null)]
		public string TiCode { get; set; }
		[MIVATIXFeedName("ti_description", null)]
		public string TiDescription { get; set; }
		[MIVATIXFeedName("pri_code", null)]
		public string PriCode { get; set; }
		[MIVATIXFeedName("pri_description", null)]
		public string PriDescription { get; set; }
		[MIVATIXFeedName("wc_code", null)]
		public string WcCode { get; set; }
		[MIVATIXFeedName("wc_description", null)]
		public string WcDescription { get; set; }
		[MIVATIXFeedName("RC_CHARGE_DEF", null)]
		public bool? RcChargeDef { get; set; }
		[MIVATIXFeedName("rc_checkInTask_fk", null)]
		public long? RcCheckInTaskId { get; set; }
		[MIVATIXFeedName("rc_GIBypassCheckOut", null)]
		public bool? RcGIBypassCheckOut { get; set; }
		/// <summary>
		/// A new instance starts active until the feed sets the value.
		/// </summary>
		[MIVATIXFeedName("rc_active", null)]
		public bool RcActive { get; set; } = true;
	}
}
