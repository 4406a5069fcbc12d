/*
 * Handles the task tab's buttons that start a new labor, material, other-charge or test-item
 * posting, or open the task's general inspection. Each handler runs inside
 * MIVATIXUtility.PreventDoubleEntry with the same argument of 100, reads the page's BusinessObject
 * as the current work order task, and ends by pushing a detail screen onto Navigation. The four
 * request handlers follow one sequence: a task whose Id is below zero first goes through
 * PreSaveBeforeLPO, then a new business object is created, filled from the task and handed to the
 * matching QuickPost screen. The inspect handler instead passes on the task's inspection result,
 * loading it when none is held.
 */
using System;
using System.Threading.Tasks;
using EvriDor.DataModel;
using EvriDor.UI;
using PelroDex.DataModel;
using PelroDex.Screens.GeneralInspection;
using PelroDex.Screens.QuickPost.Labor;
using PelroDex.Screens.QuickPost.Material;
using PelroDex.Screens.QuickPost.Other;
using PelroDex.Screens.QuickPost.TestItem;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor;
using PelroDex.Screens.WorkOrder.WorkOrder.Task;

namespace PelroDex.Screens.WorkOrder.WorkOrder.Task
{
	public partial class IdentityTab : MIVATIXDetailPage
	{
		private async void _gmCreateWorkRequest_Clicked(object sender, EventArgs e)
		{
			await MIVATIXUtility.PreventDoubleEntry(async () =>
			{
				MIVATIXWorkOrderTask task = BusinessObject as MIVATIXWorkOrderTask;
				// Ids below zero go through PreSaveBeforeLPO first; task.Id is read only after
				// that call returns, so the new labor record takes whatever Id the task has by
				// then.
				if (task.Id < 0)
				{
					this.PreSaveBeforeLPO(task);
				}

				MIVATIXWorkOrderLabor newLabor = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderLabor>();
				// Unlike the other handlers, the labor record copies its task details through
				// SetupDetailsFromTask, and DidComeFromWO marks that it was started from a work
				// order.
				newLabor.SetupDetailsFromTask(task);
				newLabor.DidComeFromWO = true;

				PelroDex.Screens.QuickPost.Labor.DetailScreen laborDetailScreen = new PelroDex.Screens.QuickPost.Labor.DetailScreen();
				laborDetailScreen.BusinessObject = newLabor;
				await Navigation.PushAsync(laborDetailScreen);
			}, 100);
		}

		private async void _gmCreateMaterialRequest_Clicked(object sender, EventArgs e)
		{
			await MIVATIXUtility.PreventDoubleEntry(async () =>
			{
				MIVATIXWorkOrderTask task = BusinessObject as MIVATIXWorkOrderTask;
				if (task.Id < 0)
				{
					this.PreSaveBeforeLPO(task);
				}

				MIVATIXWorkOrderPart newPart = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderPart>();
				newPart.FWoTaskId = task.Id;
				newPart.FoCode = task.FoCode;
				newPart.FoDescription = task.FoDescription;
				newPart.FWoId = task.WotaskWoId;
				newPart.FWoNumber = task.WoNumber;
				newPart.FWkId = MIVATIXUtility.WkId;

				PelroDex.Screens.QuickPost.Material.DetailScreen materialDetailScreen = new PelroDex.Screens.QuickPost.Material.DetailScreen();
				materialDetailScreen.BusinessObject = newPart;
				// Only the material screen also receives the task and its work order as objects,
				// alongside the new part record.
				materialDetailScreen.newWorkOrder = task.WorkOrder;
				materialDetailScreen.newWorkOrderTask = task;
				await Navigation.PushAsync(materialDetailScreen);
			}, 100);
		}

		private async void _gmCreateOtherChargeRequest_Clicked(object sender, EventArgs e)
		{
			await MIVATIXUtility.PreventDoubleEntry(async () =>
			{
				MIVATIXWorkOrderTask task = BusinessObject as MIVATIXWorkOrderTask;
				if (task.Id < 0)
				{
					this.PreSaveBeforeLPO(task);
				}

				MIVATIXWorkOrderCharge newCharge = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderCharge>();
				newCharge.ExWotaskId = task.Id;
				newCharge.FoDescription = task.FoDescription;
				newCharge.FoCode = task.FoCode;
				newCharge.ExWoId = task.WotaskWoId;
				newCharge.ExWoNumber = task.WoNumber;

				PelroDex.Screens.QuickPost.Other.DetailScreen otherDetailScreen = new PelroDex.Screens.QuickPost.Other.DetailScreen();
				otherDetailScreen.BusinessObject = newCharge;
				await Navigation.PushAsync(otherDetailScreen);
			}, 100);
		}

		private async void _gmCreateTestItemRequest_Clicked(object sender, EventArgs e)
		{
			await MIVATIXUtility.PreventDoubleEntry(async () =>
			{
				MIVATIXWorkOrderTask task = BusinessObject as MIVATIXWorkOrderTask;
				if (task.Id < 0)
				{
					this.PreSaveBeforeLPO(task);
				}

				MIVATIXWorkOrderItemLink newTestItem = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderItemLink>();
				newTestItem.WolnkWotaskId = task.Id;
				newTestItem.FoCode = task.FoCode;
				newTestItem.FoDescription = task.FoDescription;
				newTestItem.WolnkWoId = task.WotaskWoId;
				newTestItem.WolnkWoNumber = task.WoNumber;
				// The usage date defaults to the device's local current time at the moment the
				// test item screen is opened.
				newTestItem.WolnkDateUsed = DateTime.Now;

				PelroDex.Screens.QuickPost.TestItem.DetailScreen testItemDetailScreen = new PelroDex.Screens.QuickPost.TestItem.DetailScreen();
				testItemDetailScreen.BusinessObject = newTestItem;
				await Navigation.PushAsync(testItemDetailScreen);
			}, 100);
		}

		private async void _btnInspect_Clicked(object sender, EventArgs e)
		{
			await MIVATIXUtility.PreventDoubleEntry(async () =>
			{
				MIVATIXWorkOrderTask task = BusinessObject as MIVATIXWorkOrderTask;
				if (task != null)
				{
					MIVATIXGenInspectionResult result = task.GeneralInspectionResult;
					// A result already held on the task is reused; only when it is null is
					// LoadInspection awaited, and whatever it returns is what the inspection
					// screen is given.
					if (result == null)
					{
						result = await task.LoadInspection();
					}

					PelroDex.Screens.GeneralInspection.DetailScreen detailScreen = new PelroDex.Screens.GeneralInspection.DetailScreen();
					detailScreen.BusinessObject = result;
					await Navigation.PushAsync(detailScreen);
				}
			}, 100);
		}
	}
}
