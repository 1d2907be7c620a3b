/*
 * Maps keyless unique_equipment_enhance_data rows, each a slot, an enhance level, a total point
 * count and a rank. FromEnhanceLevel takes the level first and the slot second, the reverse of the
 * column order here, so check the arguments' order when calling it.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace PrincessStudioDefinition.Models.Db;

[Table("unique_equipment_enhance_data"), Keyless]
public class UniqueEquipmentEnhanceData
{
    [Column("equip_slot")] public long EquipSlot { get; set; }
    [Column("enhance_level")] public long EnhanceLevel { get; set; }
    [Column("total_point")] public long TotalPoint { get; set; }
    [Column("rank")] public long Rank { get; set; }

    /// <summary>Null when the slot has no row for that level.</summary>
    public static UniqueEquipmentEnhanceData FromEnhanceLevel(long level, long slot) =>
        MasterDataContext.Instance.UniqueEquipmentEnhanceDatas.FirstOrDefault(e => e.EnhanceLevel == level && e.EquipSlot == slot);
}
