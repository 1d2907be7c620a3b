/*
 * Pairs a skill id with its level, both stored as long values.
 */
namespace PrincessStudioDefinition.Models
{
    public class SkillInfo
    {
        public long skill_id { get; set; }

        public long skill_level { get; set; }
    }
}
