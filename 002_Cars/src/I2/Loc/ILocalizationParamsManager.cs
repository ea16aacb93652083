/*
 * Looks up a parameter's value by its name and returns it as a string.
 */
namespace I2.Loc
{
    public interface ILocalizationParamsManager
    {
        string GetParameterValue(string Param);
    }
}
