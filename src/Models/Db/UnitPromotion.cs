/*
 * Maps keyless unit_promotion rows: the six equipment slots a unit has at one promotion level.
 * FromParams looks a row up by unit id and rank, where rank is compared against promotion_level.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace PrincessStudioDefinition.Models.Db;

[Table("unit_promotion"), Keyless]
public class UnitPromotion
{
    [Column("unit_id")] public long UnitId { get; set; }
    [Column("promotion_level")] public long PromotionLevel { get; set; }
    /// <summary>999999 marks an empty slot.</summary>
    [Column("equip_slot_1")] public long EquipSlot1 { get; set; }
    [Column("equip_slot_2")] public long EquipSlot2 { get; set; }
    [Column("equip_slot_3")] public long EquipSlot3 { get; set; }
    [Column("equip_slot_4")] public long EquipSlot4 { get; set; }
    [Column("equip_slot_5")] public long EquipSlot5 { get; set; }
    [Column("equip_slot_6")] public long EquipSlot6 { get; set; }

    /// <summary>
    /// First throws when the unit has no row for that rank. Only the first match is returned if
    /// rows repeat.
    /// </summary>
    public static UnitPromotion FromParams(long unitId, int rank) =>
        MasterDataContext.Instance.UnitPromotions.First(p => p.UnitId == unitId && p.PromotionLevel == rank);
}
