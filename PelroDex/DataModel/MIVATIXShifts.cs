/*
 * Static lookup of shifts, each with a code, a description and an active flag.
 */
using SQLite;
using EvriDor;
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
	[MIVATIXFeedCategory("LookupBusinessObjects")]
	[MIVATIXPrimaryKeyFeedName("shft_pk"), MIVATIXStaticModel]
	[MIVATIXFeedClass("Shift"), MIVATIXFeedName("f_shift"), MIVATIXPrefix("Shft")]
	[MIVATIXItemTypeId(121)]
	public class MIVATIXShifts:MIVATIXBusinessObject
	{
		#region Properties

		[MIVATIXFeedName("shft_code")]
		public string ShftCode { get; set; }

		[MIVATIXFeedName("shft_description")]
		public string ShftDescription { get; set; }

		/// <summary>
		/// New instances count as active until the flag is set.
		/// </summary>
		[MIVATIXFeedName("shft_active")]
		public bool ShftActive { get; set; } = true;
	  #endregion
	}
}
