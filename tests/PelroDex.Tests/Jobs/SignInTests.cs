/*
 * Checks sign-in from end to end. A good sign-in stores static data locally and shows the
 * Dashboard, and a stored sign-in skips the login screen on restart. A wrong password, a language
 * picked from row 1 of the lookup, or a server reporting an older version leaves the login screen
 * open. StaticDataComesDownInPages grows the seed before the server starts, so the first and last
 * added rows show that the whole list came down.
 */
using System.Linq;
using EvriDor;
using EvriDor.DataModel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PelroDex.Tests.Jobs
{
    public class SignInTests
    {
        [Fact]
        public void SignInLoadsStaticDataAndOpensTheDashboard()
        {
            using (var s = new Session())
            {
                var screen = s.SignIn();

                Assert.Contains("MIVATIXDashboard", screen);
                // Right after sign-in the Dashboard shows 3 work orders and no unpushed records.
                Assert.Contains("Work Orders | 3", screen);
                Assert.Contains("Labor Hours", screen);
                Assert.Contains("Unpushed Records | 0", screen);
                // Menu access rows in the local database show that static data was stored.
                Assert.NotEmpty(MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXMenuAccess>());

                s.Do("tap Menu");
                var menu = s.Do("show");
                Assert.Contains("Work Orders", menu);
                Assert.Contains("PO Receiving", menu);
                Assert.Contains("Log Out", menu);

                // A second start opens the Dashboard with the stored sign-in.
                s.Restart();
                Assert.Contains("MIVATIXDashboard", s.Do("show"));
                s.Do("tap Work Orders");
                s.Do("row 1");
                // The list and the detail open from the stored sign-in without signing in again.
                Assert.Contains("txtPriority: Routine", s.Do("show"));
            }
        }

        [Fact]
        public void WrongPasswordOrNoLanguageStaysOnTheLoginScreen()
        {
            using (var s = new Session())
            {
                var screen = s.SignIn("wrong");

                Assert.Contains("ALERT: Error Logging In", screen);
                Assert.Contains("MIVATIXLoginScreen", screen);

                s.Do("answer OK");
                s.Do("tap lkpLanguage");
                // Signing in with the right password after this choice is still refused.
                s.Do("row 1");
                Assert.Contains("ALERT: Error Logging In", s.SignIn());
            }
        }

        [Fact]
        public void StaticDataComesDownInPages()
        {
            using (var s = new Session(changeSeed: seed =>
            {
                var prefs = (JArray)seed["tables"]["f_technicianMobilePref"];
                // 260 rows numbered from 900000 are added, so Extra0 and Extra259 can both be
                // found locally after sign-in.
                for (int i = 0; i < 260; i++)
                {
                    prefs.Add(new JObject { ["clientPrefType_pk"] = 900000 + i, ["clientPrefType_name"] = "Extra" + i, ["userPref_value"] = "0" });
                }
            }))
            {
                s.SignIn();

                var prefs = MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXTechnicianPref>();
                Assert.Contains(prefs, p => p.PrefName == "Extra0");
                Assert.Contains(prefs, p => p.PrefName == "Extra259");
            }
        }

        [Fact]
        public void ServerTooOldIsRefused()
        {
            // The server reports 5.1.0 instead of the Session default of 6.0.0.
            using (var s = new Session(version: "5.1.0"))
            {
                var screen = s.SignIn();

                Assert.Contains("MIVATIXLoginScreen", screen);
                // Only the presence of an alert is checked, not its wording.
                Assert.Contains("ALERT", screen);
            }
        }
    }
}
