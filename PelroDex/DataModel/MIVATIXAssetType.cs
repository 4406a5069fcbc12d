/*
 * Lookup record for asset types, with a code, a description, an optional parent id and an active
 * flag that starts true, keyed by the ac_pk column.
 */
using EvriDor; using EvriDor.DataModel;

namespace PelroDex.DataModel {
	[MIVATIXStaticModel, MIVATIXFeedCategory("LookupBusinessObjects"), MIVATIXFeedClass("AssetType"), MIVATIXFeedName("f_assetType"), MIVATIXPrefix("Ac"), MIVATIXItemTypeId(15), MIVATIXPrimaryKeyFeedName("ac_pk")]
	public class MIVATIXAssetType : MIVATIXBusinessObject {
		[MIVATIXFeedName(column: "ac_active")]
		public bool AcActive { get; set; } = true;
		[MIVATIXFeedName(column: "ac_description")]
		public string AcDescription { get; set; }
		[MIVATIXFeedName(column: "ac_parent_fk")]
		public long? AcParentId { get; set; }
		[MIVATIXFeedName(column: "ac_code")]
		public string AcCode { get; set; }
	}
}
