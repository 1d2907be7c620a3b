// The start: does the host's part (the loader, the overlay and the game) and plays one short battle.
// Usage: dotnet run --project example [config file, default BattleData.cfg]; the server is reached through http_proxy.
using Elements;
using Microsoft.Data.Sqlite;
using PrincessStudioDefinition;
using PrincessStudioDefinition.Config;
using PrincessStudioDefinition.Controllers;
using PrincessStudioDefinition.Models;
using PrincessStudioDefinition.Models.Battle;
using PrincessStudioDefinition.Models.Db;
using static PrincessStudioDefinition.BattleData;
using Kind = PrincessStudioDefinition.Models.Battle.UnitCtrl.BuffParamKind;

// Points the overlay's asset folder and the loader root at folders next to the built executable.
var assets = Path.Combine(AppContext.BaseDirectory, "assets");
DearImGuiInjection.DearImGuiInjection.AssetsFolderPath = assets;
BepInEx.Paths.BepInExRootPath = Path.Combine(AppContext.BaseDirectory, "BepInEx");
// Deleting master.db means each run rebuilds it from master.sql. File.Delete does nothing when the
// file is missing, so a first run works too.
File.Delete(Path.Combine(assets, "master.db"));
// With Pooling=False, disposing the connection closes the database file instead of keeping it open
// in the pool.
using (var db = new SqliteConnection($"Data Source={Path.Combine(assets, "master.db")};Pooling=False"))
{
    db.Open();
    using var create = db.CreateCommand();
    // The whole master.sql text runs as one command. Microsoft.Data.Sqlite executes each statement
    // in it in turn.
    create.CommandText = File.ReadAllText(Path.Combine(assets, "master.sql"));
    create.ExecuteNonQuery();
}

// The console logger is installed first, so messages from the setup calls below reach the console.
Log.Init(new ConsoleLog());
// The first command-line argument names the config file. With no argument, BattleData.cfg is used.
BattleConfigurations.ConfigInitialize(new BepInEx.Configuration.ConfigFile(args.FirstOrDefault() ?? "BattleData.cfg"));
AssetController.StaticInitialize();
ApiController.StaticInitialize();
// Copies every enemy's unit id into the game's enemy table under its enemy id. A later row with
// the same id overwrites an earlier one.
foreach (var enemy in MasterDataContext.Instance.EnemyParameters)
    ManagerSingleton<Elements.Data.MasterDataManager>.Instance.masterEnemyParameter[enemy.EnemyId] = new() { unit_id = enemy.UnitId };

const ePartyType partyType = ePartyType.ClanBattleOneWave;
const int boss = 401011401;
ApiController.Session.SessionId = "example";
Console.WriteLine($"server version: {RpcManager.GetVersion()}");
// If the first LoadConfig fails with AggregateException, a lap-12 practice config is built with a
// three-unit deck for the party type and saved to the server.
try { RpcManager.LoadConfig(); }
catch (AggregateException)
{
    ApiController.Session.Config = new ClanBattleConfig { Lap = 12 };
    ApiController.Session.Config.Decks[(int)partyType] = new Deck((int)partyType, 100101, 100201, 105701, 0, 0);
    RpcManager.SaveConfig();
    Console.WriteLine("saved a new practice config");
}
// The opponent config is handled the same way, with a one-unit deck.
try { RpcManager.LoadConfigOpp(); }
catch (AggregateException)
{
    ApiController.Session.OpponentConfig = new ClanBattleConfig();
    ApiController.Session.OpponentConfig.Decks[(int)partyType] = new Deck((int)partyType, 100201, 0, 0, 0, 0);
    RpcManager.SaveConfigOpp();
    Console.WriteLine("saved a new opponent config");
}
// Both configs are loaded again, so the session holds what the server returns. A failure here is
// not caught and ends the program.
RpcManager.LoadConfig();
RpcManager.LoadConfigOpp();
Console.WriteLine($"lap {ApiController.Session.Config.Lap}, party: " + string.Join(", ",
    ApiController.Session.Config.GetParty(partyType).Select(c => $"{c.unit_id} {c.name} Lv{c.level} R{c.promotion} ★{c.rarity}")));

// The battle is started before any event is fed to it, and Instance is read only after this call.
BattleDataProcessor.OnBattleStart(42, new long[] { boss }, partyType);
var battle = BattleDataProcessor.Instance;
// Every buff kind in each of the six panels is turned on, so the printed buff lists leave nothing
// out.
foreach (var panel in new BattleStatusBase[] { BuffBattleStatusX.Instance, BuffBattleStatusY.Instance, BuffBattleStatusZ.Instance,
             LogBattleStatusX.Instance, LogBattleStatusY.Instance, LogBattleStatusZ.Instance })
    foreach (var kind in panel.EnabledBuffs.Keys.ToList()) panel.EnabledBuffs[kind] = true;

// Entry builds one log record. source_is_own_unit is always 1. target_is_own_unit defaults to 1,
// while the boss entries pass 200.
BattleLogData Entry(eBattleLogType type, int frame, int target, int source = 0, int kind = 0, int action = 0,
    long value1 = 0, long current = 0, int targetSide = 1, int value3 = 0, int duration = 0) => new()
{
    battle_log_type = (int)type, frame = frame, target_unit_id = target, target_is_own_unit = targetSide,
    source_unit_id = source, source_is_own_unit = 1, type = kind, action_id = action, value1 = value1, current_value = current,
    value3 = value3, duration = duration,
};
// These frame-0 damage logs give the starting values: 8000 for unit 100101 and 6000000 for the
// boss.
battle.OnReceiveLog(Entry(eBattleLogType.Damage, 0, 100101, current: 8000), 0);
battle.OnReceiveLog(Entry(eBattleLogType.Damage, 0, boss, current: 6000000, targetSide: 200), 0);
battle.SetRecastTime(100101, 1001002, 2.5f);
// From here on, events are fed in rising frame order from 10 to 600, and each log passes its own
// frame as the second argument.
battle.OnReceiveLog(Entry(eBattleLogType.ChangeActionState, 10, 100101, kind: 0, value1: 1001002, current: 3), 10);
battle.OnReceiveLog(Entry(eBattleLogType.ChangeActionState, 300, 100101, kind: 3, value1: 1001001, current: 2), 300);
battle.AppendStartSkill(new UnitSkillExecData { Unitid = 100101, SkillID = 1001001, SkillName = "治愈之光",
    StartLogicalFrameCount = 300, StartRenderFrameCount = 300 });
battle.OnReceiveLog(Entry(eBattleLogType.ChangeSkillState, 300, 100101, 100101, value1: 1001001, current: 2), 300);
battle.AppendExecAction(100101, 1001001, new UnitActionExecData { ActionID = 100100101, ExecLogicalFrame = 320,
    ExecRenderFrameCount = 320, TargetNames = { "飞龙" } });
// The 20000-point hit is reported first as damage and then as a log whose current value, 5980000,
// is the boss's 6000000 minus 20000.
battle.OnReceiveDamage(boss, 100101, new PlayerDamageData(320, 320, 20000, true, 0.3f, 2f, 100100101), 100100101, 320, true, false);
battle.OnReceiveLog(Entry(eBattleLogType.Damage, 320, boss, 100101, kind: 11, action: 100100101, value1: 20000, current: 5980000, targetSide: 200, duration: -1), 320);
// The -300 DEF buff is followed at the same frame by its BufDebuf log with current 700, the value
// that OnBossDEFChange also receives at frame 360.
battle.OnBuff(boss, 100101, -1, true, -300, Kind.DEF, 7, 330);
battle.OnReceiveLog(Entry(eBattleLogType.BufDebuf, 330, boss, 100101, kind: 1002, action: 100100101, value1: -300, current: 700, targetSide: 200, value3: -1), 330);
// HASTE is turned on at frame 340 and off at 460, so the unit's state has both a start and an end.
battle.OnAbnormalStateChange(100201, new UnitAbnormalStateChangeData { Enable = true, CurrentAbnormalState = Elements.Battle.Core.eAbnormalState.HASTE }, 340, 340, false, false);
battle.OnUnitHPChange(100201, false, 7000, 350);
battle.OnBossDEFChange(700, 500, 360, true);
battle.OnBreak(boss, 600, true, 400, -1);
battle.OnReceiveLog(Entry(eBattleLogType.ShortNameOver, 400, boss, targetSide: 200), 400);
battle.OnAbnormalStateChange(100201, new UnitAbnormalStateChangeData { Enable = false, CurrentAbnormalState = Elements.Battle.Core.eAbnormalState.HASTE }, 460, 460, false, false);
// The finish call carries each unit's final HP and energy at frame 600.
battle.OnBattleFinish(new List<UnitCtrl> { new() { UnitId = 100101, Hp = 8000, Energy = 120 }, new() { UnitId = 100201, Hp = 7000, Energy = 300 } }, 600, 600);
battle.OnBattleLog("frame,unit,event\n320,100101,ub");

Console.WriteLine("-- battle log");
battle.ReceivedLogList.ForEach(l => Console.WriteLine(l.FormattedDescription));
Console.WriteLine($"-- dealt {battle.TotalDealtDamage}, critical {battle.TotalCriticalDamage}, expected {battle.TotalExpectedDamage}, enemy {battle.EnemyDes}");
Console.WriteLine("-- UB times: " + string.Join(" | ", battle.UbTimes.Select(t => string.Join(",", t))));
battle.AllUnitAbnormalStateInputDic.Values.SelectMany(v => v).ToList().ForEach(s => s.ShowDetail());
foreach (var (name, panel) in new (string, BattleStatusBase)[] { ("BuffX", BuffBattleStatusX.Instance), ("BuffY", BuffBattleStatusY.Instance),
             ("BuffZ", BuffBattleStatusZ.Instance), ("LogX", LogBattleStatusX.Instance), ("LogY", LogBattleStatusY.Instance), ("LogZ", LogBattleStatusZ.Instance) })
{
    // Panels that are a BattleStatusY are read through that type's UnitCtrls and ArenaUnitCtrls,
    // and the rest through BattleStatusBase's. In both cases UnitCtrls are listed before
    // ArenaUnitCtrls.
    var units = panel is BattleStatusY y ? y.UnitCtrls.Values.Concat(y.ArenaUnitCtrls.Values) : panel.UnitCtrls.Values.Concat(panel.ArenaUnitCtrls.Values);
    Console.WriteLine($"-- panel {name}");
    foreach (var u in units)
        Console.WriteLine($"  {u.Name.Text} HP {u.Hp.Text} TP {u.Tp.Text} {u.Status.Text} {string.Join(" ", u.BuffListFiltered)}");
}
Console.WriteLine("-- AutoUB list");
Console.WriteLine(RpcManager.GetUbList());

/// <summary>
/// An ILog that writes every message to the console, prefixed with its level in brackets.
/// </summary>
class ConsoleLog : ILog
{
    public void Debug(object data) => Console.WriteLine($"[Debug] {data}");
    public void Error(object data) => Console.WriteLine($"[Error] {data}");
    public void Fatal(object data) => Console.WriteLine($"[Fatal] {data}");
    public void Info(object data) => Console.WriteLine($"[Info] {data}");
    public void Message(object data) => Console.WriteLine($"[Message] {data}");
    public void Warning(object data) => Console.WriteLine($"[Warning] {data}");
}
