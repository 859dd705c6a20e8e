// Stands in for Xamarin.Forms.Forms.Init on Android: puts the platform services, the device description and the
// system styles and the store of Application.Properties in place, once per process.
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PRIBETRO.Stubs.Host.Platform
{
    public static class HeadlessForms
    {
        private static PlatformServices services;

        public static PlatformServices Services => services;

        public static PlatformServices Init()
        {
            lock (typeof(HeadlessForms))
            {
                if (services != null)
                {
                    return services;
                }

                // The phone's language: Brazilian Portuguese.
                var culture = new CultureInfo("pt-BR");
                CultureInfo.DefaultThreadCurrentCulture = culture;
                CultureInfo.DefaultThreadCurrentUICulture = culture;
                MainThread.Instance.Invoke(() =>
                {
                    CultureInfo.CurrentCulture = culture;
                    CultureInfo.CurrentUICulture = culture;
                });

                services = new PlatformServices();
                Device.PlatformServices = services;
                Device.Info = new HeadlessDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                Device.SetFlowDirection(FlowDirection.LeftToRight);
                Device.SetFlags(Array.Empty<string>());
                DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
                DependencyService.Register<IDeserializer, PropertyStore>();
                return services;
            }
        }
    }
}
