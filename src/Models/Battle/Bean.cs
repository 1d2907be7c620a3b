/*
 * Data records for battle analysis: skill executions with their actions and damage, unit state
 * changes, input time spans, buff value changes and chart points. Frames are counted in two ways,
 * logical and render. Damage entries are grouped under an action by their render frame and target.
 */
using PrincessStudioDefinition.Models.Db;
using PrincessStudioDefinition.Models.Overlay.Enum;
using PrincessStudioDefinition.Utility;
using System.ComponentModel;
using System.Text.Json.Serialization;
using Elements.Battle.Core;

namespace PrincessStudioDefinition.Models.Battle
{
    public class UnitSkillExecData
    {
        public enum SkillState
        {
            [Description("正常释放")]
            NORMAL,
            [Description("被取消")]
            CANCEL
        }
        public int Unitid { get; set; }
        public string UnitName { get; set; }

        public int SkillID { get; set; }

        public string SkillName { get; set; } = string.Empty;

        public SkillState CurrentSkillState { get; set; }

        public List<UnitActionExecData> ActionExecDatas { get; set; } = new List<UnitActionExecData>();
        public int StartLogicalFrameCount { get; set; }

        public int StartRenderFrameCount { get; set; }

        public int EndLogicalFrameCount { get; set; }

        public int EndRenderFrameCount { get; set; }

        public string GetDescribeA()
        {
            return "释放技能" + SkillName;
        }

        public void TryAddDamageData(PlayerDamageData damageData)
        {
            // An action matches when it ran on the same render frame and its targets include the
            // damaged unit's cached search name.
            var matching = ActionExecDatas.Find(a => a.ExecRenderFrameCount == damageData.RenderFrameCount && a.TargetNames.Contains(damageData.Target.CacheSearchName()));
            if (matching == null)
            {
                // Damage that fits no recorded action gets its own action, marked Additional so it
                // can be told apart from the skill's scripted actions.
                var action = new UnitActionExecData();
                action.Additional = true;
                action.AddDamageDes(damageData);
                ActionExecDatas.Add(action);
            }
            else
            {
                matching.AddDamageDes(damageData);
            }
        }
    }
    public struct UnitStateChangeData
    {
        public int CurrentLogicalFrameCount { get; set; }

        public int CurrentRenderFrameCount { get; set; }
        public ActionState ChangStateFrom { get; set; }

        public ActionState ChangStateTo { get; set; }
        public string Description { get; set; }

        public UnitStateChangeData(int currentLogicalFrameCount, ActionState changStateFrom, ActionState changStateTo, string describe = "", int currentRenderFrameCount = default)
        {
            CurrentLogicalFrameCount = currentLogicalFrameCount;
            ChangStateFrom = changStateFrom;
            ChangStateTo = changStateTo;
            Description = describe;
            CurrentRenderFrameCount = currentRenderFrameCount;
        }

        public readonly string GetMainDescribe()
        {
            // The modulo wraps the state index into the label table. For example, with 10 labels,
            // state 12 shows label 2.
            return "切换到" + BattleData.StateLabels[(int)ChangStateTo % BattleData.StateLabels.Length] + "状态";
        }
    }

    public class UnitStateInputData
    {
        public int StartLogicalFrameCount { get; set; }

        public int StartRenderFrameCount { get; set; }

        public int EndLogicalFrameCount { get; set; }

        public int EndRenderFrameCount { get; set; }

        public int Type { get; set; }

        public int SkillID { get; set; }

        public UnitStateInputData()
        {

        }

        public UnitStateInputData(int startLogicalFrameCount, int startRenderFrameCount, int endLogicalFrameCount, int endRenderFrameCount, int type, Action onclick, int skillID = default)
        {
            StartLogicalFrameCount = startLogicalFrameCount;
            StartRenderFrameCount = startRenderFrameCount;
            EndLogicalFrameCount = endLogicalFrameCount;
            EndRenderFrameCount = endRenderFrameCount;
            Type = type;
            Onclick = onclick;
            SkillID = skillID;
        }

        /// <summary>
        /// The click handler is a delegate, so it is left out of JSON and is null after
        /// deserialization.
        /// </summary>
        [JsonIgnore]
        public Action Onclick { get; set; }

        public UnitSkillExecData SkillData { get; set; } = new UnitSkillExecData();
    }

    public class ValChangeData
    {
        public UnitCtrl.BuffParamKind BuffParam { get; set; }
        public int Unit { get; set; }

        public string Source { get; set; } = string.Empty;

        /// <summary>
        /// The default of -1 marks that no part was set.
        /// </summary>
        public int Part { get; set; } = -1;

        public int LogicalFrameCount { get; set; }

        public int Val { get; set; }
    }

    public class ValueChangeData
    {
        public int Index { get; set; }
        public double Hp { get; set; }
        public int Damage { get; set; }

        public string Description { get; set; }
        public double XValue { get; set; }

        public double YValue { get; set; }

        public ValueChangeData()
        {

        }
        /// <summary>
        /// The index, HP and description keep their default values.
        /// </summary>
        public ValueChangeData(double x, double y)
        {
            XValue = x;
            YValue = y;
        }

        public ValueChangeData(double x, double y, double hp, string describe)
        {
            XValue = x;
            YValue = y;
            Hp = hp;
            Description = describe;
        }

        public ValueChangeData(int index, double x, double y, double hp, string describe)
        {
            Index = index;
            XValue = x;
            YValue = y;
            Hp = hp;
            Description = describe;
        }
    }
}
