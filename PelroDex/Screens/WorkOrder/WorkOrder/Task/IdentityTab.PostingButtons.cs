/*
 * Sets up and handles the posting buttons on a work order task's identity tab: labor, parts, other
 * charges, test items, a timer, and general inspection. SetupLPO decides whether each button is
 * shown and enabled by combining a technician preference, menu access for a screen name, whether
 * the work order and task can be edited, and the button's own language-string flags. It then keeps
 * each divider's visibility in step with its button. Each posting click handler saves a task with
 * a negative Id first, builds a new child record filled from the task, and pushes the matching
 * quick-post detail screen inside a double-entry guard.
 */
using System;
using System.Threading.Tasks;
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;
using PelroDex.DataModel;
using PelroDex.Screens.GeneralInspection;
using PelroDex.Screens.QuickPost.Labor;
using PelroDex.Screens.QuickPost.Material;
using PelroDex.Screens.QuickPost.Other;
using PelroDex.Screens.QuickPost.TestItem;
using PelroDex.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelroDex.Screens.WorkOrder.WorkOrder.Task
{
    public partial class IdentityTab : MIVATIXDetailPage
    {
        /// <summary>
        /// Reads the task from BusinessObject, so that must already hold a MIVATIXWorkOrderTask.
        /// The timer's visibility is first taken from the task and then passed through the labor
        /// screen's access checks. That second step changes it only when the gate in
        /// ManageLPOButtonAccesss lets it through; otherwise TimerButtonVisible stands.
        /// </summary>
        public void SetupLPO()
        {
            PelroDex.DataModel.MIVATIXWorkOrderTask task = this.BusinessObject as MIVATIXWorkOrderTask;
            btnTimer.IsVisible = task.TimerButtonVisible;
            ManageLPOButtonAccesss("mGOLabor", btnLabor);
            ManageLPOButtonAccesss("mGOParts", btnParts);
            ManageLPOButtonAccesss("mGOOther", btnOther);
            ManageLPOButtonAccesss("mGOTestItems", btnTestItems);
            ManageLPOButtonAccesss("mGOLabor", null, btnTimer);
        }

        /// <summary>
        /// As called here, each call passes either a simple button or the timer button, never both.
        /// </summary>
        private void ManageLPOButtonAccesss(string screenName, MIVATIXSimpleButton button = null, PelroDex.UI.MIVATIXTimerStartStopButton timerButton = null)
        {
            // Applies only to the labor button. When the technician preference fetched here has
            // IntValue 1, the button and its divider are hidden and every other check is skipped.
            if (button == btnLabor)
            {
                MIVATIXTechnicianPref pref = MIVATIXTechnicianPref.GetPreferenceById(1266);
                if (pref != null && pref.IntValue == 1)
                {
                    btnLabor.IsVisible = false;
                    ManageLPODividers(btnLabor);
                    return;
                }
            }

            PelroDex.DataModel.MIVATIXWorkOrderTask workOrderTask = this.BusinessObject as MIVATIXWorkOrderTask;
            PelroDex.DataModel.MIVATIXWorkOrder workOrder = workOrderTask.CurrentWorkOrder;
            bool isButtonDisabled;
            bool isButtonHidden;
            // With no menu access for the screen name, the button starts out both hidden and
            // disabled.
            MIVATIXMenuAccess menuAccess = MIVATIXUtility.MenuAccessForScreenName(screenName);
            if (menuAccess == null)
            {
                isButtonDisabled = true;
                isButtonHidden = true;
            }
            else
            {
                // With access, both flags start from the same CanEditObject result, so they begin
                // equal. The later checks can only set them to true, never back to false.
                isButtonDisabled = !menuAccess.CanEditObject(workOrderTask);
                isButtonHidden = !menuAccess.CanEditObject(workOrderTask);
            }

            // A work order or task that cannot be edited disables the button but does not hide it.
            if (!workOrder.WorkOrderCanBeEdited || !workOrderTask.WorkOrderTaskCanBeEdited)
            {
                isButtonDisabled = true;
            }


            // Nothing is changed unless access allows adding or the task is not pending. For
            // example, if the task is pending and CanAdd is false, the button keeps whatever state
            // it already had.
            if ((menuAccess != null && menuAccess.CanAdd) || !workOrderTask.IsPending)
            {
                if (button != null)
                {
                    // The button's language-string flags can only hide or disable it further; they
                    // never override a denial.
                    if (!button.Langstring.IsVisible) { isButtonHidden = true; }
                    if (!button.Langstring.IsEnabled) { isButtonDisabled = true; }

                    if (isButtonHidden)
                    {
                        button.IsVisible = false;
                    }
                    else
                    {
                        button.IsVisible = true;
                    }

                    // There is no branch that re-enables the button, so a button disabled once
                    // stays disabled on later calls.
                    if (isButtonDisabled)
                    {
                        button.TextLabel.TextColor = MIVATIXWidgetColorPalette.DISABLED_ICON_COLOR;
                        button.IsEnabled = false;
                    }

                    // Runs after visibility is settled so the divider copies the button's final
                    // IsVisible.
                    ManageLPODividers(button);
                }
                if (timerButton != null)
                {
                    if (isButtonHidden)
                    {
                        timerButton.IsVisible = false;
                    }
                    else
                    {
                        timerButton.IsVisible = true;
                    }

                    if (isButtonDisabled)
                    {
                        timerButton.IsEnabled = false;
                    }
                    // The timer divider follows the general inspection view's visibility, not the
                    // timer's own.
                    var bv_GI = this.bv_GI;
                    timerDivider.IsVisible = bv_GI.IsVisible;
                }
            }
        }

        /// <summary>
        /// Matches on ControlName. A name not listed leaves every divider untouched.
        /// </summary>
        private void ManageLPODividers(MIVATIXSimpleButton button)
        {
            switch (button.ControlName)
            {
                case "btnChargeLabor":
                    laborDivider.IsVisible = button.IsVisible;
                    break;
                case "btnChargeParts":
                    partsDivider.IsVisible = button.IsVisible;
                    break;
                case "btnChargeOther":
                    otherDivider.IsVisible = button.IsVisible;
                    break;
                case "btnChargeTestItem":
                    testItemsDivider.IsVisible = button.IsVisible;
                    break;
            }
        }

        /// <summary>
        /// A task Id below zero sends the task through PreSaveBeforeLPO before the labor record is
        /// built.
        /// </summary>
        public async void BtnLaborClicked(object o, EventArgs e)
        {
            await MIVATIXUtility.PreventDoubleEntry(async () =>
            {
                PelroDex.DataModel.MIVATIXWorkOrderTask workOrderTask = this.BusinessObject as MIVATIXWorkOrderTask;
                if (workOrderTask.Id < 0)
                {
                    PreSaveBeforeLPO(workOrderTask);
                }

                // Create WO Labor Record
                MIVATIXWorkOrderLabor labor = MIVATIXWorkOrderLabor.CreateBusinessObject<MIVATIXWorkOrderLabor>();
                // Labor is filled from the task through SetupDetailsFromTask rather than field by
                // field. DidComeFromWO marks its origin for the labor screen.
                labor.SetupDetailsFromTask(workOrderTask);
                labor.DidComeFromWO = true;
                Screens.QuickPost.Labor.DetailScreen laborScreen = new Screens.QuickPost.Labor.DetailScreen();
                laborScreen.BusinessObject = labor;
                await this.Navigation.PushAsync(laborScreen);
            }, 100);
        }

        public async void BtnPartsClicked(object o, EventArgs e)
        {
            // Same pattern as the labor handler; the task's Id is read after the pre-save step.
            await MIVATIXUtility.PreventDoubleEntry(async () =>
            {
                PelroDex.DataModel.MIVATIXWorkOrderTask workOrderTask = this.BusinessObject as MIVATIXWorkOrderTask;
                if (workOrderTask.Id < 0)
                {
                    PreSaveBeforeLPO(workOrderTask);
                }
                // Create WO Part Record
                MIVATIXWorkOrderPart part = MIVATIXWorkOrderPart.CreateBusinessObject<MIVATIXWorkOrderPart>();
                // Links the part to the task and its work order by id and number, copies the
                // task's code and description, and takes the WkId value from MIVATIXUtility.
                part.FWoTaskId = workOrderTask.Id;
                part.FoCode = workOrderTask.FoCode;
                part.FoDescription = workOrderTask.FoDescription;
                part.FWoId = workOrderTask.WotaskWoId;
                part.FWoNumber = workOrderTask.WoNumber;
                part.FWkId = MIVATIXUtility.WkId;
                QuickPost.Material.DetailScreen partScreen = new QuickPost.Material.DetailScreen();
                partScreen.BusinessObject = part;
                // The material screen also receives the work order and task objects themselves,
                // not just the copied ids.
                partScreen.newWorkOrder = workOrderTask.WorkOrder;
                partScreen.newWorkOrderTask = workOrderTask;
                await this.Navigation.PushAsync(partScreen);
            }, 100);
        }

        public async void BtnOtherClicked(object o, EventArgs e)
        {
            await MIVATIXUtility.PreventDoubleEntry(async () =>
            {
                PelroDex.DataModel.MIVATIXWorkOrderTask workOrderTask = this.BusinessObject as MIVATIXWorkOrderTask;
                if (workOrderTask.Id < 0)
                {
                    PreSaveBeforeLPO(workOrderTask);
                }

                // Create WO Other Record
                MIVATIXWorkOrderCharge charge = MIVATIXWorkOrderCharge.CreateBusinessObject<MIVATIXWorkOrderCharge>();
                // The charge record uses Ex-prefixed fields for the same task and work order links
                // that the part record carries.
                charge.ExWotaskId = workOrderTask.Id;
                charge.FoDescription = workOrderTask.FoDescription;
                charge.FoCode = workOrderTask.FoCode;
                charge.ExWoId = workOrderTask.WotaskWoId;
                charge.ExWoNumber = workOrderTask.WoNumber;
                QuickPost.Other.DetailScreen chargeScreen = new QuickPost.Other.DetailScreen();
                chargeScreen.BusinessObject = charge;
                await this.Navigation.PushAsync(chargeScreen);
            }, 100);
        }

        public async void BtnTestItemClicked(object o, EventArgs e)
        {
            await MIVATIXUtility.PreventDoubleEntry(async () =>
            {
                PelroDex.DataModel.MIVATIXWorkOrderTask workOrderTask = this.BusinessObject as MIVATIXWorkOrderTask;
                if (workOrderTask.Id < 0)
                {
                    PreSaveBeforeLPO(workOrderTask);
                }

                // Create Work Order Item Record
                MIVATIXWorkOrderItemLink itemLink = MIVATIXWorkOrderItemLink.CreateBusinessObject<MIVATIXWorkOrderItemLink>();
                // The item link takes the task and work order ids and number, plus the task's code
                // and description.
                itemLink.WolnkWotaskId = workOrderTask.Id;
                itemLink.FoCode = workOrderTask.FoCode;
                itemLink.FoDescription = workOrderTask.FoDescription;
                itemLink.WolnkWoId = workOrderTask.WotaskWoId;
                itemLink.WolnkWoNumber = workOrderTask.WoNumber;
                // Date used is stamped with the device's local time at the moment of the click.
                itemLink.WolnkDateUsed = DateTime.Now;
                QuickPost.TestItem.DetailScreen itemScreen = new QuickPost.TestItem.DetailScreen();
                itemScreen.BusinessObject = itemLink;
                await this.Navigation.PushAsync(itemScreen);
            }, 100);
        }

        /// <summary>
        /// Unlike the posting handlers, this one skips a null task and does no pre-save.
        /// </summary>
        public async void RunGeneralInspection(object o, EventArgs e)
        {
            await MIVATIXUtility.PreventDoubleEntry(async () =>
            {
                PelroDex.DataModel.MIVATIXWorkOrderTask workOrderTask = this.BusinessObject as MIVATIXWorkOrderTask;

                if (workOrderTask != null)
                {
                    // Uses the result already held on the task and loads it only when it is null.
                    MIVATIXGenInspectionResult result = workOrderTask.GeneralInspectionResult;
                    if (result == null)
                    {
                        result = await workOrderTask.LoadInspection();
                    }
                    Screens.GeneralInspection.DetailScreen detailScreen = new Screens.GeneralInspection.DetailScreen();
                    detailScreen.BusinessObject = result;
                    await this.Navigation.PushAsync(detailScreen);
                }
            }, 100);
        }

        public async void ShowChecksRequiredMessage(object o, EventArgs e)
        {
            // Each translation lookup supplies English fallback text alongside its key.
            await DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleChecksRequired", "Checks Required"), MIVATIXUtility.Translate("iPadSystemMessages/msgChecksRequired", "Checks are required for the specified task"), MIVATIXUtility.OK_BUTTON_TITLE);
        }

        /// <summary>
        /// Expects the topmost page of the main page's navigation stack to be a MIVATIXTabbedPage.
        /// The result is null when that page's BusinessObject is not a MIVATIXWorkOrder.
        /// </summary>
        public static MIVATIXWorkOrder GetWorkOrderBusinessObject()
        {
            // Count minus one indexes the top of the stack; for example, with three pages it reads
            // index 2.
            int lastPageIndex = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
            MIVATIXTabbedPage tp = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack[lastPageIndex] as MIVATIXTabbedPage;
            return tp.BusinessObject as MIVATIXWorkOrder;
        }

    }
}
