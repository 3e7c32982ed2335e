using System;

namespace EVLAFEN.DejaVu
{
    /// <summary>
    /// Kind of each written word, so a writer can format keywords, strings, comments and type
    /// names differently.
    /// </summary>
    public enum WordType
    {
        Normal, KeyWord, String, Comment, Type
    }
}
