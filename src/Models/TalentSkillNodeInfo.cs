/*
 * Holds one talent skill node id with its enhance level.
 */
namespace PrincessStudioDefinition.Models
{
    public class TalentSkillNodeInfo
    {
        public long NodeId { get; set; }

        public int EnhanceLevel { get; set; }
    }
}
