using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Elements;
using Microsoft.Data.Sqlite;
using PrincessStudioDefinition;
using PrincessStudioDefinition.Config;
using PrincessStudioDefinition.Controllers;
using PrincessStudioDefinition.Models;
using PrincessStudioDefinition.Models.Db;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

/// <summary>
/// Tests join this collection to receive the one Host instance and to run without parallelism.
/// </summary>
[CollectionDefinition("Host", DisableParallelization = true)]
public class HostCollection : ICollectionFixture<Host>;

/// <summary>
/// Does the host's part once for every test: assets folder, loader root, master.db from master.sql, a recording ILog,
/// ConfigInitialize, the two StaticInitialize calls, the game's enemy table, and the server stand-in behind the proxy.
/// </summary>
public sealed class Host : IDisposable
{
    /// <summary>
    /// Passed to the server as --Version, which the server returns from manifest/ver.
    /// </summary>
    public const string Version = "test-9.9";
    /// <summary>
    /// Passed as --OrderNum, which the server returns in each session answer.
    /// </summary>
    public const int OrderNum = 2;
    /// <summary>
    /// A temporary folder that serves as the BepInEx root and holds every config file that
    /// Configure writes.
    /// </summary>
    public static readonly string Dir = Directory.CreateTempSubdirectory("battle-tests").FullName;
    /// <summary>
    /// Every log line as "Level: data". Tests read its last entry or search it.
    /// </summary>
    public static readonly List<string> Logged = new();
    private readonly Process _server;

    public Host()
    {
        var assets = Path.Combine(AppContext.BaseDirectory, "assets");
        DearImGuiInjection.DearImGuiInjection.AssetsFolderPath = assets;
        BepInEx.Paths.BepInExRootPath = Dir;
        // File.Delete does nothing when the file is absent. Deleting it means the script always
        // starts from an empty database.
        File.Delete(Path.Combine(assets, "master.db"));
        // With pooling off, closing the connection releases the file instead of leaving it open in
        // a pool.
        using (var db = new SqliteConnection($"Data Source={Path.Combine(assets, "master.db")};Pooling=False"))
        {
            db.Open();
            using var create = db.CreateCommand();
            create.CommandText = File.ReadAllText(Path.Combine(assets, "master.sql"));
            create.ExecuteNonQuery();
        }
        // The log is set up before the config and the static initialization, so anything they log
        // goes into Logged.
        Log.Init(new RecordingLog());
        Configure();
        AssetController.StaticInitialize();
        ApiController.StaticInitialize();
        // The game's table is keyed by EnemyId. An id that is not copied here makes Get throw, as
        // the damage test relies on.
        foreach (var enemy in MasterDataContext.Instance.EnemyParameters)
            ManagerSingleton<Elements.Data.MasterDataManager>.Instance.masterEnemyParameter[enemy.EnemyId] = new() { unit_id = enemy.UnitId };
        ManagerSingleton<Elements.Data.MasterDataManager>.Instance.masterTalentQuestEnemyParameter[900000001] = new() { unit_id = 310100 };

        // Port 0 makes the system choose a free port. The listener is stopped so that the server
        // can bind to that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var bin = new DirectoryInfo(AppContext.BaseDirectory);
        // Four folders above the test binaries, under the same configuration and framework folder
        // names, so the server must be built with the same settings.
        var server = Path.Combine(bin.Parent!.Parent!.Parent!.Parent!.FullName, "stubs", "Server", "bin", bin.Parent.Name, bin.Name, "Server.dll");
        _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{server}\" --urls http://127.0.0.1:{port} --Version {Version} --OrderNum {OrderNum}")
            { RedirectStandardOutput = true, RedirectStandardError = true })!;
        using var probe = new HttpClient(new HttpClientHandler { UseProxy = false });
        // Retries up to 100 times, 200 ms apart. The 101st failure is no longer caught by the
        // filter and ends the constructor with the error.
        for (var i = 0; ; i++)
        {
            try { probe.GetStringAsync($"http://127.0.0.1:{port}/v/manifest/ver").Wait(); break; }
            catch (AggregateException) when (i < 100) { Thread.Sleep(200); }
        }
        HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{port}");
    }

    public void Dispose()
    {
        // Kill(true) also ends processes started by the server.
        _server.Kill(true);
        _server.WaitForExit();
    }

    /// <summary>Writes a config file with the given lines under [AutoUB], [BattleStatus] and [General] and binds it.</summary>
    public static string Configure(string autoUb = "", string battleStatus = "", string general = "")
    {
        // A new file for each call, so no earlier binding shares it. Calling with no arguments
        // writes empty sections and so restores the defaults.
        var path = Path.Combine(Dir, $"{Guid.NewGuid()}.cfg");
        File.WriteAllText(path, $"[AutoUB]\n{autoUb}\n\n[BattleStatus]\n{battleStatus}\n\n[General]\n{general}\n");
        BattleConfigurations.ConfigInitialize(new BepInEx.Configuration.ConfigFile(path));
        return path;
    }

    /// <summary>Stores both configs on the server under a new session, as the mod's UI does, and starts the battle.</summary>
    public static BattleDataProcessor StartBattle(ePartyType type, long[] bosses, int[] own, int[] opponents = null, int lap = 12, int battleId = 0)
    {
        // A new session id for each battle keeps the server's stored configs from mixing between
        // tests.
        ApiController.Session.SessionId = Guid.NewGuid().ToString("N");
        ApiController.Session.Config = new ClanBattleConfig { Lap = lap };
        // ClanBattleId is assigned only when given; otherwise ClanBattleConfig's own value stays.
        if (battleId != 0) ApiController.Session.Config.ClanBattleId = battleId;
        ApiController.Session.Config.Decks[(int)type] = Deck(type, own);
        ApiController.Session.OpponentConfig = new ClanBattleConfig();
        ApiController.Session.OpponentConfig.Decks[(int)type] = Deck(type, opponents ?? []);
        // Both configs are posted before OnBattleStart, so the battle can read them from the
        // server.
        RpcManager.SaveConfig();
        RpcManager.SaveConfigOpp();
        BattleDataProcessor.OnBattleStart(7, bosses, type);
        return BattleDataProcessor.Instance;
    }

    private static Deck Deck(ePartyType type, int[] ids)
    {
        // Pads with five zeros and keeps the first five ids, so empty slots are 0 and any extra
        // ids are dropped.
        var u = ids.Concat(new int[5]).ToArray();
        return new Deck((int)type, u[0], u[1], u[2], u[3], u[4]);
    }

    /// <summary>
    /// Tests pass these in order. Sides default to 1, and 200 marks the enemy side.
    /// </summary>
    public static BattleLogData Entry(eBattleLogType type, int frame, int target, int source = 0, int kind = 0, int action = 0,
        long value1 = 0, long current = 0, int targetSide = 1, int sourceSide = 1, int value3 = 0, int duration = 0) => new()
    {
        battle_log_type = (int)type, frame = frame, target_unit_id = target, target_is_own_unit = targetSide, source_unit_id = source,
        source_is_own_unit = sourceSide, type = kind, action_id = action, value1 = value1, current_value = current, value3 = value3,
        duration = duration,
    };

    /// <summary>
    /// Each level adds a line with its name as prefix. Writing to Logged takes the lock on the
    /// list.
    /// </summary>
    private sealed class RecordingLog : ILog
    {
        private static void Add(string level, object data) { lock (Logged) Logged.Add($"{level}: {data}"); }
        public void Debug(object data) => Add("Debug", data);
        public void Error(object data) => Add("Error", data);
        public void Fatal(object data) => Add("Fatal", data);
        public void Info(object data) => Add("Info", data);
        public void Message(object data) => Add("Message", data);
        public void Warning(object data) => Add("Warning", data);
    }
}
