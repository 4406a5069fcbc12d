/*
 * Stores tool type lookups from the f_tooltype feed. A type may point to a parent type through
 * TtParentId, which ParentType resolves. The tool record's combined type key passes that parent id
 * into its split of type and subtype ids.
 */
using EvriDor;
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
	[MIVATIXStaticModel]
	[MIVATIXFeedClass("ToolType")]
	[MIVATIXPrefix("Tt")]
	[MIVATIXFeedName("f_tooltype")]
	[MIVATIXPrimaryKeyFeedName("tt_pk")]
	[MIVATIXItemTypeId(16)]
	[MIVATIXFeedCategory("LookupBusinessObjects")]
	public class MIVATIXToolType : MIVATIXBusinessObject
	{
		[Ignore]
		public MIVATIXToolType ParentType => BelongsToLookup<MIVATIXToolType>(TtParentId, false);

		[MIVATIXFeedName("tt_active")]
		public bool TtActive { get; set; } = true;
		[MIVATIXFeedName("tt_code")]
		public string TtCode { get; set; }
		[MIVATIXFeedName("tt_description")]
		public string TtDescription { get; set; }
		[MIVATIXFeedName("tt_parent_fk")]
		public long? TtParentId { get; set; }
	}
}
