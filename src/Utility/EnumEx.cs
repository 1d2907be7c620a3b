using System.ComponentModel;
using System.Reflection;

namespace PrincessStudioDefinition.Utility;

public static class EnumEx
{
    /// <summary>
    /// The member's [Description] text, else its name (the number for a value no member has).
    /// </summary>
    public static string GetDescription(this Enum value) =>
        value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
}
