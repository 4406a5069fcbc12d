/*
 * Models a regulatory body from the f_regulatoryBody lookup feed, with a code, a name and an
 * active flag.
 */
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
	[MIVATIXFeedName("f_regulatoryBody", null)]
	[MIVATIXFeedCategory("LookupBusinessObjects")]
	[MIVATIXFeedClass("RegulatoryBody")]
	[MIVATIXPrimaryKeyFeedName("rb_pk")]
	[MIVATIXPrefix("Rb")]
	[MIVATIXSyncableModel]
	public class MIVATIXRegulatoryBody: MIVATIXBusinessObject
	{
		public MIVATIXRegulatoryBody()
		{
		}

		[MIVATIXFeedName("rb_code", null)]
		public string RbCode { get; set; }
		[MIVATIXFeedName("rb_name", null)]
		public string RbName { get; set; }
		/// <summary>
		/// A new instance starts active until the feed sets the value.
		/// </summary>
		[MIVATIXFeedName("rb_active", null)]
		public bool RbActive { get; set; } = true;
	}
}
