/*
 * Logs one executed unit action with its targets, frames, outcome, description and damage entries.
 * CanCombine merges this entry's first target or its description into another entry, and the
 * getters shape the text for display.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ComponentModel;

namespace PrincessStudioDefinition.Models.Battle
{
    public class UnitActionExecData
    {
        public enum ActionState
        {
            [Description("正常释放")]
            NORMAL,
            [Description("未命中")]
            MISS,
            [Description("被取消")]
            CANCEL_BY_SKILL,
            [Description("被条件分支取消")]
            CANCEL_BY_IFFORALL,
            [Description("被系统取消")]
            CANCEL_BY_COVENT
        }

        public int Unitid { get; set; }

        public List<string> TargetNames { get; set; } = new List<string>();

        public int ActionID { get; set; }

        public string ActionType { get; set; }

        public int ExecLogicalFrame { get; set; }

        public int ExecRenderFrameCount { get; set; }

        public ActionState Result { get; set; }

        public string Describe { get; set; } = string.Empty;

        public List<int> DamageList { get; set; } = new();

        public bool Additional { get; set; }

        public List<PlayerDamageData> PlayerDamages { get; set; } = new();


        /// <summary>
        /// Although it returns only a flag, it changes the argument. If this entry's first target
        /// is absent there, it is added; otherwise Describe is appended after a slash when not
        /// already contained. For example, targets [A] merged with [B] become [A, B]. TargetNames
        /// must hold at least one element, or indexing [0] throws.
        /// </summary>
        public bool CanCombine(UnitActionExecData unitActionExecData)
        {
            if (unitActionExecData == null)
                return false;

            if (!unitActionExecData.TargetNames.Contains(TargetNames[0]))
            {
                unitActionExecData.TargetNames.Add(TargetNames[0]);
            }
            else if (!unitActionExecData.Describe.Contains(Describe))
            {
                unitActionExecData.Describe = unitActionExecData.Describe + "/" + Describe;
            }

            return true;
        }

        public string GetTarget()
        {
            string result = string.Join("、", TargetNames);
            // Reads the caller's method name from the stack trace; only a caller named
            // CreateTimeLineDataA gets the labelled form with a line break and Describe.
            if (new StackTrace().GetFrame(1).GetMethod().Name == "CreateTimeLineDataA")
            {
                return "目标：" + result + "\r\n" + Describe;
            }

            return result;
        }

        public string GetDescribe()
        {
            // A Describe of exactly two lines yields the second line; one line or three or more
            // lines return Describe whole.
            string[] lines = Describe.Split("\n");
            if (lines.Length != 2)
            {
                return Describe;
            }

            return lines[1];
        }

        public void AddDamageDes(PlayerDamageData damageData)
        {
            PlayerDamages.Add(damageData);
        }
    }
}
