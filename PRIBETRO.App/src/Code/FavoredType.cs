/*
 * Favored kinds, implicitly numbered 0 (Direta), 1 (Bank) and 2 (Other).
 */
namespace PRIBETRO.App.Code
{
    public enum FavoredType
    {
        Direta,
        Bank,
        Other
    }
}
