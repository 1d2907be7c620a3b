/*
 * Holds one talent id with its accumulated point total.
 */
namespace PrincessStudioDefinition.Models
{
    public class TalentLevelInfo
    {
        public int TalentId { get; set; }

        public long TotalPoint { get; set; }
    }
}
