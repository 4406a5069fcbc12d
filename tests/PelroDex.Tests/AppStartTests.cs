/*
 * Checks that a fresh app opens on the login screen, and that signing in with only a username
 * shows the login error alert.
 */
using System;
using System.IO;
using PhoneHost;
using Xunit;

namespace PelroDex.Tests
{
    public class AppStartTests
    {
        [Fact]
        public void AppStartsOnTheLoginScreenAndRefusesAnEmptySignIn()
        {
            // A Guid-named folder under the temp path keeps each run's phone data apart.
            var phone = new Phone(Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid()));
            phone.Start("http://127.0.0.1:9");

            var screen = phone.Execute("show");
            Assert.Contains("MIVATIXLoginScreen", screen);
            Assert.Contains("Username:", screen);
            Assert.Contains("[Sign In]", screen);

            phone.Execute("type Username tech");
            var alert = phone.Execute("tap Sign In");
            Assert.Contains("ALERT: Error Logging In", alert);
        }
    }
}
