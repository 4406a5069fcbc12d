/*
 * Lookup record for area functions, holding a code, a description and an active flag that starts
 * true; MIVATIXArea holds its id in FuFncId, beside its own properties named after the same code
 * and description columns.
 */
using EvriDor; using EvriDor.DataModel;

namespace PelroDex.DataModel {
	[MIVATIXStaticModel, MIVATIXFeedCategory("LookupBusinessObjects"), MIVATIXFeedClass("AreaFunction"), MIVATIXFeedName("f_areaFunction"), MIVATIXPrefix("Fnc"), MIVATIXPrimaryKeyFeedName("fnc_pk")]
	public class MIVATIXAreaFunction : MIVATIXBusinessObject {
		[MIVATIXFeedName(column: "fnc_active")]
		public bool FncActive { get; set; } = true;
		[MIVATIXFeedName(column: "fnc_code")]
		public string FncCode { get; set; }
		[MIVATIXFeedName(column: "fnc_description")]
		public string FncDescription { get; set; }
	}
}
