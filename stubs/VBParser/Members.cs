// Stand-in for the VBParser library, written from this project's callers; parsing goes through Roslyn.
using System.Collections.Generic;

namespace VBParser
{
    // ---------------------------------------------------------------- collections (§2.2)

    /// <summary>Statements of a block; ColonLocations holds every ':' separator.</summary>
    public class StatementCollection : ColonDelimitedTreeCollection<Statement>
    {
        public StatementCollection(IList<Statement> statements, IList<Location> colonLocations, Span span) : base(TreeType.StatementCollection, statements, colonLocations, span) { }
        public void Add(Statement statement) => Items.Add(Adopt(statement));
        public void Insert(int index, Statement statement) => Items.Insert(index, Adopt(statement));
        public int IndexOf(Statement statement) => Items.IndexOf(statement);
        public bool Remove(Statement statement) => Items.Remove(statement);
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>Declarations of a file or block; ColonLocations holds every ':' separator.</summary>
    public class DeclarationCollection : ColonDelimitedTreeCollection<Declaration>
    {
        public DeclarationCollection(IList<Declaration> declarations, IList<Location> colonLocations, Span span) : base(TreeType.DeclarationCollection, declarations, colonLocations, span) { }
        public void Add(Declaration declaration) => Items.Add(Adopt(declaration));
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>An argument list; Span.Start is on '(' when RightParenthesisLocation is valid.</summary>
    public class ArgumentCollection : CommaDelimitedTreeCollection<ArgumentBase>
    {
        public ArgumentCollection(IList<ArgumentBase> arguments, IList<Location> commaLocations, Location rightParenthesisLocation, Span span) : base(TreeType.ArgumentCollection, arguments, commaLocations, span)
        {
            RightParenthesisLocation = rightParenthesisLocation;
        }

        public Location RightParenthesisLocation { get; }
        public Location RelativeRightParenthesisLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>A parameter list; Span.Start is on '(' when RightParenthesisLocation is valid.</summary>
    public class ParameterCollection : CommaDelimitedTreeCollection<Parameter>
    {
        public ParameterCollection(IList<Parameter> parameters, IList<Location> commaLocations, Location rightParenthesisLocation, Span span) : base(TreeType.ParameterCollection, parameters, commaLocations, span)
        {
            RightParenthesisLocation = rightParenthesisLocation;
        }

        public Location RightParenthesisLocation { get; }
        public Location RelativeRightParenthesisLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class VariableDeclaratorCollection : CommaDelimitedTreeCollection<VariableDeclarator>
    {
        public VariableDeclaratorCollection(IList<VariableDeclarator> variableDeclarators, IList<Location> commaLocations, Span span) : base(TreeType.VariableDeclaratorCollection, variableDeclarators, commaLocations, span) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class VariableNameCollection : CommaDelimitedTreeCollection<VariableName>
    {
        public VariableNameCollection(IList<VariableName> variableNames, IList<Location> commaLocations, Span span) : base(TreeType.VariableNameCollection, variableNames, commaLocations, span) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>A list of names; for Implements/Handles lists Span.Start is on the keyword.</summary>
    public class NameCollection : CommaDelimitedTreeCollection<Name>
    {
        public NameCollection(IList<Name> names, IList<Location> commaLocations, Span span) : base(TreeType.NameCollection, names, commaLocations, span) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class TypeNameCollection : CommaDelimitedTreeCollection<TypeName>
    {
        public TypeNameCollection(IList<TypeName> typeNames, IList<Location> commaLocations, Span span) : base(TreeType.TypeNameCollection, typeNames, commaLocations, span) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"(Of A, B)"; Span.Start is on '(' when RightParenthesisLocation is valid.</summary>
    public class TypeArgumentCollection : CommaDelimitedTreeCollection<TypeName>
    {
        public TypeArgumentCollection(Location ofLocation, IList<TypeName> typeArguments, IList<Location> commaLocations, Location rightParenthesisLocation, Span span) : base(TreeType.TypeArgumentCollection, typeArguments, commaLocations, span)
        {
            OfLocation = ofLocation;
            RightParenthesisLocation = rightParenthesisLocation;
        }

        public Location OfLocation { get; }
        public Location RelativeOfLocation { get; set; }
        public Location RightParenthesisLocation { get; }
        public Location RelativeRightParenthesisLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"(Of T, U)"; Span.Start is on '(' when RightParenthesisLocation is valid.</summary>
    public class TypeParameterCollection : CommaDelimitedTreeCollection<TypeParameter>
    {
        public TypeParameterCollection(Location ofLocation, IList<TypeParameter> typeParameters, IList<Location> commaLocations, Location rightParenthesisLocation, Span span) : base(TreeType.TypeParameterCollection, typeParameters, commaLocations, span)
        {
            OfLocation = ofLocation;
            RightParenthesisLocation = rightParenthesisLocation;
        }

        public Location OfLocation { get; }
        public Location RelativeOfLocation { get; set; }
        public Location RightParenthesisLocation { get; }
        public Location RelativeRightParenthesisLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>Constraints after "As"; Span.Start is on '{' when RightBracketLocation is valid.</summary>
    public class TypeConstraintCollection : CommaDelimitedTreeCollection<TypeConstraint>
    {
        public TypeConstraintCollection(IList<TypeConstraint> constraints, IList<Location> commaLocations, Location rightBracketLocation, Span span) : base(TreeType.TypeConstraintCollection, constraints, commaLocations, span)
        {
            RightBracketLocation = rightBracketLocation;
        }

        public Location RightBracketLocation { get; }
        public Location RelativeRightBracketLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class ExpressionCollection : CommaDelimitedTreeCollection<Expression>
    {
        public ExpressionCollection(IList<Expression> expressions, IList<Location> commaLocations, Span span) : base(TreeType.ExpressionCollection, expressions, commaLocations, span) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"{a, b}"; Span.Start is on '{' when RightCurlyBraceLocation is valid.</summary>
    public class InitializerCollection : CommaDelimitedTreeCollection<Initializer>
    {
        public InitializerCollection(IList<Initializer> initializers, IList<Location> commaLocations, Location rightCurlyBraceLocation, Span span) : base(TreeType.InitializerCollection, initializers, commaLocations, span)
        {
            RightCurlyBraceLocation = rightCurlyBraceLocation;
        }

        public Location RightCurlyBraceLocation { get; }
        public Location RelativeRightCurlyBraceLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class CaseClauseCollection : CommaDelimitedTreeCollection<CaseClause>
    {
        public CaseClauseCollection(IList<CaseClause> caseClauses, IList<Location> commaLocations, Span span) : base(TreeType.CaseClauseCollection, caseClauses, commaLocations, span) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>One attribute block "&lt;a, b&gt;"; Span.Start is on '&lt;' when RightBracketLocation is valid.</summary>
    public class AttributeCollection : CommaDelimitedTreeCollection<Attribute>
    {
        public AttributeCollection(IList<Attribute> attributes, IList<Location> commaLocations, Location rightBracketLocation, Span span) : base(TreeType.AttributeCollection, attributes, commaLocations, span)
        {
            RightBracketLocation = rightBracketLocation;
        }

        public Location RightBracketLocation { get; }
        public Location RelativeRightBracketLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>The attribute blocks in front of a declaration or parameter.</summary>
    public class AttributeBlockCollection : Tree, IEnumerable<AttributeCollection>
    {
        readonly IList<AttributeCollection> _attributeBlocks;

        public AttributeBlockCollection(IList<AttributeCollection> attributeBlocks, Span span) : base(TreeType.AttributeBlockCollection, span)
        {
            _attributeBlocks = AdoptAll(attributeBlocks);
        }

        public IEnumerator<AttributeCollection> GetEnumerator() => _attributeBlocks.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>The modifier keywords of a declaration, parameter or local declaration.</summary>
    public class ModifierCollection : Tree, IEnumerable<Modifier>
    {
        readonly IList<Modifier> _modifiers;

        public ModifierCollection(IList<Modifier> modifiers, Span span) : base(TreeType.ModifierCollection, span)
        {
            _modifiers = AdoptAll(modifiers);
        }

        public IEnumerator<Modifier> GetEnumerator() => _modifiers.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class ImportCollection : CommaDelimitedTreeCollection<Import>
    {
        public ImportCollection(IList<Import> imports, IList<Location> commaLocations, Span span) : base(TreeType.ImportCollection, imports, commaLocations, span) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    // ---------------------------------------------------------------- names (§2.3)

    public abstract class Name : Tree
    {
        protected Name(TreeType type, Span span) : base(type, span) { }
    }

    /// <summary>An identifier, written "[Name]" when Escaped, followed by its type character.
    /// Unsealed: the project derives SubstitutedVariableName from it and renames it.</summary>
    public class SimpleName : Name
    {
        public SimpleName(string name, TypeCharacter typeCharacter, bool escaped, Span span) : base(TreeType.SimpleName, span)
        {
            Name = name;
            TypeCharacter = typeCharacter;
            Escaped = escaped;
        }

        public string Name { get; set; }
        public TypeCharacter TypeCharacter { get; }
        public bool Escaped { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Qualifier.Name".</summary>
    public class QualifiedName : Name
    {
        public QualifiedName(Name qualifier, Location dotLocation, SimpleName name, Span span) : base(TreeType.QualifiedName, span)
        {
            Qualifier = Adopt(qualifier);
            DotLocation = dotLocation;
            Name = Adopt(name);
        }

        public Name Qualifier { get; }
        public Location DotLocation { get; }
        public Location RelativeDotLocation { get; set; }
        public SimpleName Name { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>Me, MyBase, MyClass or Global as a name; the word is given by Type
    /// (TreeType.Me, MyBase, MyClass or GlobalName).</summary>
    public class SpecialName : Name
    {
        public SpecialName(TreeType type, Span span) : base(type, span) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>A declared variable name, with its array bounds/modifier ("x(10)", "y()") as ArrayType.</summary>
    public class VariableName : Name
    {
        SimpleName _name;
        ArrayTypeName _arrayType;

        public VariableName(SimpleName name, ArrayTypeName arrayType, Span span) : base(TreeType.VariableName, span)
        {
            Name = name;
            ArrayType = arrayType;
        }

        public SimpleName Name { get => _name; set => _name = Adopt(value); }
        public ArrayTypeName ArrayType { get => _arrayType; set => _arrayType = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    // ---------------------------------------------------------------- type names (§2.4)

    public abstract class TypeName : Tree
    {
        protected TypeName(TreeType type, Span span) : base(type, span) { }
    }

    public class NamedTypeName : TypeName
    {
        public NamedTypeName(Name name, Span span) : this(TreeType.NamedTypeName, name, span) { }

        protected NamedTypeName(TreeType type, Name name, Span span) : base(type, span)
        {
            Name = Adopt(name);
        }

        public Name Name { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Name(Of A, B)".</summary>
    public class ConstructedTypeName : NamedTypeName
    {
        public ConstructedTypeName(Name name, TypeArgumentCollection typeArguments, Span span) : base(TreeType.ConstructedTypeName, name, span)
        {
            TypeArguments = Adopt(typeArguments);
        }

        public TypeArgumentCollection TypeArguments { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>A type keyword (Integer, String, ...).</summary>
    public class IntrinsicTypeName : TypeName
    {
        public IntrinsicTypeName(IntrinsicType intrinsicType, Span span) : base(TreeType.IntrinsicTypeName, span)
        {
            IntrinsicType = intrinsicType;
        }

        public IntrinsicType IntrinsicType { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"ElementTypeName(,)": Arguments holds one item per dimension (a bound, or an EmptyArgument
    /// for each omitted one, so "()" is one EmptyArgument). "Integer()(,)" nests: the outer node is the
    /// rightmost parentheses, so the text reads in visit order.</summary>
    public class ArrayTypeName : TypeName
    {
        public ArrayTypeName(TypeName elementTypeName, ArgumentCollection arguments, Span span) : base(TreeType.ArrayTypeName, span)
        {
            ElementTypeName = Adopt(elementTypeName);
            Arguments = Adopt(arguments);
        }

        public TypeName ElementTypeName { get; }
        public ArgumentCollection Arguments { get; }
        public int Rank => Arguments == null || Arguments.Count == 0 ? 1 : Arguments.Count;
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    // ---------------------------------------------------------------- case clauses (§2.11)

    public abstract class CaseClause : Tree
    {
        protected CaseClause(TreeType type, Span span) : base(type, span) { }
    }

    /// <summary>"Case x" or "Case a To b" (then RangeExpression is the To BinaryOperatorExpression).</summary>
    public class RangeCaseClause : CaseClause
    {
        Expression _rangeExpression;

        public RangeCaseClause(Expression rangeExpression, Span span) : base(TreeType.RangeCaseClause, span)
        {
            RangeExpression = rangeExpression;
        }

        public Expression RangeExpression { get => _rangeExpression; set => _rangeExpression = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Case Is &gt; x" (also "Case &gt; x": IsLocation must then be a valid stand-in location).</summary>
    public class ComparisonCaseClause : CaseClause
    {
        Expression _operand;

        public ComparisonCaseClause(Location isLocation, OperatorType comparisonOperator, Location operatorLocation, Expression operand, Span span) : base(TreeType.ComparisonCaseClause, span)
        {
            IsLocation = isLocation;
            ComparisonOperator = comparisonOperator;
            OperatorLocation = operatorLocation;
            Operand = operand;
        }

        public Location IsLocation { get; }
        public Location RelativeIsLocation { get; set; }
        public OperatorType ComparisonOperator { get; }
        public Location OperatorLocation { get; }
        public Location RelativeOperatorLocation { get; set; }
        public Expression Operand { get => _operand; set => _operand = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    // ---------------------------------------------------------------- initializers (§2.12)

    public abstract class Initializer : Tree
    {
        protected Initializer(TreeType type, Span span) : base(type, span) { }
    }

    public class ExpressionInitializer : Initializer
    {
        Expression _expression;

        public ExpressionInitializer(Expression expression, Span span) : base(TreeType.ExpressionInitializer, span)
        {
            Expression = expression;
        }

        public Expression Expression { get => _expression; set => _expression = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"{a, {b, c}}": the braces belong to Elements.</summary>
    public class AggregateInitializer : Initializer
    {
        public AggregateInitializer(InitializerCollection elements, Span span) : base(TreeType.AggregateInitializer, span)
        {
            Elements = Adopt(elements);
        }

        public InitializerCollection Elements { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    // ---------------------------------------------------------------- arguments (§2.13)

    public abstract class ArgumentBase : Tree
    {
        protected ArgumentBase(TreeType type, Span span) : base(type, span) { }
    }

    /// <summary>"Expression" or "Name := Expression".</summary>
    public class Argument : ArgumentBase
    {
        public Argument(SimpleName name, Location colonEqualsLocation, Expression expression, Span span) : base(TreeType.Argument, span)
        {
            Name = Adopt(name);
            ColonEqualsLocation = colonEqualsLocation;
            Expression = expression;
        }

        public SimpleName Name { get; }
        public Location ColonEqualsLocation { get; }
        public Location RelativeColonEqualsLocation { get; set; }
        Expression _expression;
        public Expression Expression { get => _expression; set => _expression = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>An omitted argument ("f(, x)") or array bound ("(,)").</summary>
    public class EmptyArgument : ArgumentBase
    {
        public EmptyArgument(Span span) : base(TreeType.EmptyArgument, span) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    // ---------------------------------------------------------------- parameters, variable declarators (§2.14)

    /// <summary>"&lt;attr&gt; ByVal x As T = value".</summary>
    public class Parameter : Tree
    {
        public Parameter(AttributeBlockCollection attributes, ModifierCollection modifiers, VariableName variableName, Location asLocation, TypeName parameterType, Location equalsLocation, Initializer initializer, Span span) : base(TreeType.Parameter, span)
        {
            Attributes = Adopt(attributes);
            Modifiers = Adopt(modifiers);
            VariableName = Adopt(variableName);
            AsLocation = asLocation;
            ParameterType = Adopt(parameterType);
            EqualsLocation = equalsLocation;
            Initializer = Adopt(initializer);
        }

        public AttributeBlockCollection Attributes { get; }
        public ModifierCollection Modifiers { get; }
        public VariableName VariableName { get; }
        public Location AsLocation { get; }
        public Location RelativeAsLocation { get; set; }
        public TypeName ParameterType { get; }
        public Location EqualsLocation { get; }
        public Location RelativeEqualsLocation { get; set; }
        public Initializer Initializer { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"a, b(3) As New T(args) = value". AsLocation must be valid when VariableType is set,
    /// EqualsLocation when Initializer is set.</summary>
    public class VariableDeclarator : Tree
    {
        VariableNameCollection _variableNames;
        TypeName _variableType;
        ArgumentCollection _arguments;
        Initializer _initializer;

        public VariableDeclarator(VariableNameCollection variableNames, Location asLocation, Location newLocation, TypeName variableType, ArgumentCollection arguments, Location equalsLocation, Initializer initializer, Span span) : base(TreeType.VariableDeclarator, span)
        {
            VariableNames = variableNames;
            AsLocation = asLocation;
            NewLocation = newLocation;
            VariableType = variableType;
            Arguments = arguments;
            EqualsLocation = equalsLocation;
            Initializer = initializer;
        }

        public VariableNameCollection VariableNames { get => _variableNames; set => _variableNames = Adopt(value); }
        public Location AsLocation { get; }
        public Location RelativeAsLocation { get; set; }
        public Location NewLocation { get; }
        public Location RelativeNewLocation { get; set; }
        public TypeName VariableType { get => _variableType; set => _variableType = Adopt(value); }
        public ArgumentCollection Arguments { get => _arguments; set => _arguments = Adopt(value); }
        public Location EqualsLocation { get; }
        public Location RelativeEqualsLocation { get; set; }
        public Initializer Initializer { get => _initializer; set => _initializer = Adopt(value); }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    // ---------------------------------------------------------------- type parameters and constraints (§2.15)

    /// <summary>"T As {New, Base}".</summary>
    public class TypeParameter : Tree
    {
        public TypeParameter(SimpleName typeName, Location asLocation, TypeConstraintCollection typeConstraints, Span span) : base(TreeType.TypeParameter, span)
        {
            TypeName = Adopt(typeName);
            AsLocation = asLocation;
            TypeConstraints = Adopt(typeConstraints);
        }

        public SimpleName TypeName { get; }
        public Location AsLocation { get; }
        public Location RelativeAsLocation { get; set; }
        public TypeConstraintCollection TypeConstraints { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public abstract class TypeConstraint : Tree
    {
        protected TypeConstraint(TreeType type, Span span) : base(type, span) { }
    }

    /// <summary>The "New" constraint.</summary>
    public class DefaultCtorTypeConstraint : TypeConstraint
    {
        public DefaultCtorTypeConstraint(Span span) : base(TreeType.DefaultCtorTypeConstraint, span) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>A base type or interface constraint.</summary>
    public class AncestorTypeConstraint : TypeConstraint
    {
        public AncestorTypeConstraint(TypeName typeName, Span span) : base(TreeType.AncestorTypeConstraint, span)
        {
            TypeName = Adopt(typeName);
        }

        public TypeName TypeName { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    // ---------------------------------------------------------------- modifiers and attributes (§2.16)

    /// <summary>One modifier keyword; ModifierType.ToString() is the keyword.</summary>
    public class Modifier : Tree
    {
        public Modifier(ModifierTypes modifierType, Span span) : base(TreeType.Modifier, span)
        {
            ModifierType = modifierType;
        }

        public ModifierTypes ModifierType { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Assembly: Name(args)"; AttributeTypeLocation and ColonLocation are valid for Assembly/Module targets.</summary>
    public class Attribute : Tree
    {
        public Attribute(AttributeTypes attributeType, Location attributeTypeLocation, Location colonLocation, Name name, ArgumentCollection arguments, Span span) : base(TreeType.Attribute, span)
        {
            AttributeType = attributeType;
            AttributeTypeLocation = attributeTypeLocation;
            ColonLocation = colonLocation;
            Name = Adopt(name);
            Arguments = Adopt(arguments);
        }

        public AttributeTypes AttributeType { get; }
        public Location AttributeTypeLocation { get; }
        public Location RelativeAttributeTypeLocation { get; set; }
        public Location ColonLocation { get; }
        public Location RelativeColonLocation { get; set; }
        public Name Name { get; }
        public ArgumentCollection Arguments { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    // ---------------------------------------------------------------- imports (§2.17)

    /// <summary>An item of an Imports statement.</summary>
    public abstract class Import : Tree
    {
        protected Import(TreeType type, Span span) : base(type, span) { }
    }

    /// <summary>"Imports A.B".</summary>
    public class NameImport : Import
    {
        public NameImport(TypeName typeName, Span span) : base(TreeType.NameImport, span)
        {
            TypeName = Adopt(typeName);
        }

        public TypeName TypeName { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Imports Alias = A.B".</summary>
    public class AliasImport : Import
    {
        public AliasImport(SimpleName name, Location equalsLocation, TypeName aliasedTypeName, Span span) : base(TreeType.AliasImport, span)
        {
            Name = Adopt(name);
            EqualsLocation = equalsLocation;
            AliasedTypeName = Adopt(aliasedTypeName);
        }

        public SimpleName Name { get; }
        public Location EqualsLocation { get; }
        public Location RelativeEqualsLocation { get; set; }
        public TypeName AliasedTypeName { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }
}
