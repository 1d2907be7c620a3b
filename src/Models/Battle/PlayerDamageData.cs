/*
 * Records one damage hit with its frames, crit flag, crit rate, crit damage multiplier and skill
 * id. The full constructor clamps the rate through Check.
 */
namespace PrincessStudioDefinition.Models.Battle
{
    public class PlayerDamageData
    {
        public int LogicalFrameCount { get; set; }

        public int RenderFrameCount { get; set; }

        public long DealtDamage { get; set; }

        public bool IsCritical { get; set; }

        public float CriticalRate { get; set; }

        /// <summary>
        /// The constructor fills this from a float parameter, widened to double.
        /// </summary>
        public double CriticalDamageRateDoubled { get; set; }

        public int SkillId { get; set; }

        public bool CanAddToTotal { get; set; }

        public int Target { get; set; }

        public int Source { get; set; }

        /// <summary>
        /// Leaves CriticalRate unclamped; Check has to be called after setting it.
        /// </summary>
        public PlayerDamageData()
        {

        }
        public PlayerDamageData(int logicalFrameCount, int renderFrameCount, long damage, bool isCri, float criValue, float criDamageValue, int actionid)
        {
            LogicalFrameCount = logicalFrameCount;
            RenderFrameCount = renderFrameCount;
            DealtDamage = damage;
            IsCritical = isCri;
            CriticalRate = criValue;
            CriticalDamageRateDoubled = criDamageValue;
            SkillId = actionid;
            Check();
        }

        /// <summary>
        /// Clamps CriticalRate into 0 to 1: 1.3 becomes 1 and -0.2 becomes 0. NaN fails both
        /// comparisons and passes through unchanged.
        /// </summary>
        public void Check()
        {
            if (CriticalRate < 0f)
            {
                CriticalRate = 0f;
            }


            if (CriticalRate > 1f)
            {
                CriticalRate = 1f;
            }
        }

        /// <summary>
        /// Unpadded frame stamp such as "[42/120]", unlike the aligned form in LogData.
        /// </summary>
        public string GetFrame()
        {
            return "[" + LogicalFrameCount + "/" + RenderFrameCount + "]";
        }
    }
}
