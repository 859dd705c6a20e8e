using PRIBETRO.App.Code;
using PRIBETRO.App.Natives;

namespace PRIBETRO.App.Droid.v1
{
    /// <summary>
    /// The database lives in the app's private files folder.
    /// </summary>
    public class SqLiteParameters : ISqLiteParameters
    {
        public string Directory => System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

        public Platform Platform => Platform.Android;
    }
}
