/*
 * Shows a parsed VB code file as clickable text in a FlowDocument and lets callers highlight the
 * text of syntax nodes or members. A FlowDocumentWriter fed by a TreeSerializer fills the shared
 * _runs map, keyed by tree node, with the runs that were written for that node. Highlighting and
 * hover effects look up the first and last run under a node, searching its subtree, and then walk
 * the sibling inlines between them. Hovering a run resolves its node's type through the analyzer
 * and builds a tooltip and a navigation context menu that calls back into Main.
 */
namespace EVLAFEN.DejaVu.GUI
{
    using EVLAFEN.DejaVu.Members;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using VBParser;
    using EVLAFEN.DejaVu.ResolveResults;

    public class DocumentTab : Control
    {
        /// <summary>
        /// Registers the default style key so the control takes its template from the theme, and
        /// that template has to supply the "FileText" and "FileTextViewer" parts.
        /// </summary>
        static DocumentTab()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DocumentTab), new FrameworkPropertyMetadata(typeof(DocumentTab)));
        }

        public DocumentTab(Main main)
        {
            this._main = main;
        }

        FlowDocument _flowDocument;
        FlowDocumentScrollViewer _fileTextViewer;
        CodeFile _codeFile;
        CodeAnalyzer _analyzer;
        Main _main;
        /// <summary>
        /// Filled by FlowDocumentWriter during serialization, and each list keeps its runs in the
        /// order they were written.
        /// </summary>
        Dictionary<Tree, List<TreeItemRun>> _runs = new Dictionary<Tree, List<TreeItemRun>>();

        public CodeFile ShownCodeFile
        {
            get
            {
                return this._codeFile;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // UpdateText waits for these parts, so a file set before the template is applied gets
            // rendered here.
            _flowDocument = GetTemplateChild("FileText") as FlowDocument;
            _fileTextViewer = GetTemplateChild("FileTextViewer") as FlowDocumentScrollViewer;
            UpdateText();
        }

        /// <summary>
        /// Depth-first search that returns the first visual descendant of type T, checking each
        /// child before that child's own descendants, or null if there is none.
        /// </summary>
        public T GetChild<T>(DependencyObject parent)
            where T : DependencyObject
        {
            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0;i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i) as DependencyObject;
                if (child is T)
                {
                    return (T)child;
                }

                var found = GetChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        private void Scroll(Run run)
        {
            var scroller = GetChild<ScrollViewer>(_fileTextViewer);
            if (scroller != null)
            {
                // The vertical position of the run's first character becomes the scroll offset.
                var rect = run.ContentStart.GetCharacterRect(LogicalDirection.Forward);
                scroller.ScrollToVerticalOffset(rect.Y);
            }
        }

        public void SetCodeFile(CodeFile codeFile, CodeAnalyzer analyzer)
        {
            this._codeFile = codeFile;
            this._analyzer = analyzer;
            this.UpdateText();
        }

        private void UpdateText()
        {
            // Stays a no-op until OnApplyTemplate has found the document part.
            if (_flowDocument == null)
                return;

            _flowDocument.MinPageWidth = 800;

            Mouse.SetCursor(Cursors.Wait);
            // Cleared before the writer refills it, so no entries are left that point to runs from
            // the previously shown file.
            _runs.Clear();
            FlowDocumentWriter writer = new FlowDocumentWriter(_flowDocument, _runs);
            SerializeAST(writer);
            Mouse.SetCursor(Cursors.Arrow);
        }

        private void SerializeAST(FlowDocumentWriter writer)
        {
            // Each render builds a new writer, so these handlers are attached to that writer's
            // events only.
            writer.NodeSelected += NodeSelected;
            writer.NodeUnselected += NodeUnselected;
            TreeSerializer serializer = new TreeSerializer(writer);
            serializer.Serialize(_codeFile.Tree);
        }

        public void UnHighLight(EVLAFEN.DejaVu.Members.MemberDeclaration member)
        {
            DoActionOnRuns(member.ASTNodes.FirstOrDefault(), (TreeItemRun run) => run.IsHighLighted = false);
        }

        /// <summary>
        /// Only the member's first AST node is highlighted.
        /// </summary>
        public void HighLight(EVLAFEN.DejaVu.Members.MemberDeclaration member)
        {
            HighLight(member.ASTNodes.FirstOrDefault());
        }

        public void UnHighLight(VBParser.Tree member)
        {
            DoActionOnRuns(member, (TreeItemRun run) => run.IsHighLighted = false);
        }

        public void HighLight(VBParser.Tree member)
        {
            var firstHighlighted = DoActionOnRuns(member, (TreeItemRun r) => r.IsHighLighted = true);
            if (firstHighlighted == null)
                return;

            // Uses the run returned by DoActionOnRuns, which is the first one in the node's text.
            firstHighlighted.BringIntoView();
            RefreshRuns(member);
        }

        private void RefreshRuns(Tree aroundMember)
        {
            foreach (var kv in _runs)
            {
                // Refreshes the runs of nodes starting within 50 lines of the member. The loop stops
                // at the first node that starts more than 50 lines after it.
                if (50 >= aroundMember.Span.Start.Line - kv.Key.Span.Start.Line)
                {
                    if (50 < kv.Key.Span.Start.Line - aroundMember.Span.Start.Line)
                        break;
                    kv.Value.ForEach(run => run.UpdateBackground());
                }
            }
        }

        /// <summary>
        /// Returns null when the node is null or when neither it nor any descendant has runs, and
        /// callers use that null to skip scrolling.
        /// </summary>
        public Run DoActionOnRuns(Tree node, Action<TreeItemRun> action)
        {
            if (node == null)
            {
                return null;
            }

            TreeItemRun firstRun = FindFirstRun(node);
            TreeItemRun lastRun = FindLastRun(node);

            if (firstRun == null || lastRun == null)
            {
                return null;
            }

            DoActionOnRuns(firstRun, lastRun, action);
            return firstRun;
        }

        /// <summary>
        /// Perform an action on all runs from firstRun to lastRun
        /// </summary>
        /// <param name="firstRun">First run</param>
        /// <param name="lastRun">Last run</param>
        /// <param name="action">The action to apply</param>
        public void DoActionOnRuns(TreeItemRun firstRun, TreeItemRun lastRun, Action<TreeItemRun> action)
        {
            action(firstRun);
            if (firstRun == lastRun)
                return;

            // All runs sit in one paragraph, so stepping through NextInline covers the node's
            // whole text, and inlines that are not TreeItemRuns are skipped. If lastRun is never
            // met, the walk goes on to the end of the paragraph.
            Inline current = firstRun;
            do
            {
                current = current.NextInline;
                if (current is TreeItemRun)
                {
                    action(current as TreeItemRun);
                }
            }
            while (current != null && current != lastRun);
        }

        /// <summary>
        /// Compares the node's own first run with the first run found among its children, taking
        /// the children in order and stopping at the first child whose subtree has any runs.
        /// </summary>
        public TreeItemRun FindFirstRun(Tree tree)
        {
            TreeItemRun currentRun = _runs.ContainsKey(tree) ? _runs[tree].First() : null;
            TreeItemRun bestChildRun = null;
            foreach (var child in tree.Children)
            {
                bestChildRun = FindFirstRun(child);
                if (bestChildRun != null)
                    break;
            }

            return First(currentRun, bestChildRun);
        }

        public TreeItemRun First(TreeItemRun first, TreeItemRun second)
        {
            if (first == null)
                return second;
            if (second == null)
                return first;
            // When both runs start at the same position, second is returned.
            if (first.ElementStart.CompareTo(second.ElementStart) >= 0)
                return second;
            return first;
        }

        public TreeItemRun FindLastRun(Tree tree)
        {
            TreeItemRun currentRun = _runs.ContainsKey(tree) ? _runs[tree].Last() : null;
            TreeItemRun bestChildRun = null;
            // Mirror of FindFirstRun: the children are checked from last to first.
            foreach (var child in tree.Children.Reverse())
            {
                bestChildRun = FindLastRun(child);
                if (bestChildRun != null)
                    break;
            }

            return Last(currentRun, bestChildRun);
        }

        public TreeItemRun Last(TreeItemRun first, TreeItemRun second)
        {
            if (first == null)
                return second;
            if (second == null)
                return first;
            // When both runs start at the same position, first is returned.
            if (first.ElementStart.CompareTo(second.ElementStart) >= 0)
                return first;
            return second;
        }

        private void NodeUnselected(TreeItemRun obj)
        {
            DoActionOnRuns(obj.Node, (TreeItemRun run) => run.IsHovered = false);
        }

        private void NavigateToMember(MemberDeclaration member)
        {
            _main.HighLightMember(member);
        }

        /// <summary>
        /// Raised through FlowDocumentWriter's NodeSelected event when the mouse enters a run, and
        /// it replaces the run's context menu each time.
        /// </summary>
        private void NodeSelected(TreeItemRun treeItemRun, MouseEventArgs e)
        {
            string tooltip;
            treeItemRun.ContextMenu = new ContextMenu();
            {
                // A run without a node keeps the new empty menu and gets neither the hover state
                // nor a tooltip.
                if (treeItemRun.Node == null)
                {
                    return;
                }

                // A new cache is created on every hover, so results are not kept between hovers.
                var cache = new ExpressionTypeCache(_analyzer.TypeSystem);
                var result = cache.ResolveType(treeItemRun.Node, _codeFile);
                tooltip = "Not found";
                if (result != null)
                {
                    tooltip = result.ToString();
                    if (result is MemberCallResult)
                    {
                        var menuItem = new MenuItem();
                        menuItem.Header = "Goto member declaration...";
                        menuItem.Click += (a, b) => NavigateToMember((result as MemberCallResult).Member);
                        treeItemRun.ContextMenu.Items.Add(menuItem);
                    }

                    if (result is UserDefinedBinaryOperatorResult)
                    {
                        var menuItem = new MenuItem();
                        menuItem.Header = "Goto operator declaration...";
                        menuItem.Click += (a, b) => NavigateToMember((result as UserDefinedBinaryOperatorResult).Operator);
                        treeItemRun.ContextMenu.Items.Add(menuItem);
                    }

                    // Added whenever the type resolves, after any member or operator item.
                    var typeDeclarationItem = new MenuItem();
                    typeDeclarationItem.Header = "Goto resulting type declaration...";
                    typeDeclarationItem.Click += (a, b) => NavigateToMember(result.Type);
                    treeItemRun.ContextMenu.Items.Add(typeDeclarationItem);
                }
            }

            // Marks every run of the node's text as hovered, and NodeUnselected clears the same
            // range.
            DoActionOnRuns(treeItemRun.Node, (TreeItemRun run) => run.IsHovered = true);
            treeItemRun.ToolTip = tooltip;
        }
    }
}
