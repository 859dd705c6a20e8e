/*
 * Hosts the Xamarin.Forms app on Android. OnCreate sets the tab and toolbar layouts, initialises
 * Forms, ZXing and the current-activity plugin, registers the platform services that shared code
 * resolves through DependencyService, loads App and subscribes to the "Share" message. Share turns
 * a base64 image into a PNG file and opens a share chooser. Permission results go to the
 * Permissions plugin, and Resources is overridden so that text ignores the system font-size
 * setting.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using PRIBETRO.App.Natives;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PRIBETRO.App.Droid
{
    /// <summary>
    /// Listing Orientation and ScreenSize as handled changes keeps rotation from recreating the
    /// activity, so OnCreate runs once per launch.
    /// </summary>
    [Activity(Label = "Garritia", Icon = "@drawable/icon", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        private const int ShareImageId = 1000;

        protected override void OnCreate(Bundle bundle)
        {
            // Both layouts must be set before base.OnCreate, which reads them when building the
            // tab bar and toolbar.
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);
            Xamarin.Forms.Forms.Init(this, bundle);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();

            // These registrations come before LoadApplication so that App and its pages can
            // resolve the services as soon as they are built.
            Xamarin.Forms.DependencyService.Register<IPAddress>();
            Xamarin.Forms.DependencyService.Register<v1.OrientationHandler>();
            Xamarin.Forms.DependencyService.Register<v1.CloseApp>();
            Xamarin.Forms.DependencyService.Register<v1.ToastMessage>();
            Xamarin.Forms.DependencyService.Register<v1.ImageResizer>();
            Xamarin.Forms.DependencyService.Register<v1.SqLiteParameters>();
            Xamarin.Forms.DependencyService.Register<v1.DeviceInfo>();
            Xamarin.Forms.DependencyService.Register<v1.CredentialsProvider>();

            ZXing.Mobile.MobileBarcodeScanner.Initialize(Application);

            LoadApplication(new App());
            // The Subscribe overload used here hands the sender to the callback, so the sender
            // string itself is the base64 image passed to Share.
            MessagingCenter.Subscribe<string>(this, "Share", Share);
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, bundle);
        }

        protected override void OnResume()
        {
            // The cast assumes Detail is a NavigationPage and that App.MasterDetailPage is already
            // set, which OnResume also needs on first start right after OnCreate. Resuming with
            // the scanner on top pops it, returning to the page beneath.
            var nav = (NavigationPage)App.MasterDetailPage.Detail;

            if (nav.CurrentPage.GetType() == typeof(ScannerPage))
            {
                nav.PopAsync();
            }

            base.OnResume();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        private async void Share(string base64)
        {
            Intent i = new Intent(Intent.ActionSend); i.SetType("image/png");
            new ImageLoaderSourceHandler();

            var img = Base64.Decode(base64, 0);
            var bitmap = BitmapFactory.DecodeByteArray(img, 0, img.Length);
            // The fixed file name means each share overwrites the previous image.
            Java.IO.File file = new Java.IO.File(this.GetExternalFilesDir("Downloads"), "shareGarritia.png");

            using (FileStream fs = new FileStream(file.AbsolutePath, FileMode.Create))
            {
                // PNG is lossless, so the quality value of 100 has no effect on the output.
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, fs);
            }

            i.PutExtra(Intent.ExtraStream, Android.Net.Uri.FromFile(file));
            Intent chooser = Intent.CreateChooser(i, "Compartilhar via");
            StartActivityForResult(chooser, ShareImageId);
        }

        /// <summary>
        /// Requests each permission not yet granted in its own call with request code 0; results
        /// arrive through OnRequestPermissionsResult.
        /// </summary>
        public void GetPermissions(string[] permissions)
        {
            foreach (var p in permissions)
            {
                if (CheckSelfPermission(p) == Android.Content.PM.Permission.Granted)
                {
                    continue;
                }

                RequestPermissions(new string[] { p }, 0);
            }
        }

        public override Android.Content.Res.Resources Resources
        {
            get
            {
                Android.Content.Res.Configuration configuration = base.Resources.Configuration;

                if (configuration == null)
                    configuration = new Android.Content.Res.Configuration();

                // A font scale of 1 makes sp text sizes equal dp sizes whatever the user's
                // font-size setting is.
                configuration.FontScale = (float)1;

                var metrics = new DisplayMetrics();
                ((IWindowManager)this.GetSystemService(Android.Content.Context.WindowService)).DefaultDisplay.GetMetrics(metrics);
                metrics.ScaledDensity = configuration.FontScale * metrics.Density;

                base.BaseContext.Resources.Configuration.SetToDefaults();

                // A new configuration context is built on every read of Resources, using the
                // modified configuration.
                var res = this.CreateConfigurationContext(configuration).Resources;
                return res;
            }
        }
    }
}
