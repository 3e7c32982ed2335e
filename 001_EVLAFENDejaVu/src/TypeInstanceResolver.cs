/*
 * Walks every code file of the given projects and, in the scope of each call statement,
 * call-or-index expression and assignment, caches the resolve result for that syntax under its
 * serialized text. The walker calls back into the Visit methods. Only the three handlers for calls
 * and assignments do any work; every other node type is accepted and left alone, so it adds
 * nothing to any scope's cache. The current code file is held in a field so each resolution uses
 * the file being walked, which is why Resolve sets it before each walk.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using VBParser;
using PropertyDeclaration = VBParser.PropertyDeclaration;
using EventDeclaration = VBParser.EventDeclaration;
using ConstructorDeclaration = VBParser.ConstructorDeclaration;
using ClassDeclaration = VBParser.ClassDeclaration;
using StructureDeclaration = VBParser.StructureDeclaration;
using InterfaceDeclaration = VBParser.InterfaceDeclaration;
using ModuleDeclaration = VBParser.ModuleDeclaration;
using EnumDeclaration = VBParser.EnumDeclaration;
using TypeParameter = VBParser.TypeParameter;
using OperatorDeclaration = VBParser.OperatorDeclaration;
using EVLAFEN.DejaVu.Types;
using EVLAFEN.DejaVu.Scopes;
using EVLAFEN.DejaVu.Members;
using EVLAFEN.DejaVu.ResolveResults;

namespace EVLAFEN.DejaVu
{
	public class TypeInstanceResolver:ISyntaxTreeVisitor
	{
		/// <summary>
		/// Drives the traversal and calls back into this visitor's Visit methods for each node.
		/// </summary>
		private TreeVisitorWalker _walker;
		private TypeSystem _typeSystem;
		/// <summary>
		/// One resolver serves all files; it is handed the current code file on each call.
		/// </summary>
		private ExpressionResolver _expressionResolver;
		/// <summary>
		/// Set by Resolve before each walk and read by the handlers; after Resolve returns it still
		/// holds the last file walked.
		/// </summary>
		private CodeFile _currentCodeFile;

		public TypeInstanceResolver(TypeSystem typeSystem)
		{
			_walker = new TreeVisitorWalker(this);
			_typeSystem = typeSystem;
			_expressionResolver = new ExpressionResolver(typeSystem);
		}

		/// <summary>
		/// Files are walked in project order, then in file order. The caches live in the type
		/// system's scopes, so a second Resolve over the same projects finds every key already
		/// present and adds nothing.
		/// </summary>
		public void Resolve(List<Project> projects)
		{
			foreach(CodeFile codeFile in projects.SelectMany(p=>p.CodeFiles))
			{
				_currentCodeFile = codeFile;
				_walker.Walk(codeFile.Tree);
			}
		}
		/// <summary>
		/// The same type system whose scopes the handlers write into.
		/// </summary>
		public TypeSystem TypeSystem
		{
		    get {return _typeSystem;}
		}

		#region ISyntaxTreeVisitor Members

		/// <summary>
		/// Because the key is text, two identical call statements in one scope are resolved once
		/// and the first result is kept. Checking first avoids the ArgumentException that
		/// Dictionary.Add throws on a duplicate key.
		/// </summary>
		void ISyntaxTreeVisitor.Visit(CallStatement callStatement)
		{
			Scope  scope = TypeSystem.GetScope(callStatement);
			var tree = TreeSerializer.SerializeToString(callStatement);
			if(scope.Calls.ContainsKey(tree))
				return;

			// Call statements go through their own resolver entry rather than the general GetType.
			scope.Calls.Add(tree, _expressionResolver.GetTypeFromCallStatement(callStatement, _currentCodeFile));
		}

		/// <summary>
		/// Same caching as for call statements, but through the general expression resolver.
		/// </summary>
		void ISyntaxTreeVisitor.Visit(CallOrIndexExpression callOrIndexExpression)
		{
			Scope scope = TypeSystem.GetScope(callOrIndexExpression);
			var tree = TreeSerializer.SerializeToString(callOrIndexExpression);
			if(scope.Calls.ContainsKey(tree))
				return;

			scope.Calls.Add(tree, _expressionResolver.GetType(callOrIndexExpression, _currentCodeFile));
		}

		/// <summary>
		/// Source and target are cached as separate entries, and each is skipped only if its own
		/// text is already a key. For example, with a = b followed by c = b in one scope, b is
		/// resolved once, while a and c each get their own entry.
		/// </summary>
		void ISyntaxTreeVisitor.Visit(AssignmentStatement assignmentStatement)
		{
			Scope scope = TypeSystem.GetScope(assignmentStatement);
			// The source is added first, so for a = a the target check finds the key already
			// present and skips it.
			var source = TreeSerializer.SerializeToString(assignmentStatement.SourceExpression);
			if(!scope.Calls.ContainsKey(source))
				scope.Calls.Add(source, _expressionResolver.GetType(assignmentStatement.SourceExpression, _currentCodeFile));

			var target = TreeSerializer.SerializeToString(assignmentStatement.TargetExpression);
			if(!scope.Calls.ContainsKey(target))
				scope.Calls.Add(target, _expressionResolver.GetType(assignmentStatement.TargetExpression, _currentCodeFile));
		}

		/// <summary>
		/// A qualified expression gets an entry only when it is itself the whole source or target
		/// of an assignment.
		/// </summary>
		void ISyntaxTreeVisitor.Visit(GenericQualifiedExpression genericQualifiedExpression)
		{
		}

		void ISyntaxTreeVisitor.Visit(QualifiedExpression qualifiedExpression)
		{
		}

		void ISyntaxTreeVisitor.Visit(TypeReferenceExpression typeReferenceExpression)
		{
		}

		/// <summary>
		/// A declarator with an initializer adds nothing here; a call inside it is cached only if
		/// the walker visits it as its own node.
		/// </summary>
		void ISyntaxTreeVisitor.Visit(VariableDeclarator variableDeclarator)
		{
		}

		void ISyntaxTreeVisitor.Visit(DelegateSubDeclaration delegateSubDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(DelegateFunctionDeclaration delegateFunctionDeclaration)
		{
		}

		/// <summary>
		/// Member declarations add nothing here; this visitor never touches any scope's Members
		/// list, only its Calls cache.
		/// </summary>
		void ISyntaxTreeVisitor.Visit(SubDeclaration subDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(PropertyDeclaration propertyDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(FunctionDeclaration functionDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(ExternalSubDeclaration externalSubDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(ExternalFunctionDeclaration externalFunctionDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(EventDeclaration eventDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(CustomEventDeclaration customEventDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(ConstructorDeclaration constructorDeclaration)
		{
		}

		/// <summary>
		/// Type declarations leave the type system unchanged in this pass.
		/// </summary>
		void ISyntaxTreeVisitor.Visit(ClassDeclaration classDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(StructureDeclaration structureDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(InterfaceDeclaration interfaceDeclaration)
		{
		}

		void AddInheritanceToGenericBlock(GenericBlockDeclaration genericDeclaration)
		{
		}

		/// <summary>
		/// A literal gets an entry only when it forms the whole source or target of an assignment.
		/// </summary>
		void ISyntaxTreeVisitor.Visit(UnsignedIntegerLiteralExpression unsignedIntegerLiteralExpression)
		{
		}

		void ISyntaxTreeVisitor.Visit(VariableDeclaratorCollection variableDeclaratorCollection)
		{
		}

		void ISyntaxTreeVisitor.Visit(ModuleDeclaration moduleDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(InheritsDeclaration inheritsDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(ImplementsDeclaration implementsDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(EnumDeclaration enumDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(TypeParameterCollection typeParameterCollection)
		{
		}

		void ISyntaxTreeVisitor.Visit(TypeParameter typeParameter)
		{
		}

		void ISyntaxTreeVisitor.Visit(TypeConstraintCollection typeConstraintCollection)
		{
		}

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

		/// <summary>
		/// A With block's expression is not cached by this handler; calls inside the block are
		/// handled by their own Visit methods if the walker reaches them.
		/// </summary>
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

		/// <summary>
		/// A returned value gets no entry unless it is itself a call-or-index expression that the
		/// walker visits.
		/// </summary>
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

		/// <summary>
		/// Unlike a plain assignment, a Mid assignment caches neither of its sides.
		/// </summary>
		void ISyntaxTreeVisitor.Visit(MidAssignmentStatement midAssignmentStatement)
		{
		}

		void ISyntaxTreeVisitor.Visit(LoopStatement loopStatement)
		{
		}

		void ISyntaxTreeVisitor.Visit(LocalDeclarationStatement localDeclarationStatement)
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

		/// <summary>
		/// The loop's collection expression is not cached by this handler.
		/// </summary>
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

		/// <summary>
		/// Compound assignments such as x += 1 get no entry, unlike the plain assignments handled
		/// above.
		/// </summary>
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

		void ISyntaxTreeVisitor.Visit(CatchStatement catchStatement)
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

		void ISyntaxTreeVisitor.Visit(AddHandlerStatement addHandlerStatement)
		{
		}

		void ISyntaxTreeVisitor.Visit(ParameterCollection parameterCollection)
		{
		}

		void ISyntaxTreeVisitor.Visit(Parameter parameter)
		{
		}

		void ISyntaxTreeVisitor.Visit(VariableNameCollection variableNameCollection)
		{
		}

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

		void ISyntaxTreeVisitor.Visit(VariableListDeclaration variableListDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(SetAccessorDeclaration setAccessorDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(RemoveHandlerAccessorDeclaration removeHandlerAccessorDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(RaiseEventAccessorDeclaration raiseEventAccessorDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(OperatorDeclaration operatorDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(GetAccessorDeclaration getAccessorDeclaration)
		{
		}

		void ISyntaxTreeVisitor.Visit(EnumValueDeclaration enumValueDeclaration)
		{
		}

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

		/// <summary>
		/// The root node does no setup; the current file comes from Resolve instead.
		/// </summary>
		void ISyntaxTreeVisitor.Visit(File file)
		{
		}

		void ISyntaxTreeVisitor.Visit(UnaryOperatorExpression unaryOperatorExpression)
		{
		}

		void ISyntaxTreeVisitor.Visit(UnaryExpression unaryExpression)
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

		/// <summary>
		/// A bare name such as x is cached only as a whole side of an assignment; other uses leave
		/// no entry.
		/// </summary>
		void ISyntaxTreeVisitor.Visit(SimpleNameExpression simpleNameExpression)
		{
		}

		void ISyntaxTreeVisitor.Visit(ParentheticalExpression parentheticalExpression)
		{
		}

		void ISyntaxTreeVisitor.Visit(NothingExpression nothingExpression)
		{
		}

		/// <summary>
		/// Object creation expressions get no entry of their own here.
		/// </summary>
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

		void ISyntaxTreeVisitor.Visit(FloatingPointLiteralExpression floatingPointLiteralExpression)
		{
		}

		void ISyntaxTreeVisitor.Visit(ExpressionCollection expressionCollection)
		{
		}

		void ISyntaxTreeVisitor.Visit(DirectCastExpression directCastExpression)
		{
		}

		/// <summary>
		/// Lookups of the form d!key get no entry of their own, unlike call-or-index expressions.
		/// </summary>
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

		void ISyntaxTreeVisitor.Visit(BooleanLiteralExpression booleanLiteralExpression)
		{
		}

		/// <summary>
		/// Operator expressions such as a + b are cached only when they form a whole side of an
		/// assignment.
		/// </summary>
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

		/// <summary>
		/// Arguments get no entry of their own, so a call passed as an argument is cached only if
		/// the walker visits it as a call-or-index expression.
		/// </summary>
		void ISyntaxTreeVisitor.Visit(Argument argument)
		{
		}

		#endregion
	}
}
