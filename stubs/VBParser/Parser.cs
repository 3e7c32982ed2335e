// Stand-in for the VBParser library, written from this project's callers; parsing goes through Roslyn.
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using VB = Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace VBParser
{
    /// <summary>Holds the text to parse.</summary>
    public class Scanner
    {
        public Scanner(string text)
        {
            Text = text ?? "";
        }

        public string Text { get; }
    }

    /// <summary>Parses VB text with Roslyn and converts Roslyn's tree into this model.</summary>
    public class Parser
    {
        public File ParseFile(Scanner scanner, List<SyntaxError> errors)
        {
            var tree = VisualBasicSyntaxTree.ParseText(scanner.Text);
            var converter = new RoslynConverter(tree.GetText());
            foreach (var diagnostic in tree.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error))
                errors.Add(new SyntaxError(diagnostic.GetMessage(), converter.SpanOf(diagnostic.Location.SourceSpan)));
            return converter.ConvertFile((CompilationUnitSyntax)tree.GetRoot());
        }

        /// <summary>The operator an operator token stands for; unary gives Negate and UnaryPlus for - and +.</summary>
        public static OperatorType GetBinaryOperator(TokenType tokenType, bool unary)
        {
            switch (tokenType)
            {
                case TokenType.Plus: return unary ? OperatorType.UnaryPlus : OperatorType.Plus;
                case TokenType.Minus: return unary ? OperatorType.Negate : OperatorType.Minus;
                case TokenType.Not: return OperatorType.Not;
                case TokenType.Asterisk: return OperatorType.Times;
                case TokenType.Slash: return OperatorType.FPDivide;
                case TokenType.Backslash: return OperatorType.IntegerDivide;
                case TokenType.Mod: return OperatorType.Modulus;
                case TokenType.Caret: return OperatorType.Power;
                case TokenType.Ampersand: return OperatorType.Concatenate;
                case TokenType.Equal: return OperatorType.Equal;
                case TokenType.NotEqual: return OperatorType.NotEqual;
                case TokenType.OpenAngle: return OperatorType.LessThan;
                case TokenType.CloseAngle: return OperatorType.GreaterThan;
                case TokenType.SmallerEqual: return OperatorType.LessThanOrEqual;
                case TokenType.CloseAngleEqual: return OperatorType.GreaterThanOrEqual;
                case TokenType.OpenAngleOpenAngle: return OperatorType.ShiftLeft;
                case TokenType.CloseAngleCloseAngle: return OperatorType.ShiftRight;
                case TokenType.And: return OperatorType.And;
                case TokenType.AndAlso: return OperatorType.AndAlso;
                case TokenType.Or: return OperatorType.Or;
                case TokenType.OrElse: return OperatorType.OrElse;
                case TokenType.Xor: return OperatorType.Xor;
                case TokenType.Like: return OperatorType.Like;
                case TokenType.Is: return OperatorType.Is;
                case TokenType.IsNot: return OperatorType.IsNot;
                default: return OperatorType.None;
            }
        }
    }

    /// <summary>
    /// Converts a Roslyn tree into this model. Split in parts: this one holds the file, the
    /// declaration and statement lists (with whole-line comments, colons and #Region), comments
    /// and locations; the others convert declarations, statements and expressions.
    /// </summary>
    internal partial class RoslynConverter
    {
        readonly SourceText _text;

        public RoslynConverter(SourceText text)
        {
            _text = text;
        }

        #region Locations

        public Location ToLocation(int position)
        {
            var linePosition = _text.Lines.GetLinePosition(position);
            return new Location(position, linePosition.Line + 1, linePosition.Character + 1);
        }

        /// <summary>The start of the token, or an invalid location for an absent or missing token.</summary>
        public Location Loc(SyntaxToken token)
        {
            return token.IsKind(SyntaxKind.None) || token.IsMissing || token.Span.Length == 0 ? new Location() : ToLocation(token.SpanStart);
        }

        public Span SpanOf(TextSpan span) => new Span(ToLocation(span.Start), ToLocation(span.End));
        public Span SpanOf(SyntaxNode node) => SpanOf(node.Span);
        public Span SpanOf(SyntaxToken token) => SpanOf(token.Span);
        public Span SpanOf(SyntaxToken first, SyntaxToken last) => SpanOf(TextSpan.FromBounds(first.SpanStart, last.Span.End));
        public Span SpanOf(SyntaxNode first, SyntaxNode last) => SpanOf(TextSpan.FromBounds(first.SpanStart, last.Span.End));

        /// <summary>An empty span at a position, for a collection with no items.</summary>
        public Span EmptySpanAt(int position) => SpanOf(new TextSpan(position, 0));

        public List<Location> Locs(IEnumerable<SyntaxToken> tokens) => tokens.Select(Loc).ToList();

        #endregion

        #region Comments

        Comment ToComment(SyntaxTrivia trivia)
        {
            string text = trivia.ToString();
            bool isREM = !text.StartsWith("'") && !text.StartsWith("\u2018") && !text.StartsWith("\u2019");
            return new Comment(text.Substring(isREM ? 3 : 1), isREM, SpanOf(trivia.Span));
        }

        /// <summary>The comments trailing a line that ends with the token.</summary>
        public IList<Comment> TrailingComments(SyntaxToken lastToken)
        {
            return lastToken.TrailingTrivia.Where(t => t.IsKind(SyntaxKind.CommentTrivia)).Select(ToComment).ToList();
        }

        public IList<Comment> TrailingComments(SyntaxNode node) => TrailingComments(node.GetLastToken());

        static bool IsColon(SyntaxTrivia trivia) => trivia.IsKind(SyntaxKind.ColonTrivia);

        #endregion

        #region File, declaration and statement lists

        public File ConvertFile(CompilationUnitSyntax unit)
        {
            var members = unit.Options.Cast<StatementSyntax>()
                .Concat(unit.Imports).Concat(unit.Attributes).Concat(unit.Members)
                .OrderBy(m => m.SpanStart).ToList();
            return new File(Declarations(members, unit.EndOfFileToken), SpanOf(TextSpan.FromBounds(0, unit.Span.End)));
        }

        /// <summary>
        /// The members of a file, namespace or type, with whole-line comments as EmptyDeclarations,
        /// the ':' between them, and #Region ... #End Region turned into RegionStatements.
        /// </summary>
        public DeclarationCollection Declarations(IEnumerable<StatementSyntax> members, SyntaxToken closing)
        {
            var frames = new Stack<List<Declaration>>();
            var regions = new Stack<(SyntaxTrivia trivia, RegionDirectiveTriviaSyntax directive)>();
            var colons = new List<Location>();
            var current = new List<Declaration>();

            void Leading(SyntaxToken token)
            {
                foreach (var trivia in token.LeadingTrivia)
                {
                    if (trivia.IsKind(SyntaxKind.CommentTrivia))
                        current.Add(new EmptyDeclaration(SpanOf(trivia.Span), new List<Comment> { ToComment(trivia) }));
                    else if (IsColon(trivia))
                        colons.Add(ToLocation(trivia.SpanStart));
                    else if (trivia.GetStructure() is RegionDirectiveTriviaSyntax region)
                    {
                        regions.Push((trivia, region));
                        frames.Push(current);
                        current = new List<Declaration>();
                    }
                    else if (trivia.GetStructure() is EndRegionDirectiveTriviaSyntax endRegion && regions.Count > 0)
                    {
                        var (start, directive) = regions.Pop();
                        var end = new EndBlockDeclaration(BlockType.Region, Loc(endRegion.RegionKeyword), SpanOf(endRegion), TrailingComments(endRegion));
                        var name = directive.Name;
                        var description = new StringLiteralExpression(name.ValueText, name.ValueText, SpanOf(name));
                        var body = new DeclarationCollection(current, new List<Location>(), current.Count > 0 ? SpanOf(TextSpan.FromBounds(current[0].Span.Start.Index, endRegion.SpanStart)) : EmptySpanAt(endRegion.SpanStart));
                        var declaration = new RegionStatement(Loc(directive.RegionKeyword), description, body, end, SpanOf(TextSpan.FromBounds(directive.SpanStart, endRegion.Span.End)), TrailingComments(directive));
                        current = frames.Pop();
                        current.Add(declaration);
                    }
                }
            }

            foreach (var member in members)
            {
                Leading(member.GetFirstToken(includeZeroWidth: true));
                var declaration = ConvertDeclaration(member);
                if (declaration != null)
                    current.Add(declaration);
                colons.AddRange(member.GetLastToken().TrailingTrivia.Where(IsColon).Select(t => ToLocation(t.SpanStart)));
            }
            if (!closing.IsKind(SyntaxKind.None))
                Leading(closing);
            while (frames.Count > 0)
            {
                var unclosed = current;
                current = frames.Pop();
                current.AddRange(unclosed);
            }
            return new DeclarationCollection(current, colons, ListSpan(current, closing));
        }

        /// <summary>
        /// The statements of a block, with whole-line comments as EmptyStatements and the ':'
        /// between them; closing is the first token after the block (its End statement).
        /// </summary>
        public StatementCollection Statements(IEnumerable<StatementSyntax> statements, SyntaxToken closing)
        {
            var result = new List<Statement>();
            var colons = new List<Location>();

            void Leading(SyntaxToken token)
            {
                foreach (var trivia in token.LeadingTrivia)
                {
                    if (trivia.IsKind(SyntaxKind.CommentTrivia))
                        result.Add(new EmptyStatement(SpanOf(trivia.Span), new List<Comment> { ToComment(trivia) }));
                    else if (IsColon(trivia))
                        colons.Add(ToLocation(trivia.SpanStart));
                }
            }

            foreach (var statement in statements)
            {
                Leading(statement.GetFirstToken(includeZeroWidth: true));
                var converted = ConvertStatement(statement);
                if (converted != null)
                    result.Add(converted);
                colons.AddRange(statement.GetLastToken().TrailingTrivia.Where(IsColon).Select(t => ToLocation(t.SpanStart)));
            }
            if (!closing.IsKind(SyntaxKind.None))
                Leading(closing);
            return new StatementCollection(result, colons, ListSpan(result, closing));
        }

        /// <summary>From the first item to the last; an empty list sits where the closing token starts.</summary>
        Span ListSpan<T>(List<T> items, SyntaxToken closing) where T : Tree
        {
            if (items.Count > 0)
                return new Span(items[0].Span.Start, items[items.Count - 1].Span.Finish);
            return EmptySpanAt(closing.IsKind(SyntaxKind.None) ? _text.Length : closing.SpanStart);
        }

        #endregion
    }
}
