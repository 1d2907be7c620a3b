/*
 * Holds talent progress: the latest team skill node, per-talent point totals and the nodes of the
 * last enhanced page.
 */
using System.Collections.Generic;
using System.Linq;

namespace PrincessStudioDefinition.Models
{
    public class PrincessKnightInfo
    {
        public TalentSkillNodeInfo TeamSkillLatestNode { get; set; }

        /// <summary>
        /// Each instance gets its own five-entry array with TalentId 1 to 5 and zero points, while
        /// TeamSkillLatestNode starts null.
        /// </summary>
        public TalentLevelInfo[] TalentLevelInfoList { get; set; } = (from x in Enumerable.Range(1, 5)
                                                                      select new TalentLevelInfo
                                                                      {
                                                                          TalentId = x,
                                                                          TotalPoint = 0L
                                                                      }).ToArray();

        public List<TalentSkillNodeInfo> TalentSkillLastEnhancedPageNodeList { get; set; } = new List<TalentSkillNodeInfo>();
    }
}
