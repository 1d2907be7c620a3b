/*
 * Collects one battle's events into the per-unit collections inherited from BattleData, and
 * mirrors buff and HP changes to the X, Y and Z buff and log overlay windows. OnBattleStart
 * appends a new processor to the static Instances list. Instance returns the last entry, so the
 * callbacks that follow in that battle write into it. Skill starts must be recorded before their
 * action executions, because each action is matched against skills that are already stored.
 * OnBattleFinish closes abnormal states that are still open, links skill executions to state
 * entries, and derives the enemy label and the per-unit UB timing lists.
 */
using DearImGuiInjection;
using Elements.Battle;
using Elements.Data;
using PrincessStudioDefinition.Config;
using PrincessStudioDefinition.Controllers;
using PrincessStudioDefinition.Models;
using PrincessStudioDefinition.Models.Db;
using PrincessStudioDefinition.Utility;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using static PrincessStudioDefinition.BattleData;

namespace PrincessStudioDefinition
{
    /// <summary>
    /// The instance methods mutate collections declared on the BattleData base. Several of them
    /// also overwrite LogicalFrameCount with the frame of the event they handle, so it tracks the
    /// most recent event.
    /// </summary>
    public class BattleDataProcessor : BattleData
    {
        /// <summary>
        /// Starts as (false, 0).
        /// </summary>
        public static (bool, int) BackgroundMode { get; set; } = (default, default);

        /// <summary>
        /// Native export that takes two raw pointers and returns one, so any string marshalling for
        /// the two paths falls to the caller.
        /// </summary>
        [DllImport("PrincessDbAttributeMapper.dll", EntryPoint = "DbAttributeMapperV3")]
        private static extern IntPtr DbAttributeMapperV3(
            IntPtr pAssemblyPath, IntPtr pDatabasePath);

        public static BattleDataProcessor Instance
        {
            get
            {
                // Lazily repairs the list, both when it is null and when it is empty, so reading
                // Instance always yields a usable processor even before any battle has started.
                if (Instances == null)
                {
                    Instances = new();
                }
                if (Instances.Count == 0)
                {
                    Instances.Add(new BattleDataProcessor());
                }
                // Returns the newest entry. After OnBattleStart has appended a processor, every
                // caller of Instance works on that battle's record.
                return Instances.Last();
            }
        }

        /// <summary>
        /// 战斗记录表
        /// </summary>
        public static List<BattleDataProcessor> Instances { get; set; } = [];

        /// <summary>
        /// 角色发动技能
        /// </summary>
        /// <param name="unitid"></param>
        /// <param name="skillid"></param>
        /// <param name="actionExecData"></param>
        public void AppendExecAction(int unitid, int skillid, Models.Battle.UnitActionExecData actionExecData)
        {
            // Action executions only attach to skills recorded by AppendStartSkill. If the unit
            // has no recorded skill yet, the action is dropped.
            if (!AllUnitSkillExecDic.TryGetValue(unitid, out var unitSkills)) { return; }

            // Picks the most recent cast of the same skill that began at or before the action's
            // logical frame. For example, with casts of the same skill at frames 100 and 400 and
            // an action at frame 450, the cast at frame 400 is chosen.
            var unitSkillExecData = unitSkills.FindLast(
                a => a.StartLogicalFrameCount <= actionExecData.ExecLogicalFrame && a.SkillID == skillid);
            // The action is stored as a new entry only when CanCombine rejects it. CanCombine is
            // given the earlier action with the same ActionID, or null when there is none. If no
            // matching cast exists, nothing is recorded.
            if (unitSkillExecData != null)
                if (!actionExecData.CanCombine(unitSkillExecData.ActionExecDatas.Find(a => a.ActionID == actionExecData.ActionID)))
                { unitSkillExecData.ActionExecDatas.Add(actionExecData); }
        }

        /// <summary>
        /// 角色发动技能
        /// </summary>
        /// <param name="data"></param>
        public void AppendStartSkill(Models.Battle.UnitSkillExecData data)
        {
            // Keeps a per-unit, per-skill cast count. The first cast of a skill stores 1 and every
            // later cast increments it, so a third cast of one skill leaves 3.
            if (AllUnitSkillExecTimeDic.TryGetValue(data.Unitid, out var skillexectimedic))
            {
                if (skillexectimedic.ContainsKey(data.SkillID))
                {
                    skillexectimedic[data.SkillID]++;
                }
                else
                {
                    skillexectimedic.Add(data.SkillID, 1);
                }
            }
            else
            {
                AllUnitSkillExecTimeDic.Add(data.Unitid, new() { { data.SkillID, 1 } });
            }

            // Appends the cast to the unit's ordered list. AppendExecAction and OnReceiveDamage
            // search this list, and OnReceiveDamage assumes that its last element is the current
            // skill.
            if (AllUnitSkillExecDic.TryGetValue(data.Unitid, out var unitskills)) { unitskills.Add(data); }
            else { AllUnitSkillExecDic.Add(data.Unitid, [data]); }


        }

        /// <summary>
        /// buff发生变化
        /// </summary>
        /// <param name="unitid"></param>
        /// <param name="abnormalData"></param>
        /// <param name="logicalFrameCount"></param>
        /// <param name="renderFrameCount"></param>
        public void OnAbnormalStateChange(int unitid, Models.Battle.UnitAbnormalStateChangeData abnormalData, int logicalFrameCount, int renderFrameCount, bool _sourceIsOther, bool thisIsOther)
        {
            LogicalFrameCount = logicalFrameCount;
            // Opponent-side ids below 1000000 are shifted by 500000 so they get their own keys.
            // For example, 100101 becomes 600101.
            unitid = (thisIsOther && unitid < 1000000) ? unitid + 500000 : unitid;
            // The open-state list and the closed-state list are always created together. Later
            // code indexes the closed list directly whenever the open list exists.
            if (!AllUnitAbnormalStateDic.ContainsKey(unitid))
            {
                AllUnitAbnormalStateDic.Add(unitid, new());
                AllUnitAbnormalStateInputDic.Add(unitid, new());
            }
            Models.Battle.UnitAbnormalStateChangeData dataToRemove;

            if (abnormalData.IsBuff)
            {
                // Buffs of the RECEIVE_CRITICAL_DAMAGE_RATE kind are ignored entirely, both when
                // they start and when they end.
                if (abnormalData.BuffParamKind == (int)Models.Battle.UnitCtrl.BuffParamKind.RECEIVE_CRITICAL_DAMAGE_RATE) { return; }
                // A buff ends the first open entry with the same kind and the same MainValue. A
                // non-buff state below ends the most recent open entry with the same state.
                dataToRemove = AllUnitAbnormalStateDic[unitid].Find(a => a.BuffParamKind == abnormalData.BuffParamKind && a.MainValue == abnormalData.MainValue);
            }
            else
            {
                if (abnormalData.CurrentAbnormalState == Elements.Battle.Core.eAbnormalState.NONE) { return; }
                dataToRemove = AllUnitAbnormalStateDic[unitid].FindLast(a => a.CurrentAbnormalState == abnormalData.CurrentAbnormalState);
            }

            // An enable opens a new entry stamped with its start frames. A disable moves the
            // matched entry from the open list to the closed list with its end frames. A disable
            // that matches nothing is ignored.
            if (abnormalData.Enable)
            {
                abnormalData.StartLogicalFrameCount = logicalFrameCount;
                abnormalData.StartRenderFrameCount = renderFrameCount;
                abnormalData.IsFinish = false;
                AllUnitAbnormalStateDic[unitid].Add(abnormalData);
            }
            else if (dataToRemove != null)
            {
                dataToRemove.EndLogicalFrameCount = logicalFrameCount;
                dataToRemove.EndRenderFrameCount = renderFrameCount;
                dataToRemove.IsFinish = true;
                AllUnitAbnormalStateInputDic[unitid].Add(dataToRemove);
                AllUnitAbnormalStateDic[unitid].Remove(dataToRemove);
            }

        }

        /// <summary>
        /// 战斗结束
        /// </summary>
        /// <param name="unitCtrls"></param>
        /// <param name="logicalFrameCount"></param>
        /// <param name="renderFrameCount"></param>
        public void OnBattleFinish(List<Models.Battle.UnitCtrl> unitCtrls, int logicalFrameCount, int renderFrameCount)
        {
            LogicalFrameCount = logicalFrameCount;
            // Cleared before the try block, so the battle counts as finished even if the summary
            // below throws.
            InBattle = false;
            try
            {
                // Iterates only the units that have state-change records. Units without such
                // records get no finish log, no closed states and no skill links.
                foreach (int unitid in AllUnitStateChangeDic.Keys)
                {
                    Elements.BattleLogData finishLog = new();
                    // Builds a synthetic ChangeActionState log with type 8 at the final render
                    // frame. It is passed through OnReceiveLog like a real log, so it reaches
                    // ReceivedLogList only if Parse gives it a description.
                    finishLog.SetBattleLogType((int)Elements.eBattleLogType.ChangeActionState);
                    finishLog.SetTargetUnitId(unitid);
                    finishLog.SetType(8);
                    finishLog.SetFrame(renderFrameCount);
                    OnReceiveLog(finishLog, logicalFrameCount);
                    // Open states are marked finished at the final frame and copied into the
                    // closed list. They also stay in the open list.
                    if (AllUnitAbnormalStateDic.ContainsKey(unitid))
                    {
                        foreach (var exec in AllUnitAbnormalStateDic[unitid])
                        {
                            exec.EndLogicalFrameCount = logicalFrameCount;
                            exec.EndRenderFrameCount = renderFrameCount;
                            exec.IsFinish = true;
                            AllUnitAbnormalStateInputDic[unitid].Add(exec);
                        }
                    }
                    if (AllUnitSkillExecDic.TryGetValue(unitid, out var data))
                    {
                        foreach (var exec in data)
                        {
                            // Finds the last state entry for the same skill that started at or
                            // before this cast's render frame. The cast data is attached to the
                            // entry after it. For example, a match at index 3 sets SkillData on
                            // index 4; a match on the final entry attaches nothing.
                            int position = AllUnitStateInputDic[unitid].FindLastIndex(a => a.StartRenderFrameCount <= exec.StartRenderFrameCount && a.SkillID == exec.SkillID);
                            if (position >= 0)
                            {
                                if (AllUnitStateInputDic[unitid].Count > (position + 1))
                                {
                                    AllUnitStateInputDic[unitid][position + 1].SkillData = exec;
                                }
                            }
                        }
                    }
                    // Unit ids below 200000 are collected as player units.
                    if (unitid < 200000)
                    {
                        PlayerIds.Add(unitid);
                    }
                }
                RpcManager.LoadSessionData();

                int orderNum = ApiController.Session.OrderNum;
                var session = ApiController.Session;
                int battleid = session.Config.ClanBattleId;
                int lap = session.Config.Lap;
                // Uses the last map row of this clan battle whose LapNumFrom does not exceed the
                // current lap. If no row matches, Last throws, and the exception ends up in the
                // catch below.
                int phase = (int)MasterDataContext.Instance.ClanBattle2MapData.Last(x => x.ClanBattleId == battleid && x.LapNumFrom <= lap).Phase;
                // Maps the phase to a letter and appends the order number. For example, phase 3
                // with order number 2 gives "C2".
                EnemyDes = $"{(char)('A' + phase - 1)}{orderNum}";
                foreach (var unit in unitCtrls)
                {
                    // Records the final HP and TP of every unit. No frame is passed here, so
                    // LogicalFrameCount keeps the finish frame.
                    OnUnitHPChange(unit.UnitId, unit.IsOther, unit.Hp);
                    OnUnitTPChange(unit, null);
                    var list = ReceivedLogList.FindAll(a => (a.LogType == (int)Elements.eBattleLogType.ChangeSkillState) && a.SourceUnitID == unit.UnitId);
                    var ubtimes = new List<float>();
                    var ubrealtimes = new List<float>();
                    foreach (var item in list)
                    {
                        // Simultaneous UBs are ordered by adding 0.01 for each ChangeSkillState
                        // log in the same logical frame that has an earlier render frame. For
                        // example, the third UB in frame 1200 is stored as 1200.02.
                        ubtimes.Add(item.LogicalFrameCount + 0.01f * ReceivedLogList.Count(a => a.LogType == (int)Elements.eBattleLogType.ChangeSkillState && a.LogicalFrameCount == item.LogicalFrameCount && (a.RenderFrameCount < item.RenderFrameCount)));
                        ubrealtimes.Add(item.RenderFrameCount);
                    }
                    // One list is appended per unit, in the order of unitCtrls, so the list
                    // indices follow that order.
                    UbTimes.Add(ubtimes);
                    UbTimesReal.Add(ubrealtimes);
                }

                // Pads both lists with empty entries until there are at least five. Lists that
                // already hold five or more entries are left unchanged.
                for (int i = UbTimes.Count; i < 5; i++)
                {
                    UbTimes.Add([]);
                    UbTimesReal.Add([]);
                }
            }
            catch (Exception e)
            {
                Log.Error($"结束战斗时出错！\n{e.Message}\n{e.StackTrace}\n{e.InnerException}\n{e.Source}\n{e.TargetSite}");
            }


        }
        /// <summary>
        /// Stores the whole battle log as a single CSV string, replacing any earlier one.
        /// </summary>
        public void OnBattleLog(string battleLogListToCsv) { CsvLog = battleLogListToCsv; }

        /// <summary>
        /// 获取战斗开始时的数据
        /// </summary>
        /// <param name="seed"></param>
        /// <param name="bosses"></param>
        /// <param name="partyType"></param>
        public static void OnBattleStart(int seed, long[] bosses, Elements.ePartyType partyType)
        {
            RpcManager.LoadConfig();
            var party = ApiController.Session.Config.GetParty(partyType);
            var opp = ApiController.Session.OpponentConfig.GetParty(partyType);
            // If Instances is null, nothing is appended. Instance would then create a fresh, empty
            // processor on its next access.
            Instances?.Add(new BattleDataProcessor()
            {
                PartyType = partyType,
                RandomSeed = seed,
                InBattle = true,
                EnemyUnitid = (int)bosses[0],
                Deck = party,
                Characters = ApiController.Session.Config.Characters.ToArray(),
            });
            // The X windows always track the player's own party.
            BuffBattleStatusX.Instance.Initial(Models.Overlay.Enum.PsImGuiWindows.BuffBattleStatusX);
            BuffBattleStatusX.Instance.SetUnitId(party.Select(i => (int)i.unit_id).ToArray());
            LogBattleStatusX.Instance.Initial(Models.Overlay.Enum.PsImGuiWindows.LogBattleStatusX);
            LogBattleStatusX.Instance.SetUnitId(party.Select(i => (int)i.unit_id).ToArray());
            BuffBattleStatusY.Instance.Initial(Models.Overlay.Enum.PsImGuiWindows.BuffBattleStatusY);
            // The Y windows track the opponent party in ClanBattle, the first boss in the two
            // clan-boss wave types, and every boss in the training arena types. For any other
            // party type they are initialised without unit ids.
            switch (partyType)
            {
                case Elements.ePartyType.ClanBattle:
                    BuffBattleStatusY.Instance.SetUnitId(opp.Select(i => (int)i.unit_id).ToArray());
                    break;
                case Elements.ePartyType.ClanBattleMultiWave:
                case Elements.ePartyType.ClanBattleOneWave:
                    BuffBattleStatusY.Instance.SetUnitId((int)bosses[0]);
                    break;
                case Elements.ePartyType.TrainingArenaQuest_S1:
                case Elements.ePartyType.TrainingArenaQuest_S2:
                case Elements.ePartyType.TrainingArenaQuest_S3:
                case Elements.ePartyType.TrainingArenaQuest_S4:
                case Elements.ePartyType.TrainingArenaQuest_S5:
                    BuffBattleStatusY.Instance.SetUnitId(bosses.Select(i => (int)i).ToArray());
                    break;
            }
            LogBattleStatusY.Instance.Initial(Models.Overlay.Enum.PsImGuiWindows.LogBattleStatusY);
            switch (partyType)
            {
                case Elements.ePartyType.ClanBattle:
                    LogBattleStatusY.Instance.SetUnitId(opp.Select(i => (int)i.unit_id).ToArray());
                    break;
                case Elements.ePartyType.ClanBattleMultiWave:
                case Elements.ePartyType.ClanBattleOneWave:
                    LogBattleStatusY.Instance.SetUnitId((int)bosses[0]);
                    break;
                case Elements.ePartyType.TrainingArenaQuest_S1:
                case Elements.ePartyType.TrainingArenaQuest_S2:
                case Elements.ePartyType.TrainingArenaQuest_S3:
                case Elements.ePartyType.TrainingArenaQuest_S4:
                case Elements.ePartyType.TrainingArenaQuest_S5:
                    LogBattleStatusY.Instance.SetUnitId(bosses.Select(i => (int)i).ToArray());
                    break;
            }
            BuffBattleStatusZ.Instance.Initial(Models.Overlay.Enum.PsImGuiWindows.BuffBattleStatusZ);
            // The Z windows track the minion ids held in the battle configuration.
            BuffBattleStatusZ.Instance.SetUnitId(BattleConfigurations.MinionValues.Get());
            LogBattleStatusZ.Instance.Initial(Models.Overlay.Enum.PsImGuiWindows.LogBattleStatusZ);
            LogBattleStatusZ.Instance.SetUnitId(BattleConfigurations.MinionValues.Get());
        }

        /// <summary>
        /// boss防御力变化
        /// </summary>
        /// <param name="Def"></param>
        /// <param name="MagicDef"></param>
        /// <param name="logicalFrameCount"></param>
        /// <param name="partsIndex"></param>
        public void OnBossDEFChange(double Def, double MagicDef, int logicalFrameCount, bool? IsOther, int partsIndex = 0, bool forceAdd = false)
        {
            LogicalFrameCount = logicalFrameCount;
            // Converts elapsed time to a frame count at 60 frames per second. For example, a total
            // time of 90 with 75.5 remaining gives 14.5 × 60 = 870.
            var execTime = (int)System.Math.Round((BattleTotalTime - LimitTime) * 60);
            void AddPoint(List<Models.Battle.ValueChangeData> points, bool physical)
            {
                var def = physical ? Def : MagicDef;
                var lastPoint = points.FindLast(p => p.Index == partsIndex);
                // A point is appended when the part has no point yet, when forceAdd is set, or
                // when the value differs from the part's last point. Repeated identical values
                // therefore add no points.
                if (lastPoint == null | forceAdd)
                {
                    points.Add(new(partsIndex, execTime, def, 0, ""));
                }
                else if (def != lastPoint.YValue)
                {
                    points.Add(new(partsIndex, execTime, def, 0, ""));
                }
            }
            // The physical and magic defence series are updated separately. Each one applies the
            // change rule on its own.
            AddPoint(BossDefChangeDic, true);
            AddPoint(BossMgcDefChangeDic, false);
        }

        /// <summary>
        /// 从BREAK状态进出发生的事件
        /// </summary>
        /// <param name="unitid"></param>
        /// <param name="time"></param>
        /// <param name="enabled"></param>
        /// <param name="logicalFrameCount"></param>
        /// <param name="part"></param>
        public void OnBreak(int unitid, int time, bool enabled, int logicalFrameCount, int part)
        {
            // A fresh object's hash code serves as a key shared by SetBuffTime and OnBuff within a
            // single call, so the BREAK duration stored under it is the one OnBuff reads.
            object hashCodeSource = new();
            if (enabled)
            {
                // The duration is the given frame count plus 68 frames, converted to seconds. For
                // example, time 600 gives 668 / 60 ≈ 11.13 seconds.
                SetBuffTime(hashCodeSource.GetHashCode(), (time + 68) / 60f);
                OnValChange(new() { BuffParam = Models.Battle.UnitCtrl.BuffParamKind.BREAK, LogicalFrameCount = logicalFrameCount, Part = part, Unit = unitid, Source = "进入BREAK", Val = 0 });
            }
            else { OnValChange(new() { BuffParam = Models.Battle.UnitCtrl.BuffParamKind.BREAK, LogicalFrameCount = logicalFrameCount, Part = part, Unit = unitid, Source = "68帧后退出BREAK", Val = 0 }); }
            // Because source is 0, OnBuff keys the window entry as (int)BREAK × 1193046, not by
            // the hash code. That is why the exit call, which uses a different hash code, still
            // removes the same entry.
            OnBuff(unitid, 0, part, enabled, 0, Models.Battle.UnitCtrl.BuffParamKind.BREAK, hashCodeSource.GetHashCode(), logicalFrameCount);
        }

        /// <summary>
        /// buff
        /// </summary>
        /// <param name="source"></param>
        /// <param name="val"></param>
        /// <param name="enable"></param>
        public void OnBuff(int unit, int source, int part, bool enable, long val, Models.Battle.UnitCtrl.BuffParamKind kind, int hashcode, int logicalFrameCount)
        {
            if (enable)
            {
                // Source names are resolved once and cached. Source 0 always gets a fixed label,
                // and a failed lookup caches an empty string.
                if (!BuffSourceUnitNames.TryGetValue(source, out string? sourceName))
                {
                    sourceName = source == 0 ? "领域" : Utils.CacheSearchName(source) ?? "";
                    BuffSourceUnitNames.TryAdd(source, sourceName);
                }

                BuffBattleStatusX.Instance.EnableBuff(new()
                {
                    Kind = kind,
                    Nowis = logicalFrameCount,
                    Endat = logicalFrameCount + (Frames.TryGetValue(hashcode, out int frames) ? frames : 0),
                    Description = $"{sourceName} {(val > 0 ? '+' : '-')}{System.Math.Abs(val)}",
                    Hashcode = source == 0 ? System.Math.Abs(val) + (int)kind * 1193046 : hashcode,
                    Unit = unit,
                    Part = part
                });
                BuffBattleStatusY.Instance.EnableBuff(new()
                {
                    Kind = kind,
                    Nowis = logicalFrameCount,
                    Endat = logicalFrameCount + (Frames.TryGetValue(hashcode, out frames) ? frames : 0),
                    Description = $"{sourceName}{kind.GetDescription()} {(val > 0 ? '+' : '-')}{System.Math.Abs(val)}",
                    Hashcode = source == 0 ? System.Math.Abs(val) + (int)kind * 1193046 : hashcode,
                    Unit = unit,
                    Part = part
                });
                BuffBattleStatusZ.Instance.EnableBuff(new()
                {
                    Kind = kind,
                    Nowis = logicalFrameCount,
                    Endat = logicalFrameCount + (Frames.TryGetValue(hashcode, out frames) ? frames : 0),
                    Description = $"{sourceName}{kind.GetDescription()} {(val > 0 ? '+' : '-')}{System.Math.Abs(val)}",
                    Hashcode = source == 0 ? System.Math.Abs(val) + (int)kind * 1193046 : hashcode,
                    Unit = unit,
                    Part = part
                });
            }
            else
            {
                // Disabling must compute the key with the same formula used when enabling, or the
                // window entry is not found. Only the Y window also matches on the part.
                BuffBattleStatusX.Instance.DisableBuff(unit, source == 0 ? System.Math.Abs(val) + (int)kind * 1193046 : hashcode);
                BuffBattleStatusY.Instance.DisableBuff(unit, part, source == 0 ? System.Math.Abs(val) + (int)kind * 1193046 : hashcode);
                BuffBattleStatusZ.Instance.DisableBuff(unit, source == 0 ? System.Math.Abs(val) + (int)kind * 1193046 : hashcode);
            }
        }

        /// <summary>
        /// 收到角色的伤害数据
        /// </summary>
        /// <param name="target"></param>
        /// <param name="source"></param>
        /// <param name="damageData"></param>
        /// <param name="actionId"></param>
        public void OnReceiveDamage(int target, int source, Models.Battle.PlayerDamageData damageData, int actionId, int logicalFrameCount, bool? targetIsOther, bool? sourceIsOther)
        {
            LogicalFrameCount = logicalFrameCount;
            
            try
            {
                // Resolves the target's unit id once per target id and caches it. Ids from 1000000
                // to 800000000 are looked up in the enemy parameter table, larger ids in the
                // talent quest enemy table, and any other id is used as is.
                if (!ReceivedDamageTargetUnitIds.TryGetValue(target, out var targetUnitId))
                {
                    if (target >= 1000000 && target <= 800000000)
                    {
                        targetUnitId = (int)Elements.ManagerSingleton<MasterDataManager>.Instance.masterEnemyParameter.Get(target).unit_id;
                    }
                    else if (target > 800000000)
                    {
                        targetUnitId = (int)Elements.ManagerSingleton<MasterDataManager>.Instance.masterTalentQuestEnemyParameter.Get(target).unit_id;
                    }
                    else
                    {
                        targetUnitId = target;
                    }
                    ReceivedDamageTargetUnitIds.TryAdd(target, targetUnitId);
                }

                // Only targets whose unit id falls in the 300000 to 399999 range count toward the
                // damage totals.
                var isBoss = targetUnitId / 100000 == 3;
                damageData.CanAddToTotal = isBoss;
                damageData.Target = target;
                damageData.Source = source;
                // Every hit is kept per source unit, whether or not it counts toward the totals.
                if (PlayerUnitDamageDic.TryGetValue(source, out var damages))
                {
                    damages.Add(damageData);
                }
                else
                {
                    PlayerUnitDamageDic.Add(source, new() { damageData });
                }


                if (AllUnitSkillExecDic.ContainsKey(source))
                {
                    // The hit is attached to the source's latest cast only if that cast contains
                    // an action with this action id. Hits from earlier casts are not searched.
                    var lastSkill = AllUnitSkillExecDic[source].Last();
                    if (lastSkill.ActionExecDatas.Any(a => a.ActionID == actionId)) { lastSkill.TryAddDamageData(damageData); }
                }

                if (damageData.CanAddToTotal)
                {
                    TotalDealtDamage += damageData.DealtDamage;
                    var baseDamage = (long)(damageData.DealtDamage / 1.0f);
                    long criticalBonus = 0;
                    if (damageData.IsCritical)
                    {
                        // A critical hit is split into a base part and a bonus using the doubled
                        // critical rate. For example, 2000 damage at rate 2.0 gives a base of 1000
                        // and a bonus of 1000.
                        baseDamage = (long)(damageData.DealtDamage / damageData.CriticalDamageRateDoubled);
                        criticalBonus = damageData.DealtDamage - baseDamage;
                        TotalCriticalDamage += criticalBonus;
                    }
                    // Expected damage treats the base as a non-crit hit and adds the crit bonus
                    // weighted by the crit rate, with the rate capped at 1. For example, base
                    // 1000, rate 2.0 and crit rate 0.3 give 1000 * (1 + 0.3 * 1.0) = 1300.
                    TotalExpectedDamage += (long)(baseDamage * (1 + System.Math.Min(damageData.CriticalRate, 1) * (damageData.CriticalDamageRateDoubled - 1)));
                    // Each counted hit adds one point holding the running dealt and expected
                    // totals at that hit's frame.
                    ClanBattleDamageList.Add(new(damageData.LogicalFrameCount, TotalDealtDamage, TotalExpectedDamage));
                }
            }
            catch (Exception e) { Log.Error($"添加角色伤害时出错！{e.Message}"); }
        }


        /// <summary>
        /// 添加日志
        /// </summary>
        /// <param name="logData"></param>
        public void OnReceiveLog(Elements.BattleLogData logData, int logicalFrameCount)
        {
            LogicalFrameCount = logicalFrameCount;
            // Logs whose parsed description is empty are discarded, and they do not trigger a
            // scroll.
            var log = Parse(logData, logicalFrameCount);
            if (string.IsNullOrEmpty(log.Description)) { return; }
            ScrollToBottom = true;
            ReceivedLogList.Add(log);
        }

        /// <summary>
        /// 角色HP发生变化
        /// </summary>
        /// <param name="unitid"></param>
        /// <param name="isOther"></param>
        /// <param name="hp"></param>
        public void OnUnitHPChange(int unitid, bool isOther, int hp, int? logicalFrameCount = null)
        {
            if (logicalFrameCount != null)
            {
                // When no frame is given, as in the calls from OnBattleFinish, LogicalFrameCount
                // keeps its previous value.
                LogicalFrameCount = (int)logicalFrameCount;
            }
            // The time axis is the elapsed battle time in frames at 60 per second, computed the
            // same way as in OnBossDEFChange.
            var hpChange = new Models.Battle.ValueChangeData(Mathf.RoundToInt((BattleTotalTime - LimitTime) * 60), hp);
            // The new HP is pushed to all six overlay windows before it is recorded in the unit's
            // history.
            BuffBattleStatusX.Instance.UpdateHp(unitid, hp);
            BuffBattleStatusY.Instance.UpdateHp(unitid, hp);
            BuffBattleStatusZ.Instance.UpdateHp(unitid, hp);
            LogBattleStatusX.Instance.UpdateHp(unitid, hp);
            LogBattleStatusY.Instance.UpdateHp(unitid, hp);
            LogBattleStatusZ.Instance.UpdateHp(unitid, hp);
            if (AllUnitHPDic.TryGetValue(unitid, out var hpChanges))
            {
                hpChanges.Add(hpChange);
            }
            else
            {
                AllUnitHPDic.Add(unitid, new() { hpChange });
            }
        }



        /// <summary>
        /// 设定buff持续时间
        /// </summary>
        /// <param name="hashcode"></param>
        /// <param name="time"></param>
        public void SetBuffTime(int hashcode, float time)
        {
            // Counts whole 1/60 steps before the running sum reaches the time, which rounds down.
            // For example, 0.04 seconds gives 2 frames, and any time up to 1/60 gives 0.
            int getFrame(float c)
            {
                int ret = 0;
                float val = 0f;
                while (true)
                {
                    val += 1 / 60f;
                    if (val >= c)
                    {
                        return ret;
                    }
                    ret += 1;
                }
            }
            // Setting a time for a hash code that already has one replaces the earlier duration.
            if (Frames.ContainsKey(hashcode))
            {
                Frames.Remove(hashcode);
            }
            Frames.Add(hashcode, getFrame(time));
        }

        /// <summary>
        /// 设定技能冷却时间
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="skill"></param>
        /// <param name="time"></param>
        public void SetRecastTime(int unit, int skill, float time)
        {
            // Counts 1/60 steps until the remaining time drops to zero or below, which rounds up
            // with a minimum of 1. For example, 0.04 seconds gives 3 frames, and a time of 0 gives
            // 1.
            int getFrame(float a)
            {
                int ret = 1;
                while (true)
                {
                    a -= 1 / 60f;
                    if (a <= 0f)
                    {
                        return ret;
                    }
                    ret += 1;
                }
            }
            // Each unit keeps a single recast entry. A new call overwrites both the frame count
            // and the skill id.
            Recasttimer[unit] = (getFrame(time), skill);
        }
    }
}
