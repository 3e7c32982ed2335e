// Stand-in for the VBParser library, written from this project's callers; parsing goes through Roslyn.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using RoslynTypeCharacter = Microsoft.CodeAnalysis.VisualBasic.Syntax.TypeCharacter;

namespace VBParser
{
    internal partial class RoslynConverter
    {
        #region Shared helpers

        /// <summary>The token's location; for a missing token (a "!" location) the end of the previous token.</summary>
        public Location RequiredLoc(SyntaxToken token)
        {
            var location = Loc(token);
            if (location.IsValid || token.IsKind(SyntaxKind.None))
                return location;
            var previous = token.GetPreviousToken();
            return ToLocation(previous.IsKind(SyntaxKind.None) ? token.SpanStart : previous.Span.End);
        }

        /// <summary>The ',' separators of a list, one location each.</summary>
        public List<Location> CommaLocs<T>(SeparatedSyntaxList<T> list) where T : SyntaxNode => Locs(list.GetSeparators());

        /// <summary>Me, MyBase, MyClass or Global as a name (e.g. "Handles MyBase.Load", "Global.System").</summary>
        public SpecialName SpecialNameOf(SyntaxToken keyword)
        {
            switch (keyword.Kind())
            {
                case SyntaxKind.MeKeyword: return new SpecialName(TreeType.Me, SpanOf(keyword));
                case SyntaxKind.MyBaseKeyword: return new SpecialName(TreeType.MyBase, SpanOf(keyword));
                case SyntaxKind.MyClassKeyword: return new SpecialName(TreeType.MyClass, SpanOf(keyword));
                default: return new SpecialName(TreeType.GlobalName, SpanOf(keyword));
            }
        }

        /// <summary>The converted items of a comma list, without those the model cannot hold (null), and the commas
        /// between the kept ones (comma i follows kept item i).</summary>
        public (List<TNode> items, List<Location> commas) Kept<TSyntax, TNode>(SeparatedSyntaxList<TSyntax> list, Func<TSyntax, TNode> convert)
            where TSyntax : SyntaxNode where TNode : class
        {
            var items = new List<TNode>();
            var commas = new List<Location>();
            int last = -1;
            for (int i = 0; i < list.Count; i++)
            {
                var item = convert(list[i]);
                if (item == null)
                    continue;
                if (last >= 0)
                    commas.Add(Loc(list.GetSeparator(last)));
                items.Add(item);
                last = i;
            }
            return (items, commas);
        }

        /// <summary>A comma list of expressions (Erase, Next, ...), without the items the model cannot hold. Null when none is left.</summary>
        public ExpressionCollection Expressions<T>(SeparatedSyntaxList<T> list) where T : ExpressionSyntax
        {
            var (items, commas) = Kept(list, e => ConvertExpression(e));
            return items.Count == 0 ? null : new ExpressionCollection(items, commas, new Span(items[0].Span.Start, items[items.Count - 1].Span.Finish));
        }

        /// <summary>"(Of A, B)"; null when absent or when a type argument has no node in the model (a tuple type).</summary>
        public TypeArgumentCollection TypeArguments(TypeArgumentListSyntax list)
        {
            var types = list?.Arguments.Select(ConvertType).ToList();
            if (types == null || types.Contains(null))
                return null;
            return new TypeArgumentCollection(Loc(list.OfKeyword), types, CommaLocs(list.Arguments), Loc(list.CloseParenToken), SpanOf(list));
        }

        /// <summary>The value after '=': "{...}" becomes an AggregateInitializer, anything else an ExpressionInitializer;
        /// null when absent or when the expression has no node in the model.</summary>
        public Initializer Initializer(ExpressionSyntax value)
        {
            if (value == null)
                return null;
            if (value is CollectionInitializerSyntax collection)
                return AggregateInitializer(collection);
            var expression = ConvertExpression(value);
            return expression == null ? null : new ExpressionInitializer(expression, SpanOf(value));
        }

        public AggregateInitializer AggregateInitializer(CollectionInitializerSyntax collection)
        {
            if (collection == null)
                return null;
            var (items, commas) = Kept(collection.Initializers, Initializer);
            var elements = new InitializerCollection(items, commas, Loc(collection.CloseBraceToken), SpanOf(collection));
            return new AggregateInitializer(elements, SpanOf(collection));
        }

        #endregion

        #region Expressions

        /// <summary>An expression; null for a construct the model has no node for (lambdas, LINQ, XML, If(), Await, ...).</summary>
        public Expression ConvertExpression(ExpressionSyntax expression)
        {
            if (expression == null)
                return null;
            var span = SpanOf(expression);
            switch (expression)
            {
                case LiteralExpressionSyntax literal:
                    return Literal(literal);
                case IdentifierNameSyntax identifier:
                    return new SimpleNameExpression(SimpleName(identifier.Identifier), span);
                case GenericNameSyntax generic:
                    {
                        var typeArguments = TypeArguments(generic.TypeArgumentList);
                        return typeArguments == null ? null
                            : new GenericQualifiedExpression(new SimpleNameExpression(SimpleName(generic.Identifier), SpanOf(generic.Identifier)), typeArguments, span);
                    }
                case QualifiedNameSyntax qualified:
                    {
                        var qualifier = ConvertExpression(qualified.Left);
                        return qualifier == null ? null : Qualified(qualifier, qualified.DotToken, qualified.Right, span);
                    }
                case GlobalNameSyntax _:
                    return new GlobalExpression(span);
                case PredefinedTypeSyntax _:
                case ArrayTypeSyntax _:
                case NullableTypeSyntax _:
                    var typeName = ConvertType((TypeSyntax)expression);
                    return typeName == null ? null : new TypeReferenceExpression(typeName, span);
                case MeExpressionSyntax _:
                    return new InstanceExpression(InstanceType.Me, span);
                case MyBaseExpressionSyntax _:
                    return new InstanceExpression(InstanceType.MyBase, span);
                case MyClassExpressionSyntax _:
                    return new InstanceExpression(InstanceType.MyClass, span);
                case MemberAccessExpressionSyntax member:
                    {
                        // ".x" / "!x" inside With has no qualifier; an unconvertible qualifier drops the whole access.
                        var qualifier = ConvertExpression(member.Expression);
                        if (qualifier == null && member.Expression != null)
                            return null;
                        if (member.IsKind(SyntaxKind.DictionaryAccessExpression))
                            return new DictionaryLookupExpression(qualifier, RequiredLoc(member.OperatorToken), SimpleName(member.Name.Identifier), span);
                        return Qualified(qualifier, member.OperatorToken, member.Name, span);
                    }
                case InvocationExpressionSyntax invocation:
                    {
                        var target = ConvertExpression(invocation.Expression);
                        if (target == null || invocation.ArgumentList == null)
                            return target;
                        return new CallOrIndexExpression(target, Arguments(invocation.ArgumentList), span);
                    }
                case ObjectCreationExpressionSyntax creation:
                    {
                        // "With {...}" / "From {...}" initializers have no node: left out.
                        var target = ConvertType(creation.Type);
                        return target == null ? null : new NewExpression(target, Arguments(creation.ArgumentList), span);
                    }
                case ArrayCreationExpressionSyntax array:
                    {
                        var element = ConvertType(array.Type);
                        return element == null ? null
                            : new NewAggregateExpression(ArrayType(element, array.ArrayBounds, array.RankSpecifiers), AggregateInitializer(array.Initializer), span);
                    }
                case CastExpressionSyntax cast:
                    {
                        var left = RequiredLoc(cast.OpenParenToken);
                        var operand = ConvertExpression(cast.Expression);
                        var comma = RequiredLoc(cast.CommaToken);
                        var target = ConvertType(cast.Type);
                        var right = RequiredLoc(cast.CloseParenToken);
                        if (operand == null || target == null)
                            return null;
                        switch (cast.Kind())
                        {
                            case SyntaxKind.DirectCastExpression: return new DirectCastExpression(left, operand, comma, target, right, span);
                            case SyntaxKind.TryCastExpression: return new TryCastExpression(left, operand, comma, target, right, span);
                            default: return new CTypeExpression(left, operand, comma, target, right, span);
                        }
                    }
                case PredefinedCastExpressionSyntax intrinsicCast:
                    {
                        var operand = ConvertExpression(intrinsicCast.Expression);
                        return operand == null ? null : new IntrinsicCastExpression(CastType(intrinsicCast.Keyword.Kind()), RequiredLoc(intrinsicCast.OpenParenToken),
                            operand, RequiredLoc(intrinsicCast.CloseParenToken), span);
                    }
                case TypeOfExpressionSyntax typeOf:
                    {
                        // "TypeOf x IsNot T" has no node (TypeOfExpression is always "Is").
                        var operand = ConvertExpression(typeOf.Expression);
                        var target = ConvertType(typeOf.Type);
                        if (typeOf.IsKind(SyntaxKind.TypeOfIsNotExpression) || operand == null || target == null)
                            return null;
                        return new TypeOfExpression(operand, RequiredLoc(typeOf.OperatorToken), target, span);
                    }
                case GetTypeExpressionSyntax getType:
                    {
                        var target = ConvertType(getType.Type);
                        return target == null ? null : new GetTypeExpression(RequiredLoc(getType.OpenParenToken), target, RequiredLoc(getType.CloseParenToken), span);
                    }
                case ParenthesizedExpressionSyntax parenthesized:
                    {
                        var operand = ConvertExpression(parenthesized.Expression);
                        return operand == null ? null : new ParentheticalExpression(operand, RequiredLoc(parenthesized.CloseParenToken), span);
                    }
                case UnaryExpressionSyntax unary:
                    {
                        var operand = ConvertExpression(unary.Operand);
                        if (operand == null)
                            return null;
                        switch (unary.Kind())
                        {
                            case SyntaxKind.AddressOfExpression: return new AddressOfExpression(operand, span);
                            case SyntaxKind.UnaryMinusExpression: return new UnaryOperatorExpression(OperatorType.Negate, operand, span);
                            case SyntaxKind.UnaryPlusExpression: return new UnaryOperatorExpression(OperatorType.UnaryPlus, operand, span);
                            case SyntaxKind.NotExpression: return new UnaryOperatorExpression(OperatorType.Not, operand, span);
                            default: return null;
                        }
                    }
                case BinaryExpressionSyntax binary:
                    {
                        var op = BinaryOperator(binary.Kind());
                        var left = ConvertExpression(binary.Left);
                        var right = ConvertExpression(binary.Right);
                        if (op == OperatorType.None || left == null || right == null)
                            return null;
                        return new BinaryOperatorExpression(left, op, RequiredLoc(binary.OperatorToken), right, span);
                    }
                default:
                    // Lambdas, queries, XML, If(), Await, NameOf, tuples, anonymous types, interpolated strings,
                    // "?." access, bare "{...}" (see Initializer) and the like have no node in the model.
                    return null;
            }
        }

        /// <summary>Qualifier '.' Name, with "(Of ...)" after the name becoming a GenericQualifiedExpression around it.</summary>
        Expression Qualified(Expression qualifier, SyntaxToken dot, SimpleNameSyntax name, Span span)
        {
            if (name is GenericNameSyntax generic)
            {
                var typeArguments = TypeArguments(generic.TypeArgumentList);
                if (typeArguments == null)
                    return null;
                var qualified = new QualifiedExpression(qualifier, RequiredLoc(dot), SimpleName(generic.Identifier), SpanOf(dot.Parent.GetFirstToken(), generic.Identifier));
                return new GenericQualifiedExpression(qualified, typeArguments, span);
            }
            return new QualifiedExpression(qualifier, RequiredLoc(dot), SimpleName(name.Identifier), span);
        }

        Expression Literal(LiteralExpressionSyntax literal)
        {
            var token = literal.Token;
            var span = SpanOf(literal);
            var text = token.Text;
            switch (literal.Kind())
            {
                case SyntaxKind.StringLiteralExpression:
                    return new StringLiteralExpression(token.ValueText, text, span);
                case SyntaxKind.CharacterLiteralExpression:
                    return new CharacterLiteralExpression(token.Value is char c ? c : '\0', text, span);
                case SyntaxKind.TrueLiteralExpression:
                    return new BooleanLiteralExpression(true, text, span);
                case SyntaxKind.FalseLiteralExpression:
                    return new BooleanLiteralExpression(false, text, span);
                case SyntaxKind.NothingLiteralExpression:
                    return new NothingExpression(span);
                case SyntaxKind.DateLiteralExpression:
                    return new DateLiteralExpression(text, span);
            }
            var (typeCharacter, suffix) = TypeCharacterOf(token);
            var scanned = text.Substring(0, Math.Max(0, text.Length - suffix));
            switch (token.Kind())
            {
                case SyntaxKind.IntegerLiteralToken:
                    var value = token.Value;
                    if (typeCharacter == TypeCharacter.UnsignedShortChar || typeCharacter == TypeCharacter.UnsignedIntegerChar || typeCharacter == TypeCharacter.UnsignedLongChar)
                        return new UnsignedIntegerLiteralExpression(ToUnsigned(value), scanned, typeCharacter, span);
                    return new IntegerLiteralExpression(unchecked((long)ToUnsigned(value)), scanned, typeCharacter, span);
                case SyntaxKind.DecimalLiteralToken:
                    return new DecimalLiteralExpression(scanned, typeCharacter, span);
                default:
                    return new FloatingPointLiteralExpression(scanned, typeCharacter, span);
            }
        }

        /// <summary>An integral value as its 64 bits (negative values wrap, as for "&amp;HFFFFFFFFFFFFFFFF").</summary>
        static ulong ToUnsigned(object value)
        {
            switch (value)
            {
                case ulong u: return u;
                case uint u: return u;
                case ushort u: return u;
                case byte u: return u;
                case long l: return unchecked((ulong)l);
                case int i: return unchecked((ulong)(long)i);
                case short s: return unchecked((ulong)(long)s);
                case sbyte s: return unchecked((ulong)(long)s);
                default: return 0;
            }
        }

        /// <summary>The type character of a name or numeric literal, and the length of its suffix.</summary>
        static (TypeCharacter, int) TypeCharacterOf(SyntaxToken token)
        {
            switch (token.GetTypeCharacter())
            {
                case RoslynTypeCharacter.String: return (TypeCharacter.StringSymbol, 1);
                case RoslynTypeCharacter.Integer: return (TypeCharacter.IntegerSymbol, 1);
                case RoslynTypeCharacter.Long: return (TypeCharacter.LongSymbol, 1);
                case RoslynTypeCharacter.Single: return (TypeCharacter.SingleSymbol, 1);
                case RoslynTypeCharacter.Double: return (TypeCharacter.DoubleSymbol, 1);
                case RoslynTypeCharacter.Decimal: return (TypeCharacter.DecimalSymbol, 1);
                case RoslynTypeCharacter.ShortLiteral: return (TypeCharacter.ShortChar, 1);
                case RoslynTypeCharacter.IntegerLiteral: return (TypeCharacter.IntegerChar, 1);
                case RoslynTypeCharacter.LongLiteral: return (TypeCharacter.LongChar, 1);
                case RoslynTypeCharacter.SingleLiteral: return (TypeCharacter.SingleChar, 1);
                case RoslynTypeCharacter.DoubleLiteral: return (TypeCharacter.DoubleChar, 1);
                case RoslynTypeCharacter.DecimalLiteral: return (TypeCharacter.DecimalChar, 1);
                case RoslynTypeCharacter.UShortLiteral: return (TypeCharacter.UnsignedShortChar, 2);
                case RoslynTypeCharacter.UIntegerLiteral: return (TypeCharacter.UnsignedIntegerChar, 2);
                case RoslynTypeCharacter.ULongLiteral: return (TypeCharacter.UnsignedLongChar, 2);
                default: return (TypeCharacter.None, 0);
            }
        }

        static OperatorType BinaryOperator(SyntaxKind kind)
        {
            switch (kind)
            {
                case SyntaxKind.AddExpression: return OperatorType.Plus;
                case SyntaxKind.SubtractExpression: return OperatorType.Minus;
                case SyntaxKind.MultiplyExpression: return OperatorType.Times;
                case SyntaxKind.DivideExpression: return OperatorType.FPDivide;
                case SyntaxKind.IntegerDivideExpression: return OperatorType.IntegerDivide;
                case SyntaxKind.ModuloExpression: return OperatorType.Modulus;
                case SyntaxKind.ExponentiateExpression: return OperatorType.Power;
                case SyntaxKind.ConcatenateExpression: return OperatorType.Concatenate;
                case SyntaxKind.LeftShiftExpression: return OperatorType.ShiftLeft;
                case SyntaxKind.RightShiftExpression: return OperatorType.ShiftRight;
                case SyntaxKind.EqualsExpression: return OperatorType.Equal;
                case SyntaxKind.NotEqualsExpression: return OperatorType.NotEqual;
                case SyntaxKind.LessThanExpression: return OperatorType.LessThan;
                case SyntaxKind.LessThanOrEqualExpression: return OperatorType.LessThanOrEqual;
                case SyntaxKind.GreaterThanExpression: return OperatorType.GreaterThan;
                case SyntaxKind.GreaterThanOrEqualExpression: return OperatorType.GreaterThanOrEqual;
                case SyntaxKind.IsExpression: return OperatorType.Is;
                case SyntaxKind.IsNotExpression: return OperatorType.IsNot;
                case SyntaxKind.LikeExpression: return OperatorType.Like;
                case SyntaxKind.AndExpression: return OperatorType.And;
                case SyntaxKind.OrExpression: return OperatorType.Or;
                case SyntaxKind.ExclusiveOrExpression: return OperatorType.Xor;
                case SyntaxKind.AndAlsoExpression: return OperatorType.AndAlso;
                case SyntaxKind.OrElseExpression: return OperatorType.OrElse;
                default: return OperatorType.None;
            }
        }

        static IntrinsicType CastType(SyntaxKind keyword)
        {
            switch (keyword)
            {
                case SyntaxKind.CBoolKeyword: return IntrinsicType.Boolean;
                case SyntaxKind.CByteKeyword: return IntrinsicType.Byte;
                case SyntaxKind.CCharKeyword: return IntrinsicType.Char;
                case SyntaxKind.CDateKeyword: return IntrinsicType.Date;
                case SyntaxKind.CDecKeyword: return IntrinsicType.Decimal;
                case SyntaxKind.CDblKeyword: return IntrinsicType.Double;
                case SyntaxKind.CIntKeyword: return IntrinsicType.Integer;
                case SyntaxKind.CLngKeyword: return IntrinsicType.Long;
                case SyntaxKind.CSByteKeyword: return IntrinsicType.SByte;
                case SyntaxKind.CShortKeyword: return IntrinsicType.Short;
                case SyntaxKind.CSngKeyword: return IntrinsicType.Single;
                case SyntaxKind.CStrKeyword: return IntrinsicType.String;
                case SyntaxKind.CUIntKeyword: return IntrinsicType.UInteger;
                case SyntaxKind.CULngKeyword: return IntrinsicType.ULong;
                case SyntaxKind.CUShortKeyword: return IntrinsicType.UShort;
                default: return IntrinsicType.Object;
            }
        }

        #endregion

        #region Types and names

        /// <summary>A type; "T?" becomes T (the model has no nullable type); null for tuple types.</summary>
        public TypeName ConvertType(TypeSyntax type)
        {
            if (type == null)
                return null;
            switch (type)
            {
                case PredefinedTypeSyntax predefined:
                    return Enum.TryParse(predefined.Keyword.ValueText, true, out IntrinsicType intrinsic) && char.IsLetter(predefined.Keyword.ValueText[0])
                        ? new IntrinsicTypeName(intrinsic, SpanOf(type))
                        : new NamedTypeName(SimpleName(predefined.Keyword), SpanOf(type));
                case GenericNameSyntax generic:
                    var typeArguments = TypeArguments(generic.TypeArgumentList);
                    return typeArguments == null ? null : new ConstructedTypeName(SimpleName(generic.Identifier), typeArguments, SpanOf(type));
                case QualifiedNameSyntax qualified when qualified.Right is GenericNameSyntax generic:
                    var qualifiedArguments = TypeArguments(generic.TypeArgumentList);
                    var qualifiedName = new QualifiedName(ConvertName(qualified.Left), RequiredLoc(qualified.DotToken), SimpleName(generic.Identifier),
                        SpanOf(qualified.GetFirstToken(), generic.Identifier));
                    return qualifiedArguments == null ? null : new ConstructedTypeName(qualifiedName, qualifiedArguments, SpanOf(type));
                case NameSyntax name:
                    return new NamedTypeName(ConvertName(name), SpanOf(type));
                case ArrayTypeSyntax array:
                    var element = ConvertType(array.ElementType);
                    return element == null ? null : ArrayType(element, null, array.RankSpecifiers);
                case NullableTypeSyntax nullable:
                    return ConvertType(nullable.ElementType);
                default:
                    return null;
            }
        }

        /// <summary>
        /// An element type with bounds "(10, 20)" and/or rank specifiers "()(,)": one ArrayTypeName per parentheses,
        /// the first parentheses innermost so that visiting ElementTypeName, then Arguments, follows the source order.
        /// The element type is null for a declared name's bounds ("a(10)").
        /// </summary>
        public ArrayTypeName ArrayType(TypeName elementType, ArgumentListSyntax bounds, SyntaxList<ArrayRankSpecifierSyntax> ranks)
        {
            var result = elementType;
            void Wrap(ArgumentCollection arguments, SyntaxNode parentheses)
            {
                var start = result != null ? result.Span.Start : ToLocation(parentheses.SpanStart);
                result = new ArrayTypeName(result, arguments, new Span(start, ToLocation(parentheses.Span.End)));
            }
            if (bounds != null)
                Wrap(Arguments(bounds, dimensions: true), bounds);
            foreach (var rank in ranks)
                Wrap(RankArguments(rank), rank);
            return result as ArrayTypeName;
        }

        /// <summary>"(,)" as one EmptyArgument per dimension.</summary>
        ArgumentCollection RankArguments(ArrayRankSpecifierSyntax rank)
        {
            var items = new List<ArgumentBase> { new EmptyArgument(EmptySpanAt(rank.OpenParenToken.Span.End)) };
            items.AddRange(rank.CommaTokens.Select(comma => new EmptyArgument(EmptySpanAt(comma.Span.End))));
            return new ArgumentCollection(items, Locs(rank.CommaTokens), Loc(rank.CloseParenToken), SpanOf(rank));
        }

        public Name ConvertName(NameSyntax name)
        {
            switch (name)
            {
                case null:
                    return null;
                case QualifiedNameSyntax qualified:
                    return new QualifiedName(ConvertName(qualified.Left), RequiredLoc(qualified.DotToken), SimpleName(qualified.Right.Identifier), SpanOf(name));
                case GlobalNameSyntax global:
                    return SpecialNameOf(global.GlobalKeyword);
                case SimpleNameSyntax simple:
                    // The "(Of ...)" of a generic name inside a qualified name has no place in the model: dropped.
                    return SimpleName(simple.Identifier);
                default:
                    return null;
            }
        }

        /// <summary>An identifier (or keyword used as a name): "[Name]" sets Escaped, a trailing "$ % &amp; ! # @" the TypeCharacter.</summary>
        public SimpleName SimpleName(SyntaxToken identifier)
        {
            var text = identifier.Text ?? "";
            bool escaped = identifier.IsKind(SyntaxKind.IdentifierToken) && identifier.IsBracketed();
            var (typeCharacter, suffix) = identifier.IsKind(SyntaxKind.IdentifierToken) ? TypeCharacterOf(identifier) : (TypeCharacter.None, 0);
            text = text.Substring(0, Math.Max(0, text.Length - suffix));
            if (escaped && text.Length >= 2)
                text = text.Substring(1, text.Length - 2);
            return new SimpleName(text, typeCharacter, escaped, SpanOf(identifier));
        }

        #endregion

        #region Arguments, modifiers, declarators

        public ArgumentCollection Arguments(ArgumentListSyntax list) => Arguments(list, dimensions: false);

        /// <summary>The arguments; omitted ones are EmptyArguments placed right after the '(' or ',' before them.
        /// With dimensions, an empty "()" (array bounds) holds one EmptyArgument.</summary>
        ArgumentCollection Arguments(ArgumentListSyntax list, bool dimensions)
        {
            if (list == null)
                return null;
            var items = new List<ArgumentBase>();
            foreach (var argument in list.Arguments)
            {
                var span = SpanOf(argument);
                switch (argument)
                {
                    case SimpleArgumentSyntax simple:
                        var named = simple.NameColonEquals;
                        items.Add(new Argument(named == null ? null : SimpleName(named.Name.Identifier), named == null ? new Location() : Loc(named.ColonEqualsToken),
                            ConvertExpression(simple.Expression), span));
                        break;
                    case RangeArgumentSyntax range:
                        // "0 To 10" in array bounds: the To operator.
                        var lower = ConvertExpression(range.LowerBound);
                        var upper = ConvertExpression(range.UpperBound);
                        items.Add(new Argument(null, new Location(),
                            lower == null || upper == null ? null : new BinaryOperatorExpression(lower, OperatorType.To, RequiredLoc(range.ToKeyword), upper, span), span));
                        break;
                    default:
                        items.Add(new EmptyArgument(EmptySpanAt(argument.GetFirstToken(includeZeroWidth: true).GetPreviousToken().Span.End)));
                        break;
                }
            }
            if (dimensions && items.Count == 0)
                items.Add(new EmptyArgument(EmptySpanAt(list.OpenParenToken.Span.End)));
            return new ArgumentCollection(items, CommaLocs(list.Arguments), Loc(list.CloseParenToken), SpanOf(list));
        }

        /// <summary>The modifier keywords; null when there is none.</summary>
        public ModifierCollection Modifiers(SyntaxTokenList modifiers)
        {
            var items = new List<Modifier>();
            foreach (var token in modifiers)
                if (token.ValueText.Length > 0 && char.IsLetter(token.ValueText[0]) && Enum.TryParse(token.ValueText, true, out ModifierTypes type))
                    items.Add(new Modifier(type, SpanOf(token)));
            return items.Count == 0 ? null : new ModifierCollection(items, new Span(items[0].Span.Start, items[items.Count - 1].Span.Finish));
        }

        public VariableDeclaratorCollection Declarators(SeparatedSyntaxList<VariableDeclaratorSyntax> declarators)
        {
            if (declarators.Count == 0)
                return null;
            return new VariableDeclaratorCollection(declarators.Select(Declarator).ToList(), CommaLocs(declarators), SpanOf(declarators.First(), declarators.Last()));
        }

        /// <summary>"a, b(3) As New T(args) = value".</summary>
        public VariableDeclarator Declarator(VariableDeclaratorSyntax declarator)
        {
            var names = new VariableNameCollection(declarator.Names.Select(VariableName).ToList(), CommaLocs(declarator.Names),
                declarator.Names.Count == 0 ? EmptySpanAt(declarator.SpanStart) : SpanOf(declarator.Names.First(), declarator.Names.Last()));
            Location asLocation = new Location(), newLocation = new Location();
            TypeName type = null;
            ArgumentCollection arguments = null;
            switch (declarator.AsClause)
            {
                case SimpleAsClauseSyntax simple:
                    type = ConvertType(simple.Type);
                    break;
                case AsNewClauseSyntax asNew when asNew.NewExpression is ObjectCreationExpressionSyntax creation:
                    // "With {...}" / "From {...}" initializers have no node: left out.
                    type = ConvertType(creation.Type);
                    newLocation = Loc(creation.NewKeyword);
                    arguments = Arguments(creation.ArgumentList);
                    break;
            }
            if (type != null)
                asLocation = RequiredLoc(declarator.AsClause.AsKeyword);
            else
                (newLocation, arguments) = (new Location(), null);
            var initializer = Initializer(declarator.Initializer?.Value);
            var equalsLocation = initializer == null ? new Location() : RequiredLoc(declarator.Initializer.EqualsToken);
            return new VariableDeclarator(names, asLocation, newLocation, type, arguments, equalsLocation, initializer, SpanOf(declarator));
        }

        /// <summary>A declared name with its bounds ("x(10)", "y()"); the "?" of "x?" has no place in the model and is dropped.</summary>
        public VariableName VariableName(ModifiedIdentifierSyntax identifier)
        {
            return new VariableName(SimpleName(identifier.Identifier), ArrayType(null, identifier.ArrayBounds, identifier.ArrayRankSpecifiers), SpanOf(identifier));
        }

        #endregion
    }
}
