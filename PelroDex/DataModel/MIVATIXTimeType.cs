/*
 * Static lookup of time types with a code, a description, three boolean flags and an active flag.
 */
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
	[MIVATIXFeedCategory("LookupBusinessObjects")]
	[MIVATIXPrimaryKeyFeedName("ti_pk"), MIVATIXStaticModel, MIVATIXPrefix("Ti")]
	[MIVATIXFeedClass("TimeType"), MIVATIXFeedName("f_timetype")]
	[MIVATIXItemTypeId(56)]
	public class MIVATIXTimeType:MIVATIXBusinessObject
	{
		#region Exposed Columns
		[MIVATIXFeedName("ti_code")]
		public string TiCode { get; set; }

		[MIVATIXFeedName("ti_description")]
		public string TiDescription { get; set; }

		[MIVATIXFeedName("ti_productiveTime")]
		public bool TiProductiveTime { get; set; }

		[MIVATIXFeedName("ti_trainer")]
		public bool TiTrainer { get; set; }

		[MIVATIXFeedName("ti_trainee")]
		public bool TiTrainee { get; set; }
			
		/// <summary>
		/// Has no setter and no feed name, so nothing can assign it and every instance reports
		/// false.
		/// </summary>
		public bool ExcludeMe { get { return false;} }

		/// <summary>
		/// New instances count as active until the flag is set.
		/// </summary>
		[MIVATIXFeedName("ti_active")]
		public bool TiActive { get; set; } = true;
		#endregion
	}
}
