/*
 * Defines the default values and bindings for the plugin's battle, AutoUB and general settings in
 * a BepInEx configuration file. ConfigInitialize must run once before any entry property is read:
 * until then every static entry is null. It first registers TOML converters for int arrays and
 * timeline lists, and then binds each setting under its section and key. The binds return BepInEx
 * entries, which are wrapped as IConfigEntry, so callers read and write values through that
 * interface. The version string and the server root are fixed when the class is first used, not
 * when the configuration is loaded.
 */
using DearImGuiInjection;
using PrincessStudioDefinition.Models.Battle;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrincessStudioDefinition.Config
{
    public class BattleConfigurations
    {
        // Default values
        internal const bool UseAutoUBDefault = false;
        internal const string AutoUBCommandsDefault = "";
        internal const bool UseNickNameDefault = false;
        internal const int AutoUB_GUISelectedIndexDefault = 0;
        internal const string BattleFlagDefault = "";
        internal const int LimitTimeDefault = 90;
        internal const string UserIdDefault = "";
        /// <summary>
        /// Shifting 8 left by 10 gives 8192.
        /// </summary>
        internal const int ParallelDownloadLimitDefault = 8 << 10;
        public static readonly string _asmVerString = "3.0.9";
        /// <summary>
        /// The first host is chosen only when a file named tw.txt exists in the BepInEx root folder
        /// at the time the class is first used. A file added later is not seen until the process
        /// restarts.
        /// </summary>
        public static readonly string _serverRoot = File.Exists(Path.Combine(BepInEx.Paths.BepInExRootPath, "tw.txt")) ? "tw.server.example:81" : "server.example";
        /// <summary>
        /// This default list holds one GuildTimelineData built with the argument 6. Because the
        /// field is a shared static instance, code that changes it in place changes the default
        /// itself.
        /// </summary>
        public static readonly List<GuildTimelineData> TimeLineDataDefault = new()
        {
            new GuildTimelineData(6),
        };
        /// <summary>
        /// The default holds five entries, all zero.
        /// </summary>
        internal static readonly int[] MinionDefaults = new int[]
        {
            0, 0, 0, 0, 0
        };
        /// <summary>
        /// The default holds fourteen entries, all one.
        /// </summary>
        internal static readonly int[] LogTypeDefaults = new int[]
        {
            1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1
        };

        // Entries
        public static IConfigEntry<List<GuildTimelineData>> TimeLineDataValues { get; internal set; }
        public static IConfigEntry<bool> UseAutoUBValue { get; internal set; }
        public static IConfigEntry<string> AutoUBCommandValue { get; internal set; }
        /// <summary>
        /// Unlike the other entries, this setter is public, so code outside the assembly can
        /// replace the entry.
        /// </summary>
        public static IConfigEntry<int[]> MinionValues { get; set; }
        public static IConfigEntry<bool> UseNickNamesValue { get; internal set; }
        public static IConfigEntry<int> AutoUB_GUISelectedIndexValue { get; internal set; }
        public static IConfigEntry<string> BattleFlagValue { get; internal set; }
        public static IConfigEntry<int> LimitTimeValue { get; internal set; }
        public static IConfigEntry<int[]> LogTypeValues { get; internal set; }
        public static IConfigEntry<string> UserIdValue { get; internal set; }
        public static IConfigEntry<int> ParallelDownloadLimitValue { get; internal set; }

        /// <summary>
        /// Any code that reads an entry before this method runs gets null.
        /// </summary>
        public static void ConfigInitialize(BepInEx.Configuration.ConfigFile Config)
        {
            // Int arrays are stored as comma-separated text, so [1, 1] becomes "1, 1". On reading,
            // the text is split on commas, and int.Parse accepts the leading space on each piece.
            // This converter must be registered before MinionValues and LogTypeValues are bound.
            BepInEx.Configuration.TomlTypeConverter.AddConverter(typeof(int[]), new BepInEx.Configuration.TypeConverter()
            {
                ConvertToString = (obj, type) => string.Join(", ", (int[])obj),
                ConvertToObject = (str, type) => str.Split(',').Select(int.Parse).ToArray(),
            });
            // Timeline lists are stored as a JSON string inside the TOML value. Never makes the
            // serializer write every property, including those with default values. This converter
            // must be registered before TimeLineDataValues is bound.
            BepInEx.Configuration.TomlTypeConverter.AddConverter(typeof(List<GuildTimelineData>), new BepInEx.Configuration.TypeConverter()
            {
                ConvertToString = (obj, type) => JsonSerializer.Serialize(obj, new JsonSerializerOptions()
                {
                    DefaultIgnoreCondition = JsonIgnoreCondition.Never,
                }),
                ConvertToObject = (str, type) => JsonSerializer.Deserialize<List<GuildTimelineData>>(str, new JsonSerializerOptions()
                {
                    DefaultIgnoreCondition = JsonIgnoreCondition.Never
                })
            });
            // The TimeLineData key keeps every timeline in one serialized JSON value.
            TimeLineDataValues = new BepInExConfigEntry<List<GuildTimelineData>>(Config.Bind(
                "AutoUB"
                , "TimeLineData"
                , TimeLineDataDefault
                , "List of stored timeline data. None settable."));
            UseAutoUBValue = new BepInExConfigEntry<bool>(Config.Bind(
                "AutoUB"
                , "UseAutoUB"
                , UseAutoUBDefault
                , "Key for switching AutoUB_GUI."));
            AutoUBCommandValue = new BepInExConfigEntry<string>(Config.Bind(
                "AutoUB"
                , "AutoUBCommands"
                , AutoUBCommandsDefault
                , "String for AutoUB_CLI commands."));
            MinionValues = new BepInExConfigEntry<int[]>(Config.Bind(
                "BattleStatus"
                , "MinionValues"
                , MinionDefaults
                , "Key for minions."));
            UseNickNamesValue = new BepInExConfigEntry<bool>(Config.Bind(
                 "General"
                , "UseNickName"
                , UseNickNameDefault
                , "Key for whether to use character nicknames."));
            AutoUB_GUISelectedIndexValue = new BepInExConfigEntry<int>(Config.Bind(
                "AutoUB"
                , "SelectedIndex"
                , AutoUB_GUISelectedIndexDefault
                , "Key for the selected TL index in AutoUB_GUI. None settable."));
            BattleFlagValue = new BepInExConfigEntry<string>(Config.Bind(
                "General"
                , "BattleFlag"
                , BattleFlagDefault
                , "Key for battle flags."));
            LimitTimeValue = new BepInExConfigEntry<int>(Config.Bind(
                "AutoUB"
                , "LimitTime"
                , LimitTimeDefault
                , "Key for limit time."));
            LogTypeValues = new BepInExConfigEntry<int[]>(Config.Bind(
                "AutoUB"
                , "LogTypes"
                , LogTypeDefaults
                , "Key for log types. None settable."));
            UserIdValue = new BepInExConfigEntry<string>(Config.Bind(
                 "General"
                , "UserId"
                , UserIdDefault
                , "Key for user_id. None settable."));
            // The default is 8192, taken from ParallelDownloadLimitDefault.
            ParallelDownloadLimitValue = new BepInExConfigEntry<int>(Config.Bind(
                "General"
                , "ParallelDownloadLimit"
                , ParallelDownloadLimitDefault
                , "Key for parallel download of asset bundle. By default the game is shipped with a limit of 4. Set it based on your harddisk write capacity."));
        }
    }
}
