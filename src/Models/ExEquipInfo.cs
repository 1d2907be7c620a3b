/*
 * Maps ex equipment between serial ids and (equipment id, rank) pairs using a table generated once
 * from master data. GenerateUserExEquip lists, for each ex equipment, one entry per enhance record
 * of the same rarity, numbered from 1. The two converters search that list and fall back to 0 when
 * nothing matches.
 */
using PrincessStudioDefinition.Models.Db;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrincessStudioDefinition.Models
{
    public class ExEquipInfo
    {
        /// <summary>
        /// Filled on the first GenerateUserExEquip call and reused by every later call.
        /// </summary>
        private static List<User_Ex_Equip> cache;

        public long slot { get; set; }

        public long serial_id { get; set; }

        public long ex_equipment_id { get; set; }

        public long rank { get; set; }

        public class User_Ex_Equip
        {
            public int? serial_id { get; set; }

            public int? ex_equipment_id { get; set; }

            public int enhancement_pt { get; set; }

            public int rank { get; set; }

            public int protection_flag { get; set; }
        }

        public static ExEquipInfo FromSerialToEquipId(ExEquipInfo exEquipInfo)
        {
            // Both lookups find the same first entry with that serial; a serial outside the table
            // gives id 0 and rank 0.
            return new ExEquipInfo
            {
                slot = exEquipInfo.slot,
                serial_id = exEquipInfo.serial_id,
                ex_equipment_id = GenerateUserExEquip().FirstOrDefault(x => x.serial_id == exEquipInfo.serial_id)?.ex_equipment_id ?? 0,
                rank = GenerateUserExEquip().FirstOrDefault(x => x.serial_id == exEquipInfo.serial_id)?.rank ?? 0
            };
        }

        public static ExEquipInfo FormEquipIdToSerial(ExEquipInfo exEquipInfo)
        {
            // Takes the first entry matching both id and rank, so when several entries share a
            // pair the lowest serial wins; no match gives serial 0.
            return new ExEquipInfo
            {
                slot = exEquipInfo.slot,
                serial_id = GenerateUserExEquip().FirstOrDefault(x => x.ex_equipment_id == exEquipInfo.ex_equipment_id && x.rank == exEquipInfo.rank)?.serial_id ?? 0,
                ex_equipment_id = exEquipInfo.ex_equipment_id,
                rank = exEquipInfo.rank
            };
        }

        public static IReadOnlyList<User_Ex_Equip> GenerateUserExEquip()
        {
            if (cache == null)
            {
                List<User_Ex_Equip> list = new List<User_Ex_Equip>();
                // Serials run across all equipment: two pieces with three matching enhance rows
                // each get 1 to 3 and 4 to 6.
                int serialId = 1;
                foreach (ExEquipmentData exEquipment in MasterDataContext.Instance.exEquipmentDatas)
                {
                    foreach (ExEquipmentEnhanceData enhance in MasterDataContext.Instance.exEquipmentEnhanceDatas.Where(x => x.Rarity == exEquipment.Rarity))
                    {
                        list.Add(new User_Ex_Equip
                        {
                            serial_id = serialId,
                            ex_equipment_id = Convert.ToInt32(exEquipment.ExEquipmentId),
                            enhancement_pt = Convert.ToInt32(enhance.TotalPoint),
                            rank = Convert.ToInt32(enhance.RankupLevel),
                            protection_flag = 1
                        });
                        serialId++;
                    }
                }

                cache = list;
            }

            return cache;
        }
    }
}
