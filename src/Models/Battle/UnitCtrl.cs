/*
 * Holds a minimal unit state (id, HP, energy and a flag) and the BuffParamKind enum that BuffData
 * and the abnormal-state records use to name buffed parameters.
 */
namespace PrincessStudioDefinition.Models.Battle
{
    public class UnitCtrl
    {
        public enum BuffParamKind
        {
            ATK = 1,
            DEF,
            MAGIC_STR,
            MAGIC_DEF,
            DODGE,
            PHYSICAL_CRITICAL,
            MAGIC_CRITICAL,
            ENERGY_RECOVER_RATE,
            LIFE_STEAL,
            MOVE_SPEED,
            PHYSICAL_CRITICAL_DAMAGE_RATE,
            MAGIC_CRITICAL_DAMAGE_RATE,
            ACCURACY,
            RECEIVE_CRITICAL_DAMAGE_RATE,
            RECEIVE_PHYSICAL_AND_MAGIC_DAMAGE_PERCENT,
            RECEIVE_PHYSICAL_DAMAGE_PERCENT,
            RECEIVE_MAGIC_DAMAGE_PERCENT,
            PHYSICAL_DAMAGE_UP_PERCENT,
            MAGIC_DAMAGE_UP_PERCENT,
            /// <summary>
            /// Values above run from 1 to 19. NUM follows MAX_HP as 101, the same value as NONE, so
            /// the two compare equal and a cast from 101 cannot tell them apart.
            /// </summary>
            MAX_HP = 100,
            NUM,
            NONE = 101,
            HP = -1,
            TP = -2,
            BREAK = -3
        }

        public int UnitId { get; set; }

        public int Hp { get; set; }

        public double Energy { get; set; }

        public bool IsOther { get; set; }
    }
}
