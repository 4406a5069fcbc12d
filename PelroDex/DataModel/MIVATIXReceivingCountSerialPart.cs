/*
 * Holds a serial number and an optional warranty date for one batch line. RevdsRevdId links the
 * two ways: BatchLine reads it, and the line's SerialNumbers looks it up by name.
 */
using System;
using SQLite;
using EvriDor;
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
	/// <summary>
	/// One serial number received against a batch line. It is a dependent model under
	/// MIVATIXReceivingCountBatchDetail.
	/// </summary>
	[MIVATIXDependentModel]
	[MIVATIXFeedName("f_ReceivingCountSerialPart", null)]
	[MIVATIXFeedCategory("TransactionBusinessObjects")]
	[MIVATIXFeedClass("ReceivingCountBatch")]
	[MIVATIXPrimaryKeyFeedName("revds_pk")]
	[MIVATIXPrefix("Revds")]
	public class MIVATIXReceivingCountSerialPart : MIVATIXBusinessObject
	{
		public MIVATIXReceivingCountSerialPart()
		{
		}

		[Ignore]
		public MIVATIXReceivingCountBatchDetail BatchLine
		{
			get
			{
				// Null or unmatched RevdsRevdId values are passed through to the lookup unchanged.
				return this.BelongsToLookup<MIVATIXReceivingCountBatchDetail>(RevdsRevdId);
			}
		}

		[MIVATIXFeedName("revds_revd_fk", null)]
		public long? RevdsRevdId { get; set; }
		[MIVATIXFeedName("revds_serialNumber", null)]
		public string RevdsSerialNumber { get; set; }
		[MIVATIXFeedName("revds_warrantyDate", null)]
		public DateTime? RevdsWarrantyDate { get; set; }
	}
}
