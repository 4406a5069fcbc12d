/*
 * Records a training request from the f_TrainingRequest feed. It ties a requester key, a class key
 * and an optional work task key to comment, email and date fields. A rejection is kept as three
 * separate values: the date, the person as text, and the reason.
 */
using System;

using EvriDor;
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
	[MIVATIXDependentModel]
	[MIVATIXPrefix("Treq")]
	[MIVATIXFeedName("f_TrainingRequest")]
	[MIVATIXFeedCategory("TransactionBusinessObjects")]
	[MIVATIXFeedClass("TrainingRequest")]
	[MIVATIXPrimaryKeyFeedName("treq_pk")]
	public class MIVATIXTrainingRequest : MIVATIXBusinessObject
	{
		[MIVATIXFeedName("treq_wk_fk")]
		public Int64? TreqWkId { get; set; }
		[MIVATIXFeedName("treq_class_fk")]
		public Int64? TreqClassId { get; set; }
		[MIVATIXFeedName("treq_comment")]
		public string TreqComment { get; set; }
		[MIVATIXFeedName("treq_email")]
		public string TreqEmail { get; set; }
		[MIVATIXFeedName("treq_wotask_fk")]
		public Int64? TreqWotaskId { get; set; }
		[MIVATIXFeedName("treq_itemtype_fk")]
		public Int64? TreqItemTypeId { get; set; }
		[MIVATIXFeedName("treq_lookuptype_fk")]
		public Int64? TreqLookuptypeId { get; set; }
		/// <summary>
		/// Nullable, so a request can be saved without a required date.
		/// </summary>
		[MIVATIXFeedName("treq_requiredDate")]
		public DateTime? TreqRequiredDate { get; set; }
		[MIVATIXFeedName("treq_rejectedDate")]
		public DateTime? TreqRejectedDate { get; set; }
		[MIVATIXFeedName("treq_rejectedBy")]
		public string TreqRejectedBy { get; set; }
		[MIVATIXFeedName("treq_rejectReason")]
		public string TreqRejectReason { get; set; }
	}
}
