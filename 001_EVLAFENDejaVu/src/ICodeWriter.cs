/*
 * An interface that receives written words one at a time, each with two tree nodes and a WordType,
 * plus a Finish method.
 */
namespace EVLAFEN.DejaVu
{
    public interface ICodeWriter
    {
        void WriteWord(string word, VBParser.Tree resolvableNode, VBParser.Tree serializedNode, WordType wordType);
        void Finish();
    }
}
