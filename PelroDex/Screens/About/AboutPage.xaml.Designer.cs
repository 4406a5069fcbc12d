namespace PelroDex.Screens.About {
    using System;
    using EvriDor;
    using Xamarin.Forms;


    public partial class AboutPage : global::Xamarin.Forms.ContentPage {
        
        public AboutPage() {
            this.InitializeComponent();
            this.logo_image.Source = ImageSource.FromFile("mobiletma_logo.png");
            this.userloginid.Text = "Login ID:  " + MIVATIXUtility.UserLoginID + "  -  " + MIVATIXUtility.UserFirstLastName;
            this.client.Text = "Client:  " + MIVATIXUtility.CompanyName;
            this.login_url.Text = "Connection URL:  " + MIVATIXUtility.loginApiBase;
            this.app_version.Text = "SyriVio Application Version:  " + MIVATIXUtility.ApiVersion;
            this.product_versionbuild_number.Text = "mobileMIVATIX GO Version:  " + MIVATIXUtility.PlatformHandler.GetAppBuild() + "  Build:  " + MIVATIXUtility.PlatformHandler.GetAppVersion();
            this.product_build_date.Text = "Build Date: December 22, 2020 13:26:02";
            DateTime now = DateTime.Now;
            global::System.TimeSpan utcOffset = now - now.ToUniversalTime();
            DateTime buildDate = App.GetBuildDate(global::System.Reflection.Assembly.GetExecutingAssembly()) + utcOffset;
            this.product_build_date.Text = buildDate.ToString();
            this.show_pref_button.IsVisible = this.InHouse;
            this.lblDbPath.IsVisible = false;
        }
        
        /// <summary>True for in-house test accounts, test servers and the test company. </summary>
        public bool InHouse {
            get {
                var properties = Application.Current.Properties;
                object loginId = properties["AuthUserLoginID"];
                string apiBase = (string) properties["AuthLoginApiBase"];
                string companyName = (string) properties["AuthCompanyName"];
                return loginId.Equals("tester1go")
                    || loginId.Equals("tester2go")
                    || loginId.Equals("tester3go")
                    || loginId.Equals("tester4")
                    || loginId.Equals("demo mobile")
                    || apiBase.Contains("dev02")
                    || apiBase.Contains("dev01")
                    || apiBase.Contains("eng02")
                    || apiBase.Contains("css")
                    || apiBase.Contains("5000")
                    || companyName.Contains("education test");
            }
        }

        public async void Preferences_Clicked(object e, EventArgs evt)
        {
            await MIVATIXUtility.PreventDoubleEntry(async () =>
            {
                var page = new PreferencesListPage();
                await Navigation.PushAsync(page);
            }, 100);
        }

        public async void DebugPage_Clicked(System.Object o, EventArgs eventArgs)
        {
            await MIVATIXUtility.PreventDoubleEntry(async () =>
            {
                await Navigation.PushAsync(new PelroDex.Screens.Debug.MainDebugPage());
            }, 100);
        }
    }
}
