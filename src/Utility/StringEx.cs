/*
 * Extension methods that look up localized strings by key, using a table loaded once from the
 * locale JSON file. When a key has no entry, the key itself is returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using DearImGuiInjection;

namespace PrincessStudioDefinition.Utility;

public static class StringEx
{
    /// <summary>
    /// Runs when the type is first used; a load failure leaves this empty, so every lookup falls
    /// back to the key.
    /// </summary>
    private static readonly Dictionary<string, string> localizationData = LoadLocalizationData();

    public static string GetLocalizedValue(this string key)
    {
        return GetLocalizedString(key).Item2;
    }

    /// <summary>
    /// Returns (true, value) for a known key, otherwise (false, key); a null key makes ContainsKey
    /// throw.
    /// </summary>
    public static (bool, string) GetLocalizedString(this string key)
    {
        if (localizationData.ContainsKey(key))
            return (true, localizationData[key]);

        return (false, key);
    }

    private static Dictionary<string, string> LoadLocalizationData()
    {
        var filePath = Path.Combine(DearImGuiInjection.DearImGuiInjection.AssetsFolderPath, "locale", "locales-cn.json");
        try
        {
            var jsonData = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(filePath));
            // Only the "BattleData" section is used; a missing section or a null result gives an
            // empty table.
            return jsonData is not null && jsonData.TryGetValue("BattleData", out var battleData) ? battleData : [];
        }
        catch (Exception e)
        {
            Log.Error("Error loading localization data: " + e.Message);
            return [];
        }
    }
}
