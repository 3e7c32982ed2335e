/*
 * Walks the parsed syntax trees of a list of projects with a visitor and records, for each node it
 * visits, the Scope object that was current at that moment, so callers can later ask GetScope
 * which scope a node belongs to. All resolution happens in the constructor: each project gets a
 * fresh root namespace scope, and each of its code files is walked from that root. During the walk
 * a cursor tracks the current scope; entering a namespace, type, member or statement block pushes
 * a child scope, and leaving it moves back to the parent. Named scopes carry a dotted
 * QualifiedLocation made from the parent's path plus their own name. Classes and structures first
 * look for an existing scope with the same path and reuse it.
 */
using System;
using System.Collections.Generic;
using EVLAFEN.DejaVu.Scopes;
using VBParser;

namespace EVLAFEN.DejaVu
{
    /// <summary>
    /// The visitor interface is implemented explicitly, so the Visit overloads are reached only
    /// through node.Accept(this), which CallAccept performs. Most overloads follow one pattern:
    /// record the cursor's scope for the node with SetScope, optionally push a scope, visit the
    /// children in source order, then pop. The pairing of push and pop inside one overload keeps
    /// the cursor balanced across the recursive walk.
    /// </summary>
    public class ScopeResolver : ISyntaxTreeVisitor
    {
        #region Scope types


        /// <summary>
        /// Selects which concrete Scope subclass GetNewScopeInstance builds. In the visits below,
        /// Namespace is used for namespace declarations; Type for classes, structures, modules,
        /// interfaces, enums and delegates; Member for subs, functions, constructors, properties,
        /// operators, events and the add, remove and raise accessors of custom events; Block for
        /// statement blocks and for property Get and Set accessors.
        /// </summary>
        private enum ScopeType
        {
            Global,
            Namespace,
            Type,
            Member,
            Block
        };

        #endregion


        #region Constructor and public methods


        /// <summary>Performs scope resolution.</summary>
        /// <param name="projects">The list of projects to be resolved (therefore classes whose member are needed are available).</param>
        public ScopeResolver(List<Project> projects)
        {
            // The map has to exist before Resolve runs, because every visit writes into it. Since
            // the whole walk finishes inside the constructor, GetScope gives complete answers as
            // soon as the object is built.
            Scopes = new Dictionary<ISyntaxTreeNode, Scope>();
            // Projects are processed in list order and all of them write into the one shared node
            // map.
            Resolve(projects, new GlobalScope());
        }


        /// <summary>Gets the scope for the given <see cref="Tree"/>.</summary>
        /// <param name="node">The node whose scope is desired.</param>
        /// <returns>The appropriate scope.</returns>
        public Scope GetScope(Tree node)
        {
            // Nodes the walk never recorded give null instead of throwing. That covers comment
            // nodes, date literals and end-block declarations, whose Visit overloads do not call
            // SetScope, as well as any node that is not part of the resolved projects.
            if(!Scopes.ContainsKey(node))
            {
                return null;
            }

            return Scopes[node];
        }


        #endregion


        #region Private methods


        /// <summary>
        /// Cursor into the scope tree. SetScope attaches this scope to nodes, and StartNewSubScope
        /// hangs new children under it. StartNewSubScope and MoveToScope move it down; EndSubScope,
        /// or restoring a recorded scope, moves it back up.
        /// </summary>
        private Scope _currentScope;
        /// <summary>
        /// Root namespace scope of the project being walked. MoveToScope searches only from here. A
        /// class or structure can therefore reuse a scope created in another file of the same
        /// project, but never one that belongs to a different project.
        /// </summary>
        private Scope _currentAssemblyScope;


        /// <summary>
        /// Each project is resolved in turn. Later projects can add entries to the shared map, and
        /// can overwrite entries for nodes already seen.
        /// </summary>
        private void Resolve(List<Project> projects, Scope globalScope)
        {
            foreach(Project project in projects)
            {
                Resolve(project, globalScope);
            }
        }


        private void Resolve(Project project, Scope globalScope)
        {
            // Each project gets a new root. Its QualifiedLocation is the project's root namespace,
            // which becomes the prefix of every path below it. Example: RootNamespace "MyApp" and
            // a class Customer declared at file level give "MyApp.Customer".
            Scope rootScope = new NamespaceScope();

            // This has to be set before any file of the project is walked, because MoveToScope
            // reads it in the middle of the walk.
            _currentAssemblyScope = rootScope;

            rootScope.QualifiedLocation = project.RootNamespace;

            // All files of a project start from the same root object, so declarations from
            // different files end up in one tree of scopes.
            foreach(CodeFile codeFile in project.CodeFiles)
            {
                Resolve(codeFile, rootScope);
            }
        }


        private void Resolve(CodeFile codeFile, Scope rootScope)
        {
            // Only the file's syntax tree is walked. The CodeFile wrapper gets no entry in the
            // map.
            Resolve(codeFile.Tree, rootScope);
        }


        private void Resolve(ISyntaxTreeNode node, Scope rootScope)
        {
            // The starting node is mapped to the root. If its own Visit overload also calls
            // SetScope, it writes the same scope again, because the cursor is set to the root
            // before dispatch.
            Scopes[node] = rootScope;

            // Resetting the cursor for every file means the position where the previous file's
            // walk ended does not carry into this file. Visit(File) finishes with EndSubScope,
            // which leaves the cursor above the root.
            _currentScope = rootScope;

            // Dispatches to the Visit overload for the tree's concrete node type, which then
            // recurses through the whole file.
            CallAccept(node);
        }


        /// <summary>
        /// Maps each recorded node to its scope, filled by SetScope. The indexer overwrites
        /// existing entries, so a node recorded twice keeps the later scope.
        /// </summary>
        private Dictionary<ISyntaxTreeNode, Scope> Scopes { get; set; }


        /// <summary>
        /// Pushes a scope. The new child starts with a copy of the parent's QualifiedLocation, so
        /// unnamed scopes (blocks, delegates, plain events, accessors) share their parent's path,
        /// and named ones extend it afterwards through DoQualifiedNameStep. Example: inside a
        /// method scope "MyApp.Customer.Save", a For loop's Block scope also reads
        /// "MyApp.Customer.Save".
        /// </summary>
        private void StartNewSubScope(ScopeType scopeType)
        {
            Scope subScope = GetNewScopeInstance(scopeType);
            subScope.SuperScope = _currentScope;
            subScope.QualifiedLocation = _currentScope.QualifiedLocation;

            // SubScopes is created on the first child, so a scope without children keeps a null
            // list. FindScope checks for that null before searching children.
            if(_currentScope.SubScopes == null)
            {
                _currentScope.SubScopes = new List<Scope>();
            }

            // Children are appended in visiting order, which is source order within a file and
            // file order within a project.
            _currentScope.SubScopes.Add(subScope);

            // The cursor moves last. Everything visited before the matching EndSubScope is
            // therefore recorded in this child and nests its own scopes under it.
            _currentScope = subScope;
        }


        private static Scope GetNewScopeInstance(ScopeType scopeType)
        {
            // Each ScopeType value maps to a new instance of its Scope subclass. The caller sets
            // the links and the path.
            switch (scopeType)
            {
                case ScopeType.Global:
                    return new GlobalScope();
                case ScopeType.Namespace:
                    return new NamespaceScope();
                case ScopeType.Type:
                    return new TypeScope();
                case ScopeType.Member:
                    return new MemberScope();
                case ScopeType.Block:
                    return new BlockScope();
                default:
                    // Reached only for a value outside the enum's declared members, such as an
                    // integer cast to ScopeType.
                    throw new Exception("No such scopetype");
            }
        }


        /// <summary>
        /// Returns to the enclosing scope. It has to follow a matching StartNewSubScope, or the
        /// current scope drifts above where the walk actually is.
        /// </summary>
        private void EndSubScope()
        {
            _currentScope = _currentScope.SuperScope;
        }


        /// <summary>
        /// Visits call this first, before any StartNewSubScope. As a result, a node that opens a
        /// scope belongs to the enclosing scope, and only its children land in the new one.
        /// Example: a While statement maps to the method's scope, while the statements in its body
        /// map to the loop's Block scope.
        /// </summary>
        private void SetScope(Tree tree)
        {
            Scopes[tree] = _currentScope;
        }


        /// <summary>
        /// Positions the cursor for a class or structure. It computes the path the declaration
        /// would have under the current scope and searches the project tree for a scope with
        /// exactly that path. If one exists, for example from a Partial class in another file, the
        /// walk continues inside it and the new members are added there. Otherwise a new Type scope
        /// is created under the current scope and named. Example: current "MyApp.Models" and Class
        /// Order(Of T) give "MyApp.Models.Order`1".
        /// </summary>
        private void MoveToScope(GenericBlockDeclaration declaration)
        {
            Scope scope = FindScope(_currentAssemblyScope, GetSteppedQualifiedPath(GetQualifiedNameStep(declaration)));

            if (scope != null)
            {
                // The found scope keeps its original SuperScope, which can belong to another
                // file's part of the tree. That is why the class and structure visits restore the
                // recorded scope at the end instead of calling EndSubScope.
                _currentScope = scope;
            }
            else
            {
                // The new scope must be started before the name step, because the step extends the
                // cursor's copied path. Reversing the two calls would rename the enclosing scope
                // instead.
                StartNewSubScope(ScopeType.Type);
                DoGenericQualifiedNameStep(declaration);
            }
        }


        /// <summary>
        /// Depth-first pre-order search that returns the first scope whose QualifiedLocation equals
        /// the given path, or null. String == is ordinal and case-sensitive, so "MyApp.Order" does
        /// not match "MyApp.order". Because a parent is checked before its children, a match
        /// returns the parent ahead of any unnamed block beneath it that copied the same path.
        /// </summary>
        private Scope FindScope(Scope scope, string QualifiedName)
        {
            if (scope.QualifiedLocation == QualifiedName)
            {
                return scope;
            }

            // A leaf has a null SubScopes list, because StartNewSubScope creates the list only
            // when the first child is added.
            if (scope.SubScopes == null)
            {
                return null;
            }

            // Children are searched in the order they were added, so when two scopes share a path,
            // the one created first wins.
            foreach (Scope subscope in scope.SubScopes)
            {
                Scope result = FindScope(subscope, QualifiedName);

                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }


        /// <summary>
        /// Names the current scope from a syntax name by appending the name's serialized form to
        /// the path.
        /// </summary>
        private void DoQualifiedNameStep(Name step)
        {
            DoQualifiedNameStep(GetQualifiedNameStep(step));
        }


        /// <summary>
        /// Rewrites the path of the cursor's scope in place. It must therefore run right after the
        /// StartNewSubScope that created that scope. Called anywhere else, it would extend the
        /// enclosing scope's path.
        /// </summary>
        private void DoQualifiedNameStep(string step)
        {
            _currentScope.QualifiedLocation = GetSteppedQualifiedPath(step);
        }


        /// <summary>
        /// Computes a path without changing any scope: the current path, a dot, then the step.
        /// Example: "MyApp.Data" and "Customer" give "MyApp.Data.Customer". MoveToScope uses this
        /// to search before it decides whether to create a scope.
        /// </summary>
        private string GetSteppedQualifiedPath(string step)
        {
            return string.Format("{0}.{1}", _currentScope.QualifiedLocation, step);
        }


        /// <summary>
        /// Same as the Name overload but uses the arity-aware step, so generic types are named by
        /// their type-parameter count.
        /// </summary>
        private void DoGenericQualifiedNameStep(GenericBlockDeclaration declaration)
        {
            DoQualifiedNameStep(GetQualifiedNameStep(declaration));
        }


        /// <summary>
        /// The path holds exactly the text that SerializationHelper.SerializeName produces for the
        /// name node.
        /// </summary>
        private string GetQualifiedNameStep(Name step)
        {
            return SerializationHelper.SerializeName(step);
        }


        private string GetQualifiedNameStep(GenericBlockDeclaration declaration)
        {
            // With no type parameters, whether the collection is null or empty, the step is the
            // plain serialized name, the same form modules and enums use.
            if (declaration.TypeParameters == null || declaration.TypeParameters.Count == 0)
            {
                return GetQualifiedNameStep(declaration.Name);
            }

            // Generic form: the simple Name.Name, a backtick, and the number of type parameters.
            // Pair(Of K, V) becomes "Pair`2", so Pair and Pair(Of K, V) under the same parent get
            // different paths.
            return string.Format("{0}`{1}", declaration.Name.Name, declaration.TypeParameters.Count);
        }


        /// <summary>
        /// Shared body for subs, functions and constructors. The caller has already pushed a Member
        /// scope; this method names it after the method and then visits the parts in source order.
        /// Overloads that share a name get identical paths, because only the name is appended.
        /// </summary>
        private void VisitMethod(MethodDeclaration methodDeclaration)
        {
            // Naming comes before any child is visited, so the parameters, type parameters and
            // body are all recorded inside the already-named member scope.
            DoQualifiedNameStep(methodDeclaration.Name);
            CallAccept(methodDeclaration.Attributes);
            CallAccept(methodDeclaration.Modifiers);
            CallAccept(methodDeclaration.Name);
            CallAccept(methodDeclaration.TypeParameters);
            CallAccept(methodDeclaration.Parameters);
            CallAccept(methodDeclaration.ResultTypeAttributes);
            CallAccept(methodDeclaration.ResultType);
            CallAccept(methodDeclaration.ImplementsList);
            CallAccept(methodDeclaration.HandlesList);
            AcceptComments(methodDeclaration);
            // The body's statements are visited while the member scope is current, so every block
            // inside the method nests under it.
            CallAccept(methodDeclaration.Statements);
            CallAccept(methodDeclaration.EndDeclaration);
        }


        /// <summary>
        /// External subs and functions get no scope of their own. Their name, library and alias
        /// literals, parameters and result type are all recorded in the enclosing scope.
        /// </summary>
        private void VisitExternalDeclaration(ExternalDeclaration externalDeclaration)
        {
            CallAccept(externalDeclaration.Attributes);
            CallAccept(externalDeclaration.Modifiers);
            CallAccept(externalDeclaration.Name);
            CallAccept(externalDeclaration.LibLiteral);
            CallAccept(externalDeclaration.AliasLiteral);
            CallAccept(externalDeclaration.Parameters);
            CallAccept(externalDeclaration.ResultTypeAttributes);
            CallAccept(externalDeclaration.ResultType);
            AcceptComments(externalDeclaration);
        }


        /// <summary>
        /// Visits the parts of a class, structure or interface after the caller has positioned the
        /// cursor. It neither pushes nor pops, so leaving the scope is the caller's job.
        /// </summary>
        private void VisitGenericBlock(GenericBlockDeclaration genericBlockDeclaration)
        {
            CallAccept(genericBlockDeclaration.Attributes);
            CallAccept(genericBlockDeclaration.Modifiers);
            CallAccept(genericBlockDeclaration.Name);
            CallAccept(genericBlockDeclaration.TypeParameters);
            AcceptComments(genericBlockDeclaration);
            // Nested declarations are visited while the type's scope is current, so nested types
            // and members become its children.
            CallAccept(genericBlockDeclaration.Declarations);
            CallAccept(genericBlockDeclaration.EndDeclaration);
        }


        /// <summary>
        /// Dispatches each comment attached to a declaration. Visit(Comment) is empty, so this
        /// records nothing, and a null Comments list means there is nothing to do.
        /// </summary>
        private void AcceptComments(Declaration declaration)
        {
            if (declaration.Comments == null)
            {
                return;
            }

            foreach (Comment c in declaration.Comments)
            {
                CallAccept(c);
            }
        }


        private void AcceptComments(Statement statement)
        {
            // Unlike the Declaration overload, this one also accepts a null statement, so callers
            // can pass an optional end statement directly.
            if (statement == null)
            {
                return;
            }

            if (statement.Comments == null)
            {
                return;
            }

            foreach (Comment c in statement.Comments)
            {
                CallAccept(c);
            }
        }


        /// <summary>
        /// Visits each child of a colon-separated list in order. Statement and declaration
        /// collections use it.
        /// </summary>
        private void SerializeColonDelimitedList<T>(ColonDelimitedTreeCollection<T> list) where T : Tree
        {
            foreach (Tree t in list.Children)
            {
                CallAccept(t);
            }
        }


        /// <summary>
        /// Visits each child of a comma-separated list in order. Parameters, arguments, type names,
        /// imports, variable names, initializers and case clauses go through here.
        /// </summary>
        private void SerializeCommaDelimitedList<T>(CommaDelimitedTreeCollection<T> list) where T : Tree
        {
            foreach (Tree t in list.Children)
            {
                CallAccept(t);
            }
        }


        /// <summary>
        /// Single entry point for visiting a child. Optional parts of the tree are null when
        /// absent, and this guard lets every Visit pass them on without checking.
        /// </summary>
        private void CallAccept(ISyntaxTreeNode node)
        {
            if (node == null)
            {
                return;
            }

            node.Accept(this);
        }


        #endregion


        #region ISyntaxTreeVisitor Members


        void ISyntaxTreeVisitor.Visit(VariableDeclaratorCollection variableDeclaratorCollection)
        {
            // The list node records the same scope its items will, since no scope is pushed
            // between them.
            SetScope(variableDeclaratorCollection);

            SerializeCommaDelimitedList(variableDeclaratorCollection);
        }


        /// <summary>
        /// A declarator's names, type, array arguments and initializer all land in the current
        /// scope. In a For, For Each or Using header, that is the loop's own Block scope, because
        /// those visits push the block before visiting the header.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(VariableDeclarator variableDeclarator)
        {
            SetScope(variableDeclarator);

            CallAccept(variableDeclarator.VariableNames);
            CallAccept(variableDeclarator.VariableType);
            CallAccept(variableDeclarator.Arguments);
            CallAccept(variableDeclarator.Initializer);
        }


        void ISyntaxTreeVisitor.Visit(StructureDeclaration structureDeclaration)
        {
            // Recording must come before MoveToScope. The scope stored here is the one the
            // structure was declared in, and the end of this visit reads it back to leave the
            // structure.
            SetScope(structureDeclaration);
            // Only structures and classes go through MoveToScope. Modules, interfaces and enums
            // always push a new scope, even when a scope with the same path already exists.
            MoveToScope(structureDeclaration);

            VisitGenericBlock(structureDeclaration);

            // A reused scope's parent may be another file's namespace, so the walk returns to the
            // scope recorded for the declaration.
            _currentScope = GetScope(structureDeclaration);
        }


        void ISyntaxTreeVisitor.Visit(ModuleDeclaration moduleDeclaration)
        {
            SetScope(moduleDeclaration);

            // Modules always get a new Type scope, named with the plain serialized name. No search
            // for an existing path happens here.
            StartNewSubScope(ScopeType.Type);

            DoQualifiedNameStep(moduleDeclaration.Name);

            CallAccept(moduleDeclaration.Attributes);
            CallAccept(moduleDeclaration.Modifiers);
            CallAccept(moduleDeclaration.Name);
            AcceptComments(moduleDeclaration);
            CallAccept(moduleDeclaration.Declarations);
            CallAccept(moduleDeclaration.EndDeclaration);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(InterfaceDeclaration interfaceDeclaration)
        {
            SetScope(interfaceDeclaration);

            // Interfaces get a new Type scope every time, named with the arity-aware step.
            // IRepository(Of T) under "MyApp" becomes "MyApp.IRepository`1".
            StartNewSubScope(ScopeType.Type);
            DoGenericQualifiedNameStep(interfaceDeclaration);

            VisitGenericBlock(interfaceDeclaration);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(InheritsDeclaration inheritsDeclaration)
        {
            // Inherits and Implements clauses create no scope. The listed type names are recorded
            // in the type's scope, which is current when they are visited.
            SetScope(inheritsDeclaration);

            CallAccept(inheritsDeclaration.InheritedTypes);
            AcceptComments(inheritsDeclaration);
        }


        void ISyntaxTreeVisitor.Visit(ImplementsDeclaration implementsDeclaration)
        {
            SetScope(implementsDeclaration);

            CallAccept(implementsDeclaration.ImplementedTypes);
        }


        void ISyntaxTreeVisitor.Visit(EnumDeclaration enumDeclaration)
        {
            SetScope(enumDeclaration);

            // Enums get a plain-named Type scope. Their value declarations are visited inside it,
            // so each value maps to the enum's scope.
            StartNewSubScope(ScopeType.Type);

            DoQualifiedNameStep(enumDeclaration.Name);

            CallAccept(enumDeclaration.Attributes);
            CallAccept(enumDeclaration.Modifiers);
            CallAccept(enumDeclaration.Name);
            CallAccept(enumDeclaration.ElementType);
            CallAccept(enumDeclaration.Declarations);
            CallAccept(enumDeclaration.EndDeclaration);


            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(DelegateSubDeclaration delegateSubDeclaration)
        {
            SetScope(delegateSubDeclaration);

            // A delegate's scope is pushed but never named, so its QualifiedLocation stays equal
            // to the enclosing type's or namespace's path. Its parameters and type parameters are
            // recorded inside it.
            StartNewSubScope(ScopeType.Type);

            CallAccept(delegateSubDeclaration.Attributes);
            CallAccept(delegateSubDeclaration.Modifiers);
            CallAccept(delegateSubDeclaration.Name);
            CallAccept(delegateSubDeclaration.TypeParameters);
            CallAccept(delegateSubDeclaration.Parameters);
            AcceptComments(delegateSubDeclaration);


            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(DelegateFunctionDeclaration delegateFunctionDeclaration)
        {
            SetScope(delegateFunctionDeclaration);

            // Like the sub delegate, this is an unnamed Type scope. The parameters and result type
            // are recorded inside it.
            StartNewSubScope(ScopeType.Type);

            CallAccept(delegateFunctionDeclaration.Attributes);
            CallAccept(delegateFunctionDeclaration.Modifiers);
            CallAccept(delegateFunctionDeclaration.Name);
            CallAccept(delegateFunctionDeclaration.Parameters);
            CallAccept(delegateFunctionDeclaration.ResultTypeAttributes);
            CallAccept(delegateFunctionDeclaration.ResultType);
            AcceptComments(delegateFunctionDeclaration);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(ClassDeclaration classDeclaration)
        {
            // Recorded before MoveToScope, so the stored scope is the one the class was declared
            // in, not the class's own scope.
            SetScope(classDeclaration);
            MoveToScope(classDeclaration);

            VisitGenericBlock(classDeclaration);

            // As for structures, the walk returns to the scope recorded for the declaration.
            _currentScope = GetScope(classDeclaration);
        }


        void ISyntaxTreeVisitor.Visit(TypeParameterCollection typeParameterCollection)
        {
            // The owning visit has already pushed and named its scope, so type parameter lists are
            // recorded in the scope of the type or method that declares them.
            SetScope(typeParameterCollection);

            SerializeCommaDelimitedList(typeParameterCollection);
        }


        void ISyntaxTreeVisitor.Visit(TypeParameter typeParameter)
        {
            // Each type parameter's name and its constraints share that same scope.
            SetScope(typeParameter);

            CallAccept(typeParameter.TypeName);
            CallAccept(typeParameter.TypeConstraints);
        }


        void ISyntaxTreeVisitor.Visit(TypeConstraintCollection typeConstraintCollection)
        {
            SetScope(typeConstraintCollection);

            SerializeCommaDelimitedList(typeConstraintCollection);
        }


        void ISyntaxTreeVisitor.Visit(DefaultCtorTypeConstraint defaultCtorTypeConstraint)
        {
            // A leaf with no children, so only the node itself is recorded.
            SetScope(defaultCtorTypeConstraint);
        }


        void ISyntaxTreeVisitor.Visit(AncestorTypeConstraint ancestorTypeConstraint)
        {
            SetScope(ancestorTypeConstraint);

            // The constraint's type name is recorded so lookups can find where it was written.
            CallAccept(ancestorTypeConstraint.TypeName);
        }


        void ISyntaxTreeVisitor.Visit(TypeNameCollection typeNameCollection)
        {
            SetScope(typeNameCollection);

            SerializeCommaDelimitedList(typeNameCollection);
        }


        void ISyntaxTreeVisitor.Visit(TypeArgumentCollection typeArgumentCollection)
        {
            SetScope(typeArgumentCollection);

            SerializeCommaDelimitedList(typeArgumentCollection);
        }


        /// <summary>
        /// Type names only record where they are written. Nothing here resolves what the name
        /// refers to.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(NamedTypeName namedTypeName)
        {
            SetScope(namedTypeName);

            CallAccept(namedTypeName.Name);
        }


        void ISyntaxTreeVisitor.Visit(IntrinsicTypeName intrinsicTypeName)
        {
            // A leaf, since intrinsic type names have no child nodes.
            SetScope(intrinsicTypeName);
        }


        void ISyntaxTreeVisitor.Visit(ConstructedTypeName constructedTypeName)
        {
            SetScope(constructedTypeName);

            // A constructed name records both the generic name and its argument list in the
            // current scope.
            CallAccept(constructedTypeName.Name);
            CallAccept(constructedTypeName.TypeArguments);
        }


        void ISyntaxTreeVisitor.Visit(ArrayTypeName arrayTypeName)
        {
            SetScope(arrayTypeName);

            // The element type and any bounds arguments are visited in that order.
            CallAccept(arrayTypeName.ElementTypeName);
            CallAccept(arrayTypeName.Arguments);
        }


        void ISyntaxTreeVisitor.Visit(WithBlockStatement withStatement)
        {
            SetScope(withStatement);
            // The Block scope is pushed before the With expression is visited, so the expression
            // itself is recorded inside the block, together with the body and the End With.
            StartNewSubScope(ScopeType.Block);

            CallAccept(withStatement.Expression);
            CallAccept(withStatement.Statements);
            CallAccept(withStatement.EndStatement);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(WhileBlockStatement whileStatement)
        {
            SetScope(whileStatement);
            // The loop condition and the End While are recorded inside the loop's block, not in
            // the enclosing scope.
            StartNewSubScope(ScopeType.Block);

            CallAccept(whileStatement.Expression);
            AcceptComments(whileStatement);
            CallAccept(whileStatement.Statements);
            CallAccept(whileStatement.EndStatement);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(UsingBlockStatement usingBlockStatement)
        {
            SetScope(usingBlockStatement);
            StartNewSubScope(ScopeType.Block);

            // A Using header holds either a resource expression or declarators. Only one is
            // visited, and the expression takes precedence when it is set. Variables declared in
            // the header belong to the Using block.
            if (usingBlockStatement.Expression != null)
            {
                CallAccept(usingBlockStatement.Expression);
            }
            else
            {
                CallAccept(usingBlockStatement.VariableDeclarators);
            }
            AcceptComments(usingBlockStatement);
            CallAccept(usingBlockStatement.Statements);
            CallAccept(usingBlockStatement.EndStatement);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(TryBlockStatement tryBlockStatement)
        {
            SetScope(tryBlockStatement);
            // The Try block stays current while the catch and finally blocks are visited. Each of
            // them is therefore pushed as a child of the Try block, not as its sibling.
            StartNewSubScope(ScopeType.Block);

            AcceptComments(tryBlockStatement);
            CallAccept(tryBlockStatement.Statements);
            CallAccept(tryBlockStatement.CatchBlockStatements);
            CallAccept(tryBlockStatement.FinallyBlockStatement);
            CallAccept(tryBlockStatement.EndStatement);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(ThrowStatement throwStatement)
        {
            // Throw opens no scope. Its expression is recorded in the current scope.
            SetScope(throwStatement);

            CallAccept(throwStatement.Expression);
            AcceptComments(throwStatement);
        }


        void ISyntaxTreeVisitor.Visit(SyncLockBlockStatement syncLockBlockStatement)
        {
            SetScope(syncLockBlockStatement);
            // The lock expression, the body and the End SyncLock are recorded inside the block.
            StartNewSubScope(ScopeType.Block);

            CallAccept(syncLockBlockStatement.Expression);
            AcceptComments(syncLockBlockStatement);
            CallAccept(syncLockBlockStatement.Statements);
            CallAccept(syncLockBlockStatement.EndStatement);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(StopStatement stopStatement)
        {
            SetScope(stopStatement);

            AcceptComments(stopStatement);
        }


        void ISyntaxTreeVisitor.Visit(StatementCollection statementCollection)
        {
            // A statement list records the same scope as its statements.
            SetScope(statementCollection);

            SerializeColonDelimitedList(statementCollection);
        }


        void ISyntaxTreeVisitor.Visit(SelectBlockStatement selectBlockStatement)
        {
            // Select opens no scope of its own, so the selector expression is recorded in the
            // enclosing scope. Each Case and Case Else block pushes its own Block scope in its own
            // visit, and those scopes are siblings under the current scope.
            SetScope(selectBlockStatement);

            CallAccept(selectBlockStatement.Expression);
            AcceptComments(selectBlockStatement);
            CallAccept(selectBlockStatement.Statements);
            CallAccept(selectBlockStatement.CaseBlockStatements);
            CallAccept(selectBlockStatement.CaseElseBlockStatement);
            CallAccept(selectBlockStatement.EndStatement);
        }


        void ISyntaxTreeVisitor.Visit(ReturnStatement returnStatement)
        {
            // Return opens no scope. Its expression stays in the current scope.
            SetScope(returnStatement);

            CallAccept(returnStatement.Expression);
            AcceptComments(returnStatement);
        }


        void ISyntaxTreeVisitor.Visit(ResumeStatement resumeStatement)
        {
            SetScope(resumeStatement);

            // Only the label form carries a name to visit. Normal and Next have no child nodes.
            switch (resumeStatement.ResumeType)
            {
                case ResumeType.Normal:
                    break;
                case ResumeType.Next:
                    break;
                case ResumeType.Label:
                    CallAccept(resumeStatement.Name);
                    break;
            }
            AcceptComments(resumeStatement);
        }


        void ISyntaxTreeVisitor.Visit(RemoveHandlerStatement removeHandlerStatement)
        {
            // The event name and the delegate expression are recorded in the current scope.
            SetScope(removeHandlerStatement);

            CallAccept(removeHandlerStatement.Name);
            CallAccept(removeHandlerStatement.DelegateExpression);
            AcceptComments(removeHandlerStatement);
        }


        void ISyntaxTreeVisitor.Visit(RegionStatement regionStatement)
        {
            SetScope(regionStatement);

            // A region opens no scope. Declarations inside it stay in the enclosing scope, so
            // regions never change any path.
            CallAccept(regionStatement.Description);
            AcceptComments(regionStatement);
            CallAccept(regionStatement.Declarations);
            CallAccept(regionStatement.EndDeclaration);
        }


        void ISyntaxTreeVisitor.Visit(ReDimStatement reDimStatement)
        {
            // The variables being redimensioned are recorded in the current scope.
            SetScope(reDimStatement);

            CallAccept(reDimStatement.Variables);
            AcceptComments(reDimStatement);
        }


        void ISyntaxTreeVisitor.Visit(RaiseEventStatement raiseEventStatement)
        {
            SetScope(raiseEventStatement);

            CallAccept(raiseEventStatement.Name);
            CallAccept(raiseEventStatement.Arguments);
            AcceptComments(raiseEventStatement);
        }


        void ISyntaxTreeVisitor.Visit(OnErrorStatement onErrorStatement)
        {
            SetScope(onErrorStatement);

            // Only the label form names a target. GoTo0, GoToMinus1, Resume and Normal have
            // nothing to visit.
            switch (onErrorStatement.OnErrorType)
            {
                case OnErrorType.Resume:
                    break;
                case OnErrorType.GoTo0:
                    break;
                case OnErrorType.GoToMinus1:
                    break;
                case OnErrorType.Normal:
                    break;
                case OnErrorType.Label:
                    CallAccept(onErrorStatement.Name);
                    break;
            }
            AcceptComments(onErrorStatement);
        }


        void ISyntaxTreeVisitor.Visit(NextStatement nextStatement)
        {
            SetScope(nextStatement);

            // The variable list of a Next is recorded inside the loop block, because the For and
            // For Each visits handle their Next before popping.
            CallAccept(nextStatement.Variables);
            AcceptComments(nextStatement);
        }


        void ISyntaxTreeVisitor.Visit(MidAssignmentStatement midAssignmentStatement)
        {
            SetScope(midAssignmentStatement);

            // The four parts are visited in written order: target, start, length, source.
            CallAccept(midAssignmentStatement.TargetExpression);
            CallAccept(midAssignmentStatement.StartExpression);
            CallAccept(midAssignmentStatement.LengthExpression);
            CallAccept(midAssignmentStatement.SourceExpression);
            AcceptComments(midAssignmentStatement);
        }


        void ISyntaxTreeVisitor.Visit(LoopStatement loopStatement)
        {
            // When reached from a Do block, this node is visited after the block's EndSubScope, so
            // a trailing loop condition is recorded in the enclosing scope.
            SetScope(loopStatement);

            CallAccept(loopStatement.Expression);
            AcceptComments(loopStatement);
        }


        void ISyntaxTreeVisitor.Visit(LocalDeclarationStatement localDeclarationStatement)
        {
            // Local variables are recorded in whichever block or member scope is current, which is
            // what limits their visibility to that block.
            SetScope(localDeclarationStatement);

            CallAccept(localDeclarationStatement.Modifiers);
            CallAccept(localDeclarationStatement.VariableDeclarators);
            AcceptComments(localDeclarationStatement);
        }


        void ISyntaxTreeVisitor.Visit(LineIfStatement lineIfStatement)
        {
            SetScope(lineIfStatement);

            CallAccept(lineIfStatement.Expression);
            // Two Block scopes are pushed even when there is no Else part, so every single-line If
            // adds exactly two children to the current scope, and the second is empty when
            // ElseStatements is null. The condition stays in the enclosing scope.
            StartNewSubScope(ScopeType.Block);
            CallAccept(lineIfStatement.IfStatements);
            EndSubScope();
            StartNewSubScope(ScopeType.Block);
            CallAccept(lineIfStatement.ElseStatements);
            EndSubScope();
            AcceptComments(lineIfStatement);
        }


        void ISyntaxTreeVisitor.Visit(LabelStatement labelStatement)
        {
            SetScope(labelStatement);

            // The label's name is recorded in the current scope.
            CallAccept(labelStatement.Name);
            AcceptComments(labelStatement);
        }


        void ISyntaxTreeVisitor.Visit(IfBlockStatement ifBlockStatement)
        {
            SetScope(ifBlockStatement);

            CallAccept(ifBlockStatement.Expression);
            AcceptComments(ifBlockStatement);

            // Only the Then part gets a new block here. ElseIf and Else blocks push their own
            // scopes in their own visits, so an If with one ElseIf and an Else produces three
            // sibling Block scopes. The condition and End If stay in the enclosing scope.
            StartNewSubScope(ScopeType.Block);
            CallAccept(ifBlockStatement.Statements);
            EndSubScope();

            CallAccept(ifBlockStatement.ElseIfBlockStatements);
            CallAccept(ifBlockStatement.ElseBlockStatement);
            CallAccept(ifBlockStatement.EndStatement);
        }


        void ISyntaxTreeVisitor.Visit(GotoStatement gotoStatement)
        {
            SetScope(gotoStatement);

            // The target label name is recorded in the current scope.
            CallAccept(gotoStatement.Name);
            AcceptComments(gotoStatement);
        }


        void ISyntaxTreeVisitor.Visit(ForEachBlockStatement forEachBlockStatement)
        {
            SetScope(forEachBlockStatement);
            StartNewSubScope(ScopeType.Block);

            // The control variable is either an existing expression or a new declarator. Because
            // the block was pushed first, either one, and the collection expression, are recorded
            // inside the loop's scope.
            if(forEachBlockStatement.ControlVariableDeclarator == null)
            {
                CallAccept(forEachBlockStatement.ControlExpression);
            }
            else
            {
                CallAccept(forEachBlockStatement.ControlVariableDeclarator);
            }
            CallAccept(forEachBlockStatement.CollectionExpression);
            AcceptComments(forEachBlockStatement);
            CallAccept(forEachBlockStatement.Statements);
            CallAccept(forEachBlockStatement.NextStatement);
            
            EndSubScope();
        }

        
        void ISyntaxTreeVisitor.Visit(ForBlockStatement forBlockStatement)
        {
            SetScope(forBlockStatement);
            StartNewSubScope(ScopeType.Block);

            // The control variable, both bounds and the step expression are all recorded inside
            // the loop's Block scope, because it was pushed before they were visited.
            if(forBlockStatement.ControlVariableDeclarator == null)
            {
                CallAccept(forBlockStatement.ControlExpression);
            }
            else
            {
                CallAccept(forBlockStatement.ControlVariableDeclarator);
            }
            CallAccept(forBlockStatement.LowerBoundExpression);
            CallAccept(forBlockStatement.UpperBoundExpression);
            CallAccept(forBlockStatement.StepExpression);
            AcceptComments(forBlockStatement);
            CallAccept(forBlockStatement.Statements);
            CallAccept(forBlockStatement.NextStatement);

            EndSubScope();
        }

        
        void ISyntaxTreeVisitor.Visit(FinallyStatement finallyStatement)
        {
            // Reached from a FinallyBlockStatement after it pushed its block, so the Finally line
            // is recorded inside the finally scope.
            SetScope(finallyStatement);

            AcceptComments(finallyStatement);
        }


        void ISyntaxTreeVisitor.Visit(FinallyBlockStatement finallyBlockStatement)
        {
            SetScope(finallyBlockStatement);
            // Nested under the Try block, because the Try visit is still current when it reaches
            // this node.
            StartNewSubScope(ScopeType.Block);

            CallAccept(finallyBlockStatement.FinallyStatement);
            AcceptComments(finallyBlockStatement);
            CallAccept(finallyBlockStatement.Statements);

            EndSubScope();
        }

        
        void ISyntaxTreeVisitor.Visit(ExitStatement exitStatement)
        {
            // Exit opens no scope.
            SetScope(exitStatement);

            AcceptComments(exitStatement);
        }


        void ISyntaxTreeVisitor.Visit(ErrorStatement errorStatement)
        {
            SetScope(errorStatement);

            // The error-number expression is recorded in the current scope.
            CallAccept(errorStatement.Expression);
            AcceptComments(errorStatement);
        }


        void ISyntaxTreeVisitor.Visit(EraseStatement eraseStatement)
        {
            SetScope(eraseStatement);

            // The erased variables are recorded in the current scope.
            CallAccept(eraseStatement.Variables);
            AcceptComments(eraseStatement);
        }


        void ISyntaxTreeVisitor.Visit(EndStatement endStatement)
        {
            // A leaf. No comments are dispatched for it either.
            SetScope(endStatement);
        }


        void ISyntaxTreeVisitor.Visit(EndBlockStatement endBlockStatement)
        {
            SetScope(endBlockStatement);

            AcceptComments(endBlockStatement);
        }


        void ISyntaxTreeVisitor.Visit(EmptyStatement emptyStatement)
        {
            SetScope(emptyStatement);

            AcceptComments(emptyStatement);
        }


        void ISyntaxTreeVisitor.Visit(ElseStatement elseStatement)
        {
            SetScope(elseStatement);

            AcceptComments(elseStatement);
        }


        void ISyntaxTreeVisitor.Visit(ElseIfStatement elseIfStatement)
        {
            SetScope(elseIfStatement);

            CallAccept(elseIfStatement.Expression);
            AcceptComments(elseIfStatement);
        }


        void ISyntaxTreeVisitor.Visit(ElseIfBlockStatement elseIfBlockStatement)
        {
            SetScope(elseIfBlockStatement);
            // Each ElseIf gets its own Block scope. The ElseIf condition is recorded inside that
            // block, because the block is pushed first.
            StartNewSubScope(ScopeType.Block);

            CallAccept(elseIfBlockStatement.ElseIfStatement);
            AcceptComments(elseIfBlockStatement);
            CallAccept(elseIfBlockStatement.Statements);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(ElseBlockStatement elseBlockStatement)
        {
            SetScope(elseBlockStatement);
            // The Else keyword line and the Else body are recorded inside the Else block's scope.
            StartNewSubScope(ScopeType.Block);

            CallAccept(elseBlockStatement.ElseStatement);
            AcceptComments(elseBlockStatement);
            CallAccept(elseBlockStatement.Statements);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(DoBlockStatement doBlockStatement)
        {
            SetScope(doBlockStatement);
            // The block is pushed before the leading condition is visited, so a Do While or Do
            // Until condition is recorded inside the block.
            StartNewSubScope(ScopeType.Block);

            CallAccept(doBlockStatement.Expression);
            AcceptComments(doBlockStatement);
            CallAccept(doBlockStatement.Statements);

            // The block is popped before the end statement is visited, so a trailing Loop While or
            // Loop Until condition lands in the enclosing scope.
            EndSubScope();

            CallAccept(doBlockStatement.EndStatement);
        }


        void ISyntaxTreeVisitor.Visit(ContinueStatement continueStatement)
        {
            SetScope(continueStatement);

            AcceptComments(continueStatement);
        }


        void ISyntaxTreeVisitor.Visit(CompoundAssignmentStatement compoundAssignmentStatement)
        {
            // Target and source are recorded in the current scope, in that order.
            SetScope(compoundAssignmentStatement);
            CallAccept(compoundAssignmentStatement.TargetExpression);
            CallAccept(compoundAssignmentStatement.SourceExpression);
            AcceptComments(compoundAssignmentStatement);
        }


        void ISyntaxTreeVisitor.Visit(CCIfBlockStatement ccIfBlockStatement)
        {
            // Conditional-compilation blocks push no scopes. Their statements, else-if and else
            // parts all stay in the current scope.
            SetScope(ccIfBlockStatement);

            CallAccept(ccIfBlockStatement.Expression);
            AcceptComments(ccIfBlockStatement);
            CallAccept(ccIfBlockStatement.Statements);
            CallAccept(ccIfBlockStatement.ElseIfBlockStatements);
            CallAccept(ccIfBlockStatement.ElseBlockStatement);
            // Only the comments of the end statement are dispatched. No scope is recorded for the
            // end node itself, and AcceptComments tolerates a null end statement.
            AcceptComments(ccIfBlockStatement.EndStatement);
        }


        void ISyntaxTreeVisitor.Visit(CCElseStatement ccElseStatement)
        {
            SetScope(ccElseStatement);

            AcceptComments(ccElseStatement);
        }


        void ISyntaxTreeVisitor.Visit(CCElseIfStatement ccElseIfStatement)
        {
            SetScope(ccElseIfStatement);

            // The condition is recorded in the current scope, since conditional-compilation parts
            // never open one.
            CallAccept(ccElseIfStatement.Expression);
            AcceptComments(ccElseIfStatement);
        }


        void ISyntaxTreeVisitor.Visit(CCElseIfBlockStatement ccElseIfBlockStatement)
        {
            SetScope(ccElseIfBlockStatement);

            // No scope is pushed, unlike the ordinary ElseIf block, so these statements share the
            // enclosing scope.
            CallAccept(ccElseIfBlockStatement.ElseIfStatement);
            AcceptComments(ccElseIfBlockStatement);
            CallAccept(ccElseIfBlockStatement.Statements);

        }


        void ISyntaxTreeVisitor.Visit(CCElseBlockStatement ccElseBlockStatement)
        {
            SetScope(ccElseBlockStatement);

            // Same for the conditional-compilation Else part: its statements share the enclosing
            // scope.
            CallAccept(ccElseBlockStatement.ElseStatement);
            AcceptComments(ccElseBlockStatement);
            CallAccept(ccElseBlockStatement.Statements);
        }


        void ISyntaxTreeVisitor.Visit(CCConstantDeclarationStatement ccConstantDeclarationStatement)
        {
            SetScope(ccConstantDeclarationStatement);

            // The nested constant declaration is visited and recorded in the current scope as
            // well.
            CallAccept(ccConstantDeclarationStatement.ConstantDeclaration);
            AcceptComments(ccConstantDeclarationStatement);
        }


        void ISyntaxTreeVisitor.Visit(CatchStatement catchStatement)
        {
            SetScope(catchStatement);

            // Visited after CatchBlockStatement pushed its block, so the catch variable, exception
            // type and filter are recorded inside that catch's scope. Two catch clauses therefore
            // keep their variables in separate scopes.
            CallAccept(catchStatement.Name);
            CallAccept(catchStatement.ExceptionType);
            CallAccept(catchStatement.FilterExpression);
            AcceptComments(catchStatement);
        }


        void ISyntaxTreeVisitor.Visit(CatchBlockStatement catchBlockStatement)
        {
            SetScope(catchBlockStatement);
            // Each catch block gets its own scope under the Try block.
            StartNewSubScope(ScopeType.Block);

            CallAccept(catchBlockStatement.CatchStatement);
            AcceptComments(catchBlockStatement);
            CallAccept(catchBlockStatement.Statements);
            
            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(CaseStatement caseStatement)
        {
            SetScope(caseStatement);

            // The case clauses are recorded inside the Case block, which its parent visit pushed
            // first.
            CallAccept(caseStatement.CaseClauses);
            AcceptComments(caseStatement);
        }


        void ISyntaxTreeVisitor.Visit(CaseElseStatement caseElseStatement)
        {
            SetScope(caseElseStatement);

            AcceptComments(caseElseStatement);
        }


        void ISyntaxTreeVisitor.Visit(CaseElseBlockStatement caseElseBlockStatement)
        {
            SetScope(caseElseBlockStatement);
            // The Case Else block gets its own scope, a sibling of the Case blocks.
            StartNewSubScope(ScopeType.Block);

            CallAccept(caseElseBlockStatement.CaseElseStatement);
            AcceptComments(caseElseBlockStatement);
            CallAccept(caseElseBlockStatement.Statements);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(CaseBlockStatement caseBlockStatement)
        {
            SetScope(caseBlockStatement);
            // Each Case block gets a separate Block scope.
            StartNewSubScope(ScopeType.Block);

            CallAccept(caseBlockStatement.CaseStatement);
            AcceptComments(caseBlockStatement);
            CallAccept(caseBlockStatement.Statements);
            
            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(CallStatement callStatement)
        {
            SetScope(callStatement);

            // The call target and arguments are recorded in the current scope.
            CallAccept(callStatement.TargetExpression);
            CallAccept(callStatement.Arguments);
            AcceptComments(callStatement);
        }


        void ISyntaxTreeVisitor.Visit(AssignmentStatement assignmentStatement)
        {
            SetScope(assignmentStatement);

            // Target and source of a plain assignment are recorded in the current scope.
            CallAccept(assignmentStatement.TargetExpression);
            CallAccept(assignmentStatement.SourceExpression);
            AcceptComments(assignmentStatement);
        }


        void ISyntaxTreeVisitor.Visit(AddHandlerStatement addHandlerStatement)
        {
            SetScope(addHandlerStatement);

            // The event name and delegate are recorded in the current scope.
            CallAccept(addHandlerStatement.Name);
            CallAccept(addHandlerStatement.DelegateExpression);
            AcceptComments(addHandlerStatement);
        }


        void ISyntaxTreeVisitor.Visit(ParameterCollection parameterCollection)
        {
            // Parameters are recorded in the owning member's scope, because the member visit
            // pushes its scope before visiting the parameter list.
            SetScope(parameterCollection);

            SerializeCommaDelimitedList(parameterCollection);
        }


        void ISyntaxTreeVisitor.Visit(Parameter parameter)
        {
            // Each parameter's attributes, modifiers, name, type and default value are recorded in
            // that same member scope.
            SetScope(parameter);

            CallAccept(parameter.Attributes);
            CallAccept(parameter.Modifiers);
            CallAccept(parameter.VariableName);
            CallAccept(parameter.ParameterType);
            if(parameter.Initializer != null)
            {
                CallAccept(parameter.Initializer);
            }
        }


        void ISyntaxTreeVisitor.Visit(VariableNameCollection variableNameCollection)
        {
            SetScope(variableNameCollection);

            SerializeCommaDelimitedList(variableNameCollection);
        }


        void ISyntaxTreeVisitor.Visit(VariableName variableName)
        {
            SetScope(variableName);

            // The identifier and any array modifier are recorded together.
            CallAccept(variableName.Name);
            CallAccept(variableName.ArrayType);
        }


        void ISyntaxTreeVisitor.Visit(SpecialName specialName)
        {
            // A leaf with no children.
            SetScope(specialName);
        }


        void ISyntaxTreeVisitor.Visit(SimpleName simpleName)
        {
            // A leaf. Simple names end the recursion for qualified names.
            SetScope(simpleName);
        }


        void ISyntaxTreeVisitor.Visit(QualifiedName qualifiedName)
        {
            SetScope(qualifiedName);

            // The qualifier is visited before the final name, so the whole chain maps to one
            // scope.
            CallAccept(qualifiedName.Qualifier);
            CallAccept(qualifiedName.Name);
        }


        void ISyntaxTreeVisitor.Visit(NameCollection nameCollection)
        {
            SetScope(nameCollection);

            SerializeCommaDelimitedList(nameCollection);
        }


        void ISyntaxTreeVisitor.Visit(ModifierCollection modifierCollection)
        {
            SetScope(modifierCollection);

            // The modifier collection is enumerated directly instead of through a delimited-list
            // helper, and each modifier is recorded as a leaf.
            foreach (Modifier m in modifierCollection)
            {
                CallAccept(m);
            }
        }


        void ISyntaxTreeVisitor.Visit(VBParser.Modifier modifier)
        {
            SetScope(modifier);
        }


        void ISyntaxTreeVisitor.Visit(VariableListDeclaration variableListDeclaration)
        {
            // Variable list declarations open no scope. They are recorded in whichever type or
            // namespace scope declares them.
            SetScope(variableListDeclaration);

            CallAccept(variableListDeclaration.Attributes);
            CallAccept(variableListDeclaration.Modifiers);
            CallAccept(variableListDeclaration.VariableDeclarators);
            AcceptComments(variableListDeclaration);
        }


        void ISyntaxTreeVisitor.Visit(SubDeclaration subDeclaration)
        {
            SetScope(subDeclaration);
            // The Member scope is pushed here and named inside VisitMethod.
            StartNewSubScope(ScopeType.Member);

            VisitMethod(subDeclaration);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(SetAccessorDeclaration setAccessorDeclaration)
        {
            SetScope(setAccessorDeclaration);
            // Property accessors are Block scopes, never named, so their path equals the
            // property's. Their parameters and statements are recorded inside them.
            StartNewSubScope(ScopeType.Block);

            CallAccept(setAccessorDeclaration.Attributes);
            CallAccept(setAccessorDeclaration.Modifiers);
            CallAccept(setAccessorDeclaration.Parameters);
            AcceptComments(setAccessorDeclaration);
            CallAccept(setAccessorDeclaration.Statements);
            CallAccept(setAccessorDeclaration.EndDeclaration);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(RemoveHandlerAccessorDeclaration removeHandlerAccessorDeclaration)
        {
            SetScope(removeHandlerAccessorDeclaration);
            // Custom event accessors are Member scopes, unlike property accessors, which are Block
            // scopes. They are never named, so their path equals the custom event's.
            StartNewSubScope(ScopeType.Member);

            CallAccept(removeHandlerAccessorDeclaration.Parameters);
            AcceptComments(removeHandlerAccessorDeclaration);
            CallAccept(removeHandlerAccessorDeclaration.Statements);
            CallAccept(removeHandlerAccessorDeclaration.EndStatement);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(RaiseEventAccessorDeclaration raiseEventAccessorDeclaration)
        {
            SetScope(raiseEventAccessorDeclaration);
            // Same as the other custom event accessors: an unnamed Member scope under the event.
            StartNewSubScope(ScopeType.Member);

            CallAccept(raiseEventAccessorDeclaration.Parameters);
            AcceptComments(raiseEventAccessorDeclaration);
            CallAccept(raiseEventAccessorDeclaration.Statements);
            CallAccept(raiseEventAccessorDeclaration.EndStatement);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(PropertyDeclaration propertyDeclaration)
        {
            SetScope(propertyDeclaration);
            // Properties get a named Member scope. Get and Set accessors then nest under it as
            // Block scopes.
            StartNewSubScope(ScopeType.Member);

            DoQualifiedNameStep(propertyDeclaration.Name);

            CallAccept(propertyDeclaration.Attributes);
            CallAccept(propertyDeclaration.Modifiers);
            CallAccept(propertyDeclaration.Name);
            CallAccept(propertyDeclaration.Parameters);
            CallAccept(propertyDeclaration.ResultTypeAttributes);
            CallAccept(propertyDeclaration.ResultType);
            CallAccept(propertyDeclaration.ImplementsList);
            AcceptComments(propertyDeclaration);
            CallAccept(propertyDeclaration.Accessors);
            CallAccept(propertyDeclaration.EndDeclaration);
            
            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(OperatorDeclaration operatorDeclaration)
        {
            SetScope(operatorDeclaration);
            StartNewSubScope(ScopeType.Member);

            // The operator's Name is used only to build the path and is not visited, so no scope
            // is recorded for that name node.
            DoQualifiedNameStep(operatorDeclaration.Name);

            CallAccept(operatorDeclaration.Attributes);
            CallAccept(operatorDeclaration.Modifiers);
            CallAccept(operatorDeclaration.Parameters);
            CallAccept(operatorDeclaration.ResultTypeAttributes);
            CallAccept(operatorDeclaration.ResultType);
            AcceptComments(operatorDeclaration);
            CallAccept(operatorDeclaration.Statements);
            CallAccept(operatorDeclaration.EndDeclaration);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(GetAccessorDeclaration getAccessorDeclaration)
        {
            SetScope(getAccessorDeclaration);
            // An unnamed Block scope under the property, like the Set accessor.
            StartNewSubScope(ScopeType.Block);

            CallAccept(getAccessorDeclaration.Attributes);
            CallAccept(getAccessorDeclaration.Modifiers);
            AcceptComments(getAccessorDeclaration);
            CallAccept(getAccessorDeclaration.Statements);
            CallAccept(getAccessorDeclaration.EndDeclaration);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(FunctionDeclaration functionDeclaration)
        {
            SetScope(functionDeclaration);
            // Functions share VisitMethod with subs and constructors, including how the result
            // type and body are visited.
            StartNewSubScope(ScopeType.Member);

            VisitMethod(functionDeclaration);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(ExternalSubDeclaration externalSubDeclaration)
        {
            SetScope(externalSubDeclaration);

            // External declarations open no scope. VisitExternalDeclaration records all of their
            // parts in the current scope.
            VisitExternalDeclaration(externalSubDeclaration);
        }


        void ISyntaxTreeVisitor.Visit(ExternalFunctionDeclaration externalFunctionDeclaration)
        {
            SetScope(externalFunctionDeclaration);

            VisitExternalDeclaration(externalFunctionDeclaration);
        }


        void ISyntaxTreeVisitor.Visit(EventDeclaration eventDeclaration)
        {
            SetScope(eventDeclaration);
            // Plain events get a Member scope that is never named, so its path equals the
            // enclosing type's.
            StartNewSubScope(ScopeType.Member);
            CallAccept(eventDeclaration.Attributes);
            CallAccept(eventDeclaration.Modifiers);
            CallAccept(eventDeclaration.Name);
            CallAccept(eventDeclaration.Parameters);
            // The result type and its attributes are visited only when AsLocation reports IsValid.
            // Otherwise they are skipped and get no map entries.
            if(eventDeclaration.AsLocation.IsValid)
            {
                CallAccept(eventDeclaration.ResultTypeAttributes);
                CallAccept(eventDeclaration.ResultType);
            }
            CallAccept(eventDeclaration.ImplementsList);
            AcceptComments(eventDeclaration);
            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(EnumValueDeclaration enumValueDeclaration)
        {
            // Each enum value, and the expression that sets it, is recorded in the enum's Type
            // scope.
            SetScope(enumValueDeclaration);

            CallAccept(enumValueDeclaration.Attributes);
            CallAccept(enumValueDeclaration.Modifiers);
            CallAccept(enumValueDeclaration.Name);
            CallAccept(enumValueDeclaration.Expression);
            AcceptComments(enumValueDeclaration);
        }


        void ISyntaxTreeVisitor.Visit(CustomEventDeclaration customEventDeclaration)
        {
            SetScope(customEventDeclaration);
            // A custom event is a named Member scope, as a property is.
            StartNewSubScope(ScopeType.Member);

            DoQualifiedNameStep(customEventDeclaration.Name);

            CallAccept(customEventDeclaration.Attributes);
            CallAccept(customEventDeclaration.Modifiers);
            CallAccept(customEventDeclaration.Name);
            CallAccept(customEventDeclaration.ResultType);
            CallAccept(customEventDeclaration.ImplementsList);
            AcceptComments(customEventDeclaration);
            CallAccept(customEventDeclaration.Accessors);
            CallAccept(customEventDeclaration.EndDeclaration);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(ConstructorDeclaration constructorDeclaration)
        {
            SetScope(constructorDeclaration);
            // Constructors get a Member scope named by VisitMethod, like subs and functions.
            StartNewSubScope(ScopeType.Member);

            VisitMethod(constructorDeclaration);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(AddHandlerAccessorDeclaration addHandlerAccessorDeclaration)
        {
            SetScope(addHandlerAccessorDeclaration);
            StartNewSubScope(ScopeType.Member);

            CallAccept(addHandlerAccessorDeclaration.Parameters);
            AcceptComments(addHandlerAccessorDeclaration);
            CallAccept(addHandlerAccessorDeclaration.Statements);
            CallAccept(addHandlerAccessorDeclaration.EndStatement);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(InitializerCollection initializerCollection)
        {
            // Initializer lists record the scope in which the initialized variable is declared.
            SetScope(initializerCollection);

            SerializeCommaDelimitedList(initializerCollection);
        }


        void ISyntaxTreeVisitor.Visit(ExpressionInitializer expressionInitializer)
        {
            SetScope(expressionInitializer);

            CallAccept(expressionInitializer.Expression);
        }


        void ISyntaxTreeVisitor.Visit(AggregateInitializer aggregateInitializer)
        {
            SetScope(aggregateInitializer);

            // Nested aggregate elements recurse through the same collection and initializer
            // visits.
            CallAccept(aggregateInitializer.Elements);
        }


        void ISyntaxTreeVisitor.Visit(ImportCollection importCollection)
        {
            // Imports are recorded in whatever scope the Imports declaration appears in. At file
            // level, that is the project's root scope.
            SetScope(importCollection);

            SerializeCommaDelimitedList(importCollection);
        }


        void ISyntaxTreeVisitor.Visit(NameImport nameImport)
        {
            SetScope(nameImport);

            CallAccept(nameImport.TypeName);
        }


        void ISyntaxTreeVisitor.Visit(AliasImport aliasImport)
        {
            SetScope(aliasImport);

            // The alias name and the aliased type are both recorded there.
            CallAccept(aliasImport.Name);
            CallAccept(aliasImport.AliasedTypeName);
        }


        void ISyntaxTreeVisitor.Visit(OptionDeclaration optionDeclaration)
        {
            SetScope(optionDeclaration);
            AcceptComments(optionDeclaration);
        }


        void ISyntaxTreeVisitor.Visit(NamespaceDeclaration namespaceDeclaration)
        {
            SetScope(namespaceDeclaration);
            // Namespaces always push a new Namespace scope and never go through FindScope. The
            // same namespace declared in two files therefore produces two sibling scopes with
            // equal paths.
            StartNewSubScope(ScopeType.Namespace);

            // Named by the serialized namespace name. A serialized name "Data" under root "MyApp"
            // gives "MyApp.Data".
            DoQualifiedNameStep(namespaceDeclaration.Name);

            CallAccept(namespaceDeclaration.Attributes);
            CallAccept(namespaceDeclaration.Modifiers);
            CallAccept(namespaceDeclaration.Name);
            AcceptComments(namespaceDeclaration);
            CallAccept(namespaceDeclaration.Declarations);
            CallAccept(namespaceDeclaration.EndDeclaration);

            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(ImportsDeclaration importsDeclaration)
        {
            SetScope(importsDeclaration);

            CallAccept(importsDeclaration.ImportMembers);
            AcceptComments(importsDeclaration);
        }


        void ISyntaxTreeVisitor.Visit(VBParser.File file)
        {
            SetScope(file);

            CallAccept(file.Declarations);

            // Resolve resets the cursor before the next file, so the position this pop leaves
            // behind does not affect other files.
            EndSubScope();
        }


        void ISyntaxTreeVisitor.Visit(UnaryOperatorExpression unaryOperatorExpression)
        {
            SetScope(unaryOperatorExpression);

            // Operator expressions open no scope, so operands are recorded in the enclosing
            // statement's scope.
            CallAccept(unaryOperatorExpression.Operand);
        }


        void ISyntaxTreeVisitor.Visit(UnaryExpression unaryExpression)
        {
            SetScope(unaryExpression);

            CallAccept(unaryExpression.Operand);
        }


        void ISyntaxTreeVisitor.Visit(UnsignedIntegerLiteralExpression unsignedIntegerLiteralExpression)
        {
            SetScope(unsignedIntegerLiteralExpression);
        }


        void ISyntaxTreeVisitor.Visit(TypeReferenceExpression typeReferenceExpression)
        {
            SetScope(typeReferenceExpression);

            // The referenced type name is recorded in the same scope as the expression.
            CallAccept(typeReferenceExpression.TypeName);
        }


        void ISyntaxTreeVisitor.Visit(TypeOfExpression typeOfExpression)
        {
            SetScope(typeOfExpression);

            // The operand is visited before the target type, in written order.
            CallAccept(typeOfExpression.Operand);
            CallAccept(typeOfExpression.Target);
        }


        void ISyntaxTreeVisitor.Visit(TryCastExpression tryCastExpression)
        {
            SetScope(tryCastExpression);

            CallAccept(tryCastExpression.Operand);
            CallAccept(tryCastExpression.Target);
        }


        void ISyntaxTreeVisitor.Visit(StringLiteralExpression stringLiteralExpression)
        {
            SetScope(stringLiteralExpression);
        }


        void ISyntaxTreeVisitor.Visit(SimpleNameExpression simpleNameExpression)
        {
            SetScope(simpleNameExpression);

            // The name node inside the expression is recorded in the same scope.
            CallAccept(simpleNameExpression.Name);
        }


        void ISyntaxTreeVisitor.Visit(QualifiedExpression qualifiedExpression)
        {
            SetScope(qualifiedExpression);

            // The qualifier is visited before the member name, so each part of a dotted expression
            // is recorded.
            CallAccept(qualifiedExpression.Qualifier);
            CallAccept(qualifiedExpression.Name);
        }


        void ISyntaxTreeVisitor.Visit(ParentheticalExpression parentheticalExpression)
        {
            SetScope(parentheticalExpression);

            CallAccept(parentheticalExpression.Operand);
        }


        void ISyntaxTreeVisitor.Visit(NothingExpression nothingExpression)
        {
            SetScope(nothingExpression);
        }



        void ISyntaxTreeVisitor.Visit(NewExpression newExpression)
        {
            SetScope(newExpression);

            // The created type and the constructor arguments are recorded in the current scope.
            CallAccept(newExpression.Target);
            CallAccept(newExpression.Arguments);
        }


        void ISyntaxTreeVisitor.Visit(NewAggregateExpression newAggregateExpression)
        {
            SetScope(newAggregateExpression);

            CallAccept(newAggregateExpression.Target);
            // The type and the aggregate initializer of the array creation are recorded in the
            // current scope.
            CallAccept(newAggregateExpression.Initializer);
        }


        void ISyntaxTreeVisitor.Visit(IntrinsicCastExpression intrinsicCastExpression)
        {
            SetScope(intrinsicCastExpression);

            CallAccept(intrinsicCastExpression.Operand);
        }


        void ISyntaxTreeVisitor.Visit(IntegerLiteralExpression integerLiteralExpression)
        {
            SetScope(integerLiteralExpression);
        }


        void ISyntaxTreeVisitor.Visit(InstanceExpression instanceExpression)
        {
            SetScope(instanceExpression);
        }


        void ISyntaxTreeVisitor.Visit(GlobalExpression globalExpression)
        {
            SetScope(globalExpression);
        }


        void ISyntaxTreeVisitor.Visit(GetTypeExpression getTypeExpression)
        {
            SetScope(getTypeExpression);

            // The target type name of GetType is recorded in the current scope.
            CallAccept(getTypeExpression.Target);
        }


        void ISyntaxTreeVisitor.Visit(GenericQualifiedExpression genericQualifiedExpression)
        {
            SetScope(genericQualifiedExpression);

            // The base expression is visited before its type arguments.
            CallAccept(genericQualifiedExpression.Base);
            CallAccept(genericQualifiedExpression.TypeArguments);
        }


        void ISyntaxTreeVisitor.Visit(FloatingPointLiteralExpression floatingPointLiteralExpression)
        {
            SetScope(floatingPointLiteralExpression);
        }


        void ISyntaxTreeVisitor.Visit(ExpressionCollection expressionCollection)
        {
            SetScope(expressionCollection);

            // Expression lists record the current scope for each element, in order.
            SerializeCommaDelimitedList(expressionCollection);
        }


        void ISyntaxTreeVisitor.Visit(DirectCastExpression directCastExpression)
        {
            SetScope(directCastExpression);

            CallAccept(directCastExpression.Operand);
            CallAccept(directCastExpression.Target);
        }


        void ISyntaxTreeVisitor.Visit(DictionaryLookupExpression dictionaryLookupExpression)
        {
            SetScope(dictionaryLookupExpression);

            // The qualifier is visited before the looked-up name.
            CallAccept(dictionaryLookupExpression.Qualifier);
            CallAccept(dictionaryLookupExpression.Name);
        }


        void ISyntaxTreeVisitor.Visit(DecimalLiteralExpression decimalLiteralExpression)
        {
            SetScope(decimalLiteralExpression);
        }

        /// <summary>
        /// Records nothing, so GetScope returns null for date literals.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(DateLiteralExpression dateLiteralExpression)
        {
        }


        void ISyntaxTreeVisitor.Visit(CTypeExpression cTypeExpression)
        {
            SetScope(cTypeExpression);

            CallAccept(cTypeExpression.Operand);
            CallAccept(cTypeExpression.Target);
        }


        void ISyntaxTreeVisitor.Visit(CharacterLiteralExpression characterLiteralExpression)
        {
            SetScope(characterLiteralExpression);
        }


        void ISyntaxTreeVisitor.Visit(CallOrIndexExpression callOrIndexExpression)
        {
            SetScope(callOrIndexExpression);
            // The target expression is visited before the argument list.
            CallAccept(callOrIndexExpression.TargetExpression);
            CallAccept(callOrIndexExpression.Arguments);
        }


        void ISyntaxTreeVisitor.Visit(BooleanLiteralExpression booleanLiteralExpression)
        {
            SetScope(booleanLiteralExpression);
        }


        void ISyntaxTreeVisitor.Visit(BinaryOperatorExpression binaryOperatorExpression)
        {
            SetScope(binaryOperatorExpression);

            // The left operand is visited before the right one.
            CallAccept(binaryOperatorExpression.LeftOperand);
            CallAccept(binaryOperatorExpression.RightOperand);
        }


        void ISyntaxTreeVisitor.Visit(AddressOfExpression addressOfExpression)
        {
            SetScope(addressOfExpression);

            CallAccept(addressOfExpression.Operand);
        }


        /// <summary>
        /// Only comments are dispatched. The end-block node itself is not recorded, so GetScope
        /// returns null for it.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(EndBlockDeclaration endBlockDeclaration)
        {
            AcceptComments(endBlockDeclaration);
        }


        void ISyntaxTreeVisitor.Visit(EmptyDeclaration emptyDeclaration)
        {
            // An empty declaration is still recorded, so blank lines inside a type get a map
            // entry.
            SetScope(emptyDeclaration);
            AcceptComments(emptyDeclaration);
        }


        void ISyntaxTreeVisitor.Visit(DeclarationCollection declarationCollection)
        {
            SetScope(declarationCollection);

            // Declaration lists record the same scope as the declarations they contain.
            SerializeColonDelimitedList(declarationCollection);
        }


        void ISyntaxTreeVisitor.Visit(CCIfBlockDeclaration ccIfBlockDeclaration)
        {
            // Conditional-compilation blocks at declaration level push no scopes either.
            // Declarations inside them join the enclosing scope.
            SetScope(ccIfBlockDeclaration);

            CallAccept(ccIfBlockDeclaration.Expression);
            AcceptComments(ccIfBlockDeclaration);
            CallAccept(ccIfBlockDeclaration.Declarations);
            CallAccept(ccIfBlockDeclaration.ElseIfBlockDeclarations);
            CallAccept(ccIfBlockDeclaration.ElseBlockDeclaration);
            // As with the statement form, only the end declaration's comments are dispatched, and
            // the node itself gets no map entry.
            AcceptComments(ccIfBlockDeclaration.EndDeclaration);
        }


        void ISyntaxTreeVisitor.Visit(CCElseIfDeclaration ccElseIfDeclaration)
        {
            SetScope(ccElseIfDeclaration);

            CallAccept(ccElseIfDeclaration.Expression);
            AcceptComments(ccElseIfDeclaration);
        }


        void ISyntaxTreeVisitor.Visit(CCElseIfBlockDeclaration ccElseIfBlockDeclaration)
        {
            SetScope(ccElseIfBlockDeclaration);

            CallAccept(ccElseIfBlockDeclaration.ElseIfStatement);
            AcceptComments(ccElseIfBlockDeclaration);
            // The declarations of this branch stay in the enclosing scope.
            CallAccept(ccElseIfBlockDeclaration.Declarations);

        }


        void ISyntaxTreeVisitor.Visit(CCElseDeclaration ccElseDeclaration)
        {
            SetScope(ccElseDeclaration);

            AcceptComments(ccElseDeclaration);
        }


        void ISyntaxTreeVisitor.Visit(CCElseBlockDeclaration ccElseBlockDeclaration)
        {
            SetScope(ccElseBlockDeclaration);

            CallAccept(ccElseBlockDeclaration.ElseDeclaration);
            AcceptComments(ccElseBlockDeclaration);
            // The declarations of the Else branch also stay in the enclosing scope.
            CallAccept(ccElseBlockDeclaration.Declarations);
        }


        void ISyntaxTreeVisitor.Visit(CCConstantDeclaration ccConstantDeclaration)
        {
            SetScope(ccConstantDeclaration);

            // The constant's name and value expression are recorded in the current scope.
            CallAccept(ccConstantDeclaration.Name);
            CallAccept(ccConstantDeclaration.Expression);
            AcceptComments(ccConstantDeclaration);
        }


        void ISyntaxTreeVisitor.Visit(AttributeDeclaration attributeDeclaration)
        {
            SetScope(attributeDeclaration);

            // Attribute declarations record their attribute blocks in the current scope.
            CallAccept(attributeDeclaration.Attributes);
            AcceptComments(attributeDeclaration);
        }


        /// <summary>
        /// Empty, so comment nodes never receive a scope, even though AcceptComments dispatches
        /// them here.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(VBParser.Comment comment)
        {
        }


        void ISyntaxTreeVisitor.Visit(RangeCaseClause rangeCaseClause)
        {
            SetScope(rangeCaseClause);

            // The range expression is recorded in the Case block's scope.
            CallAccept(rangeCaseClause.RangeExpression);
        }


        void ISyntaxTreeVisitor.Visit(ComparisonCaseClause comparisonCaseClause)
        {
            SetScope(comparisonCaseClause);

            // The comparison operand is recorded in the Case block's scope.
            CallAccept(comparisonCaseClause.Operand);
        }


        void ISyntaxTreeVisitor.Visit(CaseClauseCollection caseClauseCollection)
        {
            SetScope(caseClauseCollection);

            SerializeCommaDelimitedList(caseClauseCollection);
        }


        void ISyntaxTreeVisitor.Visit(AttributeCollection attributeCollection)
        {
            SetScope(attributeCollection);

            SerializeCommaDelimitedList(attributeCollection);
        }


        void ISyntaxTreeVisitor.Visit(AttributeBlockCollection attributeBlockCollection)
        {
            SetScope(attributeBlockCollection);

            // Each attribute block is enumerated directly and visited as its own comma-separated
            // collection.
            foreach (AttributeCollection attributeCollection in attributeBlockCollection)
            {
                CallAccept(attributeCollection);
            }
        }


        void ISyntaxTreeVisitor.Visit(VBParser.Attribute attribute)
        {
            SetScope(attribute);

            // The attribute's name and arguments are recorded in the scope of the declaration the
            // attribute is attached to.
            CallAccept(attribute.Name);
            CallAccept(attribute.Arguments);
        }


        void ISyntaxTreeVisitor.Visit(ArgumentCollection argumentCollection)
        {
            SetScope(argumentCollection);

            SerializeCommaDelimitedList(argumentCollection);
        }


        void ISyntaxTreeVisitor.Visit(Argument argument)
        {
            SetScope(argument);

            // A named argument records its name as well as its expression.
            CallAccept(argument.Name);
            CallAccept(argument.Expression);
        }


        void ISyntaxTreeVisitor.Visit(EmptyArgument emptyArgument)
        {
            // Omitted arguments have no children, but they still get a map entry so every argument
            // position can be looked up.
            SetScope(emptyArgument);
        }


        #endregion
    }
}
