/*
 * Maps equipment_data rows: an equipment id and its promotion level. FromId scans the cached rows
 * and throws when no row has the id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrincessStudioDefinition.Models.Db;

[Table("equipment_data")]
public class EquipmentData
{
    [Key, Column("equipment_id")] public long EquipmentId { get; set; }
    [Column("promotion_level")] public long PromotionLevel { get; set; }

    public static EquipmentData FromId(long id) => MasterDataContext.Instance.EquipmentDatas.First(e => e.EquipmentId == id);
}
