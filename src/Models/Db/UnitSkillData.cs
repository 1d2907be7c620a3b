/*
 * Maps unit_skill_data, which has one row per unit because unit_id is the key. A row lists the
 * unit's union burst, ten main skill columns and five ex skill columns, each with evolution
 * columns beside it. The single lookup reads the cached table through MasterDataContext.Instance.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrincessStudioDefinition.Models.Db;

[Table("unit_skill_data")]
public class UnitSkillData
{
    [Key, Column("unit_id")] public long UnitId { get; set; }
    /// <summary>
    /// The union burst is a skill id, with a separate column for its evolution.
    /// </summary>
    [Column("union_burst")] public long UnionBurst { get; set; }
    [Column("union_burst_evolution")] public long UnionBurstEvolution { get; set; }
    /// <summary>
    /// Ten main skill columns. Only main skill 1 has an evolution column, main_skill_evolution_1.
    /// </summary>
    [Column("main_skill_1")] public long MainSkill1 { get; set; }
    [Column("main_skill_2")] public long MainSkill2 { get; set; }
    [Column("main_skill_3")] public long MainSkill3 { get; set; }
    [Column("main_skill_4")] public long MainSkill4 { get; set; }
    [Column("main_skill_5")] public long MainSkill5 { get; set; }
    [Column("main_skill_6")] public long MainSkill6 { get; set; }
    [Column("main_skill_7")] public long MainSkill7 { get; set; }
    [Column("main_skill_8")] public long MainSkill8 { get; set; }
    [Column("main_skill_9")] public long MainSkill9 { get; set; }
    [Column("main_skill_10")] public long MainSkill10 { get; set; }
    [Column("main_skill_evolution_1")] public long MainSkillEvolution1 { get; set; }
    /// <summary>
    /// Five ex skill columns, each matched by an ex_skill_evolution column with the same number.
    /// </summary>
    [Column("ex_skill_1")] public long ExSkill1 { get; set; }
    [Column("ex_skill_2")] public long ExSkill2 { get; set; }
    [Column("ex_skill_3")] public long ExSkill3 { get; set; }
    [Column("ex_skill_4")] public long ExSkill4 { get; set; }
    [Column("ex_skill_5")] public long ExSkill5 { get; set; }
    [Column("ex_skill_evolution_1")] public long ExSkillEvolution1 { get; set; }
    [Column("ex_skill_evolution_2")] public long ExSkillEvolution2 { get; set; }
    [Column("ex_skill_evolution_3")] public long ExSkillEvolution3 { get; set; }
    [Column("ex_skill_evolution_4")] public long ExSkillEvolution4 { get; set; }
    [Column("ex_skill_evolution_5")] public long ExSkillEvolution5 { get; set; }

    /// <summary>First throws when the unit has no skill row.</summary>
    public static UnitSkillData FromUnitId(long unitId) =>
        MasterDataContext.Instance.UnitSkillData.First(s => s.UnitId == unitId);
}
