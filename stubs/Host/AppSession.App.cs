// Stands in for MainActivity.OnCreate of the Android head: the DependencyService registrations with the headless
// device services (Natives/*), the Api stand-in's address given to RestService, `new App()`, and the "Share"
// message that MainActivity answers by sharing the image.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.AspNetCore.Builder;
using PRIBETRO.Stubs.Api;
using PRIBETRO.Stubs.Host.Natives;
using PRIBETRO.Stubs.Host.Platform;
using Xamarin.Forms;

namespace PRIBETRO.Stubs.Host
{
    public sealed partial class AppSession
    {
        private static bool registered;
        private readonly List<string> toasts = new List<string>();
        private readonly List<string> shared = new List<string>();
        private WebApplication api;

        /// <summary>The address of the Api stand-in the app talks to.</summary>
        public string ApiAddress { get; private set; }

        /// <summary>The toasts the app has shown, oldest first.</summary>
        public IReadOnlyList<string> Toasts
        {
            get { lock (toasts) return toasts.ToArray(); }
        }

        /// <summary>The image files the app has shared (the "Share" message), oldest first.</summary>
        public IReadOnlyList<string> SharedFiles
        {
            get { lock (shared) return shared.ToArray(); }
        }

        /// <summary>
        /// Starts the app as MainActivity does. Without an address the Api stand-in is started in this process
        /// (and stopped with the session), a new bank that knows no device, so the app gets a new data folder too
        /// unless PRIBETRO_DATA names one.
        /// </summary>
        public static AppSession Start(string apiAddress = null)
        {
            HeadlessForms.Init();
            Register();
            WebApplication api = null;
            if (apiAddress == null)
            {
                if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PRIBETRO_DATA")))
                {
                    Environment.SetEnvironmentVariable("PRIBETRO_DATA", Directory.CreateTempSubdirectory("pribetro-").FullName);
                }

                api = ApiServer.Start();
                apiAddress = ApiServer.AddressOf(api);
            }

            PRIBETRO.App.Code.RestService.BaseAddress = apiAddress;
            AppSession session;
            try
            {
                session = Start(() => new PRIBETRO.App.App());
            }
            catch
            {
                Stop(api);
                throw;
            }

            session.api = api;
            session.ApiAddress = apiAddress;
            return session;
        }

        internal void AddToast(string text)
        {
            lock (toasts)
            {
                toasts.Add(text);
            }
        }

        private static void Register()
        {
            lock (typeof(AppSession))
            {
                if (registered)
                {
                    return;
                }

                DependencyService.Register<Natives.IPAddress>();
                DependencyService.Register<OrientationHandler>();
                DependencyService.Register<CloseApp>();
                DependencyService.Register<ToastMessage>();
                DependencyService.Register<ImageResizer>();
                DependencyService.Register<SqLiteParameters>();
                DependencyService.Register<Natives.DeviceInfo>();
                DependencyService.Register<CredentialsProvider>();
                registered = true;
            }
        }

        // MainActivity writes the shared PNG to its Downloads folder and offers it to other apps.
        private void Share(string base64)
        {
            string file = Path.Combine(HostFolders.DataDirectory, "Downloads", "shareGarritia.png");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, Convert.FromBase64String(base64));
            lock (shared)
            {
                shared.Add(file);
            }

            Console.WriteLine("[compartilhar] " + file);
        }

        partial void Loading()
        {
            MessagingCenter.Subscribe<string>(this, "Share", Share);
        }

        partial void Disposing()
        {
            MainThread.Instance.Invoke(() => MessagingCenter.Unsubscribe<string>(this, "Share"));
            Stop(api);
            api = null;
        }

        private static void Stop(WebApplication api)
        {
            if (api != null)
            {
                api.StopAsync().GetAwaiter().GetResult();
                ((IDisposable)api).Dispose();
            }
        }
    }
}
