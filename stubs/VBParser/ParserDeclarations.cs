// Stand-in for the VBParser library, written from this project's callers; parsing goes through Roslyn.
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace VBParser
{
    internal partial class RoslynConverter
    {
        /// <summary>A member of a file, namespace or type; null for a construct the model has no node for.</summary>
        public Declaration ConvertDeclaration(StatementSyntax member)
        {
            var span = SpanOf(member);
            switch (member)
            {
                case OptionStatementSyntax o:
                    return ConvertOption(o);
                case ImportsStatementSyntax i:
                {
                    var clauses = i.ImportsClauses.OfType<SimpleImportsClauseSyntax>().ToList();
                    var imports = clauses.Select(c => c.Alias == null
                        ? (Import)new NameImport(ConvertType(c.Name), SpanOf(c))
                        : new AliasImport(SimpleName(c.Alias.Identifier), RequiredLoc(c.Alias.EqualsToken), ConvertType(c.Name), SpanOf(c))).ToList();
                    if (imports.Count == 0)
                        return null;
                    return new ImportsDeclaration(new ImportCollection(imports, KeptCommas(i.ImportsClauses, k => i.ImportsClauses[k] is SimpleImportsClauseSyntax), SpanOf(clauses[0], clauses.Last())), span, TrailingComments(i));
                }
                case AttributesStatementSyntax a:
                    return new AttributeDeclaration(Attributes(a.AttributeLists), span, TrailingComments(a));
                case NamespaceBlockSyntax n:
                    return new NamespaceDeclaration(null, null, RequiredLoc(n.NamespaceStatement.NamespaceKeyword), ConvertName(n.NamespaceStatement.Name),
                        Members(n.NamespaceStatement, n.Members, n.EndNamespaceStatement), EndOf(n.EndNamespaceStatement), span, TrailingComments(n.NamespaceStatement));
                case TypeBlockSyntax t:
                    return ConvertTypeBlock(t);
                case EnumBlockSyntax e:
                {
                    var s = e.EnumStatement;
                    var asClause = s.UnderlyingType as SimpleAsClauseSyntax;
                    var elementType = asClause == null ? null : ConvertType(asClause.Type);
                    return new EnumDeclaration(Attributes(s.AttributeLists), Modifiers(s.Modifiers), RequiredLoc(s.EnumKeyword), SimpleName(s.Identifier),
                        elementType == null ? new Location() : RequiredLoc(asClause.AsKeyword), elementType,
                        Members(s, e.Members, e.EndEnumStatement), EndOf(e.EndEnumStatement), span, TrailingComments(s));
                }
                case EnumMemberDeclarationSyntax v:
                {
                    var value = v.Initializer == null ? null : ConvertExpression(v.Initializer.Value);
                    return new EnumValueDeclaration(Attributes(v.AttributeLists), null, SimpleName(v.Identifier),
                        value == null ? new Location() : RequiredLoc(v.Initializer.EqualsToken), value, span, TrailingComments(v));
                }
                case InheritsStatementSyntax inherits:
                    return new InheritsDeclaration(TypeNames(inherits.Types), span, TrailingComments(inherits));
                case ImplementsStatementSyntax implements:
                    return new ImplementsDeclaration(TypeNames(implements.Types), span, TrailingComments(implements));
                case FieldDeclarationSyntax f:
                    return new VariableListDeclaration(Attributes(f.AttributeLists), Modifiers(f.Modifiers), Declarators(f.Declarators), span, TrailingComments(f));
                case MethodBlockBaseSyntax m when !(m is AccessorBlockSyntax):
                    return ConvertMethod(m.BlockStatement, Body(m.BlockStatement, m.Statements, m.EndBlockStatement), EndOf(m.EndBlockStatement), span);
                case MethodStatementSyntax _:
                case SubNewStatementSyntax _:
                case OperatorStatementSyntax _:
                    return ConvertMethod((MethodBaseSyntax)member, null, null, span);
                case DeclareStatementSyntax d:
                    return ConvertDeclare(d);
                case DelegateStatementSyntax d:
                {
                    var (asLocation, resultAttributes, resultType) = AsClauseOf(d.AsClause, AfterSignature(d.Identifier, d.ParameterList, d.TypeParameterList));
                    if (d.IsKind(SyntaxKind.DelegateSubStatement))
                        return new DelegateSubDeclaration(Attributes(d.AttributeLists), Modifiers(d.Modifiers), RequiredLoc(d.DelegateKeyword), RequiredLoc(d.SubOrFunctionKeyword),
                            SimpleName(d.Identifier), TypeParameters(d.TypeParameterList), Parameters(d.ParameterList), span, TrailingComments(d));
                    return new DelegateFunctionDeclaration(Attributes(d.AttributeLists), Modifiers(d.Modifiers), RequiredLoc(d.DelegateKeyword), RequiredLoc(d.SubOrFunctionKeyword),
                        SimpleName(d.Identifier), TypeParameters(d.TypeParameterList), Parameters(d.ParameterList), asLocation, resultAttributes, resultType, span, TrailingComments(d));
                }
                case EventStatementSyntax ev:
                {
                    // A Custom Event without its block (malformed) is kept as a plain event.
                    var (asLocation, resultAttributes, resultType) = AsClauseOf(ev.AsClause, -1);
                    return new EventDeclaration(Attributes(ev.AttributeLists), Modifiers(ev.Modifiers), RequiredLoc(ev.EventKeyword), SimpleName(ev.Identifier),
                        Parameters(ev.ParameterList), asLocation, resultAttributes, resultType, ImplementsList(ev.ImplementsClause), span, TrailingComments(ev));
                }
                case EventBlockSyntax eb:
                {
                    var ev = eb.EventStatement;
                    var (asLocation, _, resultType) = AsClauseOf(ev.AsClause, -1);
                    return new CustomEventDeclaration(Attributes(ev.AttributeLists), Modifiers(ev.Modifiers), RequiredLoc(ev.CustomKeyword), RequiredLoc(ev.EventKeyword),
                        SimpleName(ev.Identifier), asLocation, resultType, ImplementsList(ev.ImplementsClause),
                        Members(ev, eb.Accessors, eb.EndEventStatement), EndOf(eb.EndEventStatement), span, TrailingComments(ev));
                }
                case PropertyStatementSyntax p:
                    return ConvertProperty(p, null, null, span);
                case PropertyBlockSyntax pb:
                    return ConvertProperty(pb.PropertyStatement, Members(pb.PropertyStatement, pb.Accessors, pb.EndPropertyStatement), EndOf(pb.EndPropertyStatement), span);
                case AccessorBlockSyntax ab:
                    return ConvertAccessor(ab);
                case EndBlockStatementSyntax end:
                    return EndOf(end);
                case EmptyStatementSyntax empty:
                {
                    var comments = TrailingComments(empty);
                    return comments.Count == 0 ? null : new EmptyDeclaration(span, comments);
                }
                default:
                    return null;
            }
        }

        Declaration ConvertOption(OptionStatementSyntax o)
        {
            // Option Infer (and anything malformed) has no OptionType.
            string name = SyntaxFacts.GetText(o.NameKeyword.Kind()), value = o.ValueKeyword.IsKind(SyntaxKind.None) ? "" : SyntaxFacts.GetText(o.ValueKeyword.Kind());
            if (o.NameKeyword.IsMissing || o.ValueKeyword.IsMissing || !System.Enum.TryParse(name + value, out OptionType type))
                return null;
            return new OptionDeclaration(type, Loc(o.NameKeyword), Loc(o.ValueKeyword), SpanOf(o), TrailingComments(o));
        }

        Declaration ConvertTypeBlock(TypeBlockSyntax t)
        {
            var s = t.BlockStatement;
            var members = t.Inherits.Cast<StatementSyntax>().Concat(t.Implements).Concat(t.Members).OrderBy(m => m.SpanStart);
            var (attributes, modifiers, keyword, name) = (Attributes(s.AttributeLists), Modifiers(s.Modifiers), RequiredLoc(s.DeclarationKeyword), SimpleName(s.Identifier));
            var (declarations, end, span, comments) = (Members(s, members, t.EndBlockStatement), EndOf(t.EndBlockStatement), SpanOf(t), TrailingComments(s));
            switch (t)
            {
                case ModuleBlockSyntax _:
                    return new ModuleDeclaration(attributes, modifiers, keyword, name, declarations, end, span, comments);
                case ClassBlockSyntax _:
                    return new ClassDeclaration(attributes, modifiers, keyword, name, TypeParameters(s.TypeParameterList), declarations, end, span, comments);
                case StructureBlockSyntax _:
                    return new StructureDeclaration(attributes, modifiers, keyword, name, TypeParameters(s.TypeParameterList), declarations, end, span, comments);
                case InterfaceBlockSyntax _:
                    return new InterfaceDeclaration(attributes, modifiers, keyword, name, TypeParameters(s.TypeParameterList), declarations, end, span, comments);
                default:
                    return null;
            }
        }

        /// <summary>Sub, Function, Sub New and Operator, with a body (statements and end) or without (bare statement).</summary>
        Declaration ConvertMethod(MethodBaseSyntax header, StatementCollection statements, EndBlockDeclaration end, Span span)
        {
            var (attributes, modifiers, parameters, comments) = (Attributes(header.AttributeLists), Modifiers(header.Modifiers), Parameters(header.ParameterList), TrailingComments(header));
            switch (header)
            {
                case SubNewStatementSyntax c:
                    return new ConstructorDeclaration(attributes, modifiers, RequiredLoc(c.SubKeyword), new SimpleName("New", TypeCharacter.None, false, SpanOf(c.NewKeyword)),
                        parameters, statements, end, span, comments);
                case OperatorStatementSyntax o:
                {
                    var token = o.OperatorToken;
                    var (asLocation, resultAttributes, resultType) = AsClauseOf(o.AsClause, (o.ParameterList?.Span ?? token.Span).End);
                    var text = SyntaxFacts.GetText(token.Kind());
                    return new OperatorDeclaration(attributes, modifiers, RequiredLoc(o.OperatorKeyword), new SimpleName(text == "" ? token.Text : text, TypeCharacter.None, false, SpanOf(token)),
                        new Token(OperatorTokenType(token.Kind()), SpanOf(token)), parameters, asLocation, resultAttributes, resultType, statements, end, span, comments);
                }
                case MethodStatementSyntax m:
                {
                    var (keyword, name, typeParameters) = (RequiredLoc(m.SubOrFunctionKeyword), SimpleName(m.Identifier), TypeParameters(m.TypeParameterList));
                    var (implementsList, handlesList) = (ImplementsList(m.ImplementsClause), HandlesList(m.HandlesClause));
                    if (m.IsKind(SyntaxKind.SubStatement))
                        return new SubDeclaration(attributes, modifiers, keyword, name, typeParameters, parameters, implementsList, handlesList, statements, end, span, comments);
                    var (asLocation, resultAttributes, resultType) = AsClauseOf(m.AsClause, -1);
                    return new FunctionDeclaration(attributes, modifiers, keyword, name, typeParameters, parameters, asLocation, resultAttributes, resultType,
                        implementsList, handlesList, statements, end, span, comments);
                }
                default:
                    return null;
            }
        }

        static TokenType OperatorTokenType(SyntaxKind kind)
        {
            switch (kind)
            {
                case SyntaxKind.PlusToken: return TokenType.Plus;
                case SyntaxKind.MinusToken: return TokenType.Minus;
                case SyntaxKind.AsteriskToken: return TokenType.Asterisk;
                case SyntaxKind.SlashToken: return TokenType.Slash;
                case SyntaxKind.BackslashToken: return TokenType.Backslash;
                case SyntaxKind.ModKeyword: return TokenType.Mod;
                case SyntaxKind.CaretToken: return TokenType.Caret;
                case SyntaxKind.AmpersandToken: return TokenType.Ampersand;
                case SyntaxKind.EqualsToken: return TokenType.Equal;
                case SyntaxKind.LessThanGreaterThanToken: return TokenType.NotEqual;
                case SyntaxKind.LessThanToken: return TokenType.OpenAngle;
                case SyntaxKind.GreaterThanToken: return TokenType.CloseAngle;
                case SyntaxKind.LessThanEqualsToken: return TokenType.SmallerEqual;
                case SyntaxKind.GreaterThanEqualsToken: return TokenType.CloseAngleEqual;
                case SyntaxKind.LessThanLessThanToken: return TokenType.OpenAngleOpenAngle;
                case SyntaxKind.GreaterThanGreaterThanToken: return TokenType.CloseAngleCloseAngle;
                case SyntaxKind.AndKeyword: return TokenType.And;
                case SyntaxKind.OrKeyword: return TokenType.Or;
                case SyntaxKind.XorKeyword: return TokenType.Xor;
                case SyntaxKind.NotKeyword: return TokenType.Not;
                case SyntaxKind.LikeKeyword: return TokenType.Like;
                default: return TokenType.LexicalError; // CType, IsTrue, IsFalse: TokenType has no value for them.
            }
        }

        Declaration ConvertDeclare(DeclareStatementSyntax d)
        {
            var charsetKind = d.CharsetKeyword.Kind();
            var charset = charsetKind == SyntaxKind.AnsiKeyword ? Charset.Ansi : charsetKind == SyntaxKind.UnicodeKeyword ? Charset.Unicode
                : charsetKind == SyntaxKind.AutoKeyword ? Charset.Auto : Charset.None;
            var lib = d.LibraryName == null ? null : ConvertExpression(d.LibraryName) as StringLiteralExpression;
            var alias = d.AliasName == null ? null : ConvertExpression(d.AliasName) as StringLiteralExpression;
            var (attributes, modifiers, keyword, charsetLocation, subOrFunction) = (Attributes(d.AttributeLists), Modifiers(d.Modifiers), RequiredLoc(d.DeclareKeyword),
                charset == Charset.None ? new Location() : Loc(d.CharsetKeyword), RequiredLoc(d.SubOrFunctionKeyword));
            var (name, libLocation, aliasLocation, parameters) = (SimpleName(d.Identifier), lib == null ? new Location() : Loc(d.LibKeyword), alias == null ? new Location() : Loc(d.AliasKeyword), Parameters(d.ParameterList));
            if (d.IsKind(SyntaxKind.DeclareSubStatement))
                return new ExternalSubDeclaration(attributes, modifiers, keyword, charsetLocation, charset, subOrFunction, name, libLocation, lib, aliasLocation, alias,
                    parameters, SpanOf(d), TrailingComments(d));
            var (asLocation, resultAttributes, resultType) = AsClauseOf(d.AsClause, -1);
            return new ExternalFunctionDeclaration(attributes, modifiers, keyword, charsetLocation, charset, subOrFunction, name, libLocation, lib, aliasLocation, alias,
                parameters, asLocation, resultAttributes, resultType, SpanOf(d), TrailingComments(d));
        }

        Declaration ConvertProperty(PropertyStatementSyntax p, DeclarationCollection accessors, EndBlockDeclaration end, Span span)
        {
            // "As New T(...)" keeps only T, and an auto-property's "= value" is dropped: the model has no place for them.
            var (asLocation, resultAttributes, resultType) = AsClauseOf(p.AsClause, AfterSignature(p.Identifier, p.ParameterList, null));
            return new PropertyDeclaration(Attributes(p.AttributeLists), Modifiers(p.Modifiers), RequiredLoc(p.PropertyKeyword), SimpleName(p.Identifier), Parameters(p.ParameterList),
                asLocation, resultAttributes, resultType, ImplementsList(p.ImplementsClause), accessors, end, span, TrailingComments(p));
        }

        Declaration ConvertAccessor(AccessorBlockSyntax a)
        {
            var s = a.AccessorStatement;
            var (attributes, modifiers, statements, end, comments) = (Attributes(s.AttributeLists), Modifiers(s.Modifiers),
                Body(s, a.Statements, a.EndBlockStatement), EndOf(a.EndBlockStatement), TrailingComments(s));
            // Event accessors start on their keyword, after any attributes.
            var eventSpan = SpanOf(TextSpan.FromBounds(s.AccessorKeyword.SpanStart, a.Span.End));
            switch (a.Kind())
            {
                case SyntaxKind.GetAccessorBlock:
                    return new GetAccessorDeclaration(attributes, modifiers, RequiredLoc(s.AccessorKeyword), statements, end, SpanOf(a), comments);
                case SyntaxKind.SetAccessorBlock:
                    return new SetAccessorDeclaration(attributes, modifiers, RequiredLoc(s.AccessorKeyword), Parameters(s.ParameterList), statements, end, SpanOf(a), comments);
                case SyntaxKind.AddHandlerAccessorBlock:
                    return new AddHandlerAccessorDeclaration(attributes, modifiers, Parameters(s.ParameterList), statements, end, eventSpan, comments);
                case SyntaxKind.RemoveHandlerAccessorBlock:
                    return new RemoveHandlerAccessorDeclaration(attributes, modifiers, Parameters(s.ParameterList), statements, end, eventSpan, comments);
                case SyntaxKind.RaiseEventAccessorBlock:
                    return new RaiseEventAccessorDeclaration(attributes, modifiers, Parameters(s.ParameterList), statements, end, eventSpan, comments);
                default:
                    return null;
            }
        }

        /// <summary>The members of a block; the ':' ending its header line ("Class C : Inherits B") go with them.</summary>
        DeclarationCollection Members(StatementSyntax header, IEnumerable<StatementSyntax> members, EndBlockStatementSyntax end)
        {
            var result = Declarations(members, end.EndKeyword);
            var colons = HeaderColons(header, result.ColonLocations);
            return colons == null ? result : new DeclarationCollection(result.ToList(), colons, new Span(colons[0], result.Span.Finish));
        }

        /// <summary>The statements of a body; the ':' ending its header line ("Sub F() : End Sub") go with them.</summary>
        StatementCollection Body(StatementSyntax header, SyntaxList<StatementSyntax> statements, EndBlockStatementSyntax end)
        {
            var result = Statements(statements, end.EndKeyword);
            var colons = HeaderColons(header, result.ColonLocations);
            return colons == null ? result : new StatementCollection(result.ToList(), colons, new Span(colons[0], result.Span.Finish));
        }

        /// <summary>The ':' after a header followed by the list's own; null when there is none. The list then starts on
        /// the first ':' (LR steps over each ':' from where it stands).</summary>
        List<Location> HeaderColons(StatementSyntax header, IEnumerable<Location> colons)
        {
            var found = header.GetLastToken().TrailingTrivia.Where(t => t.IsKind(SyntaxKind.ColonTrivia)).Select(t => ToLocation(t.SpanStart)).ToList();
            return found.Count == 0 ? null : found.Concat(colons).ToList();
        }

        /// <summary>"End X"; null when Roslyn made up a missing End.</summary>
        EndBlockDeclaration EndOf(EndBlockStatementSyntax end)
        {
            if (end == null || end.EndKeyword.IsMissing || end.BlockKeyword.IsMissing
                || !System.Enum.TryParse(SyntaxFacts.GetText(end.BlockKeyword.Kind()), true, out BlockType type))
                return null;
            return new EndBlockDeclaration(type, Loc(end.BlockKeyword), SpanOf(end), TrailingComments(end));
        }

        /// <summary>The end of a signature (name, type parameters, parameters).</summary>
        static int AfterSignature(SyntaxToken identifier, ParameterListSyntax parameters, TypeParameterListSyntax typeParameters)
            => parameters?.Span.End ?? typeParameters?.Span.End ?? identifier.Span.End;

        /// <summary>"As [attributes] Type". For a missing As that LR always reads, signatureEnd (>= 0) is where the signature
        /// ends: the stand-in sits 2 columns before it, so LR's 2-column step leaves its cursor there and the next token keeps its spacing.</summary>
        (Location, AttributeBlockCollection, TypeName) AsClauseOf(AsClauseSyntax clause, int signatureEnd)
        {
            TypeName type = null;
            AttributeBlockCollection attributes = null;
            if (clause is SimpleAsClauseSyntax simple)
                (type, attributes) = (ConvertType(simple.Type), Attributes(simple.AttributeLists));
            else if (clause is AsNewClauseSyntax asNew && asNew.NewExpression is ObjectCreationExpressionSyntax creation)
                (type, attributes) = (ConvertType(creation.Type), Attributes(creation.AttributeLists));
            if (type != null)
                return (RequiredLoc(clause.AsKeyword), attributes, type);
            return (signatureEnd >= 0 ? ToLocation(System.Math.Max(0, signatureEnd - 2)) : new Location(), null, null);
        }

        TypeNameCollection TypeNames(SeparatedSyntaxList<TypeSyntax> types)
        {
            var converted = types.Select(ConvertType).ToList();
            return new TypeNameCollection(converted.Where(t => t != null).ToList(), KeptCommas(types, i => converted[i] != null), SpanOf(types.First(), types.Last()));
        }

        /// <summary>For a list whose items the model cannot all hold: the comma after each kept item but the last one (comma i follows item i).</summary>
        List<Location> KeptCommas<T>(SeparatedSyntaxList<T> list, System.Func<int, bool> keep) where T : SyntaxNode
        {
            var kept = Enumerable.Range(0, list.Count).Where(keep).ToList();
            return kept.Take(kept.Count - 1).Select(i => Loc(list.GetSeparator(i))).ToList();
        }

        /// <summary>"Implements I.M, J.N"; the Span starts on the keyword.</summary>
        NameCollection ImplementsList(ImplementsClauseSyntax clause)
        {
            if (clause == null)
                return null;
            return new NameCollection(clause.InterfaceMembers.Select(n => ConvertName(n)).ToList(), Locs(clause.InterfaceMembers.GetSeparators()), SpanOf(clause));
        }

        /// <summary>"Handles x.E, MyBase.Load"; the Span starts on the keyword.</summary>
        NameCollection HandlesList(HandlesClauseSyntax clause)
        {
            if (clause == null)
                return null;
            Name Container(EventContainerSyntax container)
            {
                switch (container)
                {
                    case KeywordEventContainerSyntax k:
                        return SpecialNameOf(k.Keyword);
                    case WithEventsEventContainerSyntax w:
                        return SimpleName(w.Identifier);
                    case WithEventsPropertyEventContainerSyntax p:
                        return new QualifiedName(Container(p.WithEventsContainer), RequiredLoc(p.DotToken), SimpleName(p.Property.Identifier), SpanOf(p));
                    default:
                        return null;
                }
            }
            var names = clause.Events.Select(e => (Name)new QualifiedName(Container(e.EventContainer), RequiredLoc(e.DotToken), SimpleName(e.EventMember.Identifier), SpanOf(e))).ToList();
            return new NameCollection(names, Locs(clause.Events.GetSeparators()), SpanOf(clause));
        }

        public ParameterCollection Parameters(ParameterListSyntax list)
        {
            if (list == null)
                return null;
            var parameters = list.Parameters.Select(p =>
            {
                var (asLocation, _, type) = AsClauseOf(p.AsClause, -1);
                var initializer = Initializer(p.Default?.Value);
                return new Parameter(Attributes(p.AttributeLists), Modifiers(p.Modifiers), VariableName(p.Identifier), asLocation, type,
                    initializer == null ? new Location() : RequiredLoc(p.Default.EqualsToken), initializer, SpanOf(p));
            }).ToList();
            return new ParameterCollection(parameters, Locs(list.Parameters.GetSeparators()), Loc(list.CloseParenToken), SpanOf(list));
        }

        public TypeParameterCollection TypeParameters(TypeParameterListSyntax list)
        {
            if (list == null)
                return null;
            var typeParameters = list.Parameters.Select(p =>
            {
                TypeConstraintCollection constraints = null;
                if (p.TypeParameterConstraintClause is TypeParameterSingleConstraintClauseSyntax single)
                {
                    var constraint = Constraint(single.Constraint);
                    if (constraint != null)
                        constraints = new TypeConstraintCollection(new List<TypeConstraint> { constraint }, new List<Location>(), new Location(), SpanOf(single.Constraint));
                }
                else if (p.TypeParameterConstraintClause is TypeParameterMultipleConstraintClauseSyntax multiple)
                {
                    var converted = multiple.Constraints.Select(Constraint).ToList();
                    var items = converted.Where(c => c != null).ToList();
                    if (items.Count > 0)
                        constraints = new TypeConstraintCollection(items, KeptCommas(multiple.Constraints, i => converted[i] != null), Loc(multiple.CloseBraceToken),
                            SpanOf(TextSpan.FromBounds(multiple.OpenBraceToken.SpanStart, multiple.Span.End)));
                }
                var asKeyword = (p.TypeParameterConstraintClause as TypeParameterSingleConstraintClauseSyntax)?.AsKeyword
                    ?? (p.TypeParameterConstraintClause as TypeParameterMultipleConstraintClauseSyntax)?.AsKeyword ?? default;
                return new TypeParameter(SimpleName(p.Identifier), constraints == null ? new Location() : RequiredLoc(asKeyword), constraints, SpanOf(p));
            }).ToList();
            return new TypeParameterCollection(Loc(list.OfKeyword), typeParameters, Locs(list.Parameters.GetSeparators()), Loc(list.CloseParenToken), SpanOf(list));
        }

        /// <summary>New or a type; Class and Structure constraints have no node in the model.</summary>
        TypeConstraint Constraint(ConstraintSyntax constraint)
        {
            if (constraint.IsKind(SyntaxKind.NewConstraint))
                return new DefaultCtorTypeConstraint(SpanOf(constraint));
            var type = constraint is TypeConstraintSyntax t ? ConvertType(t.Type) : null;
            return type == null ? null : new AncestorTypeConstraint(type, SpanOf(constraint));
        }

        public AttributeBlockCollection Attributes(SyntaxList<AttributeListSyntax> lists)
        {
            if (lists.Count == 0)
                return null;
            var blocks = lists.Select(list =>
            {
                var attributes = list.Attributes.Where(a => a.Name is NameSyntax).Select(a =>
                {
                    var target = a.Target;
                    var type = target == null ? AttributeTypes.None : target.AttributeModifier.IsKind(SyntaxKind.ModuleKeyword) ? AttributeTypes.Module : AttributeTypes.Assembly;
                    return new Attribute(type, target == null ? new Location() : RequiredLoc(target.AttributeModifier), target == null ? new Location() : RequiredLoc(target.ColonToken),
                        ConvertName((NameSyntax)a.Name), Arguments(a.ArgumentList), SpanOf(a));
                }).ToList();
                return new AttributeCollection(attributes, KeptCommas(list.Attributes, i => list.Attributes[i].Name is NameSyntax), Loc(list.GreaterThanToken), SpanOf(list));
            }).ToList();
            return new AttributeBlockCollection(blocks, SpanOf(lists.First(), lists.Last()));
        }
    }
}
