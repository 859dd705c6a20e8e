/*
 * Each module's value equals its number, and None (99) makes BarcodeInfos.GetAsync return a
 * failure.
 */
namespace PRIBETRO.App.Code
{
    public enum ModuleCalculatorType
    {
        ModuleTen=10,
        ModuleEleven=11,
        None=99,
    }
}
