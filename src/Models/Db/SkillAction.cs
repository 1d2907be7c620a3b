/*
 * Maps skill_action rows, each an action id and its action type. FromActionId returns null instead
 * of throwing when no row has the id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrincessStudioDefinition.Models.Db;

[Table("skill_action")]
public class SkillAction
{
    [Key, Column("action_id")] public long ActionId { get; set; }
    [Column("action_type")] public long ActionType { get; set; }

    /// <summary>Null when no row has the id.</summary>
    public static SkillAction FromActionId(long actionId) =>
        MasterDataContext.Instance.SkillActions.FirstOrDefault(a => a.ActionId == actionId);
}
