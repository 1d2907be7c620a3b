/*
 * Holds the settings for a practice clan battle, and is saved and reloaded as JSON. Its field
 * initializers read MasterDataContext.Instance, so the master data must be loaded before an
 * instance is built. This applies to deserialization too, because System.Text.Json runs those
 * initializers. On creation, the roster is built from master units, and each is given fixed stats.
 * Load keeps the saved roster and adds any master units that are not yet in it.
 */
using PrincessStudioDefinition.Models;
using PrincessStudioDefinition.Models.Db;
using System.Text.Json;
using System.Text.Json.Serialization;
using Elements;

namespace PrincessStudioDefinition.Config
{
    // 演習用コンフィグ
    public class ClanBattleConfig
    {
        public bool LogbEnabled { get; set; }

        public Dictionary<int, int> Customhp { get; set; } = new();

        /// <summary>
        /// The default is the highest ClanBattleId in the clan battle periods. First throws if that
        /// table is empty.
        /// </summary>
        public int ClanBattleId { get; set; } = (int)MasterDataContext.Instance.clanBattlePeriods
            .OrderByDescending(x => x.ClanBattleId)
            .First()
            .ClanBattleId;


        //戦闘背景
        public int ClanBattleBg
        {
            get
            {
                // If the id is not a known period, the code tries the id minus 12, and then falls
                // back to the id minus 1. For example, with periods 1038 and 1049, id 1050 gives
                // 1038, while id 1051 gives 1050.
                int offset = MasterDataContext.Instance.clanBattlePeriods.Any(x => x.ClanBattleId == ClanBattleId) ? 0 : MasterDataContext.Instance.clanBattlePeriods.Any(x => x.ClanBattleId == (ClanBattleId - 12)) ? -12 : -1;
                return ClanBattleId + offset;
            }
            // The empty setter lets the value appear in JSON, but a value read back from JSON is
            // thrown away.
            set { }
        }
        public int Lap { get; set; } = 1;
        public int Maxlevel { get; set; } = 157;
        public int Seed { get; set; }
        public int[] ArenaInfos { get; set; } = Array.Empty<int>();
        public int[] EnemyHpRatios { get; set; } = new int[] { 100, 100, 100, 100, 100 };
        public int[] TalentLevels { get; set; } = new int[5];
        public TalentSkillNodeInfo[] TalentSkillLastEnhancedPageNodeList { get; set; } = Array.Empty<TalentSkillNodeInfo>();
        public TalentSkillNodeInfo TeamSkillLatestNode { get; set; } = new TalentSkillNodeInfo();
        /// <summary>
        /// Only units that have at least one skill row, have an id below 190000 and are not 170101
        /// are included.
        /// </summary>
        public CharacterProto[] Characters { get; set; } = MasterDataContext.Instance.UnitData
                .Where(record => MasterDataContext.Instance.UnitSkillData.Any(skill => skill.UnitId == record.UnitId) && record.UnitId < 190000 && record.UnitId != 170101) // skill && archaic zena
                .AsEnumerable()
                .Select(GenCharacterInfo)
                .Select(i => i.ToProtoType())
                .ToArray();

        public Dictionary<int, Deck> Decks { get; set; } = DeckDefault();
        public bool IsVerified { get; set; }
        /// <summary>
        /// Creates one empty deck for each ePartyType value, keyed by its integer value. It then
        /// puts 103601 in the first slot of deck 12.
        /// </summary>
        private static Dictionary<int, Deck> DeckDefault()
        {
            var dic = new Dictionary<int, Deck>(Array.ConvertAll((ePartyType[])Enum.GetValues(typeof(ePartyType)), value => (int)value)
                .Select(i => new KeyValuePair<int, Deck>(i, new Deck(i))));

            dic[12].unit_id_1 = 103601;
            return dic;
        }
        /// <summary>
        /// Each unit id in the deck is matched to the roster, and ids with no match are dropped.
        /// SingleOrDefault throws if two roster entries share a unit_id.
        /// </summary>
        public CharacterProto[] GetParty(ePartyType partyType) => Decks[(int)partyType].ToArray()
            .Select(i => Characters.SingleOrDefault(p => p.unit_id == i))
            .Where(t => t != null)
            .ToArray();

        private static CharacterInfo GenCharacterInfo(UnitData record)
        {
            // The rarity is 6 when an UnlockRarity6s row with UnlockFlag 1 exists for the unit,
            // and 5 otherwise. Every other stat is fixed, and the level is always 157.
            var rarity = MasterDataContext.Instance.UnlockRarity6s.Any(r => r.UnitId == record.UnitId && r.UnlockFlag == 1) ? 6 : 5;
            return CharacterInfo.FromUnitData(
                record.UnitId, level: 157, rarity, 15, "-55555", 160, 160);
        }
        public CharacterInfo GetArenaClone(long id)
        {
            // Single throws if the id is missing from the roster or appears more than once. The
            // bonuses are applied to the copy only.
            var clone = CharacterInfo.FromProtoType(Characters.Single(c => c.unit_id == id))
                .Clone();
            clone?.SetBonus();
            return clone;
        }

        public static ClanBattleConfig Load(string raw)
        {
            try
            {
                var cfg = JsonSerializer.Deserialize<ClanBattleConfig>(raw);
                // Saved characters keep their stored stats. Master units that are missing from the
                // saved list are appended with freshly generated stats, so units added since the
                // save still appear.
                cfg.Characters = cfg.Characters
                    .Concat(MasterDataContext.Instance.UnitData
                        .Where(record => MasterDataContext.Instance.UnitSkillData.Any(skill => skill.UnitId == record.UnitId) && record.UnitId < 190000 && record.UnitId != 170101) // skill && archaic zena
                        .AsEnumerable()
                        .Where(record => cfg.Characters.All(c => c.unit_id != record.UnitId))
                        .Select(GenCharacterInfo)
                        .Select(i => i.ToProtoType())
                    )
                    .ToArray(); // update unit list

                return cfg;
            }
            catch (Exception e)
            {
                // A null or malformed payload also ends up here, and the exception is logged and
                // then thrown again to the caller.
                Log.Error($"failed to load config : {e}");
                throw;
            }
        }
    }
}
