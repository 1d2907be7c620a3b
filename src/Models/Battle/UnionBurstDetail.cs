/*
 * Plain settable record of one union burst: whether the boss fired it, its time, damage, crit
 * flag, unit and a float sort key.
 */
namespace PrincessStudioDefinition.Models.Battle
{
    public class UnionBurstDetail
    {
        public bool IsBossUnionBurst { get; set; }


        public int UnionBurstTime { get; set; }


        public int Damage { get; set; }


        public bool Critical { get; set; }


        public int Unitid { get; set; }


        public float Sorting { get; set; }
    }
}
