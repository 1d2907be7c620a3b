/*
 * Maps keyless rows of clan_battle_2_map_data: a clan battle id, a starting lap number and a
 * phase.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace PrincessStudioDefinition.Models.Db;

[Table("clan_battle_2_map_data"), Keyless]
public class ClanBattle2MapData
{
    [Column("clan_battle_id")] public long ClanBattleId { get; set; }
    [Column("lap_num_from")] public long LapNumFrom { get; set; }
    [Column("phase")] public long Phase { get; set; }
}
