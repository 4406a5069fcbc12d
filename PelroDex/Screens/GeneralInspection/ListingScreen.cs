/*
 * Runs a general-inspection listing of work order tasks. The constructor hooks three callbacks
 * into the listing view, so each row's sync status, decorator text and delete options come from
 * the task, and registers the page as a background queue listener. LoadInspections calls
 * LoadGeneralInspections under a modal message and reloads the list. ShowInspection pulls a tapped
 * task's missing work order, loads its inspection and opens the detail page. When a background
 * task for inspection results finishes, the list reloads on the main thread once its data control
 * is initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using PelroDex.Screens;
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;
using PelroDex.DataModel;

namespace PelroDex.Screens.GeneralInspection
{
    public partial class ListingScreen : MIVATIXListingPage, ITMABackgroundQueueListener
    {
        public ListingScreen()
        {
            InitializeComponent();
            ListingView.CustomSyncStatusFunction = (MIVATIXBusinessObject o) => SyncStatusForObject(o);
            ListingView.CustomDecoratorTextFunction = (IMyselfable m) => DecoratorTextForObject(m);
            ListingView.CustomDeleteOptions = (MIVATIXBusinessObject o) => DeleteOptionsForObject(o);
            // From here on BackgroundTaskDidFinish can be called for finished background tasks,
            // including ones unrelated to inspections.
            MIVATIXUtility.BackgroundQueue.AddListener(this);
        }

        /// <summary>
        /// Deleting a task also offers its work order, so the list holds one entry for a task and
        /// is empty for any other object.
        /// </summary>
        public List<MIVATIXBusinessObject> DeleteOptionsForObject(MIVATIXBusinessObject o)
        {
            List<MIVATIXBusinessObject> retval = new List<MIVATIXBusinessObject>();
            MIVATIXWorkOrderTask task = o as MIVATIXWorkOrderTask;
            if (task != null)
            {
                retval.Add(task.WorkOrder);
            }
            return retval;
        }

        /// <summary>
        /// Joins the task's status items with no separator after removing the first item equal to
        /// the translated assigned marker. For example, if the marker translates to "A" and the
        /// items are A and C, the text is "C". Objects that are not tasks get an empty string.
        /// </summary>
        public string DecoratorTextForObject(IMyselfable m)
        {
            MIVATIXWorkOrderTask task = m as MIVATIXWorkOrderTask;
            if (task != null)
            {
                List<String> statusItems = task.StatusItems;
                String removeMsg = MIVATIXUtility.Translate("iPadSystemMessages", "msgAssigned", "A");
                statusItems.Remove(removeMsg);
                return String.Join("", statusItems);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Uses the inspection result's status when the task has one. Non-tasks and tasks without
        /// an inspection fall back to the object's own status.
        /// </summary>
        public string SyncStatusForObject(MIVATIXBusinessObject obj)
        {
            MIVATIXWorkOrderTask task = obj as MIVATIXWorkOrderTask;
            if (task != null)
            {
                MIVATIXGenInspectionResult inspection = task.GeneralInspectionResult;
                if (inspection != null)
                {
                    return inspection.DisplayStatus;
                }
            }
            return obj.DisplayStatus;
        }

        public async void LoadInspections(object o, EventArgs e)
        {
            // Everything runs inside PreventDoubleEntry and a modal message, so the reload happens
            // while the message is still shown.
            await PreventDoubleEntry(async () =>
            {
                await MIVATIXMessageModalPage.WithModalMessage(this, MIVATIXUtility.Translate("iPadSystemMessages/msgSyncingInspections", "Syncing Inspections"), async () =>
                {
                    //Load inspections from the server here
                    if (!MIVATIXUtility.IsNetworkReachable())
                    {
                        await DisplayAlert(
                            MIVATIXUtility.Translate("iPadSystemMessages/titleNetworkUnreachable", "Network Unreachable"), //title
                            MIVATIXUtility.Translate("iPadSystemMessages/msgNetworkUnreachable", "This operation is unavailable because the network is currently unreachable.\\nPlease try again later."), //message
                            MIVATIXUtility.OK_BUTTON_TITLE //accept text
                        );
                        // Returning here skips both the load and the list reload.
                        return;
                    }
                    await MIVATIXGenInspectionResult.LoadGeneralInspections();
                    ListingView.ReloadData();
                });
            });
        }

        public async void ShowInspection(object o, EventArgs ea)
        {
            MIVATIXWorkOrderTask tsk = (ea as ItemTappedEventArgs).Item as MIVATIXWorkOrderTask; //if not successful, item must be null
            MIVATIXGenInspectionResult insp = null;
            // If this check fails, insp stays null and neither the alert nor the detail page
            // appears below, unless the network becomes reachable by then.
            if (await MIVATIXUtility.IsNetworkReachableWithMessage(this))
            {
                await MIVATIXMessageModalPage.WithModalMessage(this, MIVATIXUtility.Translate("iPadGenInspectionIdentity/msgLoadingInspection", "Loading inspection from the server"), async () =>
                {
                    //Load the work order for this task if it hasn't been loaded yet
                    if (tsk.WorkOrder == null)
                    {
                        if (tsk.WotaskWoId != null)
                        {
                            // The task is fetched again from the shared database afterwards, so
                            // that it reflects the newly pulled work order.
                            await MIVATIXBusinessObject.PullUsingId<MIVATIXWorkOrder>((long)tsk.WotaskWoId);

                            //get this again since it got updated
                            tsk = MIVATIXUtility.SharedDbConnection.FindById<MIVATIXWorkOrderTask>(tsk.Id);

                            // The reload is sent to the main thread because this code runs inside
                            // the modal callback.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                ListingView.ReloadData();
                            });
                        }
                    }
                    insp = await tsk.LoadInspection();
                });
            }

            // Reachability is checked again after the load. A null inspection with the network up
            // gives an alert, and a loaded one opens the detail page. If the network has dropped,
            // nothing is shown.
            if (insp == null && MIVATIXUtility.IsNetworkReachable())
            {
                await DisplayAlert(
                    MIVATIXUtility.Translate("iPadGenInspectionIdentity/titleUnableToLoadInspection", "Unable to load inspection"), //title
                    MIVATIXUtility.Translate("iPadGenInspectionIdentity/msgUnableToLoadInspection", "We were unable to load the requested inspection at this time"), //message
                    MIVATIXUtility.OK_BUTTON_TITLE //accept text
                );
            }
            else if (MIVATIXUtility.IsNetworkReachable())
            {
                await ListingView.PushToDetailPageWithObject(insp);
            }
        }

        public void BackgroundTaskDidFinish(MIVATIXBackgroundTask task)
        {
            // Only background tasks for general inspection results cause a reload.
            if (task.EntityType == typeof(MIVATIXGenInspectionResult))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    //Only reload once the listing has finished initializing
                    if (ListingView.IsDataControlInitCompleted)
                    {
                        ListingView.ReloadData();
                    }
                });
            }
        }

        /// <summary>
        /// A finished background cycle needs no action on this page.
        /// </summary>
        public void BackgroundCycleDidFinish()
        {
        }
    }
}
