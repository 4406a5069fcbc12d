/*
 * Runs the prompts tied to finishing and closing a work order task, and opens quick-post screens
 * that add labor, parts, other charges, test items or a general inspection to the current task.
 * The checkbox handlers set or clear the finish or completion date, then call
 * HandleCloseAndFinishAlerts; the close path also calls ShowOpenDistribAlert. When the
 * open-distribution prompt cancels a close, it clears the date, sets chkBoxToggledProgrammatically
 * and unchecks closeChkBox. The next toggle handler call then only resets that flag. The
 * navigation methods share one pattern: pre-save a task whose Id is negative, build a child record
 * from the task, and push its screen.
 */
using System;
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;
using PelroDex.DataModel;
using PelroDex.Screens.GeneralInspection;
using PelroDex.Screens.QuickPost.Labor;
using PelroDex.Screens.QuickPost.Material;
using PelroDex.Screens.QuickPost.Other;
using PelroDex.Screens.QuickPost.TestItem;

namespace PelroDex.Screens.WorkOrder.WorkOrder.Task
{
    public partial class IdentityTab : MIVATIXDetailPage
    {
        /// <summary>
        /// Runs the finish alerts only while finishReloaded is false; o is passed through to
        /// HandleCloseAndFinishAlerts unchanged.
        /// </summary>
        private async void ShowCompletionTimeAndDistributionAlert(object o = null)
        {
            var tsk = BusinessObject as MIVATIXWorkOrderTask;
            var wo = tsk.CurrentWorkOrder;

            if (!finishReloaded)
            {
                await HandleCloseAndFinishAlerts(o, wo, tsk);
            }
        }

        /// <summary>
        /// Handles a user toggle of the finish checkbox; a call made while
        /// chkBoxToggledProgrammatically is set only consumes the flag.
        /// </summary>
        private async void OnCheckBoxToggled(object o = null)
        {
            if (!chkBoxToggledProgrammatically)
            {
                var tsk = BusinessObject as MIVATIXWorkOrderTask;
                var wo = tsk.CurrentWorkOrder;

                // Only a checked box with no finish date yet gets the current time; any other
                // state clears the finish date.
                if (tsk.WotaskFinishTask && tsk.WotaskFinishDate == null)
                {
                    tsk.WotaskFinishDate = DateTime.Now;
                }
                else
                {
                    tsk.WotaskFinishDate = null;
                }

                await HandleCloseAndFinishAlerts(o, wo, tsk);
            }
            else
            {
                chkBoxToggledProgrammatically = false;
            }
        }

        /// <summary>
        /// Runs only while closeReloaded is false. The open-distribution check follows the close
        /// and finish alerts, so it sees the completion date those alerts leave.
        /// </summary>
        private async void ShowCloseDateAndDistributionAlert(object o = null)
        {
            var tsk = BusinessObject as MIVATIXWorkOrderTask;
            var wo = tsk.CurrentWorkOrder;

            if (!closeReloaded)
            {
                await HandleCloseAndFinishAlerts(o, wo, tsk);
                await ShowOpenDistribAlert(wo, tsk);
            }
        }

        /// <summary>
        /// Close-checkbox counterpart of OnCheckBoxToggled; it stamps or clears
        /// WotaskCompletionDate and then also runs the open-distribution check.
        /// </summary>
        private async void OnCheckBoxToggledOnClose(object o = null)
        {
            if (!chkBoxToggledProgrammatically)
            {
                var tsk = BusinessObject as MIVATIXWorkOrderTask;
                var wo = tsk.CurrentWorkOrder;

                if (tsk.WotaskCloseTask && tsk.WotaskCompletionDate == null)
                {
                    tsk.WotaskCompletionDate = DateTime.Now;
                }
                else
                {
                    tsk.WotaskCompletionDate = null;
                }

                await HandleCloseAndFinishAlerts(o, wo, tsk);
                await ShowOpenDistribAlert(wo, tsk);
            }
            else
            {
                chkBoxToggledProgrammatically = false;
            }
        }

        /// <summary>
        /// Runs only when the task has a completion date and open distributions, and settles them
        /// in one of three ways. It can set ClearOpenDistributionsOnClose to true or false, or undo
        /// the close by clearing the date and unchecking the close box.
        /// </summary>
        private async System.Threading.Tasks.Task ShowOpenDistribAlert(MIVATIXWorkOrder wo, MIVATIXWorkOrderTask tsk)
        {
            if (tsk.WotaskCompletionDate != null && tsk.HasOpenDistributions)
            {
                // With preference 1309 above zero, the user chooses among three options; a missing
                // preference or a value of zero or less gives the simpler OK/Cancel alert below.
                if (MIVATIXTechnicianPref.GetPreferenceById(1309)?.IntValue > 0)
                {
                    var cancelButton = MIVATIXUtility.CANCEL_BUTTON_TITLE;
                    var chooseClearAll = MIVATIXUtility.Translate("iPadSystemMessages/titleLeaveDistributionsOpen", "Leave Distributions Open");
                    var choosePreserveProgress = MIVATIXUtility.Translate("iPadSystemMessages/lblClearDistributions", "Clear Distributions");

                    var answer = await DisplayActionSheet(MIVATIXUtility.Translate("iPadSystemMessages/lblOpenDistributions", "Open Distributions"),
                        cancelButton, null, new[]
                        {
                            choosePreserveProgress,
                            chooseClearAll,
                        });

                    // Answers are matched against the translated titles. Picking the "Clear
                    // Distributions" title sets the clear flag to true, and picking "Leave
                    // Distributions Open" sets it to false.
                    if (string.Equals(answer, choosePreserveProgress))
                    {
                        tsk.ClearOpenDistributionsOnClose = true;
                    }
                    else if (string.Equals(answer, chooseClearAll))
                    {
                        tsk.ClearOpenDistributionsOnClose = false;
                    }
                    else if (answer == null || answer.Equals(cancelButton))
                    {
                        // A dismissed sheet (null answer) or Cancel undoes the close: the date is
                        // cleared and the date control reloaded so it shows the empty value.
                        tsk.WotaskCompletionDate = null;
                        closeDT.ReloadControl();

                        // The flag is set before unchecking, so a resulting
                        // OnCheckBoxToggledOnClose call only resets it. It then does not restamp
                        // or clear the date or repeat this prompt.
                        chkBoxToggledProgrammatically = true;
                        closeChkBox.CheckboxControl.IsChecked = false;
                        await HandleCloseAndFinishAlerts(closeDT, wo, tsk);
                    }
                }
                else
                {
                    // DisplayAlert returns false for Cancel, which undoes the close exactly as the
                    // action-sheet cancel does.
                    if (!await DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleOpenDistributions", "Open Distributions"),
                        MIVATIXUtility.Translate("iPadSystemMessages/msgOpenDistributionsClearAll", "This task may have open distributions and cannot be completed. Would you like to clear all distributions?"),
                        MIVATIXUtility.OK_BUTTON_TITLE, MIVATIXUtility.CANCEL_BUTTON_TITLE))
                    {
                        tsk.WotaskCompletionDate = null;
                        closeDT.ReloadControl();

                        chkBoxToggledProgrammatically = true;
                        closeChkBox.CheckboxControl.IsChecked = false;
                        await HandleCloseAndFinishAlerts(closeDT, wo, tsk);
                    } 
                    else
                    {
                        // OK keeps the completion date and marks the distributions to be cleared
                        // when the task closes.
                        tsk.ClearOpenDistributionsOnClose = true;

                        closeDT.ReloadControl();
                    }
                }

                
            }
        }

        #region Navigation Buttons

        /// <summary>
        /// Opens a new labor entry filled from the task by SetupDetailsFromTask and flagged as
        /// started from a work order.
        /// </summary>
        private async System.Threading.Tasks.Task ShowLabor()
        {
            var task = BusinessObject as MIVATIXWorkOrderTask;

            // PreSaveBeforeLPO runs before task.Id is read, so the child record gets whatever Id
            // the task holds after that call.
            if (task.Id < 0)
            {
                PreSaveBeforeLPO(task);
            }

            var newLabor = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderLabor>();
            newLabor.SetupDetailsFromTask(task);
            newLabor.DidComeFromWO = true;

            var childScreen = new Screens.QuickPost.Labor.DetailScreen();
            childScreen.BusinessObject = newLabor;

            await Navigation.PushAsync(childScreen);
        }

        /// <summary>
        /// Builds a new part linked to the task's operation, work order and the current WkId. The
        /// material screen also receives the task and its work order.
        /// </summary>
        private async System.Threading.Tasks.Task ShowParts()
        {
            var task = BusinessObject as MIVATIXWorkOrderTask;

            if (task.Id < 0)
            {
                PreSaveBeforeLPO(task);
            }

            var newPart = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderPart>();
            newPart.FWoTaskId = task.Id;
            newPart.FoCode = task.FoCode;
            newPart.FoDescription = task.FoDescription;
            newPart.FWoId = task.WotaskWoId;
            newPart.FWoNumber = task.WoNumber;
            newPart.FWkId = MIVATIXUtility.WkId;

            var childScreen = new Screens.QuickPost.Material.DetailScreen();
            childScreen.BusinessObject = newPart;
            childScreen.newWorkOrder = task.WorkOrder;
            childScreen.newWorkOrderTask = task;

            await Navigation.PushAsync(childScreen);
        }

        /// <summary>
        /// Builds an other-charge record with the task's ids and operation fields, then opens its
        /// detail screen.
        /// </summary>
        private async System.Threading.Tasks.Task ShowOtherCharges()
        {
            var task = BusinessObject as MIVATIXWorkOrderTask;

            if (task.Id < 0)
            {
                PreSaveBeforeLPO(task);
            }

            var charge = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderCharge>();
            charge.ExWotaskId = task.Id;
            charge.FoDescription = task.FoDescription;
            charge.FoCode = task.FoCode;
            charge.ExWoId = task.WotaskWoId;
            charge.ExWoNumber = task.WoNumber;

            var childScreen = new Screens.QuickPost.Other.DetailScreen();
            childScreen.BusinessObject = charge;

            await Navigation.PushAsync(childScreen);
        }

        /// <summary>
        /// Builds a test item link for the task and opens its detail screen.
        /// </summary>
        private async System.Threading.Tasks.Task ShowTestItems()
        {
            var task = BusinessObject as MIVATIXWorkOrderTask;

            if (task.Id < 0)
            {
                PreSaveBeforeLPO(task);
            }

            var item = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderItemLink>();
            item.WolnkWotaskId = task.Id;
            item.FoCode = task.FoCode;
            item.FoDescription = task.FoDescription;
            item.WolnkWoId = task.WotaskWoId;
            item.WolnkWoNumber = task.WoNumber;
            // The date used starts as the moment the screen is opened.
            item.WolnkDateUsed = DateTime.Now;

            var childScreen = new Screens.QuickPost.TestItem.DetailScreen();
            childScreen.BusinessObject = item;

            await Navigation.PushAsync(childScreen);
        }

        /// <summary>
        /// Unlike the other navigation methods, this one does nothing when BusinessObject is not a
        /// task, and it needs no pre-save.
        /// </summary>
        private async System.Threading.Tasks.Task ShowGeneralInspection()
        {
            var task = BusinessObject as MIVATIXWorkOrderTask;

            if (task != null)
            {
                var gi = task.GeneralInspectionResult;

                // A cached GeneralInspectionResult is reused; only when it is null is the
                // inspection loaded through LoadInspection.
                if (gi == null)
                {
                    gi = await task.LoadInspection();
                }

                var childScreen = new Screens.GeneralInspection.DetailScreen();
                childScreen.BusinessObject = gi;

                await Navigation.PushAsync(childScreen);
            }
        }

        #endregion
    }
}
