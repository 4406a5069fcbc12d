/*
 * Edits one inspection area point on a tabbed page with an exception list and a rating lookup. The
 * constructor makes each newly inserted exception start at quantity 1 and keeps the list ordered
 * by Id. On appearing, a missing IrhItemTypeId is filled from PtsItemTypeId. Picking a rating
 * copies its score onto the point, and saving stores the selected rating before the point.
 */
using System;
using System.Linq;

using Xamarin.Forms;

using EvriDor.UI;
using PelroDex.DataModel;

namespace PelroDex.Screens.RoomInspection
{
	public partial class PointsDetailScreen : MIVATIXTabbedPage
	{
		public PointsDetailScreen ()
		{
			InitializeComponent();
			
			exception_list.PostInsertionModificationAction = (obj) => { 
				if (obj is MIVATIXRoomInspectionAreaPointExceptionLink exceptionLink) {
					exceptionLink.IvhQuantity = 1;
				}
			};
			
			exception_list.CustomPostProcessFunction = (lst) => { 
				// Sorts ascending by Id, so items with Ids 7 and 3 come out as 3, 7.
				return lst.OrderBy(x => (x as EvriDor.DataModel.MIVATIXBusinessObject).Id).ToList();
			};
		}
		
		public override void SaveClicked (object o, EventArgs evtargs)
		{
			MIVATIXRoomInspectionAreaPointLink point = this.BusinessObject as MIVATIXRoomInspectionAreaPointLink;
			
			var ratingField = this.ratingLookup.SelectedObject as MIVATIXRoomInspectionFormRatingLink;
			// With no rating selected this is skipped and only the point is saved.
			ratingField?.SaveBusinessObject(true);
			
			point.SaveBusinessObject(true);
			base.SaveClicked (o, evtargs);
		}
		
		protected override void OnAppearing() {
			MIVATIXRoomInspectionAreaPointLink point = this.BusinessObject as MIVATIXRoomInspectionAreaPointLink;
			
			// An IrhItemTypeId that is already set is never overwritten.
			if(!point.IrhItemTypeId.HasValue){
				if(point.PtsItemTypeId.HasValue){
					point.IrhItemTypeId = point.PtsItemTypeId;
				}
			}
			
			base.OnAppearing ();
		}
		
		public void RatingLookupChanged(object o, EventArgs e) {
			MIVATIXRoomInspectionAreaPointLink point = this.BusinessObject as MIVATIXRoomInspectionAreaPointLink;
			
			var ratingField = this.ratingLookup.SelectedObject as MIVATIXRoomInspectionFormRatingLink;
			
			// Clearing the lookup leaves the previous score on the point.
			if(this.ratingLookup.SelectedObject != null){
				point.RatScore = ratingField.RatScore;
			}
			
			if(point.Inspection.RinpCustodial == false){
				MIVATIXRoomInspectionFormPointExceptionRatingLink ecxeptionRating = point.Rating.DefaultExceptionForPoint(point);
				
				if(ecxeptionRating != null){
					bool canUpdateUE = true;
					foreach(MIVATIXRoomInspectionAreaPointExceptionLink expt in point.AreaPtExcptLink){
						if(expt.IvhValfId == ecxeptionRating.ValfratfValfId){
							canUpdateUE = false;
							break;
						}
					}
				}
			}
		}
	}
}
