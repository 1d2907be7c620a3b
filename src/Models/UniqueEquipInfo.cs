/*
 * Builds a unit's unique equipment entry for one slot, adding a rank to the EquipInfo fields.
 */
using PrincessStudioDefinition.Models.Db;

namespace PrincessStudioDefinition.Models
{
    public class UniqueEquipInfo : EquipInfo
    {
        public long rank { get; set; }

        public static UniqueEquipInfo FromParams(long unit_id, int enhancement_level, int equip_slot)
        {
            var unitEquip = UnitUniqueEquipment.GetUnitUniqueEquip(unit_id, equip_slot);
            // No unique equipment for this unit and slot gives null, so callers must check the
            // result.
            if(unitEquip == null)
                return null;
            var equipid = unitEquip.Value;
            // Level 0 sets only the id; is_slot, points and rank stay 0.
            if (enhancement_level == 0)
            {
                return new UniqueEquipInfo
                {
                    id = equipid
                };
            }

            // A missing enhance record gives 0 points and rank 1. Unlike EquipInfo.FromParams,
            // nothing is cached, so each call builds a new object.
            var enhanceData = UniqueEquipmentEnhanceData.FromEnhanceLevel(enhancement_level, equip_slot);
            return new UniqueEquipInfo
            {
                id = equipid,
                is_slot = 1,
                enhancement_level = enhancement_level,
                enhancement_pt = enhanceData?.TotalPoint ?? 0,
                rank = enhanceData?.Rank ?? 1
            };
        }
    }
}
