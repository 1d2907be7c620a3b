/*
 * Helpers for unit display names, JSON files, stream reading and MD5 hashes. Names come from the
 * nickname file when nicknames are enabled, then from master data tables. The nickname file is
 * read once, when the class is first used, so a missing or malformed file fails that first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using DearImGuiInjection;
using PrincessStudioDefinition.Config;
using PrincessStudioDefinition.Models;
using PrincessStudioDefinition.Models.Db;

namespace PrincessStudioDefinition.Utility;

public static class Utils
{
    private static readonly Dictionary<long, string> unitName = new();
    private static readonly Dictionary<long, string> nicks =
        JsonSerializer.Deserialize<Dictionary<long, string>>(File.ReadAllText(Path.Combine(DearImGuiInjection.DearImGuiInjection.AssetsFolderPath,
            "locale", "nicknames.json")));

    /// <summary>
    /// Lookup order is nickname if enabled, then cached name, talent quest enemy, enemy and
    /// playable unit, ending with "???". SingleOrDefault throws if a table holds more than one row
    /// for the id.
    /// </summary>
    public static string CacheSearchName(long unit)
    {
        if (BattleConfigurations.UseNickNamesValue.Get() && nicks.TryGetValue(unit, out var nicksName))
            return nicksName;

        if (unitName.TryGetValue(unit, out var name))
            return name;

        var unitEnemyParamDb =
            MasterDataContext.Instance.talentQuestEnemyParameters.SingleOrDefault(p => p.EnemyId == unit);
        if (unitEnemyParamDb != null) return unitEnemyParamDb.Name;

        var enemyParamDb = MasterDataContext.Instance.EnemyParameters.SingleOrDefault(p => p.EnemyId == unit);
        if (enemyParamDb != null) return enemyParamDb.Name;

        var unitDataDb = MasterDataContext.Instance.UnitData.SingleOrDefault(p => p.UnitId == unit);
        if (unitDataDb != null) return unitDataDb.UnitName;

        return "???";
    }

    /// <summary>
    /// Skips nicknames and the enemy tables, returning only a playable unit's name.
    /// </summary>
    public static string CacheSearchRealName(long unit)
    {
        var unitDataDb = MasterDataContext.Instance.UnitData.SingleOrDefault(p => p.UnitId == unit);
        if (unitDataDb != null) return unitDataDb.UnitName;
        return "???";
    }

    /// <summary>
    /// Appends .json to the name. With ignoreMissing set, a missing file gives default(T);
    /// otherwise reading the file throws.
    /// </summary>
    public static T GetDataFromFile<T>(string filename, bool ignoreMissing)
    {
        filename += ".json";
        if (ignoreMissing && !File.Exists(filename))
            return default;

        return JsonSerializer.Deserialize<T>(File.ReadAllText(filename));
    }

    public static void SaveDataToFile<T>(string filename, T t)
    {
        filename += ".json";
        File.WriteAllText(filename, JsonSerializer.Serialize(t, new JsonSerializerOptions { WriteIndented = true }));
    }

    /// <summary>
    /// Reads 1024-byte chunks until ReadAsync returns 0, which marks the end of the stream.
    /// </summary>
    public static async Task<byte[]> ReadAllBytes(this Stream stream)
    {
        using var ms = new MemoryStream();
        int count;
        do
        {
            var temp = new byte[1024];
            count = await stream.ReadAsync(temp.AsMemory(0, 1024));
            if (count > 0)
            {
                ms.Write(temp, 0, count);
            }
        } while (count > 0);
        return ms.ToArray();
    }

    public static string CalcMd5(byte[] content)
    {
        using var md5 = MD5.Create();
        // Lowercase hex with two digits per byte, giving 32 characters for an MD5 hash.
        return string.Concat(md5.ComputeHash(content).Select(b => $"{b:x2}"));
    }

    public static string CalcMd5(string content)
    {
        return CalcMd5(Encoding.UTF8.GetBytes(content));
    }
}
