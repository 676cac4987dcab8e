/*
 * Compares two object graphs in parallel and collects one "path: a != b" line per difference. It
 * reads values through public readable properties, visits list elements by index and compares
 * simple values with Equals. The type of a alone decides how a pair is compared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Melvitia.Configuration.Example
{
    /// <summary>Lists the public properties (recursively, lists by element) that differ between two models.</summary>
    internal static class DeepDiff
    {
        public static List<string> Compare(object a, object b, string path = "", int depth = 0)
        {
            List<string> diffs = new List<string>();
            Walk(a, b, path, depth, diffs);
            return diffs;
        }

        private static void Walk(object a, object b, string path, int depth, List<string> diffs)
        {
            // Below depth 8 nothing more is compared and nothing is reported.
            if (depth > 8) return;
            if (a == null || b == null)
            {
                // One null side is a difference, and two nulls are equal.
                if (!(a == null && b == null)) diffs.Add(path + ": " + (a ?? "null") + " != " + (b ?? "null"));
                return;
            }
            Type t = a.GetType();
            if (t.IsPrimitive || t.IsEnum || a is string || a is DateTime || a is TimeSpan || a is decimal || a is DateTimeOffset)
            {
                if (!a.Equals(b)) diffs.Add(path + ": " + a + " != " + b);
                return;
            }
            if (a is IList la && b is IList lb)
            {
                // Lists of different length report only the counts, e.g. ".Channels.Count: 2 !=
                // 1", and their elements are not compared.
                if (la.Count != lb.Count) { diffs.Add(path + ".Count: " + la.Count + " != " + lb.Count); return; }
                for (int i = 0; i < la.Count; i++) Walk(la[i], lb[i], path + "[" + i + "]", depth + 1, diffs);
                return;
            }
            foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.GetIndexParameters().Length > 0 || !p.CanRead) continue;
                object va, vb;
                // A throwing getter is recorded by the type name of its inner exception, and the
                // other properties are still compared.
                try { va = p.GetValue(a); vb = p.GetValue(b); } catch (Exception ex) { diffs.Add(path + "." + p.Name + ": throws " + ex.InnerException?.GetType().Name); continue; }
                Walk(va, vb, path + "." + p.Name, depth + 1, diffs);
            }
        }
    }
}
