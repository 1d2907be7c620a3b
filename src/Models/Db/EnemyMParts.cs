/*
 * Maps enemy_m_parts: for each enemy id, which is the key, there are four columns of child enemy
 * parameter ids.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrincessStudioDefinition.Models.Db;

[Table("enemy_m_parts")]
public class EnemyMParts
{
    [Key, Column("enemy_id")] public long EnemyId { get; set; }
    [Column("child_enemy_parameter_1")] public long ChildEnemyParameter1 { get; set; }
    [Column("child_enemy_parameter_2")] public long ChildEnemyParameter2 { get; set; }
    [Column("child_enemy_parameter_3")] public long ChildEnemyParameter3 { get; set; }
    [Column("child_enemy_parameter_4")] public long ChildEnemyParameter4 { get; set; }
}
