using PRIBETRO.App.Code;

namespace PRIBETRO.App.Natives
{
    /// <summary>
    /// Contract exposing a directory string and the Platform value for SQLite setup.
    /// </summary>
    public interface ISqLiteParameters
    {
        string Directory { get; }
        Platform Platform { get; }
    }
}
