/*
 * Populates an existing TypeSystem with the members and variables declared in every code file of
 * the given projects, together with the base types, implemented types, enum underlying types and
 * type-parameter constraints of declared types. The constructor walks each file's syntax tree at
 * once, with this object as the visitor, and sets _currentCodeFile before each walk; every
 * variable, member and type parameter created during that walk is tagged with that file. Only
 * declaration-related Visit methods do work. Each one looks up the scope that TypeSystem.GetScope
 * returns for a syntax node and resolves type names against that scope's QualifiedLocation. The
 * results are then added to that scope or to the type it owns. The code casts GetScopeType results
 * without null checks, so the scopes and types for these nodes must already be registered before
 * this class is constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVLAFEN.DejaVu.Types;
using EVLAFEN.DejaVu.Scopes;
using EVLAFEN.DejaVu.Members;
using EVLAFEN.DejaVu.ResolveResults;
using TypeName = VBParser.TypeName;
using Name = VBParser.Name;
using SignatureDeclaration = VBParser.SignatureDeclaration;
using MethodDeclaration = EVLAFEN.DejaVu.Members.MethodDeclaration;
using VBParser;
using ClassDeclaration = VBParser.ClassDeclaration;
using StructureDeclaration = VBParser.StructureDeclaration;
using InterfaceDeclaration = VBParser.InterfaceDeclaration;
using ModuleDeclaration = VBParser.ModuleDeclaration;

namespace EVLAFEN.DejaVu
{
    /// <summary>
    /// Acts as a visitor: TreeVisitorWalker calls one Visit overload per node, and the long tail of
    /// empty overloads exists only to satisfy ISyntaxTreeVisitor.
    /// </summary>
    public class MemberAndVariableResolver: ISyntaxTreeVisitor
    {
        /// <summary>
        /// Created with this instance as its visitor, so each Walk call dispatches back into the
        /// Visit methods below.
        /// </summary>
        private TreeVisitorWalker _walker;
        /// <summary>
        /// Shared state for the walk in progress; it is passed to every type lookup and stored on
        /// every VariableDeclaration, member and TypeParameter made during that walk, so it must be
        /// assigned before Walk.
        /// </summary>
        private CodeFile _currentCodeFile;
        /// <summary>
        /// Built on the same TypeSystem; in the shown code it is used only to infer a variable's
        /// type from its initializer when no As clause is given.
        /// </summary>
        private ExpressionResolver _expressionResolver;

        /// <summary>
        /// All resolution happens inside the constructor, so once it returns the TypeSystem's
        /// scopes already hold the new members; there is no separate call to make.
        /// </summary>
        public MemberAndVariableResolver(TypeSystem typeSystem, List<Project> projects)
        {
            _walker = new TreeVisitorWalker(this);
            _expressionResolver = new ExpressionResolver(typeSystem);
            // Must be assigned before Resolve, because every Visit method reads TypeSystem while
            // the walk runs.
            TypeSystem = typeSystem;
            Resolve(projects);
        }

        /// <summary>
        /// Flattens the code files of all projects in list order and walks them one after another;
        /// members from earlier files are therefore already in their scopes when later files are
        /// walked.
        /// </summary>
        private void Resolve(List<Project> projects)
        {
            foreach (CodeFile file in projects.SelectMany(p => p.CodeFiles))
            {
                // Updated before each Walk so that members created while visiting this tree point
                // at the correct file and type lookups use that file's context.
                _currentCodeFile = file;
                _walker.Walk(file.Tree);
            }
        }

        public TypeSystem TypeSystem { get; private set; }

        /// <summary>
        /// The node passed decides which scope comes back: the enum visitor, for instance, resolves
        /// names through the scope of the declaration node but takes the enum type from the scope
        /// of its name node.
        /// </summary>
        private Scope GetScope(Tree node)
        {
            return TypeSystem.GetScope(node);
        }

        /// <summary>
        /// Core variable registration shared by fields, locals, parameters, set-accessor
        /// parameters, catch variables and function-result variables. It records the declaring node
        /// in ASTNodes so the variable can be traced back to source, then adds it to the given
        /// scope.
        /// </summary>
        private void AddVariable(Scope scope, ModifierCollection modifiers, bool local, TypeDeclaration typeDeclaration, SimpleName name, Tree node)
        {
            var member = new VariableDeclaration(_currentCodeFile);
            member.Name = name.Name;
            member.Type = typeDeclaration;
            member.ASTNodes.Add(node);
            member.File = _currentCodeFile;
            // Non-local variables take their access, Shared and Shadows flags from the
            // declaration's modifiers; locals skip the Shared and Shadows setters, so those flags
            // keep whatever defaults VariableDeclaration starts with.
            if (!local)
            {
                SetAccessModifiers(member, modifiers);
                SetShared(member, modifiers);
                SetShadows(member, modifiers);
            }
            else
            {
                // None keeps locals apart from members that have no access keyword, which
                // SetAccessModifiers would otherwise make Public.
                member.AccessModifier = AccessModifier.None;
            }
            scope.AddMember(member, TypeSystem, _currentCodeFile);
        }

        /// <summary>
        /// A null collection counts as having no modifiers, which lets callers pass null for locals
        /// and parameters without a check.
        /// </summary>
        private bool ContainsModifierType(ModifierCollection modifiers, ModifierTypes type)
        {
            if (modifiers == null)
            {
                return false;
            }
            return modifiers.Any(modifier => modifier.ModifierType == type);
        }

        /// <summary>
        /// Assigns the flag outright, so a member without Shadows is explicitly set to false rather
        /// than left untouched.
        /// </summary>
        private void SetShadows(MemberDeclaration type, ModifierCollection modifierCollection)
        {
            type.Shadows = ContainsModifierType(modifierCollection, ModifierTypes.Shadows);
        }


        private void SetShared(MemberDeclaration type, ModifierCollection modifierCollection)
        {
            type.IsShared = ContainsModifierType(modifierCollection, ModifierTypes.Shared);
        }

        /// <summary>
        /// Maps VB access keywords onto AccessModifier. Protected together with Friend wins first,
        /// then Protected, Friend, Public and Private are tried in that order, and Public stays
        /// when none match. For example "Private Shared" gives Private, "Shared" alone gives
        /// Public, and "Protected Friend" gives ProtectedFriend.
        /// </summary>
        private void SetAccessModifiers(MemberDeclaration type, ModifierCollection modifierCollection)
        {
            // Set before the null check, so a null collection or one holding only non-access
            // keywords such as Shared or Shadows leaves the member Public.
            type.AccessModifier = AccessModifier.Public;
            if (modifierCollection == null)
            {
                return;
            }
            // The combined check must come before the single Protected check; otherwise "Protected
            // Friend" would stop at the Protected branch.
            if (ContainsModifierType(modifierCollection, ModifierTypes.Protected) && ContainsModifierType(modifierCollection, ModifierTypes.Friend))
            {
                type.AccessModifier = AccessModifier.ProtectedFriend;
                return;
            }
            if (ContainsModifierType(modifierCollection, ModifierTypes.Protected))
            {
                type.AccessModifier = AccessModifier.Protected;
                return;
            }
            if (ContainsModifierType(modifierCollection, ModifierTypes.Friend))
            {
                type.AccessModifier = AccessModifier.Friend;
                return;
            }
            if (ContainsModifierType(modifierCollection, ModifierTypes.Public))
            {
                type.AccessModifier = AccessModifier.Public;
                return;
            }
            if (ContainsModifierType(modifierCollection, ModifierTypes.Private))
            {
                type.AccessModifier = AccessModifier.Private;
            }
        }

        /// <summary>
        /// Collects the types named in every Implements clause among a block's declarations, in
        /// source order, and resolves each relative to qualifiedPath. A null collection yields an
        /// empty list rather than null.
        /// </summary>
        private List<TypeDeclaration> GetImplementedTypes(DeclarationCollection collection, string qualifiedPath, CodeFile codeFile)
        {
            List<TypeDeclaration> returnValue = new List<TypeDeclaration>();
            if (collection == null)
            {
                return returnValue;
            }
            foreach (var declaration in collection)
            {
                if (declaration.Type == TreeType.ImplementsDeclaration)
                {
                    // A single Implements clause may list several types; each listed name adds one
                    // entry.
                    GetNamedTypes(qualifiedPath, codeFile, returnValue, (declaration as ImplementsDeclaration).ImplementedTypes);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Resolves Inherits clauses against the qualified location of the scope found for the
        /// declaration collection. When at least one base is found it replaces Bases; otherwise
        /// Object is added if Bases is empty. A class, structure or interface without Inherits
        /// therefore ends up with Object as its only base.
        /// </summary>
        private void SetInheritedTypes(DeclarationCollection collection, GenericTypeDeclaration genericDeclaration, string qualifiedPath, CodeFile codeFile)
        {
            List<TypeDeclaration> bases = new List<TypeDeclaration>();
            if (collection != null)
            {
                Scope scope = GetScope(collection);
                foreach (var declaration in collection)
                {
                    if (declaration.Type == TreeType.InheritsDeclaration)
                    {
                        GetNamedTypes(scope.QualifiedLocation, codeFile, bases, (declaration as InheritsDeclaration).InheritedTypes);
                    }
                }
            }

            // Assignment replaces the whole Bases list instead of appending, so any bases
            // registered earlier are dropped whenever Inherits clauses exist.
            if (bases.Count != 0)
            {
                genericDeclaration.Bases = bases;
            }
            // Runs after the replacement as well, but only adds Object when no clause was found
            // and Bases was already empty; existing bases are kept when there is no Inherits
            // clause.
            if (genericDeclaration.Bases.Count == 0)
            {
                genericDeclaration.Bases.Add(TypeSystem.IntrinsicTypeResolver.ObjectType);
            }
        }

        /// <summary>
        /// Each name in the collection appends exactly one entry, the Type of the TypeSystem lookup
        /// result, so list order follows source order.
        /// </summary>
        private void GetNamedTypes(string qualifiedPath, CodeFile codeFile, List<TypeDeclaration> baseTypes, TypeNameCollection collection)
        {
            foreach (var name in collection)
            {
                baseTypes.Add(TypeSystem.GetType(name, qualifiedPath, codeFile).Type);
            }
        }

        /// <summary>
        /// Shared by the class, structure and interface visitors. The type itself comes from the
        /// scope of the block's name node. Implemented types are computed first, bases are set
        /// next, and implemented types are then appended with AddRange, so entries already in
        /// ImplementedTypes are kept.
        /// </summary>
        private void AddInheritanceToGenericBlock(GenericBlockDeclaration genericDeclaration)
        {
            Scope scope = GetScope(genericDeclaration.Name);
            List<TypeDeclaration> implementedTypes = GetImplementedTypes(genericDeclaration.Declarations, scope.QualifiedLocation, _currentCodeFile);
            GenericTypeDeclaration typeDeclaration = scope.GetScopeType() as GenericTypeDeclaration;
            SetInheritedTypes(genericDeclaration.Declarations, typeDeclaration, scope.QualifiedLocation, _currentCodeFile);
            typeDeclaration.ImplementedTypes.AddRange(implementedTypes);
        }

        /// <summary>
        /// Builds one member from any signature-style declaration. It records the AST node and
        /// file, applies access, Shared and Shadows, registers method type parameters, sets the
        /// result type, and turns each parameter into both a ParameterType and a local variable.
        /// The member is added to its scope last. Callers that need extra flags set them before or
        /// after this call.
        /// </summary>
        private void ExtractSignatureMember(SignatureDeclaration parsedSignatureDeclaration, Members.SignatureDeclaration signatureDeclaration)
        {
            signatureDeclaration.ASTNodes.Add(parsedSignatureDeclaration);
            signatureDeclaration.File = _currentCodeFile;
            // Starts as the declaration's own scope; when the signature is generic it is swapped
            // for the type-parameter scope, so result and parameter types resolve where the
            // method's own type parameters are visible.
            Scope scope = GetScope(parsedSignatureDeclaration);
            SetAccessModifiers(signatureDeclaration, parsedSignatureDeclaration.Modifiers);
            SetShared(signatureDeclaration, parsedSignatureDeclaration.Modifiers);
            SetShadows(signatureDeclaration, parsedSignatureDeclaration.Modifiers);
            if (parsedSignatureDeclaration.TypeParameters != null)
            {
                scope = GetScope(parsedSignatureDeclaration.TypeParameters);
                // Links the type-parameter scope back to the signature that declares those
                // parameters.
                scope.TypeParameterSignature = signatureDeclaration;
                // Each type parameter is created with the project's Guid, the type-parameter
                // scope's qualified location, its name and the current file. It is then registered
                // in the TypeSystem so later lookups of that name, including Visit(TypeParameter)
                // below, find this object.
                signatureDeclaration.TypeParameters = parsedSignatureDeclaration.TypeParameters.Select(p => new Types.TypeParameter(_currentCodeFile.Project.Guid,
                    scope.QualifiedLocation, p.TypeName.Name, _currentCodeFile)).ToList();
                foreach (Types.TypeParameter typeParameter in signatureDeclaration.TypeParameters)
                {
                    typeParameter.Parent = scope.GetScopeType();
                    TypeSystem.AddType(typeParameter);
                }
            }
            // Without an As clause a constructor takes the type owned by the scope in use, which
            // is the type-parameter scope when the signature is generic. Every other declaration,
            // including a Function or Property written without As, gets Void.
            if (parsedSignatureDeclaration.ResultType == null)
            {
                if (parsedSignatureDeclaration is VBParser.ConstructorDeclaration)
                {
                    signatureDeclaration.Type = scope.GetScopeType();
                }
                else
                {
                    signatureDeclaration.Type = TypeSystem.IntrinsicTypeResolver.VoidType;
                }
            }
            else
            {
                // Resolved from the possibly swapped scope, so a result type such as T in
                // "Function F(Of T)() As T" finds the type parameter registered above.
                TypeDeclaration typeDeclaration = TypeSystem.GetType(parsedSignatureDeclaration.ResultType, scope.QualifiedLocation,
                        _currentCodeFile).Type;
                signatureDeclaration.Type = typeDeclaration;
            }

            if (parsedSignatureDeclaration.Parameters != null)
            {
                // Every parameter is recorded twice: once in the signature's ParameterTypes for
                // matching calls, and once as a local variable so names in the body can resolve to
                // it.
                foreach (var parameter in parsedSignatureDeclaration.Parameters)
                {
                    TypeDeclaration typeDeclaration = TypeSystem.GetType(parameter, scope.QualifiedLocation,
                        _currentCodeFile).Type;
                    // ByRef, Optional and ParamArray come only from the parameter's own modifiers;
                    // a parameter without ByRef is treated as by value.
                    ParameterType parameterType = new ParameterType
                    {
                        IsByRef = ContainsModifierType(parameter.Modifiers, ModifierTypes.ByRef),
                        Type = typeDeclaration,
                        Name = parameter.VariableName.Name == null ? null : parameter.VariableName.Name.Name,
                        IsOptional = ContainsModifierType(parameter.Modifiers, ModifierTypes.Optional),
                        IsParamArray = ContainsModifierType(parameter.Modifiers, ModifierTypes.ParamArray),
                    };

                    signatureDeclaration.ParameterTypes.Add(parameterType);

                    // Uses the scope of the parameter node itself and passes null modifiers with
                    // local set to true, so the variable gets AccessModifier.None.
                    AddVariable(GetScope(parameter), null, true, typeDeclaration, parameter.VariableName.Name, parameter.VariableName);
                }
            }

            // A declaration without a name node leaves the member's Name null.
            signatureDeclaration.Name = parsedSignatureDeclaration.Name == null ? null : parsedSignatureDeclaration.Name.Name;
            // Looks the scope up again from the declaration node instead of reusing the variable
            // above, so the member lands in the declaration's scope even when the type-parameter
            // scope was used for type resolution.
            GetScope(parsedSignatureDeclaration).AddMember(signatureDeclaration, TypeSystem, _currentCodeFile);
        }
        #region Mandatory Visitor methods

        /// <summary>
        /// Field declarations: the list's modifiers apply to every declarator, and the variables
        /// are registered as non-local members with access, Shared and Shadows taken from those
        /// modifiers.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(VariableListDeclaration variableListDeclaration)
        {
            foreach (VariableDeclarator declarator in variableListDeclaration.VariableDeclarators)
            {
                AddVariableDeclarator(declarator, variableListDeclaration.Modifiers, false);
            }
        }

        /// <summary>
        /// Local Dim statements: modifiers are not read, and every name is registered as a local.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(LocalDeclarationStatement localDeclarationStatement)
        {
            foreach (VariableDeclarator declarator in localDeclarationStatement.VariableDeclarators)
            {
                AddVariableDeclarator(declarator, null, true);
            }
        }

        /// <summary>
        /// Declarators inside a VariableDeclaratorCollection were already handled by the two list
        /// visitors above; returning here stops them being added twice. Any other declarator is
        /// registered as a local.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(VariableDeclarator variableDeclarator)
        {
            if (variableDeclarator.Parent is VariableDeclaratorCollection)
            {
                return;
            }
            AddVariableDeclarator(variableDeclarator, null, true);
        }
        /// <summary>
        /// Each name in a declarator gets its own variable, so "Dim a, b As Integer" adds two. An
        /// explicit As type wins over the initializer, and a declarator with neither adds nothing.
        /// </summary>
        private void AddVariableDeclarator(VariableDeclarator variableDeclarator, ModifierCollection modifierCollection, bool local)
        {
            Scope scope = GetScope(variableDeclarator);
            foreach (var item in variableDeclarator.VariableNames)
            {
                if (variableDeclarator.VariableType != null)
                {
                    AddVariable(variableDeclarator.VariableType, scope, item, modifierCollection, local);
                }
                else if (variableDeclarator.Initializer != null)
                {
                    AddVariable(variableDeclarator.Initializer, scope, item, modifierCollection, local);
                }
            }

        }
        /// <summary>
        /// Infers the type from the initializer expression; when the resolver returns null, the
        /// variable is not registered at all.
        /// </summary>
        private void AddVariable(Initializer initializer, Scope scope, VariableName variableName, ModifierCollection modifiers, bool local)
        {
            ResolveResult rr = _expressionResolver.GetTypeFromInitializer(initializer, _currentCodeFile);
            if (rr == null)
            {
                return;
            }
            TypeDeclaration typeDeclaration = rr.Type;
            SimpleName name = variableName.Name;
            AddVariable(scope, modifiers, local, typeDeclaration, name, variableName);
        }

        /// <summary>
        /// Passes the variable name node to GetType alongside the type name, and resolves relative
        /// to the declarator's scope.
        /// </summary>
        private void AddVariable(TypeName typeName, Scope scope, VariableName variableName, ModifierCollection modifiers, bool local)
        {
            TypeDeclaration typeDeclaration = TypeSystem.GetType(typeName, variableName, scope.QualifiedLocation,
                        _currentCodeFile).Type;
            SimpleName name = variableName.Name;
            AddVariable(scope, modifiers, local, typeDeclaration, name, variableName);
        }

        /// <summary>
        /// The delegate's type comes from the scope of its name node; the Sub form has no result
        /// type, so AddDelegateMethods gives it Void.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(DelegateSubDeclaration delegateSubDeclaration)
        {
            Scope scope = GetScope(delegateSubDeclaration.Name);
            Types.DelegateDeclaration typeDeclaration = scope.GetScopeType() as Types.DelegateDeclaration;
            AddDelegateMethods(delegateSubDeclaration, typeDeclaration);
        }

        /// <summary>
        /// Same path as the Sub form, except that the parsed ResultType becomes the return type of
        /// the synthesized methods.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(DelegateFunctionDeclaration delegateFunctionDeclaration)
        {
            Scope scope = GetScope(delegateFunctionDeclaration.Name);
            Types.DelegateDeclaration typeDeclaration = scope.GetScopeType() as Types.DelegateDeclaration;
            AddDelegateMethods(delegateFunctionDeclaration, typeDeclaration);
        }

        /// <summary>
        /// Adds four public methods to the delegate type: one with an empty name, Invoke,
        /// BeginInvoke and EndInvoke. For "Delegate Function F(a As Integer, ByRef b As String) As
        /// Boolean" this yields Invoke(a, b) As Boolean, BeginInvoke(a, b, DelegateCallback,
        /// DelegateAsyncState) As IAsyncResult, and EndInvoke(b, DelegateAsyncResult) As Boolean.
        /// Parameters here are not registered as variables.
        /// </summary>
        private void AddDelegateMethods(VBParser.DelegateDeclaration parsedDelegateDeclaration, Types.DelegateDeclaration delegateDeclaration)
        {
            Scope scope = GetScope(parsedDelegateDeclaration);
            List<ParameterType> parameters = new List<ParameterType>();

            if (parsedDelegateDeclaration.Parameters != null)
            {
                foreach (var parameter in parsedDelegateDeclaration.Parameters)
                {
                    TypeDeclaration typeDeclaration = TypeSystem.GetType(parameter, scope.QualifiedLocation,
                        _currentCodeFile).Type;
                    // Unlike ExtractSignatureMember, only ByRef is read from the modifiers;
                    // Optional is forced to false and ParamArray is not set.
                    parameters.Add(new ParameterType
                    {
                        IsByRef = ContainsModifierType(parameter.Modifiers, ModifierTypes.ByRef),
                        Type = typeDeclaration,
                        Name = parameter.VariableName.Name == null ? null : parameter.VariableName.Name.Name,
                        IsOptional = false
                    });
                }
            }

            TypeDeclaration returnType;
            if (parsedDelegateDeclaration.ResultType == null)
            {
                returnType = TypeSystem.IntrinsicTypeResolver.VoidType;
            }
            else
            {
                TypeDeclaration typeDeclaration = TypeSystem.GetType(parsedDelegateDeclaration.ResultType, scope.QualifiedLocation,
                        _currentCodeFile).Type;
                returnType = typeDeclaration;
            }


            // Built with no body and no file, since these methods have no source declaration; it
            // shares Invoke's parameters and return type but has an empty name.
            MethodDeclaration member = new MethodDeclaration(null, null);
            member.AccessModifier = AccessModifier.Public;
            member.Name = "";
            member.Parent = delegateDeclaration;
            member.Type = returnType;
            // Each method gets its own copy of the parameter list; BeginInvoke appends to its
            // copy, and the copies keep those extra entries out of the other methods.
            member.ParameterTypes = parameters.ToList();
            delegateDeclaration.Members.Add(member);

            MethodDeclaration member1 = new MethodDeclaration(null, null);
            member1.AccessModifier = AccessModifier.Public;
            member1.Name = "Invoke";
            member1.Parent = delegateDeclaration;
            member1.Type = returnType;
            member1.ParameterTypes = parameters.ToList();
            delegateDeclaration.Members.Add(member1);

            MethodDeclaration member2 = new MethodDeclaration(null, null);
            member2.AccessModifier = AccessModifier.Public;
            member2.Name = "BeginInvoke";
            member2.Parent = delegateDeclaration;
            // BeginInvoke returns IAsyncResult whatever the delegate's return type is.
            member2.Type = TypeSystem.IntrinsicTypeResolver.IAsyncResultType;
            member2.ParameterTypes = parameters.ToList();
            member2.ParameterTypes.Add(new ParameterType
            {
                Type = TypeSystem.IntrinsicTypeResolver.AsyncCallbackType,
                Name = "DelegateCallback", // Name may not match in any other regards
                IsOptional = false
            });
            member2.ParameterTypes.Add(new ParameterType
            {
                Type = TypeSystem.IntrinsicTypeResolver.ObjectType,
                Name = "DelegateAsyncState", // Name may not match in any other regards
                IsOptional = false
            });
            delegateDeclaration.Members.Add(member2);

            MethodDeclaration member3 = new MethodDeclaration(null, null);
            member3.AccessModifier = AccessModifier.Public;
            member3.Name = "EndInvoke";
            member3.Parent = delegateDeclaration;
            member3.Type = returnType;
            // EndInvoke keeps only the ByRef parameters, in order. The new ParameterType objects
            // leave IsByRef unset, then the IAsyncResult parameter is appended last.
            member3.ParameterTypes = parameters.Where(p => p.IsByRef).Select(p => new ParameterType {Type = p.Type, Name = p.Name, IsOptional = false}).ToList();
            member3.ParameterTypes.Add(new ParameterType
            {
                Type = TypeSystem.IntrinsicTypeResolver.IAsyncResultType,
                Name = "DelegateAsyncResult", // Name may not match in any other regards
                IsOptional = false
            });
            delegateDeclaration.Members.Add(member3);
        }

        /// <summary>
        /// A Sub's body statements are handed to the member; with no ResultType,
        /// ExtractSignatureMember gives it Void.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(SubDeclaration subDeclaration)
        {
            MethodDeclaration member = new MethodDeclaration(subDeclaration.Statements, _currentCodeFile);
            ExtractSignatureMember(subDeclaration, member);
        }

        /// <summary>
        /// After the member is built, a local variable named after the function is added in the
        /// scope of the function's name node. That lets assignments to the function name inside the
        /// body resolve as the return value. It must follow ExtractSignatureMember, because
        /// member.Type is only set there.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(FunctionDeclaration functionDeclaration)
        {
            MethodDeclaration member = new MethodDeclaration(functionDeclaration.Statements, _currentCodeFile);
            ExtractSignatureMember(functionDeclaration, member);
            AddVariable(GetScope(functionDeclaration.Name), null, true, member.Type, functionDeclaration.Name, functionDeclaration);
        }

        /// <summary>
        /// Properties are created without statements. IsDefault is set after the member has been
        /// added to its scope, which works because the scope holds this same object.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(VBParser.PropertyDeclaration propertyDeclaration)
        {
            Members.PropertyDeclaration member = new Members.PropertyDeclaration(null, _currentCodeFile);
            ExtractSignatureMember(propertyDeclaration, member);
            member.IsDefault = ContainsModifierType(propertyDeclaration.Modifiers, ModifierTypes.Default);
        }

        /// <summary>
        /// External declarations have no body, so null is passed for the statements; otherwise they
        /// go through the same signature handling as Sub.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ExternalSubDeclaration externalSubDeclaration)
        {
            MethodDeclaration member = new MethodDeclaration(null, _currentCodeFile);
            ExtractSignatureMember(externalSubDeclaration, member);
        }

        void ISyntaxTreeVisitor.Visit(ExternalFunctionDeclaration externalFunctionDeclaration)
        {
            MethodDeclaration member = new MethodDeclaration(null, _currentCodeFile);
            ExtractSignatureMember(externalFunctionDeclaration, member);
        }

        /// <summary>
        /// Events get the shared signature handling only; their type becomes Void unless the
        /// declaration has a ResultType.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(VBParser.EventDeclaration eventDeclaration)
        {
            Members.EventDeclaration member = new Members.EventDeclaration(null, _currentCodeFile);
            ExtractSignatureMember(eventDeclaration, member);
        }

        /// <summary>
        /// Custom events are handled like plain events; their AddHandler, RemoveHandler and
        /// RaiseEvent accessors record nothing below.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CustomEventDeclaration customEventDeclaration)
        {
            Members.EventDeclaration member = new Members.EventDeclaration(null, _currentCodeFile);
            ExtractSignatureMember(customEventDeclaration, member);
        }

        /// <summary>
        /// With no result type, ExtractSignatureMember sets the constructor's type to the type of
        /// the scope it resolves from.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(VBParser.ConstructorDeclaration constructorDeclaration)
        {
            Members.ConstructorDeclaration member = new Members.ConstructorDeclaration(constructorDeclaration.Statements, _currentCodeFile);
            ExtractSignatureMember(constructorDeclaration, member);
        }

        /// <summary>
        /// Operator-specific fields are set before ExtractSignatureMember, so they are already in
        /// place when the member is added to its scope.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(VBParser.OperatorDeclaration operatorDeclaration)
        {
            Members.OperatorDeclaration member = new Members.OperatorDeclaration(operatorDeclaration.Statements, _currentCodeFile);
            member.OperatorToken = operatorDeclaration.OperatorToken;
            member.IsNarrowing = ContainsModifierType(operatorDeclaration.Modifiers, ModifierTypes.Narrowing);
            member.IsWidening = ContainsModifierType(operatorDeclaration.Modifiers, ModifierTypes.Widening);
            ExtractSignatureMember(operatorDeclaration, member);
        }

        /// <summary>
        /// Classes, structures and interfaces share the same base and implements handling; modules
        /// are left out because Visit(ModuleDeclaration) is empty.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ClassDeclaration classDeclaration)
        {
            AddInheritanceToGenericBlock(classDeclaration);
        }

        void ISyntaxTreeVisitor.Visit(StructureDeclaration structureDeclaration)
        {
            AddInheritanceToGenericBlock(structureDeclaration);
        }

        void ISyntaxTreeVisitor.Visit(InterfaceDeclaration interfaceDeclaration)
        {
            AddInheritanceToGenericBlock(interfaceDeclaration);
        }

        /// <summary>
        /// The element type is resolved through the scope of the enum declaration node, while the
        /// enum type itself comes from the scope of its name node. Without an As clause the
        /// underlying type is Int32, as in "Enum Color" with no As.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(VBParser.EnumDeclaration enumDeclaration)
        {
            Scope scope = GetScope(enumDeclaration);
            Types.EnumDeclaration typeDeclaration = GetScope(enumDeclaration.Name).GetScopeType() as Types.EnumDeclaration;
            if (enumDeclaration.ElementType == null)
            {
                typeDeclaration.UnderlyingType = TypeSystem.IntrinsicTypeResolver.Int32Type;
                return;
            }
            typeDeclaration.UnderlyingType = TypeSystem.GetType(enumDeclaration.ElementType, scope.QualifiedLocation,
                _currentCodeFile).Type;
        }

        /// <summary>
        /// Fetches the TypeParameter that ExtractSignatureMember or earlier type registration
        /// placed in the TypeSystem, then fills its constraints. For "Of T As {IComparable, New}"
        /// Constraints becomes [IComparable]; for a bare "Of T" it becomes [Object] unless
        /// constraints were already present.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(VBParser.TypeParameter typeParameter)
        {
            Scope scope = GetScope(typeParameter);
            Types.TypeParameter type = TypeSystem.GetType(typeParameter.TypeName, scope.QualifiedLocation,
                _currentCodeFile, false).Type as Types.TypeParameter;

            List<TypeDeclaration> constraints = new List<TypeDeclaration>();
            if (typeParameter.TypeConstraints != null)
            {
                foreach (TypeConstraint constraint in typeParameter.TypeConstraints)
                {
                    // The New constraint adds no type, and every other constraint is read as an
                    // ancestor constraint naming a type.
                    if (!(constraint is DefaultCtorTypeConstraint))
                    {
                        AncestorTypeConstraint ancestor = constraint as AncestorTypeConstraint;
                        constraints.Add(TypeSystem.GetType(ancestor.TypeName, scope.QualifiedLocation,
                _currentCodeFile).Type);
                    }
                }
            }
            if (constraints.Any())
            {
                // Clearing first replaces earlier constraints instead of accumulating them when
                // the same parameter is visited again.
                type.Constraints.Clear();
                type.Constraints.AddRange(constraints);
            }
            else if (!type.Constraints.Any())
            {
                type.Constraints.Add(TypeSystem.IntrinsicTypeResolver.ObjectType);
            }
        }

        /// <summary>
        /// A Set accessor's declared parameters are registered as locals in their own scopes, with
        /// types resolved from the accessor's scope, so the accessor body can refer to them by
        /// name.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(SetAccessorDeclaration setAccessorDeclaration)
        {
            Scope scope = GetScope(setAccessorDeclaration);
            if (setAccessorDeclaration.Parameters != null)
            {
                foreach (var item in setAccessorDeclaration.Parameters)
                {
                    TypeDeclaration typeDeclaration = TypeSystem.GetType(item, scope.QualifiedLocation,
                        _currentCodeFile).Type;

                    AddVariable(GetScope(item), null, true, typeDeclaration, item.VariableName.Name, item.VariableName);
                }
            }
        }

        /// <summary>
        /// A Catch without a variable name declares nothing; otherwise the exception variable
        /// becomes a local of the catch statement's scope, with the catch statement as its AST
        /// node.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CatchStatement catchStatement)
        {
            if (catchStatement.Name == null)
            {
                return;
            }
            Scope scope = GetScope(catchStatement);
            AddVariable(scope, null, true, 
                TypeSystem.GetType(catchStatement.ExceptionType, scope.QualifiedLocation, _currentCodeFile, false).Type, catchStatement.Name, catchStatement);
        }


        #region Unused Visitor Methods

        /// <summary>
        /// Empty because parameters are already registered through ExtractSignatureMember and the
        /// Set accessor visitor, and delegate parameters are deliberately not turned into
        /// variables.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(Parameter parameter)
        {
        }

        #endregion

        #region Visit useless items
        /// <summary>
        /// The empty overloads below exist to satisfy ISyntaxTreeVisitor; visiting any of these
        /// node kinds records nothing.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(UnsignedIntegerLiteralExpression unsignedIntegerLiteralExpression)
        {
        }

        /// <summary>
        /// Empty because its declarators are handled by the VariableListDeclaration and
        /// LocalDeclarationStatement visitors.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(VariableDeclaratorCollection variableDeclaratorCollection)
        {
        }

        /// <summary>
        /// Modules get no base or implemented-type processing, unlike classes, structures and
        /// interfaces.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ModuleDeclaration moduleDeclaration)
        {
        }

        /// <summary>
        /// Inherits clauses are read by the enclosing class, structure or interface visitor through
        /// SetInheritedTypes, not here.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(InheritsDeclaration inheritsDeclaration)
        {
        }

        /// <summary>
        /// Implements clauses are read by the enclosing block's visitor through
        /// GetImplementedTypes.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ImplementsDeclaration implementsDeclaration)
        {
        }

        void ISyntaxTreeVisitor.Visit(TypeParameterCollection typeParameterCollection)
        {
        }

        void ISyntaxTreeVisitor.Visit(TypeConstraintCollection typeConstraintCollection)
        {
        }

        /// <summary>
        /// Constraints are read from their owning type parameter in Visit(TypeParameter).
        /// </summary>
        void ISyntaxTreeVisitor.Visit(DefaultCtorTypeConstraint defaultCtorTypeConstraint)
        {
        }

        void ISyntaxTreeVisitor.Visit(AncestorTypeConstraint ancestorTypeConstraint)
        {
        }

        void ISyntaxTreeVisitor.Visit(TypeNameCollection typeNameCollection)
        {
        }

        void ISyntaxTreeVisitor.Visit(TypeArgumentCollection typeArgumentCollection)
        {
        }

        void ISyntaxTreeVisitor.Visit(NamedTypeName namedTypeName)
        {
        }

        void ISyntaxTreeVisitor.Visit(IntrinsicTypeName intrinsicTypeName)
        {
        }

        void ISyntaxTreeVisitor.Visit(ConstructedTypeName constructedTypeName)
        {
        }

        void ISyntaxTreeVisitor.Visit(ArrayTypeName arrayTypeName)
        {
        }

        void ISyntaxTreeVisitor.Visit(WithBlockStatement withStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(WhileBlockStatement whileStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(UsingBlockStatement usingBlockStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(TryBlockStatement tryBlockStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(ThrowStatement throwStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(SyncLockBlockStatement syncLockBlockStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(StopStatement stopStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(StatementCollection statementCollection)
        {
        }

        void ISyntaxTreeVisitor.Visit(SelectBlockStatement selectBlockStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(ReturnStatement returnStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(ResumeStatement resumeStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(RemoveHandlerStatement removeHandlerStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(RegionStatement regionStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(ReDimStatement reDimStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(RaiseEventStatement raiseEventStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(OnErrorStatement onErrorStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(NextStatement nextStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(MidAssignmentStatement midAssignmentStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(LoopStatement loopStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(LineIfStatement lineIfStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(LabelStatement labelStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(IfBlockStatement ifBlockStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(GotoStatement gotoStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(ForEachBlockStatement forEachBlockStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(ForBlockStatement forBlockStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(FinallyStatement finallyStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(FinallyBlockStatement finallyBlockStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(ExitStatement exitStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(ErrorStatement errorStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(EraseStatement eraseStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(EndStatement endStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(EndBlockStatement endBlockStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(EmptyStatement emptyStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(ElseStatement elseStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(ElseIfStatement elseIfStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(ElseIfBlockStatement elseIfBlockStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(ElseBlockStatement elseBlockStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(DoBlockStatement doBlockStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(ContinueStatement continueStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(CompoundAssignmentStatement compoundAssignmentStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(CCIfBlockStatement ccIfBlockStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(CCElseStatement ccElseStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(CCElseIfStatement ccElseIfStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(CCElseIfBlockStatement ccElseIfBlockStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(CCElseBlockStatement ccElseBlockStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(CCConstantDeclarationStatement ccConstantDeclarationStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(CatchBlockStatement catchBlockStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(CaseStatement caseStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(CaseElseStatement caseElseStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(CaseElseBlockStatement caseElseBlockStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(CaseBlockStatement caseBlockStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(CallStatement callStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(AssignmentStatement assignmentStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(AddHandlerStatement addHandlerStatement)
        {
        }

        void ISyntaxTreeVisitor.Visit(ParameterCollection parameterCollection)
        {
        }

        void ISyntaxTreeVisitor.Visit(VariableNameCollection variableNameCollection)
        {
        }

        /// <summary>
        /// Variable names are registered through their declarator, parameter, function or catch
        /// statement rather than on their own.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(VariableName variableName)
        {
        }

        void ISyntaxTreeVisitor.Visit(SpecialName specialName)
        {
        }

        void ISyntaxTreeVisitor.Visit(SimpleName simpleName)
        {
        }

        void ISyntaxTreeVisitor.Visit(QualifiedName qualified)
        {
        }

        void ISyntaxTreeVisitor.Visit(NameCollection nameCollection)
        {
        }

        void ISyntaxTreeVisitor.Visit(ModifierCollection modifierCollection)
        {
        }

        void ISyntaxTreeVisitor.Visit(Modifier modifier)
        {
        }

        void ISyntaxTreeVisitor.Visit(RemoveHandlerAccessorDeclaration removeHandlerAccessorDeclaration)
        {
        }

        void ISyntaxTreeVisitor.Visit(RaiseEventAccessorDeclaration raiseEventAccessorDeclaration)
        {
        }

        /// <summary>
        /// Get accessors take no parameters here, so nothing is registered, unlike Set accessors.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(GetAccessorDeclaration getAccessorDeclaration)
        {
        }

        /// <summary>
        /// Enum members are not added as variables or members by this visitor; only the enum's
        /// underlying type is set.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(EnumValueDeclaration enumValueDeclaration)
        {
        }

        /// <summary>
        /// Custom event accessors record nothing; only the event itself is registered by
        /// Visit(CustomEventDeclaration).
        /// </summary>
        void ISyntaxTreeVisitor.Visit(AddHandlerAccessorDeclaration addHandlerAccessorDeclaration)
        {
        }

        void ISyntaxTreeVisitor.Visit(InitializerCollection initializerCollection)
        {
        }

        void ISyntaxTreeVisitor.Visit(ExpressionInitializer expressionInitializer)
        {
        }

        void ISyntaxTreeVisitor.Visit(AggregateInitializer aggregateInitializer)
        {
        }

        void ISyntaxTreeVisitor.Visit(ImportCollection importCollection)
        {
        }

        void ISyntaxTreeVisitor.Visit(NameImport nameImport)
        {
        }

        void ISyntaxTreeVisitor.Visit(AliasImport aliasImport)
        {
        }

        void ISyntaxTreeVisitor.Visit(OptionDeclaration optionDeclaration)
        {
        }

        void ISyntaxTreeVisitor.Visit(NamespaceDeclaration namespaceDeclaration)
        {
        }

        void ISyntaxTreeVisitor.Visit(ImportsDeclaration importsDeclaration)
        {
        }

        void ISyntaxTreeVisitor.Visit(File file)
        {
        }

        void ISyntaxTreeVisitor.Visit(UnaryOperatorExpression unaryOperatorExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(UnaryExpression unaryExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(TypeReferenceExpression typeReferenceExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(TypeOfExpression typeOfExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(TryCastExpression tryCastExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(StringLiteralExpression stringLiteralExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(SimpleNameExpression simpleNameExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(QualifiedExpression qualifiedExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(ParentheticalExpression parentheticalExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(NothingExpression nothingExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(NewExpression newExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(NewAggregateExpression newAggregateExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(IntrinsicCastExpression intrinsicCastExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(IntegerLiteralExpression integerLiteralExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(InstanceExpression instanceExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(GlobalExpression globalExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(GetTypeExpression getTypeExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(GenericQualifiedExpression genericQualifiedExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(FloatingPointLiteralExpression floatingPointLiteralExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(ExpressionCollection expressionCollection)
        {
        }

        void ISyntaxTreeVisitor.Visit(DirectCastExpression directCastExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(DictionaryLookupExpression dictionaryLookupExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(DecimalLiteralExpression decimalLiteralExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(DateLiteralExpression dateLiteralExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(CTypeExpression cTypeExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(CharacterLiteralExpression characterLiteralExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(CallOrIndexExpression callOrIndexExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(BooleanLiteralExpression booleanLiteralExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(BinaryOperatorExpression binaryOperatorExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(AddressOfExpression addressOfExpression)
        {
        }

        void ISyntaxTreeVisitor.Visit(EndBlockDeclaration endBlockDeclaration)
        {
        }

        void ISyntaxTreeVisitor.Visit(EmptyDeclaration emptyDeclaration)
        {
        }

        /// <summary>
        /// The declarations in a collection are read by the block visitors that own them, for their
        /// Inherits and Implements clauses.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(DeclarationCollection declarationCollection)
        {
        }

        void ISyntaxTreeVisitor.Visit(CCIfBlockDeclaration ccIfBlockDeclaration)
        {
        }

        void ISyntaxTreeVisitor.Visit(CCElseIfDeclaration ccElseIfDeclaration)
        {
        }

        void ISyntaxTreeVisitor.Visit(CCElseIfBlockDeclaration ccElseIfBlockDeclaration)
        {
        }

        void ISyntaxTreeVisitor.Visit(CCElseDeclaration ccElseDeclaration)
        {
        }

        void ISyntaxTreeVisitor.Visit(CCElseBlockDeclaration ccElseBlockDeclaration)
        {
        }

        void ISyntaxTreeVisitor.Visit(CCConstantDeclaration ccConstantDeclaration)
        {
        }

        void ISyntaxTreeVisitor.Visit(AttributeDeclaration attributeDeclaration)
        {
        }

        void ISyntaxTreeVisitor.Visit(Comment comment)
        {
        }

        void ISyntaxTreeVisitor.Visit(RangeCaseClause rangeCaseClause)
        {
        }

        void ISyntaxTreeVisitor.Visit(ComparisonCaseClause comparisonCaseClause)
        {
        }

        void ISyntaxTreeVisitor.Visit(CaseClauseCollection caseClauseCollection)
        {
        }

        void ISyntaxTreeVisitor.Visit(AttributeCollection attributeCollection)
        {
        }

        void ISyntaxTreeVisitor.Visit(AttributeBlockCollection attributeBlockCollection)
        {
        }

        void ISyntaxTreeVisitor.Visit(VBParser.Attribute attribute)
        {
        }

        void ISyntaxTreeVisitor.Visit(ArgumentCollection argumentCollection)
        {
        }

        void ISyntaxTreeVisitor.Visit(EmptyArgument emptyArgument)
        {
        }

        void ISyntaxTreeVisitor.Visit(Argument argument)
        {
        }

        #endregion
        #endregion
    }
}
