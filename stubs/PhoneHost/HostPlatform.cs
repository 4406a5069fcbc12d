// Stand-in for the Android device and the Xamarin.Forms Android platform (not available here):
// the main thread, timers, named sizes, the app's property store and files, and the platform
// services the app asks the DependencyService for.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvriDor;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    /// <summary>
    /// The UI thread: actions posted to it run when the host drains it between commands.
    /// </summary>
    public class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public Thread Thread { get; set; } = Thread.CurrentThread;

        public void Post(Action action)
        {
            queue.Add(action);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Add(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread)
            {
                d(state);
            }
            else
            {
                var done = new ManualResetEventSlim();
                queue.Add(() => { d(state); done.Set(); });
                done.Wait();
            }
        }

        /// <summary>
        /// Calls to the server still under way; the phone is not idle while there are any.
        /// </summary>
        public static int CallsInFlight;

        /// <summary>
        /// Runs posted actions until none has come for idleMillis with no server call under way
        /// (or maxMillis have passed).
        /// </summary>
        public void Drain(int idleMillis = 600, int maxMillis = 60000)
        {
            Thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            var started = DateTime.UtcNow;
            while ((DateTime.UtcNow - started).TotalMilliseconds < maxMillis)
            {
                if (!queue.TryTake(out var action, idleMillis))
                {
                    if (Volatile.Read(ref CallsInFlight) > 0)
                    {
                        continue;
                    }
                    return;
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + e);
                }
            }
        }
    }

    /// <summary>
    /// Xamarin.Forms' platform services on the host: an Android phone with no screen.
    /// </summary>
    public class HostPlatformServices : IPlatformServices
    {
        readonly MainThread mainThread;
        readonly string storeFolder;

        public HostPlatformServices(MainThread mainThread, string storeFolder)
        {
            this.mainThread = mainThread;
            this.storeFolder = storeFolder;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != mainThread.Thread;

        /// <summary>
        /// Always Light in this stub, whereas Xamarin.Forms on Android reports the theme the device
        /// is set to.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// The addresses the app asked the device to open (phone calls, links).
        /// </summary>
        public List<Uri> OpenedUris { get; } = new List<Uri>();

        public void BeginInvokeOnMainThread(Action action)
        {
            mainThread.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new HostTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        public string GetMD5Hash(string input)
        {
            return GetHash(input);
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                var bytes = await client.GetByteArrayAsync(uri, cancellationToken);
                return new MemoryStream(bytes);
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new HostIsolatedStorage(storeFolder);
        }

        public void OpenUriAction(Uri uri)
        {
            // Only records and prints the address in this stub; Xamarin.Forms on Android starts an
            // activity to open it, so no dialer or browser appears.
            OpenedUris.Add(uri);
            Console.WriteLine("(device opens " + uri + ")");
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => mainThread.Post(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }

        public void QuitApplication()
        {
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Every view measures 100 by 40 in this stub, whatever its content or constraints,
            // while on Android the native view itself is measured.
            return new SizeRequest(new Size(100, 40));
        }
    }

    /// <summary>
    /// Animation ticks from a timer.
    /// </summary>
    class HostTicker : Ticker
    {
        Timer timer;

        protected override void EnableTimer()
        {
            timer = new Timer(_ => Device.BeginInvokeOnMainThread(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>
    /// A phone screen of 360 by 640.
    /// </summary>
    class HostDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed values in this stub; on a device Xamarin.Forms reads these sizes and the scaling
        /// factor from the display's metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    /// <summary>
    /// The application's private folder.
    /// </summary>
    class HostIsolatedStorage : IIsolatedStorageFile
    {
        readonly string root;

        public HostIsolatedStorage(string root)
        {
            this.root = root;
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Path.Combine(root, path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(Path.Combine(root, path)));
        }

        public Task<bool> GetFileExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(Path.Combine(root, path)));
        }

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Path.Combine(root, path))));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return Task.FromResult<Stream>(File.Open(Path.Combine(root, path), mode, access));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(File.Open(Path.Combine(root, path), mode, access, share));
        }
    }

    /// <summary>
    /// No platform styles.
    /// </summary>
    class HostSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            // An empty dictionary in this stub, so the device text styles that Xamarin.Forms on
            // Android supplies for Device.Styles are absent.
            return new ResourceDictionary();
        }
    }

    /// <summary>
    /// Keeps Application.Properties in a file of the data folder, with each value's type.
    /// </summary>
    class HostPropertiesStore : IDeserializer
    {
        public HostPropertiesStore(string file)
        {
            File = file;
        }

        public string File { get; set; }

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> result = new Dictionary<string, object>();
            if (System.IO.File.Exists(File))
            {
                var stored = JsonConvert.DeserializeObject<Dictionary<string, string[]>>(System.IO.File.ReadAllText(File));
                foreach (var kv in stored)
                {
                    result[kv.Key] = kv.Value[1] == null ? null : Convert.ChangeType(kv.Value[1], Type.GetType(kv.Value[0]), System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            return Task.FromResult(result);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var stored = properties.ToDictionary(kv => kv.Key, kv => new[] {
                (kv.Value?.GetType() ?? typeof(string)).FullName,
                kv.Value == null ? null : Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture) });
            lock (this)
            {
                System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(stored, Formatting.Indented));
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The app's platform services: files under the data folder, the version of the app
    /// assembly, and a clipboard.
    /// </summary>
    public class HostPlatformSpecific : ITMAPlatformSpecific
    {
        public HostPlatformSpecific(string folder)
        {
            Folder = folder;
        }

        public string Folder { get; set; }

        public string Clipboard { get; private set; }

        public string GetDbPath(string filename)
        {
            return Path.Combine(Folder, filename);
        }

        public MIVATIXApi GetApiImplementation()
        {
            return new HostApi();
        }

        public string GetCachePath(string cachename, string fname)
        {
            var folder = Path.Combine(Folder, "cache", cachename);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fname);
        }

        public StreamWriter FileOpenForWriting(string fname)
        {
            return new StreamWriter(fname);
        }

        public bool FileExists(string fname)
        {
            return File.Exists(fname);
        }

        public string GetAppVersion()
        {
            return typeof(PelroDex.App).Assembly.GetName().Version.ToString();
        }

        public string GetAppBuild()
        {
            return typeof(PelroDex.App).Assembly.GetName().Version.Build.ToString();
        }

        public void CopyToClipboard(string value)
        {
            Clipboard = value;
        }
    }

    /// <summary>
    /// The app's HTTP client, counting the calls under way so the host knows when the phone is idle.
    /// </summary>
    class HostApi : MIVATIXApi
    {
        public override async Task<Newtonsoft.Json.Linq.JObject> ApiCallJsonAsync(string path, string method, object data = null,
            IDictionary<string, string> query_params = null, IDictionary<string, string> post_params = null, bool absolute_url = false)
        {
            Interlocked.Increment(ref MainThread.CallsInFlight);
            try
            {
                return await base.ApiCallJsonAsync(path, method, data, query_params, post_params, absolute_url);
            }
            finally
            {
                Interlocked.Decrement(ref MainThread.CallsInFlight);
            }
        }
    }
}
