/*
 * Holds one rating offered on an inspection form, with its code, description and score. For a
 * given point, it can find the exception that the point's rating triggers by default.
 */
using System;
using System.Collections.Generic;
using EvriDor.DataModel;
using SQLite;
using EvriDor;

namespace PelroDex.DataModel
{
	[MIVATIXFeedCategory("RoomInspectionBusinessObjects")]
	[MIVATIXPrimaryKeyFeedName("ratf_pk"), MIVATIXDependentModel, MIVATIXPrefix("Ratf")]
	[MIVATIXFeedClass("RoomInspection"), MIVATIXFeedName("f_riFormRatingLink")]
	public class MIVATIXRoomInspectionFormRatingLink : MIVATIXBusinessObject
	{
		#region Public
		/// <summary>
		/// Works from the point's IrhRatfId, not from this record's own key. It queries every
		/// exception rating link with that rating id and returns the first one whose exception's
		/// ValfPtsfId equals the point's IrhPtsfId, or null if none match. Example: rating 7 links
		/// to exceptions on form points 3 and 5, and a point on form point 5 gets the second link.
		/// </summary>
		public MIVATIXRoomInspectionFormPointExceptionRatingLink DefaultExceptionForPoint (MIVATIXRoomInspectionAreaPointLink areaPtLk)
		{
			MIVATIXDbConnection conn = MIVATIXUtility.SharedDbConnection;
			Dictionary<string,object> ctx = new Dictionary<string, object> ();
			ctx.Add ("ValfratfRatfId", areaPtLk.IrhRatfId);

			List<MIVATIXRoomInspectionFormPointExceptionRatingLink> exceptions = conn.QueryForRecords<MIVATIXRoomInspectionFormPointExceptionRatingLink> (ctx);
			foreach (MIVATIXRoomInspectionFormPointExceptionRatingLink currentObject in exceptions) {
				if (currentObject.FormPointExceptions.ValfPtsfId == areaPtLk.IrhPtsfId) {
					return currentObject;//	Only one default exception per Rating possible
				}
			}

			return null;
		}
		#endregion
		[MIVATIXFeedName("rat_code")]
		public string RatCode { get; set; }
		
		[MIVATIXFeedName("rat_description")]
		public string RatDescription { get; set; }
		
		[MIVATIXFeedName("ratf_ifm_fk")]
		public Nullable<long> RatfIfmId { get; set; }
		
		[MIVATIXFeedName("ratf_rat_fk")]
		public Nullable<long> RatfRatId { get; set; }
		
		[MIVATIXFeedName("rat_score")]
		public Nullable<int> RatScore { get; set; }
	}
}
