/*
 * Holds one buff entry for display. Its identity rests on Hashcode alone: two instances with the
 * same Hashcode are equal whatever their other properties. GetHashCode is derived from that same
 * value, so hashed collections treat such instances as one key.
 */
using System;

namespace PrincessStudioDefinition.Models.Battle
{
    public class BuffData : IEquatable<BuffData>
    {
        public int Unit { get; set; }

        public int Part { get; set; }

        public string Description { get; set; }

        public long Hashcode { get; set; }

        public int Endat { get; set; }

        public int Nowis { get; set; }

        public UnitCtrl.BuffParamKind Kind { get; set; }

        public bool Equals(BuffData other)
        {
            if (other == null)
            {
                return false;
            }
            // BuffData does not overload ==, so this is a reference check that serves as a
            // shortcut before the Hashcode comparison.
            if (this == other)
            {
                return true;
            }
            return Hashcode == other.Hashcode;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (this == obj)
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((BuffData)obj);
        }

        public override int GetHashCode()
        {
            // long.GetHashCode already folds both halves, and the high 32 bits are mixed in again
            // here. For example, Hashcode 0x1_00000002 gives hash 2 ^ 1 = 3 and high 1, so the
            // result is 3 * 397 ^ 1 = 1190.
            int hash = Hashcode.GetHashCode();
            int high = (int)(Hashcode >> 32);
            return hash * 397 ^ high;
        }
        public override string ToString()
        {
            // Shows Endat minus Nowis in brackets: Endat 300 and Nowis 120 give "[180]" followed
            // by Description.
            return $"[{Endat - Nowis}]{Description}";
        }
    }
}
