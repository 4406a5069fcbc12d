/*
 * Joins a form rating to a form point exception. FormPointExceptions resolves the exception side
 * from ValfratfValfId.
 */
using System;
using EvriDor.DataModel;
using SQLite;
using EvriDor;

namespace PelroDex.DataModel
{
	[MIVATIXFeedCategory("RoomInspectionBusinessObjects")]
	[MIVATIXPrimaryKeyFeedName("valfratf_ratf_fk"), MIVATIXDependentModel, MIVATIXPrefix("Valf")]
	[MIVATIXFeedClass("RoomInspection"), MIVATIXFeedName("f_riFormPointExceptionRatingLink")]
	public class MIVATIXRoomInspectionFormPointExceptionRatingLink : MIVATIXBusinessObject
	{	
		/// <summary>
		/// The feed name of this rating column is also the class's declared primary key name.
		/// </summary>
		[MIVATIXFeedName("valfratf_ratf_fk")]
		public Nullable<long> ValfratfRatfId { get; set; }

		[MIVATIXFeedName("valfratf_valf_fk")]
		public Nullable<long> ValfratfValfId { get; set; }

		#region CalculatedProperties
		[Ignore]
		public MIVATIXRoomInspectionFormPointExceptionLink FormPointExceptions {
			get { return BelongsToLookup<MIVATIXRoomInspectionFormPointExceptionLink> (ValfratfValfId);}
		}
		#endregion
	}
}
