/*
 * Models the header of a receiving count batch for one purchase order, which syncs through the
 * f_ReceivingCountBatch feed and is shown in the POReceiving DetailScreen. Its lines are found
 * through the RevdRevbId key, and each line's serial numbers through RevdsRevdId. These two levels
 * are listed in AdditionalEncapsulationObjectMethods by property path.
 */
using System;
using EvriDor.DataModel;
using EvriDor;
using System.Collections.Generic;
using PelroDex.Screens.POReceiving;

namespace PelroDex.DataModel
{
	[MIVATIXSyncableModel]
	[MIVATIXFeedName("f_ReceivingCountBatch", null)]
	[MIVATIXFeedCategory("TransactionBusinessObjects")]
	[MIVATIXFeedClass("ReceivingCountBatch")]
	[MIVATIXPrimaryKeyFeedName("revb_pk")]
	[MIVATIXPrefix("Revb")]
	[MIVATIXDetailScreenType(typeof(DetailScreen))]
	public class MIVATIXReceivingCountBatch : MIVATIXBusinessObject
	{
		/// <summary>
		/// The PO number identifies the batch on screen, and it is null when RevbPoNum has not been
		/// set.
		/// </summary>
		public override string RecordNumberForDisplay
		{
			get
			{
				return RevbPoNum;
			}
		}

		public List<MIVATIXReceivingCountBatchDetail> Details
		{
			get
			{
				// Calls the lookup on each read and does not keep a list here. It returns the
				// detail rows whose RevdRevbId equals this batch's key.
				return this.HasManyLookup<MIVATIXReceivingCountBatchDetail>("RevdRevbId");
			}
		}

		public override Dictionary<string, Type> AdditionalEncapsulationObjectMethods
		{
			get
			{
				// A new dictionary is built on each read. "Details.SerialNumbers" follows Details
				// and then each detail's SerialNumbers property.
				var encilinatedObjects = new Dictionary<string, Type>();
				encilinatedObjects.Add("Details", typeof(MIVATIXReceivingCountBatchDetail));
				encilinatedObjects.Add("Details.SerialNumbers", typeof(MIVATIXReceivingCountSerialPart));
				return encilinatedObjects;
			}
		}

		public MIVATIXReceivingCountBatch()
		{
		}

		// Basic Fields
		[MIVATIXFeedName("po_date", null)]
		public DateTime? PoDate { get; set; }
		[MIVATIXFeedName("po_wh_fk", null)]
		public long? PoWhId { get; set; }
		[MIVATIXFeedName("revb_po_fk", null)]
		public long? RevbPoId { get; set; }
		/// <summary>
		/// Mapped to the po_number column even though it carries the Revb prefix.
		/// </summary>
		[MIVATIXFeedName("po_number", null)]
		public string RevbPoNum { get; set; }
		[MIVATIXFeedName("revb_receiveDDate", null)]
		public DateTime? RevbReceivedDate { get; set; }
		[MIVATIXFeedName("WH_CODE", null)]
		public string RevbWhCode { get; set; }
		[MIVATIXFeedName("revb_wh_fk", null)]
		public long? RevbWhId { get; set; }
		[MIVATIXFeedName("revb_wk_fk", null)]
		public long? RevbWkId { get; set; }
		[MIVATIXFeedName("ven_name", null)]
		public string VenName { get; set; }
		[MIVATIXFeedName("WK_LST_1ST", null)]
		public string WkLastFirstName { get; set; }
	}
}
