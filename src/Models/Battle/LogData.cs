/*
 * One battle log line with a source unit, a type and two frame stamps. FormattedDescription
 * prefixes the text with a right-aligned frame pair.
 */
namespace PrincessStudioDefinition.Models.Battle
{
    public class LogData
    {
        public string Description { get; set; }

        public int LogType { get; set; }

        public int SourceUnitID { get; set; }

        public int LogicalFrameCount { get; set; }

        public int RenderFrameCount { get; set; }

        /// <summary>
        /// PadRight adds spaces after each separator so the numbers right-align: logical 42 and
        /// render 120 give "[  42/  120]" before Description. The columns stay aligned for up to
        /// four logical digits and five render digits.
        /// </summary>
        public string FormattedDescription => "[".PadRight(5 - LogicalFrameCount.ToString().Length) + LogicalFrameCount.ToString() + "/".PadRight(6 - RenderFrameCount.ToString().Length) + RenderFrameCount.ToString() + "]" + Description;

        public LogData(string describe, int logType, int sourceUnitID, int logicalFrameCount = 0, int renderFrameCount = 0)
        {
            Description = describe;
            LogType = logType;
            SourceUnitID = sourceUnitID;
            LogicalFrameCount = logicalFrameCount;
            RenderFrameCount = renderFrameCount;
        }
    }
}
