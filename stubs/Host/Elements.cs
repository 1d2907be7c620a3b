// Stand-in for the game's own types (namespace Elements): the enums and the log record the battle callbacks
// hand over, and the game's master-data manager as plain tables that the host fills.
namespace Elements
{
    public enum ePartyType
    {
        CLAN_BATTLE = 1,
        ClanBattle = 2,
        ClanBattleMultiWave = 3,
        ClanBattleOneWave = 4,
        TrainingArenaQuest_S1 = 8,
        TrainingArenaQuest_S2 = 9,
        TrainingArenaQuest_S3 = 10,
        TrainingArenaQuest_S4 = 11,
        TrainingArenaQuest_S5 = 12,
    }

    public enum eBattleLogType
    {
        Miss = 1,
        Damage,
        AbnormalState,
        Heal,
        BufDebuf,
        ChangeActionState,
        ChangeSkillState,
        GetSetEnergy,
        ClaimAdditionalAction,
        Supply,
        SupplyMultiply,
        WaveEnd,
        ValueCountSum,
        ShortNameOver,
    }

    public enum eMissLogType
    {
        Dodge = 1,
        Absorb,
        Invalid,
    }

    public enum eSetEnergyType
    {
        通常 = 0,
        相手に対する吸収する = 1,
        回復 = 2,
    }

    public class BattleLogData
    {
        public int battle_log_type;
        public int type;
        public int target_unit_id;
        public int target_is_own_unit;
        public int source_unit_id;
        public int source_is_own_unit;
        public int action_id;
        public int frame;
        public long value1;
        public long value2;
        public int value3;
        public int duration;
        public long current_value;
        public int wave_count;

        public void SetBattleLogType(int value) => battle_log_type = value;
        public void SetTargetUnitId(int value) => target_unit_id = value;
        public void SetType(int value) => type = value;
        public void SetFrame(int value) => frame = value;
    }

    public class ManagerSingleton<T> where T : new()
    {
        public static T Instance { get; } = new();
    }
}

namespace Elements.Battle.Core
{
    public enum ActionState
    {
        Idle,
        Attack,
        UnionBurst,
        Skill,
        Walk,
        Damage,
        Summon,
        Dead,
        GameStart,
        Lose,
    }

    public enum eAbnormalState
    {
        NONE,
        POISON,
        PARALYSIS,
        SLOW,
        HASTE,
        STUN,
    }
}

namespace Elements.Data
{
    public class MasterDataManager
    {
        public MasterTable masterEnemyParameter { get; } = new();
        public MasterTable masterTalentQuestEnemyParameter { get; } = new();

        public class Row
        {
            public long unit_id;
        }

        /// <summary>Rows keyed by enemy id; Get throws KeyNotFoundException for an id the host did not add.</summary>
        public class MasterTable : Dictionary<long, Row>
        {
            public Row Get(long id) => this[id];
        }
    }
}
