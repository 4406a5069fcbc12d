/*
 * Models one purchase order line inside a receiving count batch, with ordered, balance and
 * received quantities. It points up to its batch through RevdRevbId and down to its serial
 * numbers, which find it through RevdsRevdId. The flags IsOTP and RevdPaSerialized are turned into
 * booleans for the screen.
 */
using SQLite;
using System.Collections.Generic;
using EvriDor;
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
	/// <summary>
	/// Marked as a dependent model in the same feed class as the batch header, so it is listed
	/// under the header rather than standing alone.
	/// </summary>
	[MIVATIXDependentModel]
	[MIVATIXFeedName("f_ReceivingCountBatchDetail", null)]
	[MIVATIXFeedCategory("TransactionBusinessObjects")]
	[MIVATIXFeedClass("ReceivingCountBatch")]
	[MIVATIXPrimaryKeyFeedName("revd_pk")]
	[MIVATIXPrefix("Revd")]
	public class MIVATIXReceivingCountBatchDetail : MIVATIXBusinessObject
	{
		public MIVATIXReceivingCountBatchDetail()
		{
		}

		[Ignore]
		public List<MIVATIXReceivingCountSerialPart> SerialNumbers
		{
			get {
				// Serial parts whose RevdsRevdId matches this line's key. The lookup runs on every
				// read.
				return this.HasManyLookup<MIVATIXReceivingCountSerialPart>("RevdsRevdId");
			}
		}

		[Ignore]
		public MIVATIXReceivingCountBatch BatchHeader
		{
			get
			{
				// Resolves the header from RevdRevbId, which is nullable.
				return this.BelongsToLookup<MIVATIXReceivingCountBatch>(RevdRevbId);
			}
		}

		[Ignore]
		public bool isOTPAsBool
		{
			get
			{
				// Only an exact "Y" counts as true. Values such as "y", "N", an empty string or
				// null all give false.
				return IsOTP == "Y";
			}
		}

		[Ignore]
		public bool ShouldShowQuantity
		{
			get
			{
				// A serialized part reports false here, so the quantity is hidden for it.
				return !RevdPaSerialized;
			}
		}

		[MIVATIXFeedName("fpo_balance", null)]
		public decimal? FpoBalance { get; set; }
		[MIVATIXFeedName("fpo_lineNumber", null)]
		public int? FpoLineNumber { get; set; }
		[MIVATIXFeedName("fpo_quantity", null)]
		public decimal? FpoQuantity { get; set; }
		[MIVATIXFeedName("isOTP", null)]
		public string IsOTP { get; set; }
		[MIVATIXFeedName("itemType_fk", null)]
		public long? RevdItemTypeId { get; set; }
		[MIVATIXFeedName("itemType_langstring", null)]
		public string RevdItemTypeLangstring { get; set; }
		[MIVATIXFeedName("orderUnitAndQuantity", null)]
		public string OrderUnitAndQuantity { get; set; }
		[MIVATIXFeedName("pa_orderUnitQuantity", null)]
		public int? PaOrderUnitQuantity { get; set; }
		[MIVATIXFeedName("revd_detailCode", null)]
		public string RevdDetailCode { get; set; }
		[MIVATIXFeedName("revd_detailDescription", null)]
		public string RevdDetailDescription { get; set; }
		[MIVATIXFeedName("revd_fpo_fk", null)]
		public long? RevdFpoId { get; set; }
		/// <summary>
		/// Non-nullable, so a row without a value reads as false and ShouldShowQuantity returns
		/// true.
		/// </summary>
		[MIVATIXFeedName("pa_serialized", null)]
		public bool RevdPaSerialized { get; set; }
		[MIVATIXFeedName("fpo_po_fk", null)]
		public long? RevdPoId { get; set; }
		[MIVATIXFeedName("revd_quantity", null)]
		public decimal? RevdQuantity { get; set; }
		/// <summary>
		/// Foreign key to the batch header. Both BatchHeader and the header's Details lookup rely
		/// on it.
		/// </summary>
		[MIVATIXFeedName("revd_revb_fk", null)]
		public long? RevdRevbId { get; set; }
	}
}
