/*
 * Kinds of constant value, with None as the default zero value.
 */
using System;

namespace EVLAFEN.DejaVu.ResolveResults
{
    public enum ConstantType
    {
        None, FloatingPoint, Integral, String, Char, Date, Boolean
    }
}
