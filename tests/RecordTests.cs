/*
 * Checks the records that describe units, enemies, equipment and the practice configuration, all
 * built from the master data that the shared Host collection loads. Each test builds records
 * through their factory methods, converts them to and from proto or JSON form, and asserts which
 * fields survive. Several factories read master data by unit or equipment id, so the expected
 * numbers below hold only for that data set.
 */
using System.Text.Json;
using Elements;
using PrincessStudioDefinition.Config;
using PrincessStudioDefinition.Models;
using PrincessStudioDefinition.Models.Battle;
using PrincessStudioDefinition.Models.Db;
using Xunit;

namespace Tests;

/// <summary>
/// Tests in one xUnit collection never run in parallel, which these need because they share the
/// Host fixture and global state such as the session and the battle configuration.
/// </summary>
[Collection("Host")]
public class RecordTests
{
    [Fact]
    public void UnitRecordSurvivesTheProtoRoundTrip()
    {
        // The arguments line up with the proto fields asserted below: 150 is level, 15 promotion,
        // "-5432-" the equip string, and 140 and 160 the two unique equipment levels.
        var info = CharacterInfo.FromUnitData(100101, 150, 5, 15, "-5432-", 140, 160);
        // With unique equipment present, the first main skill takes the upgraded id 1001012; with
        // unique level 0, as below, it stays 1001002.
        Assert.Equal(new long[] { 1001012, 1001003 }, info.main_skill.Select(s => s.skill_id));
        // At the third argument 5 the ex skill is 1001511; at 4 it is 1001501, as the next test
        // shows.
        Assert.Equal(1001511, info.ex_skill.Single().skill_id);
        // Each of the six equip characters becomes one slot's points, and '-' becomes 0.
        Assert.Equal(new long[] { 0, 900, 600, 480, 240, 0 }, info.equip_slot.Select(e => e.enhancement_pt));
        // The slot list is typed by its base class, so rank needs the cast to UniqueEquipInfo.
        Assert.Equal((15000L, 8L), (info.unique_equip_slot[0].enhancement_pt, ((UniqueEquipInfo)info.unique_equip_slot[0]).rank));
        info.ex_equip_slot[0].ex_equipment_id = 2010101;
        // Writing to ex_equip_slot leaves cb_ex_equip_slot at 0, so the two lists do not share
        // slot objects.
        Assert.Equal(0, info.cb_ex_equip_slot[0].ex_equipment_id);
        CharacterProto proto = info;
        // Skill levels set only on the proto must still be present after converting to
        // CharacterInfo and back again.
        proto.s1level = 140; proto.s2level = 141; proto.ublevel = 142; proto.exlevel = 143;
        CharacterInfo back = proto;
        var again = back.ToProtoType();
        Assert.Equal((150L, 15L, "-5432-", 140L, 160L), (again.level, again.promotion, again.equip, again.unique_equip_level, again.unique_equip2_level));
        Assert.Equal((140L, 141L, 142L, 143L), (again.s1level, again.s2level, again.ublevel, again.exlevel));

        var locked = CharacterInfo.FromUnitData(100201, 100, 5, 15, "555555", 0, 0).ToProtoType();
        // Unit 100201 gets no unique equipment slot at all, matching FromParams returning null for
        // it below.
        Assert.Empty(CharacterInfo.FromUnitData(100201, 100, 5, 15, "555555", 0, 0).unique_equip_slot);
        locked.slot = "101";
        Assert.Equal("101", ((CharacterInfo)locked).ToProtoType().slot);
    }

    [Fact]
    public void SkillsFollowRarityUniqueEquipmentAndLevel()
    {
        var five = CharacterInfo.FromUnitData(100101, 100, 5, 15, "------", 0, 0);
        Assert.Equal(1001001, five.union_burst.Single().skill_id);
        Assert.Equal(1001002, five.main_skill[0].skill_id);
        // Unique level 0 leaves the slot inactive, while level 1 gives rank 1 with 0 points.
        Assert.False(five.unique_equip_slot[0].is_slot == 1);
        var six = CharacterInfo.FromUnitData(100101, 100, 6, 15, "------", 1, 0);
        Assert.Equal(1001011, six.union_burst.Single().skill_id);
        Assert.Equal(1001012, six.main_skill[0].skill_id);
        Assert.Equal((0L, 1L), (six.unique_equip_slot[0].enhancement_pt, ((UniqueEquipInfo)six.unique_equip_slot[0]).rank));
        var four = CharacterInfo.FromUnitData(100101, 100, 4, 15, "------", 0, 0);
        Assert.Equal(1001501, four.ex_skill.Single().skill_id);
        four.SetLevel(120);
        // SetLevel sets every main and union burst skill to the given level.
        Assert.All(four.main_skill.Concat(four.union_burst), s => Assert.Equal(120, s.skill_level));
        var odd = UniqueEquipInfo.FromParams(100101, 50, 1);
        // Level 50 gives the same 0 points and rank 1 as level 1.
        Assert.Equal((0L, 1L, 1), (odd.enhancement_pt, odd.rank, odd.is_slot));
        Assert.Null(UniqueEquipInfo.FromParams(100201, 160, 1));
        Assert.Equal((5L, 1200L), (EquipInfo.MaxLevel(103614).enhancement_level, EquipInfo.MaxLevel(103614).enhancement_pt));
        // An id of 0 falls back to 999999, the same id as EquipInfo.Empty.
        Assert.Equal(999999, EquipInfo.MaxLevel(0).id);
        // The same arguments return the same cached instance.
        Assert.Same(EquipInfo.FromParams(103611, 3), EquipInfo.FromParams(103611, 3));
        // A level of 9 gives 0 points instead of a clamped value.
        Assert.Equal(0, EquipInfo.FromParams(103611, 9).enhancement_pt);
        Assert.Equal((999999L, 0), (EquipInfo.Empty().id, EquipInfo.Empty().is_slot));
    }

    [Fact]
    public void EnemiesExEquipmentAndLove()
    {
        var boss = MasterDataContext.Instance.EnemyParameters.Single(e => e.EnemyId == 401011401);
        // The flag chooses the skill set: true leaves only 3021003, and false gives two main
        // skills at levels 210 and 220 and a union burst at 200.
        var withLogb = CharacterInfo.FromEnemyParameter(boss, true);
        var without = CharacterInfo.FromEnemyParameter(boss, false);
        Assert.Equal(new long[] { 3021003 }, withLogb.main_skill.Select(s => s.skill_id));
        Assert.Equal(new[] { (3021002L, 210L), (3021003L, 220L) }, without.main_skill.Select(s => (s.skill_id, s.skill_level)));
        Assert.Equal((3021001L, 200L), (without.union_burst[0].skill_id, without.union_burst[0].skill_level));
        Assert.Equal((401011401L, 200L, 1L), (without.id, without.unit_level, without.promotion_level));

        Assert.Equal(6, ExEquipInfo.GenerateUserExEquip().Count);
        var equip = ExEquipInfo.FromSerialToEquipId(new ExEquipInfo { slot = 2, serial_id = 5 });
        Assert.Equal((2L, 2020101L, 1L), (equip.slot, equip.ex_equipment_id, equip.rank));
        Assert.Equal(5, ExEquipInfo.FormEquipIdToSerial(equip).serial_id);
        // An unknown serial gives id 0, and an unknown rank gives serial 0.
        Assert.Equal(0, ExEquipInfo.FromSerialToEquipId(new ExEquipInfo { serial_id = 99 }).ex_equipment_id);
        Assert.Equal(0, ExEquipInfo.FormEquipIdToSerial(new ExEquipInfo { ex_equipment_id = 2020101, rank = 7 }).serial_id);

        var protos = new[] { 100101, 100201, 105701 }.Select((id, i) => new CharacterProto { unit_id = id, love = i + 3, equip = "5-5-5-" }).ToArray();
        // Unit 105701 is left out of the love map, although its proto is in the list.
        Assert.Equal(new Dictionary<long, long> { [100101] = 3, [100201] = 4 }, protos[0].GetLoveDict(protos));
        var unit = GuildPlayerGroupData.UnitData.FromProto(protos[0], protos);
        Assert.Equal(new Dictionary<int, int> { [100101] = 3, [100201] = 4 }, unit.PlayLoveDic);
        // '5' becomes level 5 and '-' becomes -1.
        Assert.Equal(new[] { 5, -1, 5, -1, 5, -1 }, unit.EquipLevel);
        // The lookup throws when the list lacks the proto's own unit.
        Assert.Throws<InvalidOperationException>(() => protos[0].GetLoveDict(protos.Skip(1).ToArray()));
        var two = new CharacterProto2();
        // Love comes from the given dictionary, not from the source proto's own value of 5.
        two.SetByCharacterProto(protos[2], new() { [105701] = 5 });
        Assert.Equal((105701L, 5L, "5-5-5-"), (two.unit_id, two.love, two.equip));
    }

    [Fact]
    public void PracticeConfigFromMasterData()
    {
        // A new config fills itself from master data: battle id 1051, three characters and preset
        // decks.
        var config = new ClanBattleConfig();
        Assert.Equal(1051, config.ClanBattleId);
        Assert.Equal(new long[] { 100101, 100201, 105701 }, config.Characters.Select(c => c.unit_id));
        Assert.Equal(new long[] { 5, 5, 6 }, config.Characters.Select(c => c.rarity));
        Assert.Equal(103601, config.Decks[12].unit_id_1);
        // Id 1050 maps to background 1038, while 1051 and 1052 both map to 1051.
        Assert.Equal((1051, 1038, 1051), (config.ClanBattleBg, new ClanBattleConfig { ClanBattleId = 1050 }.ClanBattleBg,
            new ClanBattleConfig { ClanBattleId = 1052 }.ClanBattleBg));

        config.Decks[(int)ePartyType.ClanBattle] = new(2, 105701, 999999, 100101, 0, 0);
        // The ids 999999 and 0 in the deck are left out of the party.
        Assert.Equal(new long[] { 105701, 100101 }, config.GetParty(ePartyType.ClanBattle).Select(c => c.unit_id));
        Assert.Equal(500, config.GetArenaClone(100101).bonus_param["hp"]);
        // A unit that is not among the config's characters throws.
        Assert.Throws<InvalidOperationException>(() => config.GetArenaClone(170101));

        config.Lap = 31;
        // Reordering the characters and dropping 100201 tests that Load keeps the saved order and
        // appends missing characters after the saved ones.
        config.Characters = new[] { config.Characters[2], config.Characters[0] };
        config.Characters[0].level = 99;
        var loaded = ClanBattleConfig.Load(JsonSerializer.Serialize(config));
        Assert.Equal(new long[] { 105701, 100101, 100201 }, loaded.Characters.Select(c => c.unit_id));
        Assert.Equal(99, loaded.Characters[0].level);
        Assert.Equal((31, 105701), (loaded.Lap, loaded.Decks[2].unit_id_1));
        Assert.Throws<JsonException>(() => ClanBattleConfig.Load("{"));
        // Load writes the error to the log before the exception escapes.
        Assert.Contains(Host.Logged, l => l.StartsWith("Error: failed to load config"));
    }
}
