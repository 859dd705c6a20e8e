/*
 * Holds an image and its Base64 text; executing Share broadcasts Base64File through
 * MessagingCenter under the message "Share".
 */
using Xamarin.Forms;

namespace PRIBETRO.App.Components
{
    public class ImageDetailShare
    {
		public Command Share { get; set; }
        public ImageSource Source { get; set; }
        public string Base64File { get; set; }

	    public ImageDetailShare()
        {
			Share = new Command(ShareCommand);
		}

		private void ShareCommand()
		{
			MessagingCenter.Send(Base64File, "Share");
		}
	}
}
