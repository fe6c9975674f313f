/*
 * Equipment item asset loaded through DataBase from DataBase/ItemEquip/dbItemEquip followed by a
 * six-digit id. It adds a required character class, slot, tier and type enums, and a list of stat
 * effects. Each Effect names one parameter, an increase or decrease, and a point or percentage
 * value, and can render itself as a short label. GetParameterOperationValue sums all effects for
 * one parameter into a single change measured against a base value.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

[System.Serializable]
[DataBase.Setting("DataBase/ItemEquip/", "dbItemEquip{0:000000}", false, 1)]
public class DataBaseItemEquipment : DataBaseItem
{
    /// <summary>
    /// Holds DataBaseCharacter.types values (100, 200, 300 and so on), not the 0–3 values of
    /// EquipClass below.
    /// </summary>
    public DataBaseCharacter.types requireClass;
    public enum Slots 
    { 
        Weapon = 0x00, 
        Armor = 0x01, 
        Headgear = 0x02, 
        Talisman = 0x03, 
        Amulet = 0x04, 
        Ring = 0x05, 
    }
    public enum Tiers
    {
        Tier1 = 0x01,
        Tier2 = 0x02,
        Tier3 = 0x03,
        Tier4 = 0x04,
        Tier5 = 0x05,
    }
    public enum Types
    {
        Sword = 0x00,
        Bow = 0x01,
        Staff = 0x02,
        Knuckle = 0x03,

        Armor = 0x32,
        Suit = 0x33,
        Robe = 0x34,
        Vestment = 0x35,
        /// <summary>
        /// Chest and Gauntlet share Armor's value and Hat shares Headgear's, so they compare equal,
        /// and turning such a value back into a name may give any of the aliased names.
        /// </summary>
        Chest = Armor,
        Gauntlet = Armor,

        Headgear = 0x46,
        Hat = Headgear,
        Talisman = 0x50,
        Amulet = 0x51,
        Ring = 0x52,
    }
    public enum EquipClass
    {
        All = 0x00,
        Swordsman = 0x01,
        Archer = 0x02,
        Magician = 0x03,
    }
    public Types type;
    public bool isAvatar;
    public Tiers tier = Tiers.Tier1;
    [System.Serializable]
    public class Effect
    {
        public enum Types
        {
            ParameterOperation,
        }
        public enum Parameters
        {
            HP,
            Attack,
            Defence,
            CriticalRate
        }
        public enum Operations
        { 
            Increase,
            Decrease
        }
        public enum Values
        {
            Point,
            Percentage
        }

        public Effect(Types newType)
        {
            type = newType;
        }

        public Types type = Types.ParameterOperation;
        public Parameters parameterDefine = Parameters.HP;
        public Operations operationDefine = Operations.Increase;
        /// <summary>
        /// Has no initializer, so it defaults to the first member, Point.
        /// </summary>
        public Values valueDefine;
        public float value = 0f;

        public string getParameterDefineShort()
        {
            return getParameterDefineShort(parameterDefine);
        }

        public static string getParameterDefineShort(Parameters param)
        {
            switch (param)
            {
                case Parameters.HP:
                    return "HP";
                case Parameters.Attack:
                    return "Atk";
                case Parameters.Defence:
                    return "Def";
                case Parameters.CriticalRate:
                    return "Cri";
            }
            return string.Empty;
        }

        public string getParameterDefineNormal()
        {
            switch (parameterDefine)
            {
                case Parameters.HP:
                    return "HP";
                case Parameters.Attack:
                    return "Attack";
                case Parameters.Defence:
                    return "Defend";
                case Parameters.CriticalRate:
                    return "Critical";
            }
            return string.Empty;
        }

        string getOperationDefine()
        {
            switch (operationDefine)
            {
                case Operations.Increase:
                    return "+";
                case Operations.Decrease:
                    return "-";
            }
            return string.Empty;
        }

        string getValueDefine()
        {
            if (valueDefine == Values.Percentage)
            {
                return "%";
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns three flags, all true for a parameter operation, and builds a new array on each
        /// call.
        /// </summary>
        public bool[] GetEffectParameterUsage()
        {
            if (type == Types.ParameterOperation)
            {
                return new bool[]{
                    true,true,true
                };
            }
            return new bool[] { false, false, false };
        }

        public StringBuilder getAttribteString()
        {
            // For Attack, Increase, value 5 and Percentage this gives "Atk +5%"; for Defence,
            // Decrease, value 3 and Point it gives "Def -3". The float is formatted with the
            // current culture, so 2.5 may print as "2,5".
            StringBuilder stringContext = new StringBuilder(50);
            // The operation sign precedes the value and the unit sign follows it, so a decrease
            // reads differently from an increase.
            stringContext.Append(getParameterDefineShort()).Append(" ").Append(getOperationDefine()).Append(value).Append(getValueDefine());
            return stringContext;
        }
    }

    public List<Effect> effect = new List<Effect>();

    /// <summary>
    /// Returns only the change, not baseValue plus the change, and skips effects for other
    /// parameters.
    /// </summary>
    public float GetParameterOperationValue(float baseValue, Effect.Parameters parameter)
    {
        float setValue = 0f;
        for (int i = 0; i < effect.Count; i++)
        {
            if (effect[i].type == Effect.Types.ParameterOperation && effect[i].parameterDefine == parameter)
            {
                if (effect[i].valueDefine == Effect.Values.Point)
                {
                    setValue += effect[i].value * (effect[i].operationDefine == Effect.Operations.Increase ? 1 : -1);
                }
                else
                {
                    // Percentage values are whole percents scaled by 0.01. With base 200, effects
                    // of +10 points, +5 % and -2 % add 10 + 10 - 4 = 16.
                    setValue += (baseValue * (effect[i].value * 0.01f)) * (effect[i].operationDefine == Effect.Operations.Increase ? 1 : -1);
                }
            }
        }
        return setValue;
    }
}
