/*
 * Maps skill_data rows, each a skill id, a name and ten action id columns. FromSkillId finds a row
 * by id in the cached table.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrincessStudioDefinition.Models.Db;

[Table("skill_data")]
public class SkillData
{
    [Key, Column("skill_id")] public long SkillId { get; set; }
    [Column("name")] public string Name { get; set; }
    /// <summary>
    /// Unused action columns hold 0. Actions drops them but keeps the order, so action_1 = 10,
    /// action_2 = 0 and action_3 = 30 give [10, 30].
    /// </summary>
    [Column("action_1")] public long Action1 { get; set; }
    [Column("action_2")] public long Action2 { get; set; }
    [Column("action_3")] public long Action3 { get; set; }
    [Column("action_4")] public long Action4 { get; set; }
    [Column("action_5")] public long Action5 { get; set; }
    [Column("action_6")] public long Action6 { get; set; }
    [Column("action_7")] public long Action7 { get; set; }
    [Column("action_8")] public long Action8 { get; set; }
    [Column("action_9")] public long Action9 { get; set; }
    [Column("action_10")] public long Action10 { get; set; }

    /// <summary>The non-zero action ids in column order.</summary>
    [NotMapped]
    public long[] Actions => new[] { Action1, Action2, Action3, Action4, Action5, Action6, Action7, Action8, Action9, Action10 }
        .Where(a => a != 0).ToArray();

    /// <summary>
    /// First throws when no skill has the id, unlike SkillAction.FromActionId, which returns null.
    /// </summary>
    public static SkillData FromSkillId(long skillId) =>
        MasterDataContext.Instance.SkillData.First(s => s.SkillId == skillId);
}
