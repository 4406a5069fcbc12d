/*
 * Models a rejection reason from the f_rejection feed, which holds only a description.
 */
using EvriDor.DataModel;
using EvriDor;

namespace PelroDex.DataModel
{
	[MIVATIXFeedName("f_rejection", null)]
	[MIVATIXFeedCategory("TransactionBusinessObjects")]
	[MIVATIXFeedClass("Rejection")]
	[MIVATIXPrimaryKeyFeedName("rej_pk")]
	[MIVATIXPrefix("Rej")]
	[MIVATIXSyncableModel]
	public class MIVATIXRejection : MIVATIXBusinessObject
	{
		public MIVATIXRejection()
		{

		}

		[MIVATIXFeedName("rej_description", null)]
		public string RejDescription { get; set; }
	}
}
