using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace PrincessStudioDefinition.Models.Db;

[Table("unit_unique_equipment"), Keyless]
public class UnitUniqueEquipment
{
    [Column("unit_id")] public long UnitId { get; set; }
    [Column("equip_slot")] public long EquipSlot { get; set; }
    [Column("equip_id")] public long EquipId { get; set; }

    /// <summary>The equip id of the unit's unique equipment in that slot, null when it has none.</summary>
    public static long? GetUnitUniqueEquip(long unitId, long slot) =>
        MasterDataContext.Instance.UnitUniqueEquipments.FirstOrDefault(e => e.UnitId == unitId && e.EquipSlot == slot)?.EquipId;
}
