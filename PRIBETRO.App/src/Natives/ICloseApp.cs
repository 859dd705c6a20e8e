/*
 * Contract for a platform-specific CloseApplication call that takes and returns nothing.
 */
namespace PRIBETRO.App.Natives
{
    public interface ICloseApp
    {
        void CloseApplication();
    }
}
