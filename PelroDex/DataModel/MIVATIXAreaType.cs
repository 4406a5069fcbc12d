/*
 * Lookup record for area types, with a code, a description, an optional parent id and an active
 * flag that starts true. The FuWaCombinedId setter in MIVATIXArea fetches one by id and hands its
 * Id and WaParentID to SetCombinedIds.
 */
using EvriDor; using EvriDor.DataModel;

namespace PelroDex.DataModel {
	[MIVATIXStaticModel, MIVATIXFeedCategory("LookupBusinessObjects"), MIVATIXFeedClass("AreaType"), MIVATIXFeedName("f_areaType"), MIVATIXPrefix("Wa"), MIVATIXItemTypeId(20), MIVATIXPrimaryKeyFeedName("wa_pk")]
	public class MIVATIXAreaType : MIVATIXBusinessObject {
		[MIVATIXFeedName(column: "wa_active")]
		public bool WaActive { get; set; } = true;
		[MIVATIXFeedName(column: "wa_parent_fk")]
		public long? WaParentID { get; set; }
		[MIVATIXFeedName(column: "wa_description")]
		public string WaDescription { get; set; }
		[MIVATIXFeedName(column: "wa_code")]
		public string WaCode { get; set; }

		/// <summary>
		/// Returns WaDescription unchanged and is kept out of the SQLite table.
		/// </summary>
		[SQLite.Ignore] public string TypeDescription => WaDescription;
	}
}
