/*
 * Maps a form point exception record to its feed columns and lists the rating links that refer to
 * it. Unlike the neighbouring dependent models, it is marked syncable.
 */
using System;
using System.Collections.Generic;
using EvriDor.DataModel;
using SQLite;
using EvriDor;

namespace PelroDex.DataModel
{
	[MIVATIXFeedCategory("RoomInspectionBusinessObjects")]
	[MIVATIXPrimaryKeyFeedName("valf_pk"), MIVATIXSyncableModel, MIVATIXPrefix("Valf")]
	[MIVATIXFeedClass("RoomInspection"), MIVATIXFeedName("f_riFormPointExceptionLink")]
	public class MIVATIXRoomInspectionFormPointExceptionLink : MIVATIXBusinessObject
	{	
		[MIVATIXFeedName("ptsf_ifm_fk")]
		public Nullable<long> PtsfIfmId { get; set; }

		[MIVATIXFeedName("val_description")]
		public string ValDescription { get; set; }

		[MIVATIXFeedName("valf_ptsf_fk")]
		public Nullable<long> ValfPtsfId { get; set; }

		[MIVATIXFeedName("valf_val_fk")]
		public Nullable<long> ValfValId { get; set; }

		#region CalculatedProperties
		[Ignore]
		public List<MIVATIXRoomInspectionFormPointExceptionRatingLink> RatingsGeneratingException {
			// Returns the rating links whose ValfratfValfId matches this exception and queries
			// them anew on each read.
			get { return HasManyLookup<MIVATIXRoomInspectionFormPointExceptionRatingLink> ("ValfratfValfId", false, true);}
		}
		#endregion
	}
}
