/*
 * Lets a user enter or edit one labor record on a work order, on top of a shared quick-post task
 * detail page. The constructor hands the XAML controls to the base page, then PageInitialization
 * and PageWillAppear choose the buttons and task controls to show from the labor record. The save
 * paths check required input and mark the related work order and task for schedule or task closing
 * before the base save runs. The lookup handlers fill the trade from the chosen technician and
 * append the chosen action text to the comment fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvriDor;
using EvriDor.UI;
using EvriDor.DataModel;

using PelroDex.UI;
using PelroDex.DataModel;

namespace PelroDex.Screens.QuickPost.Labor
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DetailScreen : QuickPostTaskDetailPage
	{
		public DetailScreen ()
		{
			InitializeComponent ();

			// These base properties must be set after InitializeComponent, because the named XAML
			// fields are only assigned inside that call.
			this.WorkOrderLookup = woLookup;
            this.WorkOrderTaskLookup = tskLookup;
            this.TimeTypeLookup = timeTypeLookup;
            this.TechLookup = techLookup;
            this.TradeLookup = tradeLookup;
            this.ShiftLookup = shiftLookup;
            this.AccountLookup = acctLookup;
            this.StackLayout = stackLayout;
			} // End Constructor() \\

		protected override void PageInitialization()
			{
			base.PageInitialization();

            // The base page must hold a labor record here, because the cast result is used without
            // a null check.
            MIVATIXWorkOrderLabor bo = base.BusinessObject as PelroDex.DataModel.MIVATIXWorkOrderLabor;

            // The Save button is shown only for records that originated on the device.
            if (bo.OriginatedOnDevice == false)
				{
                base.ShouldShowSaveButton = false;
				}
			else
				{
				base.ShouldShowSaveButton = true;
				}

			// Both branches set up the same shell navigation; only the visibility of Save and Add
			// differs.
			if (bo.DidComeFromWO)
				{
                base.ShouldShowSaveAndAddButton = true;
                MIVATIXPageShellUtil.SetupDefaultShellNavigation(this);
				}
			else
				{
                base.ShouldShowSaveAndAddButton = false;
                MIVATIXPageShellUtil.SetupDefaultShellNavigation(this);
				}
			} // End PageInitialization() \\

		public override void PageWillAppear()
			{
			base.PageWillAppear();

			MIVATIXWorkOrderLabor bo = base.BusinessObject as MIVATIXWorkOrderLabor;
			btnActiveTimer.IsVisible = bo.HasMobileTimer;
			btnNeedsTimer.IsVisible = bo.NeedsMobileTimer;

			// For a record with a positive Id, the finish and close task controls are hidden. A
			// zero or negative Id leaves them as the XAML set them.
			if (bo.Id > 0)
				{
				finishTask.IsVisible = false;
				closeTask.IsVisible = false;
				}
			} // End PageWillAppear() \\
		
		public void SaveAndAddWasClicked(object o, EventArgs e)
			{
			MIVATIXWorkOrderLabor bo = base.BusinessObject as PelroDex.DataModel.MIVATIXWorkOrderLabor;

			// Invalid input saves nothing and shows the alert instead.
			if (IsSavableLabor())
				{
				bo.SaveBusinessObject(true);

				// After the save, a new labor record is built for the same work order and task,
				// reusing most values so the user can add the next entry straight away.
				if (bo.FworWoId != null)
                    {
					MIVATIXWorkOrderLabor wo_labor = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderLabor>();
					wo_labor.FworWoId = bo.FworWoId;
					wo_labor.FworWotaskId = bo.FworWotaskId;
					wo_labor.FoDescription = bo.FoDescription;
					wo_labor.FworFtrId = bo.FworFtrId;
					wo_labor.FworWkId = null;
					wo_labor.FworTiId = bo.FworTiId;
					wo_labor.FworShftId = bo.FworShftId;
					wo_labor.FworPosId = bo.FworPosId;
					// This overwrites the FworFtrId copied above, so the new record starts with
					// FworFtrId and FworWkId both null.
					wo_labor.FworFtrId = null;
					wo_labor.FworHours = bo.FworHours;

                    // The close schedule flag is pushed to the work order before BusinessObject is
                    // replaced and the saved record drops out of reach.
                    SetDidLaborCloseSchedFromWO(bo);

                    // The tech lookup text is cleared, and ResetupFields then rebinds the controls
                    // to the new record.
                    techLookup.UpdateLabelAndText("");
					BusinessObject = wo_labor;
					ResetupFields();
					} // End if() \\
				} // End if() \\
			else
				{
				ShowNotSavableAlert();
				} // End else() \\
			} // End SaveAndAddWasClicked() \\

		public override void SaveClicked(object o, EventArgs evtargs)
			{
            MIVATIXWorkOrderLabor bo = base.BusinessObject as MIVATIXWorkOrderLabor;

            // Close flags are applied to the active work order and task objects in memory, so the
            // base save below sees them.
            if (bo.DidComeFromWO)
				{
                MIVATIXWorkOrder workOrder = bo.ActiveWorkOrder;
                MIVATIXWorkOrderTask woTask = bo.ActiveWorkOrderTask;

                // FworWoId is nullable, so a null value makes this comparison false. For example,
                // Id -3 with FworWoId -1 sets the flag, but Id -3 with a null FworWoId does not.
                if (bo.Id < 0 && bo.FworWoId < 0)
                    {
                    bo.DidSaveLaborToNewWorkOrder = true;
                    } // End if() \\

                if (bo.FworCloseSchedule == true)
                    {
                    workOrder.DidLaborCloseSchedFromWO = true;
                    } // End if() \\

                if (bo.FworCloseTask == true)
                    {
                    // An existing completion date is kept, and only a blank one is set to the
                    // current time.
                    if (woTask.WotaskCompletionDate == null)
                        {
                        woTask.WotaskCompletionDate = DateTime.Now;
                        } // End if() \\

                    woTask.DidLaborCloseTask = true;
                    workOrder.DidLaborCloseTaskFromWO = true;

                    // Completion is processed against the work order only after the task and work
                    // order flags are set.
                    woTask.ProcessCompletionDateWithWorkOrderObject(workOrder);
                    } // End if () \\
                } // End if() \\

            // This sets the flag on bo.WorkOrder, which may differ from the ActiveWorkOrder used
            // above.
            if (bo.FworWoId != null)
                {
                SetDidLaborCloseSchedFromWO(bo);
                } // End if() \\

            base.SaveClicked(o, evtargs);
			} // End SaveClicked() \\

        /// <summary>
        /// Only sets the flag and never clears it. A null FworCloseSchedule counts as false.
        /// </summary>
        private void SetDidLaborCloseSchedFromWO(MIVATIXWorkOrderLabor bo)
            {
            MIVATIXWorkOrder workOrder = bo.WorkOrder;

            if (bo.FworCloseSchedule == true)
                {
                workOrder.DidLaborCloseSchedFromWO = true;
                } // End if() \\
            } // End SetDidLaborCloseSchedFromWO() \\

		/// <summary>
		/// When both lookups are required, the work order, task, time type and hours must all be
		/// present; otherwise only time type and hours are needed. Hours are checked only for
		/// non-blank text, so "  " fails while "abc" passes.
		/// </summary>
		private bool IsSavableLabor()
			{
			if (woLookup.IsRequired && tskLookup.IsRequired)
				{
				return woLookup.HasSomeValue && tskLookup.HasSomeValue && timeTypeLookup.HasSomeValue && 
					string.IsNullOrWhiteSpace(hoursField.Text) == false;
				} // End if() \\
			else
				{
				return timeTypeLookup.HasSomeValue && string.IsNullOrWhiteSpace(hoursField.Text) == false;
				} // End else() \\
			} // End isSavableLabor() \\

		private void ShowNotSavableAlert()
			{
			DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/msgErrorSaving", "Error Saving"),
				MIVATIXUtility.Translate("iPadSystemMessages/msgMissingRequiredData", "Missing required data. See Status for details."),
				MIVATIXUtility.OK_BUTTON_TITLE);
			} // End ShowNotSavableAlert() \\

		public void SelectedTask(object o, System.EventArgs e)
			{
			// Both controls start disabled and are turned on only when a task is selected and that
			// task allows each action.
			closeTask.IsEnabled = false;
			finishTask.IsEnabled = false;

			if (tskLookup.SelectedValue != null && ActiveWorkOrderTask != null)
				{
				if (ActiveWorkOrderTask.CanSetCloseDateOnTask)
					{
					closeTask.IsEnabled = true;
					} // End if() \\

				if (ActiveWorkOrderTask.CanSetFinishDateOnTask)
					{
					finishTask.IsEnabled = true;
					} // End if() \\
				} // End if() \\
			// else - Do nothing. Task not selected. \\
			} // End SelectedTask() \\

		public void TechSelected(object o, System.EventArgs e)
			{
			// During a refresh the trade lookup keeps its current enabled state.
			if (MIVATIXUtility.IsRefresh == false)
				{
				tradeLookup.IsEnabledEvriDor = true;
				} // End if () \\

			// If no technician is selected, trades is null and both trade branches are skipped.
			MIVATIXPersonnel preferred_tech = (o as MIVATIXTextFieldLookup).SelectedObject as MIVATIXPersonnel;
			List<MIVATIXPersonnelTradeLink> trades = preferred_tech?.PersonnelTradeLinks;

			// A single trade link is used whether or not it is marked preferred.
			if (trades != null && trades.Count == 1)
				{
				tradeLookup.ExternalChangeValueToObject(this, trades[0].WkftrFtrId.ToString());
                tradeLookup.ReloadControl();
				} // End if() \\
			else if (trades != null)
				{
				// Every preferred link is applied in turn, so if both A and B are preferred, B
				// wins.
				foreach (MIVATIXPersonnelTradeLink tradeLink in trades)
					{
					if (tradeLink.WkftrPreferred == true)
						{
						tradeLookup.ExternalChangeValueToObject(this, tradeLink.WkftrFtrId.ToString());
                        tradeLookup.ReloadControl();
                        }
					} // End foreach() \\
				} // End else() \\

			// A positive PreferredRcId overrides any trade set above; for example, 7 makes the
			// selected value 7.
			if (preferred_tech != null && preferred_tech.PreferredRcId != null)
				{
				if (preferred_tech != null && preferred_tech.PreferredRcId > 0)
					{
					tradeLookup.SelectedValue = preferred_tech.PreferredRcId;
                    tradeLookup.ReloadControl();

                    }
				} // End if() \\
			} // End TechSelected() \\

		public void SelectedLaborCommentAction(object o, System.EventArgs e)
			{
			this.SelectedCommentAction((o as MIVATIXTextFieldLookup), labor_comments_field);
			} // End SelectedLaborCommentAction() \\

		public void SelectedTechCommentAction(object o, System.EventArgs e)
			{
			this.SelectedCommentAction((o as MIVATIXTextFieldLookup), tech_comments_field);
			} // End SelectedTechCommentAction() \\

		/// <summary>
		/// Does nothing when no action is selected. A blank comment is replaced by the action text;
		/// otherwise the text is appended after a blank line, so "Checked" plus "Replaced filter"
		/// gives "Checked\n\nReplaced filter".
		/// </summary>
		public void SelectedCommentAction(MIVATIXTextFieldLookup action_lookup, MIVATIXMultilineEntry comment_field)
			{
			MIVATIXAction bo = action_lookup.SelectedObject as MIVATIXAction;

			if (bo != null)
				{
				string comment = comment_field.Text;
				if (String.IsNullOrWhiteSpace(comment))
					{
					comment = bo.AtAction;
					} // End if() \\
				else
					{
					comment = comment + "\n\n" + bo.AtAction;
					} // End else() \\

				comment_field.ExternalChangeValueToObject(this, comment);
				} // End if() \\
			} // End SelectedCommentAction() \\

		/// <summary>
		/// The message is chosen by which icon name the button source contains; any other button
		/// shows nothing.
		/// </summary>
		public async void ShowTimerMessage(object o, EventArgs e)
			{
			MIVATIXVectorButton timer_button = o as MIVATIXVectorButton;

			if (timer_button != null)
				{
				if (timer_button.Source.Contains(MIVATIXIconSource.LABOR_ACTIVE_TIMER))
					{
					await ShowActiveTimerMessage(o, e);
					} // End if() \\
				else if (timer_button.Source.Contains(MIVATIXIconSource.LABOR_NEEDS_TIMER))
					{
					await ShowNeedsTimerMessage(o, e);
					} // End else if() \\
				} // End if() \\
			} // End ShowTimerMessage() \\

		/// <summary>
		/// The o and e parameters are not used; the alert only reports that a timer is running.
		/// </summary>
		private async Task ShowActiveTimerMessage(object o, EventArgs e)
			{
                await this.DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleActiveTimer", "Active Timer"),
                    MIVATIXUtility.Translate("iPadSystemMessages/msgActiveTimer", "An active timer is running on the selected task."), MIVATIXUtility.OK_BUTTON_TITLE);
			} // End ShowActiveTimerMessage() \\

		/// <summary>
		/// Shown for labor whose direct hours must come from the mobile timer.
		/// </summary>
		private async Task ShowNeedsTimerMessage(object o, EventArgs e)
			{
                await this.DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleMobileTimerOnly", "Mobile Timer Only"),
                    MIVATIXUtility.Translate("iPadSystemMessages/msgMobileTimerOnly", "Direct labor hours must be recorded using the timer."), MIVATIXUtility.OK_BUTTON_TITLE);
			} // End ShowNeedsTimerMessage() \\
		} // End class() \\
	} // End Namespace() \\
