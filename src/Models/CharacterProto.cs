/*
 * Flat form of a unit: levels as numbers, equipment as one character per slot, the rarity-6 unlock
 * slots as a three-character string, and the ex equipment arrays. GetLoveDict turns a set of these
 * into a map from unit_id to love for the units that share story entries with this unit.
 */
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using PrincessStudioDefinition.Models.Db;
using PrincessStudioDefinition.Utility;

namespace PrincessStudioDefinition.Models;

public class CharacterProto
{
    public long unit_id { get; set; }
    public long level { get; set; }
    public long rarity { get; set; }
    public long promotion { get; set; }
    public long unique_equip_level { get; set; }
    public long unique_equip2_level { get; set; }
    public long s1level { get; set; }
    public long s2level { get; set; }
    public long ublevel { get; set; }
    public long exlevel { get; set; }
    public string name { get; set; } = string.Empty;
    public string equip { get; set; } = string.Empty;
    public long love { get; set; } = 8;
    public string slot { get; set; } = "000";
    public ExEquipInfo[] ex_equip_slot { get; set; } = [];
    public ExEquipInfo[] cb_ex_equip_slot { get; set; } = [];
    
    /// <summary>
    /// Takes StoryId / 1000 from each matching story status and pairs it with unit_id / 100; for
    /// example, 100101 / 100 gives 1001. infos must hold exactly one entry for each such id, or
    /// Single throws.
    /// </summary>
    public Dictionary<long, long> GetLoveDict(CharacterProto[] infos)
    {
        return MasterDataContext.Instance.CharaStoryStatuses.Where(s => s.Contains(unit_id / 100))
            .Select(s => s.StoryId / 1000)
            .Distinct().Select(id => infos.Single(c => c.unit_id / 100 == id))
            .ToDictionary(c => c.unit_id, c => c.love);
    }
}
