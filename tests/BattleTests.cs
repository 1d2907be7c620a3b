using Elements;
using Elements.Battle.Core;
using PrincessStudioDefinition;
using PrincessStudioDefinition.Models.Battle;
using Xunit;
using static PrincessStudioDefinition.BattleData;
using static Tests.Host;
using Kind = PrincessStudioDefinition.Models.Battle.UnitCtrl.BuffParamKind;

namespace Tests;

/// <summary>
/// The Host collection gives all tests one Host fixture and runs them one at a time, because the
/// panel singletons and the processor instance are shared.
/// </summary>
[Collection("Host")]
public class BattleTests
{
    /// <summary>
    /// An enemy id that Host's master tables hold. Panels on side Y key it as (Boss, -1).
    /// </summary>
    private const int Boss = 401011401;

    /// <summary>
    /// Sets every buff kind that already has a flag on all six panels; no new kinds are added. The
    /// keys are copied into a list first, so the dictionary is not changed while its key collection
    /// is being enumerated.
    /// </summary>
    private static void EnableAll(bool on)
    {
        foreach (var panel in new BattleStatusBase[] { BuffBattleStatusX.Instance, BuffBattleStatusY.Instance, BuffBattleStatusZ.Instance,
                     LogBattleStatusX.Instance, LogBattleStatusY.Instance, LogBattleStatusZ.Instance })
            foreach (var kind in panel.EnabledBuffs.Keys.ToList()) panel.EnabledBuffs[kind] = on;
    }

    /// <summary>
    /// Checks how each party type fills the panels: the own deck goes to X, enemies to Y, and
    /// opponents to the arena maps on Y.
    /// </summary>
    [Fact]
    public void PanelsForEachPartyType()
    {
        // 900000001 is found only in the talent-quest enemy table that Host fills. Both enemies
        // get a Y entry, with -1 as the second key member.
        StartBattle(ePartyType.TrainingArenaQuest_S1, new long[] { Boss, 900000001 }, new[] { 100101, 105701 });
        Assert.Equal(new[] { "优衣", "可可萝(公主)" }, BuffBattleStatusX.Instance.UnitCtrls.Values.Select(u => u.Name.Text));
        // The log panel is expected to key the second unit as 170101, while the buff panel lists
        // it under its deck id 105701.
        Assert.Equal(new[] { 100101, 170101 }, LogBattleStatusX.Instance.UnitCtrls.Keys);
        Assert.Equal(new[] { (Boss, -1), (900000001, -1) }, BuffBattleStatusY.Instance.UnitCtrls.Keys);
        Assert.Equal(new[] { "飞龙", "试炼魔像" }, LogBattleStatusY.Instance.UnitCtrls.Values.Select(u => u.Name.Text));

        // For ClanBattleOneWave the boss gets two more Y entries, with second key members 1 and 3,
        // each with its own name.
        StartBattle(ePartyType.ClanBattleOneWave, new long[] { Boss }, new[] { 100101 });
        Assert.Equal(new[] { (Boss, -1), (Boss, 1), (Boss, 3) }, LogBattleStatusY.Instance.UnitCtrls.Keys);
        Assert.Equal(new[] { "飞龙", "飞龙之翼", "飞龙之尾" }, BuffBattleStatusY.Instance.UnitCtrls.Values.Select(u => u.Name.Text));

        // The opponent deck is keyed by deck id in ArenaUnitCtrls on both Y panels.
        var battle = StartBattle(ePartyType.ClanBattle, new long[] { Boss }, new[] { 100101 }, new[] { 100201, 105701 });
        Assert.Equal(new[] { 100201, 105701 }, BuffBattleStatusY.Instance.ArenaUnitCtrls.Keys);
        Assert.Equal(new[] { "依里", "可可萝" }, LogBattleStatusY.Instance.ArenaUnitCtrls.Values.Select(u => u.Name.Text));
        // A damage log with target side 200 on opponent 100201, whose current value is 5000. Both
        // Y panels are expected to show current/maximum with a three-decimal ratio:
        // 5000/5000(1.000).
        battle.OnReceiveLog(Entry(eBattleLogType.Damage, 10, 100201, 100101, kind: 21, value1: 300, current: 5000, targetSide: 200), 10);
        Assert.Equal("5000/5000(1.000)", BuffBattleStatusY.Instance.ArenaUnitCtrls[100201].Hp.Text);
        Assert.Equal("5000/5000(1.000)", LogBattleStatusY.Instance.ArenaUnitCtrls[100201].Hp.Text);
        // The DEF flag is turned on so that a leftover buff would show up. It is switched off
        // again at the end, so later tests start with it disabled.
        BuffBattleStatusY.Instance.EnabledBuffs[Kind.DEF] = true;
        battle.OnBuff(600201, 100101, -1, true, -100, Kind.DEF, 7, 20);
        // DisableBuff with the same unit id 600201 and buff key 7 that OnBuff used is expected to
        // clear the arena unit's filtered list.
        BuffBattleStatusY.Instance.DisableBuff(600201, 7L);
        Assert.Empty(BuffBattleStatusY.Instance.ArenaUnitCtrls[100201].BuffListFiltered);
        BuffBattleStatusY.Instance.EnabledBuffs[Kind.DEF] = false;
    }

    /// <summary>
    /// Checks minion panel keys, the HP, TP and status texts on unit rows, and buff filtering by
    /// kind.
    /// </summary>
    [Fact]
    public void MinionPanelsAndUnitTexts()
    {
        // The minion list is read at battle start. Configure() right after restores the defaults
        // without changing the panels built here.
        Configure(battleStatus: "MinionValues = 3, 3, 7");
        var battle = StartBattle(ePartyType.ClanBattleOneWave, new long[] { Boss }, new[] { 100101 });
        Configure();
        // The duplicate 3 in the config appears only once, followed by 30, 40 and 50.
        Assert.Equal(new[] { 3, 7, 30, 40, 50 }, BuffBattleStatusZ.Instance.UnitCtrls.Keys);
        Assert.Equal(new[] { 3, 7, 30, 40, 50 }, LogBattleStatusZ.Instance.UnitCtrls.Keys);

        // Two HP points, 8000 at frame 60 and 6000 at frame 120. The text keeps 8000 as the
        // maximum: 6000/8000 = 0.750. Both points stay in the curve as (frame, hp).
        battle.OnUnitHPChange(100101, false, 8000, 60);
        battle.OnUnitHPChange(100101, false, 6000, 120);
        var unit = BuffBattleStatusX.Instance.UnitCtrls[100101];
        Assert.Equal("6000/8000(0.750)", unit.Hp.Text);
        Assert.Equal(new[] { (60.0, 8000.0), (120.0, 6000.0) }, battle.AllUnitHPDic[100101].Select(v => (v.XValue, v.YValue)));
        // TP is shown with three decimals: 12.5 becomes 12.500.
        BuffBattleStatusX.Instance.UpdateTp(100101, 12.5);
        Assert.Equal("12.500", unit.Tp.Text);
        // The countdown shown is the set frame minus the current frame: 300 − 250 = 50. At 400 it
        // is −100, so the value is not held at zero.
        BuffBattleStatusX.Instance.SetStatus(100101, 300, "祈愿");
        BuffBattleStatusX.Instance.Update(100101, 250);
        Assert.Equal("[50]祈愿", unit.Status.Text);
        BuffBattleStatusX.Instance.Update(400);
        Assert.Equal("[-100]祈愿", unit.Status.Text);
        // The log Y panel uses the same status countdown, keyed by (Boss, -1).
        LogBattleStatusY.Instance.SetStatus(Boss, 300, "祈愿");
        LogBattleStatusY.Instance.Update(250);
        Assert.Equal("[50]祈愿", LogBattleStatusY.Instance.UnitCtrls[(Boss, -1)].Status.Text);

        // Neither ATK nor DEF is enabled after Configure(), so the list is empty. Turning on DEF
        // afterwards shows only the DEF buff, so filtering is applied when the list is read, not
        // when a buff is added.
        battle.OnBuff(100101, 100201, -1, true, 100, Kind.ATK, 1, 0);
        battle.OnBuff(100101, 100201, -1, true, -100, Kind.DEF, 2, 0);
        Assert.Empty(unit.BuffListFiltered);
        BuffBattleStatusX.Instance.EnabledBuffs[Kind.DEF] = true;
        Assert.Equal("[0]依里 -100", unit.BuffListFiltered.Single().ToString());
        BuffBattleStatusX.Instance.EnabledBuffs[Kind.DEF] = false;
    }

    /// <summary>
    /// AbnormalColors must equal BuffColors with red and blue swapped, since FromArgb is given A,
    /// B, G, R.
    /// </summary>
    [Fact]
    public void AbnormalColorsMirrorBuffColors() =>
        Assert.Equal(BuffColors.Select(c => System.Drawing.Color.FromArgb(c.A, c.B, c.G, c.R)), AbnormalColors);

    /// <summary>
    /// Sends one log of each type and checks the expected line and LogType. The arguments of Entry
    /// are positional: frame, target, source, kind, action, value1, current, then target side.
    /// </summary>
    [Fact]
    public void EveryLogTypeGivesItsLine()
    {
        var battle = StartBattle(ePartyType.ClanBattleOneWave, new long[] { Boss }, new[] { 100101 });
        var cases = new (BattleLogData, string)[]
        {
            (Entry(eBattleLogType.Damage, 0, Boss, current: 6000000, targetSide: 200), "飞龙初始化HP：6000000"),
            (Entry(eBattleLogType.Damage, 30, Boss, 100101, 11, 100100201, 1000, 5999000, 200), "飞龙受到优衣的祈愿造成1000点(0/0)物理伤害(暴击)，剩余HP：5999000"),
            (Entry(eBattleLogType.Damage, 31, Boss, 100101, 22, 0, 700, 5998300, 200), "飞龙受到优衣的普通攻击造成700点(0/0)魔法伤害，剩余HP：5998300"),
            (Entry(eBattleLogType.Miss, 32, Boss, 100101, 1, 0, 0, 0, 200), "优衣Dodge：飞龙的普通攻击"),
            (Entry(eBattleLogType.AbnormalState, 33, Boss, 100101, 1, 100100201, 40, 300, 200), "飞龙受到优衣的祈愿的POISON，预计持续300帧，数值40"),
            (Entry(eBattleLogType.Heal, 34, 100201, 100101, 0, 0, 500, 7500), "依里受到优衣的治疗，回复500，当前HP：7500"),
            (Entry(eBattleLogType.BufDebuf, 35, Boss, 100101, 1002, 0, -300, 700, 200, value3: 2), "飞龙的部位2受到优衣的DEF开始，数值-300"),
            (Entry(eBattleLogType.BufDebuf, 36, Boss, 0, 2002, 0, 300, 1000, 200), "飞龙受到???的DEF结束，数值300"),
            (Entry(eBattleLogType.ChangeSkillState, 37, 100101, 100101, 0, 0, 1001001, 2), "优衣在UnionBurst状态释放UB治愈之光"),
            (Entry(eBattleLogType.GetSetEnergy, 38, 100101, 100101, 0, 0, 0, 300), "优衣通过通常使TP变为300"),
            (Entry(eBattleLogType.ClaimAdditionalAction, 39, 100101), "未知log"),
            (Entry(eBattleLogType.Supply, 40, Boss, 100101, targetSide: 200), "飞龙开始获得加算数值，来自优衣的技能普通攻击"),
            (Entry(eBattleLogType.SupplyMultiply, 41, Boss, 100101, targetSide: 200), "飞龙开始获得乘算数值，来自优衣的技能普通攻击"),
            (Entry(eBattleLogType.WaveEnd, 42, 100201, 0, 0, 0, 4000, targetSide: 200), "依里(敌方)在波次结束时HP为4000"),
            (Entry(eBattleLogType.ValueCountSum, 43, Boss, 0, 0, 0, 123456, targetSide: 200), "飞龙在波次结束时伤害量为123456"),
            (Entry(eBattleLogType.ShortNameOver, 44, Boss, targetSide: 200), "飞龙进入BREAK状态"),
        };
        foreach (var (entry, line) in cases)
        {
            battle.OnReceiveLog(entry, entry.frame);
            Assert.Equal((line, entry.battle_log_type), (battle.ReceivedLogList.Last().Description, battle.ReceivedLogList.Last().LogType));
        }
        Assert.Equal(6000000, battle.Maxhp[Boss]);
        // The damage entry starts with the remaining HP ratio formatted as a C# float, 5999000f /
        // 6000000, so the expected string is built the same way.
        Assert.Equal($"{5999000 * 1f / 6000000} 优衣的祈愿：物理伤害1000(0/0)", battle.ValChangeDatas[0].Source);
        // The value-change entry for the BufDebuf start keeps part 2 from value3. The ending entry
        // at index 4 names source 0 differently from the log line.
        Assert.Equal(("优衣DEF开始-300", 2), (battle.ValChangeDatas[3].Source, battle.ValChangeDatas[3].Part));
        Assert.Equal("领域DEF结束+300", battle.ValChangeDatas[4].Source);
        Assert.Equal("300.000", BuffBattleStatusX.Instance.UnitCtrls[100101].Tp.Text);

        // Energy type 1 and log type 15, which lies beyond the last defined member, are both
        // expected to add no line.
        var count = battle.ReceivedLogList.Count;
        battle.OnReceiveLog(Entry(eBattleLogType.GetSetEnergy, 45, 100101, kind: 1, current: 900), 45);
        battle.OnReceiveLog(Entry((eBattleLogType)15, 46, 100101), 46);
        Assert.Equal(count, battle.ReceivedLogList.Count);
        // The formatted prefix pads the two numbers to widths 4 and 5: 12 gives "  12" and 345
        // gives "  345". 9999 and 99999 fill them exactly.
        Assert.Equal("[  12/  345]x", new LogData("x", 1, 1, 12, 345).FormattedDescription);
        Assert.Equal("[9999/99999]x", new LogData("x", 1, 1, 9999, 99999).FormattedDescription);
    }

    /// <summary>
    /// Checks that a state is recorded only when it changes, and which skill names go with the
    /// changes.
    /// </summary>
    [Fact]
    public void ActionStatesRecordRealChangesOnly()
    {
        var battle = StartBattle(ePartyType.ClanBattleOneWave, new long[] { Boss }, new[] { 100101 });
        // Kind 0 is the new state, Idle. current 4 is the state the line moves to, Walk. value1 1
        // names the normal attack.
        battle.OnReceiveLog(Entry(eBattleLogType.ChangeActionState, 10, 100101, kind: 0, value1: 1, current: 4), 10);
        Assert.Equal("优衣从Idle状态切换到Walk状态，准备普通攻击", battle.ReceivedLogList.Last().Description);
        // A second Idle log at frame 20 is a repeat, so it is expected to add no change.
        battle.OnReceiveLog(Entry(eBattleLogType.ChangeActionState, 20, 100101, kind: 0), 20);
        battle.OnReceiveLog(Entry(eBattleLogType.ChangeActionState, 40, 100101, kind: 3, value1: 1001002), 40);
        Assert.EndsWith("，准备技能祈愿", battle.ReceivedLogList.Last().Description);
        // An unknown skill id gives an empty name and leaves a null entry in StateNames.
        battle.OnReceiveLog(Entry(eBattleLogType.ChangeActionState, 50, 100101, kind: 3, value1: 4242), 50);
        Assert.EndsWith("，准备技能", battle.ReceivedLogList.Last().Description);
        Assert.Null(battle.StateNames[4242]);

        // Before its first log a unit counts as Dead, so the first change is Dead→Idle at frame
        // 10. The Skill log at 50 repeats the state and is not a change.
        Assert.Equal(new[] { (ActionState.Dead, ActionState.Idle, 10), (ActionState.Idle, ActionState.Skill, 40) },
            battle.AllUnitStateChangeDic[100101].Select(s => (s.ChangStateFrom, s.ChangStateTo, s.CurrentLogicalFrameCount)));
        // Each closed interval carries the value1 of the log that closed it: 1 from frame 10 and
        // 1001002 from frame 40. The interval from 0 to 10 has type 7, Dead.
        Assert.Equal(new[] { (0, 10, 7, 1), (10, 40, 0, 1001002) },
            battle.AllUnitStateInputDic[100101].Select(s => (s.StartLogicalFrameCount, s.EndLogicalFrameCount, s.Type, s.SkillID)));
        // Kind 7 is Dead, which is where 100201 already starts, so no change is recorded.
        battle.OnReceiveLog(Entry(eBattleLogType.ChangeActionState, 60, 100201, kind: 7), 60);
        Assert.Empty(battle.AllUnitStateChangeDic[100201]);
        Assert.Equal("切换到技能状态", battle.AllUnitStateChangeDic[100101][1].GetMainDescribe());
    }

    /// <summary>
    /// Checks skill and action records, damage totals, the damage curve, and damage to an enemy id
    /// missing from the master table.
    /// </summary>
    [Fact]
    public void DamageTotalsCurveAndSkillData()
    {
        var battle = StartBattle(ePartyType.ClanBattleOneWave, new long[] { Boss }, new[] { 100101 });
        battle.AppendStartSkill(new UnitSkillExecData { Unitid = 100101, SkillID = 1001001, StartLogicalFrameCount = 100, StartRenderFrameCount = 100 });
        // The second action with the same ActionID is expected to merge its target into the
        // existing record. The lines for skill 1001002, which was never started, and for unit
        // 100201 add nothing.
        battle.AppendExecAction(100101, 1001001, new UnitActionExecData { ActionID = 100100101, ExecLogicalFrame = 110, ExecRenderFrameCount = 112, TargetNames = { "飞龙" } });
        battle.AppendExecAction(100101, 1001001, new UnitActionExecData { ActionID = 100100101, ExecLogicalFrame = 111, TargetNames = { "飞龙之翼" } });
        battle.AppendExecAction(100101, 1001002, new UnitActionExecData { ActionID = 100100201, ExecLogicalFrame = 111, TargetNames = { "飞龙" } });
        battle.AppendExecAction(100201, 1001001, new UnitActionExecData { ActionID = 100100101, ExecLogicalFrame = 111, TargetNames = { "飞龙" } });
        var skill = battle.AllUnitSkillExecDic[100101].Single();
        Assert.Equal(new[] { "飞龙", "飞龙之翼" }, skill.ActionExecDatas.Single().TargetNames);
        Assert.Equal(1, battle.AllUnitSkillExecTimeDic[100101][1001001]);

        // A critical hit of 2000 with crit multiplier 2 counts 1000 as critical damage, which is
        // 2000 − 2000/2. The expected value is 1000 × (0.7 + 0.3 × 2) = 1300.
        battle.OnReceiveDamage(Boss, 100101, new PlayerDamageData(110, 112, 2000, true, 0.3f, 2f, 100100101), 100100101, 110, true, false);
        Assert.Equal((2000L, 1000L, 1300L), (battle.TotalDealtDamage, battle.TotalCriticalDamage, battle.TotalExpectedDamage));
        Assert.Equal((110, 2000L, 1300L), (battle.ClanBattleDamageList[0].LogicalFrameCount, battle.ClanBattleDamageList[0].TotalDealtDamage, battle.ClanBattleDamageList[0].TotalExpectedDamage));
        Assert.Equal(2000, skill.ActionExecDatas.Single().PlayerDamages.Single().DealtDamage);

        // A crit rate of 1.5 counts as 1, so the expected value adds 1000 × 2 = 2000, giving 3300.
        // The damage lands in a second action record marked Additional.
        battle.OnReceiveDamage(900000001, 100101, new PlayerDamageData(120, 125, 1000, false, 1.5f, 2f, 100100101), 100100101, 120, true, false);
        Assert.Equal((3000L, 1000L, 3300L), (battle.TotalDealtDamage, battle.TotalCriticalDamage, battle.TotalExpectedDamage));
        Assert.True(skill.ActionExecDatas[1].Additional);
        // With the sixth argument false, the hit is stored for the unit (count 3), but the totals,
        // the curve and the action records stay unchanged.
        battle.OnReceiveDamage(100201, 100101, new PlayerDamageData(130, 130, 999, false, 0, 2f, 0), 5, 130, false, false);
        Assert.Equal(3, battle.PlayerUnitDamageDic[100101].Count);
        Assert.Equal((3000L, 2), (battle.TotalDealtDamage, battle.ClanBattleDamageList.Count));
        Assert.Equal(2, skill.ActionExecDatas.Count);

        // 401099999 is not in Host's enemy table. The call is expected to log an error and store
        // nothing.
        battle.OnReceiveDamage(401099999, 100101, new PlayerDamageData(140, 140, 5, false, 0, 2f, 0), 5, 140, true, false);
        Assert.Contains(Logged, l => l.StartsWith("Error: 添加角色伤害时出错！"));
        Assert.Equal(3, battle.PlayerUnitDamageDic[100101].Count);
    }

    /// <summary>
    /// Checks adding and removing buffs on the X, Y and Z panels, and the break entries.
    /// </summary>
    [Fact]
    public void BuffsOnAllThreePanels()
    {
        // MinionValues 5 gives unit 5 a row on the Z panel, which OnBuff then targets directly.
        Configure(battleStatus: "MinionValues = 5");
        var battle = StartBattle(ePartyType.TrainingArenaQuest_S2, new long[] { Boss }, new[] { 100101 });
        Configure();
        EnableAll(true);
        var (x, y, z) = (BuffBattleStatusX.Instance.UnitCtrls[100101], BuffBattleStatusY.Instance.UnitCtrls[(Boss, -1)], BuffBattleStatusZ.Instance.UnitCtrls[5]);
        battle.OnBuff(100101, 0, -1, true, 300, Kind.ATK, 11, 100);
        // The buff time is set before the buff with the same id arrives. 0.5 s is expected as 29
        // or 30 frames, allowing for float rounding, and it is shown in the brackets. Buffs with
        // no time set show [0].
        battle.SetBuffTime(12, 0.5f);
        battle.OnBuff(Boss, 100101, -1, true, -50, Kind.DEF, 12, 100);
        battle.OnBuff(5, 0, -1, true, 10, Kind.MAGIC_DEF, 13, 100);
        Assert.Equal("[0]领域 +300", x.BuffListFiltered.Single().ToString());
        Assert.Equal($"[{battle.Frames[12]}]优衣DEF -50", y.BuffListFiltered.Single().ToString());
        Assert.InRange(battle.Frames[12], 29, 30);
        Assert.Equal("[0]领域MAGIC_DEF +10", z.BuffListFiltered.Single().ToString());
        // The X and Z removals use ids 99 and 98, not 11 and 13, yet every list is expected to be
        // empty afterwards.
        battle.OnBuff(100101, 0, -1, false, 300, Kind.ATK, 99, 150);
        battle.OnBuff(Boss, 100101, -1, false, -50, Kind.DEF, 12, 150);
        battle.OnBuff(5, 0, -1, false, 10, Kind.MAGIC_DEF, 98, 150);
        Assert.Empty(x.BuffListFiltered.Concat(y.BuffListFiltered).Concat(z.BuffListFiltered));

        // A break that starts at frame 400 and ends at 468 is expected to log the exit as 468 −
        // 400 = 68 frames later. The end also removes the BREAK row from Y.
        battle.OnBreak(Boss, 600, true, 400, -1);
        Assert.Equal("[667]领域BREAK -0", y.BuffListFiltered.Single().ToString());
        battle.OnBreak(Boss, 600, false, 468, -1);
        Assert.Empty(y.BuffListFiltered);
        Assert.Equal(new[] { "进入BREAK", "68帧后退出BREAK" }, battle.ValChangeDatas.Select(v => v.Source));
        EnableAll(false);
    }

    /// <summary>
    /// Checks recast countdowns, buff and abnormal-state intervals, and changes in the boss's
    /// defence.
    /// </summary>
    [Fact]
    public void RecastStatusStatesAndDefence()
    {
        var battle = StartBattle(ePartyType.TrainingArenaQuest_S3, new long[] { Boss }, new[] { 100101 });
        var x = BuffBattleStatusX.Instance.UnitCtrls[100101];
        // A recast time set before an Idle log shows as 0.5 s × 60 = 30 frames. The timer list is
        // emptied once it has been applied.
        battle.SetRecastTime(100101, 1001002, 0.5f);
        battle.OnReceiveLog(Entry(eBattleLogType.ChangeActionState, 10, 100101, kind: 0), 10);
        Assert.Equal("[30]祈愿", x.Status.Text);
        Assert.Empty(battle.Recasttimer);
        // 1/120 s is half a frame and is expected to show as 1.
        battle.SetRecastTime(100101, 1, 1 / 120f);
        battle.OnReceiveLog(Entry(eBattleLogType.ChangeActionState, 20, 100101, kind: 0), 20);
        Assert.Equal("[1]普通攻击", x.Status.Text);
        // A recast for an unknown skill is expected to give an ERROR! line with LogType 0 instead
        // of the log's own type.
        battle.SetRecastTime(100101, 4242, 1f);
        battle.OnReceiveLog(Entry(eBattleLogType.ChangeActionState, 30, 100101, kind: 0), 30);
        Assert.Contains("ERROR!", battle.ReceivedLogList.Last().Description);
        Assert.Equal(0, battle.ReceivedLogList.Last().LogType);

        // Any kind other than 0 marks the change as a buff. Kind 1 is described as ATK.
        UnitAbnormalStateChangeData State(bool on, eAbnormalState state = eAbnormalState.NONE, int kind = 0, float value = 0) =>
            new() { Enable = on, CurrentAbnormalState = state, IsBuff = kind != 0, BuffParamKind = kind, MainValue = value };
        // Two ATK enables followed by one disable: the closed interval is the later one (200, from
        // frame 12 to 40, render 41), and the 100 entry stays open.
        battle.OnAbnormalStateChange(100101, State(true, kind: 1, value: 100), 10, 10, false, false);
        battle.OnAbnormalStateChange(100101, State(true, kind: 1, value: 200), 12, 12, false, false);
        battle.OnAbnormalStateChange(100101, State(false, kind: 1, value: 200), 40, 41, false, false);
        // With the last argument true, the state is filed under 600101 rather than 100101. The
        // second enable at frame 30 becomes the interval's start.
        battle.OnAbnormalStateChange(100101, State(true, eAbnormalState.POISON), 20, 20, false, true);
        battle.OnAbnormalStateChange(100101, State(true, eAbnormalState.POISON), 30, 30, false, true);
        battle.OnAbnormalStateChange(100101, State(false, eAbnormalState.POISON), 60, 60, false, true);
        // Buff kind 14, an enable with no state and no kind, and a disable of a STUN that was
        // never enabled are all expected to leave both maps unchanged.
        battle.OnAbnormalStateChange(100101, State(true, kind: 14, value: 1), 61, 61, false, false);
        battle.OnAbnormalStateChange(100101, State(true), 62, 62, false, false);
        battle.OnAbnormalStateChange(100101, State(false, eAbnormalState.STUN), 63, 63, false, false);
        var closed = battle.AllUnitAbnormalStateInputDic[100101].Single();
        Assert.Equal(("ATK 200", 12, 40, 41, true), (closed.GetDescription(), closed.StartLogicalFrameCount, closed.EndLogicalFrameCount, closed.EndRenderFrameCount, closed.IsFinish));
        Assert.Equal("ATK 100", battle.AllUnitAbnormalStateDic[100101].Single().GetDescription());
        var poison = battle.AllUnitAbnormalStateInputDic[600101].Single();
        Assert.Equal(("POISON", 30), (poison.GetDescription(), poison.StartLogicalFrameCount));
        // 30 frames from 30 to 60 are reported as 0.5 s through the Message level of the log.
        poison.ShowDetail();
        Assert.Equal("Message: POISON 0.5s", Logged.Last());

        // A point is added when the defence value changes, when the fifth argument changes the
        // index, or when the last argument is true. The repeat of 500 at frame 120 is dropped.
        // Magic defence stays at 400 throughout and gets 3 points.
        battle.OnBossDEFChange(500, 400, 60, true);
        battle.OnBossDEFChange(500, 400, 120, true);
        battle.OnBossDEFChange(450, 400, 180, true);
        battle.OnBossDEFChange(450, 400, 240, true, 1);
        battle.OnBossDEFChange(450, 400, 300, true, 0, true);
        Assert.Equal(new[] { (0, 60.0, 500.0), (0, 180, 450), (1, 240, 450), (0, 300, 450) }, battle.BossDefChangeDic.Select(v => (v.Index, v.XValue, v.YValue)));
        Assert.Equal(3, battle.BossMgcDefChangeDic.Count);
    }

    [Fact]
    public void FinishClosesStatesLinksSkillsAndReadsTheSession()
    {
        var battle = StartBattle(ePartyType.ClanBattleOneWave, new long[] { Boss }, new[] { 100101, 100201 });
        battle.OnReceiveLog(Entry(eBattleLogType.ChangeActionState, 10, 100101, kind: 0, value1: 1001001), 10);
        battle.AppendStartSkill(new UnitSkillExecData { Unitid = 100101, SkillID = 1001001, StartRenderFrameCount = 100 });
        battle.OnReceiveLog(Entry(eBattleLogType.ChangeActionState, 100, 100101, kind: 2), 100);
        battle.OnAbnormalStateChange(100101, new() { Enable = true, CurrentAbnormalState = eAbnormalState.HASTE }, 50, 50, false, false);
        // Four UB logs, given as (unit, logical frame, render frame). UbTimes adds one hundredth
        // of (render − logical) to the logical frame: 1200 + 2/100 = 1200.02. UbTimesReal keeps
        // the render frames.
        foreach (var (unit, logical, render) in new[] { (100101, 1200, 1200), (100201, 1200, 1202), (100201, 1200, 1201), (100101, 1300, 1300) })
            battle.OnReceiveLog(Entry(eBattleLogType.ChangeSkillState, render, unit, unit, value1: 1001001, current: 2), logical);
        // Finishing at logical frame 1500 and render frame 1510 closes the open UnionBurst state
        // and the HASTE state at those frames. The HP of 200 becomes 100201's maximum.
        battle.OnBattleFinish(new() { new() { UnitId = 100101, Hp = 100, Energy = 10 }, new() { UnitId = 100201, Hp = 200 } }, 1500, 1510);
        battle.OnBattleLog("a,b\n1,2");

        var inputs = battle.AllUnitStateInputDic[100101];
        Assert.Equal((ActionState.UnionBurst, 1500), ((ActionState)inputs.Last().Type, inputs.Last().EndLogicalFrameCount));
        // Only the Idle interval from frame 10 to 100 is expected to be linked to the skill
        // started at render frame 100.
        Assert.Equal((0, 1001001, 0), (inputs[0].SkillData.SkillID, inputs[1].SkillData.SkillID, inputs[2].SkillData.SkillID));
        var haste = battle.AllUnitAbnormalStateInputDic[100101].Single();
        Assert.Equal((1500, 1510, true), (haste.EndLogicalFrameCount, haste.EndRenderFrameCount, haste.IsFinish));
        Assert.Single(battle.AllUnitAbnormalStateDic[100101]);
        // C2 is the description expected from lap 12 and Host's OrderNum 2, which the session call
        // returns.
        Assert.Equal("C2", battle.EnemyDes);
        Assert.Equal(new[] { 100101 }, battle.PlayerIds);
        // UbTimes has one list per deck slot, five in all, with empty lists for the three unused
        // slots.
        Assert.Equal(new List<List<float>> { new() { 1200f, 1300f }, new() { 1200.02f, 1200.01f }, new(), new(), new() }, battle.UbTimes);
        Assert.Equal(new[] { 1202f, 1201f }, battle.UbTimesReal[1]);
        Assert.Equal("200/200(1.000)", BuffBattleStatusX.Instance.UnitCtrls[100201].Hp.Text);
        Assert.Equal("a,b\n1,2", battle.CsvLog);
        Assert.False(battle.InBattle);

        // With ClanBattleId 1000, finishing is expected to log an error and leave the description
        // and the UB lists empty.
        var lost = StartBattle(ePartyType.ClanBattleOneWave, new long[] { Boss }, new[] { 100101 }, battleId: 1000);
        lost.OnBattleFinish(new() { new() { UnitId = 100101 } }, 100, 100);
        Assert.Contains("Error: 结束战斗时出错！", Logged.Last());
        Assert.Equal(("", 0), (lost.EnemyDes, lost.UbTimes.Count));
    }
}
