/*
 * Code-behind for a listing page bound to a receiving count batch. Once the batch is assigned, it
 * is stamped with the current WkId and the received time.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor.DataModel;
using EvriDor.UI;
using EvriDor;
using PelroDex.DataModel;

namespace PelroDex.Screens.POReceiving
{
	[XamlCompilation(XamlCompilationOptions.Compile)]

	public partial class DetailScreen : MIVATIXListingPage
	{
		public DetailScreen()
		{
			InitializeComponent ();
		}

		public override void AfterBusinessObjectAssignment()
		{
			base.AfterBusinessObjectAssignment();

			var batch = BusinessObject as MIVATIXReceivingCountBatch;
			batch.RevbWkId = MIVATIXUtility.WkId;
			// DateTime.Now is the device's local time, not UTC.
			batch.RevbReceivedDate = DateTime.Now;
		}
	}
}
