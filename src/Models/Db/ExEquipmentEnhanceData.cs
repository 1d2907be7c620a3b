/*
 * Maps keyless ex_equipment_enhance_data rows, each with a rarity, a total point count and a
 * rankup level.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace PrincessStudioDefinition.Models.Db;

[Table("ex_equipment_enhance_data"), Keyless]
public class ExEquipmentEnhanceData
{
    [Column("rarity")] public long Rarity { get; set; }
    [Column("total_point")] public long TotalPoint { get; set; }
    [Column("rankup_level")] public long RankupLevel { get; set; }
}
