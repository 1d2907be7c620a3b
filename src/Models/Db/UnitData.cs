/*
 * Maps unit_data, keyed by unit id, with the unit's name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrincessStudioDefinition.Models.Db;

[Table("unit_data")]
public class UnitData
{
    [Key, Column("unit_id")] public long UnitId { get; set; }
    [Column("unit_name")] public string UnitName { get; set; }
}
