/*
 * Timeline kinds with fixed codes: Current is 0 and Historic is 1.
 */
namespace PRIBETRO.App.Code
{
    public enum TimelineType
    {
        Current = 0,
        Historic = 1
    }
}
