/*
 * Runs the first login page. The constructor fills the language picker from an embedded XML
 * resource, and PageInitialization restores the last user, company, API base and language from
 * Application.Current.Properties. The url field carries the API base between PageInitialization,
 * OptionsPressed and the login handler, which copies it into MIVATIXUtility.loginApiBase. A login
 * authenticates, rechecks the API version, and then opens the dashboard, restarts on a fresh login
 * screen, or shows the error alert.
 */
using System;
using System.IO;
using EvriDor;
using EvriDor.UI;
using System.Linq;
using Xamarin.Forms;
using EvriDor.Misc;
using System.Reflection;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;

namespace PelroDex.Screens
{
    public partial class MIVATIXLoginScreen : EvriDor.UI.MIVATIXDetailPage
    {
        /// <summary>
        /// API base for the next login, set in PageInitialization from stored properties or the
        /// default, and replaceable through OptionsPressed.
        /// </summary>
        private string url = "";

        public MIVATIXLoginScreen()
        {
            // This sets up our Xaml bindings.
            InitializeComponent();

            var assembly = GetType().GetTypeInfo().Assembly;
            Stream stream = assembly.GetManifestResourceStream("PelroDex.Resources.syrivioLanguage.xml");
            List<LanguageInfo> info = LanguageInfo.GetLanguageInfoFromStream(stream);
            List<MIVATIXLookupEntry> entries = LanguageInfo.GetLanguageListEntries(info);

            lkpLanguage.Entries = entries;
        }

        protected override void PageInitialization()
        {
            base.PageInitialization();
        
            //We're the first page on the stack, so we shouldn't be displaying the navigation bar
            NavigationPage.SetHasNavigationBar(MIVATIXUtility.FindContainingPage(this), false);

            IDictionary<string, object> properties = Application.Current.Properties;
            
            //We've signed in previously, use the previous data to populate the fields
            if (properties.ContainsKey("AuthUserId"))
            {
                //Set login information from the properties
                entUsername.Text = properties["AuthUserLoginID"] as string;
                // These keys are read by indexer, so they are expected to exist whenever
                // AuthUserId does; a stored value that is not a string becomes null.
                entClient.Text = properties["AuthCompanyName"] as string;
                url = properties["AuthLoginApiBase"] as string;
            }
            else
            {
                url = MIVATIXUtility.loginApiBase;
            }

            // "0" is the fallback language code when none is stored or the stored value is not a
            // string.
            string langinfo = "0";

            if (properties.ContainsKey("AuthLanguageCode"))
            {
                langinfo = properties["AuthLanguageCode"] as string ?? "0";
            }

            // FirstOrDefault yields null when no entry's Value equals the code, for example a
            // stored "7" that matches no entry.
            var entry = lkpLanguage.Entries.Where(ent => ((ent.Value as string) == langinfo)).FirstOrDefault();
            lkpLanguage.SelectFeedObject(entry,true);

        }

        private async void LoginButtonClicked(object sender, EventArgs args)
        {
            await MIVATIXUtility.PreventDoubleEntry(async () =>
            {

                // Only trailing whitespace is trimmed from username and client; the password is
                // passed exactly as typed.
                string un = entUsername.Text?.TrimEnd();
                string pw = entPassword.Text;
                // A cleared language is null here and fails the empty-field check below.
                string lang = lkpLanguage.SelectedValue?.ToString();
                string client = entClient.Text?.TrimEnd();

                // The URL is published before validation, so a blank URL fails AllFieldsFilled
                // along with the other fields.
                MIVATIXUtility.loginApiBase = url;

                if (!AllFieldsFilled(un, pw, client, lang, MIVATIXUtility.loginApiBase))
                {
                    ShowLoginAlert();
                    return;
                }

                // ApiBase can be changed anytime by modifying the "options" setting.
                MIVATIXApi.SharedInstance.ApiBase = MIVATIXUtility.loginApiBase;

                bool authenticated = await MIVATIXUtility.Authenticate(un, pw, client, lang);

                // The version is rechecked even after a failed authentication, and a bad version
                // takes precedence: it logs out and restarts instead of showing the alert.
                var okVersion = await MIVATIXUtility.RecheckApiVersion();   

                if (authenticated && okVersion)
                {                  
                    MIVATIXUtility.ProcessDataTypes();
                    MIVATIXUtility.SetupMainPage(new MIVATIXDashboard());
                }
                else
                {
                    if (!okVersion)
                    {
                        MIVATIXUtility.Logout();
                        // restart from the beginning.
                        Application.Current.MainPage = new NavigationPage(new MIVATIXLoginScreen());
                        return;
                    }
                    else 
                    {
                        // wrong username or password
                        ShowLoginAlert();
                    }
                }
            }, 100);
        }

        private async void OptionsPressed(object o, EventArgs e)
        {
            var resp = await DisplayPromptAsync("URL","","OK",null,null,-1,null,url);
            // A cancelled or blank prompt keeps the current URL, so it cannot be cleared here.
            if (!string.IsNullOrWhiteSpace(resp)) url = resp;

        }

        private bool AllFieldsFilled(params string[] entryValues)
        {
            // Any null, empty or whitespace-only value fails the check; ("bob", " ") returns
            // false.
            return !entryValues.Any((x) => (string.IsNullOrWhiteSpace(x)));
        }

        private async void ShowLoginAlert()
        {
            // The English strings are fallbacks passed to Translate with their keys.
            await DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleErrorLoggingIn", "Error Logging In"), MIVATIXUtility.Translate("iPadSystemMessages/msgErrorLoggingIn", "The system could not log you in.  Please try again."), MIVATIXUtility.OK_BUTTON_TITLE);
        }
    }
}
