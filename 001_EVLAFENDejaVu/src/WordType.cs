using System;

namespace EVLAFEN.DejaVu
{
    /// <summary>
    /// Kind of each written word, so a writer can format keywords, strings and comments
    /// differently.
    /// </summary>
    public enum WordType
    {
        Normal, KeyWord, String, Comment
    }
}
