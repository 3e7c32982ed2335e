/*
 * Implements ICodeWriter to turn the serializer's stream of words into colored TreeItemRuns inside
 * one Paragraph. Each run is recorded in the caller's dictionary under its serialized node, and
 * that is what DocumentTab later uses to find the text range of a node. Runs with a resolvable
 * node get mouse handlers that forward enter and leave as NodeSelected and NodeUnselected.
 */
namespace EVLAFEN.DejaVu.GUI
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using VBParser;

    public class FlowDocumentWriter : ICodeWriter
    {
        private FlowDocument _flowDocument;
        private Paragraph _paragraph;
        /// <summary>
        /// Shared with DocumentTab, which clears it before rendering and reads it afterwards.
        /// </summary>
        private Dictionary<Tree, List<TreeItemRun>> _runs;

        public event Action<TreeItemRun, MouseEventArgs> NodeSelected;
        public event Action<TreeItemRun> NodeUnselected;

        public FlowDocumentWriter(FlowDocument flowDocument, Dictionary<Tree, List<TreeItemRun>> runs)
        {
            this._runs = runs;
            this._flowDocument = flowDocument;
            this._paragraph = new Paragraph();
            // The old content is removed right away, but the new paragraph appears only once
            // Finish adds it.
            this._flowDocument.Blocks.Clear();
        }

        public void Finish()
        {
            this._flowDocument.Blocks.Add(this._paragraph);
        }

        /// <summary>
        /// serializedNode decides which node's text the word belongs to for range lookups, while
        /// resolvableNode is passed to the run and decides whether hovering it does anything.
        /// Either one may be null.
        /// </summary>
        public void WriteWord(string word, Tree resolvableNode, Tree serializedNode, WordType wordType)
        {
            var run = new TreeItemRun(word, resolvableNode);
            if (serializedNode != null)
            {
                if (!_runs.ContainsKey(serializedNode))
                {
                    _runs.Add(serializedNode, new List<TreeItemRun>());
                }
                _runs[serializedNode].Add(run);
            }

            if (resolvableNode != null)
            {
                run.MouseEnter += RunMouseEnter;
                run.MouseLeave += RunMouseLeave;
            }

            this._paragraph.Inlines.Add(run);
            // String words are green, keywords blue and type names red, and every other word type
            // keeps the default foreground.
            if (wordType == WordType.String)
            {
                run.SetValue(TextElement.ForegroundProperty, Brushes.Green);
            }

            if (wordType == WordType.KeyWord)
            {
                run.SetValue(TextElement.ForegroundProperty, Brushes.Blue);
            }

            if (wordType == WordType.Type)
            {
                run.SetValue(TextElement.ForegroundProperty, Brushes.Red);
            }
        }

        /// <summary>
        /// Does nothing when the sender is not a TreeItemRun or when no handler is attached.
        /// </summary>
        void RunMouseLeave(object sender, MouseEventArgs e)
        {
            var run = sender as TreeItemRun;
            if (run == null)
            {
                return;
            }

            if (NodeUnselected == null)
            {
                return;
            }

            NodeUnselected(run);
        }

        void RunMouseEnter(object sender, MouseEventArgs e)
        {
            var run = sender as TreeItemRun;
            if (run == null)
            {
                return;
            }

            if (NodeSelected == null)
            {
                return;
            }

            NodeSelected(run, e);
        }
    }
}
