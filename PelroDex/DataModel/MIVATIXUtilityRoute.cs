/*
 * Holds a route's code and description from f_utilityRoute. Utility meters refer to a route
 * through their RouteiRouteId key.
 */
using System;
using SQLite;
using EvriDor;
using EvriDor.DataModel;
namespace PelroDex.DataModel
{
	[MIVATIXDependentModel]
	[MIVATIXPrefix("Route")]
	[MIVATIXFeedName("f_utilityRoute")]
	[MIVATIXFeedClass("Route")]
	[MIVATIXPrimaryKeyFeedName("route_pk")]
	[MIVATIXFeedCategory("UtilityBusinessObjects")]
	public class MIVATIXUtilityRoute : MIVATIXBusinessObject
	{
		[MIVATIXFeedName("route_code")]
		public String RouteCode { get; set; }
		[MIVATIXFeedName("route_description")]
		public String RouteDescription { get; set; }
	}
}
