/*
 * Pairs an abnormal state change record with an integer position; the constructor sets both
 * without checking either.
 */
namespace PrincessStudioDefinition.Models.Battle
{
    public class ToEndAbnormalState
    {
        public UnitAbnormalStateChangeData ChangeData { get; set; }

        public int Position { get; set; }

        public ToEndAbnormalState(UnitAbnormalStateChangeData changeData, int position)
        {
            ChangeData = changeData;
            Position = position;
        }
    }
}
