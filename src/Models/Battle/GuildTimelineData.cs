/*
 * Bundles one simulated guild battle timeline: the party setup, the seed, per-unit histories of
 * state, abnormal states, HP, TP, skill use and damage, plus boss defence changes and running clan
 * damage. Only the properties without JsonIgnore go through System.Text.Json: PlayerGroupData,
 * CurrentRandomSeed, UnionBurstExecTime, AllUnitUBList, TimeLineName, ExpectedDamage, BaseDamage,
 * FrameType and PartyType. After deserialization, the excluded histories, images and UB details
 * hold only the empty collections from their initializers.
 */
using System.Collections.Generic;
using Elements;
using Elements.Battle.Core;
using PrincessStudioDefinition.Utility;

namespace PrincessStudioDefinition.Models.Battle
{
    public class GuildTimelineData
    {
        /// <summary>
        /// Built with the parameterless GuildPlayerGroupData constructor, so its UBExecTimeData
        /// starts empty until Fix or the count constructor supplies six lists.
        /// </summary>
        public GuildPlayerGroupData PlayerGroupData { get; set; } = new GuildPlayerGroupData();


        public int CurrentRandomSeed { get; set; }


        [System.Text.Json.Serialization.JsonIgnore]
        public Dictionary<int, List<UnitStateChangeData>> AllUnitStateChangeDic { get; set; } = new();


        [System.Text.Json.Serialization.JsonIgnore]
        public Dictionary<int, List<UnitAbnormalStateChangeData>> AllUnitAbnormalStateDic { get; set; } = new();


        [System.Text.Json.Serialization.JsonIgnore]
        public Dictionary<int, List<ValueChangeData>> AllUnitHPDic { get; set; } = new();


        [System.Text.Json.Serialization.JsonIgnore]
        public Dictionary<int, List<ValueChangeData>> AllUnitTPDic { get; set; } = new();


        [System.Text.Json.Serialization.JsonIgnore]
        public Dictionary<int, List<UnitSkillExecData>> AllUnitSkillExecDic { get; set; } = new();

        [System.Text.Json.Serialization.JsonIgnore]
        public Dictionary<int, List<PlayerDamageData>> PlayerUnitDamageDic { get; set; } = new();


        [System.Text.Json.Serialization.JsonIgnore]
        public List<ValueChangeData> BossDefChangeDic { get; set; } = new();


        [System.Text.Json.Serialization.JsonIgnore]
        public List<ValueChangeData> BossMgcDefChangeDic { get; set; } = new();


        [System.Text.Json.Serialization.JsonIgnore]
        public List<DamageGetData> ClanTotalDamageList { get; set; } = new();


        /// <summary>
        /// No constructor here fills this; it is set separately.
        /// </summary>
        public List<List<float>> UnionBurstExecTime { get; set; } = new();


        public List<int[]> AllUnitUBList { get; set; } = new();


        [System.Text.Json.Serialization.JsonIgnore]
        public List<byte[]> CharImages { get; set; } = new();


        public string TimeLineName { get; set; } = "Unamed Solution";

        [System.Text.Json.Serialization.JsonIgnore]
        public List<UnionBurstDetail> UnionBurstDetails { get; set; } = new();

        public int ExpectedDamage { get; set; }

        public int BaseDamage { get; set; }

        public int FrameType { get; set; }

        /// <summary>
        /// Stored as the enum member's name string rather than its numeric value.
        /// </summary>
        public string PartyType { get; set; } = ePartyType.CLAN_BATTLE.ToString();


        public GuildTimelineData()
        {
        }


        /// <summary>
        /// Passes count through, so the player group gets at least six UB lists.
        /// </summary>
        public GuildTimelineData(int count)
        {
            // Only the player group is replaced; every other property keeps its initializer.
            PlayerGroupData = new GuildPlayerGroupData(count);
        }


        /// <summary>
        /// Stores the given collections by reference, so later changes the caller makes to them
        /// show up here. CharImages, UnionBurstExecTime, UnionBurstDetails, TimeLineName,
        /// ExpectedDamage, BaseDamage, FrameType and PartyType keep their defaults.
        /// </summary>
        public GuildTimelineData(GuildPlayerGroupData playerGroupData, int seed, Dictionary<int, List<UnitStateChangeData>> allUnitStateChangeDic, Dictionary<int, List<UnitAbnormalStateChangeData>> allUnitAbnormalStateDic, Dictionary<int, List<ValueChangeData>> allUnitHPDic, Dictionary<int, List<ValueChangeData>> allUnitTPDic, Dictionary<int, List<UnitSkillExecData>> allUnitSkillExecDic, Dictionary<int, List<PlayerDamageData>> playerUnitDamageDic, List<ValueChangeData> bossDefChangeDic, List<ValueChangeData> bossMgcDefChangeDic, List<DamageGetData> clanTotalDamageList, List<int[]> allUnitUBList)
        {
            CurrentRandomSeed = seed;
            PlayerGroupData = playerGroupData;
            AllUnitStateChangeDic = allUnitStateChangeDic;
            AllUnitAbnormalStateDic = allUnitAbnormalStateDic;
            AllUnitHPDic = allUnitHPDic;
            AllUnitTPDic = allUnitTPDic;
            AllUnitSkillExecDic = allUnitSkillExecDic;
            PlayerUnitDamageDic = playerUnitDamageDic;
            BossDefChangeDic = bossDefChangeDic;
            BossMgcDefChangeDic = bossMgcDefChangeDic;
            ClanTotalDamageList = clanTotalDamageList;
            AllUnitUBList = allUnitUBList;
        }
    }
}
