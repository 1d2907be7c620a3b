/*
 * Describes one equipment slot and builds instances from master data; the id 999999 marks an empty
 * slot in the default and in every factory here. FromParams memoizes results by id and level under
 * a lock, while MaxLevel and Empty build a fresh object on each call.
 */
using System.Collections.Generic;
using PrincessStudioDefinition.Models.Db;

namespace PrincessStudioDefinition.Models
{
    public class EquipInfo
    {
        public long id { get; set; } = 999999;

        public long enhancement_level { get; set; }

        public long enhancement_pt { get; set; }

        public int is_slot { get; set; }

        /// <summary>
        /// Shared by all callers; the code here never removes entries.
        /// </summary>
        static Dictionary<(long id, int enhancement_level), EquipInfo> cache = new();

        static EquipInfo FromParamsInternal(long id, int enhancement_level)
        {
            if (id == 999999)
            {
                return new EquipInfo();
            }
            else
            {

                // Points come from the enhance record for the equipment's promotion level and the
                // requested level; a missing record gives 0.
                return new EquipInfo
                {
                    id = id,
                    enhancement_level = enhancement_level,
                    is_slot = 1,
                    enhancement_pt = (EquipmentEnhanceData.FromLevel(EquipmentData.FromId(id).PromotionLevel, enhancement_level)?.TotalPoint) ?? 0,
                };
            }
        }

        /// <summary>
        /// The lock keeps concurrent first calls from building the same key twice. The cached
        /// instance itself is returned, so changing it changes what later callers receive.
        /// </summary>
        public static EquipInfo FromParams(long id, int enhancement_level)
        {
            lock (cache)
            {
                if (!cache.ContainsKey((id, enhancement_level)))
                {
                    cache[(id, enhancement_level)] = FromParamsInternal(id, enhancement_level);
                }
                return cache[(id, enhancement_level)];
            }
        }

        public static EquipInfo MaxLevel(long id)
        {
            // Id 0 is treated as empty here too, yet the result carries id 999999.
            if (id == 999999 || id == 0)
            {
                return new EquipInfo();
            }

            var max = EquipmentEnhanceData.MaxLevel(EquipmentData.FromId(id).PromotionLevel);
            return new EquipInfo
            {
                id = id,
                enhancement_level = max.EnhanceLevel,
                is_slot = 1,
                enhancement_pt = max.TotalPoint,
            };
        }

        public static EquipInfo Empty()
        {
            return new EquipInfo
            {
                id = 999999,
            };
        }
    }
}
