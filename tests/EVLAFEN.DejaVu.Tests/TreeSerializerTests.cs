/*
 * Checks three things about TreeSerializer: that it writes a parsed file back exactly in its
 * recorded layout, that this output parses again to the same nodes, and that it reports each word
 * to an ICodeWriter with its WordType and nodes. Analyze loads Data/<name>/<name>.vbproj and
 * builds its trees. Nodes walks a tree in pre-order. Shape reduces a tree to a string without
 * locations so two parses can be compared.
 */
using System.Collections.Generic;
using System.Linq;
using EVLAFEN.DejaVu;
using VBParser;
using Xunit;

namespace EVLAFEN.DejaVu.Tests
{
    public class TreeSerializerTests
    {
        static CodeAnalyzer Analyze(string name = "Serializer")
        {
            var analyzer = new CodeAnalyzer();
            analyzer.AddProject(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Data", name, name + ".vbproj"));
            analyzer.BuildASTs();
            return analyzer;
        }

        /// <summary>
        /// Pre-order: each node comes before its children. A node that is not a T is skipped, but
        /// its subtree is still walked.
        /// </summary>
        static IEnumerable<T> Nodes<T>(Tree tree) where T : Tree
        {
            return (tree is T node ? new[] { node } : new T[0]).Concat(tree.Children.SelectMany(Nodes<T>));
        }

        /// <summary>Node kinds, names and literals in order, without locations.</summary>
        static string Shape(Tree tree)
        {
            // Adds :Name to simple names and :literal text to literals, so two trees give equal
            // strings only when their node kinds, names and literals match in the same order.
            return string.Join(" ", Nodes<Tree>(tree).Select(n => n.GetType().Name
                + (n is SimpleName name ? ":" + name.Name : n is LiteralExpression literal ? ":" + literal.ScannedLiteral : "")));
        }

        static FunctionDeclaration Total(CodeAnalyzer analyzer)
        {
            // Single requires the Serializer file to declare exactly one Function.
            return Nodes<FunctionDeclaration>(analyzer.CodeFiles.Single().Tree).Single();
        }

        [Fact]
        public void SerializedFileParsesAgainToTheSameDeclarationsAndStatements()
        {
            var analyzer = Analyze();
            var file = analyzer.CodeFiles.Single();
            var source = file.Content;
            var shape = Shape(file.Tree);
            // As the document view writes it: the layout the parse recorded, word for word.
            var writer = new StringCodeWriter();
            new TreeSerializer(writer).Serialize(file.Tree);
            // Only trailing whitespace may differ between the source and the written text.
            Assert.Equal(source.TrimEnd(), writer.ToString());

            var serialized = analyzer.SerializeASTs().Single();
            // The text SerializeASTs returns equals the file's current Content.
            Assert.Equal(serialized, file.Content);
            var errors = new List<SyntaxError>();
            var reparsed = new Parser().ParseFile(new Scanner(serialized), errors);
            Assert.Empty(errors);
            Assert.Equal(shape, Shape(reparsed));
        }

        [Fact]
        public void EveryWordIsMeasuredByItsOwnWidth()
        {
            var analyzer = Analyze("Layout");
            var file = analyzer.CodeFiles.Single();
            // Panel.vb puts one space or none between words on a line: so must every offset.
            var offsets = Nodes<Tree>(file.Tree).SelectMany(n => n.GetType().GetProperties()
                .Where(p => p.PropertyType == typeof(Location) && p.Name.StartsWith("Relative"))
                .Select(p => (Node: n.GetType().Name + "." + p.Name, Offset: (Location)p.GetValue(n))));
            // A Relative* offset on the same line must be at column 0 or 1, so each gap is
            // measured from the width of the word before it. Reflection finds every such Location
            // property on every node.
            Assert.All(offsets, o => Assert.True(o.Offset.Line > 0 || o.Offset.Column == 0 || o.Offset.Column == 1, o.Node));
            // The dot of every qualified name sits right after its qualifier.
            Assert.All(Nodes<QualifiedName>(file.Tree), name => Assert.Equal(0, name.RelativeDotLocation.Column));
            var writer = new StringCodeWriter();
            new TreeSerializer(writer).Serialize(file.Tree);
            Assert.Equal(file.Content.TrimEnd(), writer.ToString());
            // Wider gaps come back as wide.
            file.Content = file.Content.Replace(" ", "  ");
            analyzer.BuildASTs();
            writer = new StringCodeWriter();
            new TreeSerializer(writer).Serialize(file.Tree);
            Assert.Equal(file.Content.TrimEnd(), writer.ToString());
        }

        [Fact]
        public void SerializeToStringWritesAnExpressionAndAStatementList()
        {
            var total = Total(Analyze());
            var assignment = Nodes<AssignmentStatement>(total).First();
            Assert.Equal("sum + amount * (1 + rate)", TreeSerializer.SerializeToString(assignment.SourceExpression));

            // Copies the first two statements so that MakePretty reformats the copies and leaves
            // the file's tree alone. The result uses CRLF line ends and two-space indents, and it
            // keeps the trailing comment.
            var statements = total.Statements.Take(2).Select(s => s.Copy()).ToList();
            new TreePrettyMaker().MakePretty(statements);
            Assert.Equal("Dim sum As Decimal = 0D ' running total\r\nFor Each amount As Decimal In _lines\r\n  sum = sum + amount * (1 + rate)\r\nNext",
                TreeSerializer.SerializeToString(statements));
        }

        [Fact]
        public void OneLinedStringOfAMultiLineExpressionHasOneLine()
        {
            var label = Nodes<VariableDeclarator>(Total(Analyze())).Single(d => d.VariableNames[0].Name.Name == "label");
            var expression = ((ExpressionInitializer)label.Initializer).Expression;
            // SerializeToString keeps the line continuation and the original indentation of the
            // next line. SerializeToOneLinedString joins the expression onto one line, and Trim
            // removes any space around it.
            Assert.Equal("\"Total: \" & _\r\n            sum.ToString()", TreeSerializer.SerializeToString(expression));
            Assert.Equal("\"Total: \" & sum.ToString()", TreeSerializer.SerializeToOneLinedString(expression, true).Trim());
        }

        /// <summary>
        /// Records each word with its two nodes and its type, and counts Finish calls.
        /// </summary>
        class WordRecorder : ICodeWriter
        {
            public readonly List<(string Word, Tree Resolvable, Tree Serialized, WordType Type)> Words = new List<(string, Tree, Tree, WordType)>();
            public int Finished;

            public void WriteWord(string word, Tree resolvableNode, Tree serializedNode, WordType wordType)
            {
                Words.Add((word, resolvableNode, serializedNode, wordType));
            }

            public void Finish()
            {
                Finished++;
            }
        }

        /// <summary>
        /// Walks up the Parent links. A node counts as its own ancestor, and reaching a null parent
        /// means no match.
        /// </summary>
        static bool IsSelfOrAncestor(Tree ancestor, Tree node)
        {
            for (; node != null; node = node.Parent)
                if (node == ancestor)
                    return true;
            return false;
        }

        [Fact]
        public void WordsCarryTheirWordTypeAndNodes()
        {
            var recorder = new WordRecorder();
            new TreeSerializer(recorder).Serialize(Analyze().CodeFiles.Single().Tree);

            // Serializing one whole tree calls Finish exactly once.
            Assert.Equal(1, recorder.Finished);
            // Returns the type of the first occurrence of the word, so later occurrences are not
            // checked.
            WordType TypeOf(string word) => recorder.Words.First(w => w.Word == word).Type;
            Assert.Equal(WordType.KeyWord, TypeOf("Class"));
            Assert.Equal(WordType.String, TypeOf("\"Total: \""));
            Assert.Equal(WordType.Comment, TypeOf("' running total"));
            Assert.Equal(WordType.Type, TypeOf("Exception"));
            Assert.Equal(WordType.Normal, TypeOf("sum"));
            // Whitespace belongs to no node; hovering a word resolves its node or an ancestor.
            Assert.All(recorder.Words.Where(w => w.Word.Trim().Length == 0), w => Assert.Null(w.Serialized));
            // Every resolvable node is the serialized node itself or one of its ancestors.
            Assert.All(recorder.Words.Where(w => w.Resolvable != null), w => Assert.True(IsSelfOrAncestor(w.Resolvable, w.Serialized)));
            // A called name hovers to its call, which resolves the overload.
            Assert.Contains(recorder.Words, w => w.Word == "WriteLine" && w.Resolvable is CallStatement);
            Assert.Contains(recorder.Words, w => w.Word == "Total" && w.Resolvable is CallOrIndexExpression);
        }
    }
}
