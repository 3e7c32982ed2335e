/*
 * Finds repeated statement runs within each type and turns them into ExtractedMethod candidates.
 * The Search overloads keep only types available in code and all end in
 * Search(List<TypeDeclaration>). That method works on up to four types in parallel and compares
 * every pair of a type's methods that have statements, each method with itself included. For each
 * pair, the helpers align the two statement lists at shifted offsets, build a candidate from every
 * contiguous matched range, and drop any candidate overlapped by a longer one. Progress is
 * reported per type through ProgressItems and overall through TypesProgress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EVLAFEN.DejaVu.Members;
using EVLAFEN.DejaVu.ResolveResults;
using EVLAFEN.DejaVu.Types;
using EVLAFEN.DejaVu.Unify;
using VBParser;
using SignatureDeclaration = EVLAFEN.DejaVu.Members.SignatureDeclaration;

namespace EVLAFEN.DejaVu
{
    /// <summary>
    /// Pairs a searched type with the DateTime ticks its search took; Search fills a local list of
    /// these, one per finished type.
    /// </summary>
    public class SearchItem
    {
       public  TypeDeclaration Type { get; set; }
       public long Time { get; set; }  
    }

    public class SearchResult
    {
        public List<SearchItem> SearchItems { get; set; }
        public List<ExtractedMethod> Methods { get; set; }
    }

    public class MatchSearcher
    {

        #region Fields
        TypeSystem _typeSystem;
        int _typesProgress;
        bool _cancelSearch;
        #endregion

        #region Events
        /// <summary>
        /// Raised by the TypesProgress setter only when the percentage changes; during a search
        /// this happens on a parallel worker thread, inside the result lock.
        /// </summary>
        public event Action<int> TypesProgressChanged;
        #endregion
 
        #region Constructor
        /// <summary>
        /// The given list is kept by reference; Search adds an item while a type is being searched
        /// and removes it afterwards, so the list holds the types currently in progress.
        /// </summary>
        public MatchSearcher(TypeSystem typeSystem, IList<MatchSearcherProgressItem> progressItemsList)
        {
            this._typeSystem = typeSystem;
            ProgressItems = progressItemsList;
        }
        #endregion

        #region Properties
       
        public IList<MatchSearcherProgressItem> ProgressItems
        {
            get;
            set;
        }
        
        public int TypesProgress
        {
            get { return _typesProgress; }
            set
            {
                if (value == _typesProgress) return;
                _typesProgress = value;
                if (TypesProgressChanged == null) return;
                TypesProgressChanged(_typesProgress);
            }
        }
        #endregion

        #region Main Methods
        /// <summary>
        /// Only sets a flag that the search loops check between steps. Search clears the flag when
        /// it begins, so cancelling before a search has no effect; a cancelled search still returns
        /// its partial results, sorted and numbered.
        /// </summary>
        public void CancelSearch()
        {
            _cancelSearch = true;
        }
        
        
        public List<ExtractedMethod> Search(CodeFile file)
        {
            var types = file.Types.Where(t => t.IsAvailableInCode).ToList();
            return Search(types);
        }

        public List<ExtractedMethod> Search(Project project)
        {
            return Search(project.CodeFiles);
        }

        public List<ExtractedMethod> Search(List<CodeFile> files)
        {
            // Distinct keeps a type listed by several files from being searched twice.
            var types = files.SelectMany(file => file.Types.Where(t=>t.IsAvailableInCode)).Distinct().ToList();
            return Search(types);
        }
 
        /// <summary>
        /// Searches all types of the type system that are available in code.
        /// </summary>
        public List<ExtractedMethod> Search()
        {
            var types = _typeSystem.Types.Values.Where(t => t.IsAvailableInCode).ToList();
            return Search(types);
        }

        public List<ExtractedMethod> Search(List<TypeDeclaration> types)
        {

            _cancelSearch = false;

            var extractedMethods = new List<ExtractedMethod>();
            var searchItems = new List<SearchItem>();
            var resultLock = new object();
            int analyzedTypeCount = types.Count;
            int analyzedTypeNum = 0;
            _typeSystem.IntrinsicTypeResolver.Init();
            var paralellOptions = new ParallelOptions
                {
                    MaxDegreeOfParallelism = 4,
                    TaskScheduler = TaskScheduler.Default
                };
            
            Parallel.ForEach(types, paralellOptions, type =>
                {
                    // A type skipped because of cancellation gets no progress item, no matches and
                    // no SearchItem.
                    var stopwatch = DateTime.UtcNow.Ticks;
                    //search in every type
                    if(_cancelSearch) return;
                    List<SignatureDeclaration> allSignaturesFromType = type.Members.Where(t =>t is SignatureDeclaration)
                                                                  .Cast<SignatureDeclaration>()
                                                                  .Where(s => s.Statements != null).ToList();
                    int numStatements = 0;
                    int signatureCount = allSignaturesFromType.Count();
                    // Step total for the progress item: signature i is the first of (n - i) pairs,
                    // and the helper counts one step per statement of the first signature.
                    // Example: signatures with 2 and 3 statements give 2*2 + 1*3 = 7.
                    for (int i = 0; i < signatureCount; i++)
                    {
                        numStatements += (signatureCount - i) * allSignaturesFromType[i].Statements.Count;
                    }
                    
                    var progressItem = new MatchSearcherProgressItem(type.Name,numStatements);
                    lock (resultLock) ProgressItems.Add(progressItem);
                    
                    // j starts at i, so each unordered pair is visited once and each method is
                    // also compared with itself.
                    for (int i = 0; i < allSignaturesFromType.Count && !_cancelSearch; i++)
                    {
                        for (int j = i; j < allSignaturesFromType.Count && !_cancelSearch; j++)
                        {
                            //search between two methods (from the first i and from the second j)
                            var matches = GetUnifyMatchesFromStatementCollections(allSignaturesFromType[i], allSignaturesFromType[j], progressItem, type);
                            lock (resultLock) extractedMethods.AddRange(matches);
                        }
                    }
                    lock (resultLock) ProgressItems.Remove(progressItem);
                    lock (resultLock)
                    {
                        // Post-increment: with 4 types, finishing types report 0, 25, 50 and 75
                        // percent in completion order, and 100 is set once all workers are done.
                        TypesProgress = (analyzedTypeNum++)*100/analyzedTypeCount;
                        searchItems.Add(new SearchItem(){Type=type,Time=DateTime.UtcNow.Ticks-stopwatch});
                    }
                    //method is finished
                });

            //all types analyzed, result ready
            TypesProgress = 100;
            int num = 1;
            // Longest candidates come first and are numbered from 1 in that order; for example,
            // lengths 5, 3, 7 get numbers 2, 3, 1.
            extractedMethods = extractedMethods.OrderByDescending(m => m.Length).ToList();
            extractedMethods.ForEach(m => m.Number = num++);
            return extractedMethods;
        }
        #endregion

        #region  Helpers
        /// <summary>
        /// Matches one method pair by aligning each start offset in the first against the start of
        /// the second (and, for two different methods, the start of the first against each offset
        /// in the second), then keeps only non-overlapping longest candidates.
        /// </summary>
        List<ExtractedMethod> GetUnifyMatchesFromStatementCollections(SignatureDeclaration first, SignatureDeclaration second, MatchSearcherProgressItem progressItem, TypeDeclaration type)
        {
            StatementCollection firstStatements = first.Statements;
            StatementCollection secondStatements = second.Statements;
            // Each pair gets its own cache and analyzer, so workers running in parallel don't
            // share them; the analyzer is reused for every candidate of this pair.
            var typeCache = new ExpressionTypeCache(_typeSystem);
            var matcher = new StatementMatcher(typeCache);
            var usageAnalyzer = new DependencyAnalyzer(typeCache);
            var result = new List<ExtractedMethod>();
            // Never changes, so the first loop always aligns against the start of the second list.
            int secondStartIndex=0;
            for (int firstStartOffset = 0; firstStartOffset < firstStatements.Count && !_cancelSearch; firstStartOffset++)
            {
                // Counted before the same-method skip, so the steps match the total computed in
                // Search.
                progressItem.IncreaseCurrentNum();
                int maxOffset = secondStatements.Count;
                // Same method: offset 0 would pair each statement with itself and is skipped, and
                // candidate length is capped at the shift so the two copies can't overlap.
                // Example: shift 2 pairs statements 2,3,... with 0,1,..., so the longest run
                // allowed is two statements, such as 0-1 against 2-3.
                if (firstStatements == secondStatements)
                {
                    if(firstStartOffset <= secondStartIndex) continue;
                    maxOffset = firstStartOffset-1;
                }
                var matches = GetUnifyMatchesFromStatementCollections(firstStatements,secondStatements,first.CodeFile, second.CodeFile, firstStartOffset, secondStartIndex);
                result.AddRange(ToStatementCollectionResults(matches, firstStatements, secondStatements, maxOffset,usageAnalyzer, type));
            }
            // Two different methods are visited once, so the start of the first is also aligned
            // against each later start offset of the second.
            for (int secondStartOffset = 1; firstStatements != secondStatements && secondStartOffset < secondStatements.Count && !_cancelSearch; secondStartOffset++)
            {
                var matches = GetUnifyMatchesFromStatementCollections(firstStatements,secondStatements,first.CodeFile, second.CodeFile, 0, secondStartOffset);
                result.AddRange(ToStatementCollectionResults(matches, firstStatements, secondStatements, secondStatements.Count,usageAnalyzer, type));
            }

            // Among all candidates of this pair, any that overlaps a strictly longer one is
            // dropped.
            return RemoveOverlappingClones(result);
        }

        /// <summary>
        /// Walks one diagonal: first[firstStartIndex + k] is matched with second[secondStartIndex +
        /// k] until either list ends. Results are kept in order and null entries are kept as they
        /// come, so index k stands for that statement pair.
        /// </summary>
        List<MatchResult> GetUnifyMatchesFromStatementCollections(StatementCollection first, StatementCollection second, CodeFile firstCodeFile, CodeFile secondCodeFile, int firstStartIndex, int secondStartIndex)

        {
            var statementMatcher = new StatementMatcher(new ExpressionTypeCache(_typeSystem));
            var result = new List<MatchResult>();
            for (int firstIndex = firstStartIndex, secondIndex = secondStartIndex; firstIndex < first.Count && secondIndex < second.Count && !_cancelSearch; firstIndex++, secondIndex++)
            {
                result.Add(statementMatcher.Match(first.ElementAt(firstIndex),second.ElementAt(secondIndex), firstCodeFile, secondCodeFile));
            }
            return result;
        }

        /// <summary>
        /// Builds a candidate for every contiguous range of non-null results; each range grows
        /// while results stay non-null and it has at most maxOffset + 1 entries. Example: three
        /// non-null results give ranges 0, 0-1, 0-2, 1, 1-2 and 2; a null at index 1 leaves only 0
        /// and 2.
        /// </summary>
        List<ExtractedMethod> ToStatementCollectionResults(List<MatchResult> statementResults, StatementCollection firstCollection, StatementCollection secondCollection, int maxOffset,DependencyAnalyzer usageAnalyzer, TypeDeclaration type)
        {
            var results = new List<ExtractedMethod>();
            for (int statementIndex = 0; statementIndex < statementResults.Count; statementIndex++)
            {
                if (statementResults[statementIndex] != null)
                {
                    for (int j = statementIndex; j < statementResults.Count && j< (statementIndex+maxOffset+1) && statementResults[j]!=null && !_cancelSearch; j++)
                    {
                        var result = ToStatementCollectionResult(statementResults.GetRange(statementIndex, j - statementIndex + 1).ToList(), firstCollection, secondCollection, usageAnalyzer, type);
                        if(result!=null) results.Add(result);
                    }
                }
            }
            return results;
        }

        List<ExtractedMethod> RemoveOverlappingClones(List<ExtractedMethod> result)
        {
            // A result stays unless another overlaps it and is strictly longer, so overlapping
            // results of equal length are both kept.
            return result.Where(r => !result.Any(o => o.Overlaps(r) && r.Length < o.Length)).ToList();
        }

        ExtractedMethod ToStatementCollectionResult(List<MatchResult> statementResults, StatementCollection firstCollection, StatementCollection secondCollection, DependencyAnalyzer usageAnalyzer, TypeDeclaration type)
        {
            // Combining works on the Copy() of each result, while the uncopied list is what gets
            // stored as SubResults.
            var resultsClone = statementResults.Select(r => r.Copy()).ToList();
            var trees = resultsClone.Select(r => r.ExtractedTree as Statement).ToList();
            // The range's extracted trees form a new collection with no locations and a default
            // span; both files are taken from the first result of the range.
            var root = new StatementCollection(trees, new List<Location>(), default(Span));
            var firstResult = resultsClone.First();
            MatchResult result = new MatchResult(root, resultsClone.SelectMany(r => r.FirstOriginalTrees).ToList(), resultsClone.SelectMany(r => r.SecondOriginalTrees).ToList(), firstResult.FirstFile, firstResult.SecondFile, false);
            result.Combine(resultsClone);
            result.firstCollection= firstCollection;
            result.secondCollection = secondCollection;
            result.SubResults = statementResults;
            var extractedMethod = new ExtractedMethod(usageAnalyzer);
            // A candidate is kept only when Initialize succeeds for this type and its Length is at
            // least 3; otherwise null is returned, which the caller skips.
            if (extractedMethod.Initialize(result, type) && extractedMethod.Length >= 3)
            {
                return extractedMethod;
            }
            return null;
        }

        #endregion
    }
}
