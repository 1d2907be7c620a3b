/*
 * Gives an int unit id the extension form of Utils.CacheSearchName, which it passes the value to.
 */
namespace PrincessStudioDefinition.Utility;

public static class IntEx
{
    public static string CacheSearchName(this int unit) => Utils.CacheSearchName(unit);
}
