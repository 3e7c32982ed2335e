/*
 * Resolves and caches the type of nodes from a VBParser syntax tree, acting as a visitor over
 * those nodes. ResolveType stores the code file in _currentCodeFile, then hands this object to the
 * tree's CallFunction and returns whatever ResolveResult comes back. Expressions, type names,
 * SimpleName, Argument and CallStatement go through GetTypeFromCache. That method returns a stored
 * result for the node if there is one; otherwise it calls the matching GetFunc overload, which
 * forwards to ExpressionResolver with _currentCodeFile, and stores the answer. Every other node
 * kind returns null without touching the resolver or the cache. Results stay keyed by node until
 * Clear, so the code file only affects the first resolution of a given node.
 */
using System;
using System.Linq;
using EVLAFEN.DejaVu.ResolveResults;
using VBParser;

namespace EVLAFEN.DejaVu
{
    /// <summary>
    /// Holds one ExpressionResolver and one lazily created Cache for its whole lifetime; both
    /// public properties have private setters and are assigned only in the constructor.
    /// </summary>
    public class ExpressionTypeCache : ISyntaxTreeCaller<ResolveResult>
    {
        /// <summary>
        /// Backing field for Cache; it stays null until the property is first read, so an instance
        /// that never resolves anything never allocates a cache.
        /// </summary>
        private Cache _cache;

        /// <summary>
        /// Creates the cache on first access. Every read, write and Clear goes through this
        /// property rather than _cache, so none of them sees a null field, even when Clear runs
        /// before any resolution.
        /// </summary>
        private Cache Cache
        {
            get
            {
                if (_cache == null)
                {
                    _cache = new Cache();
                }

                return _cache;
            }
        }

        /// <summary>
        /// The same TypeSystem instance is handed to the new ExpressionResolver and exposed through
        /// TypeSystem, so the two refer to one type system.
        /// </summary>
        public ExpressionTypeCache(TypeSystem typeSystem)
        {
            ExpressionResolver = new ExpressionResolver(typeSystem);
            TypeSystem = typeSystem;
        }

        /// <summary>
        /// Public, so callers can also resolve through it directly; such calls do not go through
        /// this class's Cache, so they neither read nor fill it.
        /// </summary>
        public ExpressionResolver ExpressionResolver { get; private set; }

        /// <summary>
        /// The instance passed to the constructor, kept so callers can reach the type system this
        /// object resolves against.
        /// </summary>
        public TypeSystem TypeSystem { get; private set; }

        /// <summary>
        /// Code file for the resolution now running. ResolveType writes it just before dispatch,
        /// and every GetFunc overload reads it, because the VisitCall signatures carry only the
        /// node. It is not reset afterwards, so it keeps the last non-null-tree file passed in.
        /// </summary>
        CodeFile _currentCodeFile;

        /// <summary>
        /// Entry point for callers. Example: resolving one IntegerLiteralExpression node with file
        /// A and then with file B returns the result computed for A both times, because the second
        /// call finds the node already in the cache.
        /// </summary>
        public ResolveResult ResolveType(Tree tree, CodeFile codeFile)
        {
            if (tree == null)
            {
                // Returning here, before the assignment below, leaves _currentCodeFile holding
                // whatever the previous call set.
                return null;
            }

            // Must come before CallFunction, since the visit methods reached through it take the
            // file from this field rather than from a parameter.
            _currentCodeFile = codeFile;

            // The value from CallFunction is returned unchanged, so a null here means either a
            // node kind whose VisitCall returns null or a null answer from the resolver.
            return tree.CallFunction(this);
        }

        /// <summary>
        /// Drops every stored result so later ResolveType calls recompute through
        /// ExpressionResolver. Use it when earlier answers must not be reused, for instance before
        /// resolving the same nodes against another code file.
        /// </summary>
        public void Clear()
        {
            Cache.Clear();
        }

        /// <summary>
        /// Memoizes per node: a hit returns the stored value without calling getTypeFunc, and a
        /// miss calls it once and stores the result. TreeType is inferred from the static type of
        /// the node argument, and the GetFunc method group each VisitCall passes binds to the
        /// overload for that type. Adding a cached node kind therefore needs both a GetFunc
        /// overload for it and a VisitCall that routes here.
        /// </summary>
        private ResolveResult GetTypeFromCache<TreeType>(TreeType astNode, Func<TreeType, ResolveResult> getTypeFunc) where TreeType : Tree
        {
            // Presence is tested with Contains before reading, so whether to recompute does not
            // depend on what value Get would return.
            if (Cache.Contains(astNode))
            {
                // A hit ignores _currentCodeFile entirely, since the key is the node alone.
                return Cache.Get(astNode);
            }

            // The resolver runs only on a miss, and whatever it returns, null included, is passed
            // to Cache.Add and then returned.
            ResolveResult resolveResult = getTypeFunc(astNode) as ResolveResult;
            Cache.Add(astNode, resolveResult);
            return resolveResult;
        }

        /// <summary>
        /// Each GetFunc overload adapts one node type to the Func shape GetTypeFromCache expects
        /// and adds _currentCodeFile from the field. Most call ExpressionResolver.GetType, and
        /// which GetType overload runs is fixed at compile time by the parameter's static type.
        /// </summary>
        private ResolveResult GetFunc(UnsignedIntegerLiteralExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        /// <summary>
        /// The four type-name kinds share GetTypeFromTypeName instead of GetType.
        /// </summary>
        private ResolveResult GetFunc(NamedTypeName treeNode) { return ExpressionResolver.GetTypeFromTypeName(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(IntrinsicTypeName treeNode) { return ExpressionResolver.GetTypeFromTypeName(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(ConstructedTypeName treeNode) { return ExpressionResolver.GetTypeFromTypeName(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(ArrayTypeName treeNode) { return ExpressionResolver.GetTypeFromTypeName(treeNode, _currentCodeFile); }
        /// <summary>
        /// CallStatement is the only statement kind with a GetFunc; it uses
        /// GetTypeFromCallStatement.
        /// </summary>
        private ResolveResult GetFunc(CallStatement treeNode) { return ExpressionResolver.GetTypeFromCallStatement(treeNode, _currentCodeFile); }
        /// <summary>
        /// SimpleName, the name node, has its own resolver method, GetTypeFromSimpleName.
        /// </summary>
        private ResolveResult GetFunc(SimpleName treeNode) { return ExpressionResolver.GetTypeFromSimpleName(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(UnaryOperatorExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(UnaryExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(TypeReferenceExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(TypeOfExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(TryCastExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(StringLiteralExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        /// <summary>
        /// SimpleNameExpression, unlike the SimpleName overload above, goes through the general
        /// GetType.
        /// </summary>
        private ResolveResult GetFunc(SimpleNameExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(QualifiedExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(ParentheticalExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(NothingExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(NewExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(NewAggregateExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(IntrinsicCastExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(IntegerLiteralExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(InstanceExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(GlobalExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(GetTypeExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(GenericQualifiedExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(FloatingPointLiteralExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(DirectCastExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(DictionaryLookupExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(DecimalLiteralExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(DateLiteralExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(CTypeExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(CharacterLiteralExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(CallOrIndexExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(BooleanLiteralExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(BinaryOperatorExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        private ResolveResult GetFunc(AddressOfExpression treeNode) { return ExpressionResolver.GetType(treeNode, _currentCodeFile); }
        /// <summary>
        /// Argument uses GetTypeFromArgument, while ArgumentCollection and EmptyArgument have no
        /// GetFunc overload.
        /// </summary>
        private ResolveResult GetFunc(Argument treeNode) { return ExpressionResolver.GetTypeFromArgument(treeNode, _currentCodeFile); }

        /// <summary>
        /// Each explicit VisitCall handles one node kind. The kinds with a GetFunc overload route
        /// through GetTypeFromCache; the rest return null directly, so nothing is stored for them
        /// and the resolver is not asked.
        /// </summary>
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(UnsignedIntegerLiteralExpression unsignedIntegerLiteralExpression) { return GetTypeFromCache(unsignedIntegerLiteralExpression, GetFunc); }
        /// <summary>
        /// Declarators, type declarations, type parameters and constraints all yield null here.
        /// </summary>
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(VariableDeclaratorCollection variableDeclaratorCollection) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(VariableDeclarator variableDeclarator) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(StructureDeclaration structureDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ModuleDeclaration moduleDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(InterfaceDeclaration interfaceDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(InheritsDeclaration inheritsDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ImplementsDeclaration implementsDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(EnumDeclaration enumDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(DelegateSubDeclaration delegateSubDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(DelegateFunctionDeclaration delegateFunctionDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ClassDeclaration classDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(TypeParameterCollection typeParameterCollection) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(TypeParameter typeParameter) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(TypeConstraintCollection typeConstraintCollection) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(DefaultCtorTypeConstraint defaultCtorTypeConstraint) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(AncestorTypeConstraint ancestorTypeConstraint) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(TypeNameCollection typeNameCollection) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(TypeArgumentCollection typeArgumentCollection) { return null; }
        /// <summary>
        /// Type-name nodes are cached like expressions, so each type-name node is resolved at most
        /// once until Clear.
        /// </summary>
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(NamedTypeName namedTypeName) { return GetTypeFromCache(namedTypeName, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(IntrinsicTypeName intrinsicTypeName) { return GetTypeFromCache(intrinsicTypeName, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ConstructedTypeName constructedTypeName) { return GetTypeFromCache(constructedTypeName, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ArrayTypeName arrayTypeName) { return GetTypeFromCache(arrayTypeName, GetFunc); }
        /// <summary>
        /// Block and simple statements return null, AssignmentStatement and ReturnStatement
        /// included; CallStatement further down is the one statement routed to the cache.
        /// </summary>
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(WithBlockStatement withStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(WhileBlockStatement whileStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(UsingBlockStatement usingBlockStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(TryBlockStatement tryBlockStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ThrowStatement throwStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(SyncLockBlockStatement syncLockBlockStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(StopStatement stopStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(StatementCollection statementCollection) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(SelectBlockStatement selectBlockStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ReturnStatement returnStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ResumeStatement resumeStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(RemoveHandlerStatement removeHandlerStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(RegionStatement regionStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ReDimStatement reDimStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(RaiseEventStatement raiseEventStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(OnErrorStatement onErrorStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(NextStatement nextStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(MidAssignmentStatement midAssignmentStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(LoopStatement loopStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(LocalDeclarationStatement localDeclarationStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(LineIfStatement lineIfStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(LabelStatement labelStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(IfBlockStatement ifBlockStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(GotoStatement gotoStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ForEachBlockStatement forEachBlockStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ForBlockStatement forBlockStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(FinallyStatement finallyStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(FinallyBlockStatement finallyBlockStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ExitStatement exitStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ErrorStatement errorStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(EraseStatement eraseStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(EndStatement endStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(EndBlockStatement endBlockStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(EmptyStatement emptyStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ElseStatement elseStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ElseIfStatement elseIfStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ElseIfBlockStatement elseIfBlockStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ElseBlockStatement elseBlockStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(DoBlockStatement doBlockStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ContinueStatement continueStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CompoundAssignmentStatement compoundAssignmentStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CCIfBlockStatement ccIfBlockStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CCElseStatement ccElseStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CCElseIfStatement ccElseIfStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CCElseIfBlockStatement ccElseIfBlockStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CCElseBlockStatement ccElseBlockStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CCConstantDeclarationStatement ccConstantDeclarationStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CatchStatement catchStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CatchBlockStatement catchBlockStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CaseStatement caseStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CaseElseStatement caseElseStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CaseElseBlockStatement caseElseBlockStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CaseBlockStatement caseBlockStatement) { return null; }
        /// <summary>
        /// The one statement kind that reaches GetTypeFromCache.
        /// </summary>
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CallStatement callStatement) { return GetTypeFromCache(callStatement, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(AssignmentStatement assignmentStatement) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(AddHandlerStatement addHandlerStatement) { return null; }
        /// <summary>
        /// Parameters, variable names and special names yield null.
        /// </summary>
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ParameterCollection parameterCollection) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(Parameter parameter) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(VariableNameCollection variableNameCollection) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(VariableName variableName) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(SpecialName specialName) { return null; }
        /// <summary>
        /// SimpleName is resolved and cached, while QualifiedName just below returns null, so a
        /// dotted name node gets no type through this visitor.
        /// </summary>
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(SimpleName simpleName) { return GetTypeFromCache(simpleName, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(QualifiedName qualified) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(NameCollection nameCollection) { return null; }
        /// <summary>
        /// Modifiers yield null.
        /// </summary>
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ModifierCollection modifierCollection) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(Modifier modifier) { return null; }
        /// <summary>
        /// Member declarations, initializers, imports, namespaces and the File root all return
        /// null. Passing a whole File to ResolveType gives null rather than walking its contents.
        /// </summary>
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(VariableListDeclaration variableListDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(SubDeclaration subDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(SetAccessorDeclaration setAccessorDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(RemoveHandlerAccessorDeclaration removeHandlerAccessorDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(RaiseEventAccessorDeclaration raiseEventAccessorDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(PropertyDeclaration propertyDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(OperatorDeclaration operatorDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(GetAccessorDeclaration getAccessorDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(FunctionDeclaration functionDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ExternalSubDeclaration externalSubDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ExternalFunctionDeclaration externalFunctionDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(EventDeclaration eventDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(EnumValueDeclaration enumValueDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CustomEventDeclaration customEventDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ConstructorDeclaration constructorDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(AddHandlerAccessorDeclaration addHandlerAccessorDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(InitializerCollection initializerCollection) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ExpressionInitializer expressionInitializer) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(AggregateInitializer aggregateInitializer) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ImportCollection importCollection) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(NameImport nameImport) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(AliasImport aliasImport) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(OptionDeclaration optionDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(NamespaceDeclaration namespaceDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ImportsDeclaration importsDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(File file) { return null; }
        /// <summary>
        /// From here the expression kinds are cached, apart from ExpressionCollection.
        /// </summary>
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(UnaryOperatorExpression unaryOperatorExpression) { return GetTypeFromCache(unaryOperatorExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(UnaryExpression unaryExpression) { return GetTypeFromCache(unaryExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(TypeReferenceExpression typeReferenceExpression) { return GetTypeFromCache(typeReferenceExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(TypeOfExpression typeOfExpression) { return GetTypeFromCache(typeOfExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(TryCastExpression tryCastExpression) { return GetTypeFromCache(tryCastExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(StringLiteralExpression stringLiteralExpression) { return GetTypeFromCache(stringLiteralExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(SimpleNameExpression simpleNameExpression) { return GetTypeFromCache(simpleNameExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(QualifiedExpression qualifiedExpression) { return GetTypeFromCache(qualifiedExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ParentheticalExpression parentheticalExpression) { return GetTypeFromCache(parentheticalExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(NothingExpression nothingExpression) { return GetTypeFromCache(nothingExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(NewExpression newExpression) { return GetTypeFromCache(newExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(NewAggregateExpression newAggregateExpression) { return GetTypeFromCache(newAggregateExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(IntrinsicCastExpression intrinsicCastExpression) { return GetTypeFromCache(intrinsicCastExpression, GetFunc); }
        /// <summary>
        /// Example: visiting the same IntegerLiteralExpression node three times calls
        /// ExpressionResolver.GetType once and returns the stored result on the second and third
        /// visits.
        /// </summary>
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(IntegerLiteralExpression integerLiteralExpression) { return GetTypeFromCache(integerLiteralExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(InstanceExpression instanceExpression) { return GetTypeFromCache(instanceExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(GlobalExpression globalExpression) { return GetTypeFromCache(globalExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(GetTypeExpression getTypeExpression) { return GetTypeFromCache(getTypeExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(GenericQualifiedExpression genericQualifiedExpression) { return GetTypeFromCache(genericQualifiedExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(FloatingPointLiteralExpression floatingPointLiteralExpression) { return GetTypeFromCache(floatingPointLiteralExpression, GetFunc); }
        /// <summary>
        /// The only non-cached overload in this run of expressions. It does not visit its elements,
        /// so each one has to be passed to ResolveType on its own.
        /// </summary>
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ExpressionCollection expressionCollection) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(DirectCastExpression directCastExpression) { return GetTypeFromCache(directCastExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(DictionaryLookupExpression dictionaryLookupExpression) { return GetTypeFromCache(dictionaryLookupExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(DecimalLiteralExpression decimalLiteralExpression) { return GetTypeFromCache(decimalLiteralExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(DateLiteralExpression dateLiteralExpression) { return GetTypeFromCache(dateLiteralExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CTypeExpression cTypeExpression) { return GetTypeFromCache(cTypeExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CharacterLiteralExpression characterLiteralExpression) { return GetTypeFromCache(characterLiteralExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CallOrIndexExpression callOrIndexExpression) { return GetTypeFromCache(callOrIndexExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(BooleanLiteralExpression booleanLiteralExpression) { return GetTypeFromCache(booleanLiteralExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(BinaryOperatorExpression binaryOperatorExpression) { return GetTypeFromCache(binaryOperatorExpression, GetFunc); }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(AddressOfExpression addressOfExpression) { return GetTypeFromCache(addressOfExpression, GetFunc); }

        /// <summary>
        /// Declaration-level conditional compilation blocks, attributes, comments and case clauses
        /// all return null.
        /// </summary>
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(EndBlockDeclaration endBlockDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(EmptyDeclaration emptyDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(DeclarationCollection declarationCollection) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CCIfBlockDeclaration ccIfBlockDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CCElseIfDeclaration ccElseIfDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CCElseIfBlockDeclaration ccElseIfBlockDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CCElseDeclaration ccElseDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CCElseBlockDeclaration ccElseBlockDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CCConstantDeclaration ccConstantDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(AttributeDeclaration attributeDeclaration) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(Comment comment) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(RangeCaseClause rangeCaseClause) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ComparisonCaseClause comparisonCaseClause) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(CaseClauseCollection caseClauseCollection) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(AttributeCollection attributeCollection) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(AttributeBlockCollection attributeBlockCollection) { return null; }
        /// <summary>
        /// Written as VBParser.Attribute because the bare name Attribute would also match
        /// System.Attribute through the using System directive, and the reference would be
        /// ambiguous.
        /// </summary>
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(VBParser.Attribute attribute) { return null; }
        /// <summary>
        /// The collection returns null; each Argument inside has to be resolved individually.
        /// </summary>
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(ArgumentCollection argumentCollection) { return null; }
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(EmptyArgument emptyArgument) { return null; }
        /// <summary>
        /// The Argument node is its own cache key, separate from any expression node it contains.
        /// </summary>
        ResolveResult ISyntaxTreeCaller<ResolveResult>.VisitCall(Argument argument) { return GetTypeFromCache(argument, GetFunc); }
    }
}
