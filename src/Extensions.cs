/*
 * Collects extension methods: typed reflection field access, a depth-first child search by name or
 * tag, removal of all children, bit-flag helpers for CollisionObjectType and eSkillHit, wrapping
 * to the next enum value, and size and byte-array helpers for each primitive type.
 */
using UnityEngine;
using System;
using System.Reflection;

public static class Extensions
{
    /// <summary>
    /// The unboxing cast needs T to match the field's runtime type exactly. An int field read as
    /// long throws InvalidCastException.
    /// </summary>
    public static T GetValue<T>(this FieldInfo target, System.Object obj)
    {
        return (T)target.GetValue(obj);
    }
    public static int GetintValue(this FieldInfo target, System.Object obj)
    {
        return GetValue<int>(target, obj);
    }
    public static void AddintValue(this FieldInfo target, System.Object obj, int add_value)
    {
        // This is a separate reflective read and write, so the addition is not atomic.
        target.SetValue(obj, target.GetintValue(obj) + add_value);
    }
    /// <summary>
    /// A pre-order depth-first search that checks the target itself first and returns the first
    /// match in child order, or null when nothing matches.
    /// </summary>
    public static Transform FindChildren(this Transform target, string name)
    {
        if (target.name == name)
        {
            return target;
        }
        for (int i = 0; i < target.childCount; i++)
        {
            Transform return_tr = FindChildren(target.GetChild(i), name);
            if (return_tr != null)
            {
                return return_tr;
            }
        }
        return null;
    }
    public static Transform FindChildrenTag(this Transform target, string tag_name)
    {
        if (target.tag == tag_name)
        {
            return target;
        }
        for (int i = 0; i < target.childCount; i++)
        {
            Transform return_tr = FindChildrenTag(target.GetChild(i), tag_name);
            if (return_tr != null)
            {
                return return_tr;
            }
        }
        return null;
    }
    public static void RemoveAllChildren(this Transform target)
    {
        // Destroy is deferred until the end of the frame, so the child is detached first to make
        // childCount drop. Without that step the loop would never end.
        while (target.childCount != 0)
        {
            Transform removeTransform = target.GetChild(0);
            removeTransform.parent = null;
            UnityEngine.Object.Destroy(removeTransform.gameObject);
        }
    }
    public static bool CheckEnum(this CollisionObjectType base_type /*타겟*/, CollisionObjectType check_type /*타입*/)
    {
        // True when the two values share any bit, so a zero check_type always gives false.
        return ((byte)base_type & (byte)check_type) > 0;
    }
    public static CollisionObjectType AndEnum(this CollisionObjectType base_type /*타겟*/, CollisionObjectType check_type /*타입*/)
    {
        return (CollisionObjectType)((byte)base_type & (byte)check_type);
    }
    
    public static bool CheckEnum(this eSkillHit base_type /*타겟*/, eSkillHit check_type /*타입*/)
    {
        // Unlike the CollisionObjectType version, equal values also match, so zero matches zero.
        return ((byte)base_type & (byte)check_type) > 0
            || (base_type == check_type);
    }
    public static eSkillHit AddEnum(this eSkillHit base_type /*타겟*/, eSkillHit add_type /*타입*/)
    {
        return (eSkillHit)((byte)base_type | (byte)add_type);
    }
    public static eSkillHit SubEnum(this eSkillHit base_type /*타겟*/, eSkillHit sub_type /*타입*/)
    {
        // OR then XOR clears sub_type's bits, the same as base & ~sub: 0b0110 with sub 0b0011
        // gives 0b0111, then 0b0100.
        return (eSkillHit)(((byte)base_type | (byte)sub_type) ^ (byte)sub_type);
    }

    public static T Next<T>(this T src) where T : struct
    {
        if (!typeof(T).IsEnum) throw new ArgumentException(String.Format("Argumnent {0} is not an Enum", typeof(T).FullName));

        // GetValues is ordered by underlying value, and the last value wraps to the first. A value
        // that is not defined gives IndexOf -1 and j 0, so the first value is returned. With
        // duplicate values, IndexOf finds the first one.
        T[] Arr = (T[])Enum.GetValues(src.GetType());
        int j = Array.IndexOf<T>(Arr, src) + 1;
        return (Arr.Length == j) ? Arr[0] : Arr[j];
    }
    public static int Size(this bool value)
    {
        return sizeof(bool);
    }
    /// <summary>
    /// The byte order of every GetBytes helper follows the machine's endianness
    /// (BitConverter.IsLittleEndian).
    /// </summary>
    public static byte[] GetBytes(this bool value)
    {
        return BitConverter.GetBytes(value);
    }
    public static int Size(this char value)
    {
        return sizeof(char);
    }
    public static byte[] GetBytes(this char value)
    {
        return BitConverter.GetBytes(value);
    }
    public static int Size(this byte value)
    {
        return sizeof(byte);
    }
    public static byte[] GetBytes(this byte value)
    {
        // The byte is widened to short, so the array has 2 bytes while Size reports 1.
        return BitConverter.GetBytes((short)value);
    }
    public static int Size(this short value)
    {
        return sizeof(short);
    }
    public static byte[] GetBytes(this short value)
    {
        return BitConverter.GetBytes(value);
    }
    public static int Size(this ushort value)
    {
        return sizeof(ushort);
    }
    public static byte[] GetBytes(this ushort value)
    {
        return BitConverter.GetBytes(value);
    }
    public static int Size(this int value)
    {
        return sizeof(int);
    }
    public static byte[] GetBytes(this int value)
    {
        return BitConverter.GetBytes(value);
    }
    public static int Size(this uint value)
    {
        return sizeof(uint);
    }
    public static byte[] GetBytes(this uint value)
    {
        return BitConverter.GetBytes(value);
    }
    public static int Size(this long value)
    {
        return sizeof(long);
    }
    public static byte[] GetBytes(this long value)
    {
        return BitConverter.GetBytes(value);
    }
    public static int Size(this ulong value)
    {
        return sizeof(ulong);
    }
    public static byte[] GetBytes(this ulong value)
    {
        return BitConverter.GetBytes(value);
    }
    public static int Size(this double value)
    {
        return sizeof(double);
    }
    public static byte[] GetBytes(this double value)
    {
        return BitConverter.GetBytes(value);
    }
    public static int Size(this float value)
    {
        return sizeof(float);
    }
    public static byte[] GetBytes(this float value)
    {
        return BitConverter.GetBytes(value);
    }
}
