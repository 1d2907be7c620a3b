/*
 * Checks startup against the master database and the settings file: cached master data, default
 * and user-edited config entries, unit name lookups, and localized texts. One test reads
 * BattleData.cs from the source tree and checks every format string's placeholder count against
 * its call site. The rest cover file, hash, stream, JSON dictionary, rounding and log helpers.
 * Tests that change settings call Host.Configure with no arguments at the end, so that later tests
 * see the defaults.
 */
using System.Text.Json;
using PrincessStudioDefinition;
using PrincessStudioDefinition.Config;
using PrincessStudioDefinition.Controllers;
using PrincessStudioDefinition.Models.Db;
using PrincessStudioDefinition.Utility;
using Xunit;

namespace Tests;

[Collection("Host")]
public class StartupTests
{
    [Fact]
    public void StartUpAnswersFromMasterDb()
    {
        Assert.IsType<masterContextCache>(MasterDataContext.Instance);
        Assert.Equal("优衣", MasterDataContext.Instance.UnitData.Single(u => u.UnitId == 100101).UnitName);
        // The cache returns the same list instance on every access, and the session is likewise a
        // single shared object.
        Assert.Same(MasterDataContext.Instance.UnitData, MasterDataContext.Instance.UnitData);
        Assert.Same(ApiController.Session, ApiController.Session);
    }

    [Fact]
    public void NewFileGetsDefaultsAndEditedLinesAreRead()
    {
        var path = Path.Combine(Host.Dir, "fresh.cfg");
        // Initializing on a path with no file writes every entry with its default value.
        BattleConfigurations.ConfigInitialize(new BepInEx.Configuration.ConfigFile(path));
        var text = File.ReadAllText(path);
        foreach (var key in new[] { "TimeLineData", "UseAutoUB", "AutoUBCommands", "MinionValues", "UseNickName", "SelectedIndex",
                     "BattleFlag", "LimitTime", "LogTypes", "UserId", "ParallelDownloadLimit" })
            Assert.Contains($"\n{key} = ", text);
        // The default LogTypes list holds fourteen ones.
        Assert.Contains("LogTypes = 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1", text);
        Assert.Equal(90, BattleConfigurations.LimitTimeValue.Get());
        Assert.Equal(8192, BattleConfigurations.ParallelDownloadLimitValue.Get());
        Assert.Equal(6, BattleConfigurations.TimeLineDataValues.Get().Single().PlayerGroupData.UBExecTimeData.Count);

        // Edit two lines in the file, as a user does, and start again on it.
        var timeline = "[{\"TimeLineName\":\"tl\",\"PlayerGroupData\":{\"UBExecTimeData\":[[1.5,2],[],[3]]}}]";
        // The extra spaces in "4,  5,6" check that list parsing tolerates spacing a user might
        // type.
        File.WriteAllText(path, text.Replace("MinionValues = 0, 0, 0, 0, 0", "MinionValues = 4,  5,6")
            .Split('\n').Select(l => l.StartsWith("TimeLineData = ") ? "TimeLineData = " + timeline : l).Aggregate((a, b) => a + "\n" + b));
        BattleConfigurations.ConfigInitialize(new BepInEx.Configuration.ConfigFile(path));
        Assert.Equal(new[] { 4, 5, 6 }, BattleConfigurations.MinionValues.Get());
        var read = BattleConfigurations.TimeLineDataValues.Get().Single();
        Assert.Equal("tl", read.TimeLineName);
        Assert.Equal(new[] { 1.5f, 2f }, read.PlayerGroupData.UBExecTimeData[0]);
        Assert.Equal(new[] { 3f }, read.PlayerGroupData.UBExecTimeData[2]);
        Host.Configure();
    }

    [Fact]
    public void AnEntryThatIsNotAnIntegerThrows()
    {
        // ThrowsAny also accepts subclasses of FormatException.
        Assert.ThrowsAny<FormatException>(() => Host.Configure(battleStatus: "MinionValues = 1, x"));
        Host.Configure();
    }

    [Fact]
    public void NamesAndTexts()
    {
        // With nicknames on, CacheSearchName returns the nickname while CacheSearchRealName still
        // returns the real name.
        Host.Configure(general: "UseNickName = true");
        Assert.Equal("小优", Utils.CacheSearchName(100101));
        Assert.Equal("依里", Utils.CacheSearchName(100201));
        Assert.Equal("优衣", Utils.CacheSearchRealName(100101));
        Host.Configure();
        Assert.Equal("优衣", Utils.CacheSearchName(100101));
        Assert.Equal("试炼魔像", Utils.CacheSearchName(900000001));
        Assert.Equal("飞龙", Utils.CacheSearchName(401011401));
        // Unknown ids give "???", and so does a real-name lookup for an enemy.
        Assert.Equal("???", Utils.CacheSearchName(12345));
        Assert.Equal("???", Utils.CacheSearchRealName(401011401));
        Assert.Equal("普通攻击", "normal_attack".GetLocalizedValue());
        // A missing key returns false and the key itself as text.
        Assert.Equal((false, "no_such_key"), "no_such_key".GetLocalizedString());
    }

    [Fact]
    public void EveryFormatTakesThePlaceholdersItsCallerPasses()
    {
        // The test output folder sits four levels below the project root that holds src.
        var source = File.ReadAllText(Path.Combine(new DirectoryInfo(AppContext.BaseDirectory).Parent!.Parent!.Parent!.Parent!.FullName, "src", "BattleData.cs"));
        // Every literal key passed to GetLocalizedValue in the source is collected once.
        var keys = System.Text.RegularExpressions.Regex.Matches(source, "\"([^\"]+)\"\\.GetLocalizedValue\\(\\)").Select(m => m.Groups[1].Value).Distinct();
        foreach (var key in keys)
        {
            var (found, text) = key.GetLocalizedString();
            Assert.True(found, key);
            var call = System.Text.RegularExpressions.Regex.Match(source, $"string\\.Format\\(\\s*\"{key}\"\\.GetLocalizedValue\\(\\),([^;]*)\\);");
            var args = call.Success ? SplitArguments(call.Groups[1].Value) : 0;
            // Placeholders {0} up to {args-1} must be present and none above, checked through {7};
            // keys outside any string.Format call must have none.
            for (var i = 0; i < 8; i++)
                Assert.True(text.Contains($"{{{i}}}") == (i < args), $"{key} placeholder {i}");
        }
    }

    /// <summary>
    /// Counts top-level arguments by counting commas outside parentheses and braces, plus one; "a,
    /// f(b, c), d" gives 3.
    /// </summary>
    private static int SplitArguments(string list)
    {
        int depth = 0, count = 1;
        foreach (var c in list)
        {
            if (c is '(' or '{') depth++;
            else if (c is ')' or '}') depth--;
            else if (c == ',' && depth == 0) count++;
        }
        return count;
    }

    [Fact]
    public async Task Helpers()
    {
        var file = Path.Combine(Host.Dir, "data");
        Utils.SaveDataToFile(file, new Dictionary<string, int> { ["a"] = 1 });
        Assert.Equal(1, Utils.GetDataFromFile<Dictionary<string, int>>(file, false)["a"]);
        // With the second flag true a missing file gives null, and with it false it throws.
        Assert.Null(Utils.GetDataFromFile<Dictionary<string, int>>(file + "-missing", true));
        Assert.Throws<FileNotFoundException>(() => Utils.GetDataFromFile<Dictionary<string, int>>(file + "-missing", false));

        // Expects the standard MD5 of "abc" as lowercase hex.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utils.CalcMd5("abc"));
        // The byte cast wraps the values past 255, so the 3000 bytes are not all distinct.
        var bytes = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
        Assert.Equal(bytes, await new MemoryStream(bytes).ReadAllBytes());

        var options = new JsonSerializerOptions { Converters = { new DictionaryConverterFactory() } };
        var json = JsonSerializer.Serialize(new Dictionary<int, string> { [3] = "c", [1] = "a" }, options);
        // Dictionaries become arrays of Key/Value objects in insertion order.
        Assert.Equal("[{\"Key\":3,\"Value\":\"c\"},{\"Key\":1,\"Value\":\"a\"}]", json);
        Assert.Equal("a", JsonSerializer.Deserialize<Dictionary<int, string>>(json, options)[1]);
        Assert.Null(JsonSerializer.Deserialize<Dictionary<int, string>>("null", options));
        Assert.False(new DictionaryConverterFactory().CanConvert(typeof(List<int>)));
        // A repeated key throws ArgumentException while the dictionary is built.
        Assert.Throws<ArgumentException>(() => JsonSerializer.Deserialize<Dictionary<int, string>>("[{\"Key\":1},{\"Key\":1}]", options));

        // The expected 2 means halves round to the even integer.
        Assert.Equal(2, Mathf.RoundToInt(2.5f));
        Log.Warning("forwarded");
        // Log calls reach Host.Logged with their level as a prefix.
        Assert.Contains("Warning: forwarded", Host.Logged);
    }
}
