/*
 * Sets up a work-order listing page: hooks on its listing view give each newly inserted work order
 * a temporary number, show its status text as the row decorator, and delete its tasks along with
 * it. A refresh handler pulls scheduled work orders and then reloads the list.
 */
using System;
using System.Collections.Generic;
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;
using PelroDex.DataModel;

using Xamarin.Forms;

namespace PelroDex.Screens.WorkOrder.WorkOrder
{
	public partial class ListingScreen : MIVATIXListingPage
	{
		public ListingScreen()
		{
			InitializeComponent();

			// Runs after an item is inserted; anything that is not a work order is left unchanged.
			this.ListingView.PostInsertionModificationAction = (o) => {
				MIVATIXWorkOrder wo = o as MIVATIXWorkOrder;
				if (wo != null)
				{
					wo.AutogenerateTemporaryWONumber();
				}
			};

			ListingView.CustomDecoratorTextFunction = (o) => {
				MIVATIXWorkOrder wo = o as MIVATIXWorkOrder;
				if (wo != null)
				{
					return wo.StatusItemsString;
				}
				else
				{
					return "";
				}
			};

			// When custom delete is triggered, all of the associated tasks must be deleted as well
			ListingView.CustomDeleteOptions = (o) =>
			{
				List<MIVATIXBusinessObject> options = new List<MIVATIXBusinessObject>();
				MIVATIXWorkOrder wo = o as MIVATIXWorkOrder;
				if (wo != null)
				{
					foreach (MIVATIXWorkOrderTask task in wo.WorkOrderTasks)
					{
						options.Add(task);
					}
				}
				// Returns an empty list for anything that is not a work order.
				return options;
			};
		}

		public async void RefreshWorkOrdersClicked(object o, EventArgs e)
		{
			// Must prevent double-touch of the refresh button
			await MIVATIXUtility.PreventDoubleEntry(async () => {
				if (await MIVATIXUtility.IsNetworkReachableWithMessage(this))
				{
					await MIVATIXMessageModalPage.WithModalMessage(this, MIVATIXUtility.LOADING_MESSAGE, async () =>
					{
						await MIVATIXWorkOrder.PullMyScheduledWorkOrders();
						// Reloads only after the pull completes, so the list shows the fetched
						// work orders.
						ListingView.ReloadData();
					});
				}
			}, 100);
		}
	}
}
