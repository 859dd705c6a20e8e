namespace PRIBETRO.App.Natives
{
    /// <summary>
    /// Contract that shows a toast text with MakeMessage and dismisses it with CloseMessage.
    /// </summary>
    public interface IToastMessage
    {
        void MakeMessage(string text);

        void CloseMessage();
    }
}
