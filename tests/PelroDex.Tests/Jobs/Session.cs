using System;
using System.IO;
using Newtonsoft.Json.Linq;
using PhoneHost;
using Server;
using Xunit;

namespace PelroDex.Tests.Jobs
{
    /// <summary>
    /// The server stand-in on a free loopback port and the app started on the phone host.
    /// </summary>
    public sealed class Session : IDisposable
    {
        public StandInServer Server { get; }
        public Phone Phone { get; private set; }
        public string Folder { get; }

        public Session(string version = "6.0.0", Action<JObject> changeSeed = null, int port = 0)
        {
            Folder = Path.Combine(Path.GetTempPath(), "pelrodex-" + Guid.NewGuid());
            Directory.CreateDirectory(Folder);
            string seed = null;
            if (changeSeed != null)
            {
                var json = JObject.Parse(File.ReadAllText(StandInServer.DefaultSeedFile));
                changeSeed(json);
                seed = Path.Combine(Folder, "seed.json");
                File.WriteAllText(seed, json.ToString());
            }
            Server = StandInServer.Start(port, Path.Combine(Folder, "server.json"), version, seed);
            Restart();
        }

        /// <summary>
        /// Starts the app again on the same phone, as after closing it.
        /// </summary>
        public string Restart()
        {
            Phone = new Phone(Path.Combine(Folder, "phone"));
            return Phone.Start(Server.BaseUrl);
        }

        public string Do(string command)
        {
            return Phone.Execute(command);
        }

        public string SignIn(string password = "tech123")
        {
            Do("type Username ptech");
            Do("type Password " + password);
            Do("type Client Demo");
            return Do("tap Sign In") + Do("show");
        }

        /// <summary>
        /// Opens the menu and taps the row that reads title; returns what the tap said and the
        /// screen it opened.
        /// </summary>
        public string OpenMenu(string title)
        {
            Do("tap Menu");
            var said = Do("tap " + title);
            Assert.DoesNotContain("nothing to tap", said);
            return said + Do("show");
        }

        /// <summary>
        /// The rows of a table as the server now holds them.
        /// </summary>
        public JArray ServerRows(string table)
        {
            var data = JObject.Parse(File.ReadAllText(Server.DataFile));
            return data["tables"]?[table] as JArray ?? new JArray();
        }

        /// <summary>
        /// Lets the phone run (the background queue included) until the condition holds.
        /// </summary>
        public bool WaitFor(Func<bool> condition, int seconds = 30)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < until)
            {
                Phone.Execute("");
                if (condition())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Waits until the background queue has pushed every pending record.
        /// </summary>
        public bool Synced(int seconds = 30)
        {
            return WaitFor(() => global::EvriDor.MIVATIXUtility.GetUnsynchronizedRecords().Count == 0, seconds);
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }
}
