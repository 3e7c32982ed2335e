/*
 * Records one match between tree sequences from two code files: the extracted tree, the original
 * trees on each side, and the substitutions made while matching. Combine merges other results'
 * substitutions into this one. Copy duplicates the extracted tree and rebuilds the substitutions
 * so they point at the copied substituted-variable nodes instead of the originals. The original
 * tree lists and the files are passed by reference, so a result and its copy share them.
 */
using System.Collections.Generic;
using System.Linq;
using VBParser;
using EVLAFEN.DejaVu.Unify;

namespace EVLAFEN.DejaVu
{
    public class MatchResult
    {
        /// <summary>
        /// Substitutions always starts as an empty list. SubResults and the two statement
        /// collections stay null until a caller sets them.
        /// </summary>
        public MatchResult(Tree result, List<Tree> first, List<Tree> second, CodeFile firstFile, CodeFile secondFile, bool isCompletelySubstituted)
        {
            Substitutions = new List<MatchSubstitution>();
            ExtractedTree = result;
            FirstOriginalTrees = first;
            SecondOriginalTrees = second;
            FirstFile = firstFile;
            SecondFile = secondFile;
            IsCompletelySubstituted = isCompletelySubstituted;
        }

        /// <summary>
        /// A match of one tree on each side.
        /// </summary>
        public MatchResult(Tree result, Tree first, Tree second, CodeFile firstFile, CodeFile secondFile, bool isCompletelySubstituted)
            : this(result, new List<Tree> { first }, new List<Tree> { second }, firstFile, secondFile, isCompletelySubstituted)
        {
        }

        public bool IsCompletelySubstituted { get; private set; }
        public List<MatchSubstitution> Substitutions { get; private set; }
        public Tree ExtractedTree { get; private set; }
        public List<Tree> FirstOriginalTrees { get; private set; }
        public List<Tree> SecondOriginalTrees { get; private set; }
        public List<MatchResult> SubResults { get; set; }
        public CodeFile FirstFile { get; private set; }
        public CodeFile SecondFile { get; private set; }
        public StatementCollection firstCollection { get; set; }
        public StatementCollection secondCollection { get; set; }

        /// <summary>
        /// A null list is ignored. Entries are merged in list order, and null entries are skipped
        /// by the single-result overload.
        /// </summary>
        public void Combine(List<MatchResult> others)
        {
            if (others == null)
                return;
            foreach (MatchResult other in others)
                Combine(other);
        }

        public void Combine(MatchResult other)
        {
            if (other == null)
                return;
            // Only substitutions are merged; the other result's trees, files and sub-results are
            // left alone. The same substitution objects are appended, so both results then hold
            // them.
            Substitutions.AddRange(other.Substitutions);
        }

        public MatchResult Copy()
        {
            List<MatchSubstitution> copiedSubstitutions = new List<MatchSubstitution>();
            // The monitor is handed to Tree.Copy. For each source and target node pair it is told
            // about, it recreates the matching substitution against the target node in
            // copiedSubstitutions.
            Tree copiedTree = ExtractedTree == null ? null : ExtractedTree.Copy(new VariableSubstituteCopyMonitor(Substitutions, copiedSubstitutions));
            // SubResults, firstCollection and secondCollection are not carried over to the copy.
            MatchResult copy = new MatchResult(copiedTree, FirstOriginalTrees, SecondOriginalTrees, FirstFile, SecondFile, this.IsCompletelySubstituted);
            copy.Substitutions.AddRange(copiedSubstitutions);
            return copy;
        }

        private class VariableSubstituteCopyMonitor : ITreeNodeCopyMonitor
        {
            private List<MatchSubstitution> _sourceSubstitutions;
            private List<MatchSubstitution> _targetSubstitutions;
            public VariableSubstituteCopyMonitor(List<MatchSubstitution> sourceSubstitutions, List<MatchSubstitution> targetSubstitutions)
            {
                _sourceSubstitutions = sourceSubstitutions;
                _targetSubstitutions = targetSubstitutions;
            }

            public void Copied(Tree sourceTree, Tree targetTree)
            {
                // Both nodes of the pair must be substituted variables; any other pair is skipped.
                if (!(sourceTree is SubstitutedVariableName && targetTree is SubstitutedVariableName))
                    return;
                // The lookup uses reference equality, so only substitutions tied to this exact
                // source node are carried over, and only the first one found for each node.
                MatchSubstitution match = _sourceSubstitutions.FirstOrDefault((MatchSubstitution s) => s.VariableSubstitute == sourceTree);
                if (match == null)
                    return;
                _targetSubstitutions.Add(match.CopyWithNewSubstitution(targetTree as SubstitutedVariableName));
            }
        }
    }
}
