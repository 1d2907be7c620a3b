/*
 * Holds the state of one recorded battle and turns raw battle log entries into readable
 * descriptions, chart samples and per-unit state timelines. Parse is the central path: it maps one
 * log entry to a LogData description, caches skill and unit names, and records HP, buff and TP
 * samples through OnValChange and OnUnitTPChange, which fan each sample out to lazily created
 * singleton status objects. UpdateNextCastTime feeds the three buff status objects a recast end
 * frame, consuming one Recasttimer entry per call. The two Y status classes keep a table keyed by
 * unit and part, but in clan battles they forward to the base class's arena table instead, using
 * unit ids shifted back down by 500000.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PrincessStudioDefinition.Models;
using PrincessStudioDefinition.Models.Battle;
using PrincessStudioDefinition.Models.Db;
using PrincessStudioDefinition.Utility;
using ePartyType = Elements.ePartyType;

namespace PrincessStudioDefinition;

public class BattleData
{
    /// <summary>
    /// Display labels for battle states, kept in the same order as the state values they are shown
    /// for.
    /// </summary>
    public static readonly string[] StateLabels = 
        {"等待","普攻","UB","技能","走路","无法行动","召唤","死亡","开局","失败","???"};

    /// <summary>
    /// Each entry is alpha first, then red, green and blue; the last five entries all use the same
    /// yellow.
    /// </summary>
    public static readonly Color[] StateColors =
    {
        Color.FromArgb(0x91, 0xB2, 0xb2, 0xb2), //shadow
        Color.FromArgb(0x9D, 255, 0x86, 0x86), //red
        Color.FromArgb(0xff, 255, 0xAD, 0x5F), //orange
        Color.FromArgb(0x86, 0x97, 0xA8, 255), //blue
        Color.FromArgb(0x94, 0xbe, 0xbe, 0xbe), //gray
        Color.FromArgb(0xA3, 0xB9, 0x78, 0x64), //brown
        Color.FromArgb(0xA1, 0xB8, 0xA7, 255), //purple
        Color.FromArgb(0x8B, 0x87, 0x87, 0x87), //black
        Color.FromArgb(0xA1, 0xAC, 255, 0xA7), //green
        Color.FromArgb(0xA1, 255, 0xF3, 0xA7), //yellow
        Color.FromArgb(0xA1, 255, 0xF3, 0xA7), //yellow
        Color.FromArgb(0xA1, 255, 0xF3, 0xA7), //yellow
        Color.FromArgb(0xA1, 255, 0xF3, 0xA7), //yellow
        Color.FromArgb(0xA1, 255, 0xF3, 0xA7), //yellow
    };
    /// <summary>
    /// AbnormalColors below repeats this table index for index with the red and blue channels
    /// swapped and the same alpha, so a buff and its abnormal counterpart share brightness and
    /// opacity but differ in hue.
    /// </summary>
    public static readonly Color[] BuffColors =
    {
        Color.FromArgb(0xB3, 255, 0x72, 0x1C),
        Color.FromArgb(0xB7, 255, 0xB4, 0x1C),
        Color.FromArgb(0xB7, 255, 0x90, 0x45),
        
        Color.FromArgb(0xBA, 235, 0x42, 255),
        Color.FromArgb(0xB5, 235, 0x53, 255),
        
        Color.FromArgb(255, 156, 156, 156),
        
        Color.FromArgb(0xB8, 255, 0x2D, 0x2D),
        Color.FromArgb(0xB5, 255, 0x2D, 182),
        Color.FromArgb(0xBE, 0x2D, 255, 0xF5),
        Color.FromArgb(0xBC, 0x00, 0xFF, 0x57),
        Color.FromArgb(0xBE, 0x8F, 0xFF, 0x25),
        Color.FromArgb(0xB1, 255, 0x34, 0x00),
        Color.FromArgb(0xBA, 255, 0x00, 0x8C),
        Color.FromArgb(0x56, 0x33, 0x00, 0xFF),
    };
    /// <summary>
    /// Entry i is BuffColors[i] with red and blue exchanged, for example BuffColors[0] (255, 0x72,
    /// 0x1C) becomes (28, 114, 255) here; the gray entry is identical in both tables.
    /// </summary>
    public static readonly Color[] AbnormalColors =
    {
        Color.FromArgb(0xB3, 28, 114, 255),
        Color.FromArgb(0xB7, 28, 180, 255),
        Color.FromArgb(0xB7, 69, 144, 255),
        
        Color.FromArgb(0xBA, 255, 66, 235),
        Color.FromArgb(0xB5, 255, 83, 235),
        
        Color.FromArgb(255, 156, 156, 156),
        
        Color.FromArgb(0xB8, 45, 45, 255),
        Color.FromArgb(0xB5, 182, 45, 255),
        Color.FromArgb(0xBE, 245, 255, 45),
        Color.FromArgb(0xBC, 87, 255, 0),
        Color.FromArgb(0xBE, 37, 255, 143),
        Color.FromArgb(0xB1, 0, 52, 255),
        Color.FromArgb(0xBA, 140, 0, 255),
        Color.FromArgb(0x56, 255, 0, 51),
    };

    /// <summary>
    /// Set once when the object is constructed, in UTC.
    /// </summary>
    public DateTime Timestamp { get; set; } = DateTime.UtcNow;
    public int RandomSeed { get; set; } = default;
    public bool InBattle { get; protected set; } = default;
    public int EnemyUnitid { get; set; }
    /// <summary>
    /// Total battle length in seconds; it matches the 5400 frames used by LimitTime at 60 frames
    /// per second.
    /// </summary>
    public float BattleTotalTime { get; } = 90f;
    public int LogicalFrameCount { get; set; }
    /// <summary>
    /// Remaining seconds, derived from the logical frame counter at 60 frames per second; for
    /// example 1800 elapsed frames give (5400 - 1800) / 60 = 60 seconds left.
    /// </summary>
    public float LimitTime => (5400 - LogicalFrameCount) / 60f;
    public long TotalDealtDamage { get; set; }
    public long TotalCriticalDamage { get; set; }
    public long TotalExpectedDamage { get; set; }
    public List<ValueChangeData> BossDefChangeDic { get; set; } = new();
    public List<ValueChangeData> BossMgcDefChangeDic { get; set; } = new();
    public Dictionary<int, List<PlayerDamageData>> PlayerUnitDamageDic { get; set; } = new();
    public Dictionary<int, List<UnitSkillExecData>> AllUnitSkillExecDic { get; set; } = new();
    public ePartyType PartyType { get; set; }
    public List<DamageGetData> ClanBattleDamageList { get; set; } = new();
    public string CsvLog { get; set; } = string.Empty;
    public Dictionary<int, List<UnitAbnormalStateChangeData>> AllUnitAbnormalStateDic { get; set; } = new();
    public Dictionary<int, List<UnitAbnormalStateChangeData>> AllUnitAbnormalStateInputDic { get; set; } = new();
    public bool ScrollToBottom { get; set; }
    
    public List<LogData> ReceivedLogList { get; set; } = new();
    /// <summary>
    /// Maximum HP per unit, written by Parse when a Damage entry arrives at render frame 0 and read
    /// afterwards to express current HP as a ratio; a unit with no entry here gets an empty ratio.
    /// </summary>
    public Dictionary<int, long> Maxhp { get; set; } = new();
    public List<ValChangeData> ValChangeDatas { get; set; } = new();
    public Dictionary<int, List<ValueChangeData>> AllUnitTPDic { get; set; } = new();
    public Dictionary<int, List<ValueChangeData>> AllUnitHPDic { get; set; } = new();
    /// <summary>
    /// Per unit, a pair of recast length in frames and the skill id it belongs to;
    /// UpdateNextCastTime reads one pair and then removes it.
    /// </summary>
    public Dictionary<int, (int, int)> Recasttimer { get; set; } = new();
    public Dictionary<int, List<UnitStateChangeData>> AllUnitStateChangeDic { get; set; } = new();
    /// <summary>
    /// Last known state record per unit; Parse compares each new ChangeActionState entry against it
    /// so that repeated states produce no new timeline record.
    /// </summary>
    public Dictionary<int, UnitStateChangeData> AllUnitLastStateDic { get; set; } = new();
    /// <summary>
    /// Per unit, spans of time spent in one state, built from the previous state record and the
    /// frame of the next change.
    /// </summary>
    public Dictionary<int, List<UnitStateInputData>> AllUnitStateInputDic { get; set; } = new();

    public List<int> PlayerIds { get; set; } = new();
    public string EnemyDes { get; set; } = "";
    public List<List<float>> UbTimes { get; set; } = new();
    public List<List<float>> UbTimesReal { get; set; } = new();
    public Dictionary<int, Dictionary<int, int>> AllUnitSkillExecTimeDic { get; set; } = new();
    public Dictionary<int, int> Frames { get; set; } = new();

    public CharacterProto[] Characters { get; set; } = Array.Empty<CharacterProto>();
    
    public CharacterProto[] Deck { get; set; } = Array.Empty<CharacterProto>();

    public Dictionary<int, string> TargetUnitNames { get; set; } = new();
    public Dictionary<int, string> SourceUnitNames { get; set; } = new();
    public Dictionary<int, string> SkillNames { get; set; } = new();
    /// <summary>
    /// Cache from a skill id to its name; the key is long because it takes a log value directly,
    /// and it may hold null when no matching skill exists.
    /// </summary>
    public Dictionary<long, string> StateNames { get; set; } = new();
    public Dictionary<int, string> BuffSourceUnitNames { get; set; } = new();
    public Dictionary<int, long> ReceivedDamageTargetUnitIds { get; set; } = new();
    public Dictionary<int, string> SourceOwnerUnitIds { get; set; } = new();
    public Dictionary<int, SkillAction> ActionIds { get; set; } = new();
    public Dictionary<int, string> TargetOwnerUnitIds { get; set; } = new();
    public Dictionary<int, string> RecastTimerSkillMessages { get; set; } = new();   

    /// <summary>
    /// Lazily created on the first read of Instance and reused afterwards, so every caller shares
    /// one object per class.
    /// </summary>
    public class BuffBattleStatusX : BattleStatusBase
    {
        private static BuffBattleStatusX instance = null;
        public static BuffBattleStatusX Instance { get { return instance is null ? instance = new BuffBattleStatusX() : instance; } }
    }
    
    /// <summary>
    /// Derives from BattleStatusY, so buff data sent here is routed by unit and part rather than by
    /// unit alone.
    /// </summary>
    public class BuffBattleStatusY : BattleStatusY
    {
        private static BuffBattleStatusY instance = null;
        public static BuffBattleStatusY Instance { get { return instance is null ? instance = new BuffBattleStatusY() : instance; } }
    }
    
    public class BuffBattleStatusZ : BattleStatusBase
    {
        private static BuffBattleStatusZ instance = null;
        public static BuffBattleStatusZ Instance { get { return instance is null ? instance = new BuffBattleStatusZ() : instance; } }
    }
    
    public class LogBattleStatusX : BattleStatusBase
    {
        private static LogBattleStatusX instance = null;
        public static LogBattleStatusX Instance { get { return instance is null ? instance = new LogBattleStatusX() : instance; } }
    }
    
    /// <summary>
    /// The log-side counterpart of BuffBattleStatusY; OnValChange and OnUnitTPChange feed it, and a
    /// ValChangeData's Part decides which entry receives a buff.
    /// </summary>
    public class LogBattleStatusY : BattleStatusY
    {
        private static LogBattleStatusY instance = null;
        public static LogBattleStatusY Instance { get { return instance is null ? instance = new LogBattleStatusY() : instance; } }
    }
    
    public class LogBattleStatusZ : BattleStatusBase
    {
        private static LogBattleStatusZ instance = null;
        public static LogBattleStatusZ Instance { get { return instance is null ? instance = new LogBattleStatusZ() : instance; } }
    }

    /// <summary>
    /// Keeps one UnitStatus per (unit, part) pair, where part -1 stands for the unit itself and 1
    /// to 4 for child parts of a multi-part enemy; in clan battles every method routes to
    /// ArenaUnitCtrls instead.
    /// </summary>
    public class BattleStatusY : BattleStatusBase
    {
        public Dictionary<(int, int), UnitStatus> UnitCtrls { get; private set; } = new();

        /// <summary>
        /// Rebuilds the table for a single enemy: the enemy itself under part -1, plus one entry
        /// for each non-zero child id found in its EnemyMParts row.
        /// </summary>
        public void SetUnitId(int boss)
        {
            // Clearing first lets the method be called again for a new enemy without
            // Dictionary.Add throwing on keys left from the previous one.
            UnitCtrls.Clear();
            // FirstOrDefault returns null when the enemy has no parts row, in which case only the
            // main entry below is added.
            var enemyMParts = MasterDataContext.Instance.EnemyMParts.FirstOrDefault(e => e.EnemyId == boss);
            // The main entry is keyed with part -1, the key that UpdateTp, UpdateHp, SetStatus,
            // Update and the two-argument DisableBuff look up.
            UnitCtrls.Add((boss, -1), new UnitStatus(EnabledBuffs).SetUnitId(boss));
            if (!(enemyMParts is null))
                foreach (var (part, child, u) in new[]
                {
                    (1, enemyMParts.ChildEnemyParameter1, new UnitStatus(EnabledBuffs)),
                    (2, enemyMParts.ChildEnemyParameter2, new UnitStatus(EnabledBuffs)),
                    (3, enemyMParts.ChildEnemyParameter3, new UnitStatus(EnabledBuffs)),
                    (4, enemyMParts.ChildEnemyParameter4, new UnitStatus(EnabledBuffs)),
                })
                    if (child != 0)
                    {
                        // Parts whose child id is 0 get no entry, so buffs aimed at that part
                        // number are silently ignored later.
                        UnitCtrls.Add((boss, part), u.SetUnitId((int)child));
                    }
        }
        
        /// <summary>
        /// Registers each deck unit under part -1; a unit id appearing twice in decks makes
        /// Dictionary.Add throw.
        /// </summary>
        public void SetUnitId(int[] decks)
        {
            // In ClanBattle the opponents are read from ArenaUnitCtrls, which the base method fills.
            if (BattleDataProcessor.Instance.PartyType == ePartyType.ClanBattle) { base.SetUnitId(decks); return; }
            UnitCtrls.Clear();
            for (var i = 0; i < decks.Length; i++)
            {
                // Each UnitStatus is built over the same EnabledBuffs from the base class before
                // its unit id is set.
                UnitCtrls.Add((decks[i], -1), new UnitStatus(EnabledBuffs).SetUnitId(decks[i]));
            }
        }

        /// <summary>
        /// Outside clan battles the buff goes to the exact (unit, part) entry; in clan battles the
        /// part is ignored and the unit id is shifted down by 500000, undoing the offset Parse
        /// adds, so 600101 is looked up as 100101. Unknown keys are skipped without error.
        /// </summary>
        public override void EnableBuff(BuffData data)
        {
            if(BattleDataProcessor.Instance.PartyType != ePartyType.ClanBattle)
            {
                if (UnitCtrls.ContainsKey((data.Unit, data.Part)))
                    UnitCtrls[(data.Unit, data.Part)].AddBuff(data);
            }
            else
            {
                // ContainsKey guards the indexer so a missing unit does not throw
                // KeyNotFoundException.
                if (ArenaUnitCtrls.ContainsKey(data.Unit - 500000))
                    ArenaUnitCtrls[data.Unit - 500000].AddBuff(data);
            }
        }

        /// <summary>
        /// TP always targets the whole unit, part -1, never a child part.
        /// </summary>
        public override void UpdateTp(int unit, double tp)
        {
            if(BattleDataProcessor.Instance.PartyType != ePartyType.ClanBattle)
            {
                if (UnitCtrls.ContainsKey((unit, -1)))
                    UnitCtrls[(unit, -1)].UpdateTp(tp);
            }
            else
            {
                if (ArenaUnitCtrls.ContainsKey(unit - 500000))
                    ArenaUnitCtrls[unit - 500000].UpdateTp(tp);
            }
        }
        
        /// <summary>
        /// Same routing as UpdateTp: part -1 outside clan battles, the unit id minus 500000 in clan
        /// battles, and nothing happens for an unknown unit.
        /// </summary>
        public override void UpdateHp(int unit, int hp)
        {
            if(BattleDataProcessor.Instance.PartyType != ePartyType.ClanBattle)
            {
                if (UnitCtrls.ContainsKey((unit, -1)))
                    UnitCtrls[(unit, -1)].UpdateHp(hp);
            }
            else
            {
                if (ArenaUnitCtrls.ContainsKey(unit - 500000))
                    ArenaUnitCtrls[unit - 500000].UpdateHp(hp);
            }
        }

        /// <summary>
        /// Overload that removes a buff from a specific part; in clan battles the part argument is
        /// ignored.
        /// </summary>
        public void DisableBuff(int unit, int part, long hashcode)
        {
            if(BattleDataProcessor.Instance.PartyType != ePartyType.ClanBattle)
            {
                if (UnitCtrls.ContainsKey((unit, part)))
                    UnitCtrls[(unit, part)].RemoveBuff(hashcode);
            }
            else
            {
                if (ArenaUnitCtrls.ContainsKey(unit - 500000))
                    ArenaUnitCtrls[unit - 500000].RemoveBuff(hashcode);
            }
        }
        /// <summary>
        /// Removes a buff by its hash code from the unit's part -1 entry only, so buffs stored
        /// under child parts are not affected by this overload.
        /// </summary>
        public override void DisableBuff(int unit,long hashcode)
        {
            if(BattleDataProcessor.Instance.PartyType != ePartyType.ClanBattle)
            {
                if (UnitCtrls.ContainsKey((unit, -1)))
                    UnitCtrls[(unit, -1)].RemoveBuff(hashcode);
            }
            else
            {
                if (ArenaUnitCtrls.ContainsKey(unit - 500000))
                    ArenaUnitCtrls[unit - 500000].RemoveBuff(hashcode);
            }
        }

        /// <summary>
        /// endat is an absolute logical frame; UpdateNextCastTime passes the recast length plus the
        /// current frame.
        /// </summary>
        public override void SetStatus(int unit, int endat, string msg)
        {
            if(BattleDataProcessor.Instance.PartyType != ePartyType.ClanBattle)
            {
                if (UnitCtrls.ContainsKey((unit, -1)))
                    UnitCtrls[(unit, -1)].SetStatus(endat, msg);
            }
            else
            {
                if (ArenaUnitCtrls.ContainsKey(unit - 500000))
                    ArenaUnitCtrls[unit - 500000].SetStatus(endat, msg);
            }
        }

        /// <summary>
        /// Forwards the current logical frame to one unit; UpdateNextCastTime calls this right
        /// after SetStatus.
        /// </summary>
        public override void Update(int unit, int logicalFrameCount)
        {
            if(BattleDataProcessor.Instance.PartyType != ePartyType.ClanBattle)
            {
                if (UnitCtrls.ContainsKey((unit, -1)))
                    UnitCtrls[(unit, -1)].Update(logicalFrameCount);
            }
            else
            {
                if (ArenaUnitCtrls.ContainsKey(unit - 500000))
                    ArenaUnitCtrls[unit - 500000].Update(logicalFrameCount);
            }
        }
    }

    /// <summary>
    /// Builds one LogData from a raw entry: normalises unit ids, resolves and caches names, writes
    /// a localized description for the entry's log type and, for some types, records chart samples,
    /// TP values or state changes as side effects.
    /// </summary>
    protected LogData Parse(Elements.BattleLogData logData, int logicalFrameCount)
    {
        // These locals are declared before the try so the catch block and the final return can
        // still use whatever was set before a failure.
        var description = "";
        var stateLabelIndex = 0;
        var targetUnit = 0;
        var sourceUnit = 0;
        var actionId = 0;
        var renderFrameCount = 0;
        try
        {
            var type = (Elements.eBattleLogType)logData.battle_log_type;
            var kind = logData.type;
            // A unit whose ownership flag is 200 or more and whose id is below 1000000 is shifted
            // up by 500000, for example 100101 becomes 600101; ids of 1000000 and above are kept
            // as they are.
            targetUnit = 
                logData.target_is_own_unit >= 200 &&
                logData.target_unit_id< 1000000 ? logData.target_unit_id + 500000 : logData.target_unit_id;
            sourceUnit = 
                logData.source_is_own_unit >= 200 && 
                logData.source_unit_id< 1000000 ? logData.source_unit_id + 500000 : logData.source_unit_id;
            actionId = logData.action_id;
            renderFrameCount = logData.frame;
            var value1 = logData.value1;
            var value2 = logData.value2;
            var value3 = logData.value3;
            var duration = logData.duration;
            var currentValue = logData.current_value;

            // The log type number is used directly as the label index; the catch block resets it
            // to 0.
            stateLabelIndex = (int)type;
            description = "";

            string skillName;
            // Skill names are cached by actionId / 100, so action ids that differ only in their
            // last two digits share one name, for example 12345678 and 12345699 both use key
            // 123456.
            if (!SkillNames.TryGetValue(actionId / 100, out skillName))
            {
                // SingleOrDefault throws if two rows share the id; that exception lands in the
                // catch below and turns the entry into an error description.
                var skillData = MasterDataContext.Instance.SkillData.SingleOrDefault(s => s.SkillId == actionId / 100);
                if (skillData is not null)
                {
                    SkillNames.TryAdd(actionId / 100, skillData.Name);
                    skillName = skillData.Name;
                }
                else
                {
                    // An id with no skill row is cached as the localized normal attack name, so
                    // the master data is searched only once per id.
                    SkillNames.TryAdd(actionId / 100, "normal_attack".GetLocalizedValue());
                    skillName = "normal_attack".GetLocalizedValue();
                }
            }

            if (!TargetUnitNames.TryGetValue(targetUnit, out var targetUnitName))
            {
                // Only ids above 600000 and below 1000000 are treated as shifted: 600101 is looked
                // up as 100101 with the enemy suffix appended, while an id such as 550000 is
                // looked up as is.
                targetUnitName = targetUnit > 600000 && targetUnit < 1000000
                    ? Utils.CacheSearchName(targetUnit - 500000) + "parenthesized_enemy".GetLocalizedValue()
                    : Utils.CacheSearchName(targetUnit);
                TargetUnitNames.TryAdd(targetUnit, targetUnitName);
            }
            if (!SourceUnitNames.TryGetValue(sourceUnit, out var sourceUnitName))
            {
                sourceUnitName = sourceUnit > 600000 && sourceUnit < 1000000 
                    ? Utils.CacheSearchName(sourceUnit - 500000) + "parenthesized_enemy".GetLocalizedValue() 
                    : Utils.CacheSearchName(sourceUnit);
                SourceUnitNames.TryAdd(sourceUnit, sourceUnitName);
            }

            switch (type)
            {
                case Elements.eBattleLogType.Miss:
                    // description is still empty here, so this starts the text with the source
                    // name and the miss kind.
                    description = description + sourceUnitName + ((Elements.eMissLogType)kind).GetDescription();

                    if (!string.IsNullOrEmpty(targetUnitName)) 
                        description = string.Format("text_source_semicolon_target_name".GetLocalizedValue(), description, targetUnitName);
                    if (!string.IsNullOrEmpty(skillName)) 
                        description = string.Format("text_of_skill_name".GetLocalizedValue(), description, skillName);
                    if (value1 > 0) 
                        description = string.Format("text_value_value".GetLocalizedValue(), description, value1);
                    //パラメータ回収
                    if (sourceUnit > 0 && AllUnitSkillExecDic.ContainsKey(sourceUnit))
                    {
                        // Picks the last execution of the source unit in list order that started
                        // strictly before this entry's render frame.
                        var skillExec = AllUnitSkillExecDic[sourceUnit].FindLast(a => a.StartRenderFrameCount < logData.frame);
                        if (skillExec is not null)
                        {
                            // Only action records executed on exactly this render frame receive
                            // the miss text, so several actions landing on that frame are all
                            // marked.
                            foreach (var actionData in
                                     skillExec.ActionExecDatas.FindAll(a => a.ExecRenderFrameCount == logData.frame))
                            {
                                actionData.Describe += ((Elements.eMissLogType)logData.type).GetDescription();
                            }
                        }
                    }

                    break;
                case Elements.eBattleLogType.Damage:
                    // An entry at render frame 0 is taken as the starting HP, not as damage, and
                    // becomes the unit's maximum HP.
                    if (renderFrameCount == 0)
                    {
                        //initialize
                        Maxhp[targetUnit] = currentValue;
                        description = string.Format("text_target_name_initialize_HP_semicolon_current_value".GetLocalizedValue(), description, targetUnitName, currentValue);
                    }
                    else
                    {
                        // The kind code encodes both damage type and critical: last digit 1 means
                        // physical, anything else magical, and a value below 20 adds the critical
                        // marker; kind 11 is physical critical, kind 22 is magical and not
                        // critical.
                        var damageType = "magical_damage".GetLocalizedValue();
                        if (kind%10 == 1) damageType = "physical_damage".GetLocalizedValue(); 
                        if (kind<20) damageType += "parenthesized_critical".GetLocalizedValue();

                        description = string.Format("text_target_name_by".GetLocalizedValue(), description, targetUnitName);
                        if (!string.IsNullOrEmpty(sourceUnitName)) 
                            description += sourceUnitName;
                        if (!string.IsNullOrEmpty(skillName)) 
                            description = string.Format("text_of_skill_name".GetLocalizedValue(), description, skillName);
                        description = string.Format(
                            "text_value_pts_value2_value3_text4_remain_HP_current_value".GetLocalizedValue(),
                            description, value1, value2, value3, damageType, currentValue);

                        //--other temp
                        BattleDataProcessor.Instance.OnUnitHPChange(targetUnit, false, (int)logData.current_value);

                        //グラフ用データ
                        var addv = new ValChangeData();
                        // The first argument is current HP over maximum HP, for example 3000 of
                        // 12000 gives 0.25; it is empty when no maximum was recorded at frame 0.
                        addv.Source = string.Format(
                            "test1_source_name_skill_name_test2_value_value2_value3".GetLocalizedValue(),
                            (Maxhp.TryGetValue(targetUnit, out var mhp) ? (currentValue * 1f / mhp).ToString() : ""), sourceUnitName, skillName,
                            (kind%10)==1 ? "物理伤害".GetLocalizedValue() : "魔法伤害".GetLocalizedValue(), value1, value2, value3);
                        addv.BuffParam = UnitCtrl.BuffParamKind.HP;
                        // The sample takes its frame from the LogicalFrameCount property, not from
                        // the logicalFrameCount argument of Parse.
                        addv.LogicalFrameCount = LogicalFrameCount;
                        addv.Unit = targetUnit;
                        addv.Val = (int)currentValue;
                        // For damage the part comes from duration. Buff entries take it from
                        // value3.
                        addv.Part = duration;
                        OnValChange(addv);
                    }

                    break;
                case Elements.eBattleLogType.AbnormalState:
                    // The kind code is read as an abnormal state value and turned into its
                    // description text.
                    var statusType = ((Elements.Battle.Core.eAbnormalState)kind).GetDescription();
                    description = string.Format("text_target_name_by".GetLocalizedValue(), description, targetUnitName);
                    if (!string.IsNullOrEmpty(sourceUnitName)) 
                        description += sourceUnitName;
                    if (!string.IsNullOrEmpty(skillName)) 
                        description = string.Format("text_of_skill_name".GetLocalizedValue(), description, skillName);
                    description = string.Format("text_AbnormalState_description_EstimatedProlong_current_value_frame_value_value".GetLocalizedValue(),
                        description, statusType, currentValue, value1);
                    break;
                case Elements.eBattleLogType.Heal:
                    description = string.Format("text_target_name_by".GetLocalizedValue(), description, targetUnitName);
                    if (!string.IsNullOrEmpty(sourceUnitName)) 
                        description += sourceUnitName;
                    // Unlike Damage, the heal description omits the skill name, though the chart
                    // sample below includes it.
                    description = string.Format("text_heal_healedAmount_value_current_HP_current_value".GetLocalizedValue(), description, value1, currentValue);
                    //グラフ用データ
                    var addv2 = new ValChangeData();
                    // The ratio argument follows the same rule as in the Damage branch and is
                    // empty without a recorded maximum HP.
                    addv2.Source = string.Format("test1_source_name_skill_name_heal_value".GetLocalizedValue(),
                        (Maxhp.TryGetValue(targetUnit, out var mhp2) ? (currentValue * 1f / mhp2).ToString() : ""), sourceUnitName, skillName, value1);
                    addv2.BuffParam = UnitCtrl.BuffParamKind.HP;
                    addv2.LogicalFrameCount = LogicalFrameCount;
                    addv2.Unit = targetUnit;
                    addv2.Val =  (int)currentValue;
                    OnValChange(addv2);
                    break;
                case Elements.eBattleLogType.BufDebuf:
                    // kind packs two things: kind % 1000 is the buffed parameter and kind / 1000
                    // equal to 1 marks a start, any other value an end; for example 1005 is
                    // parameter 5 starting and 2005 is parameter 5 ending.
                    var buffType = ((UnitCtrl.BuffParamKind)(kind % 1000)).GetDescription() +
                                   (kind / 1000 == 1 ? "start".GetLocalizedValue() : "end".GetLocalizedValue());

                    description += targetUnitName;
                    // A positive value3 names the affected part, and the same value3 becomes the
                    // sample's Part, which BattleStatusY uses to find the part's entry.
                    if (value3 > 0)
                        description = string.Format("text_part_value3".GetLocalizedValue(), description, value3);
                    description += "received".GetLocalizedValue();

                    if (!string.IsNullOrEmpty(sourceUnitName))
                        description += sourceUnitName;
                    description = string.Format("text_buff_type_text3_value_value".GetLocalizedValue(), description, buffType, value1);

                    //グラフ用データ
                    var addv3 = new ValChangeData();
                    // A source id of 0 is shown as the field label, and the amount is written with
                    // an explicit sign, so value1 = -150 ends in "-150" and 150 in "+150".
                    addv3.Source =
                        $"{(sourceUnit == 0 ? "field".GetLocalizedValue() : sourceUnitName)}{((UnitCtrl.BuffParamKind)(kind % 1000)).GetDescription()}{(kind / 1000 == 1 ? "start".GetLocalizedValue() : "end".GetLocalizedValue())}{(value1 < 0 ? "-" : "+")}{Math.Abs(value1)}";
                    addv3.BuffParam = (UnitCtrl.BuffParamKind)(kind % 1000);
                    addv3.LogicalFrameCount = LogicalFrameCount;
                    addv3.Unit = targetUnit;
                    addv3.Val = (int)currentValue;
                    addv3.Part = value3;
                    OnValChange(addv3);

                    break;
                case Elements.eBattleLogType.ChangeActionState:
                    // The previous state comes from the entry's type field and the new state from
                    // its current value.
                    var befState = ((Elements.Battle.Core.ActionState)logData.type).GetDescription();
                    var nowState = ((Elements.Battle.Core.ActionState)currentValue).GetDescription();
                    description = string.Format(
                        "text_target_name_from_description3_to_the_state_of_description2".GetLocalizedValue(),
                        description, targetUnitName, nowState, befState);

                    // value1 above 1 is read as a skill id and resolved through the StateNames
                    // cache, value1 of 1 as a normal attack, and 0 or less adds nothing.
                    if (value1 > 1)
                    {
                        if (!StateNames.TryGetValue(value1, out var stateName))
                        {
                            var skillData = MasterDataContext.Instance.SkillData.FirstOrDefault(s => s.SkillId == value1);
                            StateNames.TryAdd(value1, skillData?.Name);
                            stateName = skillData?.Name;
                        }
                        description = string.Format("text_prepare_skills_state_name".GetLocalizedValue(), description, stateName);
                    }
                    else if (value1 == 1)
                        description = string.Format("text_prepare_normal_attack".GetLocalizedValue(), description);

                    // Only kind 0 triggers the recast update, and it does nothing unless
                    // Recasttimer holds an entry for this unit.
                    if (kind == 0)
                        UpdateNextCastTime(targetUnit, logicalFrameCount);
                    
                    // The timeline is keyed on the value in the entry's type field, the same value
                    // shown above as the previous state.
                    var state = (Elements.Battle.Core.ActionState)logData.type;
                    // On a unit's first state entry all three per-unit collections are created
                    // together, with the last state seeded as Dead to Dead at frame 0, so the
                    // first real change records a span starting at frame 0.
                    if (!AllUnitStateChangeDic.ContainsKey(targetUnit))
                    {
                        AllUnitStateChangeDic.Add(targetUnit, new List<UnitStateChangeData>());
                        AllUnitLastStateDic.Add(targetUnit, new UnitStateChangeData(0, Elements.Battle.Core.ActionState.Dead, Elements.Battle.Core.ActionState.Dead, "",0));
                        AllUnitStateInputDic.Add(targetUnit, new List<UnitStateInputData>());
                    }

                    var data = AllUnitLastStateDic[targetUnit];

                    // A state equal to the last recorded one is dropped, so repeated entries do
                    // not create zero-length spans.
                    if (data.ChangStateTo != state)
                    {
                        AllUnitStateChangeDic[targetUnit].Add(
                            new UnitStateChangeData
                            {
                                ChangStateFrom = AllUnitLastStateDic[targetUnit].ChangStateTo,
                                ChangStateTo = state,
                                CurrentLogicalFrameCount = logicalFrameCount,
                                CurrentRenderFrameCount = logData.frame
                            });

                        // The span being closed belongs to the state the unit was in until now,
                        // running from the last record's logical and render frames up to this
                        // entry's frames.
                        var curState = (int)AllUnitLastStateDic[targetUnit].ChangStateTo;
                        AllUnitStateInputDic[targetUnit].Add(
                            new UnitStateInputData(
                                AllUnitLastStateDic[targetUnit].CurrentLogicalFrameCount,
                                AllUnitLastStateDic[targetUnit].CurrentRenderFrameCount,
                                logicalFrameCount,
                                logData.frame,
                                curState,
                                null, (int)value1
                                ));
                        // Replacing the last record with the current frames makes it the start of
                        // the next span.
                        AllUnitLastStateDic[targetUnit] =
                            new UnitStateChangeData(
                                logicalFrameCount,
                                AllUnitLastStateDic[targetUnit].ChangStateTo,
                                state,
                                "", logData.frame);
                    }

                    break;
                case Elements.eBattleLogType.ChangeSkillState:
                    var afterStateName = ((Elements.Battle.Core.ActionState)currentValue).GetDescription();
                    // Shares the StateNames cache with the ChangeActionState branch, so a null
                    // name cached there is reused here.
                    if (!StateNames.TryGetValue(value1, out var stateName2))
                    {
                        var skillData = MasterDataContext.Instance.SkillData.FirstOrDefault(s => s.SkillId == value1);
                        StateNames.TryAdd(value1, skillData?.Name);
                        stateName2 = skillData?.Name;
                    }

                    description = string.Format("text_target_name_at_description4_state_release_UB_text5".GetLocalizedValue(), description,
                        targetUnitName, afterStateName, stateName2);

                    break;
                case Elements.eBattleLogType.GetSetEnergy:
                    // One eSetEnergyType kind is skipped entirely: it gets no description, no TP
                    // update and no chart sample.
                    if (kind!=(int)Elements.eSetEnergyType.相手に対する吸収する)
                    {
                        description = string.Format("text_target_name_by_means_of_test1_incite_TP_to_current_value".GetLocalizedValue(),
                            description, targetUnitName, ((Elements.eSetEnergyType)kind).GetDescription(), currentValue);

                        //バフ用データ
                        OnUnitTPChange(new UnitCtrl()
                        {
                            UnitId = targetUnit,
                            Energy = currentValue
                        });

                        //グラフ用データ
                        var addv4 = new ValChangeData();
                        // The TP sample's Part is not set here, unlike the Damage and BufDebuf
                        // samples.
                        addv4.Source = $"{sourceUnitName}TP{((Elements.eSetEnergyType)kind).GetDescription()}";
                        addv4.BuffParam = UnitCtrl.BuffParamKind.TP;
                        addv4.LogicalFrameCount = LogicalFrameCount;
                        addv4.Unit = targetUnit;
                        addv4.Val =  (int)currentValue;
                        OnValChange(addv4);
                    }

                    break;
                case Elements.eBattleLogType.ClaimAdditionalAction:
                    description = description + "unknown".GetLocalizedValue() + "log";
                    break;
                case Elements.eBattleLogType.Supply:
                    description = string.Format("text_target_name_started_give_value_additional_target".GetLocalizedValue(), description, targetUnitName);
                    if (!string.IsNullOrEmpty(sourceUnitName)) description += sourceUnitName;
                    if (!string.IsNullOrEmpty(skillName))
                        description = string.Format("text_skill_of_skill_name".GetLocalizedValue(), description, skillName);
                    break;
                case Elements.eBattleLogType.SupplyMultiply:
                    description = string.Format("text_target_name_started_give_value_multiply_target".GetLocalizedValue(), description, targetUnitName);

                    if (!string.IsNullOrEmpty(sourceUnitName)) 
                        description += sourceUnitName;
                    if (!string.IsNullOrEmpty(skillName)) 
                        description = string.Format("text_skill_of_skill_name".GetLocalizedValue(), description, skillName);

                    break;
                case Elements.eBattleLogType.WaveEnd:
                    description = string.Format("text_target_name_wave_end_hp_is_value".GetLocalizedValue(), description, targetUnitName, value1);
                    break;
                case Elements.eBattleLogType.ValueCountSum:
                    description = string.Format("text_target_name_wave_end_damage_amount_is_value".GetLocalizedValue(), description, targetUnitName, value1);
                    break;
                case Elements.eBattleLogType.ShortNameOver:
                    description = string.Format("text_target_name_entered_break_state".GetLocalizedValue(), description, targetUnitName);
                    break;
            }
        }
        catch (Exception ex)
        {
            // Any exception resets the label index to 0 and appends the message to whatever text
            // was built so far; the unit id and frames keep the values set before the failure.
            stateLabelIndex = 0;
            description = description + "ERROR!" + ex.Message;
        }

        // targetUnit is returned in its shifted form, so enemy units carry the 500000 offset.
        return new LogData(description, stateLabelIndex, targetUnit, logicalFrameCount, renderFrameCount);
    }
    
    /// <summary>
    /// Stores a chart sample and mirrors it as a buff entry on each of the three log status
    /// objects; Endat is the sample's own frame and Nowis is 0.
    /// </summary>
    protected void OnValChange(ValChangeData val)
    {
        ValChangeDatas.Add(val);

        // A separate BuffData is built for each status object, so the three do not share one
        // instance.
        LogBattleStatusX.Instance.EnableBuff(new BuffData()
        {
            Description = $"[{val.Val}]{val.Source}",
            Endat = val.LogicalFrameCount,
            Hashcode = val.GetHashCode(),
            Kind = val.BuffParam,
            Nowis = 0,
            Unit = val.Unit,
            Part = val.Part
        });
        // The Y variant places the entry by the sample's Unit and Part; a part with no registered
        // entry drops it.
        LogBattleStatusY.Instance.EnableBuff(new BuffData()
        {
            Description = $"[{val.Val}]{val.Source}",
            Endat = val.LogicalFrameCount,
            Hashcode = val.GetHashCode(),
            Kind = val.BuffParam,
            Nowis = 0,
            Unit = val.Unit,
            Part = val.Part
        });
        LogBattleStatusZ.Instance.EnableBuff(new BuffData()
        {
            Description = $"[{val.Val}]{val.Source}",
            Endat = val.LogicalFrameCount,
            Hashcode = val.GetHashCode(),
            Kind = val.BuffParam,
            Nowis = 0,
            Unit = val.Unit,
            Part = val.Part
        });

    }

    /// <summary>
    /// Turns a pending recast entry into a status message ending at the current frame plus the
    /// recast length, for example recast 90 at frame 1200 ends at 1290.
    /// </summary>
    private void UpdateNextCastTime(int unit, int logicalFrameCount)
    {
        // Without a pending entry there is nothing to show, so the method returns before touching
        // any status object.
        if (!Recasttimer.ContainsKey(unit)) return;

        var (recast,skill) = Recasttimer[unit];
        if(!RecastTimerSkillMessages.TryGetValue(skill, out var skillName))
        {
            // Skill 1 is named as a normal attack; any other id must match exactly one skill row,
            // since Single throws otherwise, and a null name is stored as an empty string.
            skillName = skill==1?"normal_attack".GetLocalizedValue(): MasterDataContext.Instance.SkillData.Single(s=>s.SkillId==skill).Name ??"";
            RecastTimerSkillMessages.Add(skill, skillName);
        }
        
        // SetStatus stores the end frame and message first, then Update applies the current frame
        // to the same unit.
        BuffBattleStatusX.Instance.SetStatus(unit, recast + logicalFrameCount, skillName);
        BuffBattleStatusX.Instance.Update(unit, logicalFrameCount);

        BuffBattleStatusY.Instance.SetStatus(unit, recast + logicalFrameCount, skillName);
        BuffBattleStatusY.Instance.Update(unit, logicalFrameCount);

        BuffBattleStatusZ.Instance.SetStatus(unit, recast + logicalFrameCount, skillName);
        BuffBattleStatusZ.Instance.Update(unit, logicalFrameCount);
        // Removing the entry means the status is set only once per entry; later kind 0 state
        // changes do nothing until a new entry is added.
        Recasttimer.Remove(unit);
    }
    /// <summary>
    /// Records a unit's TP value and pushes it to all six status objects; when a frame is given it
    /// replaces LogicalFrameCount before the sample time is computed.
    /// </summary>
    protected void OnUnitTPChange(UnitCtrl unit, int? logicalFrameCount = default)
    {
        if(logicalFrameCount is not null) LogicalFrameCount = logicalFrameCount.Value;

        // The sample frame is worked back from the remaining time: with LogicalFrameCount 1800,
        // LimitTime is 60, and (90 - 60) * 60 rounds to 1800, the current frame.
        var val = new ValueChangeData(Mathf.RoundToInt((BattleTotalTime - LimitTime) * 60), unit.Energy);
        BuffBattleStatusX.Instance.UpdateTp(unit.UnitId, unit.Energy);
        BuffBattleStatusY.Instance.UpdateTp(unit.UnitId, unit.Energy);
        BuffBattleStatusZ.Instance.UpdateTp(unit.UnitId, unit.Energy);
                        
        LogBattleStatusX.Instance.UpdateTp(unit.UnitId, unit.Energy);
        LogBattleStatusY.Instance.UpdateTp(unit.UnitId, unit.Energy);
        LogBattleStatusZ.Instance.UpdateTp(unit.UnitId, unit.Energy);
                        
        // The first TP sample for a unit creates its list; later samples are appended in call
        // order.
        if (AllUnitTPDic.TryGetValue(unit.UnitId, out var valueChanges)) 
            valueChanges.Add(val);
        else
            AllUnitTPDic.Add(unit.UnitId,new List<ValueChangeData>{val});
        
    }
}
