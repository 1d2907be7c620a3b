/*
 * Holds one unit's skills, equipment, unique equipment, ex equipment slots and rarity-6 unlock
 * state, and converts them to and from the flatter CharacterProto. FromUnitData builds a unit from
 * a few numbers and an equipment string by looking up master data. It sets unique equipment first,
 * then SetLevel (which rebuilds skills), then SetRank and SetEx. ToProtoType flattens the unit to
 * levels and strings. FromProtoType rebuilds through FromUnitData, then overwrites the skill
 * levels, ex slots and unlock slots it reads back. FromEnemyParameter builds an enemy's skills,
 * each with its own level, and gives it no equipment.
 */
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using PrincessStudioDefinition.Models.Db;
using PrincessStudioDefinition.Utility;
using Utils = PrincessStudioDefinition.Utility.Utils;

namespace PrincessStudioDefinition.Models;

public class CharacterInfo
{
    public SkillInfo[] union_burst { get; set; } = [];
    public SkillInfo[] main_skill { get; set; } = [];
    public SkillInfo[] ex_skill { get; set; } = [];
    public SkillInfo[] free_skill { get; set; } = [];
    public UniqueEquipInfo[] unique_equip_slot { get; set; } = [];
    public EquipInfo[] equip_slot { get; set; } = [];
    public ExEquipInfo[] ex_equip_slot { get; set; } = [];
    public ExEquipInfo[] cb_ex_equip_slot { get; set; } = [];

    public long id { get; set; }
    public long get_time { get; set; }
    public long unit_rarity { get; set; }
    public long unit_level { get; set; }
    public long unit_exp { get; set; }
    public long promotion_level { get; set; }
    public int power { get; set; }
    public int favorite_flag { get; set; }
    public SkinInfo skin_data { get; set; } = new();
    public Dictionary<string, long> bonus_param { get; set; } = new();
    public UnlockRarity6Slot unlock_rarity_6_item { get; set; } = new();

    /// <summary>
    /// Replaces bonus_param with the lookup result for the current id, so id must already be set.
    /// </summary>
    public void SetBonus()
    {
        bonus_param = CharaStoryStatus.GetBonusParam(id);
    }

    public void SetSkill()
    {
        // Every skill built here gets the unit level as its skill level; FromProtoType later
        // overrides some of them.
        var level = unit_level;
        var skills = new List<SkillInfo>();
        var skillDb = UnitSkillData.FromUnitId(id);

        // Rarity 6 uses UnionBurstEvolution and every other rarity uses UnionBurst; when the
        // chosen id is 0, union_burst keeps whatever it already held.
        if (unit_rarity == 6)
        {
            if (skillDb.UnionBurstEvolution > 0) 
                union_burst = [new SkillInfo { skill_id = skillDb.UnionBurstEvolution, skill_level = level }];
        }
        else
        {
            if (skillDb.UnionBurst > 0) 
                union_burst = [new SkillInfo { skill_id = skillDb.UnionBurst, skill_level = level }];
        }

        // The evolved first main skill is chosen only when a first unique equipment entry exists
        // and its is_slot is nonzero, so unique_equip_slot must be assigned before this runs.
        if (unique_equip_slot.Length == 0 || unique_equip_slot[0].is_slot.Equals(0))
        {
            if (skillDb.MainSkill1 > 0) 
                skills.Add(new SkillInfo { skill_id = skillDb.MainSkill1, skill_level = level });
        }
        else
        {
            if (skillDb.MainSkillEvolution1 > 0) 
                skills.Add(new SkillInfo { skill_id = skillDb.MainSkillEvolution1, skill_level = level });
        }
        
        // Ids of 0 are skipped, so indexes shift: if MainSkill2 is 0 and MainSkill3 is set,
        // main_skill[1] holds MainSkill3, and ToProtoType reports its level as s2level.
        if (skillDb.MainSkill2 > 0) 
            skills.Add(new SkillInfo { skill_id = skillDb.MainSkill2, skill_level = level });
        
        if (skillDb.MainSkill3 > 0) 
            skills.Add(new SkillInfo { skill_id = skillDb.MainSkill3, skill_level = level });
        
        if (skillDb.MainSkill4 > 0) 
            skills.Add(new SkillInfo { skill_id = skillDb.MainSkill4, skill_level = level });
        
        if (skillDb.MainSkill5 > 0) 
            skills.Add(new SkillInfo { skill_id = skillDb.MainSkill5, skill_level = level });
        
        if (skillDb.MainSkill6 > 0) 
            skills.Add(new SkillInfo { skill_id = skillDb.MainSkill6, skill_level = level });
        
        if (skillDb.MainSkill7 > 0) 
            skills.Add(new SkillInfo { skill_id = skillDb.MainSkill7, skill_level = level });
        
        if (skillDb.MainSkill8 > 0)
            skills.Add(new SkillInfo { skill_id = skillDb.MainSkill8, skill_level = level });
        
        if (skillDb.MainSkill9 > 0) 
            skills.Add(new SkillInfo { skill_id = skillDb.MainSkill9, skill_level = level });
        
        if (skillDb.MainSkill10 > 0) 
            skills.Add(new SkillInfo { skill_id = skillDb.MainSkill10, skill_level = level });
        
        main_skill = skills.ToArray();
        // The list is emptied and reused for the ex skills; ToArray has already copied the main
        // skills out.
        skills.Clear();

        // Rarity 5 and above takes ExSkillEvolution1 to 5, lower rarities take ExSkill1 to 5; for
        // example rarity 6 gets the evolution ids and rarity 4 the base ids.
        if (unit_rarity >= 5)
        {
            if (skillDb.ExSkillEvolution1 > 0) 
                skills.Add(new SkillInfo { skill_id = skillDb.ExSkillEvolution1, skill_level = level });
            
            if (skillDb.ExSkillEvolution2 > 0) 
                skills.Add(new SkillInfo { skill_id = skillDb.ExSkillEvolution2, skill_level = level });
            
            if (skillDb.ExSkillEvolution3 > 0) 
                skills.Add(new SkillInfo { skill_id = skillDb.ExSkillEvolution3, skill_level = level });
            
            if (skillDb.ExSkillEvolution4 > 0) 
                skills.Add(new SkillInfo { skill_id = skillDb.ExSkillEvolution4, skill_level = level });
            
            if (skillDb.ExSkillEvolution5 > 0)
                skills.Add(new SkillInfo { skill_id = skillDb.ExSkillEvolution5, skill_level = level });
        }
        else
        {
            if (skillDb.ExSkill1 > 0) 
                skills.Add(new SkillInfo { skill_id = skillDb.ExSkill1, skill_level = level });
            
            if (skillDb.ExSkill2 > 0) 
                skills.Add(new SkillInfo { skill_id = skillDb.ExSkill2, skill_level = level });
            
            if (skillDb.ExSkill3 > 0) 
                skills.Add(new SkillInfo { skill_id = skillDb.ExSkill3, skill_level = level });
            
            if (skillDb.ExSkill4 > 0) 
                skills.Add(new SkillInfo { skill_id = skillDb.ExSkill4, skill_level = level });
            
            if (skillDb.ExSkill5 > 0) 
                skills.Add(new SkillInfo { skill_id = skillDb.ExSkill5, skill_level = level });
        }
        
        ex_skill = skills.ToArray();
        // free_skill is reset to empty on every call.
        free_skill = [];
    }

    /// <summary>
    /// Creates three empty slots numbered 1 to 3 in each array. Each array holds its own
    /// ExEquipInfo objects, so the normal and clan battle loadouts can differ.
    /// </summary>
    public void SetEx()
    {
        var slot = new List<ExEquipInfo>();
        var cbSlot = new List<ExEquipInfo>();
        for (var i = 1; i < 4; i++)
        {
            slot.Add(new ExEquipInfo { slot = i, serial_id = 0, ex_equipment_id = 0, rank = 0 });
            cbSlot.Add(new ExEquipInfo { slot = i, serial_id = 0, ex_equipment_id = 0, rank = 0 });
        }
        // Both arrays are replaced, so any ex equipment set earlier is discarded; FromProtoType
        // assigns its own arrays after this runs.
        ex_equip_slot = slot.ToArray();
        cb_ex_equip_slot = cbSlot.ToArray();
    }

    /// <summary>
    /// equip needs at least six characters, one per slot: '-' gives an empty slot, and a digit
    /// gives its enhancement level (char minus '0', which is 48). For example, "5-30--" gives level
    /// 5, empty, level 3, level 0, empty, empty.
    /// </summary>
    public void SetRank(int rank, string equip)
    {
        promotion_level = rank;
        // Equipment ids come from the promotion row for this unit and rank; the string supplies
        // only the levels.
        var rankDb = UnitPromotion.FromParams(id, rank);
        var slot = new List<EquipInfo>();

        if (equip[0] != '-')
            slot.Add(EquipInfo.FromParams(rankDb.EquipSlot1, equip[0] - 48));
        else slot.Add(EquipInfo.Empty());

        if (equip[1] != '-')
            slot.Add(EquipInfo.FromParams(rankDb.EquipSlot2, equip[1] - 48));
        else slot.Add(EquipInfo.Empty());

        if (equip[2] != '-')
            slot.Add(EquipInfo.FromParams(rankDb.EquipSlot3, equip[2] - 48));
        else slot.Add(EquipInfo.Empty());

        if (equip[3] != '-')
            slot.Add(EquipInfo.FromParams(rankDb.EquipSlot4, equip[3] - 48));
        else slot.Add(EquipInfo.Empty());

        if (equip[4] != '-')
            slot.Add(EquipInfo.FromParams(rankDb.EquipSlot5, equip[4] - 48));
        else slot.Add(EquipInfo.Empty());

        if (equip[5] != '-')
            slot.Add(EquipInfo.FromParams(rankDb.EquipSlot6, equip[5] - 48));
        else slot.Add(EquipInfo.Empty());

        equip_slot = slot.ToArray();
    }

    /// <summary>
    /// Rebuilding skills resets every skill level to the new unit level, so custom skill levels set
    /// earlier are lost.
    /// </summary>
    public void SetLevel(int level)
    {
        unit_level = level;
        SetSkill();
    }

    public static CharacterInfo FromUnitData(long unit_id, int level, long rarity, int rank, string equip,
        int unique_equip, int unique_equip2)
    {
        // unique_equip_slot is assigned inside the initializer so that it exists before SetLevel
        // reads it.
        var ch = new CharacterInfo
        {
            id = unit_id,
            get_time = 0,
            unit_rarity = rarity,
            unit_exp = 0,
            unique_equip_slot = UniqueEquipInfo.FromParams(unit_id, unique_equip, 1) is { } uniqueEquip
                ? [uniqueEquip]
                : []
        };

        // The second unique equipment is appended after the first one's entry when that exists;
        // otherwise it becomes the only entry.
        if (UniqueEquipInfo.FromParams(unit_id, unique_equip2, 2) is { } uniqueEquip2)
            ch.unique_equip_slot = ch.unique_equip_slot.Append(uniqueEquip2).ToArray();

        // The order matters: SetLevel needs rarity and unique equipment already set, SetRank fills
        // promotion and equipment, and SetEx resets the ex slots.
        ch.SetLevel(level);
        ch.SetRank(rank, equip);
        ch.SetEx();

        // A rarity-5 unit listed in UnlockRarity6s gets a fresh UnlockRarity6Slot; any other unit
        // keeps the instance from the property initializer.
        if (rarity == 5 && MasterDataContext.Instance.UnlockRarity6s.Any(r => r.UnitId == unit_id))
            ch.unlock_rarity_6_item = new UnlockRarity6Slot();

        return ch;
    }

    /// <summary>
    /// Skills are looked up by param.UnitId, but the result's id is param.EnemyId; promotion is
    /// fixed at 1 and all equipment arrays stay empty.
    /// </summary>
    public static CharacterInfo FromEnemyParameter(EnemyParameter param, bool logbEnabled)
    {
        var skillDb = UnitSkillData.FromUnitId(param.UnitId);
        var skills = new List<SkillInfo>();
        var ch = new CharacterInfo
        {
            id = param.EnemyId,
            get_time = 0,
            unit_rarity = param.Rarity,
            unit_level = param.Level,
            unit_exp = 0,
            promotion_level = 1,
            union_burst = skillDb.UnionBurst > 0
                ? [new SkillInfo { skill_id = skillDb.UnionBurst, skill_level = param.UnionBurstLevel }]
                : [],
            free_skill = [],
            equip_slot = [],
            unique_equip_slot = []
        };

        if (skillDb.MainSkill1 > 0)
            skills.Add(new SkillInfo { skill_id = skillDb.MainSkill1, skill_level = param.MainSkillLv1 });
        
        if (skillDb.MainSkill2 > 0)
            skills.Add(new SkillInfo { skill_id = skillDb.MainSkill2, skill_level = param.MainSkillLv2 });
        
        if (skillDb.MainSkill3 > 0)
            skills.Add(new SkillInfo { skill_id = skillDb.MainSkill3, skill_level = param.MainSkillLv3 });
        
        if (skillDb.MainSkill4 > 0)
            skills.Add(new SkillInfo { skill_id = skillDb.MainSkill4, skill_level = param.MainSkillLv4 });
        
        if (skillDb.MainSkill5 > 0)
            skills.Add(new SkillInfo { skill_id = skillDb.MainSkill5, skill_level = param.MainSkillLv5 });
        
        if (skillDb.MainSkill6 > 0)
            skills.Add(new SkillInfo { skill_id = skillDb.MainSkill6, skill_level = param.MainSkillLv6 });
        
        if (skillDb.MainSkill7 > 0)
            skills.Add(new SkillInfo { skill_id = skillDb.MainSkill7, skill_level = param.MainSkillLv7 });
        
        if (skillDb.MainSkill8 > 0)
            skills.Add(new SkillInfo { skill_id = skillDb.MainSkill8, skill_level = param.MainSkillLv8 });
        
        if (skillDb.MainSkill9 > 0)
            skills.Add(new SkillInfo { skill_id = skillDb.MainSkill9, skill_level = param.MainSkillLv9 });
        
        if (skillDb.MainSkill10 > 0)
            skills.Add(new SkillInfo { skill_id = skillDb.MainSkill10, skill_level = param.MainSkillLv10 });
        
        // When logbEnabled is false every main skill is kept; when it is true, a skill is dropped
        // if any of its actions has ActionType 73.
        ch.main_skill = skills.Where(skill => !logbEnabled || SkillData.FromSkillId(skill.skill_id).Actions.All(action =>
        {
            var skillAction = SkillAction.FromActionId(action);
            // A null action lookup yields a null ActionType, which is not equal to 73, so a
            // missing action never drops a skill.
            return skillAction?.ActionType != 73;
        })).ToArray();
        
        skills.Clear();

        // Enemies always use the base ExSkill ids, whatever their rarity, unlike SetSkill.
        if (skillDb.ExSkill1 > 0)
            skills.Add(new SkillInfo { skill_id = skillDb.ExSkill1, skill_level = param.ExSkillLv1 });
        
        if (skillDb.ExSkill2 > 0)
            skills.Add(new SkillInfo { skill_id = skillDb.ExSkill2, skill_level = param.ExSkillLv2 });
        
        if (skillDb.ExSkill3 > 0)
            skills.Add(new SkillInfo { skill_id = skillDb.ExSkill3, skill_level = param.ExSkillLv3 });
        
        if (skillDb.ExSkill4 > 0)
            skills.Add(new SkillInfo { skill_id = skillDb.ExSkill4, skill_level = param.ExSkillLv4 });
        
        if (skillDb.ExSkill5 > 0)
            skills.Add(new SkillInfo { skill_id = skillDb.ExSkill5, skill_level = param.ExSkillLv5 });
        
        ch.ex_skill = skills.ToArray();

        return ch;
    }

    /// <summary>
    /// MemberwiseClone is shallow, so the clone shares the skill and equipment arrays, skin_data,
    /// bonus_param and unlock_rarity_6_item with the original.
    /// </summary>
    public CharacterInfo Clone()
    {
        return MemberwiseClone() as CharacterInfo;
    }

    public CharacterProto ToProtoType()
    {
        return new CharacterProto
        {
            unit_id = id,
            level = unit_level,
            name = Utils.CacheSearchName(id),
            rarity = unit_rarity,
            promotion = promotion_level,
            equip = new string(equip_slot.Select(e => e.is_slot == 1 ? (char)(e.enhancement_level + 48L) : '-')
                .ToArray()),
            unique_equip_level = unique_equip_slot.ElementAtOrDefault(0)?.enhancement_level ?? 0,
            unique_equip2_level = unique_equip_slot.ElementAtOrDefault(1)?.enhancement_level ?? 0,
            s1level = main_skill.Length < 1 ? 0 : main_skill[0].skill_level,
            s2level = main_skill.Length < 2 ? 0 : main_skill[1].skill_level,
            exlevel = ex_skill.Length < 1 ? 0 : ex_skill[0].skill_level,
            ublevel = union_burst.Length < 1 ? 0 : union_burst[0].skill_level,
            slot = unlock_rarity_6_item == null
                ? "000"
                : $"{unlock_rarity_6_item.slot_1}{unlock_rarity_6_item.slot_2}{unlock_rarity_6_item.slot_3}",
            ex_equip_slot = ex_equip_slot.Select(ExEquipInfo.FromSerialToEquipId).ToArray(),
            cb_ex_equip_slot = cb_ex_equip_slot.Select(ExEquipInfo.FromSerialToEquipId).ToArray()
        };
    }

    public static CharacterInfo FromProtoType(CharacterProto proto)
    {
        // Builds the unit from master data first; at that point every skill level equals the unit
        // level.
        var info = FromUnitData(proto.unit_id, (int)proto.level, proto.rarity, (int)proto.promotion, proto.equip,
            (int)proto.unique_equip_level, (int)proto.unique_equip2_level);
        // These overrides assume at least two main skills, one union burst and one ex skill; with
        // fewer, the indexing throws. For example, level 200 with s1level 180 leaves main_skill[0]
        // at 180.
        info.main_skill[0].skill_level = proto.s1level;
        info.main_skill[1].skill_level = proto.s2level;
        info.union_burst[0].skill_level = proto.ublevel;
        info.ex_skill[0].skill_level = proto.exlevel;
        info.ex_equip_slot = proto.ex_equip_slot.Select(ExEquipInfo.FormEquipIdToSerial).ToArray();
        info.cb_ex_equip_slot = proto.cb_ex_equip_slot.Select(ExEquipInfo.FormEquipIdToSerial).ToArray();
        if (info.unlock_rarity_6_item != null)
        {
            // Each character minus 48 gives the slot value, so "101" sets 1, 0 and 1; proto.slot
            // needs at least three characters.
            info.unlock_rarity_6_item.slot_1 = proto.slot[0] - 48;
            info.unlock_rarity_6_item.slot_2 = proto.slot[1] - 48;
            info.unlock_rarity_6_item.slot_3 = proto.slot[2] - 48;
        }

        return info;
    }

    /// <summary>
    /// These implicit conversions run the full conversions, including master data lookups, on every
    /// assignment between the two types.
    /// </summary>
    public static implicit operator CharacterProto(CharacterInfo info)
    {
        return info.ToProtoType();
    }
    
    public static implicit operator CharacterInfo(CharacterProto info)
    {
        return FromProtoType(info);
    }
}
