/*
 * Configures the detail tabs for a room inspection. The area list can be filtered by an optional
 * completion status code, and each area is labelled signed or unsigned. Once the business object
 * is assigned, and the network is reachable, the page pulls that inspection's work order history
 * from the server and then reloads the work order list.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor;
using EvriDor.UI;
using EvriDor.DataModel;
using PelroDex.DataModel;

namespace PelroDex.Screens.RoomInspection
{
	public partial class DetailScreen : MIVATIXTabbedPage
	{
		public DetailScreen ()
		{
			InitializeComponent ();
			areas_list.CustomPostProcessFunction = (lst) =>
			{
				var d = areas_list.AdvancedOptionsData?.GetGenericValue("$CompletionStatusCode");
				// If the option is absent or is not a string, the list is returned unfiltered.
				if (d is string code) 
				{
					lst = lst.Where(x => (x as MIVATIXRoomInspectionAreaLink).CompletionStatusCode == code).ToList();
				}
				return lst;
			};
			areas_list.CustomSignatureStatusFunction = SignatureStatusForObj;
		}

		public string SignatureStatusForObj(MIVATIXBusinessObject obj)
		{
			if ((obj as MIVATIXRoomInspectionAreaLink)?.HasSignature == true) 
				return "signed";
			return "unsigned";
		}

		public override void AfterBusinessObjectAssignment()
		{
			base.AfterBusinessObjectAssignment();

			var roomInspection = BusinessObject as MIVATIXRoomInspection;
			if (MIVATIXUtility.IsNetworkReachable())
			{
				var url = $"/Execute/RoomInspectionWOListPull?inspectionPk={roomInspection.Id}";
				VStatic.For<MIVATIXRoomInspectionWorkOrderHistory>().PullFromServerWithAPIPath(url, true).ContinueWith((tmp) =>
				{
					// The continuation may run off the UI thread, so the reload is posted to the
					// main thread.
					Device.BeginInvokeOnMainThread(() => { wo_listingView.ReloadData(); });
				});
			}
		}
	}
}
