/*
 * Walks a parsed VB syntax tree depth-first, reporting each parent before its children, and passes
 * most nodes to one of two client objects chosen at construction. Walk gives the root to
 * CallAccept, which ignores null and calls Accept with this walker, so the node dispatches back
 * into the matching explicit Visit overload here. A typical Visit method reports the node, then
 * sends its child parts back through CallAccept in source order, using the list helpers for
 * delimited collections and AcceptComments for attached comments. A plain ISyntaxTreeVisitor is
 * told about every node it receives and cannot stop the descent. An ISyntaxTreeCaller<bool>
 * returns true from VisitCall to skip that node's whole subtree.
 */
using VBParser;

namespace EVLAFEN.DejaVu
{
    public class TreeVisitorWalker : ISyntaxTreeVisitor
    {
        /// <summary>
        /// The passive client, set only by the first constructor. It is told about each node before
        /// that node's children are walked, but it has no say over whether the walk descends.
        /// </summary>
        ISyntaxTreeVisitor _visitor = null;
        /// <summary>
        /// The pruning client, set only by the second constructor. Whenever this field is non-null,
        /// every reporting Visit method asks it instead of _visitor. Each constructor assigns
        /// exactly one of the two fields, and the other keeps its null initializer for the walker's
        /// lifetime.
        /// </summary>
        ISyntaxTreeCaller<bool> _callVisitor = null;
        /// <summary>
        /// Passive mode. The argument must not be null. With _callVisitor left null, every
        /// reporting Visit method calls _visitor directly, so a null visitor would throw
        /// NullReferenceException at the first node reached.
        /// </summary>
        public TreeVisitorWalker(ISyntaxTreeVisitor visitor)
        {
            _visitor = visitor;
        }
        /// <summary>
        /// Pruning mode. _visitor stays null and is never read, because each reporting Visit method
        /// tests _callVisitor first. A null argument would send those methods into the _visitor
        /// branch, which would then throw NullReferenceException.
        /// </summary>
        public TreeVisitorWalker(ISyntaxTreeCaller<bool> callVisitor)
        {
            _callVisitor = callVisitor;
        }
        
        /// <summary>
        /// This is the only public entry point. A null root passes through CallAccept and does
        /// nothing. The walker holds no per-walk state beyond the call stack, so one instance can
        /// walk several trees one after another. A Visit overload can also serve as the root when
        /// it is reached through Walk.
        /// </summary>
        public void Walk(ISyntaxTreeNode node)
        {
            CallAccept(node);
        }

        #region ISyntaxTreeVisitor Members

        /// <summary>
        /// Reports the declarator list as a whole before any single declarator. A pruning caller
        /// that returns true here hides every declarator in the list, together with their names,
        /// types and initializers.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(VariableDeclaratorCollection variableDeclaratorCollection)
        {
            // Every reporting Visit method opens with this two-way dispatch. In pruning mode,
            // VisitCall returning true means the node is handled and none of its children are
            // walked, while false lets the walk continue into them. In passive mode the visitor is
            // told first and the children are always walked, which gives a plain pre-order
            // traversal. No node is ever reported to both clients.
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(variableDeclaratorCollection))
                    return;
            }
            else
                _visitor.Visit(variableDeclaratorCollection);

        	// Each element of the comma-separated list goes through CallAccept in list order. A
        	// null element is skipped instead of throwing.
        	SerializeCommaDelimitedList(variableDeclaratorCollection);

        }

        void ISyntaxTreeVisitor.Visit(VariableDeclarator variableDeclarator)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(variableDeclarator))
                    return;
            }
            else
                _visitor.Visit(variableDeclarator);

            // Names come first, then the type, then the arguments and the initializer, which is the
            // order they take in the declaration. Any part that is absent is null, and CallAccept
            // skips it.
            CallAccept(variableDeclarator.VariableNames);
            CallAccept(variableDeclarator.VariableType);
            CallAccept(variableDeclarator.Arguments);
            CallAccept(variableDeclarator.Initializer);
        }

        /// <summary>
        /// Structures have the same shape as classes and interfaces. VisitGenericBlock walks
        /// attributes, modifiers, name, type parameters, comments, member declarations and the end
        /// declaration, in that order.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(StructureDeclaration structureDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(structureDeclaration))
                    return;
            }
            else
                _visitor.Visit(structureDeclaration);

            VisitGenericBlock(structureDeclaration);
        }

        /// <summary>
        /// Modules are walked here directly and not through VisitGenericBlock. The sequence is the
        /// same except that there are no type parameters to visit.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ModuleDeclaration moduleDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(moduleDeclaration))
                    return;
            }
            else
                _visitor.Visit(moduleDeclaration);

            CallAccept(moduleDeclaration.Attributes);
            CallAccept(moduleDeclaration.Modifiers);
            CallAccept(moduleDeclaration.Name);
            // Comments attached to the declaration are visited after the header parts and before
            // the members. Most block walks in this class put them in this position.
            AcceptComments(moduleDeclaration);
            CallAccept(moduleDeclaration.Declarations);
            // The closing declaration is walked last, so a client that tracks nesting meets it
            // only after every member of the module.
            CallAccept(moduleDeclaration.EndDeclaration);
        }

        /// <summary>
        /// Interfaces reuse the shared block walk, exactly as classes and structures do.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(InterfaceDeclaration interfaceDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(interfaceDeclaration))
                    return;
            }
            else
                _visitor.Visit(interfaceDeclaration);

            VisitGenericBlock(interfaceDeclaration);
        }
        
        /// <summary>
        /// The inherited type list is walked first and the comments second. A pruning caller that
        /// returns true here sees none of the inherited type names.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(InheritsDeclaration inheritsDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(inheritsDeclaration))
                    return;
            }
            else
                _visitor.Visit(inheritsDeclaration);

            CallAccept(inheritsDeclaration.InheritedTypes);
            AcceptComments(inheritsDeclaration);
        }

        /// <summary>
        /// Only the implemented type list is walked below this declaration, one type name at a time
        /// through the comma-list helper.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ImplementsDeclaration implementsDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(implementsDeclaration))
                    return;
            }
            else
                _visitor.Visit(implementsDeclaration);

            CallAccept(implementsDeclaration.ImplementedTypes);
        }
        
        /// <summary>
        /// In an enum the underlying element type takes the place that type parameters have in
        /// other blocks. It is visited between the name and the value declarations, and if it is
        /// null CallAccept skips it.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(EnumDeclaration enumDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(enumDeclaration))
                    return;
            }
            else
                _visitor.Visit(enumDeclaration);

            CallAccept(enumDeclaration.Attributes);
            CallAccept(enumDeclaration.Modifiers);
            CallAccept(enumDeclaration.Name);
            CallAccept(enumDeclaration.ElementType);
            // Each enum member goes through Visit(EnumValueDeclaration) via the declaration
            // collection, before the enum's closing declaration.
            CallAccept(enumDeclaration.Declarations);
            CallAccept(enumDeclaration.EndDeclaration);
        }

        /// <summary>
        /// A delegate sub is a signature without a body: attributes, modifiers, name, type
        /// parameters and parameters, then comments. No statements or end declaration are walked.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(DelegateSubDeclaration delegateSubDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(delegateSubDeclaration))
                    return;
            }
            else
                _visitor.Visit(delegateSubDeclaration);

            CallAccept(delegateSubDeclaration.Attributes);
            CallAccept(delegateSubDeclaration.Modifiers);
            CallAccept(delegateSubDeclaration.Name);
            CallAccept(delegateSubDeclaration.TypeParameters);
            CallAccept(delegateSubDeclaration.Parameters);
            AcceptComments(delegateSubDeclaration);
        }

        /// <summary>
        /// Same sequence as the delegate sub, plus the result type attributes and the result type.
        /// These come after the parameters, matching their position in the declaration.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(DelegateFunctionDeclaration delegateFunctionDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(delegateFunctionDeclaration))
                    return;
            }
            else
                _visitor.Visit(delegateFunctionDeclaration);

            CallAccept(delegateFunctionDeclaration.Attributes);
            CallAccept(delegateFunctionDeclaration.Modifiers);
            CallAccept(delegateFunctionDeclaration.Name);

            // no typeparams

            CallAccept(delegateFunctionDeclaration.Parameters);

            // The result type attributes are walked before the result type itself. A null
            // attribute collection is skipped.
            CallAccept(delegateFunctionDeclaration.ResultTypeAttributes);
            CallAccept(delegateFunctionDeclaration.ResultType);
            AcceptComments(delegateFunctionDeclaration);
        }
        
        /// <summary>
        /// Classes use the shared block walk. A pruning caller that returns true for a class hides
        /// all of its members, and the walk resumes at the class's next sibling.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ClassDeclaration classDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(classDeclaration))
                    return;
            }
            else
                _visitor.Visit(classDeclaration);

            VisitGenericBlock(classDeclaration);
        }

        /// <summary>
        /// Type parameters form a comma-separated list, and each entry goes to
        /// Visit(TypeParameter).
        /// </summary>
        void ISyntaxTreeVisitor.Visit(TypeParameterCollection typeParameterCollection)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(typeParameterCollection))
                    return;
            }
            else
                _visitor.Visit(typeParameterCollection);

            SerializeCommaDelimitedList(typeParameterCollection);
        }

        /// <summary>
        /// Each type parameter contributes its name and then its constraint collection. When the
        /// parameter has no constraint collection, CallAccept skips the null.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(TypeParameter typeParameter)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(typeParameter))
                    return;
            }
            else
                _visitor.Visit(typeParameter);

            CallAccept(typeParameter.TypeName);
            CallAccept(typeParameter.TypeConstraints);
        }

        /// <summary>
        /// Constraints are walked in list order. A mix of a default-constructor constraint and
        /// ancestor type constraints reaches the client in the order they appear in the list.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(TypeConstraintCollection typeConstraintCollection)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(typeConstraintCollection))
                    return;
            }
            else
                _visitor.Visit(typeConstraintCollection);

        	SerializeCommaDelimitedList(typeConstraintCollection);
        }

        /// <summary>
        /// A default-constructor constraint is a leaf. After it is reported, there is nothing below
        /// it to walk.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(DefaultCtorTypeConstraint defaultCtorTypeConstraint)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(defaultCtorTypeConstraint))
                    return;
            }
            else
                _visitor.Visit(defaultCtorTypeConstraint);
        }

        /// <summary>
        /// An ancestor constraint has one child, the constrained-to type name, which is dispatched
        /// by its own concrete type name class.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(AncestorTypeConstraint ancestorTypeConstraint)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(ancestorTypeConstraint))
                    return;
            }
            else
                _visitor.Visit(ancestorTypeConstraint);

            CallAccept(ancestorTypeConstraint.TypeName);
        }

        /// <summary>
        /// Type name lists, such as the ones behind Inherits and Implements, are walked element by
        /// element.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(TypeNameCollection typeNameCollection)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(typeNameCollection))
                    return;
            }
            else
                _visitor.Visit(typeNameCollection);

            SerializeCommaDelimitedList(typeNameCollection);
        }

        /// <summary>
        /// Type arguments are walked in order. A constructed type with two arguments therefore
        /// reports the collection first and then the first and second argument type names.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(TypeArgumentCollection typeArgumentCollection)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(typeArgumentCollection))
                    return;
            }
            else
                _visitor.Visit(typeArgumentCollection);

            SerializeCommaDelimitedList(typeArgumentCollection);
        }

        /// <summary>
        /// A named type is reported first and then its name node, so the client sees the type
        /// wrapper before the name inside it.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(NamedTypeName namedTypeName)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(namedTypeName))
                    return;
            }
            else
                _visitor.Visit(namedTypeName);

            CallAccept(namedTypeName.Name);
        }

        /// <summary>
        /// An intrinsic type name is a leaf with no children.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(IntrinsicTypeName intrinsicTypeName)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(intrinsicTypeName))
                    return;
            }
            else
                _visitor.Visit(intrinsicTypeName);
        }

        /// <summary>
        /// The generic base name is walked before its type arguments. For a constructed type with
        /// two arguments, the client sees the constructed type, then its name, then the argument
        /// collection, then each argument.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ConstructedTypeName constructedTypeName)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(constructedTypeName))
                    return;
            }
            else
                _visitor.Visit(constructedTypeName);

            CallAccept(constructedTypeName.Name);
            CallAccept(constructedTypeName.TypeArguments);
        }

        /// <summary>
        /// The element type comes before the array arguments. For an array of a constructed type,
        /// the whole element type subtree is finished before any argument is reported.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ArrayTypeName arrayTypeName)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(arrayTypeName))
                    return;
            }
            else
                _visitor.Visit(arrayTypeName);

            CallAccept(arrayTypeName.ElementTypeName);
            CallAccept(arrayTypeName.Arguments);
        }

        /// <summary>
        /// A With block walks its target expression, its body statements and its end statement, in
        /// source order.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(WithBlockStatement withStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(withStatement))
                    return;
            }
            else
                _visitor.Visit(withStatement);

            CallAccept(withStatement.Expression);
            CallAccept(withStatement.Statements);
            CallAccept(withStatement.EndStatement);
        }

        /// <summary>
        /// The loop condition is visited first, then the comments on the While line, then the body,
        /// then the end statement.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(WhileBlockStatement whileStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(whileStatement))
                    return;
            }
            else
                _visitor.Visit(whileStatement);

            CallAccept(whileStatement.Expression);
            AcceptComments(whileStatement);
            CallAccept(whileStatement.Statements);
            CallAccept(whileStatement.EndStatement);
        }

        /// <summary>
        /// Using blocks have two header forms. The code chooses between them instead of walking
        /// both.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(UsingBlockStatement usingBlockStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(usingBlockStatement))
                    return;
            }
            else
                _visitor.Visit(usingBlockStatement);

            // When Expression is present it is the only header part walked. The declarators are
            // walked only when Expression is null, so at most one of the two forms reaches the
            // client.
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
        }

        /// <summary>
        /// A Try header has no expression, so the comments come first. Then the protected body, the
        /// catch blocks in order, the optional finally block and the end statement are walked.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(TryBlockStatement tryBlockStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(tryBlockStatement))
                    return;
            }
            else
                _visitor.Visit(tryBlockStatement);

            AcceptComments(tryBlockStatement);
            CallAccept(tryBlockStatement.Statements);
            CallAccept(tryBlockStatement.CatchBlockStatements);
            // FinallyBlockStatement is null when there is no Finally section, and CallAccept then
            // skips it.
            CallAccept(tryBlockStatement.FinallyBlockStatement);
            CallAccept(tryBlockStatement.EndStatement);
        }

        /// <summary>
        /// The thrown expression, which may be null and is then skipped, is walked before the
        /// statement's comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ThrowStatement throwStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(throwStatement))
                    return;
            }
            else
                _visitor.Visit(throwStatement);

            CallAccept(throwStatement.Expression);
            AcceptComments(throwStatement);
        }

        /// <summary>
        /// The lock expression is walked before the comments and the body, which mirrors the While
        /// and With walks.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(SyncLockBlockStatement syncLockBlockStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(syncLockBlockStatement))
                    return;
            }
            else
                _visitor.Visit(syncLockBlockStatement);

            CallAccept(syncLockBlockStatement.Expression);
            AcceptComments(syncLockBlockStatement);
            CallAccept(syncLockBlockStatement.Statements);
            CallAccept(syncLockBlockStatement.EndStatement);
        }

        /// <summary>
        /// Stop has no operands, so only its attached comments are walked.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(StopStatement stopStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(stopStatement))
                    return;
            }
            else
                _visitor.Visit(stopStatement);

            AcceptComments(stopStatement);
        }

        /// <summary>
        /// Statement lists are colon-delimited collections. Every statement in a block body passes
        /// through here on its way to its own Visit method.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(StatementCollection statementCollection)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(statementCollection))
                    return;
            }
            else
                _visitor.Visit(statementCollection);

            // Children are walked in list order, and null entries are skipped by CallAccept.
            SerializeColonDelimitedList(statementCollection);
        }

        /// <summary>
        /// A Select walks its test expression, its comments, the statements that precede the first
        /// Case, every Case block, the optional Case Else block and the end statement, in that
        /// order.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(SelectBlockStatement selectBlockStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(selectBlockStatement))
                    return;
            }
            else
                _visitor.Visit(selectBlockStatement);

            CallAccept(selectBlockStatement.Expression);
            AcceptComments(selectBlockStatement);
            CallAccept(selectBlockStatement.Statements);
            CallAccept(selectBlockStatement.CaseBlockStatements);
            CallAccept(selectBlockStatement.CaseElseBlockStatement);
            CallAccept(selectBlockStatement.EndStatement);
        }

        /// <summary>
        /// If Expression is null, CallAccept skips it and only the comments are walked.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ReturnStatement returnStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(returnStatement))
                    return;
            }
            else
                _visitor.Visit(returnStatement);

            CallAccept(returnStatement.Expression);
            AcceptComments(returnStatement);
        }

        void ISyntaxTreeVisitor.Visit(ResumeStatement resumeStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(resumeStatement))
                    return;
            }
            else
                _visitor.Visit(resumeStatement);

            // Only the Goto form of Resume carries a label name to walk. The ResumeOnly and
            // ResumeNext cases break without visiting anything. Any other value falls through the
            // switch unmatched, and only comments are walked.
            switch (resumeStatement.ResumeType)
            {
                case ResumeType.ResumeOnly:
                    break;
                case ResumeType.ResumeNext:
                    break;
                case ResumeType.Goto:
                    // For example, with ResumeType equal to Goto the client sees the statement,
                    // then its Name node, and then any comments.
                    CallAccept(resumeStatement.Name);
                    break;
            }
            AcceptComments(resumeStatement);
        }

        /// <summary>
        /// The event name is walked first and then the delegate expression being removed, which
        /// mirrors AddHandler.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(RemoveHandlerStatement removeHandlerStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(removeHandlerStatement))
                    return;
            }
            else
                _visitor.Visit(removeHandlerStatement);

            CallAccept(removeHandlerStatement.Name);
            CallAccept(removeHandlerStatement.DelegateExpression);
            AcceptComments(removeHandlerStatement);
        }

        /// <summary>
        /// The region description is visited first, then its comments, then every declaration
        /// inside the region, then the closing declaration.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(RegionStatement regionStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(regionStatement))
                    return;
            }
            else
                _visitor.Visit(regionStatement);

            CallAccept(regionStatement.Description);
            AcceptComments(regionStatement);
            CallAccept(regionStatement.Declarations);
            CallAccept(regionStatement.EndDeclaration);
        }

        /// <summary>
        /// The ReDim targets are walked through their collection before the comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ReDimStatement reDimStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(reDimStatement))
                    return;
            }
            else
                _visitor.Visit(reDimStatement);

            CallAccept(reDimStatement.Variables);
            AcceptComments(reDimStatement);
        }

        /// <summary>
        /// The event name is walked before the argument list, and the argument list before the
        /// comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(RaiseEventStatement raiseEventStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(raiseEventStatement))
                    return;
            }
            else
                _visitor.Visit(raiseEventStatement);

            CallAccept(raiseEventStatement.Name);
            CallAccept(raiseEventStatement.Arguments);
            AcceptComments(raiseEventStatement);
        }

        void ISyntaxTreeVisitor.Visit(OnErrorStatement onErrorStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(onErrorStatement))
                    return;
            }
            else
                _visitor.Visit(onErrorStatement);

            // Of the five listed OnErrorType values, only Goto walks a child. The other four
            // report the statement and walk only its comments.
            switch (onErrorStatement.OnErrorType)
            {
                case OnErrorType.GotoZero:
                    break;
                case OnErrorType.GotoMinus1:
                    break;
                case OnErrorType.ResumeNext:
                    break;
                case OnErrorType.GotoLabel:
                    break;
                case OnErrorType.Goto:
                    // For example, with OnErrorType equal to Goto the client sees the statement,
                    // its Name node and then the comments. With ResumeNext the Name node is never
                    // reached.
                    CallAccept(onErrorStatement.Name);
                    break;
            }
            AcceptComments(onErrorStatement);
        }

        /// <summary>
        /// The loop variables named after Next are walked through their collection. When the
        /// collection is null, only the comments remain.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(NextStatement nextStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(nextStatement))
                    return;
            }
            else
                _visitor.Visit(nextStatement);

            CallAccept(nextStatement.Variables);
            AcceptComments(nextStatement);
        }

        /// <summary>
        /// Arguments are visited in source order: target, start, optional length and then the
        /// source assigned to the target. A null length is skipped.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(MidAssignmentStatement midAssignmentStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(midAssignmentStatement))
                    return;
            }
            else
                _visitor.Visit(midAssignmentStatement);

            CallAccept(midAssignmentStatement.TargetExpression);
            CallAccept(midAssignmentStatement.StartExpression);
            CallAccept(midAssignmentStatement.LengthExpression);
            CallAccept(midAssignmentStatement.SourceExpression);

            AcceptComments(midAssignmentStatement);
        }

        /// <summary>
        /// The loop's closing condition is walked if present, followed by the comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(LoopStatement loopStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(loopStatement))
                    return;
            }
            else
                _visitor.Visit(loopStatement);

            CallAccept(loopStatement.Expression);
            AcceptComments(loopStatement);
        }

        /// <summary>
        /// Modifiers come before the declarators, and the comments come last.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(LocalDeclarationStatement localDeclarationStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(localDeclarationStatement))
                    return;
            }
            else
                _visitor.Visit(localDeclarationStatement);

            CallAccept(localDeclarationStatement.Modifiers);
            CallAccept(localDeclarationStatement.VariableDeclarators);
            AcceptComments(localDeclarationStatement);
        }

        /// <summary>
        /// A single-line If walks its condition, then the statements after Then, then the
        /// statements after Else. Its comments are walked last, after both branches, unlike the
        /// block If.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(LineIfStatement lineIfStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(lineIfStatement))
                    return;
            }
            else
                _visitor.Visit(lineIfStatement);

            CallAccept(lineIfStatement.Expression);
            CallAccept(lineIfStatement.IfStatements);
            CallAccept(lineIfStatement.ElseStatements);
            AcceptComments(lineIfStatement);
        }

        /// <summary>
        /// The label's name node is the only child apart from comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(LabelStatement labelStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(labelStatement))
                    return;
            }
            else
                _visitor.Visit(labelStatement);

            CallAccept(labelStatement.Name);
            AcceptComments(labelStatement);
        }

        /// <summary>
        /// A block If walks its condition, the comments on the If line, the Then body, each ElseIf
        /// block in order, the optional Else block and the end statement.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(IfBlockStatement ifBlockStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(ifBlockStatement))
                    return;
            }
            else
                _visitor.Visit(ifBlockStatement);

            CallAccept(ifBlockStatement.Expression);
            AcceptComments(ifBlockStatement);
            CallAccept(ifBlockStatement.Statements);
            CallAccept(ifBlockStatement.ElseIfBlockStatements);
            CallAccept(ifBlockStatement.ElseBlockStatement);
            CallAccept(ifBlockStatement.EndStatement);
        }

        /// <summary>
        /// Goto walks its target label name and then the comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(GotoStatement gotoStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(gotoStatement))
                    return;
            }
            else
                _visitor.Visit(gotoStatement);

            CallAccept(gotoStatement.Name);
            AcceptComments(gotoStatement);
        }

        /// <summary>
        /// A For Each header names its control variable in one of two ways, and only one of them is
        /// walked.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ForEachBlockStatement forEachBlockStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(forEachBlockStatement))
                    return;
            }
            else
                _visitor.Visit(forEachBlockStatement);

            // With no declarator, the control variable is an existing expression and that
            // expression is walked. Otherwise the declarator is walked and ControlExpression is
            // ignored, even if it is set.
            if (forEachBlockStatement.ControlVariableDeclarator == null)
            {
                CallAccept(forEachBlockStatement.ControlExpression);
            }
            else
            {
                CallAccept(forEachBlockStatement.ControlVariableDeclarator);
            }

            // The collection being iterated comes after the control variable, and the body and the
            // Next statement follow the comments.
            CallAccept(forEachBlockStatement.CollectionExpression);
            AcceptComments(forEachBlockStatement);
            CallAccept(forEachBlockStatement.Statements);
            CallAccept(forEachBlockStatement.NextStatement);
        }

        void ISyntaxTreeVisitor.Visit(ForBlockStatement forBlockStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(forBlockStatement))
                    return;
            }
            else
                _visitor.Visit(forBlockStatement);

            // The same choice as in For Each: the declarator takes priority, and the control
            // expression is walked only when no declarator exists.
            if (forBlockStatement.ControlVariableDeclarator == null)
            {
                CallAccept(forBlockStatement.ControlExpression);
            }
            else
            {
                CallAccept(forBlockStatement.ControlVariableDeclarator);
            }

            // The bounds are walked from lower to upper, which matches their source order.
            CallAccept(forBlockStatement.LowerBoundExpression);
            CallAccept(forBlockStatement.UpperBoundExpression);

            // A loop without a Step clause has no step expression to walk. CallAccept skips the
            // null, and the comments follow.
            CallAccept(forBlockStatement.StepExpression);
            AcceptComments(forBlockStatement);
            CallAccept(forBlockStatement.Statements);
            CallAccept(forBlockStatement.NextStatement);
        }

        /// <summary>
        /// The Finally line has nothing but comments below it.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(FinallyStatement finallyStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(finallyStatement))
                    return;
            }
            else
                _visitor.Visit(finallyStatement);

            AcceptComments(finallyStatement);
        }

        /// <summary>
        /// The Finally header statement is walked first, then the comments on the block, then the
        /// statements of the Finally section.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(FinallyBlockStatement finallyBlockStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(finallyBlockStatement))
                    return;
            }
            else
                _visitor.Visit(finallyBlockStatement);

            CallAccept(finallyBlockStatement.FinallyStatement);
            AcceptComments(finallyBlockStatement);
            CallAccept(finallyBlockStatement.Statements);
        }

        /// <summary>
        /// Exit has no operands that are walked, only comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ExitStatement exitStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(exitStatement))
                    return;
            }
            else
                _visitor.Visit(exitStatement);

            AcceptComments(exitStatement);
        }

        /// <summary>
        /// The error number expression is walked before the comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ErrorStatement errorStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(errorStatement))
                    return;
            }
            else
                _visitor.Visit(errorStatement);

            CallAccept(errorStatement.Expression);
            AcceptComments(errorStatement);
        }

        /// <summary>
        /// The Erase targets are walked as one collection, then the comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(EraseStatement eraseStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(eraseStatement))
                    return;
            }
            else
                _visitor.Visit(eraseStatement);

            CallAccept(eraseStatement.Variables);
            AcceptComments(eraseStatement);
        }

        /// <summary>
        /// A bare End statement is reported, and nothing beneath it is walked, not even comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(EndStatement endStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(endStatement))
                    return;
            }
            else
                _visitor.Visit(endStatement);
        }

        /// <summary>
        /// End block statements close a block. Only their comments lie below them.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(EndBlockStatement endBlockStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(endBlockStatement))
                    return;
            }
            else
                _visitor.Visit(endBlockStatement);

            AcceptComments(endBlockStatement);
        }

        /// <summary>
        /// An empty statement can still carry comments, such as a line that holds only a comment,
        /// so those comments are walked.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(EmptyStatement emptyStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(emptyStatement))
                    return;
            }
            else
                _visitor.Visit(emptyStatement);

            AcceptComments(emptyStatement);
        }

        void ISyntaxTreeVisitor.Visit(ElseStatement elseStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(elseStatement))
                    return;
            }
            else
                _visitor.Visit(elseStatement);

            AcceptComments(elseStatement);
        }

        /// <summary>
        /// The ElseIf condition is walked before the comments on that line.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ElseIfStatement elseIfStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(elseIfStatement))
                    return;
            }
            else
                _visitor.Visit(elseIfStatement);

            CallAccept(elseIfStatement.Expression);
            AcceptComments(elseIfStatement);
        }

        /// <summary>
        /// Each ElseIf block walks its header statement, then its comments, then its body. The
        /// header goes through Visit(ElseIfStatement), so the condition is reached one level
        /// further down.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ElseIfBlockStatement elseIfBlockStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(elseIfBlockStatement))
                    return;
            }
            else
                _visitor.Visit(elseIfBlockStatement);

            CallAccept(elseIfBlockStatement.ElseIfStatement);
            AcceptComments(elseIfBlockStatement);
            CallAccept(elseIfBlockStatement.Statements);
        }

        /// <summary>
        /// Like the ElseIf block, but the header is an ElseStatement with no condition.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ElseBlockStatement elseBlockStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(elseBlockStatement))
                    return;
            }
            else
                _visitor.Visit(elseBlockStatement);

            CallAccept(elseBlockStatement.ElseStatement);
            AcceptComments(elseBlockStatement);
            CallAccept(elseBlockStatement.Statements);
        }

        /// <summary>
        /// The loop condition on the Do line is walked if present. A condition placed after Loop
        /// belongs to the LoopStatement reached through EndStatement.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(DoBlockStatement doBlockStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(doBlockStatement))
                    return;
            }
            else
                _visitor.Visit(doBlockStatement);

            CallAccept(doBlockStatement.Expression);
            AcceptComments(doBlockStatement);
            CallAccept(doBlockStatement.Statements);
            CallAccept(doBlockStatement.EndStatement);
        }

        /// <summary>
        /// Continue has no operands that are walked, only comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ContinueStatement continueStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(continueStatement))
                    return;
            }
            else
                _visitor.Visit(continueStatement);

            AcceptComments(continueStatement);
        }

        /// <summary>
        /// The target is walked before the source, as for a plain assignment. The operator kind
        /// itself is not a child node.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CompoundAssignmentStatement compoundAssignmentStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(compoundAssignmentStatement))
                    return;
            }
            else
                _visitor.Visit(compoundAssignmentStatement);

            CallAccept(compoundAssignmentStatement.TargetExpression);
            CallAccept(compoundAssignmentStatement.SourceExpression);
            AcceptComments(compoundAssignmentStatement);
        }

        /// <summary>
        /// Conditional-compilation If blocks follow the same order as a block If: condition,
        /// comments, body, ElseIf blocks and Else block.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CCIfBlockStatement ccIfBlockStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(ccIfBlockStatement))
                    return;
            }
            else
                _visitor.Visit(ccIfBlockStatement);

            CallAccept(ccIfBlockStatement.Expression);
            AcceptComments(ccIfBlockStatement);
            CallAccept(ccIfBlockStatement.Statements);
            CallAccept(ccIfBlockStatement.ElseIfBlockStatements);
            CallAccept(ccIfBlockStatement.ElseBlockStatement);
            AcceptComments(ccIfBlockStatement.EndStatement);
        }

        void ISyntaxTreeVisitor.Visit(CCElseStatement ccElseStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(ccElseStatement))
                    return;
            }
            else
                _visitor.Visit(ccElseStatement);

            AcceptComments(ccElseStatement);
        }

        /// <summary>
        /// The conditional-compilation ElseIf condition is walked before its comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CCElseIfStatement ccElseIfStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(ccElseIfStatement))
                    return;
            }
            else
                _visitor.Visit(ccElseIfStatement);

            CallAccept(ccElseIfStatement.Expression);
            AcceptComments(ccElseIfStatement);
        }

        /// <summary>
        /// The header statement is walked first, then the comments, then the body statements of
        /// this conditional branch.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CCElseIfBlockStatement ccElseIfBlockStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(ccElseIfBlockStatement))
                    return;
            }
            else
                _visitor.Visit(ccElseIfBlockStatement);

            CallAccept(ccElseIfBlockStatement.ElseIfStatement);
            AcceptComments(ccElseIfBlockStatement);
            CallAccept(ccElseIfBlockStatement.Statements);
        }

        /// <summary>
        /// The header is walked first, then the comments, then the body of the conditional Else
        /// branch.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CCElseBlockStatement ccElseBlockStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(ccElseBlockStatement))
                    return;
            }
            else
                _visitor.Visit(ccElseBlockStatement);

            CallAccept(ccElseBlockStatement.ElseStatement);
            AcceptComments(ccElseBlockStatement);
            CallAccept(ccElseBlockStatement.Statements);
        }

        /// <summary>
        /// The wrapped constant declaration is walked through Visit(CCConstantDeclaration), and
        /// this statement's own comments follow it.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CCConstantDeclarationStatement ccConstantDeclarationStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(ccConstantDeclarationStatement))
                    return;
            }
            else
                _visitor.Visit(ccConstantDeclarationStatement);

            CallAccept(ccConstantDeclarationStatement.ConstantDeclaration);
            AcceptComments(ccConstantDeclarationStatement);
        }

        /// <summary>
        /// The Catch header parts are visited in source order: exception variable name, exception
        /// type and filter expression. Any absent part is null and skipped.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CatchStatement catchStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(catchStatement))
                    return;
            }
            else
                _visitor.Visit(catchStatement);

            CallAccept(catchStatement.Name);
            CallAccept(catchStatement.ExceptionType);
            CallAccept(catchStatement.FilterExpression);
            AcceptComments(catchStatement);
        }

        /// <summary>
        /// Each catch block walks its Catch header statement first, then the comments, then the
        /// handler body.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CatchBlockStatement catchBlockStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(catchBlockStatement))
                    return;
            }
            else
                _visitor.Visit(catchBlockStatement);

            CallAccept(catchBlockStatement.CatchStatement);
            AcceptComments(catchBlockStatement);
            CallAccept(catchBlockStatement.Statements);
        }

        /// <summary>
        /// All clauses of a Case line are walked through the clause collection before the comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CaseStatement caseStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(caseStatement))
                    return;
            }
            else
                _visitor.Visit(caseStatement);

            CallAccept(caseStatement.CaseClauses);
            AcceptComments(caseStatement);
        }

        void ISyntaxTreeVisitor.Visit(CaseElseStatement caseElseStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(caseElseStatement))
                    return;
            }
            else
                _visitor.Visit(caseElseStatement);

            AcceptComments(caseElseStatement);
        }

        /// <summary>
        /// The Case Else header is walked first, then the comments, then the statements under Case
        /// Else.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CaseElseBlockStatement caseElseBlockStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(caseElseBlockStatement))
                    return;
            }
            else
                _visitor.Visit(caseElseBlockStatement);

            CallAccept(caseElseBlockStatement.CaseElseStatement);
            AcceptComments(caseElseBlockStatement);
            CallAccept(caseElseBlockStatement.Statements);
        }

        /// <summary>
        /// The Case header, with its clauses, is walked first, then the comments, then the
        /// statements under it.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CaseBlockStatement caseBlockStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(caseBlockStatement))
                    return;
            }
            else
                _visitor.Visit(caseBlockStatement);

            CallAccept(caseBlockStatement.CaseStatement);
            AcceptComments(caseBlockStatement);
            CallAccept(caseBlockStatement.Statements);
        }

        /// <summary>
        /// The call target is walked before the argument list. A call with no argument collection
        /// skips straight to the comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CallStatement callStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(callStatement))
                    return;
            }
            else
                _visitor.Visit(callStatement);

            CallAccept(callStatement.TargetExpression);
            CallAccept(callStatement.Arguments);
            AcceptComments(callStatement);
        }

        /// <summary>
        /// The left-hand target is walked before the right-hand source, which matches reading
        /// order.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(AssignmentStatement assignmentStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(assignmentStatement))
                    return;
            }
            else
                _visitor.Visit(assignmentStatement);

            CallAccept(assignmentStatement.TargetExpression);
            CallAccept(assignmentStatement.SourceExpression);
            AcceptComments(assignmentStatement);
        }

        /// <summary>
        /// The event name is walked first and then the delegate expression being attached.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(AddHandlerStatement addHandlerStatement)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(addHandlerStatement))
                    return;
            }
            else
                _visitor.Visit(addHandlerStatement);

            CallAccept(addHandlerStatement.Name);
            CallAccept(addHandlerStatement.DelegateExpression);
            AcceptComments(addHandlerStatement);
        }

        /// <summary>
        /// Parameter lists are walked entry by entry through the comma-list helper, so each
        /// Parameter is reported separately.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ParameterCollection parameterCollection)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(parameterCollection))
                    return;
            }
            else
                _visitor.Visit(parameterCollection);

            SerializeCommaDelimitedList(parameterCollection);
        }

        /// <summary>
        /// Parameter parts are walked in declaration order: attributes, modifiers, variable name,
        /// type, then any default value.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(Parameter parameter)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(parameter))
                    return;
            }
            else
                _visitor.Visit(parameter);

            CallAccept(parameter.Attributes);
            CallAccept(parameter.Modifiers);
            CallAccept(parameter.VariableName);
            CallAccept(parameter.ParameterType);

            // This check only repeats the null test that CallAccept already makes, so an optional
            // parameter without an initializer simply ends after its type.
            if (parameter.Initializer != null)
            {
                CallAccept(parameter.Initializer);
            }
        }

        void ISyntaxTreeVisitor.Visit(VariableNameCollection variableNameCollection)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(variableNameCollection))
                    return;
            }
            else
                _visitor.Visit(variableNameCollection);

            SerializeCommaDelimitedList(variableNameCollection);
        }

        /// <summary>
        /// The name node is walked first and then the array type, when it is present.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(VariableName variableName)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(variableName))
                    return;
            }
            else
                _visitor.Visit(variableName);

            CallAccept(variableName.Name);
            CallAccept(variableName.ArrayType);
        }

        /// <summary>
        /// Special names are leaves and have no children to walk.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(SpecialName specialName)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(specialName))
                    return;
            }
            else
                _visitor.Visit(specialName);
        }

        /// <summary>
        /// Simple names are leaves, the bottom of most name chains.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(SimpleName simpleName)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(simpleName))
                    return;
            }
            else
                _visitor.Visit(simpleName);
        }

        /// <summary>
        /// The qualifier is walked before the final name. For a name parsed as qualifier A.B and
        /// name C, the client sees the whole qualified name, then the A.B qualified name, then A,
        /// then B, and finally C.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(QualifiedName qualifiedName)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(qualifiedName))
                    return;
            }
            else
                _visitor.Visit(qualifiedName);

            CallAccept(qualifiedName.Qualifier);
            CallAccept(qualifiedName.Name);
        }

        /// <summary>
        /// Each name in the comma-separated list is walked in order.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(NameCollection nameCollection)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(nameCollection))
                    return;
            }
            else
                _visitor.Visit(nameCollection);

            SerializeCommaDelimitedList(nameCollection);
        }

        /// <summary>
        /// The modifier collection is iterated directly, not through a delimited-list helper. Each
        /// Modifier reaches Visit(Modifier) as a leaf, in source order.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ModifierCollection modifierCollection)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(modifierCollection))
                    return;
            }
            else
                _visitor.Visit(modifierCollection);

            foreach (Modifier child in modifierCollection)
			{
				CallAccept(child);
			}
        }

        /// <summary>
        /// A modifier is a leaf. The client learns about it from the node itself.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(Modifier modifier)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(modifier))
                    return;
            }
            else
                _visitor.Visit(modifier);
        }

        /// <summary>
        /// Field-style declarations walk their attributes, modifiers and declarators, then the
        /// comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(VariableListDeclaration variableListDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(variableListDeclaration))
                    return;
            }
            else
                _visitor.Visit(variableListDeclaration);

            CallAccept(variableListDeclaration.Attributes);
            CallAccept(variableListDeclaration.Modifiers);
            CallAccept(variableListDeclaration.VariableDeclarators);
            AcceptComments(variableListDeclaration);
        }

        /// <summary>
        /// Subs, functions and constructors share VisitMethod, which walks the full method
        /// signature and body.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(SubDeclaration subDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(subDeclaration))
                    return;
            }
            else
                _visitor.Visit(subDeclaration);

            VisitMethod(subDeclaration);
        }

        /// <summary>
        /// A Set accessor has no name of its own. It walks attributes, modifiers, its value
        /// parameter list, comments, body and end declaration.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(SetAccessorDeclaration setAccessorDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(setAccessorDeclaration))
                    return;
            }
            else
                _visitor.Visit(setAccessorDeclaration);

            CallAccept(setAccessorDeclaration.Attributes);
            CallAccept(setAccessorDeclaration.Modifiers);
            CallAccept(setAccessorDeclaration.Parameters);
            AcceptComments(setAccessorDeclaration);
            CallAccept(setAccessorDeclaration.Statements);
            CallAccept(setAccessorDeclaration.EndDeclaration);
        }

        /// <summary>
        /// Custom event accessors walk their parameters, comments, body and end statement. No
        /// attributes or modifiers are visited for them.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(RemoveHandlerAccessorDeclaration removeHandlerAccessorDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(removeHandlerAccessorDeclaration))
                    return;
            }
            else
                _visitor.Visit(removeHandlerAccessorDeclaration);

            CallAccept(removeHandlerAccessorDeclaration.Parameters);
            AcceptComments(removeHandlerAccessorDeclaration);
            CallAccept(removeHandlerAccessorDeclaration.Statements);
            CallAccept(removeHandlerAccessorDeclaration.EndStatement);
        }

        void ISyntaxTreeVisitor.Visit(RaiseEventAccessorDeclaration raiseEventAccessorDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(raiseEventAccessorDeclaration))
                    return;
            }
            else
                _visitor.Visit(raiseEventAccessorDeclaration);

            CallAccept(raiseEventAccessorDeclaration.Parameters);
            AcceptComments(raiseEventAccessorDeclaration);
            CallAccept(raiseEventAccessorDeclaration.Statements);
            CallAccept(raiseEventAccessorDeclaration.EndStatement);
        }

        /// <summary>
        /// Property parts are walked in declaration order: attributes, modifiers, name, parameters,
        /// result type attributes, result type and Implements list. The accessors come after the
        /// comments, and the end declaration comes last.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(PropertyDeclaration propertyDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(propertyDeclaration))
                    return;
            }
            else
                _visitor.Visit(propertyDeclaration);

            CallAccept(propertyDeclaration.Attributes);
            CallAccept(propertyDeclaration.Modifiers);
            CallAccept(propertyDeclaration.Name);
            CallAccept(propertyDeclaration.Parameters);
            CallAccept(propertyDeclaration.ResultTypeAttributes);
            CallAccept(propertyDeclaration.ResultType);
            CallAccept(propertyDeclaration.ImplementsList);
            AcceptComments(propertyDeclaration);
            // Each Get or Set accessor is dispatched to its own Visit method from the accessor
            // collection. A property with no collection, such as one without a body, skips it.
            CallAccept(propertyDeclaration.Accessors);
            CallAccept(propertyDeclaration.EndDeclaration);
        }
        
        /// <summary>
        /// An operator walks attributes, modifiers, parameters, result type attributes and result
        /// type, then comments, body and end declaration.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(OperatorDeclaration operatorDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(operatorDeclaration))
                    return;
            }
            else
                _visitor.Visit(operatorDeclaration);

            CallAccept(operatorDeclaration.Attributes);
            CallAccept(operatorDeclaration.Modifiers);
            // no Name, operator not overridable
            // no type parameters, operator not overridable
            CallAccept(operatorDeclaration.Parameters);
            CallAccept(operatorDeclaration.ResultTypeAttributes);
            CallAccept(operatorDeclaration.ResultType);
            // no ImplmentsList as Operator not overridable
            AcceptComments(operatorDeclaration);
            CallAccept(operatorDeclaration.Statements);
            CallAccept(operatorDeclaration.EndDeclaration);
        }

        /// <summary>
        /// A Get accessor walks attributes and modifiers, then the comments, the body and the end
        /// declaration.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(GetAccessorDeclaration getAccessorDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(getAccessorDeclaration))
                    return;
            }
            else
                _visitor.Visit(getAccessorDeclaration);

            CallAccept(getAccessorDeclaration.Attributes);
            CallAccept(getAccessorDeclaration.Modifiers);
            // no parameters
            AcceptComments(getAccessorDeclaration);
            CallAccept(getAccessorDeclaration.Statements);
            CallAccept(getAccessorDeclaration.EndDeclaration);
        }

        /// <summary>
        /// Functions go through the same VisitMethod sequence as subs and constructors.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(FunctionDeclaration functionDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(functionDeclaration))
                    return;
            }
            else
                _visitor.Visit(functionDeclaration);

            VisitMethod(functionDeclaration);
        }

        /// <summary>
        /// External (Declare) subs and functions share VisitExternalDeclaration, which walks the
        /// library and alias literals as well as the signature.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ExternalSubDeclaration externalSubDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(externalSubDeclaration))
                    return;
            }
            else
                _visitor.Visit(externalSubDeclaration);

            VisitExternalDeclaration(externalSubDeclaration);
        }

        void ISyntaxTreeVisitor.Visit(ExternalFunctionDeclaration externalFunctionDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(externalFunctionDeclaration))
                    return;
            }
            else
                _visitor.Visit(externalFunctionDeclaration);

            VisitExternalDeclaration(externalFunctionDeclaration);
        }

        /// <summary>
        /// An event declaration walks attributes, modifiers, name and parameters. Then comes the
        /// optional As clause, then the Implements list, then the comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(EventDeclaration eventDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(eventDeclaration))
                    return;
            }
            else
                _visitor.Visit(eventDeclaration);

            CallAccept(eventDeclaration.Attributes);
            CallAccept(eventDeclaration.Modifiers);
            CallAccept(eventDeclaration.Name);
            CallAccept(eventDeclaration.Parameters);
            // The result type attributes and the result type are walked only when the location
            // recorded for the As clause is valid. If it is not valid, both are skipped even when
            // they hold nodes.
            if (eventDeclaration.AsLocation.IsValid)
            {
                CallAccept(eventDeclaration.ResultTypeAttributes);
                CallAccept(eventDeclaration.ResultType);
            }
            CallAccept(eventDeclaration.ImplementsList);
            AcceptComments(eventDeclaration);
        }

        /// <summary>
        /// The value expression after the member name is walked if present, then the comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(EnumValueDeclaration enumValueDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(enumValueDeclaration))
                    return;
            }
            else
                _visitor.Visit(enumValueDeclaration);

            CallAccept(enumValueDeclaration.Attributes);
            CallAccept(enumValueDeclaration.Modifiers);
            CallAccept(enumValueDeclaration.Name);
            CallAccept(enumValueDeclaration.Expression);
            AcceptComments(enumValueDeclaration);
        }
        
        /// <summary>
        /// A custom event walks attributes, modifiers, name, result type and Implements list. Then
        /// come the comments, the three kinds of accessor through the accessor collection, and the
        /// end declaration.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CustomEventDeclaration customEventDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(customEventDeclaration))
                    return;
            }
            else
                _visitor.Visit(customEventDeclaration);

            CallAccept(customEventDeclaration.Attributes);
            CallAccept(customEventDeclaration.Modifiers);
            CallAccept(customEventDeclaration.Name);
            // no parameters
            // no type parameters
            CallAccept(customEventDeclaration.ResultType);
            CallAccept(customEventDeclaration.ImplementsList);
            AcceptComments(customEventDeclaration);
            CallAccept(customEventDeclaration.Accessors);
            CallAccept(customEventDeclaration.EndDeclaration);
        }
        
        /// <summary>
        /// Constructors use VisitMethod. Any part that does not apply and is null is skipped by
        /// CallAccept.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ConstructorDeclaration constructorDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(constructorDeclaration))
                    return;
            }
            else
                _visitor.Visit(constructorDeclaration);

            VisitMethod(constructorDeclaration);
        }

        /// <summary>
        /// An AddHandler accessor walks its parameters, comments, body and end statement, the same
        /// shape as the other two event accessors.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(AddHandlerAccessorDeclaration addHandlerAccessorDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(addHandlerAccessorDeclaration))
                    return;
            }
            else
                _visitor.Visit(addHandlerAccessorDeclaration);

            CallAccept(addHandlerAccessorDeclaration.Parameters);
            AcceptComments(addHandlerAccessorDeclaration);
            CallAccept(addHandlerAccessorDeclaration.Statements);
            CallAccept(addHandlerAccessorDeclaration.EndStatement);
        }

        /// <summary>
        /// Initializer lists walk each element in order. The elements can be expression
        /// initializers or nested aggregate initializers.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(InitializerCollection initializerCollection)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(initializerCollection))
                    return;
            }
            else
                _visitor.Visit(initializerCollection);

            SerializeCommaDelimitedList(initializerCollection);
        }

        /// <summary>
        /// An expression initializer only wraps its expression, which is walked next.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ExpressionInitializer expressionInitializer)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(expressionInitializer))
                    return;
            }
            else
                _visitor.Visit(expressionInitializer);

            CallAccept(expressionInitializer.Expression);
        }

        /// <summary>
        /// The element collection of an aggregate initializer is walked through
        /// Visit(InitializerCollection). Nested braces therefore recurse through this pair of
        /// methods, once for each level of nesting.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(AggregateInitializer aggregateInitializer)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(aggregateInitializer))
                    return;
            }
            else
                _visitor.Visit(aggregateInitializer);

            CallAccept(aggregateInitializer.Elements);
        }

        /// <summary>
        /// Each member of an Imports line is walked in order, as either a NameImport or an
        /// AliasImport.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ImportCollection importCollection)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(importCollection))
                    return;
            }
            else
                _visitor.Visit(importCollection);

            SerializeCommaDelimitedList(importCollection);
        }

        /// <summary>
        /// A name import has one child, the imported type name.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(NameImport nameImport)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(nameImport))
                    return;
            }
            else
                _visitor.Visit(nameImport);

            CallAccept(nameImport.TypeName);
        }

        /// <summary>
        /// The alias name is walked before the type name it stands for, which matches their source
        /// order.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(AliasImport aliasImport)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(aliasImport))
                    return;
            }
            else
                _visitor.Visit(aliasImport);

            CallAccept(aliasImport.Name);
            CallAccept(aliasImport.AliasedTypeName);
        }

        /// <summary>
        /// An Option declaration walks only its comments below it.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(OptionDeclaration optionDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(optionDeclaration))
                    return;
            }
            else
                _visitor.Visit(optionDeclaration);

            AcceptComments(optionDeclaration);
        }

        /// <summary>
        /// A namespace walks attributes, modifiers, name, comments, nested declarations and end
        /// declaration, the same as a module.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(NamespaceDeclaration namespaceDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(namespaceDeclaration))
                    return;
            }
            else
                _visitor.Visit(namespaceDeclaration);

            CallAccept(namespaceDeclaration.Attributes);
            CallAccept(namespaceDeclaration.Modifiers);
            CallAccept(namespaceDeclaration.Name);
            AcceptComments(namespaceDeclaration);
            CallAccept(namespaceDeclaration.Declarations);
            CallAccept(namespaceDeclaration.EndDeclaration);
        }

        /// <summary>
        /// The import members are walked as one collection, then the comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ImportsDeclaration importsDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(importsDeclaration))
                    return;
            }
            else
                _visitor.Visit(importsDeclaration);

            CallAccept(importsDeclaration.ImportMembers);
            AcceptComments(importsDeclaration);
        }

        /// <summary>
        /// The file is normally the root handed to Walk. Only its top-level declaration collection
        /// is walked, and everything else is reached from there.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(File file)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(file))
                    return;
            }
            else
                _visitor.Visit(file);

            CallAccept(file.Declarations);
        }

        /// <summary>
        /// The single operand of the unary operator is the only child.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(UnaryOperatorExpression unaryOperatorExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(unaryOperatorExpression))
                    return;
            }
            else
                _visitor.Visit(unaryOperatorExpression);

            CallAccept(unaryOperatorExpression.Operand);
        }

        void ISyntaxTreeVisitor.Visit(UnaryExpression unaryExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(unaryExpression))
                    return;
            }
            else
                _visitor.Visit(unaryExpression);

            CallAccept(unaryExpression.Operand);
        }

        /// <summary>
        /// Literals carry their value on the node, so reporting the node is all there is.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(UnsignedIntegerLiteralExpression unsignedIntegerLiteralExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(unsignedIntegerLiteralExpression))
                    return;
            }
            else
                _visitor.Visit(unsignedIntegerLiteralExpression);

            // no children

        }

        /// <summary>
        /// The referenced type name is the only child.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(TypeReferenceExpression typeReferenceExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(typeReferenceExpression))
                    return;
            }
            else
                _visitor.Visit(typeReferenceExpression);

            CallAccept(typeReferenceExpression.TypeName);
        }

        /// <summary>
        /// The operand expression is walked before the target type name, which matches the order of
        /// their child properties.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(TypeOfExpression typeOfExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(typeOfExpression))
                    return;
            }
            else
                _visitor.Visit(typeOfExpression);

            CallAccept(typeOfExpression.Operand);
            CallAccept(typeOfExpression.Target);
        }

        /// <summary>
        /// The expression being cast is walked first and then the target type, the same order as
        /// DirectCast and CType.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(TryCastExpression tryCastExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(tryCastExpression))
                    return;
            }
            else
                _visitor.Visit(tryCastExpression);

            CallAccept(tryCastExpression.Operand);
            CallAccept(tryCastExpression.Target);
        }

        void ISyntaxTreeVisitor.Visit(StringLiteralExpression stringLiteralExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(stringLiteralExpression))
                    return;
            }
            else
                _visitor.Visit(stringLiteralExpression);

            // no children
        }

        /// <summary>
        /// A simple name expression wraps a name node, which is walked next.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(SimpleNameExpression simpleNameExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(simpleNameExpression))
                    return;
            }
            else
                _visitor.Visit(simpleNameExpression);

            CallAccept(simpleNameExpression.Name);
        }

        /// <summary>
        /// The qualifier is walked before the member name. For a chain parsed as (a.b).c, the
        /// client sees the outer expression, then the a.b expression, then a, then b, then c.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(QualifiedExpression qualifiedExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(qualifiedExpression))
                    return;
            }
            else
                _visitor.Visit(qualifiedExpression);

            CallAccept(qualifiedExpression.Qualifier);
            CallAccept(qualifiedExpression.Name);
        }

        /// <summary>
        /// The parenthesized operand is the only child.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ParentheticalExpression parentheticalExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(parentheticalExpression))
                    return;
            }
            else
                _visitor.Visit(parentheticalExpression);

            CallAccept(parentheticalExpression.Operand);
        }

        void ISyntaxTreeVisitor.Visit(NothingExpression nothingExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(nothingExpression))
                    return;
            }
            else
                _visitor.Visit(nothingExpression);
            // no children
        }

        /// <summary>
        /// The type being created is walked before the constructor argument list.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(NewExpression newExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(newExpression))
                    return;
            }
            else
                _visitor.Visit(newExpression);

            CallAccept(newExpression.Target);
            CallAccept(newExpression.Arguments);
        }

        /// <summary>
        /// The target type is walked before the aggregate initializer that supplies the elements.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(NewAggregateExpression newAggregateExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(newAggregateExpression))
                    return;
            }
            else
                _visitor.Visit(newAggregateExpression);

            CallAccept(newAggregateExpression.Target);
            CallAccept(newAggregateExpression.Initializer);
        }

        /// <summary>
        /// Only the operand is walked beneath an intrinsic cast.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(IntrinsicCastExpression intrinsicCastExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(intrinsicCastExpression))
                    return;
            }
            else
                _visitor.Visit(intrinsicCastExpression);

            CallAccept(intrinsicCastExpression.Operand);
        }

        void ISyntaxTreeVisitor.Visit(IntegerLiteralExpression integerLiteralExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(integerLiteralExpression))
                    return;
            }
            else
                _visitor.Visit(integerLiteralExpression);
        }

        /// <summary>
        /// Instance expressions have no children.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(InstanceExpression instanceExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(instanceExpression))
                    return;
            }
            else
                _visitor.Visit(instanceExpression);
        }

        void ISyntaxTreeVisitor.Visit(GlobalExpression globalExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(globalExpression))
                    return;
            }
            else
                _visitor.Visit(globalExpression);

            // no children
        }

        /// <summary>
        /// The type operand is the only child.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(GetTypeExpression getTypeExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(getTypeExpression))
                    return;
            }
            else
                _visitor.Visit(getTypeExpression);

            CallAccept(getTypeExpression.Target);
        }

        /// <summary>
        /// The base expression is walked before the type argument list applied to it.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(GenericQualifiedExpression genericQualifiedExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(genericQualifiedExpression))
                    return;
            }
            else
                _visitor.Visit(genericQualifiedExpression);

            CallAccept(genericQualifiedExpression.Base);
            CallAccept(genericQualifiedExpression.TypeArguments);
        }

        void ISyntaxTreeVisitor.Visit(FloatingPointLiteralExpression floatingPointLiteralExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(floatingPointLiteralExpression))
                    return;
            }
            else
                _visitor.Visit(floatingPointLiteralExpression);

            // no children
        }

        /// <summary>
        /// Each expression in the list is walked in order, and a null entry is skipped.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ExpressionCollection expressionCollection)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(expressionCollection))
                    return;
            }
            else
                _visitor.Visit(expressionCollection);

            SerializeCommaDelimitedList(expressionCollection);
        }

        /// <summary>
        /// The operand is walked before the target type.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(DirectCastExpression directCastExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(directCastExpression))
                    return;
            }
            else
                _visitor.Visit(directCastExpression);

            CallAccept(directCastExpression.Operand);
            CallAccept(directCastExpression.Target);
        }

        /// <summary>
        /// The qualifier is walked before the looked-up name, as for a qualified expression.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(DictionaryLookupExpression dictionaryLookupExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(dictionaryLookupExpression))
                    return;
            }
            else
                _visitor.Visit(dictionaryLookupExpression);

            CallAccept(dictionaryLookupExpression.Qualifier);
            CallAccept(dictionaryLookupExpression.Name);
        }

        void ISyntaxTreeVisitor.Visit(DecimalLiteralExpression decimalLiteralExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(decimalLiteralExpression))
                    return;
            }
            else
                _visitor.Visit(decimalLiteralExpression);

            // no children
        }

        void ISyntaxTreeVisitor.Visit(DateLiteralExpression dateLiteralExpression)
        {
            // no children
        }

        /// <summary>
        /// The operand is walked before the target type, the same as the other cast forms.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CTypeExpression cTypeExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(cTypeExpression))
                    return;
            }
            else
                _visitor.Visit(cTypeExpression);

            CallAccept(cTypeExpression.Operand);
            CallAccept(cTypeExpression.Target);
        }

        void ISyntaxTreeVisitor.Visit(CharacterLiteralExpression characterLiteralExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(characterLiteralExpression))
                    return;
            }
            else
                _visitor.Visit(characterLiteralExpression);

            // no children
        }

        /// <summary>
        /// The target is walked before the argument list. With a null argument collection, only the
        /// target is walked.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CallOrIndexExpression callOrIndexExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(callOrIndexExpression))
                    return;
            }
            else
                _visitor.Visit(callOrIndexExpression);

            CallAccept(callOrIndexExpression.TargetExpression);
            CallAccept(callOrIndexExpression.Arguments);
        }

        void ISyntaxTreeVisitor.Visit(BooleanLiteralExpression booleanLiteralExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(booleanLiteralExpression))
                    return;
            }
            else
                _visitor.Visit(booleanLiteralExpression);
            // no children
        }

        /// <summary>
        /// The left operand is walked before the right. For a + b * c parsed as a + (b * c), the
        /// client sees the + node, then a, then the * node, then b, then c.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(BinaryOperatorExpression binaryOperatorExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(binaryOperatorExpression))
                    return;
            }
            else
                _visitor.Visit(binaryOperatorExpression);

            CallAccept(binaryOperatorExpression.LeftOperand);
            CallAccept(binaryOperatorExpression.RightOperand);
        }

        /// <summary>
        /// The operand of AddressOf is walked as an ordinary expression.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(AddressOfExpression addressOfExpression)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(addressOfExpression))
                    return;
            }
            else
                _visitor.Visit(addressOfExpression);

            CallAccept(addressOfExpression.Operand);
        }

        void ISyntaxTreeVisitor.Visit(EndBlockDeclaration endBlockDeclaration)
        {
            // is an end statement so no need to visit
            AcceptComments(endBlockDeclaration);
        }

        /// <summary>
        /// An empty declaration can still carry comments, and those comments are walked.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(EmptyDeclaration emptyDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(emptyDeclaration))
                    return;
            }
            else
                _visitor.Visit(emptyDeclaration);

            AcceptComments(emptyDeclaration);
        }

        /// <summary>
        /// Declaration lists, like statement lists, are colon-delimited. Every member of a file,
        /// namespace or type body passes through here.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(DeclarationCollection declarationCollection)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(declarationCollection))
                    return;
            }
            else
                _visitor.Visit(declarationCollection);

        	SerializeColonDelimitedList(declarationCollection);
        }

        /// <summary>
        /// Declaration-level conditional compilation walks its condition, comments and guarded
        /// declarations, then each ElseIf block and the Else block.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CCIfBlockDeclaration ccIfBlockDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(ccIfBlockDeclaration))
                    return;
            }
            else
                _visitor.Visit(ccIfBlockDeclaration);

            CallAccept(ccIfBlockDeclaration.Expression);
            AcceptComments(ccIfBlockDeclaration);
            CallAccept(ccIfBlockDeclaration.Declarations);
            CallAccept(ccIfBlockDeclaration.ElseIfBlockDeclarations);
            CallAccept(ccIfBlockDeclaration.ElseBlockDeclaration);
            AcceptComments(ccIfBlockDeclaration.EndDeclaration);
        }

        /// <summary>
        /// The condition of the conditional ElseIf is walked before its comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CCElseIfDeclaration ccElseIfDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(ccElseIfDeclaration))
                    return;
            }
            else
                _visitor.Visit(ccElseIfDeclaration);

            CallAccept(ccElseIfDeclaration.Expression);
            AcceptComments(ccElseIfDeclaration);
        }

        /// <summary>
        /// The header is walked first, then the comments on the block, then the declarations
        /// guarded by this branch.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CCElseIfBlockDeclaration ccElseIfBlockDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(ccElseIfBlockDeclaration))
                    return;
            }
            else
                _visitor.Visit(ccElseIfBlockDeclaration);

            CallAccept(ccElseIfBlockDeclaration.ElseIfStatement);
            AcceptComments(ccElseIfBlockDeclaration);
            CallAccept(ccElseIfBlockDeclaration.Declarations);
        }

        /// <summary>
        /// A conditional Else declaration has only comments below it.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CCElseDeclaration ccElseDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(ccElseDeclaration))
                    return;
            }
            else
                _visitor.Visit(ccElseDeclaration);

            AcceptComments(ccElseDeclaration);
        }

        /// <summary>
        /// The Else header is walked first, then the comments, then the declarations of the final
        /// conditional branch.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CCElseBlockDeclaration ccElseBlockDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(ccElseBlockDeclaration))
                    return;
            }
            else
                _visitor.Visit(ccElseBlockDeclaration);

            CallAccept(ccElseBlockDeclaration.ElseDeclaration);
            AcceptComments(ccElseBlockDeclaration);
            CallAccept(ccElseBlockDeclaration.Declarations);
        }

        /// <summary>
        /// The constant's name is walked before its value expression, then the comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CCConstantDeclaration ccConstantDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(ccConstantDeclaration))
                    return;
            }
            else
                _visitor.Visit(ccConstantDeclaration);

            CallAccept(ccConstantDeclaration.Name);
            CallAccept(ccConstantDeclaration.Expression);
            AcceptComments(ccConstantDeclaration);
        }

        /// <summary>
        /// Assembly- or module-level attribute lines walk their attribute block collection, then
        /// the comments.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(AttributeDeclaration attributeDeclaration)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(attributeDeclaration))
                    return;
            }
            else
                _visitor.Visit(attributeDeclaration);

            CallAccept(attributeDeclaration.Attributes);
            AcceptComments(attributeDeclaration);
        }

        void ISyntaxTreeVisitor.Visit(Comment comment)
        {
            // no children
        }

        /// <summary>
        /// A range clause exposes one child, its range expression, which holds both bounds.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(RangeCaseClause rangeCaseClause)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(rangeCaseClause))
                    return;
            }
            else
                _visitor.Visit(rangeCaseClause);

            CallAccept(rangeCaseClause.RangeExpression);
        }

        /// <summary>
        /// A comparison clause walks only its operand. The comparison operator is a property of the
        /// node, not a child.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ComparisonCaseClause comparisonCaseClause)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(comparisonCaseClause))
                    return;
            }
            else
                _visitor.Visit(comparisonCaseClause);

            CallAccept(comparisonCaseClause.Operand);
        }

        /// <summary>
        /// All clauses of one Case line are walked in order.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(CaseClauseCollection caseClauseCollection)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(caseClauseCollection))
                    return;
            }
            else
                _visitor.Visit(caseClauseCollection);

            SerializeCommaDelimitedList(caseClauseCollection);
        }

        /// <summary>
        /// The attributes inside one bracketed block are walked in order.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(AttributeCollection attributeCollection)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(attributeCollection))
                    return;
            }
            else
                _visitor.Visit(attributeCollection);

            SerializeCommaDelimitedList(attributeCollection);
        }

        /// <summary>
        /// Each block is itself an AttributeCollection that goes through
        /// Visit(AttributeCollection), so a pruning caller can skip one bracketed block and still
        /// see the others.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(AttributeBlockCollection attributeBlockCollection)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(attributeBlockCollection))
                    return;
            }
            else
                _visitor.Visit(attributeBlockCollection);

            foreach (AttributeCollection child in attributeBlockCollection)
            {
                CallAccept(child);
            }
        }

        /// <summary>
        /// The attribute's name is walked before its argument list.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(Attribute attribute)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(attribute))
                    return;
            }
            else
                _visitor.Visit(attribute);

            CallAccept(attribute.Name);
            CallAccept(attribute.Arguments);
        }

        /// <summary>
        /// Arguments are walked in order. Empty placeholder arguments go to Visit(EmptyArgument).
        /// </summary>
        void ISyntaxTreeVisitor.Visit(ArgumentCollection argumentCollection)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(argumentCollection))
                    return;
            }
            else
                _visitor.Visit(argumentCollection);

            SerializeCommaDelimitedList(argumentCollection);
        }

        /// <summary>
        /// The name is walked first and then the value expression. A positional argument with a
        /// null name goes straight to the expression.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(Argument argument)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(argument))
                    return;
            }
            else
                _visitor.Visit(argument);

            CallAccept(argument.Name);
            CallAccept(argument.Expression);
        }

        /// <summary>
        /// An empty argument marks an omitted position in an argument list and has no children.
        /// </summary>
        void ISyntaxTreeVisitor.Visit(EmptyArgument emptyArgument)
        {
            if (_callVisitor != null)
            {
                if (_callVisitor.VisitCall(emptyArgument))
                    return;
            }
            else
                _visitor.Visit(emptyArgument);

            // no children
        }

        #endregion

        #region Helpers

        /// <summary>
        /// This is the single point where the recursion happens. Accept on the node calls back into
        /// the Visit overload for its concrete type on this walker. Null is tolerated for every
        /// child because all children pass through here. The recursion depth grows with the tree
        /// depth, so a long left-nested operator chain uses a proportional amount of stack.
        /// </summary>
        void CallAccept(ISyntaxTreeNode node)
        {
            if (node == null)
                return;
            node.Accept(this);
        }

        /// <summary>
        /// Walks the tree without any actual result.  Just a pure walk.
        /// </summary>

        void SerializeColonDelimitedList<T>(
            ColonDelimitedTreeCollection<T> list
            )
            where T : Tree
        {
            // Children are walked in collection order, and each one dispatches on its own concrete
            // type through CallAccept.
            foreach (Tree child in list.Children)
            {
                CallAccept(child);
            }
        }

        /// <summary>
        /// This has the same body as the colon-list helper. It is a separate overload because the
        /// two collection base classes are unrelated types.
        /// </summary>
        void SerializeCommaDelimitedList<T>(
            CommaDelimitedTreeCollection<T> list
            )
            where T : Tree
        {
            foreach (Tree child in list.Children)
            {
                CallAccept(child);
            }
        }

        /// <summary>
        /// The shared method walk is used by subs, functions and constructors. The signature parts
        /// come first in declaration order, with the Handles list after the Implements list. The
        /// comments follow, then the body statements, then the end declaration. Any part that is
        /// null is skipped, so one sequence serves all three kinds.
        /// </summary>
        void VisitMethod(MethodDeclaration methodDeclaration)
        {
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
            CallAccept(methodDeclaration.Statements);
            CallAccept(methodDeclaration.EndDeclaration);
        }

        /// <summary>
        /// The shared walk for Declare subs and functions. The library literal and then the alias
        /// literal are walked between the name and the parameters, which matches their source
        /// order. There is no body or end declaration to visit.
        /// </summary>
        void VisitExternalDeclaration(ExternalDeclaration externalDeclaration)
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
        /// The shared walk for classes, structures and interfaces. The header parts come first,
        /// then the comments, then every member through the declaration collection, then the
        /// closing declaration. A null TypeParameters or Attributes is skipped.
        /// </summary>
        void VisitGenericBlock(GenericBlockDeclaration genericBlockDeclaration)
        {
            CallAccept(genericBlockDeclaration.Attributes);
            CallAccept(genericBlockDeclaration.Modifiers);
            CallAccept(genericBlockDeclaration.Name);
            CallAccept(genericBlockDeclaration.TypeParameters);
            AcceptComments(genericBlockDeclaration);
            CallAccept(genericBlockDeclaration.Declarations);
            CallAccept(genericBlockDeclaration.EndDeclaration);
        }

        /// <summary>
        /// The declaration itself must not be null, because its Comments is read without a guard. A
        /// null Comments means there are no comments to walk. Each comment is sent through
        /// CallAccept so that it dispatches like any other node.
        /// </summary>
        void AcceptComments(Declaration declaration)
        {
            if (declaration.Comments == null)
                return;
            foreach (Comment comment in declaration.Comments)
            {
                CallAccept(comment);
            }
        }

        /// <summary>
        /// This overload also accepts a null statement and returns at once, so callers can pass an
        /// optional end statement directly. A null Comments likewise ends the call.
        /// </summary>
        void AcceptComments(Statement statement)
        {
            if (statement == null)
                return;
            if (statement.Comments == null)
                return;
            foreach (Comment comment in statement.Comments)
            {
                CallAccept(comment);
            }
        }
        #endregion

    }
}
