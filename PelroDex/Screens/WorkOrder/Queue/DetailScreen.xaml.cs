/*
 * Backs the detail page for a work order task queue entry, whose trade lookup is limited to trades
 * of the current work center. When the assign-to-self control changes, the handler fills or clears
 * scheduling fields on the bound MIVATIXWorkOrderTaskQueue. It then reloads the affected field
 * controls so the page matches the object.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvriDor;
using EvriDor.UI;

using PelroDex.DataModel;

namespace PelroDex.Screens.WorkOrder.Queue
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DetailScreen : MIVATIXDetailPage
	{
		public DetailScreen ()
		{
			InitializeComponent ();

			// The trade field can only look up trades that are associated with the current work center.
			trade_field.AdditionalPredicateString = string.Format ("WkftrWkId == {0}", MIVATIXUtility.WkId);
		}//end constructor

		/// <summary>
		/// If BusinessObject is not a MIVATIXWorkOrderTaskQueue, only assignment_view is reloaded.
		/// </summary>
		public void AssignToSelfClicked (Object o, EventArgs e)
		{
			assignment_view.ReloadControl ();

			// Handle the special logic that is tripped when the "Assign To Myself" checkbox is filled.
			MIVATIXWorkOrderTaskQueue mivatixWoTaskQueue = BusinessObject as MIVATIXWorkOrderTaskQueue;
			if (mivatixWoTaskQueue != null)
			{
				if (mivatixWoTaskQueue.TaskQueueAssignToSelf == true) {
					MIVATIXWorkOrderTaskQueue mivatixWorkOrderTaskQueue = BusinessObject as MIVATIXWorkOrderTaskQueue;
					// An existing start date is kept, and only an empty one becomes now.
					if (!(mivatixWoTaskQueue.WosStartDate != null)) { mivatixWorkOrderTaskQueue.WosStartDate = DateTime.Now; }
					// Duration falls back from labor standard time to average time, then to 0.25
					// when both are null; for example, a null standard with an average of 1.5
					// gives 1.5.
					mivatixWorkOrderTaskQueue.WosDuration = mivatixWorkOrderTaskQueue.FoLaborStandardTime != null ? mivatixWorkOrderTaskQueue.FoLaborStandardTime : (mivatixWorkOrderTaskQueue.FoAverageTime != null ? mivatixWorkOrderTaskQueue.FoAverageTime : 0.25m);
					MIVATIXPersonnel currentTech = MIVATIXPersonnel.CurrentTech;
					if (currentTech != null) {
						List<MIVATIXPersonnelTradeLink> personnel_trade_links = currentTech.PersonnelTradeLinks;
						// A single link is used outright and also pushed into trade_field. With
						// zero or several links, the last preferred link sets the trade, and the
						// trade is left unchanged if no link is preferred.
						if (personnel_trade_links.Count == 1) {
							MIVATIXPersonnelTradeLink personnel_trade_link = personnel_trade_links [0];
							trade_field.ExternalChangeValueToObject (o, personnel_trade_link.WkftrFtrId);
							mivatixWorkOrderTaskQueue.WosFtrId = personnel_trade_link.WkftrFtrId;
						} else {
							foreach (MIVATIXPersonnelTradeLink ptl in personnel_trade_links) {
								if (ptl.WkftrPreferred) {
									mivatixWorkOrderTaskQueue.WosFtrId = ptl.WkftrFtrId;
								}
							}
						}
						mivatixWorkOrderTaskQueue.WosShftId = currentTech.WkShftId;
					}
				} else {
					// Unchecking clears every field the assignment filled in, plus the comment.
					mivatixWoTaskQueue.WosStartDate = null;
					mivatixWoTaskQueue.WosFtrId = null;
					mivatixWoTaskQueue.WosShftId = null;
					mivatixWoTaskQueue.WosDuration = null;
					mivatixWoTaskQueue.WosComment = null;
				}
				// Reload the controls so they show the changed values.
				start_date_field.ReloadControl ();
				shift_field.ReloadControl ();
				trade_field.ReloadControl ();
				duration_field.ReloadControl ();
				comments_field.ReloadControl ();
			}
		}//end AssignToSelfClicked
	}//end class DetailScreen
}//end namespace
