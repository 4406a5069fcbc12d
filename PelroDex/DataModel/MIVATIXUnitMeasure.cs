/*
 * Maps f_unitofmeasure rows keyed by um_pk onto code and description lookups.
 */
using SQLite;
using System;
using EvriDor;
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
	/// <summary>
	/// Contains the unit of measure data storage
	/// </summary>
	[MIVATIXStaticModel]
	[MIVATIXPrefix("Um")]
    [MIVATIXFeedName("f_unitofmeasure")]
	[MIVATIXPrimaryKeyFeedName("um_pk")]
	[MIVATIXFeedCategory("LookupBusinessObjects")]
	[MIVATIXFeedClass("UnitMeasure")]
    public class MIVATIXUnitMeasure : MIVATIXBusinessObject
    {
		/// <summary>
		/// Defaults to true, so a unit created in code starts active.
		/// </summary>
		[MIVATIXFeedName("um_active")]
        public bool UmActive { get; set; } = true;
		[MIVATIXFeedName("um_code")]
		public String UmCode { get; set; }
		[MIVATIXFeedName("um_description")]
		public String UmDescription { get; set; }
	}
}
