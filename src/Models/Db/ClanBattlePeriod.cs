/*
 * Maps clan_battle_period, and reads only its clan_battle_id key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrincessStudioDefinition.Models.Db;

[Table("clan_battle_period")]
public class ClanBattlePeriod
{
    [Key, Column("clan_battle_id")] public long ClanBattleId { get; set; }
}
