/*
 * Maps rows of chara_story_status, each of which holds up to five status type and rate pairs and
 * ten chara ids. GetBonusParam takes a unit id, finds every row whose chara ids include that
 * unit's chara id, and adds up the rates per status name. The rows come from
 * MasterDataContext.Instance, so that must be set before the first call.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrincessStudioDefinition.Models.Db;

[Table("chara_story_status")]
public class CharaStoryStatus
{
    /// <summary>The unit status names, indexed by status_type.</summary>
    private static readonly string[] StatusNames =
    {
        "", "hp", "atk", "def", "magic_str", "magic_def", "physical_critical", "magic_critical", "wave_hp_recovery",
        "wave_energy_recovery", "dodge", "physical_penetrate", "magic_penetrate", "life_steal", "hp_recovery_rate",
        "energy_recovery_rate", "energy_reduce_rate", "accuracy",
    };

    /// <summary>
    /// story_id is the key, so each story has one row, and one row adds all five of its pairs.
    /// </summary>
    [Key, Column("story_id")] public long StoryId { get; set; }
    [Column("status_type_1")] public long StatusType1 { get; set; }
    [Column("status_type_2")] public long StatusType2 { get; set; }
    [Column("status_type_3")] public long StatusType3 { get; set; }
    [Column("status_type_4")] public long StatusType4 { get; set; }
    [Column("status_type_5")] public long StatusType5 { get; set; }
    [Column("status_rate_1")] public long StatusRate1 { get; set; }
    [Column("status_rate_2")] public long StatusRate2 { get; set; }
    [Column("status_rate_3")] public long StatusRate3 { get; set; }
    [Column("status_rate_4")] public long StatusRate4 { get; set; }
    [Column("status_rate_5")] public long StatusRate5 { get; set; }
    [Column("chara_id_1")] public long CharaId1 { get; set; }
    [Column("chara_id_2")] public long CharaId2 { get; set; }
    [Column("chara_id_3")] public long CharaId3 { get; set; }
    [Column("chara_id_4")] public long CharaId4 { get; set; }
    [Column("chara_id_5")] public long CharaId5 { get; set; }
    [Column("chara_id_6")] public long CharaId6 { get; set; }
    [Column("chara_id_7")] public long CharaId7 { get; set; }
    [Column("chara_id_8")] public long CharaId8 { get; set; }
    [Column("chara_id_9")] public long CharaId9 { get; set; }
    [Column("chara_id_10")] public long CharaId10 { get; set; }

    /// <summary>True when one of the ten chara id columns holds the four-digit chara id.</summary>
    public bool Contains(long charaId) =>
        new[] { CharaId1, CharaId2, CharaId3, CharaId4, CharaId5, CharaId6, CharaId7, CharaId8, CharaId9, CharaId10 }.Contains(charaId);

    /// <summary>
    /// Sums the status rates of every story that links the unit (unitId / 100), keyed by the status name.
    /// </summary>
    public static Dictionary<string, long> GetBonusParam(long unitId)
    {
        var bonus = new Dictionary<string, long>();
        // Integer division turns a unit id into the chara id that Contains compares against:
        // 100101 / 100 gives 1001. Each call scans the whole cached table.
        foreach (var story in MasterDataContext.Instance.CharaStoryStatuses.Where(s => s.Contains(unitId / 100)))
        {
            // Every row has five pairs. Unused pairs pass through the same range check as used
            // ones.
            foreach (var (type, rate) in new[] { (story.StatusType1, story.StatusRate1), (story.StatusType2, story.StatusRate2),
                         (story.StatusType3, story.StatusRate3), (story.StatusType4, story.StatusRate4), (story.StatusType5, story.StatusRate5) })
            {
                // StatusNames has 18 entries, so only types 1 to 17 count. Type 0, which the empty
                // first entry stands for, is skipped, and so is any type of 18 or more.
                if (type <= 0 || type >= StatusNames.Length) continue;
                // GetValueOrDefault starts a name at 0, so rates add up across rows and within one
                // row. For example, two atk pairs of 30 and 60 give atk 90.
                bonus[StatusNames[type]] = bonus.GetValueOrDefault(StatusNames[type]) + rate;
            }
        }
        // When no story links the unit, the dictionary is empty and has no keys, rather than keys
        // holding 0.
        return bonus;
    }
}
