/*
 * Holds one static displayAlert flag shared process-wide, whichever instance is used.
 */
namespace PRIBETRO.App.Code
{
    public class BaseContentPageDisplayStatus
    {
        public static bool displayAlert { get; set; }

        public BaseContentPageDisplayStatus()
        {
        }
    }
}
