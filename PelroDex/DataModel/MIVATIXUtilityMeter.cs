using System;
using EvriDor;
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
	[MIVATIXSyncableModel]
	[MIVATIXFeedClass("Meter")]
	[MIVATIXPrefix("Umeter")]
    [MIVATIXFeedName("f_utilityMeter")]
	[MIVATIXPrimaryKeyFeedName("umeter_PK")]
	[MIVATIXFeedCategory("UtilityBusinessObjects")]
	public class MIVATIXUtilityMeter : MIVATIXBusinessObject
    {
		[MIVATIXFeedName("umeter_active")]
        public bool UmeterActive { get; set; } = true;
		[MIVATIXFeedName("umeter_code")]
		public String UmeterCode { get; set; }
		/// <summary>
		/// Null means no reading has been recorded, which is not the same as a zero reading.
		/// </summary>
		[MIVATIXFeedName("umeter_currentReading")]
		public Decimal? UmeterCurrentReading { get; set; }
		[MIVATIXFeedName("umeter_description")]
		public String UmeterDescription { get; set; }
		/// <summary>
		/// Links to the MIVATIXUtilityService record, whose prefix is Et.
		/// </summary>
		[MIVATIXFeedName("umeter_et_fk")]
		public Int64? UmeterEtId { get; set; }
		/// <summary>
		/// The route the meter is read on (MIVATIXUtilityRoute); the reading screen's meter lookup
		/// filters by it.
		/// </summary>
		[MIVATIXFeedName("routei_route_fk")]
		public Int64? RouteiRouteId { get; set; }
	}
}
