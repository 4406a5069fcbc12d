/*
 * Builds the home page as a tappable list of counts for work orders, labor hours and unpushed
 * records, with each row opening its own screen. The constructor registers the page as a
 * background queue listener. Each Appearing event rebuilds the rows from the shared database, and
 * so does each finished background cycle. PageInitialization adds the Menu toolbar item and loads
 * static data only when it is needed. The reload button forces a full load behind a progress
 * modal.
 */
using System;
using System.Collections.Generic;
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;
using Plugin.Media;
using PelroDex.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace PelroDex.Screens
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MIVATIXDashboard : EvriDor.UI.MIVATIXContentPage, ITMABackgroundQueueListener
    {
        public MIVATIXDashboard()
        {
            this.InitializeComponent();
            SetBGQText();
            logo_image.Source = ImageSource.FromFile("mobiletma_logo.png");
            // Rebuilding on each Appearing refreshes the counts when the user returns from a
            // pushed screen.
            this.Appearing += (object o, EventArgs e) => {
                ResetDashboardItems();
            };

            MIVATIXUtility.BackgroundQueue.AddListener(this);
        }

        public void ReloadStaticDataClicked(object sender, EventArgs args)
        {
            ReloadStaticData(true);
        }


        protected override void PageInitialization()
        {
            base.PageInitialization();
            ToolbarItem menuButton = new ToolbarItem("Menu",
                                                 null,
                                                 () => MenuButtonClicked(null, EventArgs.Empty),
                                                 ToolbarItemOrder.Default, 0);
            this.ToolbarItems.Add(menuButton);

 
            // Passing false skips the modal and the load when the static data is already present.
            ReloadStaticData(false);
            MIVATIXTechnicianPref.LoadPrefCacheIfNeeded();
            
        }

        public void ResetDashboardItems()
        {
            
            var connection = MIVATIXUtility.SharedDbConnection;
            // The unpushed figure is the count of unsynchronized records returned, whatever their
            // type.
            var pendingRecords = MIVATIXUtility.GetUnsynchronizedRecords();
            var unPushedHours = pendingRecords.Count;

            double savedHoursCount = 0;
            // A null filter queries every labor record, and a record with no hours value adds 0.
            foreach (var hourRecord in connection.QueryForRecords<MIVATIXWorkOrderLabor>(null))
            {
                savedHoursCount += hourRecord.FworHours.GetValueOrDefault();
            }
            // F2 keeps two decimals, so records of 7.5 and 1.25 hours show "8.75".
            string formatString = savedHoursCount.ToString("F2");

            int unreadCount = 0;
            int totalRecords = 0;
            foreach (MIVATIXWorkOrder wo in connection.QueryForRecords<MIVATIXWorkOrder>(null))
            {
                // Only orders whose flag equals false count as unread; for example, 5 orders with
                // 2 unread give "5 (2 Unread)", with the word translated.
                if (wo.WoReadOnDevice == false)
                {
                    unreadCount++;
                }
                totalRecords++;

            }
            string woString = totalRecords + " (" + unreadCount + " "+ MIVATIXUtility.Translate("iPadSystemMessages", "msgUnread", "Unread")+ ")";


            // Each tuple holds the label, the value text, the page type to open and the access
            // passed to that page, and the add order is the display order.
            var items = new List<Tuple<string, string, Type, MIVATIXMenuAccess>>();

            var woAccess = MIVATIXUtility.MenuAccessForScreenName("mGOWorkOrder");
             
            // A missing access entry hides the row just as CanView false does.
            if (woAccess?.CanView== true)
            {
                items.Add(new Tuple<string, string, Type, MIVATIXMenuAccess>(MIVATIXUtility.Translate("mGOHomeIdentity", "lblWorkOrders", "Work Orders"),
                                                       woString,
                                                       typeof(Screens.WorkOrder.WorkOrder.ListingScreen), woAccess
                                                       ));
            }

            var laborAccess = MIVATIXUtility.MenuAccessForScreenName("mGOLabor");
            if (laborAccess?.CanView==true)
            {
                items.Add(new Tuple<string, string, Type, MIVATIXMenuAccess>(MIVATIXUtility.Translate("mGOHomeIdentity", "lblLaborHours", "Labor Hours"),
                                                       formatString,
                                                       typeof(Screens.QuickPost.Labor.ListingScreen), laborAccess
                                                       ));
            }

            // This row is added in every case, with null access, so the data manager page receives
            // no permissions.
            items.Add(new Tuple<string, string, Type, MIVATIXMenuAccess>(MIVATIXUtility.Translate("mGOHomeIdentity", "lblUnpushedRecords", "Unpushed Records"),
                                           string.Format("{0}", unPushedHours), typeof(MIVATIXDataManagerScreen), null
                                           ));



          
            dashboard_list.ItemsSource = items;
            
           
        }

        public async void DashboardItemTapped(object o, ItemTappedEventArgs e)
        {
            // A tapped item of any other shape is ignored.
            var arg = e.Item as Tuple<string, string, Type, MIVATIXMenuAccess>;

            if (arg != null)
            {
                // Clearing the selection removes the highlight before the page is pushed.
                this.dashboard_list.SelectedItem = null;
                // The target type needs a public parameterless constructor, or Activator throws.
                var detailedPage = Activator.CreateInstance(arg.Item3) as Page;
                var shell = detailedPage as ITMAPageShell;
                if (shell != null)
                {
                    
                    // Only pages that implement ITMAPageShell receive the row's access rules.
                    shell.MenuAccessPermissions = arg.Item4;
                }
                
               
                await Navigation.PushAsync(detailedPage);
            }
        }


        public async void ReloadStaticData(bool force)
        { 
            // Without force, nothing happens when the static data is already loaded.
            if (force || MIVATIXUtility.NeedsStaticData())
            {
 
                // The modal is shown first so that its label can report progress during the load.
                var msgModal = await MIVATIXMessageModalPage.DisplayMessageModal(this, "Loading Static Data...");
                try
                {
                    // Each feedback callback replaces the modal text with the loading prefix plus
                    // the translated class name.
                    await MIVATIXUtility.LoadStaticData(force, (string feedback) => {
                        msgModal.MessageLabel.Text = MIVATIXUtility.LOADING_MESSAGE + " " + MIVATIXUtility.TranslateClassName(feedback);
                    });
                    await MIVATIXWorkOrder.PullMyScheduledWorkOrders();
                    await MIVATIXGenInspectionResult.LoadGeneralInspections();


                    // The navigation menu is set up only after the data it reads has loaded.
                    MIVATIXNavigationPage.SetupNavigation(MIVATIXUtility.NavigationItems);
                }
                finally
                {
                    // Inside finally, the modal is dismissed even when a load step throws.
                    await msgModal.Dismiss();
                }
            }
        }


        public void LogoutButtonClicked(object sender, EventArgs args)
        {
            MIVATIXUtility.Logout();
            // A fresh navigation root replaces the whole page stack, this dashboard included.
            Application.Current.MainPage = new NavigationPage(new MIVATIXLoginScreen());
        }

        async private void MenuButtonClicked(object sender, EventArgs e)
        {
          
            // The menu navigation runs through the base page's PreventDoubleEntry wrapper.
            await PreventDoubleEntry(async () => await MIVATIXNavigationPage.RunNavigation(this));
        }

        void SetBGQText()
        {

        }


        public void ToggleBackgroundQueueClicked(object sender, EventArgs e)
        {
            // Flips the paused flag of the shared queue, then refreshes the button text.
            MIVATIXUtility.BackgroundQueue.IsPaused = !MIVATIXUtility.BackgroundQueue.IsPaused;
            SetBGQText();
        }

        public void BackgroundTaskDidFinish(MIVATIXBackgroundTask task)
        {

        }

        public void BackgroundCycleDidFinish()
        {
            // The rebuild is marshalled to the main thread, where ItemsSource must be set.
            Device.BeginInvokeOnMainThread(() => { ResetDashboardItems(); });
        }
    }
}
