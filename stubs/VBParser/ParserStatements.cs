// Stand-in for the VBParser library, written from this project's callers; parsing goes through Roslyn.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace VBParser
{
    internal partial class RoslynConverter
    {
        /// <summary>A statement of a method body; null for a construct the model has no node for.</summary>
        public Statement ConvertStatement(StatementSyntax statement)
        {
            try
            {
                return ToStatement(statement);
            }
            catch (Exception)
            {
                // ParseFile runs on real code: a statement that cannot be converted is left out.
                return null;
            }
        }

        Statement ToStatement(StatementSyntax statement)
        {
            var span = SpanOf(statement);
            var comments = Comments(statement);
            switch (statement)
            {
                case LocalDeclarationStatementSyntax x:
                    var declarators = Declarators(x.Declarators);
                    return declarators == null ? null : new LocalDeclarationStatement(Modifiers(x.Modifiers), declarators, span, comments);
                case AssignmentStatementSyntax x when x.Left is MidExpressionSyntax mid:
                    return Mid(x, mid, span, comments);
                case AssignmentStatementSyntax x:
                {
                    var target = Expr(x.Left);
                    var source = Expr(x.Right);
                    if (target == null || source == null)
                        return null;
                    if (x.IsKind(SyntaxKind.SimpleAssignmentStatement))
                        return new AssignmentStatement(target, Loc(x.OperatorToken), source, span, comments);
                    var op = CompoundOperator(x.Kind());
                    return op == OperatorType.None ? null : new CompoundAssignmentStatement(target, op, Loc(x.OperatorToken), source, span, comments);
                }
                case CallStatementSyntax x:
                    return Call(Loc(x.CallKeyword), x.Invocation, span, comments);
                case ExpressionStatementSyntax x:
                    return x.Expression is AwaitExpressionSyntax ? null : Call(new Location(), x.Expression, span, comments);
                case ReturnStatementSyntax x:
                    return Optional(x.Expression, e => new ReturnStatement(e, span, comments));
                case ThrowStatementSyntax x:
                    return Optional(x.Expression, e => new ThrowStatement(e, span, comments));
                case ErrorStatementSyntax x:
                    return Expr(x.ErrorNumber) is Expression number ? new ErrorStatement(number, span, comments) : null;
                case ExitStatementSyntax x:
                    return new ExitStatement(Block(x.BlockKeyword), Must(x.BlockKeyword, x.ExitKeyword.Span.End), span, comments);
                case ContinueStatementSyntax x:
                    return new ContinueStatement(Block(x.BlockKeyword), Must(x.BlockKeyword, x.ContinueKeyword.Span.End), span, comments);
                case GoToStatementSyntax x:
                    return new GotoStatement(LabelName(x.Label.LabelToken), span, comments);
                case LabelStatementSyntax x:
                    return new LabelStatement(LabelName(x.LabelToken), Must(x.ColonToken, x.LabelToken.Span.End), span, comments);
                case OnErrorGoToStatementSyntax x:
                    return OnErrorGoTo(x, span, comments);
                case OnErrorResumeNextStatementSyntax x:
                    return new OnErrorStatement(OnErrorType.ResumeNext, Loc(x.ErrorKeyword), Loc(x.ResumeKeyword), Loc(x.NextKeyword), null, span, comments);
                case ResumeStatementSyntax x when x.IsKind(SyntaxKind.ResumeNextStatement):
                    return new ResumeStatement(ResumeType.Next, Must(x.Label.LabelToken, x.ResumeKeyword.Span.End), null, span, comments);
                case ResumeStatementSyntax x when x.IsKind(SyntaxKind.ResumeLabelStatement):
                    return new ResumeStatement(ResumeType.WithLabel, new Location(), LabelName(x.Label.LabelToken), span, comments);
                case ResumeStatementSyntax _:
                    return new ResumeStatement(ResumeType.Default, new Location(), null, span, comments);
                case AddRemoveHandlerStatementSyntax x:
                {
                    var name = Expr(x.EventExpression);
                    var handler = Expr(x.DelegateExpression);
                    if (name == null || handler == null)
                        return null;
                    var comma = Must(x.CommaToken, x.EventExpression.Span.End);
                    return x.IsKind(SyntaxKind.AddHandlerStatement)
                        ? new AddHandlerStatement(name, comma, handler, span, comments)
                        : (Statement)new RemoveHandlerStatement(name, comma, handler, span, comments);
                }
                case RaiseEventStatementSyntax x:
                    return new RaiseEventStatement(SimpleName(x.Name.Identifier), Arguments(x.ArgumentList), span, comments);
                case ReDimStatementSyntax x:
                {
                    var variables = x.Clauses.Select(c => Expr(c.Expression) is Expression e
                        ? (c.ArrayBounds == null ? e : new CallOrIndexExpression(e, Arguments(c.ArrayBounds), SpanOf(c)))
                        : null).ToList();
                    return variables.Contains(null) ? null : new ReDimStatement(Loc(x.PreserveKeyword), ExpressionList(variables, x.Clauses), span, comments);
                }
                case EraseStatementSyntax x:
                    return Expressions(x.Expressions) is ExpressionCollection erased ? new EraseStatement(erased, span, comments) : null;
                case StopOrEndStatementSyntax x:
                    return x.IsKind(SyntaxKind.StopStatement) ? new StopStatement(span, comments) : (Statement)new EndStatement(span, comments);
                case SingleLineIfStatementSyntax x:
                    return LineIf(x, span);
                case MultiLineIfBlockSyntax x:
                    return If(x, span);
                case SelectBlockSyntax x:
                    return Select(x, span);
                case WhileBlockSyntax x:
                    return new WhileBlockStatement(Expr(x.WhileStatement.Condition), Body(x.Statements, x.WhileStatement), End(x.EndWhileStatement, BlockType.While, x), span, Comments(x.WhileStatement));
                case WithBlockSyntax x:
                    return new WithBlockStatement(Expr(x.WithStatement.Expression), Body(x.Statements, x.WithStatement), End(x.EndWithStatement, BlockType.With, x), span, Comments(x.WithStatement));
                case SyncLockBlockSyntax x:
                    return new SyncLockBlockStatement(Expr(x.SyncLockStatement.Expression), Body(x.Statements, x.SyncLockStatement), End(x.EndSyncLockStatement, BlockType.SyncLock, x), span, Comments(x.SyncLockStatement));
                case UsingBlockSyntax x:
                {
                    var header = x.UsingStatement;
                    var variables = header.Variables.Count > 0 ? Declarators(header.Variables) : null;
                    return new UsingBlockStatement(Expr(header.Expression), variables, Body(x.Statements, header), End(x.EndUsingStatement, BlockType.Using, x), span, Comments(header));
                }
                case DoLoopBlockSyntax x:
                    return Do(x, span);
                case ForBlockSyntax x:
                    return For(x);
                case ForEachBlockSyntax x:
                    return ForEach(x);
                case TryBlockSyntax x:
                    return Try(x, span);
                default:
                    // Lambdas, LINQ, Yield, Print, stray Case/Next/End lines, empty statements...: no node in the model.
                    return null;
            }
        }

        #region Helpers

        // Inside a single-line If, the If owns the line's comments.
        IList<Comment> Comments(SyntaxNode header)
        {
            return header.Ancestors().Any(a => a is SingleLineIfStatementSyntax) ? new List<Comment>() : TrailingComments(header);
        }

        Expression Expr(ExpressionSyntax expression) => expression == null ? null : ConvertExpression(expression);

        TypeName Type(TypeSyntax type) => type == null ? null : ConvertType(type);

        // A "!" location: the token's own, or a stand-in (e.g. just after the previous token) when it is not written.
        Location Must(SyntaxToken token, int fallbackPosition)
        {
            var location = Loc(token);
            return location.IsValid ? location : ToLocation(fallbackPosition);
        }

        Statement Optional(ExpressionSyntax syntax, Func<Expression, Statement> make)
        {
            var expression = Expr(syntax);
            return syntax != null && expression == null ? null : make(expression);
        }

        // BlockType names are the keywords.
        static BlockType Block(SyntaxToken keyword) => Enum.TryParse(keyword.ValueText, true, out BlockType type) ? type : BlockType.None;

        SimpleName LabelName(SyntaxToken label)
        {
            return label.IsKind(SyntaxKind.IdentifierToken) ? SimpleName(label) : new SimpleName(label.Text, TypeCharacter.None, false, SpanOf(label));
        }

        static OperatorType CompoundOperator(SyntaxKind kind)
        {
            switch (kind)
            {
                case SyntaxKind.AddAssignmentStatement: return OperatorType.Plus;
                case SyntaxKind.SubtractAssignmentStatement: return OperatorType.Minus;
                case SyntaxKind.MultiplyAssignmentStatement: return OperatorType.Times;
                case SyntaxKind.DivideAssignmentStatement: return OperatorType.FPDivide;
                case SyntaxKind.IntegerDivideAssignmentStatement: return OperatorType.IntegerDivide;
                case SyntaxKind.ExponentiateAssignmentStatement: return OperatorType.Power;
                case SyntaxKind.ConcatenateAssignmentStatement: return OperatorType.Concatenate;
                case SyntaxKind.LeftShiftAssignmentStatement: return OperatorType.ShiftLeft;
                case SyntaxKind.RightShiftAssignmentStatement: return OperatorType.ShiftRight;
                default: return OperatorType.None;
            }
        }

        ExpressionCollection Expressions(SeparatedSyntaxList<ExpressionSyntax> list)
        {
            var items = list.Select(Expr).ToList();
            return list.Count == 0 || items.Contains(null) ? null : ExpressionList(items, list);
        }

        ExpressionCollection ExpressionList<T>(List<Expression> items, SeparatedSyntaxList<T> list) where T : SyntaxNode
        {
            return new ExpressionCollection(items, Locs(list.GetSeparators()), SpanOf(list.First(), list.Last()));
        }

        // ':' trailing the header line ("Case 1 : x = 1") are colons of the body.
        StatementCollection Body(SyntaxList<StatementSyntax> statements, SyntaxNode header)
        {
            SyntaxNode last = statements.Count > 0 ? statements.Last() : header;
            var body = Statements(statements, last.GetLastToken(includeZeroWidth: true).GetNextToken(includeZeroWidth: true));
            var colons = header.GetLastToken().TrailingTrivia.Where(IsColon).Select(t => ToLocation(t.SpanStart)).ToList();
            for (int i = colons.Count - 1; i >= 0; i--)
                body.ColonLocations.Insert(0, colons[i]);
            return body;
        }

        // A missing End still gets valid locations (where it would be).
        EndBlockStatement End(EndBlockStatementSyntax end, BlockType type, SyntaxNode block)
        {
            if (end == null)
                return new EndBlockStatement(type, ToLocation(block.Span.End), EmptySpanAt(block.Span.End), new List<Comment>());
            return new EndBlockStatement(type, Must(end.BlockKeyword, end.EndKeyword.IsMissing ? end.SpanStart : end.EndKeyword.Span.End), SpanOf(end), Comments(end));
        }

        StatementCollection BlockList(List<Statement> blocks, int emptyPosition)
        {
            var span = blocks.Count > 0 ? new Span(blocks[0].Span.Start, blocks[blocks.Count - 1].Span.Finish) : EmptySpanAt(emptyPosition);
            return new StatementCollection(blocks, new List<Location>(), span);
        }

        #endregion

        #region Simple statements

        Statement Call(Location callLocation, ExpressionSyntax invocation, Span span, IList<Comment> comments)
        {
            if (invocation is InvocationExpressionSyntax call && call.Expression != null)
            {
                var target = Expr(call.Expression);
                return target == null ? null : new CallStatement(callLocation, target, Arguments(call.ArgumentList), span, comments);
            }
            var expression = Expr(invocation);
            return expression == null ? null : new CallStatement(callLocation, expression, null, span, comments);
        }

        Statement Mid(AssignmentStatementSyntax x, MidExpressionSyntax mid, Span span, IList<Comment> comments)
        {
            var list = mid.ArgumentList;
            var arguments = list.Arguments;
            Expression Argument(int i) => i < arguments.Count && arguments[i] is SimpleArgumentSyntax a ? Expr(a.Expression) : null;
            Location Comma(int i) => i < arguments.SeparatorCount ? Loc(arguments.GetSeparator(i)) : new Location();
            var target = Argument(0);
            var start = Argument(1);
            var length = Argument(2);
            var source = Expr(x.Right);
            if (target == null || start == null || source == null || (arguments.Count > 2 && length == null))
                return null;
            // Both commas are read unconditionally: without a length, the stand-in is just after the start.
            var lengthComma = Comma(1);
            if (!lengthComma.IsValid)
                lengthComma = ToLocation(arguments[1].Span.End);
            return new MidAssignmentStatement(mid.Mid.Text.EndsWith("$"), Loc(list.OpenParenToken), target,
                Comma(0), start, lengthComma, length, Must(list.CloseParenToken, list.Span.End), Loc(x.OperatorToken), source, span, comments);
        }

        Statement OnErrorGoTo(OnErrorGoToStatementSyntax x, Span span, IList<Comment> comments)
        {
            var error = Loc(x.ErrorKeyword);
            var goTo = Loc(x.GoToKeyword);
            var label = x.Label.LabelToken;
            switch (x.Kind())
            {
                case SyntaxKind.OnErrorGoToZeroStatement:
                    return new OnErrorStatement(OnErrorType.GoTo0, error, goTo, Must(label, x.GoToKeyword.Span.End), null, span, comments);
                case SyntaxKind.OnErrorGoToMinusOneStatement:
                    return new OnErrorStatement(OnErrorType.GoToMinus1, error, goTo, Must(x.Minus, x.GoToKeyword.Span.End), null, span, comments);
                default:
                    return new OnErrorStatement(OnErrorType.WithLabel, error, goTo, new Location(), LabelName(label), span, comments);
            }
        }

        #endregion

        #region Blocks

        Statement LineIf(SingleLineIfStatementSyntax x, Span span)
        {
            var elseClause = x.ElseClause;
            var ifStatements = LineStatements(x.Statements, elseClause != null ? elseClause.SpanStart : x.ThenKeyword.Span.End);
            var elseStatements = elseClause == null ? null : LineStatements(elseClause.Statements, elseClause.ElseKeyword.Span.End);
            // The enclosing list takes the ':' trailing the If's last token: they are not repeated inside.
            var outerColons = x.GetLastToken().TrailingTrivia.Where(IsColon).Select(t => ToLocation(t.SpanStart)).ToList();
            foreach (var colons in new[] { ifStatements.ColonLocations, elseStatements?.ColonLocations })
                foreach (var colon in outerColons)
                    colons?.Remove(colon);
            return new LineIfStatement(Expr(x.Condition), Must(x.ThenKeyword, x.Condition.Span.End), ifStatements,
                elseClause == null ? new Location() : Loc(elseClause.ElseKeyword), elseStatements, span, Comments(x));
        }

        StatementCollection LineStatements(SyntaxList<StatementSyntax> statements, int emptyPosition)
        {
            return statements.Count > 0 ? Statements(statements, default) : new StatementCollection(new List<Statement>(), new List<Location>(), EmptySpanAt(emptyPosition));
        }

        Statement If(MultiLineIfBlockSyntax x, Span span)
        {
            var header = x.IfStatement;
            var elseIfs = x.ElseIfBlocks.Select(b =>
            {
                var h = b.ElseIfStatement;
                var elseIf = new ElseIfStatement(Expr(h.Condition), Must(h.ThenKeyword, h.Condition.Span.End), SpanOf(h), Comments(h));
                return (Statement)new ElseIfBlockStatement(elseIf, Body(b.Statements, h), SpanOf(b), new List<Comment>());
            }).ToList();
            ElseBlockStatement elseBlock = null;
            if (x.ElseBlock != null)
            {
                var h = x.ElseBlock.ElseStatement;
                elseBlock = new ElseBlockStatement(new ElseStatement(SpanOf(h), Comments(h)), Body(x.ElseBlock.Statements, h), SpanOf(x.ElseBlock), new List<Comment>());
            }
            return new IfBlockStatement(Expr(header.Condition), Must(header.ThenKeyword, header.Condition.Span.End), Body(x.Statements, header),
                elseIfs.Count > 0 ? BlockList(elseIfs, 0) : null, elseBlock, End(x.EndIfStatement, BlockType.If, x), span, Comments(header));
        }

        Statement Select(SelectBlockSyntax x, Span span)
        {
            var header = x.SelectStatement;
            var end = End(x.EndSelectStatement, BlockType.Select, x);
            // Only comments (and ':') can stand between "Select Case" and the first Case.
            var statements = Body(default, header);
            var cases = new List<Statement>();
            CaseElseBlockStatement caseElse = null;
            foreach (var block in x.CaseBlocks)
            {
                var h = block.CaseStatement;
                if (block.IsKind(SyntaxKind.CaseElseBlock))
                {
                    var elseKeyword = h.Cases.OfType<ElseCaseClauseSyntax>().Select(c => c.ElseKeyword).FirstOrDefault();
                    caseElse = new CaseElseBlockStatement(new CaseElseStatement(Must(elseKeyword, h.CaseKeyword.Span.End), SpanOf(h), Comments(h)),
                        Body(block.Statements, h), SpanOf(block), new List<Comment>());
                }
                else
                    cases.Add(new CaseBlockStatement(new CaseStatement(CaseClauses(h), SpanOf(h), Comments(h)), Body(block.Statements, h), SpanOf(block), new List<Comment>()));
            }
            var emptyPosition = x.CaseBlocks.Count > 0 ? x.CaseBlocks[0].SpanStart : x.EndSelectStatement.SpanStart;
            return new SelectBlockStatement(Must(header.CaseKeyword, header.SelectKeyword.Span.End), Expr(header.Expression), statements,
                BlockList(cases, emptyPosition), caseElse, end, span, Comments(header));
        }

        CaseClauseCollection CaseClauses(CaseStatementSyntax header)
        {
            var cases = header.Cases;
            var clauses = cases.Select(c =>
            {
                switch (c)
                {
                    case SimpleCaseClauseSyntax simple:
                        return new RangeCaseClause(Expr(simple.Value), SpanOf(c));
                    case RangeCaseClauseSyntax range:
                        var to = new BinaryOperatorExpression(Expr(range.LowerBound), OperatorType.To, Loc(range.ToKeyword), Expr(range.UpperBound), SpanOf(c));
                        return new RangeCaseClause(to, SpanOf(c));
                    case RelationalCaseClauseSyntax relation:
                        // "Case > x" has no Is: its stand-in sits just after the previous token ("Case" or ",").
                        var isLocation = Must(relation.IsKeyword, c.GetFirstToken().GetPreviousToken().Span.End);
                        return (CaseClause)new ComparisonCaseClause(isLocation, CaseOperator(c.Kind()), Loc(relation.OperatorToken), Expr(relation.Value), SpanOf(c));
                    default:
                        return null;
                }
            }).ToList();
            if (clauses.Contains(null) || clauses.Count == 0)
                return new CaseClauseCollection(new List<CaseClause>(), new List<Location>(), EmptySpanAt(header.CaseKeyword.Span.End));
            return new CaseClauseCollection(clauses, Locs(cases.GetSeparators()), SpanOf(cases.First(), cases.Last()));
        }

        static OperatorType CaseOperator(SyntaxKind kind)
        {
            switch (kind)
            {
                case SyntaxKind.CaseEqualsClause: return OperatorType.Equal;
                case SyntaxKind.CaseNotEqualsClause: return OperatorType.NotEqual;
                case SyntaxKind.CaseLessThanClause: return OperatorType.LessThan;
                case SyntaxKind.CaseLessThanOrEqualClause: return OperatorType.LessThanOrEqual;
                case SyntaxKind.CaseGreaterThanClause: return OperatorType.GreaterThan;
                case SyntaxKind.CaseGreaterThanOrEqualClause: return OperatorType.GreaterThanOrEqual;
                default: return OperatorType.None;
            }
        }

        Statement Do(DoLoopBlockSyntax x, Span span)
        {
            var header = x.DoStatement;
            var doClause = header.WhileOrUntilClause;
            var loopClause = x.LoopStatement.WhileOrUntilClause;
            bool IsWhile(WhileOrUntilClauseSyntax c) => c != null && c.WhileOrUntilKeyword.IsKind(SyntaxKind.WhileKeyword);
            Location Keyword(WhileOrUntilClauseSyntax c) => c == null ? new Location() : Loc(c.WhileOrUntilKeyword);
            var loop = new LoopStatement(IsWhile(loopClause), Keyword(loopClause), Expr(loopClause?.Condition), SpanOf(x.LoopStatement), Comments(x.LoopStatement));
            return new DoBlockStatement(IsWhile(doClause), Keyword(doClause), Expr(doClause?.Condition), Body(x.Statements, header), loop, span, Comments(header));
        }

        Statement For(ForBlockSyntax x)
        {
            var header = x.ForStatement;
            var (control, declarator) = Control(header.ControlVariable);
            var step = header.StepClause;
            var next = Next(x);
            return new ForBlockStatement(control, declarator, Loc(header.EqualsToken), Expr(header.FromValue), Loc(header.ToKeyword), Expr(header.ToValue),
                step == null ? new Location() : Loc(step.StepKeyword), Expr(step?.StepValue), Body(x.Statements, header), next,
                new Span(ToLocation(x.SpanStart), next.Span.Finish), Comments(header));
        }

        Statement ForEach(ForEachBlockSyntax x)
        {
            var header = x.ForEachStatement;
            var (control, declarator) = Control(header.ControlVariable);
            var next = Next(x);
            return new ForEachBlockStatement(Must(header.EachKeyword, header.ForKeyword.Span.End), control, declarator,
                Must(header.InKeyword, header.ControlVariable.Span.End), Expr(header.Expression), Body(x.Statements, header), next,
                new Span(ToLocation(x.SpanStart), next.Span.Finish), Comments(header));
        }

        (Expression, VariableDeclarator) Control(VisualBasicSyntaxNode control)
        {
            if (control is VariableDeclaratorSyntax declarator)
            {
                var declarators = Declarators(SyntaxFactory.SingletonSeparatedList(declarator));
                return (null, declarators != null && declarators.Count > 0 ? declarators[0] : null);
            }
            return (Expr(control as ExpressionSyntax), null);
        }

        // One NextStatement per loop: "Next j, i" closing two loops (Roslyn gives it to the inner one) becomes
        // "Next j" for the inner loop and, for the outer one, a NextStatement holding only "i" (spanning that
        // variable, with the line's comments). A missing Next is an empty NextStatement where it would be.
        NextStatement Next(ForOrForEachBlockSyntax block)
        {
            int depth = 0;
            var owner = block;
            while (owner.NextStatement == null && owner.Statements.LastOrDefault() is ForOrForEachBlockSyntax inner)
            {
                owner = inner;
                depth++;
            }
            var next = owner.NextStatement;
            if (next == null || (depth > 0 && depth >= next.ControlVariables.Count))
                return new NextStatement(null, EmptySpanAt(block.Span.End), new List<Comment>());
            var variables = next.ControlVariables;
            if (depth == 0 && variables.Count <= 1)
                return new NextStatement(Expressions(variables), SpanOf(next), Comments(next));
            var variable = variables[depth];
            var expression = Expr(variable);
            var collection = expression == null ? null : new ExpressionCollection(new List<Expression> { expression }, new List<Location>(), SpanOf(variable));
            var first = depth == 0 ? next.NextKeyword : variable.GetFirstToken();
            return new NextStatement(collection, SpanOf(first, variable.GetLastToken()), depth == variables.Count - 1 ? Comments(next) : new List<Comment>());
        }

        Statement Try(TryBlockSyntax x, Span span)
        {
            var catches = x.CatchBlocks.Select(b =>
            {
                var h = b.CatchStatement;
                var asClause = h.AsClause;
                var when = h.WhenClause;
                var header = new CatchStatement(h.IdentifierName == null ? null : SimpleName(h.IdentifierName.Identifier),
                    asClause == null ? new Location() : Loc(asClause.AsKeyword), Type(asClause?.Type),
                    when == null ? new Location() : Loc(when.WhenKeyword), Expr(when?.Filter), SpanOf(h), Comments(h));
                return (Statement)new CatchBlockStatement(header, Body(b.Statements, h), SpanOf(b), new List<Comment>());
            }).ToList();
            FinallyBlockStatement finallyBlock = null;
            if (x.FinallyBlock != null)
            {
                var h = x.FinallyBlock.FinallyStatement;
                finallyBlock = new FinallyBlockStatement(new FinallyStatement(SpanOf(h), Comments(h)), Body(x.FinallyBlock.Statements, h), SpanOf(x.FinallyBlock), new List<Comment>());
            }
            var emptyPosition = x.FinallyBlock != null ? x.FinallyBlock.SpanStart : x.EndTryStatement.SpanStart;
            return new TryBlockStatement(Body(x.Statements, x.TryStatement), BlockList(catches, emptyPosition), finallyBlock,
                End(x.EndTryStatement, BlockType.Try, x), span, Comments(x.TryStatement));
        }

        #endregion
    }
}
