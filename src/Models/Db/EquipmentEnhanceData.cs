using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace PrincessStudioDefinition.Models.Db;

[Table("equipment_enhance_data"), Keyless]
public class EquipmentEnhanceData
{
    [Column("promotion_level")] public long PromotionLevel { get; set; }
    [Column("equipment_enhance_level")] public long EnhanceLevel { get; set; }
    [Column("total_point")] public long TotalPoint { get; set; }

    /// <summary>Null when the promotion level has no row for that enhance level.</summary>
    public static EquipmentEnhanceData FromLevel(long promotionLevel, long level) =>
        MasterDataContext.Instance.EquipmentEnhanceDatas.FirstOrDefault(e => e.PromotionLevel == promotionLevel && e.EnhanceLevel == level);

    /// <summary>The highest enhance level of the promotion level.</summary>
    public static EquipmentEnhanceData MaxLevel(long promotionLevel) =>
        MasterDataContext.Instance.EquipmentEnhanceDatas.Where(e => e.PromotionLevel == promotionLevel).MaxBy(e => e.EnhanceLevel);
}
