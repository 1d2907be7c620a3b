/*
 * An Entity Framework Core context over a SQLite file, with one DbSet per master table. The table
 * names come from each entity's [Table] attribute. The connection string is static:
 * SetConnectionString stores it for all instances, and OnConfiguring reads it whenever a new
 * context is configured.
 */
using Microsoft.EntityFrameworkCore;

namespace PrincessStudioDefinition.Models.Db;

/// <summary>
/// EF Core over the game's master.db (SQLite). SetConnectionString must run before the first instance is made.
/// </summary>
public class masterContext : DbContext
{
    /// <summary>
    /// This one static value is shared by every instance. A context configured before it is set
    /// gets a null string.
    /// </summary>
    private static string _connectionString;

    public static void SetConnectionString(string connectionString) => _connectionString = connectionString;

    /// <summary>
    /// Entities marked [Keyless] can be queried through their sets, but EF Core will not track or
    /// update them.
    /// </summary>
    public DbSet<UnitData> UnitData { get; set; }
    public DbSet<UnitSkillData> UnitSkillData { get; set; }
    public DbSet<SkillData> SkillData { get; set; }
    public DbSet<SkillAction> SkillAction { get; set; }
    public DbSet<EnemyParameter> EnemyParameter { get; set; }
    public DbSet<TalentQuestEnemyParameter> TalentQuestEnemyParameter { get; set; }
    public DbSet<EnemyMParts> EnemyMParts { get; set; }
    public DbSet<ClanBattle2MapData> ClanBattle2MapData { get; set; }
    public DbSet<ClanBattlePeriod> ClanBattlePeriod { get; set; }
    public DbSet<UnlockRarity6> UnlockRarity6 { get; set; }
    public DbSet<CharaStoryStatus> CharaStoryStatus { get; set; }
    public DbSet<UnitPromotion> UnitPromotion { get; set; }
    public DbSet<EquipmentData> EquipmentData { get; set; }
    public DbSet<EquipmentEnhanceData> EquipmentEnhanceData { get; set; }
    public DbSet<UniqueEquipmentEnhanceData> UniqueEquipmentEnhanceData { get; set; }
    public DbSet<UnitUniqueEquipment> UnitUniqueEquipment { get; set; }
    public DbSet<ExEquipmentData> ExEquipmentData { get; set; }
    public DbSet<ExEquipmentEnhanceData> ExEquipmentEnhanceData { get; set; }

    /// <summary>
    /// The string is read at configuration time, so a change made later affects only contexts
    /// configured after it.
    /// </summary>
    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder) => optionsBuilder.UseSqlite(_connectionString);
}
