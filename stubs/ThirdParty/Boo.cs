// Stand-in for Boo.Lang / Boo.Lang.Runtime (not available here): Hash and the dynamic helpers (equality, truth, coercion, unboxing, string addition, late-bound calls) by plain .NET reflection and conversion.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Boo.Lang
{
    /// <summary>Boo's hash literal type: a Hashtable.</summary>
    public class Hash : Hashtable
    {
        public Hash() { }
    }
}

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        internal static bool IsNumeric(object o)
        {
            if (o == null || o is bool || o is char) return false;
            TypeCode c = Type.GetTypeCode(o.GetType());
            return c >= TypeCode.SByte && c <= TypeCode.Decimal;
        }

        static readonly System.Collections.Generic.Dictionary<(string, Type, Type), MethodInfo> opCache =
            new System.Collections.Generic.Dictionary<(string, Type, Type), MethodInfo>();

        static MethodInfo FindOperator(string name, object lhs, object rhs, Type result)
        {
            var key = (name, lhs == null ? null : lhs.GetType(), rhs == null ? null : rhs.GetType());
            MethodInfo found;
            if (!opCache.TryGetValue(key, out found)) opCache[key] = found = LookUpOperator(name, lhs, rhs, result);
            return found;
        }

        static MethodInfo LookUpOperator(string name, object lhs, object rhs, Type result)
        {
            foreach (object o in new[] { lhs, rhs })
            {
                if (o == null) continue;
                foreach (MethodInfo m in o.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] p = m.GetParameters();
                    if (p.Length == 2 && Accepts(p[0].ParameterType, lhs) && Accepts(p[1].ParameterType, rhs)
                        && (result == null || m.ReturnType == result)) return m;
                }
            }
            return null;
        }

        static bool Accepts(Type t, object v) { return v == null ? !t.IsValueType || Nullable.GetUnderlyingType(t) != null : t.IsInstanceOfType(v); }

        /// <summary>Boo's ==: user operators (UnityEngine.Object's null test), numbers by value, else Equals.</summary>
        public static bool EqualityOperator(object lhs, object rhs)
        {
            if (ReferenceEquals(lhs, rhs)) return true;
            MethodInfo op = FindOperator("op_Equality", lhs, rhs, typeof(bool));
            if (op != null) return (bool)op.Invoke(null, new[] { lhs, rhs });
            if (lhs == null) return rhs.Equals(null);
            if (rhs == null) return lhs.Equals(null);
            if (IsNumeric(lhs) && IsNumeric(rhs))
                return Convert.ToDouble(lhs, CultureInfo.InvariantCulture) == Convert.ToDouble(rhs, CultureInfo.InvariantCulture);
            return lhs.Equals(rhs);
        }

        /// <summary>Boo's truth test: null/false/0/"" are false; types with an implicit bool (UnityEngine.Object) use it.</summary>
        public static bool ToBool(object value)
        {
            if (value == null) return false;
            if (value is bool b) return b;
            if (IsNumeric(value)) return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0.0;
            if (value is string s) return s.Length > 0;
            MethodInfo op = FindConversion(value.GetType(), typeof(bool));
            if (op != null) return (bool)op.Invoke(null, new[] { value });
            return true;
        }

        static readonly System.Collections.Generic.Dictionary<(Type, Type), MethodInfo> convCache =
            new System.Collections.Generic.Dictionary<(Type, Type), MethodInfo>();

        static MethodInfo FindConversion(Type from, Type to)
        {
            MethodInfo found;
            if (!convCache.TryGetValue((from, to), out found)) convCache[(from, to)] = found = LookUpConversion(from, to);
            return found;
        }

        static MethodInfo LookUpConversion(Type from, Type to)
        {
            for (Type t = from; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
                    if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == to && m.GetParameters()[0].ParameterType.IsAssignableFrom(from))
                        return m;
            foreach (MethodInfo m in to.GetMethods(BindingFlags.Public | BindingFlags.Static))
                if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == to && m.GetParameters()[0].ParameterType.IsAssignableFrom(from))
                    return m;
            return null;
        }

        public static int UnboxInt32(object value)
        {
            if (value is int i) return i;
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        /// <summary>Converts value to toType: as is when it already is one, else by conversion operator, enum or IConvertible.</summary>
        public static object Coerce(object value, Type toType)
        {
            if (value == null || toType.IsInstanceOfType(value)) return value;
            MethodInfo op = FindConversion(value.GetType(), toType);
            if (op != null) return op.Invoke(null, new[] { value });
            if (toType.IsEnum && IsNumeric(value)) return Enum.ToObject(toType, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(toType)) return Convert.ChangeType(value, toType, CultureInfo.InvariantCulture);
            throw new InvalidCastException("Cannot convert " + value.GetType() + " to " + toType + ".");
        }

        public static string op_Addition(string lhs, string rhs) { return lhs + rhs; }
        public static string op_Addition(string lhs, object rhs) { return lhs + (rhs == null ? "" : rhs.ToString()); }

        // ---- late binding (used by UnityScript.Lang.UnityRuntimeServices) ----

        /// <summary>Calls the method called name on target (a Type: its static method) that best fits args, converting them.</summary>
        public static object Invoke(object target, string name, object[] args)
        {
            if (target == null) throw new NullReferenceException("Cannot call '" + name + "' on null.");
            args = args ?? new object[0];
            Type type = target as Type ?? target.GetType();
            bool isStatic = target is Type;
            MethodInfo best = null; int bestScore = -1;
            foreach (bool nonPublic in new[] { false, true })
            {
                BindingFlags flags = (nonPublic ? BindingFlags.NonPublic : BindingFlags.Public) | BindingFlags.FlattenHierarchy
                                     | (isStatic ? BindingFlags.Static : BindingFlags.Instance | BindingFlags.Static);
                for (Type t = type; t != null && best == null; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(flags | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition) continue;
                        int score = Score(m.GetParameters(), args);
                        if (score > bestScore) { best = m; bestScore = score; }
                    }
                if (best != null) break;
            }
            if (best == null) throw new MissingMethodException(type.FullName, name);
            object[] converted = ConvertArgs(best.GetParameters(), args);
            try { return best.Invoke(best.IsStatic ? null : target, converted); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        /// <summary>Reads the property or field called name of target (a Type: its static member).</summary>
        public static object GetProperty(object target, string name)
        {
            if (target == null) throw new NullReferenceException("Cannot read '" + name + "' of null.");
            Type type = target as Type ?? target.GetType();
            object inst = target is Type ? null : target;
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, Any | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(p.GetGetMethod(true).IsStatic ? null : inst, null);
                FieldInfo f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(f.IsStatic ? null : inst);
            }
            throw new MissingMemberException(type.FullName, name);
        }

        // -1 = not applicable; higher = closer match (2 per exact type, 1 per conversion).
        static int Score(ParameterInfo[] ps, object[] args)
        {
            if (ps.Length != args.Length) return -1;
            int score = 0;
            for (int i = 0; i < ps.Length; i++)
            {
                Type t = ps[i].ParameterType;
                object a = args[i];
                if (a == null) { if (t.IsValueType) return -1; score += 1; }
                else if (a.GetType() == t) score += 3;
                else if (t.IsInstanceOfType(a)) score += 2;
                else if (CanConvert(a, t)) score += 1;
                else return -1;
            }
            return score;
        }

        static bool CanConvert(object a, Type t)
        {
            if (IsNumeric(a) && (t.IsEnum || (t.IsPrimitive && t != typeof(bool) && t != typeof(char)) || t == typeof(decimal))) return true;
            if (t.IsEnum && a is string) return true;
            return FindConversion(a.GetType(), t) != null;
        }

        static object[] ConvertArgs(ParameterInfo[] ps, object[] args)
        {
            object[] r = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                Type t = ps[i].ParameterType;
                object a = args[i];
                if (a == null || t.IsInstanceOfType(a)) r[i] = a;
                else if (t.IsEnum && a is string s) r[i] = Enum.Parse(t, s);
                else r[i] = Coerce(a, t);
            }
            return r;
        }
    }
}
