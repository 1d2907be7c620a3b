/*
 * Declares the master tables as whole arrays behind one settable static Instance. Lookup helpers
 * on the row classes, such as SkillData.FromSkillId, read through that Instance and filter the
 * array with LINQ, so every lookup scans a full table. masterContextCache is the subclass shown
 * here that fills these arrays from SQLite.
 */
namespace PrincessStudioDefinition.Models.Db;

/// <summary>
/// The master tables as arrays. AssetController.StaticInitialize sets Instance before anything reads it.
/// </summary>
public abstract class MasterDataContext
{
    /// <summary>
    /// A plain settable static with no guard, so a read before it is set gives null.
    /// masterContextCache declares its own Instance of another type, which hides this one, so each
    /// must be set on its own.
    /// </summary>
    public static MasterDataContext Instance { get; set; }

    /// <summary>
    /// Each property returns a whole table. Callers filter it themselves and get no index.
    /// </summary>
    public abstract UnitData[] UnitData { get; }
    public abstract UnitSkillData[] UnitSkillData { get; }
    public abstract SkillData[] SkillData { get; }
    public abstract SkillAction[] SkillActions { get; }
    public abstract EnemyParameter[] EnemyParameters { get; }
    public abstract TalentQuestEnemyParameter[] talentQuestEnemyParameters { get; }
    public abstract EnemyMParts[] EnemyMParts { get; }
    public abstract ClanBattle2MapData[] ClanBattle2MapData { get; }
    public abstract ClanBattlePeriod[] clanBattlePeriods { get; }
    public abstract UnlockRarity6[] UnlockRarity6s { get; }
    public abstract CharaStoryStatus[] CharaStoryStatuses { get; }
    public abstract UnitPromotion[] UnitPromotions { get; }
    public abstract EquipmentData[] EquipmentDatas { get; }
    public abstract EquipmentEnhanceData[] EquipmentEnhanceDatas { get; }
    public abstract UniqueEquipmentEnhanceData[] UniqueEquipmentEnhanceDatas { get; }
    public abstract UnitUniqueEquipment[] UnitUniqueEquipments { get; }
    public abstract ExEquipmentData[] exEquipmentDatas { get; }
    public abstract ExEquipmentEnhanceData[] exEquipmentEnhanceDatas { get; }
}
