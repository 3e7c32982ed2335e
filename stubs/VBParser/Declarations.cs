// Stand-in for the VBParser library, written from this project's callers; parsing goes through Roslyn.
using System.Collections.Generic;

namespace VBParser
{
    /// <summary>The root node: one parsed source file.</summary>
    public class File : Tree
    {
        public File(DeclarationCollection declarations, Span span) : base(TreeType.File, span)
        {
            Declarations = Adopt(declarations);
        }

        public DeclarationCollection Declarations { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>Base of every declaration; Comments holds the comments trailing its header line.</summary>
    public abstract class Declaration : Tree
    {
        protected Declaration(TreeType type, Span span, IList<Comment> comments) : base(type, span)
        {
            Comments = AdoptAll(comments);
        }

        public IList<Comment> Comments { get; }
    }

    /// <summary>A declaration that may start with attributes and modifiers.</summary>
    public abstract class ModifiedDeclaration : Declaration
    {
        protected ModifiedDeclaration(TreeType type, AttributeBlockCollection attributes, ModifierCollection modifiers, Span span, IList<Comment> comments)
            : base(type, span, comments)
        {
            Attributes = Adopt(attributes);
            Modifiers = Adopt(modifiers);
        }

        public AttributeBlockCollection Attributes { get; }
        public ModifierCollection Modifiers { get; }
    }

    /// <summary>A line holding only a comment (in Comments), or nothing.</summary>
    public class EmptyDeclaration : Declaration
    {
        public EmptyDeclaration(Span span, IList<Comment> comments) : base(TreeType.EmptyDeclaration, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"End X" (or "#End Region", "#End If"); EndArgumentLocation is on the block keyword X.</summary>
    public class EndBlockDeclaration : Declaration
    {
        public EndBlockDeclaration(BlockType endType, Location endArgumentLocation, Span span, IList<Comment> comments)
            : base(TreeType.EndBlockDeclaration, span, comments)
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

    /// <summary>"Option Explicit|Strict|Compare [On|Off|Binary|Text]"; OptionType names the form.</summary>
    public class OptionDeclaration : Declaration
    {
        public OptionDeclaration(OptionType optionType, Location optionTypeLocation, Location optionArgumentLocation, Span span, IList<Comment> comments)
            : base(TreeType.OptionDeclaration, span, comments)
        {
            OptionType = optionType;
            OptionTypeLocation = optionTypeLocation;
            OptionArgumentLocation = optionArgumentLocation;
        }

        public OptionType OptionType { get; }
        public Location OptionTypeLocation { get; }
        public Location OptionArgumentLocation { get; }
        public Location RelativeOptionTypeLocation { get; set; }
        public Location RelativeOptionArgumentLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class ImportsDeclaration : Declaration
    {
        public ImportsDeclaration(ImportCollection importMembers, Span span, IList<Comment> comments)
            : base(TreeType.ImportsDeclaration, span, comments)
        {
            ImportMembers = Adopt(importMembers);
        }

        public ImportCollection ImportMembers { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>A file-level attribute line such as "&lt;Assembly: X&gt;".</summary>
    public class AttributeDeclaration : Declaration
    {
        public AttributeDeclaration(AttributeBlockCollection attributes, Span span, IList<Comment> comments)
            : base(TreeType.AttributeDeclaration, span, comments)
        {
            Attributes = Adopt(attributes);
        }

        public AttributeBlockCollection Attributes { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class InheritsDeclaration : Declaration
    {
        public InheritsDeclaration(TypeNameCollection inheritedTypes, Span span, IList<Comment> comments)
            : base(TreeType.InheritsDeclaration, span, comments)
        {
            InheritedTypes = Adopt(inheritedTypes);
        }

        public TypeNameCollection InheritedTypes { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class ImplementsDeclaration : Declaration
    {
        public ImplementsDeclaration(TypeNameCollection implementedTypes, Span span, IList<Comment> comments)
            : base(TreeType.ImplementsDeclaration, span, comments)
        {
            ImplementedTypes = Adopt(implementedTypes);
        }

        public TypeNameCollection ImplementedTypes { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"#Region "text"" ... "#End Region"; Span.Start is on '#', RegionLocation on "Region".</summary>
    public class RegionStatement : Declaration
    {
        public RegionStatement(Location regionLocation, StringLiteralExpression description, DeclarationCollection declarations, EndBlockDeclaration endDeclaration, Span span, IList<Comment> comments)
            : base(TreeType.RegionStatement, span, comments)
        {
            RegionLocation = regionLocation;
            Description = Adopt(description);
            Declarations = Adopt(declarations);
            EndDeclaration = Adopt(endDeclaration);
        }

        public Location RegionLocation { get; }
        public Location RelativeRegionLocation { get; set; }
        public StringLiteralExpression Description { get; }
        public DeclarationCollection Declarations { get; }
        public EndBlockDeclaration EndDeclaration { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class NamespaceDeclaration : ModifiedDeclaration
    {
        public NamespaceDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, Location namespaceLocation, Name name, DeclarationCollection declarations, EndBlockDeclaration endDeclaration, Span span, IList<Comment> comments)
            : base(TreeType.NamespaceDeclaration, attributes, modifiers, span, comments)
        {
            NamespaceLocation = namespaceLocation;
            Name = Adopt(name);
            Declarations = Adopt(declarations);
            EndDeclaration = Adopt(endDeclaration);
        }

        public Location NamespaceLocation { get; }
        public Location RelativeNamespaceLocation { get; set; }
        public Name Name { get; }
        public DeclarationCollection Declarations { get; }
        public EndBlockDeclaration EndDeclaration { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>Module, Enum, Class, Structure, Interface. KeywordLocation is on the block keyword.
    /// Declarations and EndDeclaration are declared by each subclass so children stay in source order.</summary>
    public abstract class BlockDeclaration : ModifiedDeclaration
    {
        protected BlockDeclaration(TreeType type, AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, SimpleName name, Span span, IList<Comment> comments)
            : base(type, attributes, modifiers, span, comments)
        {
            KeywordLocation = keywordLocation;
            Name = Adopt(name);
        }

        public Location KeywordLocation { get; }
        public Location RelativeKeywordLocation { get; set; }
        public SimpleName Name { get; }
        public abstract DeclarationCollection Declarations { get; }
        public abstract EndBlockDeclaration EndDeclaration { get; }
    }

    public class ModuleDeclaration : BlockDeclaration
    {
        public ModuleDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, SimpleName name, DeclarationCollection declarations, EndBlockDeclaration endDeclaration, Span span, IList<Comment> comments)
            : base(TreeType.ModuleDeclaration, attributes, modifiers, keywordLocation, name, span, comments)
        {
            Declarations = Adopt(declarations);
            EndDeclaration = Adopt(endDeclaration);
        }

        public override DeclarationCollection Declarations { get; }
        public override EndBlockDeclaration EndDeclaration { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Enum Name [As ElementType]"; Declarations holds EnumValueDeclarations.</summary>
    public class EnumDeclaration : BlockDeclaration
    {
        public EnumDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, SimpleName name, Location asLocation, TypeName elementType, DeclarationCollection declarations, EndBlockDeclaration endDeclaration, Span span, IList<Comment> comments)
            : base(TreeType.EnumDeclaration, attributes, modifiers, keywordLocation, name, span, comments)
        {
            AsLocation = asLocation;
            ElementType = Adopt(elementType);
            Declarations = Adopt(declarations);
            EndDeclaration = Adopt(endDeclaration);
        }

        public Location AsLocation { get; }
        public Location RelativeAsLocation { get; set; }
        public TypeName ElementType { get; }
        public override DeclarationCollection Declarations { get; }
        public override EndBlockDeclaration EndDeclaration { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class EnumValueDeclaration : ModifiedDeclaration
    {
        public EnumValueDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, SimpleName name, Location equalsLocation, Expression expression, Span span, IList<Comment> comments)
            : base(TreeType.EnumValueDeclaration, attributes, modifiers, span, comments)
        {
            Name = Adopt(name);
            EqualsLocation = equalsLocation;
            Expression = Adopt(expression);
        }

        public SimpleName Name { get; }
        public Location EqualsLocation { get; }
        public Location RelativeEqualsLocation { get; set; }
        public Expression Expression { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>Class, Structure or Interface: a block that may have "(Of ...)" type parameters.</summary>
    public abstract class GenericBlockDeclaration : BlockDeclaration
    {
        protected GenericBlockDeclaration(TreeType type, AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, SimpleName name, TypeParameterCollection typeParameters, DeclarationCollection declarations, EndBlockDeclaration endDeclaration, Span span, IList<Comment> comments)
            : base(type, attributes, modifiers, keywordLocation, name, span, comments)
        {
            TypeParameters = Adopt(typeParameters);
            Declarations = Adopt(declarations);
            EndDeclaration = Adopt(endDeclaration);
        }

        public TypeParameterCollection TypeParameters { get; }
        public override DeclarationCollection Declarations { get; }
        public override EndBlockDeclaration EndDeclaration { get; }
    }

    public class ClassDeclaration : GenericBlockDeclaration
    {
        public ClassDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, SimpleName name, TypeParameterCollection typeParameters, DeclarationCollection declarations, EndBlockDeclaration endDeclaration, Span span, IList<Comment> comments)
            : base(TreeType.ClassDeclaration, attributes, modifiers, keywordLocation, name, typeParameters, declarations, endDeclaration, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class StructureDeclaration : GenericBlockDeclaration
    {
        public StructureDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, SimpleName name, TypeParameterCollection typeParameters, DeclarationCollection declarations, EndBlockDeclaration endDeclaration, Span span, IList<Comment> comments)
            : base(TreeType.StructureDeclaration, attributes, modifiers, keywordLocation, name, typeParameters, declarations, endDeclaration, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class InterfaceDeclaration : GenericBlockDeclaration
    {
        public InterfaceDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, SimpleName name, TypeParameterCollection typeParameters, DeclarationCollection declarations, EndBlockDeclaration endDeclaration, Span span, IList<Comment> comments)
            : base(TreeType.InterfaceDeclaration, attributes, modifiers, keywordLocation, name, typeParameters, declarations, endDeclaration, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>A member with a signature: methods, Declare, Delegate, Event, Property.
    /// KeywordLocation is on its keyword (Sub, Function, Operator, Declare, Delegate, Event, Property).
    /// The children after Name are declared by each subclass so they stay in source order; a kind
    /// that cannot have one returns null.</summary>
    public abstract class SignatureDeclaration : ModifiedDeclaration
    {
        protected SignatureDeclaration(TreeType type, AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, SimpleName name, Location asLocation, Span span, IList<Comment> comments)
            : base(type, attributes, modifiers, span, comments)
        {
            KeywordLocation = keywordLocation;
            Name = Adopt(name);
            AsLocation = asLocation;
        }

        public Location KeywordLocation { get; }
        public Location RelativeKeywordLocation { get; set; }
        public SimpleName Name { get; }
        public abstract TypeParameterCollection TypeParameters { get; }
        public abstract ParameterCollection Parameters { get; }
        public Location AsLocation { get; }
        public Location RelativeAsLocation { get; set; }
        public abstract AttributeBlockCollection ResultTypeAttributes { get; }
        public abstract TypeName ResultType { get; }
    }

    /// <summary>Sub, Function, Sub New or Operator with a body.</summary>
    public abstract class MethodDeclaration : SignatureDeclaration
    {
        protected MethodDeclaration(TreeType type, AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, SimpleName name, TypeParameterCollection typeParameters, ParameterCollection parameters, Location asLocation, AttributeBlockCollection resultTypeAttributes, TypeName resultType, NameCollection implementsList, NameCollection handlesList, StatementCollection statements, EndBlockDeclaration endDeclaration, Span span, IList<Comment> comments)
            : base(type, attributes, modifiers, keywordLocation, name, asLocation, span, comments)
        {
            TypeParameters = Adopt(typeParameters);
            Parameters = Adopt(parameters);
            ResultTypeAttributes = Adopt(resultTypeAttributes);
            ResultType = Adopt(resultType);
            ImplementsList = Adopt(implementsList);
            HandlesList = Adopt(handlesList);
            Statements = Adopt(statements);
            EndDeclaration = Adopt(endDeclaration);
        }

        public override TypeParameterCollection TypeParameters { get; }
        public override ParameterCollection Parameters { get; }
        public override AttributeBlockCollection ResultTypeAttributes { get; }
        public override TypeName ResultType { get; }
        /// <summary>Span.Start is on the Implements keyword.</summary>
        public NameCollection ImplementsList { get; }
        /// <summary>Span.Start is on the Handles keyword.</summary>
        public NameCollection HandlesList { get; }
        public StatementCollection Statements { get; }
        public EndBlockDeclaration EndDeclaration { get; }
    }

    public class SubDeclaration : MethodDeclaration
    {
        public SubDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, SimpleName name, TypeParameterCollection typeParameters, ParameterCollection parameters, NameCollection implementsList, NameCollection handlesList, StatementCollection statements, EndBlockDeclaration endDeclaration, Span span, IList<Comment> comments)
            : base(TreeType.SubDeclaration, attributes, modifiers, keywordLocation, name, typeParameters, parameters, new Location(), null, null, implementsList, handlesList, statements, endDeclaration, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class FunctionDeclaration : MethodDeclaration
    {
        public FunctionDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, SimpleName name, TypeParameterCollection typeParameters, ParameterCollection parameters, Location asLocation, AttributeBlockCollection resultTypeAttributes, TypeName resultType, NameCollection implementsList, NameCollection handlesList, StatementCollection statements, EndBlockDeclaration endDeclaration, Span span, IList<Comment> comments)
            : base(TreeType.FunctionDeclaration, attributes, modifiers, keywordLocation, name, typeParameters, parameters, asLocation, resultTypeAttributes, resultType, implementsList, handlesList, statements, endDeclaration, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Sub New(...)": KeywordLocation is on "Sub", Name is the SimpleName "New".</summary>
    public class ConstructorDeclaration : MethodDeclaration
    {
        public ConstructorDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, SimpleName name, ParameterCollection parameters, StatementCollection statements, EndBlockDeclaration endDeclaration, Span span, IList<Comment> comments)
            : base(TreeType.ConstructorDeclaration, attributes, modifiers, keywordLocation, name, null, parameters, new Location(), null, null, null, null, statements, endDeclaration, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Operator +(...) As T". OperatorToken is the operator as written; Name names the
    /// member (the project builds scope paths from it) and is not a source token.</summary>
    public class OperatorDeclaration : MethodDeclaration
    {
        public OperatorDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, SimpleName name, Token operatorToken, ParameterCollection parameters, Location asLocation, AttributeBlockCollection resultTypeAttributes, TypeName resultType, StatementCollection statements, EndBlockDeclaration endDeclaration, Span span, IList<Comment> comments)
            : base(TreeType.OperatorDeclaration, attributes, modifiers, keywordLocation, name, null, parameters, asLocation, resultTypeAttributes, resultType, null, null, statements, endDeclaration, span, comments)
        {
            OperatorToken = operatorToken;
        }

        public Token OperatorToken { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Declare [Ansi|Unicode|Auto] Sub|Function Name Lib "x" [Alias "y"] (...) [As T]".
    /// KeywordLocation is on "Declare"; CharsetLocation is invalid when no charset is written.</summary>
    public abstract class ExternalDeclaration : SignatureDeclaration
    {
        protected ExternalDeclaration(TreeType type, AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, Location charsetLocation, Charset charset, Location subOrFunctionLocation, SimpleName name, Location libLocation, StringLiteralExpression libLiteral, Location aliasLocation, StringLiteralExpression aliasLiteral, ParameterCollection parameters, Location asLocation, AttributeBlockCollection resultTypeAttributes, TypeName resultType, Span span, IList<Comment> comments)
            : base(type, attributes, modifiers, keywordLocation, name, asLocation, span, comments)
        {
            CharsetLocation = charsetLocation;
            Charset = charset;
            SubOrFunctionLocation = subOrFunctionLocation;
            LibLocation = libLocation;
            LibLiteral = Adopt(libLiteral);
            AliasLocation = aliasLocation;
            AliasLiteral = Adopt(aliasLiteral);
            Parameters = Adopt(parameters);
            ResultTypeAttributes = Adopt(resultTypeAttributes);
            ResultType = Adopt(resultType);
        }

        public Location CharsetLocation { get; }
        public Location RelativeCharsetLocation { get; set; }
        public Charset Charset { get; }
        public Location SubOrFunctionLocation { get; }
        public Location RelativeSubOrFunctionLocation { get; set; }
        public Location LibLocation { get; }
        public Location RelativeLibLocation { get; set; }
        public StringLiteralExpression LibLiteral { get; }
        public Location AliasLocation { get; }
        public Location RelativeAliasLocation { get; set; }
        public StringLiteralExpression AliasLiteral { get; }
        public override TypeParameterCollection TypeParameters => null;
        public override ParameterCollection Parameters { get; }
        public override AttributeBlockCollection ResultTypeAttributes { get; }
        public override TypeName ResultType { get; }
    }

    public class ExternalSubDeclaration : ExternalDeclaration
    {
        public ExternalSubDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, Location charsetLocation, Charset charset, Location subOrFunctionLocation, SimpleName name, Location libLocation, StringLiteralExpression libLiteral, Location aliasLocation, StringLiteralExpression aliasLiteral, ParameterCollection parameters, Span span, IList<Comment> comments)
            : base(TreeType.ExternalSubDeclaration, attributes, modifiers, keywordLocation, charsetLocation, charset, subOrFunctionLocation, name, libLocation, libLiteral, aliasLocation, aliasLiteral, parameters, new Location(), null, null, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class ExternalFunctionDeclaration : ExternalDeclaration
    {
        public ExternalFunctionDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, Location charsetLocation, Charset charset, Location subOrFunctionLocation, SimpleName name, Location libLocation, StringLiteralExpression libLiteral, Location aliasLocation, StringLiteralExpression aliasLiteral, ParameterCollection parameters, Location asLocation, AttributeBlockCollection resultTypeAttributes, TypeName resultType, Span span, IList<Comment> comments)
            : base(TreeType.ExternalFunctionDeclaration, attributes, modifiers, keywordLocation, charsetLocation, charset, subOrFunctionLocation, name, libLocation, libLiteral, aliasLocation, aliasLiteral, parameters, asLocation, resultTypeAttributes, resultType, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Delegate Sub|Function Name[(Of ...)](...) [As T]"; KeywordLocation is on "Delegate".</summary>
    public abstract class DelegateDeclaration : SignatureDeclaration
    {
        protected DelegateDeclaration(TreeType type, AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, Location subOrFunctionLocation, SimpleName name, TypeParameterCollection typeParameters, ParameterCollection parameters, Location asLocation, AttributeBlockCollection resultTypeAttributes, TypeName resultType, Span span, IList<Comment> comments)
            : base(type, attributes, modifiers, keywordLocation, name, asLocation, span, comments)
        {
            SubOrFunctionLocation = subOrFunctionLocation;
            TypeParameters = Adopt(typeParameters);
            Parameters = Adopt(parameters);
            ResultTypeAttributes = Adopt(resultTypeAttributes);
            ResultType = Adopt(resultType);
        }

        public Location SubOrFunctionLocation { get; }
        public Location RelativeSubOrFunctionLocation { get; set; }
        public override TypeParameterCollection TypeParameters { get; }
        public override ParameterCollection Parameters { get; }
        public override AttributeBlockCollection ResultTypeAttributes { get; }
        public override TypeName ResultType { get; }
    }

    public class DelegateSubDeclaration : DelegateDeclaration
    {
        public DelegateSubDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, Location subOrFunctionLocation, SimpleName name, TypeParameterCollection typeParameters, ParameterCollection parameters, Span span, IList<Comment> comments)
            : base(TreeType.DelegateSubDeclaration, attributes, modifiers, keywordLocation, subOrFunctionLocation, name, typeParameters, parameters, new Location(), null, null, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class DelegateFunctionDeclaration : DelegateDeclaration
    {
        public DelegateFunctionDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, Location subOrFunctionLocation, SimpleName name, TypeParameterCollection typeParameters, ParameterCollection parameters, Location asLocation, AttributeBlockCollection resultTypeAttributes, TypeName resultType, Span span, IList<Comment> comments)
            : base(TreeType.DelegateFunctionDeclaration, attributes, modifiers, keywordLocation, subOrFunctionLocation, name, typeParameters, parameters, asLocation, resultTypeAttributes, resultType, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Event Name[(...)] [As T] [Implements ...]"; ImplementsList.Span.Start is on "Implements".</summary>
    public class EventDeclaration : SignatureDeclaration
    {
        public EventDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, SimpleName name, ParameterCollection parameters, Location asLocation, AttributeBlockCollection resultTypeAttributes, TypeName resultType, NameCollection implementsList, Span span, IList<Comment> comments)
            : base(TreeType.EventDeclaration, attributes, modifiers, keywordLocation, name, asLocation, span, comments)
        {
            Parameters = Adopt(parameters);
            ResultTypeAttributes = Adopt(resultTypeAttributes);
            ResultType = Adopt(resultType);
            ImplementsList = Adopt(implementsList);
        }

        public override TypeParameterCollection TypeParameters => null;
        public override ParameterCollection Parameters { get; }
        public override AttributeBlockCollection ResultTypeAttributes { get; }
        public override TypeName ResultType { get; }
        public NameCollection ImplementsList { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Custom Event Name As T [Implements ...]" with AddHandler/RemoveHandler/RaiseEvent
    /// accessors; KeywordLocation is on "Event".</summary>
    public class CustomEventDeclaration : SignatureDeclaration
    {
        public CustomEventDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, Location customLocation, Location keywordLocation, SimpleName name, Location asLocation, TypeName resultType, NameCollection implementsList, DeclarationCollection accessors, EndBlockDeclaration endDeclaration, Span span, IList<Comment> comments)
            : base(TreeType.CustomEventDeclaration, attributes, modifiers, keywordLocation, name, asLocation, span, comments)
        {
            CustomLocation = customLocation;
            ResultType = Adopt(resultType);
            ImplementsList = Adopt(implementsList);
            Accessors = Adopt(accessors);
            EndDeclaration = Adopt(endDeclaration);
        }

        public Location CustomLocation { get; }
        public Location RelativeCustomLocation { get; set; }
        public override TypeParameterCollection TypeParameters => null;
        public override ParameterCollection Parameters => null;
        public override AttributeBlockCollection ResultTypeAttributes => null;
        public override TypeName ResultType { get; }
        public NameCollection ImplementsList { get; }
        public DeclarationCollection Accessors { get; }
        public EndBlockDeclaration EndDeclaration { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"Property Name[(...)] As T [Implements ...]" with Get/Set accessors; KeywordLocation is on "Property".</summary>
    public class PropertyDeclaration : SignatureDeclaration
    {
        public PropertyDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, Location keywordLocation, SimpleName name, ParameterCollection parameters, Location asLocation, AttributeBlockCollection resultTypeAttributes, TypeName resultType, NameCollection implementsList, DeclarationCollection accessors, EndBlockDeclaration endDeclaration, Span span, IList<Comment> comments)
            : base(TreeType.PropertyDeclaration, attributes, modifiers, keywordLocation, name, asLocation, span, comments)
        {
            Parameters = Adopt(parameters);
            ResultTypeAttributes = Adopt(resultTypeAttributes);
            ResultType = Adopt(resultType);
            ImplementsList = Adopt(implementsList);
            Accessors = Adopt(accessors);
            EndDeclaration = Adopt(endDeclaration);
        }

        public override TypeParameterCollection TypeParameters => null;
        public override ParameterCollection Parameters { get; }
        public override AttributeBlockCollection ResultTypeAttributes { get; }
        public override TypeName ResultType { get; }
        public NameCollection ImplementsList { get; }
        public DeclarationCollection Accessors { get; }
        public EndBlockDeclaration EndDeclaration { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class GetAccessorDeclaration : ModifiedDeclaration
    {
        public GetAccessorDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, Location getLocation, StatementCollection statements, EndBlockDeclaration endDeclaration, Span span, IList<Comment> comments)
            : base(TreeType.GetAccessorDeclaration, attributes, modifiers, span, comments)
        {
            GetLocation = getLocation;
            Statements = Adopt(statements);
            EndDeclaration = Adopt(endDeclaration);
        }

        public Location GetLocation { get; }
        public Location RelativeGetLocation { get; set; }
        public StatementCollection Statements { get; }
        public EndBlockDeclaration EndDeclaration { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class SetAccessorDeclaration : ModifiedDeclaration
    {
        public SetAccessorDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, Location setLocation, ParameterCollection parameters, StatementCollection statements, EndBlockDeclaration endDeclaration, Span span, IList<Comment> comments)
            : base(TreeType.SetAccessorDeclaration, attributes, modifiers, span, comments)
        {
            SetLocation = setLocation;
            Parameters = Adopt(parameters);
            Statements = Adopt(statements);
            EndDeclaration = Adopt(endDeclaration);
        }

        public Location SetLocation { get; }
        public Location RelativeSetLocation { get; set; }
        public ParameterCollection Parameters { get; }
        public StatementCollection Statements { get; }
        public EndBlockDeclaration EndDeclaration { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>AddHandler/RemoveHandler/RaiseEvent accessor of a Custom Event; Span.Start is on its keyword
    /// (after any attributes).</summary>
    public abstract class EventAccessorDeclaration : ModifiedDeclaration
    {
        protected EventAccessorDeclaration(TreeType type, AttributeBlockCollection attributes, ModifierCollection modifiers, ParameterCollection parameters, StatementCollection statements, EndBlockDeclaration endStatement, Span span, IList<Comment> comments)
            : base(type, attributes, modifiers, span, comments)
        {
            Parameters = Adopt(parameters);
            Statements = Adopt(statements);
            EndStatement = Adopt(endStatement);
        }

        public ParameterCollection Parameters { get; }
        public StatementCollection Statements { get; }
        public EndBlockDeclaration EndStatement { get; }
    }

    public class AddHandlerAccessorDeclaration : EventAccessorDeclaration
    {
        public AddHandlerAccessorDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, ParameterCollection parameters, StatementCollection statements, EndBlockDeclaration endStatement, Span span, IList<Comment> comments)
            : base(TreeType.AddHandlerAccessorDeclaration, attributes, modifiers, parameters, statements, endStatement, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class RemoveHandlerAccessorDeclaration : EventAccessorDeclaration
    {
        public RemoveHandlerAccessorDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, ParameterCollection parameters, StatementCollection statements, EndBlockDeclaration endStatement, Span span, IList<Comment> comments)
            : base(TreeType.RemoveHandlerAccessorDeclaration, attributes, modifiers, parameters, statements, endStatement, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class RaiseEventAccessorDeclaration : EventAccessorDeclaration
    {
        public RaiseEventAccessorDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, ParameterCollection parameters, StatementCollection statements, EndBlockDeclaration endStatement, Span span, IList<Comment> comments)
            : base(TreeType.RaiseEventAccessorDeclaration, attributes, modifiers, parameters, statements, endStatement, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>A field declaration ("Dim", "Private", "Const" ... followed by declarators).</summary>
    public class VariableListDeclaration : ModifiedDeclaration
    {
        public VariableListDeclaration(AttributeBlockCollection attributes, ModifierCollection modifiers, VariableDeclaratorCollection variableDeclarators, Span span, IList<Comment> comments)
            : base(TreeType.VariableListDeclaration, attributes, modifiers, span, comments)
        {
            VariableDeclarators = Adopt(variableDeclarators);
        }

        public VariableDeclaratorCollection VariableDeclarators { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    // Conditional compilation inside method bodies (statements). Span.Start of each is on '#'.

    /// <summary>"#If Expression [Then]" ... "#End If"; EndStatement.Span.Start is on '#'.</summary>
    public class CCIfBlockStatement : Statement
    {
        public CCIfBlockStatement(Expression expression, Location thenLocation, StatementCollection statements, StatementCollection elseIfBlockStatements, CCElseBlockStatement elseBlockStatement, EndBlockStatement endStatement, Span span, IList<Comment> comments)
            : base(TreeType.CCIfBlockStatement, span, comments)
        {
            Expression = Adopt(expression);
            ThenLocation = thenLocation;
            Statements = Adopt(statements);
            ElseIfBlockStatements = Adopt(elseIfBlockStatements);
            ElseBlockStatement = Adopt(elseBlockStatement);
            EndStatement = Adopt(endStatement);
        }

        public Expression Expression { get; }
        public Location ThenLocation { get; }
        public Location RelativeThenLocation { get; set; }
        public StatementCollection Statements { get; }
        /// <summary>Holds CCElseIfBlockStatements.</summary>
        public StatementCollection ElseIfBlockStatements { get; }
        public CCElseBlockStatement ElseBlockStatement { get; }
        public EndBlockStatement EndStatement { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class CCElseIfBlockStatement : Statement
    {
        public CCElseIfBlockStatement(CCElseIfStatement elseIfStatement, StatementCollection statements, Span span, IList<Comment> comments)
            : base(TreeType.CCElseIfBlockStatement, span, comments)
        {
            ElseIfStatement = Adopt(elseIfStatement);
            Statements = Adopt(statements);
        }

        public CCElseIfStatement ElseIfStatement { get; }
        public StatementCollection Statements { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"#ElseIf Expression [Then]".</summary>
    public class CCElseIfStatement : Statement
    {
        public CCElseIfStatement(Expression expression, Location thenLocation, Span span, IList<Comment> comments)
            : base(TreeType.CCElseIfStatement, span, comments)
        {
            Expression = Adopt(expression);
            ThenLocation = thenLocation;
        }

        public Expression Expression { get; }
        public Location ThenLocation { get; }
        public Location RelativeThenLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class CCElseBlockStatement : Statement
    {
        public CCElseBlockStatement(CCElseStatement elseStatement, StatementCollection statements, Span span, IList<Comment> comments)
            : base(TreeType.CCElseBlockStatement, span, comments)
        {
            ElseStatement = Adopt(elseStatement);
            Statements = Adopt(statements);
        }

        public CCElseStatement ElseStatement { get; }
        public StatementCollection Statements { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"#Else".</summary>
    public class CCElseStatement : Statement
    {
        public CCElseStatement(Span span, IList<Comment> comments) : base(TreeType.CCElseStatement, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"#Const" inside a body; ConstantDeclaration.Span.Start is also on '#'.</summary>
    public class CCConstantDeclarationStatement : Statement
    {
        public CCConstantDeclarationStatement(CCConstantDeclaration constantDeclaration, Span span, IList<Comment> comments)
            : base(TreeType.CCConstantDeclarationStatement, span, comments)
        {
            ConstantDeclaration = Adopt(constantDeclaration);
        }

        public CCConstantDeclaration ConstantDeclaration { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    // Conditional compilation among declarations. Span.Start of each is on '#'.

    /// <summary>"#If Expression [Then]" ... "#End If"; EndDeclaration.Span.Start is on '#'.</summary>
    public class CCIfBlockDeclaration : Declaration
    {
        public CCIfBlockDeclaration(Expression expression, Location thenLocation, DeclarationCollection declarations, DeclarationCollection elseIfBlockDeclarations, CCElseBlockDeclaration elseBlockDeclaration, EndBlockDeclaration endDeclaration, Span span, IList<Comment> comments)
            : base(TreeType.CCIfBlockDeclaration, span, comments)
        {
            Expression = Adopt(expression);
            ThenLocation = thenLocation;
            Declarations = Adopt(declarations);
            ElseIfBlockDeclarations = Adopt(elseIfBlockDeclarations);
            ElseBlockDeclaration = Adopt(elseBlockDeclaration);
            EndDeclaration = Adopt(endDeclaration);
        }

        public Expression Expression { get; }
        public Location ThenLocation { get; }
        public Location RelativeThenLocation { get; set; }
        public DeclarationCollection Declarations { get; }
        /// <summary>Holds CCElseIfBlockDeclarations.</summary>
        public DeclarationCollection ElseIfBlockDeclarations { get; }
        public CCElseBlockDeclaration ElseBlockDeclaration { get; }
        public EndBlockDeclaration EndDeclaration { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class CCElseIfBlockDeclaration : Declaration
    {
        public CCElseIfBlockDeclaration(CCElseIfDeclaration elseIfStatement, DeclarationCollection declarations, Span span, IList<Comment> comments)
            : base(TreeType.CCElseIfBlockDeclaration, span, comments)
        {
            ElseIfStatement = Adopt(elseIfStatement);
            Declarations = Adopt(declarations);
        }

        public CCElseIfDeclaration ElseIfStatement { get; }
        public DeclarationCollection Declarations { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"#ElseIf Expression [Then]".</summary>
    public class CCElseIfDeclaration : Declaration
    {
        public CCElseIfDeclaration(Expression expression, Location thenLocation, Span span, IList<Comment> comments)
            : base(TreeType.CCElseIfDeclaration, span, comments)
        {
            Expression = Adopt(expression);
            ThenLocation = thenLocation;
        }

        public Expression Expression { get; }
        public Location ThenLocation { get; }
        public Location RelativeThenLocation { get; set; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    public class CCElseBlockDeclaration : Declaration
    {
        public CCElseBlockDeclaration(CCElseDeclaration elseDeclaration, DeclarationCollection declarations, Span span, IList<Comment> comments)
            : base(TreeType.CCElseBlockDeclaration, span, comments)
        {
            ElseDeclaration = Adopt(elseDeclaration);
            Declarations = Adopt(declarations);
        }

        public CCElseDeclaration ElseDeclaration { get; }
        public DeclarationCollection Declarations { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"#Else".</summary>
    public class CCElseDeclaration : Declaration
    {
        public CCElseDeclaration(Span span, IList<Comment> comments) : base(TreeType.CCElseDeclaration, span, comments) { }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>"#Const Name = Expression".</summary>
    public class CCConstantDeclaration : Declaration
    {
        public CCConstantDeclaration(SimpleName name, Location equalsTokenLocation, Expression expression, Span span, IList<Comment> comments)
            : base(TreeType.CCConstantDeclaration, span, comments)
        {
            Name = Adopt(name);
            EqualsTokenLocation = equalsTokenLocation;
            Expression = Adopt(expression);
        }

        public SimpleName Name { get; }
        public Location EqualsTokenLocation { get; }
        public Location RelativeEqualsTokenLocation { get; set; }
        public Expression Expression { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }
}
