/*
 * Maps enemy_parameter rows, keyed by enemy id. Each row gives the unit id behind the enemy, its
 * name, level and rarity, its union burst level, ten main skill levels and five ex skill levels.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrincessStudioDefinition.Models.Db;

[Table("enemy_parameter")]
public class EnemyParameter
{
    [Key, Column("enemy_id")] public long EnemyId { get; set; }
    /// <summary>
    /// example/Program.cs copies this value into the game's enemy table under EnemyId, which lets
    /// the game find the unit for each enemy.
    /// </summary>
    [Column("unit_id")] public long UnitId { get; set; }
    [Column("name")] public string Name { get; set; }
    [Column("level")] public long Level { get; set; }
    [Column("rarity")] public long Rarity { get; set; }
    [Column("union_burst_level")] public long UnionBurstLevel { get; set; }
    /// <summary>
    /// There is one column per main skill slot, numbered 1 to 10, followed by five ex skill columns
    /// numbered 1 to 5.
    /// </summary>
    [Column("main_skill_lv_1")] public long MainSkillLv1 { get; set; }
    [Column("main_skill_lv_2")] public long MainSkillLv2 { get; set; }
    [Column("main_skill_lv_3")] public long MainSkillLv3 { get; set; }
    [Column("main_skill_lv_4")] public long MainSkillLv4 { get; set; }
    [Column("main_skill_lv_5")] public long MainSkillLv5 { get; set; }
    [Column("main_skill_lv_6")] public long MainSkillLv6 { get; set; }
    [Column("main_skill_lv_7")] public long MainSkillLv7 { get; set; }
    [Column("main_skill_lv_8")] public long MainSkillLv8 { get; set; }
    [Column("main_skill_lv_9")] public long MainSkillLv9 { get; set; }
    [Column("main_skill_lv_10")] public long MainSkillLv10 { get; set; }
    [Column("ex_skill_lv_1")] public long ExSkillLv1 { get; set; }
    [Column("ex_skill_lv_2")] public long ExSkillLv2 { get; set; }
    [Column("ex_skill_lv_3")] public long ExSkillLv3 { get; set; }
    [Column("ex_skill_lv_4")] public long ExSkillLv4 { get; set; }
    [Column("ex_skill_lv_5")] public long ExSkillLv5 { get; set; }
}
