/*
 * Keeps per-unit status displays for one battle status window, chosen by the window kind given to
 * Initial. Initial records that kind and seeds the buff-kind toggles. SetUnitId then builds one
 * UnitStatus per deck id, into ArenaUnitCtrls for the Y windows and into UnitCtrls otherwise.
 * Every UnitStatus shares the same EnabledBuffs dictionary, so one toggle filters all units. The
 * per-unit virtual methods route events by unit id to UnitCtrls only and drop ids that are not
 * keys, and Update refreshes every unit with the current frame.
 */
using PrincessStudioDefinition.Models.Battle;
using static PrincessStudioDefinition.Models.Battle.UnitCtrl;
using PrincessStudioDefinition.Models.Overlay.Enum;
using System.Collections.Generic;
using System.Linq;

namespace PrincessStudioDefinition
{
    public class BattleStatusBase
    {
        /// <summary>
        /// Each UnitStatus built in SetUnitId holds this same dictionary by reference, so flipping
        /// a kind here changes every unit's filtered buff list.
        /// </summary>
        public Dictionary<BuffParamKind, bool> EnabledBuffs { get; set; } = new();
        public Dictionary<int, UnitStatus> UnitCtrls { get; private set; } = new();
        public Dictionary<int, UnitStatus> ArenaUnitCtrls { get; private set; } = new();
        PsImGuiWindows PsImGuiWindows;
        public void Initial(PsImGuiWindows psImGuiWindows)
        {
            PsImGuiWindows = psImGuiWindows;
            foreach (var x in System.Enum.GetValues(typeof(BuffParamKind)))
            {
                // TryAdd leaves existing entries alone, so calling Initial again keeps earlier
                // toggles.
                EnabledBuffs.TryAdd((BuffParamKind)x, false);
            }
        }
        public void Update(int logicalFrameCount)
        {
            // Only a Y window in ClanBattle keeps its units in ArenaUnitCtrls. Every other
            // window refreshes UnitCtrls, a Y window its own keyed one.
            if (!(PsImGuiWindows is PsImGuiWindows.BuffBattleStatusY or PsImGuiWindows.LogBattleStatusY && BattleDataProcessor.Instance.PartyType == Elements.ePartyType.ClanBattle))
            {
                foreach (var x in (IEnumerable<UnitStatus>)(this as BattleData.BattleStatusY)?.UnitCtrls.Values ?? UnitCtrls.Values)
                {
                    x.Update(logicalFrameCount);
                }
            }
            else
            {
                foreach (var x in ArenaUnitCtrls)
                {
                    x.Value.Update(logicalFrameCount);
                }
            }
        }
        /// <summary>
        /// Rebuilds the collection for the window kind stored by Initial, so Initial must run
        /// first. Ids become dictionary keys through Add, which throws on a repeated id in the X
        /// and Y branches.
        /// </summary>
        public void SetUnitId(int[] decks) //初期化
        {
            switch (PsImGuiWindows)
            {
                case PsImGuiWindows.BuffBattleStatusX:
                case PsImGuiWindows.LogBattleStatusX:
                    UnitCtrls.Clear();
                    for (int i = 0; i < decks.Length; i++)
                    {
                        // Rewrites the caller's array in place. 105701 becomes 170101 only when a
                        // session config exists and its first character with unit_id 105701 has
                        // rarity 6. With no config the comparison is null != 6, so the id stays.
                        decks[i] = decks[i] != 105701 || PrincessStudioDefinition.Controllers.ApiController.Session.Config?.Characters.Where(x => x.unit_id == 105701).Select(x => x.rarity).First() != 6 ? decks[i] : 170101;
                        UnitCtrls.Add(decks[i], new UnitStatus(EnabledBuffs).SetUnitId(decks[i]));
                    }
                    break;
                case PsImGuiWindows.BuffBattleStatusY:
                case PsImGuiWindows.LogBattleStatusY:
                    ArenaUnitCtrls.Clear();
                    for (int i = 0; i < decks.Length; i++)
                    {
                        ArenaUnitCtrls.Add(decks[i], new UnitStatus(EnabledBuffs).SetUnitId(decks[i]));
                    }
                    break;
                case PsImGuiWindows.BuffBattleStatusZ:
                case PsImGuiWindows.LogBattleStatusZ:
                    UnitCtrls.Clear();
                    // Five filler ids, 10 to 50, so a Z window always gets five rows. Example:
                    // decks [101, 102, 101] give distinct [101, 102], so units become [101, 102,
                    // 30, 40, 50].
                    var placeholder = 10;
                    var units = new int[] { placeholder, placeholder + 10, placeholder + 20, placeholder + 30, placeholder + 40 };
                    var distinctIds = decks.Distinct().ToArray();
                    for (int i = 0; i < distinctIds.Length; i++) { units[i] = distinctIds[i]; }
                    for (int i = 0; i < units.Length; i++)
                    {
                        UnitCtrls.Add(units[i], new UnitStatus(EnabledBuffs).SetUnitId(units[i]));
                    }
                    break;
            }
        }
        /// <summary>
        /// These per-unit methods reach only UnitCtrls, so a unit held in ArenaUnitCtrls is ignored
        /// here unless a subclass overrides them.
        /// </summary>
        public virtual void EnableBuff(BuffData data)
        {
            if (!UnitCtrls.ContainsKey(data.Unit)) return;
            UnitCtrls[data.Unit].AddBuff(data);
        }
        public virtual void UpdateTp(int unit, double tp)
        {
            if (!UnitCtrls.ContainsKey(unit)) return;
            UnitCtrls[unit].UpdateTp(tp);
        }
        public virtual void UpdateHp(int unit, int hp)
        {
            if (!UnitCtrls.ContainsKey(unit)) return;
            UnitCtrls[unit].UpdateHp(hp);
        }
        public virtual void DisableBuff(int unit, long hashcode)
        {
            if (!UnitCtrls.ContainsKey(unit)) return;
            UnitCtrls[unit].RemoveBuff(hashcode);
        }
        public virtual void SetStatus(int unit, int endat, string msg)
        {
            if (!UnitCtrls.ContainsKey(unit)) return;
            UnitCtrls[unit].SetStatus(endat, msg);
        }
        public virtual void Update(int unit, int logicalFrameCount)
        {
            if (!UnitCtrls.ContainsKey(unit)) return;
            UnitCtrls[unit].Update(logicalFrameCount);
        }
    }
}
