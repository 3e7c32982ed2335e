/*
 * Runs the clone search on the VB sample projects under the Data folder and checks what it finds.
 * Open loads a .vbproj and calls BuildASTs before any search, and every MatchSearcher is built
 * from that analyzer's TypeSystem. Search returns the clones found. Most tests then read a clone's
 * parameters, return variables, extracted method text and its two replacement calls. One test
 * applies a clone, calls AnalyzeASTs, and searches the changed code again, and others call
 * StatementMatcher directly on pairs of statements from one file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using EVLAFEN.DejaVu.Unify;
using VBParser;
using Xunit;

namespace EVLAFEN.DejaVu.Tests
{
    /// <summary>Finding code clones, reading a clone's extracted method and applying it.</summary>
    public class CloneTests
    {
        /// <summary>
        /// Loads Data/&lt;name&gt;/&lt;name&gt;.vbproj from the test output folder, so the default
        /// opens Data/Clones/Clones.vbproj. AddProject must come before BuildASTs, because the
        /// tests read file trees and search straight after Open returns.
        /// </summary>
        static CodeAnalyzer Open(string name = "Clones")
        {
            var analyzer = new CodeAnalyzer();
            analyzer.AddProject(Path.Combine(AppContext.BaseDirectory, "Data", name, name + ".vbproj"));
            analyzer.BuildASTs();
            return analyzer;
        }

        /// <summary>
        /// Gives each search its own progress list, so progress items from one search never land in
        /// another's list.
        /// </summary>
        static MatchSearcher Searcher(CodeAnalyzer analyzer)
        {
            return new MatchSearcher(analyzer.TypeSystem, new SynchronizedList());
        }

        /// <summary>
        /// Picks the one code file whose path ends with the name. Single throws if no file or
        /// several files match, so the name must be unique across the opened projects.
        /// </summary>
        static CodeFile File(CodeAnalyzer analyzer, string name)
        {
            return analyzer.CodeFiles.Single(f => f.Path.EndsWith(name));
        }

        /// <summary>
        /// Removes carriage returns before splitting, so CRLF and LF text give the same lines. Text
        /// that ends with a newline gives an empty last entry.
        /// </summary>
        static string[] Lines(string text)
        {
            return text.Replace("\r", "").Split('\n');
        }

        /// <summary>The progress list the search threads add to and remove from.</summary>
        class SynchronizedList : Collection<MatchSearcherProgressItem>, ICollection<MatchSearcherProgressItem>
        {
            /// <summary>
            /// Invoked after each add, once the lock is released. StopsASearch sets it to cancel
            /// the search when the first progress item arrives.
            /// </summary>
            public Action<MatchSearcherProgressItem> Added { get; set; }

            /// <summary>
            /// The class lists ICollection again, so calls made through that interface reach these
            /// locked methods. Calls to Add or Remove on the Collection type itself go to the base
            /// methods without a lock.
            /// </summary>
            void ICollection<MatchSearcherProgressItem>.Add(MatchSearcherProgressItem item)
            {
                lock (this)
                    Add(item);
                Added?.Invoke(item);
            }

            bool ICollection<MatchSearcherProgressItem>.Remove(MatchSearcherProgressItem item)
            {
                // Takes the same lock as Add, so a removal from one search thread never
                // interleaves with an addition from another.
                lock (this)
                    return Remove(item);
            }
        }

        /// <summary>
        /// The Clones project yields two clones: one of length 6 in Shop and one of length 4 in
        /// Ledger. They come longest first and are numbered from 1 in that order. Shorter matches
        /// that overlap these two are not reported.
        /// </summary>
        [Fact]
        public void FindsTheClonesOfEveryTypeLongestFirstAndDropsTheOverlappingShorterOnes()
        {
            var clones = Searcher(Open()).Search();

            Assert.Equal(new[] { 1, 2 }, clones.Select(c => c.Number));
            Assert.Equal(new[] { 6, 4 }, clones.Select(c => c.Length));
            Assert.Equal(new[] { "Shop", "Ledger" }, clones.Select(c => c.Type.Name));
        }

        /// <summary>
        /// The Search overloads limit the scope to one file, one project or a list of files. The
        /// single project here contains both clones, so it gives a count of 2.
        /// </summary>
        [Fact]
        public void FindsClonesInAFileInAProjectAndInAListOfFiles()
        {
            var analyzer = Open();

            Assert.Equal("Shop", Searcher(analyzer).Search(File(analyzer, "Shop.vb")).Single().Type.Name);
            Assert.Equal(2, Searcher(analyzer).Search(analyzer.Projects.Single()).Count);
            Assert.Equal("Ledger", Searcher(analyzer).Search(new List<CodeFile> { File(analyzer, "Ledger.vb") }).Single().Type.Name);
        }

        /// <summary>
        /// Cancelling inside the first progress callback leaves the result empty, so a search
        /// cancelled after it starts reports no clones.
        /// </summary>
        [Fact]
        public void StopsASearch()
        {
            var analyzer = Open();
            var progress = new SynchronizedList();
            var searcher = new MatchSearcher(analyzer.TypeSystem, progress);
            progress.Added = item => searcher.CancelSearch();

            Assert.Empty(searcher.Search());
        }

        /// <summary>
        /// Uses the first and longest clone, in Shop. The literal that differs between the two
        /// sides becomes the new parameter newVar0, and the differing variables become the
        /// parameters item and price. entry becomes the return value.
        /// </summary>
        [Fact]
        public void ExtractsAMethodWithParametersAndAReturnValueAndTheTwoCalls()
        {
            var clone = Searcher(Open()).Search().First();

            Assert.Equal(new[] { "newVar0", "item", "price" }, clone.Parameters.Select(p => p.Name));
            Assert.Equal("entry", clone.ReturnVariables.Single().Name);
            // Each parameter records the argument the left side passes, then the one the right
            // side passes. For example, newVar0 receives "Sold " on one side and "Bought " on the
            // other.
            Assert.Equal(new[] { "\"Sold \" / \"Bought \"", "item / product", "price / cost" },
                clone.Parameters.Select(p => p.FirstArgumentToString + " / " + p.SecondArgumentToString));
            Assert.Equal(new[]
            {
                "Protected Function ExtractedMethod(ByVal newVar0 As System.String, ByVal item As System.String, ByVal price As System.Int32) As System.String",
                "  Dim entry As String = newVar0 & item & \" for \" & price.ToString()",
                "  _log.Add(entry)",
                "  Console.WriteLine(entry)",
                "  If _log.Count > 100 Then",
                "    _log.Clear()",
                "  End If",
                "  Return entry",
                "End Function",
            }, Lines(clone.MethodToString));
            // Each replacement still declares entry, now typed as System.String, and initialises
            // it from a call that passes that side's own arguments.
            Assert.Equal("Dim entry As System.String = ExtractedMethod(\"Sold \", item, price)", clone.LeftReplacementToString);
            Assert.Equal("Dim entry As System.String = ExtractedMethod(\"Bought \", product, cost)", clone.RightReplacementToString);
        }

        [Fact]
        public void ComparesAMethodWithItself()
        {
            var clone = Searcher(Open()).Search().Last();

            Assert.Equal(7, clone.UnifyResult.FirstOriginalTrees.First().Span.Start.Line);
            Assert.Equal(3, clone.UnifyResult.SecondOriginalTrees.First().Span.Start.Line);
            Assert.Equal(new[] { "newVar0", "bought" }, clone.Parameters.Select(p => p.Name));
            Assert.Empty(clone.ReturnVariables);
            // With no return variables, the replacement is a bare call rather than a declaration.
            Assert.Equal("ExtractedMethod(\"Bought\", bought)", clone.LeftReplacementToString);
        }

        [Fact]
        public void AppliesACloneAndAnalysesTheChangedCodeAgain()
        {
            var analyzer = Open();
            var clone = Searcher(analyzer).Search().First();
            // CheckMethod runs before Apply. AnalyzeASTs then reanalyses the changed trees, so the
            // type system and later searches see the new method.
            clone.CheckMethod();
            clone.Apply();
            analyzer.AnalyzeASTs();
            var shop = analyzer.SerializeASTs()[0];

            // The left replacement stands where the block was, indented, with nothing between it
            // and the End Sub that closes its method.
            Assert.Contains("    Dim entry As System.String = ExtractedMethod(\"Sold \", item, price)\n  End Sub", shop.Replace("\r", ""));
            Assert.Contains("  Protected Function ExtractedMethod(", shop);
            var errors = new List<SyntaxError>();
            // Reparses the serialized Shop text to show that the applied change produces valid VB.
            new Parser().ParseFile(new Scanner(shop), errors);
            Assert.Empty(errors);
            Assert.Contains(analyzer.TypeSystem.Types.Values.Single(t => t.Name == "Shop").Members, m => m.Name == "ExtractedMethod");
            // Once applied, Shop has no clone left, while the Ledger clone is still found.
            Assert.Empty(Searcher(analyzer).Search(File(analyzer, "Shop.vb")));
            Assert.Equal("Ledger", Searcher(analyzer).Search(File(analyzer, "Ledger.vb")).Single().Type.Name);
        }

        [Fact]
        public void MatchesStatementsThatDifferInVariablesAndLiteralsOnly()
        {
            var analyzer = Open();
            var file = File(analyzer, "Shop.vb");
            // Statements are compared after EmptyStatement entries are removed, so each index
            // counts only real statements. methods[0] and methods[1] are the first two Subs in
            // Shop.vb.
            var methods = ExtractedMethod.GetNodes<SubDeclaration>(file.Tree).ToList();
            var sell = methods[0].Statements.Where(s => !(s is EmptyStatement)).ToList();
            var buy = methods[1].Statements.Where(s => !(s is EmptyStatement)).ToList();
            var matcher = new StatementMatcher(new ExpressionTypeCache(analyzer.TypeSystem));

            var declaration = matcher.Match(sell[1], buy[1], file, file);
            // Substitutions list the left-side subtrees that differ from the right side: one
            // literal and three variables. A pair that matches exactly gives an empty list, not
            // null.
            Assert.Equal(new[] { "\"Sold \"", "item", "price", "entry" }, declaration.Substitutions.Select(s => TreeSerializer.SerializeToString(s.First)));
            Assert.Empty(matcher.Match(sell[4], buy[4], file, file).Substitutions);
            // += against -=, and a declaration against a call.
            Assert.Null(matcher.Match(sell[0], buy[0], file, file));
            Assert.Null(matcher.Match(sell[1], buy[2], file, file));
        }

        [Fact]
        public void TellsReadsFromWritesInOperatorsInitializersAndCompoundAssignments()
        {
            // The Dependencies project holds exactly three clones, one each in Gauge, Lamp and
            // Meter.
            var analyzer = Open("Dependencies");
            var clones = Searcher(analyzer).Search();

            // "Not lit" only reads lit, so lit is passed in.
            var lamp = clones.Single(c => c.Type.Name == "Lamp");
            Assert.Equal("lit", lamp.Parameters.Single().Name);
            Assert.Equal("ExtractedMethod(lit)", lamp.LeftReplacementToString);
            // "-_level" and "Dim copy = _level + ..." only read _level, so "_level * 2" can be
            // passed in; "_n += 1" writes _n, so "_n * 2" cannot.
            Assert.Equal(new[] { "Gauge", "Lamp", "Meter" }, clones.Select(c => c.Type.Name).OrderBy(n => n));
            Assert.Equal("ExtractedMethod(_level * 2, name)", clones.Single(c => c.Type.Name == "Meter").LeftReplacementToString);
            // The call in an initializer is resolved like any other.
            Assert.Contains("Expression \"Twice(1)\"", analyzer.SerializeVariables(analyzer.CodeFiles.Single()));
        }

        [Fact]
        public void ComparesSelectedExpressionsCatchTypesAndOneSidedCaseElseOrFinally()
        {
            var analyzer = Open("Matching");
            var file = analyzer.CodeFiles.Single();
            // s holds the non-empty statements of the first Sub in the Matching file. Neighbouring
            // pairs are compared below.
            var s = ExtractedMethod.GetNodes<SubDeclaration>(file.Tree).First().Statements.Where(t => !(t is EmptyStatement)).ToList();
            var matcher = new StatementMatcher(new ExpressionTypeCache(analyzer.TypeSystem));

            // Case Else, then Finally, on one side only; Select on y against x; Catch of different types.
            Assert.Null(matcher.Match(s[0], s[1], file, file));
            Assert.Null(matcher.Match(s[3], s[4], file, file));
            // A Select on y against one on x matches, with y as the only substitution.
            Assert.Equal(new[] { "y" }, matcher.Match(s[1], s[2], file, file).Substitutions.Select(u => TreeSerializer.SerializeToString(u.First)));
            Assert.Null(matcher.Match(s[4], s[5], file, file));
            // The selected variable is passed in, not declared in the extracted method.
            var clone = Searcher(analyzer).Search(analyzer.TypeSystem.Types.Values.Where(t => t.Name == "Matching").ToList()).Single();
            Assert.Equal("ExtractedMethod(x)", clone.LeftReplacementToString);
        }

        [Fact]
        public void FindsABlockThatStartsLaterInTheSecondMethod()
        {
            var analyzer = Open("Matching");
            // In Tally the test fixes the file lines where the two sides start: 39 in the first
            // method and 47 in the second.
            var clone = Searcher(analyzer).Search(analyzer.TypeSystem.Types.Values.Where(t => t.Name == "Tally").ToList()).Single();

            Assert.Equal(39, clone.UnifyResult.FirstOriginalTrees.First().Span.Start.Line);
            Assert.Equal(47, clone.UnifyResult.SecondOriginalTrees.First().Span.Start.Line);
        }
    }
}
