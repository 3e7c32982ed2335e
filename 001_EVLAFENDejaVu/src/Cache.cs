/*
 * Memoizes one resolution per syntax node until Clear; a null result is recorded too, so that node
 * still counts as resolved.
 */
using System.Collections.Generic;
using EVLAFEN.DejaVu.ResolveResults;
using VBParser;

namespace EVLAFEN.DejaVu
{
    /// <summary>
    /// The resolved results by node; a null result is stored too.
    /// </summary>
    class Cache
    {
        readonly Dictionary<Tree, ResolveResult> _results = new Dictionary<Tree, ResolveResult>();

        public bool Contains(Tree tree)
        {
            return _results.ContainsKey(tree);
        }

        public ResolveResult Get(Tree tree)
        {
            // Throws for a node never added, so check Contains first.
            return _results[tree];
        }

        public void Add(Tree tree, ResolveResult result)
        {
            _results[tree] = result;
        }

        public void Clear()
        {
            _results.Clear();
        }
    }
}
