namespace PRIBETRO.App.Code
{
    /// <summary>
    /// Marks the pages that are shown as the main page of the detail area.
    /// </summary>
    public interface IMainNavigation
    {
    }
}
