// Stands in for the Android head's v1.ToastMessage (an Android toast): prints the message and keeps it in the
// session's list of toasts.
using System;
using PRIBETRO.App.Natives;

namespace PRIBETRO.Stubs.Host.Natives
{
    public class ToastMessage : IToastMessage
    {
        public void MakeMessage(string text)
        {
            Console.WriteLine("[toast] " + text);
            AppSession.Current?.AddToast(text);
        }

        // A printed line cannot be taken back; a toast on the phone also vanishes by itself.
        public void CloseMessage()
        {
        }
    }
}
