/*
 * Holds utility service lookups from f_utilityService, which meters reference through UmeterEtId.
 * EtActive starts true for records created in code.
 */
using SQLite;
using System;
using EvriDor;
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
	[MIVATIXStaticModel]
	[MIVATIXPrefix("Et")]
    [MIVATIXFeedName("f_utilityService")]
	[MIVATIXPrimaryKeyFeedName("et_pk")]
	[MIVATIXFeedCategory("UtilityBusinessObjects")]
	[MIVATIXFeedClass("UtilityService")]
	public class MIVATIXUtilityService : MIVATIXBusinessObject
    {
		[MIVATIXFeedName("et_active")]
        public bool EtActive { get; set; } = true;
		[MIVATIXFeedName("et_code")]
		public String EtCode { get; set; }
		[MIVATIXFeedName("et_description")]
		public String EtDescription { get; set; }
	}
}
