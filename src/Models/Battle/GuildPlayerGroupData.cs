/*
 * Stores one guild battle party setup: enemy selection, a six-entry SelectedUb list, HP and
 * barrier options, the player units in PlayerData, and per-slot UB timing lists in UBExecTimeData.
 * The parameterless constructor leaves UBExecTimeData empty, while the count constructor and Fix
 * guarantee at least six lists, so code that indexes entries 0 to 5 needs an object built with a
 * count or repaired by Fix. UnitData.FromProto flattens a CharacterProto into the unit record kept
 * in PlayerData.
 */
using System.Collections.Generic;
using System.Linq;
using PrincessStudioDefinition.Utility;

namespace PrincessStudioDefinition.Models.Battle
{
    public class GuildPlayerGroupData
    {
        public int CurrentGuildMonth { get; set; } = 9;


        public int CurrentGuildEnemyNum { get; set; } = 1;


        public GuildRandomData TimeLineData { get; set; } = new GuildRandomData();


        public bool UseAutoMode { get; set; }


        public int SelectedEnemyID { get; set; }


        /// <summary>
        /// Starts with six zero entries.
        /// </summary>
        public List<int> SelectedUb { get; set; } = new List<int>
        {
            0, 0, 0, 0, 0, 0
        };


        public bool IsViolent { get; set; }


        public bool UsePlayerSettingHP { get; set; }


        public int PlayerSetingHP { get; set; }


        public bool UseLogBarrier { get; set; }


        public AddedPlayerData PlayerData { get; set; } = new AddedPlayerData();



        public bool IsSpecialBoss { get; set; }



        public int SpecialBossID { get; set; }



        public int SpecialInputValue { get; set; }



        public List<List<float>> UBExecTimeData { get; set; } = new List<List<float>>();



        public int CurrentTurn { get; set; } = 1;


        /// <summary>
        /// A plain new GuildPlayerGroupData() binds here rather than to the count overload, because
        /// C# prefers the candidate that needs no default arguments filled in; UBExecTimeData
        /// therefore stays an empty list.
        /// </summary>
        public GuildPlayerGroupData()
        {
        }


        /// <summary>
        /// Always creates at least six empty lists. A larger count adds more.
        /// </summary>
        public GuildPlayerGroupData(int count = 6)
        {
            UBExecTimeData = new List<List<float>>();
            if (count < 6)
                count = 6;
            for (int i = 0; i < count; i++)
                UBExecTimeData.Add(new List<float>());
        }


        public GuildPlayerGroupData(List<List<float>> UBExecTimeData)
        {
            this.UBExecTimeData = UBExecTimeData;
        }


        /// <summary>
        /// Sorts each timing list ascending in place; foreach throws if UBExecTimeData is null, so
        /// Fix should run first whenever that can happen.
        /// </summary>
        public void SortUbTimes()
        {
            foreach (List<float> item in UBExecTimeData)
                item.Sort();
        }


        /// <summary>
        /// A null UBExecTimeData becomes six empty lists, and a shorter one is padded to six: two
        /// lists become six, with four empty ones added. Lists beyond the sixth are kept untouched.
        /// </summary>
        public void Fix()
        {
            if (UBExecTimeData == null)
            {
                UBExecTimeData = new List<List<float>>();
                for (int i = 0; i < 6; i++)
                    UBExecTimeData.Add(new List<float>());
            }


            if (UBExecTimeData.Count < 6)
            {
                while (UBExecTimeData.Count < 6)
                    UBExecTimeData.Add(new List<float>());
            }
        }


        public class AddedPlayerData
        {
            public List<UnitData> PlayrCharacters { get; set; } = new List<UnitData>();
        }


        public class GuildRandomData
        {
        }


        public class UnitData
        {
            public int UnitId { get; set; }


            public int Love { get; set; }


            public int Level { get; set; } = 1;


            public int Rarity { get; set; } = 1;


            public int Rank { get; set; } = 1;


            public int[] EquipLevel { get; set; }


            public int[] SkillLevel { get; set; }


            public Dictionary<int, int> PlayLoveDic { get; set; }


            public int UniqueEqLv { get; set; }


            /// <summary>
            /// Maps '-' to -1 and a digit character to its value by subtracting the code of '0', so
            /// '7' becomes 7.
            /// </summary>
            private static int ToInt(char c)
            {
                if (c == '-')
                    return -1;


                return c - 48;
            }


            public static UnitData FromProto(CharacterProto proto, CharacterProto[] characters)
            {
                // Each character of proto.equip becomes one EquipLevel entry through ToInt.
                // SkillLevel is ordered ub, s1, s2, ex. The love map from GetLoveDict is narrowed
                // to int keys and values.
                return new UnitData
                {
                    UniqueEqLv = (int)proto.unique_equip_level,
                    Love = (int)proto.love,
                    Rarity = (int)proto.rarity,
                    Level = (int)proto.level,
                    UnitId = (int)proto.unit_id,
                    Rank = (int)proto.promotion,
                    EquipLevel = proto.equip.Select(ToInt).ToArray(),
                    SkillLevel = new int[4] { (int)proto.ublevel, (int)proto.s1level, (int)proto.s2level, (int)proto.exlevel },
                    PlayLoveDic = proto.GetLoveDict(characters).ToDictionary(p => (int)p.Key, p => (int)p.Value)
                };
            }
        }
    }
}
