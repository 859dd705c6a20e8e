/*
 * Platform codes fixed as Android 0 and iOS 1, and read back through ISqLiteParameters.
 */
namespace PRIBETRO.App.Code
{
    public enum Platform
    {
        Android = 0,
        iOS = 1
    }
}
