/*
 * Shows a work order as a tabbed detail page. After the work order is assigned, the page either
 * copies the tabs of a task detail screen into TaskTabs (single-task mode) or hides them, then
 * sets which task, lockout and group item tabs are visible. Saving runs due-date and completion
 * updates, sets sync status codes on tasks, comments and check results, and only then calls the
 * base save. Other handlers add timestamped tech comments, call or email contacts, open quick-post
 * screens for labor, parts, other charges and test items after saving the work order, cancel the
 * work order, and show its barcode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor;
using EvriDor.UI;
using PelroDex.DataModel;
using PelroDex.UI;
using PelroDex.Screens.WorkOrder.WorkOrder.Task;

namespace PelroDex.Screens.WorkOrder.WorkOrder
{
	using DM = PelroDex.DataModel;
	using CP = EvriDor.UI.MIVATIXContentPage;
	using LP = EvriDor.UI.MIVATIXListingPage;
	using TE = EvriDor.UI.MIVATIXEntry;

	public partial class DetailScreen : MIVATIXTabbedPage
	{
		/// <summary>
		/// Tabs copied from a task detail screen in single-task mode. SetupForMultiTaskWO hides
		/// them and clears the list, and ResetupTabs hands them to the task screen's
		/// ResetupTabsForTask.
		/// </summary>
		public List<MIVATIXContentPage> TaskTabs = new List<MIVATIXContentPage> ();

		public DetailScreen () : base()
		{
			InitializeComponent ();

			// Each row in the task listing shows its task's status items as decorator text.
			task_listing_view.CustomDecoratorTextFunction = ShowTaskStatus;
		}

		protected override void PageInitialization ()
		{
			base.PageInitialization ();

			this.MWICheck();
		}

		/// <summary>
		/// Joins StatusItems with no separator, so items "A" and "B" give "AB". Anything that is
		/// not a work order task gets an empty string.
		/// </summary>
		public String ShowTaskStatus(EvriDor.IMyselfable m)
		{
			var wotask = m as PelroDex.DataModel.MIVATIXWorkOrderTask;
			if (wotask != null)
			{
				return string.Join("", wotask.StatusItems);
			}

			return "";
		}

		private DateTime? origLastInvDate;
		private string origLastLocation;
		private long? origInvConditionId;
		private string origInvCondition;
		private long? origInvTechId;
		private String origInvTechFullName;

		private bool closeTasksOnSave;

		/// <summary>
		/// Loads menu access first. Returns false when MultiTaskWOsWithAddAccess is set, when the
		/// work order originated on the device, or when its task count is anything but exactly one.
		/// The value is recomputed on every read, and ResetupTabs reads it twice.
		/// </summary>
		public bool ShouldDisplayAsSingleTask
		{
			get
			{
				SetUpMenuAccess();

				PelroDex.DataModel.MIVATIXWorkOrder wo = BusinessObject as PelroDex.DataModel.MIVATIXWorkOrder;

				if (wo.MultiTaskWOsWithAddAccess)
				{
					return false;
				}

				if (wo.OriginatedOnDevice)
				{
					return false;
				}

				if(wo.WorkOrderTasks.Count != 1)
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Prefers "mGOWorkOrder" access and falls back to "mGOWorkOrderSingleTask" when the first
		/// is missing or not viewable. If the result is null, it is stored as null, so the lookup
		/// runs again on the next call.
		/// </summary>
		private void SetUpMenuAccess()
		{
			if (MenuAccessPermissions == null)
			{
				var menu_access = EvriDor.MIVATIXUtility.MenuAccessForScreenName("mGOWorkOrder");
				if ((menu_access == null) || !menu_access.CanView)
				{
					menu_access = EvriDor.MIVATIXUtility.MenuAccessForScreenName("mGOWorkOrderSingleTask");
				}

				MenuAccessPermissions = menu_access;
			}
		}

		/// <summary>
		/// TaskTabs must be filled or cleared before ResetupTabs runs, because single-task mode
		/// passes that list on to the task screen.
		/// </summary>
		public override void AfterBusinessObjectAssignment()
		{
			base.AfterBusinessObjectAssignment();

			if (ShouldDisplayAsSingleTask)
			{
				SetupForSingleTaskWO();
			}
			else
			{
				SetupForMultiTaskWO();
			}

			ResetupTabs();
		}

		private bool clearOpenDistributionsOnClose;

		/// <summary>
		/// The order matters. Due-date, completion and sync-status changes must all be on the
		/// objects before the base save persists them.
		/// </summary>
		public override void SaveClicked (Object o, EventArgs evtargs)
		{
			PelroDex.DataModel.MIVATIXWorkOrder wo = BusinessObject as PelroDex.DataModel.MIVATIXWorkOrder;
			foreach(var t in wo.WorkOrderTasks)
			{
				if(t.WotaskDueDate == null)
				{
					// Runs once for each task that lacks a due date, each time with null
					// arguments, so three undated tasks mean three identical calls.
					UpdateDueDatesForPriority(null, null);
				}
			}

			CompletionDateWasModified(o, evtargs);
			UpdateTaskCompletionWhenSaving();

			
			BeforeObjectSave();

			base.SaveClicked (o, evtargs);
		}


		/// <summary>
		/// A task with a negative Id gets status "1". A changed task whose status is "0" gets "2".
		/// In either case the work order becomes "2" when its Id is positive; for a changed task it
		/// also becomes "2" when its own status is "0".
		/// </summary>
		private void BeforeObjectSave()
		{
			PelroDex.DataModel.MIVATIXWorkOrder wo = BusinessObject as PelroDex.DataModel.MIVATIXWorkOrder;
			foreach(var t in wo.WorkOrderTasks)
			{
				if(t.HasChanges || t.Id < 0)
				{
					if (t.Id < 0)
					{
						t.SyncStatus = "1";
						if (wo.Id > 0)
						{
							wo.SyncStatus = "2";
						}
					}
					else if(t.SyncStatus.Equals("0"))
					{
						t.SyncStatus = "2";
						if(wo.SyncStatus.Equals("0")||wo.Id > 0)
						{
							wo.SyncStatus = "2";
						}
					}
				}

				// A comment with status "1" or "2" flags the work order the same way. It also
				// moves an existing task from "0" to "2", but leaves a negative-Id task's status
				// unchanged.
				foreach (var comment in t.TaskComments)
				{
					if (comment.SyncStatus.Equals("2") || comment.SyncStatus.Equals("1"))
					{
						if (t.Id < 0)
						{
							if (wo.Id > 0)
							{
								wo.SyncStatus = "2";
							}
						}
						else if (t.SyncStatus.Equals("0"))
						{
							t.SyncStatus = "2";
							if (wo.SyncStatus.Equals("0") || wo.Id > 0)
							{
								wo.SyncStatus = "2";
							}
						}
					}
				}

				// A completed check with status "1" or "2" and no transaction date gets stamped
				// with the current time. An incomplete check loses its worker and date. If no
				// check is completed, every check also loses its task Id: for example, two
				// incomplete checks end with ClrWkId, ClrTransactionDate and ClrWoTaskId all null.
				// A task with no checks leaves nothing to change.
				bool allCompletedChecksNoValue = true;
				foreach (var c in t.CheckResults)
				{
					if (c.IsCompleted)
					{
						allCompletedChecksNoValue = false;
						if (c.ClrTransactionDate == null)
						{
							if (c.SyncStatus.Equals("2") || c.SyncStatus.Equals("1"))
							{
								c.ClrTransactionDate = DateTime.Now;
							}
						}
					}
					else
					{
						c.ClrWkId = null;
						c.ClrTransactionDate = null;
					}
				}
				if (allCompletedChecksNoValue)
				{
					foreach (var c in t.CheckResults)
					{
						c.ClrWkId = null;
						c.ClrWoTaskId = null;
					}
				}
			}
		}
		
	
	/// <summary>
	/// Cached task for single-task mode, shared by SetupForSingleTaskWO and ResetupTabs.
	/// </summary>
	private PelroDex.DataModel.MIVATIXWorkOrderTask single_wo_task = null;
	/// <summary>
	/// With no tasks, creates one linked to the work order's Id and number; otherwise takes the
	/// first task. Either task is added to AdditionalManagedObjects. Once set, the cache is
	/// returned as is on later calls.
	/// </summary>
	public PelroDex.DataModel.MIVATIXWorkOrderTask GetTaskForSingleTaskWO()
	{
		if (single_wo_task == null)
		{
			PelroDex.DataModel.MIVATIXWorkOrder wo = BusinessObject as PelroDex.DataModel.MIVATIXWorkOrder;
			var tasks = wo.WorkOrderTasks;
			if (tasks.Count == 0)
			{
				single_wo_task = PelroDex.DataModel.MIVATIXWorkOrderTask.CreateBusinessObject<PelroDex.DataModel.MIVATIXWorkOrderTask>();
				single_wo_task.WotaskWoId = wo.Id;
				single_wo_task.WoNumber = wo.WoNumber;

				AdditionalManagedObjects.Add(single_wo_task);
			}
			else
			{
				single_wo_task = tasks.First();
				AdditionalManagedObjects.Add(single_wo_task);
			}
		}
		return single_wo_task;
	}

	/// <summary>
	/// Builds a task detail screen with this page's permissions and the cached task, only to
	/// collect its content-page children. The list is not cleared here, so each call appends more
	/// tabs.
	/// </summary>
	public void SetupForSingleTaskWO()
	{
		PelroDex.Screens.WorkOrder.WorkOrder.Task.DetailScreen screen = new PelroDex.Screens.WorkOrder.WorkOrder.Task.DetailScreen();

		screen.MenuAccessPermissions = MenuAccessPermissions;
		screen.BusinessObject = GetTaskForSingleTaskWO();

		foreach (var tab in screen.Children)
		{
			var cp_tab = tab as CP;

			if (cp_tab != null)
			{
				TaskTabs.Add(cp_tab);
			}
		}
	}

	/// <summary>
	/// Hides every collected task tab, then empties the list.
	/// </summary>
	public void SetupForMultiTaskWO()
	{
		foreach (var t in TaskTabs)
		{
			EnsureTabShown(t, false);
		}
		TaskTabs.Clear();
	}

		public void ResetupTabs()
		{
			PelroDex.DataModel.MIVATIXWorkOrder wo = BusinessObject as PelroDex.DataModel.MIVATIXWorkOrder;
			if (wo != null)
			{
				// The task list tab shows only outside single-task mode. The lockout tab needs
				// WoHasLockout, and the group items tab needs at least one group item.
				EnsureTabShown(task_tab, !ShouldDisplayAsSingleTask);
				EnsureTabShown(lockout_tab, wo.WoHasLockout);
				EnsureTabShown(group_items_tab, wo.GroupItems.Count > 0);
			}

			if (ShouldDisplayAsSingleTask)
			{
				var wo_task = GetTaskForSingleTaskWO();
				// The task screen's static logic decides which collected tabs to show on this page
				// for the cached task.
				PelroDex.Screens.WorkOrder.WorkOrder.Task.DetailScreen.ResetupTabsForTask(this, wo_task, TaskTabs);
			}
		}

		/// <summary>
		/// Calls WillSave on the work order. When the sender is a work order task, sets its
		/// CurrentWorkOrder to this work order and adds it to AdditionalManagedObjects.
		/// </summary>
		public void PrepareTaskForPushing (object o, EventArgs e)
		{
			PelroDex.DataModel.MIVATIXWorkOrder wo = BusinessObject as PelroDex.DataModel.MIVATIXWorkOrder;
			wo.WillSave();

			var task = o as PelroDex.DataModel.MIVATIXWorkOrderTask;
			if(task != null)
			{
				task.CurrentWorkOrder = wo;
				AdditionalManagedObjects.Add(task);
			}
		}

		public async void AddCommentClicked (Object o, EventArgs e)
		{
			PelroDex.DataModel.MIVATIXPersonnel t = DM.MIVATIXPersonnel.CurrentTech;
			DM.MIVATIXWorkOrder wo = BusinessObject as DM.MIVATIXWorkOrder;
			var comments = general_comments_new_text.Text;
			// Whitespace-only input shows a translated error and adds nothing.
			if (string.IsNullOrWhiteSpace(comments))
			{
				await DisplayAlert(EvriDor.MIVATIXUtility.Translate("iPadSystemMessages", "titleError", "Error"),
								   EvriDor.MIVATIXUtility.Translate("iPadWorkOrderGeneralComments","msgAddComment","Enter a comment before selecting the Add Comment button"),
								   EvriDor.MIVATIXUtility.OK_BUTTON_TITLE);
				return;
			}
			var date_time = System.DateTime.Now;
			// Builds "name, date--text" plus a newline, with the date in the culture's general
			// short format. With no current tech, the line starts with ", ".
			comments = t?.WkFirstLastName + ", " + String.Format("{0:g}", date_time) + "--" + comments + '\n';

			// Prepending keeps the newest comment at the top.
			wo.WoTechComments = comments + wo.WoTechComments;

			general_comments_new_text.Text = "";
			actual_general_comments.ReloadControl();
		}
		
		public void CallRequestor_Clicked (Object o, EventArgs e)
		{
			PelroDex.DataModel.MIVATIXWorkOrder wo = BusinessObject as PelroDex.DataModel.MIVATIXWorkOrder;
			if (wo != null)
			{
				// Passes phoneField along with the number; the repair-center call passes null
				// instead.
				EvriDor.MIVATIXUtility.CallPhoneNumber (wo.WoRequestorPhone, phoneField);
			}
		}

		public void CallRepairCenter_Clicked (Object o, EventArgs e)
		{
			PelroDex.DataModel.MIVATIXWorkOrder wo = BusinessObject as PelroDex.DataModel.MIVATIXWorkOrder;
			if (wo != null)
			{
				EvriDor.MIVATIXUtility.CallPhoneNumber (wo.RepairCenter.RcPhone, null);
			}
		}

		public async void EmailRequestor_Clicked (Object o, EventArgs e)
		{
			PelroDex.DataModel.MIVATIXWorkOrder wo = BusinessObject as PelroDex.DataModel.MIVATIXWorkOrder;
			if (wo != null)
							{
				// Unfocuses the email field before the temporary email is addressed to the
				// requestor and the email screen is set up from that field.
				emailField.UnfocusEvriDor();

				EvriDor.DataModel.MIVATIXEmail temp_email = EvriDor.DataModel.MIVATIXEmail.CreateBusinessObject<EvriDor.DataModel.MIVATIXEmail>();
				temp_email.EmailTo = wo.WoRequestorEmail;

				var screen = new EmailRequestorScreen {
					BusinessObject = temp_email
				};

				screen.SetupFromTextField(emailField);

				await Navigation.PushAsync (screen);
			}
		}

		public async void LaborCharge_Clicked (Object o, EventArgs e)
		{
			PelroDex.DataModel.MIVATIXWorkOrder wo = BusinessObject as PelroDex.DataModel.MIVATIXWorkOrder;
			if (wo != null)
			{
				// Each quick-post handler saves the work order before building the child record
				// from its Id and number. When a default task exists, the record also gets that
				// task's Id and description. Labor additionally sets DidComeFromWO and takes the
				// repair center's RcTiId.
				wo.SaveBusinessObject (true);

				var new_work_order_labor = DM.MIVATIXWorkOrderLabor.CreateBusinessObject<DM.MIVATIXWorkOrderLabor>();

				new_work_order_labor.DidComeFromWO = true;

				new_work_order_labor.FworWoId = wo.Id;
				new_work_order_labor.FworWoNumber = wo.WoNumber;
				if (wo.DefaultTask != null)
				{
					new_work_order_labor.FworWotaskId = wo.DefaultTask.Id;
					new_work_order_labor.FoDescription = wo.DefaultTask.FoDescription;
				}
				new_work_order_labor.FworTiId = wo.RepairCenter.RcTiId;

				var screen = new PelroDex.Screens.QuickPost.Labor.DetailScreen {
					BusinessObject = new_work_order_labor
				};

				await Navigation.PushAsync (screen);
			}

		}
		public async void PartCharge_Clicked (Object o, EventArgs e)
		{
			PelroDex.DataModel.MIVATIXWorkOrder wo = BusinessObject as PelroDex.DataModel.MIVATIXWorkOrder;
			if (wo != null)
			{
				// Same sequence as the labor charge: save, link to the work order and default
				// task, then push the material screen.
				wo.SaveBusinessObject (true);

				var new_work_order_material = DM.MIVATIXWorkOrderPart.CreateBusinessObject<DM.MIVATIXWorkOrderPart>();

				new_work_order_material.FWoId = wo.Id;
				new_work_order_material.FWoNumber = wo.WoNumber;
				if (wo.DefaultTask != null)
				{
					new_work_order_material.FWoTaskId = wo.DefaultTask.Id;
					new_work_order_material.FoDescription = wo.DefaultTask.FoDescription;
				}
				
				var screen = new PelroDex.Screens.QuickPost.Material.DetailScreen {
					BusinessObject = new_work_order_material
				};

				await Navigation.PushAsync (screen);
			}

		}

		public async void OtherCharge_Clicked (Object o, EventArgs e)
		{
			PelroDex.DataModel.MIVATIXWorkOrder wo = BusinessObject as PelroDex.DataModel.MIVATIXWorkOrder;
			if (wo != null)
			{
				// Same sequence, using the Ex-prefixed link fields of a work order charge.
				wo.SaveBusinessObject (true);

				var new_work_order_charge = DM.MIVATIXWorkOrderCharge.CreateBusinessObject<DM.MIVATIXWorkOrderCharge>();

				new_work_order_charge.ExWoId = wo.Id;
				new_work_order_charge.ExWoNumber = wo.WoNumber;
				if (wo.DefaultTask != null)
				{
					new_work_order_charge.ExWotaskId = wo.DefaultTask.Id;
					new_work_order_charge.FoDescription = wo.DefaultTask.FoDescription;
				}
			

				var screen = new PelroDex.Screens.QuickPost.Other.DetailScreen {
					BusinessObject = new_work_order_charge
				};

				await Navigation.PushAsync (screen);
			}

		}

		public async void TestItems_Clicked (Object o, EventArgs e)
		{
			PelroDex.DataModel.MIVATIXWorkOrder wo = BusinessObject as PelroDex.DataModel.MIVATIXWorkOrder;
			if (wo != null)
			{
				wo.SaveBusinessObject (true);

				var new_item_link = DM.MIVATIXWorkOrderItemLink.CreateBusinessObject<DM.MIVATIXWorkOrderItemLink>();

				new_item_link.WolnkWoId = wo.Id;
				new_item_link.WolnkWoNumber = wo.WoNumber;
				if (wo.DefaultTask != null)
				{
					new_item_link.WolnkWotaskId = wo.DefaultTask.Id;
					new_item_link.FoDescription = wo.DefaultTask.FoDescription;
				}

				// The test item's usage date starts as the current time.
				new_item_link.WolnkDateUsed = DateTime.Now;

				var screen = new PelroDex.Screens.QuickPost.TestItem.DetailScreen {
					BusinessObject = new_item_link
				};

				await Navigation.PushAsync (screen);
			}
		}

		public async void CancelWO_Clicked (Object o, EventArgs e)
		{
			var cur_obj = BusinessObject;
			var wo = cur_obj as PelroDex.DataModel.MIVATIXWorkOrder;
			if (wo != null)
			{
				// A successful cancel call is followed by pulling the work order again by Id. This
				// page is popped and the confirmation shown only if that pull returns a work
				// order.
				var cancel_success = await PelroDex.DataModel.MIVATIXWorkOrder.CancelWorkOrder (wo.Id);

				if (cancel_success)
				{
					// Verify we cancled, otherwise error was displayed
					var updated_wo = await EvriDor.DataModel.MIVATIXBusinessObject.PullUsingId<PelroDex.DataModel.MIVATIXWorkOrder>(wo.Id);

					if (updated_wo != null)
					{
						await Navigation.PopAsync();

						await DisplayAlert (
							EvriDor.MIVATIXUtility.Translate ("iPadSystemMessages/titleDone", "Done"),
							EvriDor.MIVATIXUtility.Translate ("iPadSystemMessages/msgWOCancelled", "The work order has been cancelled."),
							EvriDor.MIVATIXUtility.OK_BUTTON_TITLE
						);
					}
				}

			}
		}

		public async void ShowBarCode_Clicked (Object o, EventArgs e)
		{
			PelroDex.DataModel.MIVATIXWorkOrder wo = BusinessObject as PelroDex.DataModel.MIVATIXWorkOrder;
			if (wo != null)
			{
				// Renders the work order number as a Code 128 barcode on a new page.
				var page = new EvriDor.UI.BarCodePage (wo.WoNumber, "code128");

				await Navigation.PushAsync (page);
			}
		}

	}
}
