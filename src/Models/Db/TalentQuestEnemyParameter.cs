/*
 * Maps talent_quest_enemy_parameter, keyed by enemy id, with the enemy's name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrincessStudioDefinition.Models.Db;

[Table("talent_quest_enemy_parameter")]
public class TalentQuestEnemyParameter
{
    [Key, Column("enemy_id")] public long EnemyId { get; set; }
    [Column("name")] public string Name { get; set; }
}
