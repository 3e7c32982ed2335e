/*
 * Static helpers for resolving dotted names: one expands a path into its enclosing prefixes, the
 * other compares names without regard to case.
 */
using System;
using System.Collections.Generic;

namespace EVLAFEN.DejaVu
{
    public class ResolveHelper
    {
        public static List<string> CreateSuperNamespaces(System.String qualifiedPath)
        {
            List<string> brothers = new List<string>();
            while (true)
            {
                brothers.Add(qualifiedPath);
                int dotPosition = qualifiedPath.LastIndexOf('.');
                // Stops when no dot remains or the only dot is at the start, so "A.B.C" yields
                // "A.B.C", "A.B", "A".
                if (dotPosition <= 0)
                {
                    return brothers;
                }
                qualifiedPath = qualifiedPath.Substring(0, dotPosition);
            }
        }

        public static bool IsSameName(string first, string second)
        {
            // Null and empty count as the same name.
            if (String.IsNullOrEmpty(first) && String.IsNullOrEmpty(second))
            {
                return true;
            }
            if(String.IsNullOrEmpty(first) || String.IsNullOrEmpty(second))
            {
                return false;
            }
            // Lowercasing both sides makes the match ignore case.
            return first.ToLower() == second.ToLower();
        }
    }
}
