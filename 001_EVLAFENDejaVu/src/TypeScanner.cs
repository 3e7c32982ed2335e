/*
 * Walks the syntax tree of every code file in a list of projects and registers each structure,
 * module, interface, enum, class and delegate declaration it finds in a shared TypeSystem. It also
 * records Imports on the current code file and stores With-block expressions on their scopes. The
 * constructor does all the work: Scan runs project by project and file by file, setting _codeFile
 * before handing the file's tree to the walker, which calls back into the explicit
 * ISyntaxTreeVisitor.Visit overloads. Each type visit builds a type object from the declaration's
 * scope and name, registers it with TypeSystem.AddType, fills in modifiers, parent, type
 * parameters, AST node and file, and tags the name's scope with the type. Scopes are looked up
 * through TypeSystem, so they must already exist for the nodes visited.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using VBParser;
using EVLAFEN.DejaVu.Scopes;



namespace EVLAFEN.DejaVu {

    /// <summary>
    /// This implementation of ISyntaxTreeVisitor has for goal to find all types and
    /// populate the TypeSystem.
    /// </summary>
    public class TypeScanner : ISyntaxTreeVisitor {

        /// <summary>
        /// Created with this visitor as its callback target and reused for every file; Walk on a
        /// file's tree leads to the Visit overloads below.
        /// </summary>
        private TreeVisitorWalker _walker;
        /// <summary>
        /// The file currently being walked. Every Visit overload reads it for the project Guid, to
        /// stamp File on new types, and to add types and imports, so it must be set before Walk
        /// starts.
        /// </summary>
        private CodeFile _codeFile;
		
		/// <summary>
		/// All scanning happens inside the constructor, so TypeSystem is fully populated when
		/// construction returns.
		/// </summary>
		public TypeScanner(TypeSystem typeSystem, List<Project> projects) {
			
			// The walker is created before Scan runs because Scan(CodeFile) uses it.
			_walker = new TreeVisitorWalker(this);
			// Set before Scan because GetScope and every AddType call go through this property.
			TypeSystem = typeSystem;				
			Scan(projects);
        }

		/// <summary>
		/// Projects are handled in list order; a null list throws from the foreach.
		/// </summary>
		void Scan(List<Project> projects) {
			foreach (var project in projects) {
                Scan(project);
            }
        }

		/// <summary>
		/// Files are scanned in the order project.CodeFiles yields them.
		/// </summary>
		void Scan(Project project) {
            foreach (var codeFile in project.CodeFiles) {
                Scan(codeFile);
            }
        }
		
		/// <summary>
		/// _codeFile must change before the walk so that types found in this tree are tied to this
		/// file and its project.
		/// </summary>
		void Scan(CodeFile codeFile) {
			_codeFile = codeFile;
            _walker.Walk(codeFile.Tree);
        }

		/// <summary>
		/// The TypeSystem.
		/// </summary>
		public TypeSystem TypeSystem { get; private set; }
			
		/// <summary>
		/// To access the scopes of the AST nodes.
		/// </summary>
		Scope GetScope(VBParser.Tree node) {
			// Lookup only; no scope is created here, so every node passed in is expected to
			// already have one in the TypeSystem.
			return TypeSystem.GetScope (node);
		}
		
		/// <summary>
		/// Maps VB access modifiers onto the type, checked in a fixed order. For "Protected Friend"
		/// both tests on the first branch pass, giving ProtectedFriend; "Friend" alone gives
		/// Friend; a collection with neither access keyword, such as only "Shadows", leaves the
		/// Public default.
		/// </summary>
		void SetAccessModifiers(Types.TypeDeclaration type, ModifierCollection modifierCollection) {

            // Written first so the property is always set, even when modifierCollection is null.
            type.AccessModifier = Members.AccessModifier.Public; // default

            // A declaration with no modifiers keeps Public.
            if (modifierCollection == null) return;
 
            // Protected is tested before Friend, Public and Private, so when several appear the
            // earliest branch that matches decides the result.
            if ( modifierCollection.Any (modifier => modifier.ModifierType == ModifierTypes.Protected )
                && modifierCollection.Any(modifier => modifier.ModifierType == ModifierTypes.Friend ))
                type.AccessModifier = Members.AccessModifier.ProtectedFriend;
            else if ( modifierCollection.Any(modifier => modifier.ModifierType == ModifierTypes.Protected ))
                type.AccessModifier = Members.AccessModifier.Protected;
            else if (modifierCollection.Any(modifier => modifier.ModifierType == ModifierTypes.Friend))
                type.AccessModifier = Members.AccessModifier.Friend;
            else if (modifierCollection.Any(modifier => modifier.ModifierType == ModifierTypes.Public))
                type.AccessModifier = Members.AccessModifier.Public;
            else if (modifierCollection.Any(modifier => modifier.ModifierType == ModifierTypes.Private))
                type.AccessModifier = Members.AccessModifier.Private;
        }
		
		/// <summary>
		/// Sets Shadows to true only when a Shadows modifier is present and to false otherwise.
		/// </summary>
		void SetShadows(Types.TypeDeclaration type, ModifierCollection modifierCollection) {
            // With no modifier collection Shadows is not written at all, so it keeps whatever
            // value the type already had.
            if (modifierCollection == null) return;
            type.Shadows = modifierCollection.Any(modifier => modifier.ModifierType == ModifierTypes.Shadows);
        }
		
		/// <summary>
		/// Converts the declaration's type parameters into registered TypeParameter types and
		/// stores them on the generic type.
		/// </summary>
		void ExtractTypeParameterTypes(GenericBlockDeclaration genericDeclaration, Types.GenericTypeDeclaration typeDeclaration) {
            // When there are no type parameters, TypeParameters on the type is not touched.
            if (genericDeclaration.TypeParameters == null) return;
            // ToList forces the Select to run at once, so AddTypeParameter registers every
            // parameter here, in declaration order, rather than later on enumeration.
            typeDeclaration.TypeParameters = genericDeclaration.TypeParameters.Select(p => AddTypeParameter(p, typeDeclaration)).ToList();
        }

        /// <summary>
        /// Builds a TypeParameter from the parameter node's own scope and name, registers it, then
        /// links it back to the generic type that declares it.
        /// </summary>
        Types.TypeParameter AddTypeParameter(TypeParameter parameter, Types.GenericTypeDeclaration typeDeclaration) {
            var scope = GetScope(parameter);
            // The qualified location comes from the scope of the parameter node, not from the
            // enclosing type's declaration node.
            var typeParameter = new Types.TypeParameter (_codeFile.Project.Guid, scope.QualifiedLocation, parameter.TypeName.Name, _codeFile);
            // The object returned by AddType is the one kept, so the AST node, parent and file
            // below are set on whatever the TypeSystem registered.
            typeParameter = TypeSystem.AddType (typeParameter) as Types.TypeParameter;
            typeParameter.ASTNodes.Add(parameter);
            typeParameter.Parent = typeDeclaration;
            typeParameter.File = _codeFile;

            return typeParameter;
        }
		
#region ISyntaxTreeVisitor

		/// <summary>
		/// The structure is registered before its modifiers, type parameters and parent are
		/// applied, so those are written onto the object AddType returned.
		/// </summary>
		void ISyntaxTreeVisitor.Visit (StructureDeclaration structureDeclaration) {
            var structureScope = GetScope(structureDeclaration);
            // A non-generic structure has null TypeParameters and is given a count of 0.
            var numberOfParameters = structureDeclaration.TypeParameters == null ? 0 : structureDeclaration.TypeParameters.Count;
            var structureType = new Types.StructureDeclaration(_codeFile.Project.Guid, structureScope.QualifiedLocation, structureDeclaration.Name.Name, numberOfParameters, _codeFile);
            // From here on structureType refers to the registered object, so the steps below act
            // on that one.
            structureType = TypeSystem.AddType(structureType) as Types.StructureDeclaration;
            structureType.ASTNodes.Add(structureDeclaration);
            structureType.File = _codeFile;

            SetAccessModifiers(structureType, structureDeclaration.Modifiers);
            SetShadows(structureType, structureDeclaration.Modifiers);

            // Type parameters are extracted after registration, so they are attached to the
            // registered structure.
            ExtractTypeParameterTypes (structureDeclaration, structureType);

            // The parent is taken from the scope of the declaration node, while the scope of the
            // Name node below is tagged with this structure.
            structureType.Parent = structureScope.GetScopeType();
            // structureType is passed to AddType a second time, now carrying its parent; this
            // call's result is ignored.
            TypeSystem.AddType(structureType);

            var scope = GetScope(structureDeclaration.Name);
            scope.ScopeType = structureType;

            _codeFile.AddType(structureType);
        }
		
		/// <summary>
		/// Modules have no type parameters, so only access, Shadows and parent are set before
		/// registration.
		/// </summary>
		void ISyntaxTreeVisitor.Visit(ModuleDeclaration moduleDeclaration) {
            var moduleScope = GetScope(moduleDeclaration);
            var moduleType = new Types.ModuleDeclaration(_codeFile.Project.Guid, moduleScope.QualifiedLocation, moduleDeclaration.Name.Name, _codeFile);

            // Modifiers and parent are applied to the freshly built object before AddType.
            SetAccessModifiers(moduleType, moduleDeclaration.Modifiers);
            SetShadows(moduleType, moduleDeclaration.Modifiers);

            moduleType.Parent = moduleScope.GetScopeType();
            // AddType returns the registered module when a part of a partial module was already
            // registered, so ASTNodes, File and the scope below go to that one.
            moduleType = TypeSystem.AddType(moduleType) as Types.ModuleDeclaration;
            moduleType.ASTNodes.Add(moduleDeclaration);
            moduleType.File = _codeFile;

            // The Name node's scope, not the declaration's, receives the module as its ScopeType.
            var scope = GetScope(moduleDeclaration.Name);
            scope.ScopeType = moduleType;

            // The type reaching the file's list is the registered module, which may be shared with
            // other files that hold parts of it.
            _codeFile.AddType(moduleType);
        }
		
		/// <summary>
		/// Interfaces get their modifiers, parent and type parameters before registration, unlike
		/// classes and structures.
		/// </summary>
		void ISyntaxTreeVisitor.Visit (InterfaceDeclaration interfaceDeclaration) {
            var interfaceScope = GetScope(interfaceDeclaration);
            // The type parameter count is 0 when the declaration has none.
            var interfaceType = new Types.InterfaceDeclaration(_codeFile.Project.Guid, interfaceScope.QualifiedLocation, interfaceDeclaration.Name.Name, interfaceDeclaration.TypeParameters == null ? 0 : interfaceDeclaration.TypeParameters.Count, _codeFile);

            SetAccessModifiers(interfaceType, interfaceDeclaration.Modifiers);
            SetShadows(interfaceType, interfaceDeclaration.Modifiers);
            interfaceType.Parent = interfaceScope.GetScopeType();

            ExtractTypeParameterTypes (interfaceDeclaration, interfaceType);

            // The registered interface is used, as for modules. The parent and type parameters are
            // set before this call so that they travel with the object passed in when it is the
            // first part.
            interfaceType = TypeSystem.AddType(interfaceType) as Types.InterfaceDeclaration;
            interfaceType.ASTNodes.Add(interfaceDeclaration);
            interfaceType.File = _codeFile;

            // The registered interface, not the one built above, is assigned as the scope's type.
            var scope = GetScope(interfaceDeclaration.Name);
            scope.ScopeType = interfaceType;

            _codeFile.AddType(interfaceType);
        }
		
		/// <summary>
		/// Enums carry no type parameters; they are given the intrinsic enum type as their base.
		/// </summary>
		void ISyntaxTreeVisitor.Visit (EnumDeclaration enumDeclaration) {
            var enumScope = GetScope(enumDeclaration);
            var enumType = new Types.EnumDeclaration(_codeFile.Project.Guid, enumScope.QualifiedLocation, enumDeclaration.Name.Name, _codeFile);

            SetAccessModifiers(enumType, enumDeclaration.Modifiers);
            SetShadows(enumType, enumDeclaration.Modifiers);

            enumType.Parent = enumScope.GetScopeType();
            // The base is taken from TypeSystem.IntrinsicTypeResolver and added before the enum is
            // registered.
            enumType.Bases.Add (TypeSystem.IntrinsicTypeResolver.EnumType);

            // The enum's return value from AddType is ignored. Bases already holds the intrinsic
            // enum type when it is registered.
            TypeSystem.AddType(enumType);
            // ASTNodes, File, the scope and the code file all receive the enumType built above,
            // not AddType's result.
            enumType.ASTNodes.Add(enumDeclaration);
            enumType.File = _codeFile;

            var scope = GetScope(enumDeclaration.Name);
            scope.ScopeType = enumType;

            _codeFile.AddType(enumType);
        }
		
		/// <summary>
		/// Registration comes first, so for a class declared in parts every part's visit sets
		/// access, Parent and type parameters again on the one registered class.
		/// </summary>
		void ISyntaxTreeVisitor.Visit (ClassDeclaration classDeclaration) {
            var classScope = GetScope(classDeclaration);
            // The count of type parameters, 0 when there are none, is passed with the name to the
            // constructor.
            var classType = new Types.ClassDeclaration(_codeFile.Project.Guid, classScope.QualifiedLocation, classDeclaration.Name.Name, classDeclaration.TypeParameters == null ? 0 : classDeclaration.TypeParameters.Count, _codeFile);
			// After this line classType is the registered class, so a second part of a partial
			// class adds its node to the same object.
			classType = TypeSystem.AddType(classType) as Types.ClassDeclaration;
			
            // SetAccessModifiers always writes AccessModifier, so the last part visited sets the
            // class's access level.
            SetAccessModifiers(classType, classDeclaration.Modifiers);
            SetShadows(classType, classDeclaration.Modifiers);
            classType.Parent = classScope.GetScopeType();

            // TypeParameters is replaced only when this part declares type parameters.
            ExtractTypeParameterTypes (classDeclaration, classType);

            // Each part adds its own declaration node, so a class split across files ends up with
            // one node per part.
            classType.ASTNodes.Add(classDeclaration);
            classType.File = _codeFile;

            var scope = GetScope(classDeclaration.Name);
            scope.ScopeType = classType;

            _codeFile.AddType (classType);
        }
		
		/// <summary>
		/// A plain import records only the serialized type name as Namespace and leaves Alias
		/// unset.
		/// </summary>
		void ISyntaxTreeVisitor.Visit(NameImport nameImport) {
            // Imports are added to the current file in the order the walker reaches them.
            var import = new Import();
            import.Namespace = SerializationHelper.SerializeTypeName(nameImport.TypeName);
            _codeFile.Imports.Add(import);
        }
		
		/// <summary>
		/// An alias import records both the aliased type name and the alias name.
		/// </summary>
		void ISyntaxTreeVisitor.Visit(AliasImport aliasImport) {
            var import = new Import();
            import.Namespace = SerializationHelper.SerializeTypeName(aliasImport.AliasedTypeName);
            import.Alias = SerializationHelper.SerializeName(aliasImport.Name);
            _codeFile.Imports.Add(import);
        }

        /// <summary>
        /// With blocks are the only statement this visitor handles: the With expression is stored
        /// on the scope of the statement node.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(WithBlockStatement withStatement) {

            var scope = GetScope(withStatement);
            scope.WithExpression = withStatement.Expression;
        }

        /// <summary>
        /// Sub delegates become DelegateDeclaration types whose base is the intrinsic delegate
        /// type.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(DelegateSubDeclaration delegateSubDeclaration) {

            var scope = GetScope(delegateSubDeclaration);

            // Delegates take no type parameter count, unlike classes and interfaces.
            var delegateType = new Types.DelegateDeclaration(_codeFile.Project.Guid, scope.QualifiedLocation, delegateSubDeclaration.Name.Name, _codeFile);
            delegateType.Parent = scope.GetScopeType();
            SetAccessModifiers(delegateType, delegateSubDeclaration.Modifiers);
            delegateType.Bases.Add(TypeSystem.IntrinsicTypeResolver.DelegateType);

            // The Name node's scope is tagged before registration, so it points at the object
            // built here.
            var nameScope = GetScope(delegateSubDeclaration.Name);
            nameScope.ScopeType = delegateType;

            // AddType's result is ignored; ASTNodes and File below are set on the delegateType
            // built above.
            TypeSystem.AddType(delegateType);
            delegateType.ASTNodes.Add(delegateSubDeclaration);
            delegateType.File = _codeFile;
        }

        /// <summary>
        /// Function delegates are handled the same way as Sub delegates: same type, base, scope
        /// tagging and registration order.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(DelegateFunctionDeclaration delegateFunctionDeclaration) {

            var scope = GetScope(delegateFunctionDeclaration);

            var delegateType = new Types.DelegateDeclaration(_codeFile.Project.Guid, scope.QualifiedLocation, delegateFunctionDeclaration.Name.Name, _codeFile);
            delegateType.Parent = scope.GetScopeType();
            SetAccessModifiers(delegateType, delegateFunctionDeclaration.Modifiers);
            // The intrinsic delegate base is added before registration, as for enums.
            delegateType.Bases.Add(TypeSystem.IntrinsicTypeResolver.DelegateType);

            var nameScope = GetScope(delegateFunctionDeclaration.Name);
            nameScope.ScopeType = delegateType;
            
            // As in the Sub case, AddType's result is not used and the locally built delegateType
            // keeps the node and file.
            TypeSystem.AddType(delegateType);
            delegateType.ASTNodes.Add(delegateFunctionDeclaration);
            delegateType.File = _codeFile;
        }

#endregion

#region Not Implemented Visit

        /// <summary>
        /// These overloads do nothing; the class implements ISyntaxTreeVisitor, so it must supply a
        /// Visit for every node kind, but only the declarations, imports and With blocks above add
        /// anything.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(UnsignedIntegerLiteralExpression unsignedIntegerLiteralExpression) { }
        void ISyntaxTreeVisitor.Visit(VariableDeclaratorCollection variableDeclaratorCollection) { }
        void ISyntaxTreeVisitor.Visit(VariableDeclarator variableDeclarator) { }
        /// <summary>
        /// Inherits and Implements clauses are not read here, so no bases other than the intrinsic
        /// enum and delegate types are added in this pass.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(InheritsDeclaration inheritsDeclaration) { }
        void ISyntaxTreeVisitor.Visit(ImplementsDeclaration implementsDeclaration) { }
        void ISyntaxTreeVisitor.Visit(TypeParameterCollection typeParameterCollection) { }
        /// <summary>
        /// Type parameters are handled through ExtractTypeParameterTypes from their enclosing
        /// declaration, so visiting them directly does nothing.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(TypeParameter typeParameter) { }
        void ISyntaxTreeVisitor.Visit(TypeConstraintCollection typeConstraintCollection) { }
        void ISyntaxTreeVisitor.Visit(DefaultCtorTypeConstraint defaultCtorTypeConstraint) { }
        void ISyntaxTreeVisitor.Visit(AncestorTypeConstraint ancestorTypeConstraint) { }
        void ISyntaxTreeVisitor.Visit(TypeNameCollection typeNameCollection) { }
        void ISyntaxTreeVisitor.Visit(TypeArgumentCollection typeArgumentCollection) { }
        void ISyntaxTreeVisitor.Visit(NamedTypeName namedTypeName) { }
        void ISyntaxTreeVisitor.Visit(IntrinsicTypeName intrinsicTypeName) { }
        void ISyntaxTreeVisitor.Visit(ConstructedTypeName constructedTypeName) { }
        void ISyntaxTreeVisitor.Visit(ArrayTypeName arrayTypeName) { }
        void ISyntaxTreeVisitor.Visit(WhileBlockStatement whileStatement) { }
        void ISyntaxTreeVisitor.Visit(UsingBlockStatement usingBlockStatement) { }
        void ISyntaxTreeVisitor.Visit(TryBlockStatement tryBlockStatement) { }
        void ISyntaxTreeVisitor.Visit(ThrowStatement throwStatement) { }
        void ISyntaxTreeVisitor.Visit(SyncLockBlockStatement syncLockBlockStatement) { }
        void ISyntaxTreeVisitor.Visit(StopStatement stopStatement) { }
        void ISyntaxTreeVisitor.Visit(StatementCollection statementCollection) { }
        void ISyntaxTreeVisitor.Visit(SelectBlockStatement selectBlockStatement) { }
        void ISyntaxTreeVisitor.Visit(ReturnStatement returnStatement) { }
        void ISyntaxTreeVisitor.Visit(ResumeStatement resumeStatement) { }
        void ISyntaxTreeVisitor.Visit(RemoveHandlerStatement removeHandlerStatement) { }
        void ISyntaxTreeVisitor.Visit(RegionStatement regionStatement) { }
        void ISyntaxTreeVisitor.Visit(ReDimStatement reDimStatement) { }
        void ISyntaxTreeVisitor.Visit(RaiseEventStatement raiseEventStatement) { }
        void ISyntaxTreeVisitor.Visit(OnErrorStatement onErrorStatement) { }
        void ISyntaxTreeVisitor.Visit(NextStatement nextStatement) { }
        void ISyntaxTreeVisitor.Visit(MidAssignmentStatement midAssignmentStatement) { }
        void ISyntaxTreeVisitor.Visit(LoopStatement loopStatement) { }
        void ISyntaxTreeVisitor.Visit(LocalDeclarationStatement localDeclarationStatement) { }
        void ISyntaxTreeVisitor.Visit(LineIfStatement lineIfStatement) { }
        void ISyntaxTreeVisitor.Visit(LabelStatement labelStatement) { }
        void ISyntaxTreeVisitor.Visit(IfBlockStatement ifBlockStatement) { }
        void ISyntaxTreeVisitor.Visit(GotoStatement gotoStatement) { }
        void ISyntaxTreeVisitor.Visit(ForEachBlockStatement forEachBlockStatement) { }
        void ISyntaxTreeVisitor.Visit(ForBlockStatement forBlockStatement) { }
        void ISyntaxTreeVisitor.Visit(FinallyStatement finallyStatement) { }
        void ISyntaxTreeVisitor.Visit(FinallyBlockStatement finallyBlockStatement) { }
        void ISyntaxTreeVisitor.Visit(ExitStatement exitStatement) { }
        void ISyntaxTreeVisitor.Visit(ErrorStatement errorStatement) { }
        void ISyntaxTreeVisitor.Visit(EraseStatement eraseStatement) { }
        void ISyntaxTreeVisitor.Visit(EndStatement endStatement) { }
        void ISyntaxTreeVisitor.Visit(EndBlockStatement endBlockStatement) { }
        void ISyntaxTreeVisitor.Visit(EmptyStatement emptyStatement) { }
        void ISyntaxTreeVisitor.Visit(ElseStatement elseStatement) { }
        void ISyntaxTreeVisitor.Visit(ElseIfStatement elseIfStatement) { }
        void ISyntaxTreeVisitor.Visit(ElseIfBlockStatement elseIfBlockStatement) { }
        void ISyntaxTreeVisitor.Visit(ElseBlockStatement elseBlockStatement) { }
        void ISyntaxTreeVisitor.Visit(DoBlockStatement doBlockStatement) { }
        void ISyntaxTreeVisitor.Visit(ContinueStatement continueStatement) { }
        void ISyntaxTreeVisitor.Visit(CompoundAssignmentStatement compoundAssignmentStatement) { }
        void ISyntaxTreeVisitor.Visit(CCIfBlockStatement ccIfBlockStatement) { }
        void ISyntaxTreeVisitor.Visit(CCElseStatement ccElseStatement) { }
        void ISyntaxTreeVisitor.Visit(CCElseIfStatement ccElseIfStatement) { }
        void ISyntaxTreeVisitor.Visit(CCElseIfBlockStatement ccElseIfBlockStatement) { }
        void ISyntaxTreeVisitor.Visit(CCElseBlockStatement ccElseBlockStatement) { }
        void ISyntaxTreeVisitor.Visit(CCConstantDeclarationStatement ccConstantDeclarationStatement) { }
        void ISyntaxTreeVisitor.Visit(CatchStatement catchStatement) { }
        void ISyntaxTreeVisitor.Visit(CatchBlockStatement catchBlockStatement) { }
        void ISyntaxTreeVisitor.Visit(CaseStatement caseStatement) { }
        void ISyntaxTreeVisitor.Visit(CaseElseStatement caseElseStatement) { }
        void ISyntaxTreeVisitor.Visit(CaseElseBlockStatement caseElseBlockStatement) { }
        void ISyntaxTreeVisitor.Visit(CaseBlockStatement caseBlockStatement) { }
        void ISyntaxTreeVisitor.Visit(CallStatement callStatement) { }
        void ISyntaxTreeVisitor.Visit(AssignmentStatement assignmentStatement) { }
        void ISyntaxTreeVisitor.Visit(AddHandlerStatement addHandlerStatement) { }
        void ISyntaxTreeVisitor.Visit(ParameterCollection parameterCollection) { }
        void ISyntaxTreeVisitor.Visit(Parameter parameter) { }
        void ISyntaxTreeVisitor.Visit(VariableNameCollection variableNameCollection) { }
        void ISyntaxTreeVisitor.Visit(VariableName variableName) { }
        void ISyntaxTreeVisitor.Visit(SpecialName specialName) { }
        void ISyntaxTreeVisitor.Visit(SimpleName simpleName) { }
        void ISyntaxTreeVisitor.Visit(QualifiedName qualified) { }
        void ISyntaxTreeVisitor.Visit(NameCollection nameCollection) { }
        void ISyntaxTreeVisitor.Visit(ModifierCollection modifierCollection) { }
        void ISyntaxTreeVisitor.Visit(Modifier modifier) { }
        void ISyntaxTreeVisitor.Visit(VariableListDeclaration variableListDeclaration) { }
        /// <summary>
        /// Member declarations such as subs, functions, properties and events add nothing to the
        /// TypeSystem in this pass.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(SubDeclaration subDeclaration) { }
        void ISyntaxTreeVisitor.Visit(SetAccessorDeclaration setAccessorDeclaration) { }
        void ISyntaxTreeVisitor.Visit(RemoveHandlerAccessorDeclaration removeHandlerAccessorDeclaration) { }
        void ISyntaxTreeVisitor.Visit(RaiseEventAccessorDeclaration raiseEventAccessorDeclaration) { }
        void ISyntaxTreeVisitor.Visit(PropertyDeclaration propertyDeclaration) { }
        void ISyntaxTreeVisitor.Visit(OperatorDeclaration operatorDeclaration) { }
        void ISyntaxTreeVisitor.Visit(GetAccessorDeclaration getAccessorDeclaration) { }
        void ISyntaxTreeVisitor.Visit(FunctionDeclaration functionDeclaration) { }
        void ISyntaxTreeVisitor.Visit(ExternalSubDeclaration externalSubDeclaration) { }
        void ISyntaxTreeVisitor.Visit(ExternalFunctionDeclaration externalFunctionDeclaration) { }
        void ISyntaxTreeVisitor.Visit(EventDeclaration eventDeclaration) { }
        void ISyntaxTreeVisitor.Visit(EnumValueDeclaration enumValueDeclaration) { }
        void ISyntaxTreeVisitor.Visit(CustomEventDeclaration customEventDeclaration) { }
        void ISyntaxTreeVisitor.Visit(ConstructorDeclaration constructorDeclaration) { }
        void ISyntaxTreeVisitor.Visit(AddHandlerAccessorDeclaration addHandlerAccessorDeclaration) { }
        void ISyntaxTreeVisitor.Visit(InitializerCollection initializerCollection) { }
        void ISyntaxTreeVisitor.Visit(ExpressionInitializer expressionInitializer) { }
        void ISyntaxTreeVisitor.Visit(AggregateInitializer aggregateInitializer) { }
        void ISyntaxTreeVisitor.Visit(ImportCollection importCollection) { }
        void ISyntaxTreeVisitor.Visit(OptionDeclaration optionDeclaration) { }
        /// <summary>
        /// Namespaces are not registered as types here; a type's qualified location comes from its
        /// scope.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(NamespaceDeclaration namespaceDeclaration) { }
        void ISyntaxTreeVisitor.Visit(ImportsDeclaration importsDeclaration) { }
        /// <summary>
        /// Reaching the file node itself does nothing; per-file state is set in Scan(CodeFile)
        /// before the walk.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(File file) { }
        void ISyntaxTreeVisitor.Visit(UnaryOperatorExpression unaryOperatorExpression) { }
        void ISyntaxTreeVisitor.Visit(UnaryExpression unaryExpression) { }
        void ISyntaxTreeVisitor.Visit(TypeReferenceExpression typeReferenceExpression) { }
        void ISyntaxTreeVisitor.Visit(TypeOfExpression typeOfExpression) { }
        void ISyntaxTreeVisitor.Visit(TryCastExpression tryCastExpression) { }
        void ISyntaxTreeVisitor.Visit(StringLiteralExpression stringLiteralExpression) { }
        void ISyntaxTreeVisitor.Visit(SimpleNameExpression simpleNameExpression) { }
        void ISyntaxTreeVisitor.Visit(QualifiedExpression qualifiedExpression) { }
        void ISyntaxTreeVisitor.Visit(ParentheticalExpression parentheticalExpression) { }
        void ISyntaxTreeVisitor.Visit(NothingExpression nothingExpression) { }
        void ISyntaxTreeVisitor.Visit(NewExpression newExpression) { }
        void ISyntaxTreeVisitor.Visit(NewAggregateExpression newAggregateExpression) { }
        void ISyntaxTreeVisitor.Visit(IntrinsicCastExpression intrinsicCastExpression) { }
        void ISyntaxTreeVisitor.Visit(IntegerLiteralExpression integerLiteralExpression) { }
        void ISyntaxTreeVisitor.Visit(InstanceExpression instanceExpression) { }
        void ISyntaxTreeVisitor.Visit(GlobalExpression globalExpression) { }
        void ISyntaxTreeVisitor.Visit(GetTypeExpression getTypeExpression) { }
        void ISyntaxTreeVisitor.Visit(GenericQualifiedExpression genericQualifiedExpression) { }
        void ISyntaxTreeVisitor.Visit(FloatingPointLiteralExpression floatingPointLiteralExpression) { }
        void ISyntaxTreeVisitor.Visit(ExpressionCollection expressionCollection) { }
        void ISyntaxTreeVisitor.Visit(DirectCastExpression directCastExpression) { }
        void ISyntaxTreeVisitor.Visit(DictionaryLookupExpression dictionaryLookupExpression) { }
        void ISyntaxTreeVisitor.Visit(DecimalLiteralExpression decimalLiteralExpression) { }
        void ISyntaxTreeVisitor.Visit(DateLiteralExpression dateLiteralExpression) { }
        void ISyntaxTreeVisitor.Visit(CTypeExpression cTypeExpression) { }
        void ISyntaxTreeVisitor.Visit(CharacterLiteralExpression characterLiteralExpression) { }
        void ISyntaxTreeVisitor.Visit(CallOrIndexExpression callOrIndexExpression) { }
        void ISyntaxTreeVisitor.Visit(BooleanLiteralExpression booleanLiteralExpression) { }
        void ISyntaxTreeVisitor.Visit(BinaryOperatorExpression binaryOperatorExpression) { }
        void ISyntaxTreeVisitor.Visit(AddressOfExpression addressOfExpression) { }
        void ISyntaxTreeVisitor.Visit(EndBlockDeclaration endBlockDeclaration) { }
        void ISyntaxTreeVisitor.Visit(EmptyDeclaration emptyDeclaration) { }
        void ISyntaxTreeVisitor.Visit(DeclarationCollection declarationCollection) { }
        void ISyntaxTreeVisitor.Visit(CCIfBlockDeclaration ccIfBlockDeclaration) { }
        void ISyntaxTreeVisitor.Visit(CCElseIfDeclaration ccElseIfDeclaration) { }
        void ISyntaxTreeVisitor.Visit(CCElseIfBlockDeclaration ccElseIfBlockDeclaration) { }
        void ISyntaxTreeVisitor.Visit(CCElseDeclaration ccElseDeclaration) { }
        void ISyntaxTreeVisitor.Visit(CCElseBlockDeclaration ccElseBlockDeclaration) { }
        void ISyntaxTreeVisitor.Visit(CCConstantDeclaration ccConstantDeclaration) { }
        void ISyntaxTreeVisitor.Visit(AttributeDeclaration attributeDeclaration) { }
        void ISyntaxTreeVisitor.Visit(Comment comment) { }
        void ISyntaxTreeVisitor.Visit(RangeCaseClause rangeCaseClause) { }
        void ISyntaxTreeVisitor.Visit(ComparisonCaseClause comparisonCaseClause) { }
        void ISyntaxTreeVisitor.Visit(CaseClauseCollection caseClauseCollection) { }
        void ISyntaxTreeVisitor.Visit(AttributeCollection attributeCollection) { }
        void ISyntaxTreeVisitor.Visit(AttributeBlockCollection attributeBlockCollection) { }
        /// <summary>
        /// Written as VBParser.Attribute because the using System directive also brings
        /// System.Attribute into scope, which would make the bare name ambiguous.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(VBParser.Attribute attribute) { }
        void ISyntaxTreeVisitor.Visit(ArgumentCollection argumentCollection) { }
        void ISyntaxTreeVisitor.Visit(EmptyArgument emptyArgument) { }
        void ISyntaxTreeVisitor.Visit(Argument argument) { }


#endregion

	}
}
