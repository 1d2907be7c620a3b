/*
 * Maps keyless unlock_rarity_6 rows, each a unit id, a slot id and an unlock flag.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace PrincessStudioDefinition.Models.Db;

[Table("unlock_rarity_6"), Keyless]
public class UnlockRarity6
{
    [Column("unit_id")] public long UnitId { get; set; }
    [Column("slot_id")] public long SlotId { get; set; }
    [Column("unlock_flag")] public long UnlockFlag { get; set; }
}
