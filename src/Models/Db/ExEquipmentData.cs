/*
 * Maps ex_equipment_data, keyed by ex equipment id, with its rarity.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrincessStudioDefinition.Models.Db;

[Table("ex_equipment_data")]
public class ExEquipmentData
{
    [Key, Column("ex_equipment_id")] public long ExEquipmentId { get; set; }
    [Column("rarity")] public long Rarity { get; set; }
}
