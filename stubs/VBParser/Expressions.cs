// Stand-in for the VBParser library, written from this project's callers; parsing goes through Roslyn.
using System.Collections.Generic;

namespace VBParser
{
    public abstract class Expression : Tree
    {
        protected Expression(TreeType type, Span span) : base(type, span) { }
    }

    /// <summary>An expression with one operand; also a node kind of its own.</summary>
    public class UnaryExpression : Expression
    {
        Expression _operand;

        public UnaryExpression(Expression operand, Span span) : this(TreeType.UnaryExpression, operand, span) { }

        protected UnaryExpression(TreeType type, Expression operand, Span span) : base(type, span)
        {
            Operand = operand;
        }

        public Expression Operand { get => _operand; set => _operand = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>Operator word at Span.Start, then the operand.</summary>
    public class UnaryOperatorExpression : UnaryExpression
    {
        public UnaryOperatorExpression(OperatorType @operator, Expression operand, Span span) : base(TreeType.UnaryOperatorExpression, operand, span)
        {
            Operator = @operator;
        }

        public OperatorType Operator { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class BinaryOperatorExpression : Expression
    {
        Expression _leftOperand;
        Expression _rightOperand;

        public BinaryOperatorExpression(Expression leftOperand, OperatorType @operator, Location operatorLocation, Expression rightOperand, Span span)
            : base(TreeType.BinaryOperatorExpression, span)
        {
            LeftOperand = leftOperand;
            Operator = @operator;
            OperatorLocation = operatorLocation;
            RightOperand = rightOperand;
        }

        public Expression LeftOperand { get => _leftOperand; set => _leftOperand = Adopt(value); }
        public OperatorType Operator { get; }
        public Location OperatorLocation { get; }
        public Location RelativeOperatorLocation { get; set; }
        public Expression RightOperand { get => _rightOperand; set => _rightOperand = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>'(' at Span.Start, the operand, ')'.</summary>
    public class ParentheticalExpression : UnaryExpression
    {
        public ParentheticalExpression(Expression operand, Location rightParenthesisLocation, Span span) : base(TreeType.ParentheticalExpression, operand, span)
        {
            RightParenthesisLocation = rightParenthesisLocation;
        }

        public Location RightParenthesisLocation { get; }
        public Location RelativeRightParenthesisLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>'AddressOf' at Span.Start, then the operand.</summary>
    public class AddressOfExpression : UnaryExpression
    {
        public AddressOfExpression(Expression operand, Span span) : base(TreeType.AddressOfExpression, operand, span) { }

        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>'TypeOf' at Span.Start, operand, 'Is', target type.</summary>
    public class TypeOfExpression : UnaryExpression
    {
        TypeName _target;

        public TypeOfExpression(Expression operand, Location isLocation, TypeName target, Span span) : base(TreeType.TypeOfExpression, operand, span)
        {
            IsLocation = isLocation;
            Target = target;
        }

        public Location IsLocation { get; }
        public Location RelativeIsLocation { get; set; }
        public TypeName Target { get => _target; set => _target = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>CInt, CStr, ... keyword at Span.Start, then '(' operand ')'.</summary>
    public class IntrinsicCastExpression : UnaryExpression
    {
        public IntrinsicCastExpression(IntrinsicType intrinsicType, Location leftParenthesisLocation, Expression operand, Location rightParenthesisLocation, Span span)
            : base(TreeType.IntrinsicCastExpression, operand, span)
        {
            IntrinsicType = intrinsicType;
            LeftParenthesisLocation = leftParenthesisLocation;
            RightParenthesisLocation = rightParenthesisLocation;
        }

        public IntrinsicType IntrinsicType { get; }
        public Location LeftParenthesisLocation { get; }
        public Location RelativeLeftParenthesisLocation { get; set; }
        public Location RightParenthesisLocation { get; }
        public Location RelativeRightParenthesisLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>CType/DirectCast/TryCast: keyword at Span.Start, '(' operand ',' target ')'.</summary>
    public abstract class CastTypeExpression : UnaryExpression
    {
        protected CastTypeExpression(TreeType type, Location leftParenthesisLocation, Expression operand, Location commaLocation, TypeName target,
            Location rightParenthesisLocation, Span span) : base(type, operand, span)
        {
            LeftParenthesisLocation = leftParenthesisLocation;
            CommaLocation = commaLocation;
            Target = Adopt(target);
            RightParenthesisLocation = rightParenthesisLocation;
        }

        public Location LeftParenthesisLocation { get; }
        public Location RelativeLeftParenthesisLocation { get; set; }
        public Location CommaLocation { get; }
        public Location RelativeCommaLocation { get; set; }
        public TypeName Target { get; }
        public Location RightParenthesisLocation { get; }
        public Location RelativeRightParenthesisLocation { get; set; }
    }

    public class CTypeExpression : CastTypeExpression
    {
        public CTypeExpression(Location leftParenthesisLocation, Expression operand, Location commaLocation, TypeName target, Location rightParenthesisLocation, Span span)
            : base(TreeType.CTypeExpression, leftParenthesisLocation, operand, commaLocation, target, rightParenthesisLocation, span) { }

        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class DirectCastExpression : CastTypeExpression
    {
        public DirectCastExpression(Location leftParenthesisLocation, Expression operand, Location commaLocation, TypeName target, Location rightParenthesisLocation, Span span)
            : base(TreeType.DirectCastExpression, leftParenthesisLocation, operand, commaLocation, target, rightParenthesisLocation, span) { }

        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class TryCastExpression : CastTypeExpression
    {
        public TryCastExpression(Location leftParenthesisLocation, Expression operand, Location commaLocation, TypeName target, Location rightParenthesisLocation, Span span)
            : base(TreeType.TryCastExpression, leftParenthesisLocation, operand, commaLocation, target, rightParenthesisLocation, span) { }

        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class SimpleNameExpression : Expression
    {
        public SimpleNameExpression(SimpleName name, Span span) : base(TreeType.SimpleNameExpression, span)
        {
            Name = Adopt(name);
        }

        public SimpleName Name { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>Qualifier '.' Name; the qualifier is null inside a With block.</summary>
    public class QualifiedExpression : Expression
    {
        public QualifiedExpression(Expression qualifier, Location dotLocation, SimpleName name, Span span) : base(TreeType.QualifiedExpression, span)
        {
            Qualifier = Adopt(qualifier);
            DotLocation = dotLocation;
            Name = Adopt(name);
        }

        public Expression Qualifier { get; }
        public Location DotLocation { get; }
        public Location RelativeDotLocation { get; set; }
        public SimpleName Name { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>Qualifier '!' Name; the qualifier is null inside a With block.</summary>
    public class DictionaryLookupExpression : Expression
    {
        public DictionaryLookupExpression(Expression qualifier, Location bangLocation, SimpleName name, Span span) : base(TreeType.DictionaryLookupExpression, span)
        {
            Qualifier = Adopt(qualifier);
            BangLocation = bangLocation;
            Name = Adopt(name);
        }

        public Expression Qualifier { get; }
        public Location BangLocation { get; }
        public Location RelativeBangLocation { get; set; }
        public SimpleName Name { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>Base '(Of' type arguments ')'.</summary>
    public class GenericQualifiedExpression : Expression
    {
        public GenericQualifiedExpression(Expression @base, TypeArgumentCollection typeArguments, Span span) : base(TreeType.GenericQualifiedExpression, span)
        {
            Base = Adopt(@base);
            TypeArguments = Adopt(typeArguments);
        }

        public Expression Base { get; }
        public TypeArgumentCollection TypeArguments { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class CallOrIndexExpression : Expression
    {
        Expression _targetExpression;
        ArgumentCollection _arguments;

        public CallOrIndexExpression(Expression targetExpression, ArgumentCollection arguments, Span span) : base(TreeType.CallOrIndexExpression, span)
        {
            TargetExpression = targetExpression;
            Arguments = arguments;
        }

        public Expression TargetExpression { get => _targetExpression; set => _targetExpression = Adopt(value); }
        public ArgumentCollection Arguments { get => _arguments; set => _arguments = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>'New' at Span.Start, target type, arguments (may be null).</summary>
    public class NewExpression : Expression
    {
        public NewExpression(TypeName target, ArgumentCollection arguments, Span span) : base(TreeType.NewExpression, span)
        {
            Target = Adopt(target);
            Arguments = Adopt(arguments);
        }

        public TypeName Target { get; }
        public ArgumentCollection Arguments { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>'New' at Span.Start, target (array) type, then the '{...}' initializer.</summary>
    public class NewAggregateExpression : Expression
    {
        public NewAggregateExpression(TypeName target, AggregateInitializer initializer, Span span) : base(TreeType.NewAggregateExpression, span)
        {
            Target = Adopt(target);
            Initializer = Adopt(initializer);
        }

        public TypeName Target { get; }
        public AggregateInitializer Initializer { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>Me / MyBase / MyClass.</summary>
    public class InstanceExpression : Expression
    {
        public InstanceExpression(InstanceType instanceType, Span span) : base(TreeType.InstanceExpression, span)
        {
            InstanceType = instanceType;
        }

        public InstanceType InstanceType { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class GlobalExpression : Expression
    {
        public GlobalExpression(Span span) : base(TreeType.GlobalExpression, span) { }

        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class NothingExpression : Expression
    {
        public NothingExpression(Span span) : base(TreeType.NothingExpression, span) { }

        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>A type used as an expression (e.g. the intrinsic type in 'Integer.MaxValue').</summary>
    public class TypeReferenceExpression : Expression
    {
        public TypeReferenceExpression(TypeName typeName, Span span) : base(TreeType.TypeReferenceExpression, span)
        {
            TypeName = Adopt(typeName);
        }

        public TypeName TypeName { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>'GetType' at Span.Start, '(' target ')'.</summary>
    public class GetTypeExpression : Expression
    {
        public GetTypeExpression(Location leftParenthesisLocation, TypeName target, Location rightParenthesisLocation, Span span) : base(TreeType.GetTypeExpression, span)
        {
            LeftParenthesisLocation = leftParenthesisLocation;
            Target = Adopt(target);
            RightParenthesisLocation = rightParenthesisLocation;
        }

        public Location LeftParenthesisLocation { get; }
        public Location RelativeLeftParenthesisLocation { get; set; }
        public TypeName Target { get; }
        public Location RightParenthesisLocation { get; }
        public Location RelativeRightParenthesisLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>A literal at Span.Start. ScannedLiteral is its source text without the type character
    /// (string and char literals keep their quotes, date literals their '#').</summary>
    public abstract class LiteralExpression : Expression
    {
        protected LiteralExpression(TreeType type, string scannedLiteral, Span span) : base(type, span)
        {
            ScannedLiteral = scannedLiteral;
        }

        public string ScannedLiteral { get; }
    }

    /// <summary>Literal: the text between the quotes (whether doubled quotes are decoded is left to the parser,
    /// see locations-and-serializer.md B.4); ScannedLiteral: the source text with its quotes.</summary>
    public class StringLiteralExpression : LiteralExpression
    {
        public StringLiteralExpression(string literal, string scannedLiteral, Span span) : base(TreeType.StringLiteralExpression, scannedLiteral, span)
        {
            Literal = literal;
        }

        public string Literal { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class CharacterLiteralExpression : LiteralExpression
    {
        public CharacterLiteralExpression(char literal, string scannedLiteral, Span span) : base(TreeType.CharacterLiteralExpression, scannedLiteral, span)
        {
            Literal = literal;
        }

        public char Literal { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class DateLiteralExpression : LiteralExpression
    {
        public DateLiteralExpression(string scannedLiteral, Span span) : base(TreeType.DateLiteralExpression, scannedLiteral, span) { }

        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class IntegerLiteralExpression : LiteralExpression
    {
        public IntegerLiteralExpression(long literal, string scannedLiteral, TypeCharacter typeCharacter, Span span)
            : base(TreeType.IntegerLiteralExpression, scannedLiteral, span)
        {
            Literal = literal;
            TypeCharacter = typeCharacter;
        }

        public long Literal { get; }
        public TypeCharacter TypeCharacter { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class UnsignedIntegerLiteralExpression : LiteralExpression
    {
        public UnsignedIntegerLiteralExpression(ulong literal, string scannedLiteral, TypeCharacter typeCharacter, Span span)
            : base(TreeType.UnsignedIntegerLiteralExpression, scannedLiteral, span)
        {
            Literal = literal;
            TypeCharacter = typeCharacter;
        }

        public ulong Literal { get; }
        public TypeCharacter TypeCharacter { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class FloatingPointLiteralExpression : LiteralExpression
    {
        public FloatingPointLiteralExpression(string scannedLiteral, TypeCharacter typeCharacter, Span span)
            : base(TreeType.FloatingPointLiteralExpression, scannedLiteral, span)
        {
            TypeCharacter = typeCharacter;
        }

        public TypeCharacter TypeCharacter { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class DecimalLiteralExpression : LiteralExpression
    {
        public DecimalLiteralExpression(string scannedLiteral, TypeCharacter typeCharacter, Span span)
            : base(TreeType.DecimalLiteralExpression, scannedLiteral, span)
        {
            TypeCharacter = typeCharacter;
        }

        public TypeCharacter TypeCharacter { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>True / False; ScannedLiteral is the word as written.</summary>
    public class BooleanLiteralExpression : LiteralExpression
    {
        public BooleanLiteralExpression(bool literal, string scannedLiteral, Span span) : base(TreeType.BooleanLiteralExpression, scannedLiteral, span)
        {
            Literal = literal;
        }

        public bool Literal { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }
}
