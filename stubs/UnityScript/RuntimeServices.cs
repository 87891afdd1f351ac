// Replacement for the UnityScript runtime that converted scripts call: Boo.Lang.Runtime.RuntimeServices,
// UnityScript.Lang.Array and UnityScript.Lang.UnityRuntimeServices (no package serves them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        // Numbers compare by value, so a boxed int equals the same int; other values by Equals.
        public static bool EqualityOperator(object lhs, object rhs)
        {
            if (lhs == null || rhs == null) return lhs == null && rhs == null;
            if (lhs is IConvertible && rhs is IConvertible && !(lhs is string) && !(rhs is string))
                return Convert.ToDouble(lhs, CultureInfo.InvariantCulture) == Convert.ToDouble(rhs, CultureInfo.InvariantCulture);
            return lhs.Equals(rhs);
        }
        public static string op_Addition(string lhs, object rhs) { return lhs + rhs; }
        public static object Coerce(object value, Type toType)
        {
            return value == null || toType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, toType, CultureInfo.InvariantCulture);
        }
        public static int UnboxInt32(object value) { return Convert.ToInt32(value, CultureInfo.InvariantCulture); }
    }
}

namespace UnityScript.Lang
{
    public class Array : IEnumerable
    {
        List<object> items = new List<object>();
        public int Push(object value) { items.Add(value); return items.Count; }
        public int push(object value) { return Push(value); }
        public void Add(object value) { items.Add(value); }
        public void Clear() { items.Clear(); }
        public void RemoveAt(int index) { items.RemoveAt(index); }
        public int length { get { return items.Count; } }
        public int Count { get { return items.Count; } }
        public object this[int index] { get { return items[index]; } set { items[index] = value; } }
        public IEnumerator GetEnumerator() { return items.ToArray().GetEnumerator(); }
    }

    public static class UnityRuntimeServices
    {
        public static IEnumerator GetEnumerator(object obj) { return ((IEnumerable)obj).GetEnumerator(); }
        // Writes a changed value-type element back in UnityScript; references need nothing.
        public static void Update(IEnumerator e, object newValue) { }
    }
}
