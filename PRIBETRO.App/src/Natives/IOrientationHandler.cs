/*
 * Contract with two calls that force the screen into landscape or portrait.
 */
namespace PRIBETRO.App.Natives
{
    public interface IOrientationHandler
    {
        void ForceLandscape();
        void ForcePortrait();
    }
}
