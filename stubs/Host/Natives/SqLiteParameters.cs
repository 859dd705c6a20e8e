// Stands in for the Android head's v1.SqLiteParameters (the app's private files folder): the host's data folder.
using PRIBETRO.App.Natives;
using PRIBETRO.Stubs.Host.Platform;

namespace PRIBETRO.Stubs.Host.Natives
{
    public class SqLiteParameters : ISqLiteParameters
    {
        public string Directory => HostFolders.DataDirectory;

        public App.Code.Platform Platform => App.Code.Platform.Android;
    }
}
