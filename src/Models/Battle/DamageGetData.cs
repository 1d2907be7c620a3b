/*
 * Records the cumulative dealt and expected damage at one logical frame. The parameterless
 * constructor leaves all values zero, and the other constructor sets all three at once.
 */
namespace PrincessStudioDefinition.Models.Battle
{
    public class DamageGetData
    {
        public int LogicalFrameCount { get; set; }

        public long TotalDealtDamage { get; set; }

        public long TotalExpectedDamage { get; set; }

        public DamageGetData()
        {
        }

        public DamageGetData(int logicalFrameCount, long totalDealtDamage, long totalExpectedDamage)
        {
            LogicalFrameCount = logicalFrameCount;
            TotalDealtDamage = totalDealtDamage;
            TotalExpectedDamage = totalExpectedDamage;
        }
    }
}
