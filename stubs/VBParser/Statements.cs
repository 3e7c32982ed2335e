// Stand-in for the VBParser library, written from this project's callers; parsing goes through Roslyn.
using System.Collections.Generic;

namespace VBParser
{
    // ---------------------------------------------------------------- bases

    /// <summary>A statement. Comments holds only the comments trailing its header line.</summary>
    public abstract class Statement : Tree
    {
        protected Statement(TreeType type, Span span, IList<Comment> comments) : base(type, span)
        {
            Comments = AdoptAll(comments);
        }

        public IList<Comment> Comments { get; }
    }

    /// <summary>A statement whose only child is an expression (Return, Error, Throw, Loop, ElseIf...).</summary>
    public abstract class ExpressionStatement : Statement
    {
        Expression _expression;

        protected ExpressionStatement(TreeType type, Expression expression, Span span, IList<Comment> comments) : base(type, span, comments)
        {
            Expression = expression;
        }

        public Expression Expression { get => _expression; set => _expression = Adopt(value); }
    }

    /// <summary>A block whose header expression comes before its body (While, With, SyncLock, Do, If, Select).
    /// Other blocks declare their own children: a base's fields come first among the children.</summary>
    public abstract class ExpressionBlockStatement : Statement
    {
        Expression _expression;
        StatementCollection _statements;

        protected ExpressionBlockStatement(TreeType type, Expression expression, StatementCollection statements, Span span, IList<Comment> comments) : base(type, span, comments)
        {
            Expression = expression;
            Statements = statements;
        }

        public Expression Expression { get => _expression; set => _expression = Adopt(value); }
        public StatementCollection Statements { get => _statements; set => _statements = Adopt(value); }
    }

    /// <summary>A statement naming a label (GoTo, label definition, Resume, On Error).</summary>
    public abstract class LabelReferenceStatement : Statement
    {
        protected LabelReferenceStatement(TreeType type, SimpleName name, Span span, IList<Comment> comments) : base(type, span, comments)
        {
            Name = Adopt(name);
        }

        public SimpleName Name { get; }
    }

    /// <summary>"AddHandler/RemoveHandler Name, DelegateExpression".</summary>
    public abstract class HandlerStatement : Statement
    {
        protected HandlerStatement(TreeType type, Expression name, Location commaLocation, Expression delegateExpression, Span span, IList<Comment> comments) : base(type, span, comments)
        {
            Name = Adopt(name);
            CommaLocation = commaLocation;
            DelegateExpression = Adopt(delegateExpression);
        }

        public Expression Name { get; }
        public Location CommaLocation { get; }
        public Location RelativeCommaLocation { get; set; }
        public Expression DelegateExpression { get; }
    }

    // ---------------------------------------------------------------- simple statements (§2.7)

    /// <summary>An empty line or a whole-line comment (held in Comments).</summary>
    public class EmptyStatement : Statement
    {
        public EmptyStatement(Span span, IList<Comment> comments) : base(TreeType.EmptyStatement, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>The bare "End" statement.</summary>
    public class EndStatement : Statement
    {
        public EndStatement(Span span, IList<Comment> comments) : base(TreeType.EndStatement, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class StopStatement : Statement
    {
        public StopStatement(Span span, IList<Comment> comments) : base(TreeType.StopStatement, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"End If", "End While"...: EndType names the block keyword at EndArgumentLocation.</summary>
    public class EndBlockStatement : Statement
    {
        public EndBlockStatement(BlockType endType, Location endArgumentLocation, Span span, IList<Comment> comments) : base(TreeType.EndBlockStatement, span, comments)
        {
            EndType = endType;
            EndArgumentLocation = endArgumentLocation;
        }

        public BlockType EndType { get; }
        public Location EndArgumentLocation { get; }
        public Location RelativeEndArgumentLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Exit Do", "Exit Sub"...: ExitType names the block keyword at ExitArgumentLocation.</summary>
    public class ExitStatement : Statement
    {
        public ExitStatement(BlockType exitType, Location exitArgumentLocation, Span span, IList<Comment> comments) : base(TreeType.ExitStatement, span, comments)
        {
            ExitType = exitType;
            ExitArgumentLocation = exitArgumentLocation;
        }

        public BlockType ExitType { get; }
        public Location ExitArgumentLocation { get; }
        public Location RelativeExitArgumentLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Continue Do/For/While": ContinueType names the block keyword at ContinueArgumentLocation.</summary>
    public class ContinueStatement : Statement
    {
        public ContinueStatement(BlockType continueType, Location continueArgumentLocation, Span span, IList<Comment> comments) : base(TreeType.ContinueStatement, span, comments)
        {
            ContinueType = continueType;
            ContinueArgumentLocation = continueArgumentLocation;
        }

        public BlockType ContinueType { get; }
        public Location ContinueArgumentLocation { get; }
        public Location RelativeContinueArgumentLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Return [Expression]".</summary>
    public class ReturnStatement : ExpressionStatement
    {
        public ReturnStatement(Expression expression, Span span, IList<Comment> comments) : base(TreeType.ReturnStatement, expression, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Error Expression".</summary>
    public class ErrorStatement : ExpressionStatement
    {
        public ErrorStatement(Expression expression, Span span, IList<Comment> comments) : base(TreeType.ErrorStatement, expression, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Throw [Expression]".</summary>
    public class ThrowStatement : ExpressionStatement
    {
        public ThrowStatement(Expression expression, Span span, IList<Comment> comments) : base(TreeType.ThrowStatement, expression, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"[Call] TargetExpression[(Arguments)]": CallLocation is valid only when "Call" is written.</summary>
    public class CallStatement : Statement
    {
        public CallStatement(Location callLocation, Expression targetExpression, ArgumentCollection arguments, Span span, IList<Comment> comments) : base(TreeType.CallStatement, span, comments)
        {
            CallLocation = callLocation;
            TargetExpression = Adopt(targetExpression);
            Arguments = Adopt(arguments);
        }

        public Location CallLocation { get; }
        public Location RelativeCallLocation { get; set; }
        public Expression TargetExpression { get; }
        public ArgumentCollection Arguments { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"TargetExpression = SourceExpression".</summary>
    public class AssignmentStatement : Statement
    {
        Expression _targetExpression;
        Expression _sourceExpression;

        public AssignmentStatement(Expression targetExpression, Location operatorLocation, Expression sourceExpression, Span span, IList<Comment> comments) : base(TreeType.AssignmentStatement, span, comments)
        {
            TargetExpression = targetExpression;
            OperatorLocation = operatorLocation;
            SourceExpression = sourceExpression;
        }

        public Expression TargetExpression { get => _targetExpression; set => _targetExpression = Adopt(value); }
        public Location OperatorLocation { get; }
        public Location RelativeOperatorLocation { get; set; }
        public Expression SourceExpression { get => _sourceExpression; set => _sourceExpression = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"TargetExpression op= SourceExpression": CompoundOperator gives the operator (Add for "+=").</summary>
    public class CompoundAssignmentStatement : Statement
    {
        Expression _targetExpression;
        Expression _sourceExpression;

        public CompoundAssignmentStatement(Expression targetExpression, OperatorType compoundOperator, Location operatorLocation, Expression sourceExpression, Span span, IList<Comment> comments) : base(TreeType.CompoundAssignmentStatement, span, comments)
        {
            TargetExpression = targetExpression;
            CompoundOperator = compoundOperator;
            OperatorLocation = operatorLocation;
            SourceExpression = sourceExpression;
        }

        public Expression TargetExpression { get => _targetExpression; set => _targetExpression = Adopt(value); }
        public OperatorType CompoundOperator { get; }
        public Location OperatorLocation { get; }
        public Location RelativeOperatorLocation { get; set; }
        public Expression SourceExpression { get => _sourceExpression; set => _sourceExpression = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Mid[$](Target, Start[, Length]) = Source". HasTypeCharacter: written "Mid$".
    /// LengthCommaLocation must be valid even without a length (a stand-in position).</summary>
    public class MidAssignmentStatement : Statement
    {
        public MidAssignmentStatement(bool hasTypeCharacter, Location leftParenthesisLocation, Expression targetExpression, Location startCommaLocation, Expression startExpression, Location lengthCommaLocation, Expression lengthExpression, Location rightParenthesisLocation, Location operatorLocation, Expression sourceExpression, Span span, IList<Comment> comments) : base(TreeType.MidAssignmentStatement, span, comments)
        {
            HasTypeCharacter = hasTypeCharacter;
            LeftParenthesisLocation = leftParenthesisLocation;
            TargetExpression = Adopt(targetExpression);
            StartCommaLocation = startCommaLocation;
            StartExpression = Adopt(startExpression);
            LengthCommaLocation = lengthCommaLocation;
            LengthExpression = Adopt(lengthExpression);
            RightParenthesisLocation = rightParenthesisLocation;
            OperatorLocation = operatorLocation;
            SourceExpression = Adopt(sourceExpression);
        }

        public bool HasTypeCharacter { get; }
        public Location LeftParenthesisLocation { get; }
        public Location RelativeLeftParenthesisLocation { get; set; }
        public Expression TargetExpression { get; }
        public Location StartCommaLocation { get; }
        public Location RelativeStartCommaLocation { get; set; }
        public Expression StartExpression { get; }
        public Location LengthCommaLocation { get; }
        public Location RelativeLengthCommaLocation { get; set; }
        public Expression LengthExpression { get; }
        public Location RightParenthesisLocation { get; }
        public Location RelativeRightParenthesisLocation { get; set; }
        public Location OperatorLocation { get; }
        public Location RelativeOperatorLocation { get; set; }
        public Expression SourceExpression { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Dim/Const/Static x As T = value, ...".</summary>
    public class LocalDeclarationStatement : Statement
    {
        readonly ModifierCollection _modifiers;
        VariableDeclaratorCollection _variableDeclarators;

        public LocalDeclarationStatement(ModifierCollection modifiers, VariableDeclaratorCollection variableDeclarators, Span span, IList<Comment> comments) : base(TreeType.LocalDeclarationStatement, span, comments)
        {
            _modifiers = Adopt(modifiers);
            VariableDeclarators = variableDeclarators;
        }

        public ModifierCollection Modifiers => _modifiers;
        public VariableDeclaratorCollection VariableDeclarators { get => _variableDeclarators; set => _variableDeclarators = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"If Expression Then IfStatements [Else ElseStatements]" on one logical line.
    /// ElseLocation is valid only when "Else" is written.</summary>
    public class LineIfStatement : Statement
    {
        public LineIfStatement(Expression expression, Location thenLocation, StatementCollection ifStatements, Location elseLocation, StatementCollection elseStatements, Span span, IList<Comment> comments) : base(TreeType.LineIfStatement, span, comments)
        {
            Expression = Adopt(expression);
            ThenLocation = thenLocation;
            IfStatements = Adopt(ifStatements);
            ElseLocation = elseLocation;
            ElseStatements = Adopt(elseStatements);
        }

        public Expression Expression { get; }
        public Location ThenLocation { get; }
        public Location RelativeThenLocation { get; set; }
        public StatementCollection IfStatements { get; }
        public Location ElseLocation { get; }
        public Location RelativeElseLocation { get; set; }
        public StatementCollection ElseStatements { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"GoTo Name".</summary>
    public class GotoStatement : LabelReferenceStatement
    {
        public GotoStatement(SimpleName name, Span span, IList<Comment> comments) : base(TreeType.GotoStatement, name, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Name:" (a label definition; Name may be a line number).</summary>
    public class LabelStatement : LabelReferenceStatement
    {
        public LabelStatement(SimpleName name, Location colonLocation, Span span, IList<Comment> comments) : base(TreeType.LabelStatement, name, span, comments)
        {
            ColonLocation = colonLocation;
        }

        public Location ColonLocation { get; }
        public Location RelativeColonLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Resume", "Resume Next" (NextLocation) or "Resume Name", as ResumeType says.</summary>
    public class ResumeStatement : LabelReferenceStatement
    {
        public ResumeStatement(ResumeType resumeType, Location nextLocation, SimpleName name, Span span, IList<Comment> comments) : base(TreeType.ResumeStatement, name, span, comments)
        {
            ResumeType = resumeType;
            NextLocation = nextLocation;
        }

        public ResumeType ResumeType { get; }
        public Location NextLocation { get; }
        public Location RelativeNextLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"On Error GoTo 0 | GoTo -1 | Resume Next | GoTo Name", as OnErrorType says:
    /// ResumeOrGoToLocation is on "GoTo"/"Resume", NextOrZeroOrMinusLocation on "Next"/"0"/"-1".</summary>
    public class OnErrorStatement : LabelReferenceStatement
    {
        public OnErrorStatement(OnErrorType onErrorType, Location errorLocation, Location resumeOrGoToLocation, Location nextOrZeroOrMinusLocation, SimpleName name, Span span, IList<Comment> comments) : base(TreeType.OnErrorStatement, name, span, comments)
        {
            OnErrorType = onErrorType;
            ErrorLocation = errorLocation;
            ResumeOrGoToLocation = resumeOrGoToLocation;
            NextOrZeroOrMinusLocation = nextOrZeroOrMinusLocation;
        }

        public OnErrorType OnErrorType { get; }
        public Location ErrorLocation { get; }
        public Location RelativeErrorLocation { get; set; }
        public Location ResumeOrGoToLocation { get; }
        public Location RelativeResumeOrGoToLocation { get; set; }
        public Location NextOrZeroOrMinusLocation { get; }
        public Location RelativeNextOrZeroOrMinusLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class AddHandlerStatement : HandlerStatement
    {
        public AddHandlerStatement(Expression name, Location commaLocation, Expression delegateExpression, Span span, IList<Comment> comments) : base(TreeType.AddHandlerStatement, name, commaLocation, delegateExpression, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class RemoveHandlerStatement : HandlerStatement
    {
        public RemoveHandlerStatement(Expression name, Location commaLocation, Expression delegateExpression, Span span, IList<Comment> comments) : base(TreeType.RemoveHandlerStatement, name, commaLocation, delegateExpression, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"RaiseEvent Name[(Arguments)]".</summary>
    public class RaiseEventStatement : Statement
    {
        public RaiseEventStatement(SimpleName name, ArgumentCollection arguments, Span span, IList<Comment> comments) : base(TreeType.RaiseEventStatement, span, comments)
        {
            Name = Adopt(name);
            Arguments = Adopt(arguments);
        }

        public SimpleName Name { get; }
        public ArgumentCollection Arguments { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Erase a, b".</summary>
    public class EraseStatement : Statement
    {
        public EraseStatement(ExpressionCollection variables, Span span, IList<Comment> comments) : base(TreeType.EraseStatement, span, comments)
        {
            Variables = Adopt(variables);
        }

        public ExpressionCollection Variables { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"ReDim [Preserve] a(n), ...": PreserveLocation is valid only when "Preserve" is written.</summary>
    public class ReDimStatement : Statement
    {
        public ReDimStatement(Location preserveLocation, ExpressionCollection variables, Span span, IList<Comment> comments) : base(TreeType.ReDimStatement, span, comments)
        {
            PreserveLocation = preserveLocation;
            Variables = Adopt(variables);
        }

        public Location PreserveLocation { get; }
        public Location RelativePreserveLocation { get; set; }
        public ExpressionCollection Variables { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Next [i, j]".</summary>
    public class NextStatement : Statement
    {
        public NextStatement(ExpressionCollection variables, Span span, IList<Comment> comments) : base(TreeType.NextStatement, span, comments)
        {
            Variables = Adopt(variables);
        }

        public ExpressionCollection Variables { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Loop [While|Until Expression]": IsWhile picks the keyword at WhileOrUntilLocation.</summary>
    public class LoopStatement : ExpressionStatement
    {
        public LoopStatement(bool isWhile, Location whileOrUntilLocation, Expression expression, Span span, IList<Comment> comments) : base(TreeType.LoopStatement, expression, span, comments)
        {
            IsWhile = isWhile;
            WhileOrUntilLocation = whileOrUntilLocation;
        }

        public bool IsWhile { get; }
        public Location WhileOrUntilLocation { get; }
        public Location RelativeWhileOrUntilLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"ElseIf Expression Then" (ThenLocation must be valid even when Then is omitted).</summary>
    public class ElseIfStatement : ExpressionStatement
    {
        public ElseIfStatement(Expression expression, Location thenLocation, Span span, IList<Comment> comments) : base(TreeType.ElseIfStatement, expression, span, comments)
        {
            ThenLocation = thenLocation;
        }

        public Location ThenLocation { get; }
        public Location RelativeThenLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class ElseStatement : Statement
    {
        public ElseStatement(Span span, IList<Comment> comments) : base(TreeType.ElseStatement, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class FinallyStatement : Statement
    {
        public FinallyStatement(Span span, IList<Comment> comments) : base(TreeType.FinallyStatement, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Case CaseClauses" (Span.Start on "Case", like its CaseBlockStatement).</summary>
    public class CaseStatement : Statement
    {
        CaseClauseCollection _caseClauses;

        public CaseStatement(CaseClauseCollection caseClauses, Span span, IList<Comment> comments) : base(TreeType.CaseStatement, span, comments)
        {
            CaseClauses = caseClauses;
        }

        public CaseClauseCollection CaseClauses { get => _caseClauses; set => _caseClauses = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Case Else".</summary>
    public class CaseElseStatement : Statement
    {
        public CaseElseStatement(Location elseLocation, Span span, IList<Comment> comments) : base(TreeType.CaseElseStatement, span, comments)
        {
            ElseLocation = elseLocation;
        }

        public Location ElseLocation { get; }
        public Location RelativeElseLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Catch [Name [As ExceptionType]] [When FilterExpression]": As/When locations are valid
    /// only when the word is written.</summary>
    public class CatchStatement : Statement
    {
        public CatchStatement(SimpleName name, Location asLocation, TypeName exceptionType, Location whenLocation, Expression filterExpression, Span span, IList<Comment> comments) : base(TreeType.CatchStatement, span, comments)
        {
            Name = Adopt(name);
            AsLocation = asLocation;
            ExceptionType = Adopt(exceptionType);
            WhenLocation = whenLocation;
            FilterExpression = Adopt(filterExpression);
        }

        public SimpleName Name { get; }
        public Location AsLocation { get; }
        public Location RelativeAsLocation { get; set; }
        public TypeName ExceptionType { get; }
        public Location WhenLocation { get; }
        public Location RelativeWhenLocation { get; set; }
        public Expression FilterExpression { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    // ---------------------------------------------------------------- block statements (§2.8)

    /// <summary>"While Expression ... End While".</summary>
    public class WhileBlockStatement : ExpressionBlockStatement
    {
        public WhileBlockStatement(Expression expression, StatementCollection statements, EndBlockStatement endStatement, Span span, IList<Comment> comments) : base(TreeType.WhileBlockStatement, expression, statements, span, comments)
        {
            EndStatement = Adopt(endStatement);
        }

        public EndBlockStatement EndStatement { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"With Expression ... End With".</summary>
    public class WithBlockStatement : ExpressionBlockStatement
    {
        public WithBlockStatement(Expression expression, StatementCollection statements, EndBlockStatement endStatement, Span span, IList<Comment> comments) : base(TreeType.WithBlockStatement, expression, statements, span, comments)
        {
            EndStatement = Adopt(endStatement);
        }

        public EndBlockStatement EndStatement { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"SyncLock Expression ... End SyncLock".</summary>
    public class SyncLockBlockStatement : ExpressionBlockStatement
    {
        public SyncLockBlockStatement(Expression expression, StatementCollection statements, EndBlockStatement endStatement, Span span, IList<Comment> comments) : base(TreeType.SyncLockBlockStatement, expression, statements, span, comments)
        {
            EndStatement = Adopt(endStatement);
        }

        public EndBlockStatement EndStatement { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Using Expression|VariableDeclarators ... End Using" (one of the two is null).
    /// Not an ExpressionBlockStatement: VariableDeclarators must come before Statements among the children.</summary>
    public class UsingBlockStatement : Statement
    {
        Expression _expression;
        readonly VariableDeclaratorCollection _variableDeclarators;
        StatementCollection _statements;
        readonly EndBlockStatement _endStatement;

        public UsingBlockStatement(Expression expression, VariableDeclaratorCollection variableDeclarators, StatementCollection statements, EndBlockStatement endStatement, Span span, IList<Comment> comments) : base(TreeType.UsingBlockStatement, span, comments)
        {
            Expression = expression;
            _variableDeclarators = Adopt(variableDeclarators);
            Statements = statements;
            _endStatement = Adopt(endStatement);
        }

        public Expression Expression { get => _expression; set => _expression = Adopt(value); }
        public VariableDeclaratorCollection VariableDeclarators => _variableDeclarators;
        public StatementCollection Statements { get => _statements; set => _statements = Adopt(value); }
        public EndBlockStatement EndStatement => _endStatement;
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Do [While|Until Expression] ... Loop [...]": IsWhile picks the keyword at WhileOrUntilLocation;
    /// the end is the LoopStatement.</summary>
    public class DoBlockStatement : ExpressionBlockStatement
    {
        public DoBlockStatement(bool isWhile, Location whileOrUntilLocation, Expression expression, StatementCollection statements, LoopStatement endStatement, Span span, IList<Comment> comments) : base(TreeType.DoBlockStatement, expression, statements, span, comments)
        {
            IsWhile = isWhile;
            WhileOrUntilLocation = whileOrUntilLocation;
            EndStatement = Adopt(endStatement);
        }

        public bool IsWhile { get; }
        public Location WhileOrUntilLocation { get; }
        public Location RelativeWhileOrUntilLocation { get; set; }
        public LoopStatement EndStatement { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"If Expression Then ... [ElseIf blocks] [Else block] End If" (ThenLocation must be valid
    /// even when Then is omitted). ElseIfBlockStatements holds ElseIfBlockStatements.</summary>
    public class IfBlockStatement : ExpressionBlockStatement
    {
        StatementCollection _elseIfBlockStatements;
        ElseBlockStatement _elseBlockStatement;

        public IfBlockStatement(Expression expression, Location thenLocation, StatementCollection statements, StatementCollection elseIfBlockStatements, ElseBlockStatement elseBlockStatement, EndBlockStatement endStatement, Span span, IList<Comment> comments) : base(TreeType.IfBlockStatement, expression, statements, span, comments)
        {
            ThenLocation = thenLocation;
            ElseIfBlockStatements = elseIfBlockStatements;
            ElseBlockStatement = elseBlockStatement;
            EndStatement = Adopt(endStatement);
        }

        public Location ThenLocation { get; }
        public Location RelativeThenLocation { get; set; }
        public StatementCollection ElseIfBlockStatements { get => _elseIfBlockStatements; set => _elseIfBlockStatements = Adopt(value); }
        public ElseBlockStatement ElseBlockStatement { get => _elseBlockStatement; set => _elseBlockStatement = Adopt(value); }
        public EndBlockStatement EndStatement { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"ElseIf ... Then" header and its body.</summary>
    public class ElseIfBlockStatement : Statement
    {
        ElseIfStatement _elseIfStatement;
        StatementCollection _statements;

        public ElseIfBlockStatement(ElseIfStatement elseIfStatement, StatementCollection statements, Span span, IList<Comment> comments) : base(TreeType.ElseIfBlockStatement, span, comments)
        {
            ElseIfStatement = elseIfStatement;
            Statements = statements;
        }

        public ElseIfStatement ElseIfStatement { get => _elseIfStatement; set => _elseIfStatement = Adopt(value); }
        public StatementCollection Statements { get => _statements; set => _statements = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Else" header and its body.</summary>
    public class ElseBlockStatement : Statement
    {
        readonly ElseStatement _elseStatement;
        StatementCollection _statements;

        public ElseBlockStatement(ElseStatement elseStatement, StatementCollection statements, Span span, IList<Comment> comments) : base(TreeType.ElseBlockStatement, span, comments)
        {
            _elseStatement = Adopt(elseStatement);
            Statements = statements;
        }

        public ElseStatement ElseStatement => _elseStatement;
        public StatementCollection Statements { get => _statements; set => _statements = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Select Case Expression ... End Select" (CaseLocation must be valid even when Case is
    /// omitted). Statements are those before the first Case; CaseBlockStatements holds CaseBlockStatements.</summary>
    public class SelectBlockStatement : ExpressionBlockStatement
    {
        StatementCollection _caseBlockStatements;
        CaseElseBlockStatement _caseElseBlockStatement;

        public SelectBlockStatement(Location caseLocation, Expression expression, StatementCollection statements, StatementCollection caseBlockStatements, CaseElseBlockStatement caseElseBlockStatement, EndBlockStatement endStatement, Span span, IList<Comment> comments) : base(TreeType.SelectBlockStatement, expression, statements, span, comments)
        {
            CaseLocation = caseLocation;
            CaseBlockStatements = caseBlockStatements;
            CaseElseBlockStatement = caseElseBlockStatement;
            EndStatement = Adopt(endStatement);
        }

        public Location CaseLocation { get; }
        public Location RelativeCaseLocation { get; set; }
        public StatementCollection CaseBlockStatements { get => _caseBlockStatements; set => _caseBlockStatements = Adopt(value); }
        public CaseElseBlockStatement CaseElseBlockStatement { get => _caseElseBlockStatement; set => _caseElseBlockStatement = Adopt(value); }
        public EndBlockStatement EndStatement { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Case ..." header and its body (Span.Start on "Case").</summary>
    public class CaseBlockStatement : Statement
    {
        CaseStatement _caseStatement;
        StatementCollection _statements;

        public CaseBlockStatement(CaseStatement caseStatement, StatementCollection statements, Span span, IList<Comment> comments) : base(TreeType.CaseBlockStatement, span, comments)
        {
            CaseStatement = caseStatement;
            Statements = statements;
        }

        public CaseStatement CaseStatement { get => _caseStatement; set => _caseStatement = Adopt(value); }
        public StatementCollection Statements { get => _statements; set => _statements = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Case Else" header and its body (Span.Start on "Case").</summary>
    public class CaseElseBlockStatement : Statement
    {
        readonly CaseElseStatement _caseElseStatement;
        StatementCollection _statements;

        public CaseElseBlockStatement(CaseElseStatement caseElseStatement, StatementCollection statements, Span span, IList<Comment> comments) : base(TreeType.CaseElseBlockStatement, span, comments)
        {
            _caseElseStatement = Adopt(caseElseStatement);
            Statements = statements;
        }

        public CaseElseStatement CaseElseStatement => _caseElseStatement;
        public StatementCollection Statements { get => _statements; set => _statements = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Try ... [Catch blocks] [Finally block] End Try". CatchBlockStatements holds CatchBlockStatements.</summary>
    public class TryBlockStatement : Statement
    {
        StatementCollection _statements;
        StatementCollection _catchBlockStatements;
        FinallyBlockStatement _finallyBlockStatement;

        public TryBlockStatement(StatementCollection statements, StatementCollection catchBlockStatements, FinallyBlockStatement finallyBlockStatement, EndBlockStatement endStatement, Span span, IList<Comment> comments) : base(TreeType.TryBlockStatement, span, comments)
        {
            Statements = statements;
            CatchBlockStatements = catchBlockStatements;
            FinallyBlockStatement = finallyBlockStatement;
            EndStatement = Adopt(endStatement);
        }

        public StatementCollection Statements { get => _statements; set => _statements = Adopt(value); }
        public StatementCollection CatchBlockStatements { get => _catchBlockStatements; set => _catchBlockStatements = Adopt(value); }
        public FinallyBlockStatement FinallyBlockStatement { get => _finallyBlockStatement; set => _finallyBlockStatement = Adopt(value); }
        public EndBlockStatement EndStatement { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Catch ..." header and its body.</summary>
    public class CatchBlockStatement : Statement
    {
        readonly CatchStatement _catchStatement;
        StatementCollection _statements;

        public CatchBlockStatement(CatchStatement catchStatement, StatementCollection statements, Span span, IList<Comment> comments) : base(TreeType.CatchBlockStatement, span, comments)
        {
            _catchStatement = Adopt(catchStatement);
            Statements = statements;
        }

        public CatchStatement CatchStatement => _catchStatement;
        public StatementCollection Statements { get => _statements; set => _statements = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Finally" header and its body.</summary>
    public class FinallyBlockStatement : Statement
    {
        readonly FinallyStatement _finallyStatement;
        StatementCollection _statements;

        public FinallyBlockStatement(FinallyStatement finallyStatement, StatementCollection statements, Span span, IList<Comment> comments) : base(TreeType.FinallyBlockStatement, span, comments)
        {
            _finallyStatement = Adopt(finallyStatement);
            Statements = statements;
        }

        public FinallyStatement FinallyStatement => _finallyStatement;
        public StatementCollection Statements { get => _statements; set => _statements = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"For ControlExpression|ControlVariableDeclarator = Lower To Upper [Step StepExpression] ... Next".
    /// One of the two controls is null; each keyword location is valid only when the word is written.</summary>
    public class ForBlockStatement : Statement
    {
        Expression _controlExpression;
        VariableDeclarator _controlVariableDeclarator;
        Expression _lowerBoundExpression;
        Expression _upperBoundExpression;
        Expression _stepExpression;
        StatementCollection _statements;

        public ForBlockStatement(Expression controlExpression, VariableDeclarator controlVariableDeclarator, Location equalsLocation, Expression lowerBoundExpression, Location toLocation, Expression upperBoundExpression, Location stepLocation, Expression stepExpression, StatementCollection statements, NextStatement nextStatement, Span span, IList<Comment> comments) : base(TreeType.ForBlockStatement, span, comments)
        {
            ControlExpression = controlExpression;
            ControlVariableDeclarator = controlVariableDeclarator;
            EqualsLocation = equalsLocation;
            LowerBoundExpression = lowerBoundExpression;
            ToLocation = toLocation;
            UpperBoundExpression = upperBoundExpression;
            StepLocation = stepLocation;
            StepExpression = stepExpression;
            Statements = statements;
            NextStatement = Adopt(nextStatement);
        }

        public Expression ControlExpression { get => _controlExpression; set => _controlExpression = Adopt(value); }
        public VariableDeclarator ControlVariableDeclarator { get => _controlVariableDeclarator; set => _controlVariableDeclarator = Adopt(value); }
        public Location EqualsLocation { get; }
        public Location RelativeEqualsLocation { get; set; }
        public Expression LowerBoundExpression { get => _lowerBoundExpression; set => _lowerBoundExpression = Adopt(value); }
        public Location ToLocation { get; }
        public Location RelativeToLocation { get; set; }
        public Expression UpperBoundExpression { get => _upperBoundExpression; set => _upperBoundExpression = Adopt(value); }
        public Location StepLocation { get; }
        public Location RelativeStepLocation { get; set; }
        public Expression StepExpression { get => _stepExpression; set => _stepExpression = Adopt(value); }
        public StatementCollection Statements { get => _statements; set => _statements = Adopt(value); }
        public NextStatement NextStatement { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"For Each ControlExpression|ControlVariableDeclarator In CollectionExpression ... Next".</summary>
    public class ForEachBlockStatement : Statement
    {
        Expression _controlExpression;
        VariableDeclarator _controlVariableDeclarator;
        Expression _collectionExpression;
        StatementCollection _statements;

        public ForEachBlockStatement(Location eachLocation, Expression controlExpression, VariableDeclarator controlVariableDeclarator, Location inLocation, Expression collectionExpression, StatementCollection statements, NextStatement nextStatement, Span span, IList<Comment> comments) : base(TreeType.ForEachBlockStatement, span, comments)
        {
            EachLocation = eachLocation;
            ControlExpression = controlExpression;
            ControlVariableDeclarator = controlVariableDeclarator;
            InLocation = inLocation;
            CollectionExpression = collectionExpression;
            Statements = statements;
            NextStatement = Adopt(nextStatement);
        }

        public Location EachLocation { get; }
        public Location RelativeEachLocation { get; set; }
        public Expression ControlExpression { get => _controlExpression; set => _controlExpression = Adopt(value); }
        public VariableDeclarator ControlVariableDeclarator { get => _controlVariableDeclarator; set => _controlVariableDeclarator = Adopt(value); }
        public Location InLocation { get; }
        public Location RelativeInLocation { get; set; }
        public Expression CollectionExpression { get => _collectionExpression; set => _collectionExpression = Adopt(value); }
        public StatementCollection Statements { get => _statements; set => _statements = Adopt(value); }
        public NextStatement NextStatement { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }
}
