/*
 * Collects code output into one string. WriteWord appends each word and ignores the node and
 * word-type arguments, ToString returns everything written so far, and Finish does nothing, so
 * ToString may be read at any point.
 */
using System.IO;

using VBParser;

namespace EVLAFEN.DejaVu
{
    public class StringCodeWriter:ICodeWriter
    {
        StringWriter _stringWriter = new StringWriter();

        #region ICodeWriter Members

        public void WriteWord(string word, Tree resolvableNode, Tree node, WordType wordType)
        {
            _stringWriter.Write(word);
        }

        public override string ToString()
        {
            return _stringWriter.ToString();
        }

        public void Finish()
        {
        }

        #endregion
    }
}
