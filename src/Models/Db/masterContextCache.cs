/*
 * Serves every MasterDataContext table from one masterContext, held in a static Instance that
 * hides the base Instance. Each table is queried once, on first use, without tracking. The
 * resulting array is kept per entity type and returned as the same array on every later read.
 */
using Microsoft.EntityFrameworkCore;

namespace PrincessStudioDefinition.Models.Db;

/// <summary>
/// Reads each table of the wrapped context once, on first use, and keeps the array.
/// </summary>
public class masterContextCache : MasterDataContext
{
    /// <summary>
    /// It must be set before the first table is read. Otherwise set(Instance) is given null and the
    /// DbSet lambda throws NullReferenceException.
    /// </summary>
    public static new masterContext Instance { get; set; }

    /// <summary>
    /// Tables are keyed by element type. Since each entity type maps to one table, one cache entry
    /// is enough for each.
    /// </summary>
    private readonly Dictionary<Type, Array> _tables = new();

    private T[] Table<T>(Func<masterContext, DbSet<T>> set) where T : class
    {
        // The query runs inside the lock. Concurrent first reads therefore load a table only once,
        // but a slow load also blocks reads of the other tables.
        lock (_tables)
        {
            if (!_tables.TryGetValue(typeof(T), out var rows))
                _tables[typeof(T)] = rows = set(Instance).AsNoTracking().ToArray();
            // The cast always holds, because the array was stored under typeof(T).
            return (T[])rows;
        }
    }

    public override UnitData[] UnitData => Table(c => c.UnitData);
    public override UnitSkillData[] UnitSkillData => Table(c => c.UnitSkillData);
    public override SkillData[] SkillData => Table(c => c.SkillData);
    public override SkillAction[] SkillActions => Table(c => c.SkillAction);
    public override EnemyParameter[] EnemyParameters => Table(c => c.EnemyParameter);
    public override TalentQuestEnemyParameter[] talentQuestEnemyParameters => Table(c => c.TalentQuestEnemyParameter);
    public override EnemyMParts[] EnemyMParts => Table(c => c.EnemyMParts);
    public override ClanBattle2MapData[] ClanBattle2MapData => Table(c => c.ClanBattle2MapData);
    public override ClanBattlePeriod[] clanBattlePeriods => Table(c => c.ClanBattlePeriod);
    public override UnlockRarity6[] UnlockRarity6s => Table(c => c.UnlockRarity6);
    public override CharaStoryStatus[] CharaStoryStatuses => Table(c => c.CharaStoryStatus);
    public override UnitPromotion[] UnitPromotions => Table(c => c.UnitPromotion);
    public override EquipmentData[] EquipmentDatas => Table(c => c.EquipmentData);
    public override EquipmentEnhanceData[] EquipmentEnhanceDatas => Table(c => c.EquipmentEnhanceData);
    public override UniqueEquipmentEnhanceData[] UniqueEquipmentEnhanceDatas => Table(c => c.UniqueEquipmentEnhanceData);
    public override UnitUniqueEquipment[] UnitUniqueEquipments => Table(c => c.UnitUniqueEquipment);
    public override ExEquipmentData[] exEquipmentDatas => Table(c => c.ExEquipmentData);
    public override ExEquipmentEnhanceData[] exEquipmentEnhanceDatas => Table(c => c.ExEquipmentEnhanceData);
}
