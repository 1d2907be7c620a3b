/*
 * Carries the same fields as CharacterProto plus a unitsLove map. SetByCharacterProto fills every
 * field from a CharacterProto, and the caller supplies the love map.
 */
using System.Buffers;
using System.Collections.Generic;
using PrincessStudioDefinition.Models.Db;
using PrincessStudioDefinition.Utility;

namespace PrincessStudioDefinition.Models;

public class CharacterProto2
{
    public long unit_id { get; set; }
    public long level { get; set; }
    public long rarity { get; set; }
    public long promotion { get; set; }
    public long ublevel { get; set; }
    public long s1level { get; set; }
    public long s2level { get; set; }
    public long exlevel { get; set; }
    public long unique_equip_level { get; set; }
    public long unique_equip2_level  { get; set; }
    public long love { get; set; } = 8;
    public string equip { get; set; } = string.Empty;
    public string slot { get; set; } = "000";
    public string name { get; set; } = string.Empty;
    public Dictionary<long, long> unitsLove { get; set; } = new();
    public ExEquipInfo[] ex_equip_slot { get; set; } = [];
    public ExEquipInfo[] cb_ex_equip_slot { get; set; } = [];

    /// <summary>
    /// The ex equipment arrays and the unitLove dictionary are assigned, not copied. Later changes
    /// made through either object therefore show in both.
    /// </summary>
    public void SetByCharacterProto(CharacterProto ch, Dictionary<long, long> unitLove)
    {
        unit_id = ch.unit_id;
        level = ch.level;
        rarity = ch.rarity;
        love = ch.love;
        promotion = ch.promotion;
        equip = ch.equip;
        ublevel = ch.ublevel;
        s1level = ch.s1level;
        s2level = ch.s2level;
        exlevel = ch.exlevel;
        unique_equip_level = ch.unique_equip_level;
        unique_equip2_level = ch.unique_equip2_level;
        slot = ch.slot;
        name = ch.name;
        unitsLove = unitLove;
        ex_equip_slot = ch.ex_equip_slot;
        cb_ex_equip_slot = ch.cb_ex_equip_slot;
    }
}
