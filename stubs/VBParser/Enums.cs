// Stand-in for the VBParser library, written from this project's callers; parsing goes through Roslyn.
namespace VBParser
{
    /// <summary>The kind of a node: one value per node class.</summary>
    public enum TreeType
    {
        None, AddHandlerAccessorDeclaration, AddHandlerStatement,
        AddressOfExpression, AggregateInitializer, AliasImport, AncestorTypeConstraint,
        Argument, ArgumentCollection, ArrayTypeName, AssignmentStatement,
        Attribute, AttributeBlockCollection, AttributeCollection, AttributeDeclaration,
        BinaryOperatorExpression, BooleanLiteralExpression, CCConstantDeclaration, CCConstantDeclarationStatement,
        CCElseBlockDeclaration, CCElseBlockStatement, CCElseDeclaration, CCElseIfBlockDeclaration,
        CCElseIfBlockStatement, CCElseIfDeclaration, CCElseIfStatement, CCElseStatement,
        CCIfBlockDeclaration, CCIfBlockStatement, CTypeExpression, CallOrIndexExpression,
        CallStatement, CaseBlockStatement, CaseClauseCollection, CaseElseBlockStatement,
        CaseElseStatement, CaseStatement, CatchBlockStatement, CatchStatement,
        CharacterLiteralExpression, ClassDeclaration, Comment, ComparisonCaseClause,
        CompoundAssignmentStatement, ConstructedTypeName, ConstructorDeclaration, ContinueStatement,
        CustomEventDeclaration, DateLiteralExpression, DecimalLiteralExpression, DeclarationCollection,
        DefaultCtorTypeConstraint, DelegateFunctionDeclaration, DelegateSubDeclaration, DictionaryLookupExpression,
        DirectCastExpression, DoBlockStatement, ElseBlockStatement, ElseIfBlockStatement,
        ElseIfStatement, ElseStatement, EmptyArgument, EmptyDeclaration,
        EmptyStatement, EndBlockDeclaration, EndBlockStatement, EndStatement,
        EnumDeclaration, EnumValueDeclaration, EraseStatement, ErrorStatement,
        EventDeclaration, ExitStatement, ExpressionCollection, ExpressionInitializer,
        ExternalFunctionDeclaration, ExternalSubDeclaration, File, FinallyBlockStatement,
        FinallyStatement, FloatingPointLiteralExpression, ForBlockStatement, ForEachBlockStatement,
        FunctionDeclaration, GenericQualifiedExpression, GetAccessorDeclaration, GetTypeExpression,
        GlobalExpression, GotoStatement, IfBlockStatement, ImplementsDeclaration,
        ImportCollection, ImportsDeclaration, InheritsDeclaration, InitializerCollection,
        InstanceExpression, IntegerLiteralExpression, InterfaceDeclaration, IntrinsicCastExpression,
        IntrinsicTypeName, LabelStatement, LineIfStatement, LocalDeclarationStatement,
        LoopStatement, MidAssignmentStatement, Modifier, ModifierCollection,
        ModuleDeclaration, NameCollection, NameImport, NamedTypeName,
        NamespaceDeclaration, NewAggregateExpression, NewExpression, NextStatement,
        NothingExpression, OnErrorStatement, OperatorDeclaration, OptionDeclaration,
        Parameter, ParameterCollection, ParentheticalExpression, PropertyDeclaration,
        QualifiedExpression, QualifiedName, RaiseEventAccessorDeclaration, RaiseEventStatement,
        RangeCaseClause, ReDimStatement, RegionStatement, RemoveHandlerAccessorDeclaration,
        RemoveHandlerStatement, ResumeStatement, ReturnStatement, SelectBlockStatement,
        SetAccessorDeclaration, SimpleName, SimpleNameExpression, SpecialName,
        StatementCollection, StopStatement, StringLiteralExpression, StructureDeclaration,
        SubDeclaration, SyncLockBlockStatement, ThrowStatement, TryBlockStatement,
        TryCastExpression, TypeArgumentCollection, TypeConstraintCollection, TypeNameCollection,
        TypeOfExpression, TypeParameter, TypeParameterCollection, TypeReferenceExpression,
        UnaryExpression, UnaryOperatorExpression, UnsignedIntegerLiteralExpression, UsingBlockStatement,
        VariableDeclarator, VariableDeclaratorCollection, VariableListDeclaration, VariableName,
        VariableNameCollection, WhileBlockStatement, WithBlockStatement,
        // The Type of a SpecialName: Me, MyBase, MyClass or Global.
        Me, MyBase, MyClass, GlobalName,
        // A statement holding only comments.
        CommentBlock,
        // Names other callers give the same kinds.
        UnsignedInteralLiteralExpression = UnsignedIntegerLiteralExpression,
        Base = MyBase, Parent = MyClass,
    }

    /// <summary>The kind of a token.</summary>
    public enum TokenType
    {
        None, LexicalError,
        // Keywords: the name is the VB spelling.
        AddHandler, And, AndAlso, CBool, CByte, CChar, CDate, CDbl,
        CDec, CInt, CLng, CObj, CSByte, CShort, CSng, CStr,
        CUInt, CULng, CUShort, Class, Do, Enum, Event, For,
        Function, Get, If, Interface, Is, IsNot, Like, Mod,
        Module, Namespace, Not, Operator, Or, OrElse, Property, RaiseEvent,
        Region, RemoveHandler, Select, Set, Structure, Sub, SyncLock, To,
        Try, Using, While, With, Xor,
        // Punctuation.
        Ampersand, AmpersandEqual, Asterisk, AsteriskEqual, Backslash, BackslashEqual,
        Bang, Caret, CaretEqual, CloseAngle, CloseAngleCloseAngle, CloseAngleCloseAngleEqual,
        CloseAngleEqual, CloseCurlyBrace, CloseParenthesis, Colon, Comma, Dot,
        EndlabelToken, Equal, Hash, LargerEqual, Minus, MinusEqual,
        NotEqual, OpenAngle, OpenAngleOpenAngle, OpenAngleOpenAngleEqual, OpenCurlyBrace, OpenParenthesis,
        Plus, Slash, SlashEqual, SmallerEqual,
    }

    /// <summary>An operator; names that different callers use for one operator share its value.</summary>
    public enum OperatorType
    {
        None,
        Plus, Add = Plus, Addition = Plus,
        UnaryPlus, Unary = UnaryPlus,
        Minus, Subtract = Minus, Subtraction = Minus,
        Negate,
        Times, Multiply = Times, Multiplication = Times,
        FPDivide, Divide = FPDivide, Division = FPDivide,
        IntegerDivide, IntegralDivide = IntegerDivide, ExactDivision = IntegerDivide,
        Modulus, Mod = Modulus,
        Power, Exponent = Power, Exponentiation = Power,
        Concatenate, Concatenation = Concatenate,
        And, BitwiseAND = And,
        Or, InclusiveOR = Or,
        Xor, ExclusiveOR = Xor,
        AndAlso, OrElse, Not, Like, Is, IsNot, ShiftLeft, ShiftRight,
        Equal, Equality = Equal, Comparison = Equal,
        NotEqual, Inequality = NotEqual,
        LessThan, LowerThan = LessThan,
        LessThanOrEqual, GreaterThan, GreaterThanOrEqual,
        To,
    }

    /// <summary>A type character after a name or literal, one bit each in the order $ % &amp; S I L ! # @ F R D US UI UL.</summary>
    public enum TypeCharacter
    {
        None = 0,
        StringSymbol = 1, String = StringSymbol,
        IntegerSymbol = 1 << 1,
        LongSymbol = 1 << 2,
        ShortChar = 1 << 3, Short = ShortChar,
        IntegerChar = 1 << 4, Integer = IntegerChar,
        LongChar = 1 << 5, Long = LongChar,
        SingleSymbol = 1 << 6,
        DoubleSymbol = 1 << 7,
        DecimalSymbol = 1 << 8,
        SingleChar = 1 << 9, Single = SingleChar,
        DoubleChar = 1 << 10, Double = DoubleChar,
        DecimalChar = 1 << 11,
        UnsignedShortChar = 1 << 12, UnsignedShort = UnsignedShortChar,
        UnsignedIntegerChar = 1 << 13, UnsignedInteger = UnsignedIntegerChar,
        UnsignedLongChar = 1 << 14, UnsignedLong = UnsignedLongChar,
    }

    /// <summary>The block an End, Exit or Continue names: the name is the VB keyword.</summary>
    public enum BlockType
    {
        None, Do, For, While, Select, If, Try, SyncLock,
        Using, With, Sub, Function, Operator, Event, AddHandler, RemoveHandler,
        RaiseEvent, Get, Set, Property, Class, Structure, Module, Interface,
        Enum, Region, Namespace,
    }

    /// <summary>A type keyword; ToString gives the keyword.</summary>
    public enum IntrinsicType
    {
        Boolean, Byte, Char, Date, Decimal, Double, Integer, Long,
        Object, SByte, Short, Single, String, UInteger, ULong, UShort,
        ShortIntegral = Short, ULongIntegral = ULong, UShortIntegral = UShort,
    }

    /// <summary>Me, MyBase or MyClass.</summary>
    public enum InstanceType
    {
        Me, MyBase, MyClass,
    }

    /// <summary>A modifier keyword: the name is the VB spelling.</summary>
    public enum ModifierTypes
    {
        Public, Private, Protected, Friend, Shared, Shadows, Dim, ByVal,
        ByRef, Optional, ParamArray, Default, Narrowing, Widening, Overloads, Overrides,
        Overridable, NotOverridable, MustOverride, MustInherit, NotInheritable, ReadOnly, WriteOnly, Const,
        Static, WithEvents, Partial, Iterator, Async,
    }

    /// <summary>The form of an Option statement.</summary>
    public enum OptionType
    {
        None, Statement = None,
        Explicit, OptionExplicit = Explicit,
        ExplicitOn, OptionExplicitOn = ExplicitOn,
        ExplicitOff, OptionExplicitOff = ExplicitOff,
        Strict, OptionStrict = Strict,
        StrictOn, OptionStrictOn = StrictOn,
        StrictOff, OptionStrictOff = StrictOff,
        CompareBinary, OptionCompareBinary = CompareBinary,
        CompareText, OptionCompareText = CompareText,
    }

    /// <summary>The form of an On Error statement.</summary>
    public enum OnErrorType
    {
        None, Normal = None, GotoLabel = None, GoToZero_Obsolete = None,
        GoTo0, GoToZero = GoTo0, GotoZero = GoTo0,
        GoToMinus1, GotoMinus1 = GoToMinus1,
        ResumeNext, Resume = ResumeNext,
        WithLabel, Label = WithLabel, GoToLabel = WithLabel, Goto = WithLabel,
    }

    /// <summary>The form of a Resume statement.</summary>
    public enum ResumeType
    {
        Default, Normal = Default, Resume = Default, ResumeOnly = Default,
        Next, ResumeNext = Next,
        WithLabel, Label = WithLabel, ResumeLabel = WithLabel, Goto = WithLabel,
    }

    /// <summary>The target of an attribute.</summary>
    public enum AttributeTypes
    {
        None, Attribute = None, Assembly, Module,
    }

    /// <summary>The character set of a Declare.</summary>
    public enum Charset
    {
        None, Ansi, Auto_Obsolete = Ansi, Unicode, Auto,
    }
}
