/*
 * Runs a tabbed detail page for an inspection result and its work order task. It lists the
 * inspection's check groups, guards the task's finish and completion dates, handles check-in,
 * check-out, refresh and timers, and opens a work-order conversion page when a check is failed.
 * After the business object is assigned, SetupGIUI rebuilds the toolbar buttons, the check list
 * and the tab fields; check-in, check-out and refresh call back into it through
 * ShowReloadedInspection. Each date handler runs a fixed sequence of tests and clears the date at
 * the first one that blocks. Search shares QueryResults and LastSearchedGroup, and the pass/fail
 * flow shares FailChosen, CorrectiveWOSaved and FailureLookup, which OnAppearing reads to undo a
 * failure left without a saved work order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriDor.UI;
using PelroDex.UI;
using PelroDex.DataModel;
using EvriDor.DataModel;
using Xamarin.Forms;
using System.Threading.Tasks;
using EvriDor;

namespace PelroDex.Screens.GeneralInspection
{
    public partial class DetailScreen : MIVATIXTabbedPage
    {
		/// <summary>
		/// Set together with FailureLookup when a check's lookup gets the value 0 and the
		/// conversion page is pushed; OnAppearing reads all three fields to tell whether the user
		/// came back without saving a work order.
		/// </summary>
		private bool FailChosen;
		/// <summary>
		/// Becomes true only inside the conversion page's AfterSaveEvent handler, so it stays false
		/// if that page is left without saving.
		/// </summary>
		private bool CorrectiveWOSaved;
		private MIVATIXStaticLookup FailureLookup;
		/// <summary>
		/// The group PerformSearch last scrolled to; its position in the filtered list is where the
		/// next previous or next move starts.
		/// </summary>
		public CheckGroup LastSearchedGroup
		{
			get;
			set;
		}

        public DetailScreen()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The base call runs first so that BusinessObject is set before SetupGIUI reads
        /// InspectionObject from it.
        /// </summary>
        public override void AfterBusinessObjectAssignment()
        {
            base.AfterBusinessObjectAssignment();
            SetupGIUI();
        }

        public MIVATIXGenInspectionResult InspectionObject
        {
            get
            {
                // The 'as' cast gives null when the business object is not an inspection result,
                // and SetupGIUI dereferences the result without a check.
                return BusinessObject as MIVATIXGenInspectionResult;
            }
        }

        /// <summary>
        /// Clearing QueryResults makes the next QueryForInspectionItems call rebuild the check
        /// groups from the current sections, which matters after a reload replaces them.
        /// </summary>
        public void ClearCachedObjects()
        {
            QueryResults = null;
            AdditionalManagedObjects.Clear();
        }

        public void SetupGIUI()
        {
            // Both buttons are removed first so repeated calls never add duplicates; then at most
            // one of them is added back.
            AdditionalToolbarItems.Remove(checkout_button);
            AdditionalToolbarItems.Remove(checkin_button);

            if (InspectionObject.IsCheckedOutToMe)
            {
                AdditionalToolbarItems.Add(checkin_button);
                // While the inspection is checked out to this user, the completion date control is
                // disabled and redrawn.
                closeDt.IsEnabled = false;
                closeDt.ReloadControl();
            }
            else if (InspectionObject.CanCheckoutInspection)
            {
                AdditionalToolbarItems.Add(checkout_button);
            }

            SetupShellNavigation();
            // Uses the cached groups if present; after ClearCachedObjects this rebuilds them.
            checks_listing.ItemsSource = QueryForInspectionItems();

            SetTimerMenuButtonText();

            //Resetup the fields on the identity and checks tabs
            identity_tab.ResetupFields();
            checks_tab.ResetupFields();
        }

        /// <summary>
        /// When the task has changes, the work order is also flagged as changed so that its save
        /// goes ahead. The task is saved first, then the work order, then the base page save runs.
        /// </summary>
        public override void SaveClicked(object o, EventArgs evtargs)
        {
            MIVATIXWorkOrderTask wot = task_bov.BusinessObject as MIVATIXWorkOrderTask;
            MIVATIXWorkOrder wo = wot.CurrentWorkOrder;
            if (wot.HasChanges)
            {
                wo.HasChanges = true;
            }
            wot.SaveBusinessObject();
            wo.SaveBusinessObject();
            base.SaveClicked(o, evtargs);
        }

   		/// <summary>
   		/// Order matters: the request-date confirmation, then job-library checks, then
   		/// ProcessRequiredChecks, then HasLaborTimerRunning. The first test that blocks clears the
   		/// finish date and returns, so later prompts never appear.
   		/// </summary>
   		private async void FinishDateSelected(Object o, EventArgs e)
		{
			MIVATIXWorkOrderTask tsk = task_bov.BusinessObject as MIVATIXWorkOrderTask;
			MIVATIXWorkOrder wo = tsk.CurrentWorkOrder;

			// A finish date earlier than the request date is allowed only when the user confirms
			// it. On cancel the method returns here; on OK the checks, labor and timer tests below
			// still run for that date.
			if(tsk.WotaskFinishDate != null && tsk.WotaskFinishDate < wo.WoRequestDate)
			{
				if(!await DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleConfirm", "Confirm"), MIVATIXUtility.Translate("iPadSystemMessages/msgEndBeforeStartDateFinishContinue", "Finish date precedes the Request date. Choose Cancel to clear Finish date or OK to continue"), MIVATIXUtility.OK_BUTTON_TITLE, MIVATIXUtility.CANCEL_BUTTON_TITLE))
				{
					ClearAndReloadControl(finishDT, tsk);
					return;
				}
			}
			// A cleared finish date on the task also clears the work order's finish date instead
			// of running the tests.
			if(tsk.WotaskFinishDate != null)
			{
				// Blocks only when the task has a job library with at least one check and the work
				// order still reports required uncompleted checks.
				if(tsk.JobLibrary != null && tsk.JobLibrary.Checks.Count > 0 && wo.HasRequiredUncompletedChecks)
				{
					await DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleChecksRequired", "Checks Required"), MIVATIXUtility.Translate("iPadSystemMessages/msgGIChecksRequired", "Checks are required for this task"), MIVATIXUtility.OK_BUTTON_TITLE);
					ClearAndReloadControl(finishDT, tsk);
					return;
				}
				else if(await ProcessRequiredChecks())
				{
					ClearAndReloadControl(finishDT, tsk);
					return;
				}
				else if(await HasLaborTimerRunning(o))
				{
					ClearAndReloadControl(finishDT, tsk);
					return;
				}

				// Reached only after every test has passed.
				tsk.ProcessCompletionDateWithWorkOrderObject(wo);
			}
			else
			{
				wo.WoFinishDate = null;
			}
			finishDT.ReloadControl();
		}

        /// <summary>
        /// Follows the same test sequence as FinishDateSelected, but for closeDt and the completion
        /// dates. It also refreshes which date controls are enabled and may ask about open
        /// distributions.
        /// </summary>
        private async void CompletionDateSelected(Object o, EventArgs e)
        {
            MIVATIXWorkOrderTask tsk = task_bov.BusinessObject as MIVATIXWorkOrderTask;
            MIVATIXWorkOrder wo = tsk.CurrentWorkOrder;

            if (tsk.WotaskCompletionDate != null && tsk.WotaskCompletionDate < wo.WoRequestDate)
            {
                if (!await DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleConfirm", "Confirm"), MIVATIXUtility.Translate("iPadSystemMessages/msgEndBeforeStartDateContinue", "Completion date precedes the Request date. Choose Cancel to clear Completion date or OK to continue"), MIVATIXUtility.OK_BUTTON_TITLE, MIVATIXUtility.CANCEL_BUTTON_TITLE))
                {
                    ClearAndReloadControl(closeDt, tsk);
                    return;
                }
            }
			if(tsk.WotaskCompletionDate != null)
            {
                if (tsk.JobLibrary != null && tsk.JobLibrary.Checks.Count > 0 && wo.HasRequiredUncompletedChecks)
                {
                    await DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleChecksRequired", "Checks Required"), MIVATIXUtility.Translate("iPadSystemMessages/msgGIChecksRequired", "Checks are required for this task"), MIVATIXUtility.OK_BUTTON_TITLE);
                    ClearAndReloadControl(closeDt, tsk);
                    return;
                }
                else if (await ProcessRequiredChecks())
                {
                    ClearAndReloadControl(closeDt, tsk);
                    return;
                }
				else if(await HasLaborTimerRunning(o))
				{
					ClearAndReloadControl(closeDt, tsk);
					return;
				}

                tsk.ProcessCompletionDateWithWorkOrderObject(wo);
            }
            else
            {
                wo.WoCompletionDate = null;
            }
			closeDt.ReloadControl();

			// Runs on both paths, including after a cleared date, so the enabled state of the
			// controls matches the timer and the checks.
			DisableFieldsWhenTimerRunning();
			await OpenDistributionsAlert();
        }

		/// <summary>
		/// Returns true when it showed a blocking message, and callers then clear the date. A
		/// checked-out inspection blocks regardless of preferences. Otherwise, preference 1417 with
		/// value 1 blocks while required checks are incomplete. A missing preference counts as 0,
		/// which leaves only the checkout test.
		/// </summary>
		public async Task<bool> ProcessRequiredChecks()
		{
			MIVATIXWorkOrderTask wot = task_bov.BusinessObject as MIVATIXWorkOrderTask;
			bool showMessage = false;
			bool completedAllRequiredChecks = wot.CompletedAllGIRequiredChecks(InspectionObject);
            int finishCloseMenuSetting = MIVATIXTechnicianPref.GetPreferenceById(1417)?.IntValue ?? 0;

			if(InspectionObject.GinCheckedOut)
			{
				showMessage = true;
				await DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleCannotCloseFinishWOUntilCheckin", "Cannot Close/Finish"), MIVATIXUtility.Translate("iPadSystemMessages/msgCannotCloseFinishWOUntilCheckin", "The work order task cannot be closed/finished until the inspection has been checked in"), MIVATIXUtility.OK_BUTTON_TITLE);
			}
            else if (finishCloseMenuSetting == 1 && !completedAllRequiredChecks)
            {
                showMessage = true;
                await DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleCannotCloseWO", "Cannot Close/Finish"), MIVATIXUtility.Translate("iPadSystemMessages/msgCannotCloseWO", "The work order task cannot be closed/finished until all inspection points have been completed"), MIVATIXUtility.OK_BUTTON_TITLE);
			}

			return showMessage;
		}

        /// <summary>
        /// Awaiting the toggle before setting the label makes the text match the new timer state.
        /// </summary>
        public async void TimerMenuButtonPressed(object o, EventArgs e)
        {
            await btnTimer.ToggleTimer();
            SetTimerMenuButtonText();
        }

        /// <summary>
        /// Only refreshes the menu label; it does not toggle any timer.
        /// </summary>
        public void TimerButtonPressed(object o, EventArgs e)
        {
            SetTimerMenuButtonText();
        }

        private void SetTimerMenuButtonText()
        {
            timerMenuButton.Text = ActiveTimerRunning ? MIVATIXUtility.Translate("iPadSystemButtons/btnStopTimer", "Stop Timer") : MIVATIXUtility.Translate("iPadSystemButtons/btnStartTimer", "Start Timer");
        }

        private bool ActiveTimerRunning
        {
            get
            {
                // Checks the WO_TIMER on the inspection result, whereas HasLaborTimerRunning
                // checks the same timer type on the task.
                if (MIVATIXWorkTimer.ForTimerType("WO_TIMER").IsTimerActiveOnObject(BusinessObject as MIVATIXGenInspectionResult))
                {
                    return true;
                }
                return false;
            }
        }

		/// <summary>
		/// Acts only when the task has a completion date and open distributions. If preference 1309
		/// is above 0, a three-way action sheet lets the user clear, leave, or cancel; otherwise an
		/// OK/Cancel alert offers to clear. Cancel clears the completion date. Any other sheet
		/// result leaves ClearOpenDistributionsOnClose unchanged.
		/// </summary>
		public async Task OpenDistributionsAlert()
		{
			MIVATIXWorkOrderTask tsk = task_bov.BusinessObject as MIVATIXWorkOrderTask;
			if(tsk.WotaskCompletionDate != null && tsk.HasOpenDistributions)
			{
                MIVATIXTechnicianPref pref = MIVATIXTechnicianPref.GetPreferenceById(1309);
                if (pref?.IntValue > 0)
                {
                    string cancel = MIVATIXUtility.CANCEL_BUTTON_TITLE;
                    string rightText = MIVATIXUtility.Translate("iPadSystemMessages/titleLeaveDistributionsOpen", "Leave Distributions Open");
                    string leftText = MIVATIXUtility.Translate("iPadSystemMessages/lblClearDistributions", "Clear Distributions");
                    string opt = await DisplayActionSheet(MIVATIXUtility.Translate("iPadSystemMessages/lblOpenDistributions", "Open Distributions"), cancel, null, leftText, rightText);
                    if(opt == leftText)
                    {
                        tsk.ClearOpenDistributionsOnClose = true;
                    }
                    else if(opt == rightText)
                    {
                        tsk.ClearOpenDistributionsOnClose = false;
                    }
                    else if(opt == cancel)
                    {
                        ClearAndReloadControl(closeDt, tsk);
                    }

                }
                else
                {
                    if(await (DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleOpenDistributions", "Open Distributions"), MIVATIXUtility.Translate("iPadSystemMessages/msgOpenDistributionsClearAll", "This task may have open distributions and cannot be completed. Would you like to clear all distributions?"), MIVATIXUtility.OK_BUTTON_TITLE, MIVATIXUtility.CANCEL_BUTTON_TITLE)))
                    {
                        tsk.ClearOpenDistributionsOnClose = true;
                    }
                    else
                    {
                        ClearAndReloadControl(closeDt, tsk);
                    }
                }
			}
		}

		/// <summary>
		/// Returns true when completion must be blocked, either because a WO_TIMER is active on the
		/// task or because required labor is missing. The labor test runs only for closeDt with
		/// preference 1434 above 0, or for finishDT with preference 1433 above 0 (&amp;&amp; binds
		/// tighter than ||).
		/// </summary>
		public async Task<bool> HasLaborTimerRunning(object o)
		{
			bool anyTimerActive = false;
			MIVATIXWorkOrderTask tsk = task_bov.BusinessObject as MIVATIXWorkOrderTask;
			MIVATIXWorkOrder wo = tsk.CurrentWorkOrder;
			string errorMessage = "";
			bool hasLabor = (wo.HasLaborToSaveForNewWO == true);
			bool hasLaborSaved = (wo.HasSavedLaborOnServer == true);

			//check timer
			if(MIVATIXWorkTimer.ForTimerType("WO_TIMER").IsTimerActiveOnObject(tsk))
			{
				anyTimerActive = true;
				await DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleError", "Error"), MIVATIXUtility.Translate("mGOWorkOrderTask/msgTimerRunningForWO", "Work orders cannot be closed/finished when a timer is running."), MIVATIXUtility.OK_BUTTON_TITLE);
			}
			else if(MIVATIXTechnicianPref.GetPreferenceById(1434)?.IntValue > 0 && o == closeDt ||
					MIVATIXTechnicianPref.GetPreferenceById(1433)?.IntValue > 0 && o == finishDT)
			{
				// A negative work order Id uses HasLaborToSaveForNewWO and a positive one uses
				// HasSavedLaborOnServer; when the matching flag is true, nothing is blocked. An Id
				// of 0 always falls through to the database query.
				if(wo.Id < 0 && hasLabor || wo.Id > 0 && hasLaborSaved)
				{
				}
				else
				{
					// Looks up labor records in the local database by the task's work order id;
					// any record at all is enough to allow the date.
					IReadOnlyList<MIVATIXWorkOrderLabor> laborEntries = MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXWorkOrderLabor>(new Dictionary<string, object>()
					{
						{"FworWoId", tsk.WotaskWoId}
					});

					if(laborEntries.Count == 0)
					{
						if(o == closeDt)
						{
							// For closeDt, the message is set only while a completion date is
							// present and preference 1434 is above 0.
							if(tsk.WotaskCompletionDate != null)
							{
								if(MIVATIXTechnicianPref.GetPreferenceById(1434)?.IntValue > 0)
								{
									errorMessage = MIVATIXUtility.Translate("iPadSystemMessages/msgLaborRequiredToCloseWO", "Work order cannot be closed without labor.");
								}
							}
						}
						if(o == finishDT)
						{
							if(tsk.WotaskFinishDate != null)
							{
								errorMessage = MIVATIXUtility.Translate("iPadSystemMessages/msgLaborRequiredToFinishWO", "Work order cannot be finished without labor.");
							}
						}
						// A non-blank message means labor is missing; the method then returns true
						// even though no timer is running.
						if(!String.IsNullOrWhiteSpace(errorMessage))
						{
							anyTimerActive = true;
							await DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleError", "Error"), errorMessage, MIVATIXUtility.OK_BUTTON_TITLE);
						}
					}
				}
			}

			return anyTimerActive;
		}

		/// <summary>
		/// An active timer on the inspection disables both date controls. Otherwise each control is
		/// enabled only when the task allows that date and all required checks are complete. Both
		/// controls are redrawn either way.
		/// </summary>
		public void DisableFieldsWhenTimerRunning()
		{
			MIVATIXWorkOrderTask tsk = task_bov.BusinessObject as MIVATIXWorkOrderTask;
			if(ActiveTimerRunning)
			{
				finishDT.IsEnabled = false;
				closeDt.IsEnabled = false;
			}
			else
			{
				if(tsk.CanSetFinishDateOnTask && tsk.CompletedAllGIRequiredChecks(BusinessObject as MIVATIXGenInspectionResult))
				{
					finishDT.IsEnabled = true;
				}
				else
				{
					finishDT.IsEnabled = false;
				}
				if(tsk.CanSetCloseDateOnTask && tsk.CompletedAllGIRequiredChecks(BusinessObject as MIVATIXGenInspectionResult))
				{
					closeDt.IsEnabled = true;
				}
				else
				{
					closeDt.IsEnabled = false;
				}
			}
			finishDT.ReloadControl();
			closeDt.ReloadControl();
		}

        /// <summary>
        /// Accepts only closeDt or finishDT; any other control leaves the task unchanged.
        /// </summary>
        private void ClearAndReloadControl(Object control, MIVATIXWorkOrderTask tsk)
        {
            if (control == closeDt)
            {
                tsk.WotaskCompletionDate = null;
                closeDt.ReloadControl();
            }
            else if (control == finishDT)
            {
                tsk.WotaskFinishDate = null;
                finishDT.ReloadControl();
            }
        }

        /// <summary>
        /// PreventDoubleEntry guards against repeated taps. The shell's business objects are saved
        /// before check-in so that pending edits go with it.
        /// </summary>
        public async void CheckinInspectionClicked(object o, EventArgs e)
        {
            await MIVATIXUtility.PreventDoubleEntry(async () =>
            {
                await MIVATIXMessageModalPage.WithModalMessage(this, MIVATIXUtility.Translate("iPadSystemMessages/msgLoading", "Loading..."), async () =>
                {
                    MIVATIXPageShellUtil.SaveShellBusinessObjects(this);
                    await InspectionObject.CheckinInspection();
                    ShowReloadedInspection();
                });
            });
        }

        /// <summary>
        /// Sets the page up again after the inspection was reloaded.
        /// </summary>
        void ShowReloadedInspection()
        {
            // The cache is cleared before the main-thread setup so that SetupGIUI builds new
            // groups from the reloaded inspection.
            ClearCachedObjects();
            Device.BeginInvokeOnMainThread(() =>
            {
                SetupGIUI();
                MIVATIXUtility.ReloadData(checks_listing);
            });
        }

        public async void CheckoutInspectionClicked(object o, EventArgs e)
        {
            // Captured by the lambda and stays false if checkout fails or the guarded action never
            // runs, which leads to the failure alert after the modal closes.
            bool successful = false;
            await MIVATIXUtility.PreventDoubleEntry(async () =>
            {
                await MIVATIXMessageModalPage.WithModalMessage(this, MIVATIXUtility.Translate("iPadSystemMessages/msgLoading", "Loading..."), async () =>
                {
                    MIVATIXPageShellUtil.SaveShellBusinessObjects(this);
                    successful = await InspectionObject.CheckoutInspection();
                    if (successful)
                    {
                        ShowReloadedInspection();
                    }
                });
            });

            if (!successful)
            {
                await DisplayAlert(MIVATIXUtility.Translate("iPadGenInspectionIdentity/titleCheckoutFailed", "Checkout Failed"), MIVATIXUtility.Translate("iPadGenInspectionIdentity/msgCheckoutFailed", "Inspection failed to check out"), MIVATIXUtility.OK_BUTTON_TITLE);
            }
        }

        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection at once means tapping a check row never leaves it
            // highlighted.
            checks_listing.SelectedItem = null;
        }

        /// <summary>
        /// Resyncs the inspection and reloads the page; unlike check-in and check-out, it does not
        /// save the shell objects first.
        /// </summary>
        public async void RefreshInspection(object o, EventArgs e)
        {
            await MIVATIXUtility.PreventDoubleEntry(async () =>
            {
                await MIVATIXMessageModalPage.WithModalMessage(this, MIVATIXUtility.Translate("iPadSystemMessages/msgLoading", "Loading..."), async () =>
                {
                    await InspectionObject.Resync();
                    ShowReloadedInspection();
                });
            });
        }

        List<CheckGroup> QueryResults { get; set; }
        /// <summary>
        /// Builds one CheckGroup for each item result, going through the sections in order, and
        /// caches the list in QueryResults.
        /// </summary>
        public List<CheckGroup> QueryForInspectionItems()
        {
            if (QueryResults == null)
            {
                List<CheckGroup> resultlist = new List<CheckGroup>();

                foreach (MIVATIXGenInspectionSectionResult section in (BusinessObject as MIVATIXGenInspectionResult).SectionResults)
                {
                    foreach (MIVATIXGenInspectionItemResult item in section.ItemResults)
                    {
                        CheckGroup group = new CheckGroup(this, item);
                        resultlist.Add(group);
                    }
                }
                QueryResults = resultlist;
            }

            return QueryResults;
        }

        public void ShowHidePrevNext()
        {
            // The found-count label shows only while the search text is not blank.
            bool search = !String.IsNullOrWhiteSpace(search_field.Text);
            numfound_lbl.IsVisible = search;
        }

        public void SearchTextChanged(object o, EventArgs e)
        {
            ShowHidePrevNext();
            // include_start is true so that typing keeps the current match in place while it still
            // matches.
            PerformSearch(search_field.Text, true, true);
        }

        /// <summary>
        /// Filters the groups, updates the count, then moves one step from LastSearchedGroup.
        /// Example: three matches, previous group at index 2, forward step: the index becomes 3 and
        /// is clamped to 2, so the search stops at the ends instead of wrapping.
        /// </summary>
        public void PerformSearch(string search, bool forward, bool include_start = false)
        {
            if(search == null)
            {
                search = "";
            }
            search = search.ToLower();
            int move = forward ? 1 : -1;

            // Matching is case-insensitive on TagNumber, and empty groups are skipped because the
            // scroll target is group.First().
            List<CheckGroup> lst = QueryResults.Where(grp => grp.TagNumber.ToLower().Contains(search) && grp.Count > 0).ToList();
            numfound_lbl.Text = String.Format("{0} Found", lst.Count);

            if (lst.Count == 0)
            {
                return;
            }

            CheckGroup last = LastSearchedGroup;
            // IndexOf gives -1 when the previous group is not in the filtered list. With
            // include_start, or on a backward step, that is clamped to 0; on a forward step it
            // becomes 0.
            int index = lst.IndexOf(last);

            if (!include_start)
            {
                index += move;  //start after the found item, not on it
            }

            if (index < 0)
            {
                index = 0;
            }
            if (index >= lst.Count)
            {
                index = lst.Count - 1;
            }

            CheckGroup group = lst[index];
            LastSearchedGroup = group;

            checks_listing.ScrollTo(group.First(), ScrollToPosition.Start, true);
        }

        public void PrevSearchClicked(object o, EventArgs e)
        {
            PerformSearch(search_field.Text, false);
        }

        public void NextSearchClicked(object o, EventArgs e)
        {
            PerformSearch(search_field.Text, true);
        }

		/// <summary>
		/// Marks the page object as changed and reports the change. If the sender is a check
		/// result, it is also touched and its list image is recomputed from its current state.
		/// </summary>
		public void CheckInfoModified(object o, EventArgs e)
        {
            BusinessObject.Touch();
            BusinessObjectDidChange(true);

            MIVATIXGenInspectionCheckResult check = o as MIVATIXGenInspectionCheckResult;
            if (check != null)
            {
                check.Touch();
                check.BindableImageResourceName.Value = MIVATIXListingView.GetImageResourceName(check, null);
            }
		}

		/// <summary>
		/// Called when a check's lookup changes; it clears the not-applicable flag. A selected
		/// value of 0 records the failure state and pushes a ConvertToWorkOrder page for the check.
		/// </summary>
		public async void PassFailChosen(Object o, EventArgs e)
		{
			MIVATIXStaticLookup lkup = o as MIVATIXStaticLookup;
			if(lkup != null)
			{
				MIVATIXBusinessObject bo = lkup.BusinessObjectContainer.BusinessObject;
				MIVATIXGenInspectionCheckResult chk = bo as MIVATIXGenInspectionCheckResult;

		        if (chk != null)
                {
                    chk.GcrNotApplicable = false;
                    if (lkup.SelectedValue != null && (long)lkup.SelectedValue == 0)
                    {
                        FailChosen = true;
                        CorrectiveWOSaved = false;
                        FailureLookup = lkup;
                        ConvertToWorkOrder pg = new ConvertToWorkOrder();
                        // The handler captures chk and lkup so that, after a save, the new work
                        // order number is written back to this check and its controls.
                        pg.AfterSaveEvent += delegate (Object bo2, EventArgs evt)
                        {
                            MIVATIXWorkOrder wo = bo2 as MIVATIXWorkOrder;
                            if (wo != null)
                            {
                                chk.WoNumber = wo.WoNumber;
                            }
                            
                            // Reloads every WoNumber entry inside the business object view that
                            // contains the lookup, so the new number shows.
                            MIVATIXUtility.ComponentTreeIterate(MIVATIXUtility.FindContainingElement<MIVATIXBusinessObjectView>(lkup), (Element elem)=>
                            {
                                MIVATIXEntry entry = elem as MIVATIXEntry;
                                if(entry != null && entry.FieldName == "WoNumber")
                                {
                                    entry.ReloadControl();
                                }
                            });
                            // Set before the check is saved so that OnAppearing, which runs on
                            // return, does not undo the failure.
                            CorrectiveWOSaved = true;
                            chk.SaveBusinessObject();
                            CheckInfoModified(chk, EventArgs.Empty);
                            lkup.ReloadControl();
                        };
                        // The page is initialized from the check before it is pushed.
                        await pg.InitializeFromCheck(chk);
                        await Navigation.PushAsync(pg);
                    }
                }
			}
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

            //if the user went to the convert to workorder screen and did not save and the user set a fail state,
            //we need to disable it due to no WO being there associated with it
            if (FailChosen && FailureLookup != null && !CorrectiveWOSaved)
            {
                // Undoes the failure: the work order number is blanked, GcrPassed is set to 2, the
                // lookup is cleared, and the flags are reset so this runs once.
                MIVATIXGenInspectionCheckResult check = FailureLookup.BusinessObjectContainer?.BusinessObject as MIVATIXGenInspectionCheckResult;
                if(check != null)
                {
                    check.WoNumber = "";
                    check.GcrPassed = 2;
                    FailureLookup.SelectedObject = null;
                    FailChosen = false;
                    CorrectiveWOSaved = false;
                    FailureLookup.ReloadControl();
                }
            }
        }
    }
}
