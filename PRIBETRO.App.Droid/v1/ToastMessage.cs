using Android.Widget;
using PRIBETRO.App.Natives;

namespace PRIBETRO.App.Droid.v1
{
    /// <summary>
    /// Shows the message as an Android toast; only the last toast can be closed.
    /// </summary>
    public class ToastMessage : BaseDependencyImplementation, IToastMessage
    {
        private Toast toast;

        public void MakeMessage(string text)
        {
            toast = Toast.MakeText(GetActivity(), text, ToastLength.Short);
            toast.Show();
        }

        public void CloseMessage()
        {
            toast?.Cancel();
        }
    }
}
