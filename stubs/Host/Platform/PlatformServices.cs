// Stands in for Xamarin.Forms.Platform.Android's AndroidPlatformServices (what Forms.Init puts into
// Device.PlatformServices): the main thread, timers, the animation ticker, named font sizes and web streams.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PRIBETRO.Stubs.Host.Platform
{
    public sealed class PlatformServices : IPlatformServices
    {
        private static readonly HttpClient http = new HttpClient();

        /// <summary>Raised by Device.OpenUri (Android starts a browser or viewer with an intent).</summary>
        public event Action<Uri> UriOpened;

        /// <summary>Raised when Forms asks the application to quit.</summary>
        public event Action QuitRequested;

        public bool IsInvokeRequired => !MainThread.Instance.IsCurrent;

        /// <summary>
        /// Always Light here, whatever the host is set to, unlike Android, which reports Dark when
        /// the device is in night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            MainThread.Instance.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new HeadlessTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        // The sizes Forms uses on Android, in device-independent units.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                default:
                    return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            // Every name gives Color.Default in this stub, unlike Android, which resolves its
            // platform color names to the device's colors.
            return Color.Default;
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            return http.GetStreamAsync(uri, cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new FolderStorage(Path.Combine(HostFolders.DataDirectory, "Forms"));
        }

        public void OpenUriAction(Uri uri)
        {
            Console.WriteLine("[abrir] " + uri);
            UriOpened?.Invoke(uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => MainThread.Instance.Post(() =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                }
            }));
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication()
        {
            QuitRequested?.Invoke();
        }

        // No views are drawn: a text takes about half its font size per letter, anything else a 48-unit square.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text;
            if (text == null)
            {
                return new SizeRequest(new Size(48, 48));
            }

            double fontSize = (view as Label)?.FontSize ?? (view as Button)?.FontSize ?? 14;
            double width = Math.Min(text.Length * fontSize * 0.5, double.IsInfinity(widthConstraint) ? double.MaxValue : widthConstraint);
            return new SizeRequest(new Size(width, fontSize * 1.4));
        }
    }
}
