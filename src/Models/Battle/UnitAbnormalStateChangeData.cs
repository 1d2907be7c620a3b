/*
 * Describes one timed abnormal state or buff by its start and end frames. GetDescription picks its
 * text source from IsBuff, and ShowDetail logs that text with the duration in seconds.
 */
using System;
using Elements.Battle.Core;
using PrincessStudioDefinition.Utility;

namespace PrincessStudioDefinition.Models.Battle
{
    public class UnitAbnormalStateChangeData
    {
        public bool IsFinish { get; set; }

        public bool Enable { get; set; }

        public int StartLogicalFrameCount { get; set; }

        public int StartRenderFrameCount { get; set; }

        public int EndLogicalFrameCount { get; set; }

        public int EndRenderFrameCount { get; set; }

        public eAbnormalState CurrentAbnormalState { get; set; }

        public float MainValue { get; set; }

        public bool IsBuff { get; set; }

        public int BuffParamKind { get; set; }

        public string GetDescription()
        {
            if (IsBuff)
            {
                // BuffParamKind is stored as an int and cast back to the UnitCtrl enum for its
                // description, which is followed by MainValue.
                return ((UnitCtrl.BuffParamKind)BuffParamKind).GetDescription() + " " + MainValue;
            }

            return CurrentAbnormalState.GetDescription();
        }
        public void ShowDetail()
        {
            // Divides the logical frame span by 60, so a span of 90 frames logs as 1.5s.
            var seconds = (EndLogicalFrameCount - StartLogicalFrameCount) / 60f;
            Log.Message($"{GetDescription()} {seconds}s");
        }
    }
}
