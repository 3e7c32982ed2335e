/*
 * Walks VBParser syntax trees as an ISyntaxTreeVisitor and writes a fresh layout into every
 * token's Relative*Location property, computed from the tree's shape and a few shared flags. Each
 * Visit overload positions its own tokens in source order by calling GetNextLocation, and recurses
 * into children through CallAccept, which skips null nodes. Block visitors raise _currentIndent
 * around their bodies and lower it before their end token. Statement and declaration ends call
 * ExpectNewLine, and tight tokens such as dots, commas and brackets set _noWhiteSpace just before
 * asking. Because GetNextLocation reads this state at the moment of each call, the order of calls
 * inside every visitor decides the output.
 */
using System.Collections.Generic;
using VBParser;


namespace EVLAFEN.DejaVu
{

	/// <summary>
	/// All layout state lives in instance fields that are set only at construction, so one instance
	/// carries its indent and pending flags from one MakePretty call into the next; a new instance
	/// starts with its first token packed against nothing.
	/// </summary>
	public class TreePrettyMaker : ISyntaxTreeVisitor
	{
		
		// The number of characters to indent when going down a block
		public int IndentSize { get; set; }
		
		/// <summary>
		/// Column count used as the third Location argument whenever a token starts a new line.
		/// Each block visitor raises it before its body and lowers it before its end token, so it
		/// is back at its old value when the visitor returns. Example: with IndentSize 2, a
		/// statement inside a Sub inside a Class gets 4.
		/// </summary>
		int _currentIndent = 0;

		/// <summary>
		/// Set by ExpectNewLine and consumed by the next GetNextLocation that does not take the
		/// no-whitespace path; while set, the next token starts a new line at the current indent.
		/// </summary>
		bool _endOfLineExpected = false;
		/// <summary>
		/// True at start and after an enclosing block's member list has ended; while true, a
		/// pending new line uses the (1, 1, indent) form even if _endOfInnerBlock is set. The first
		/// new-line token clears it.
		/// </summary>
		bool _endOfOuterBlock = true;
		/// <summary>
		/// Set when a nested member such as a method, delegate, external declaration or inner type
		/// finishes; the next new-line token then gets the (1, 2, indent) form, unless
		/// _endOfOuterBlock is also set.
		/// </summary>
		bool _endOfInnerBlock = false;

		/// <summary>
		/// When true, the next GetNextLocation returns (1, 0, 0) and resets it without touching a
		/// pending new-line request. It starts true so the very first token has no leading gap;
		/// callers that want both sides of a token tight set it before and again after the call.
		/// </summary>
		bool _noWhiteSpace = true;

		public TreePrettyMaker()
		{
			// With the default of 2, each nested block adds two to _currentIndent. Changing
			// IndentSize between an IncreaseIndent and its matching DecreaseIndent would leave
			// _currentIndent off by the difference, e.g. up by 2 and down by 4 leaves it at -2.
			IndentSize = 2;
		}


		public void MakePretty (List<Tree> trees)
		{
			// Trees are laid out in list order with one shared state, so each tree continues from
			// the flags and indent left by the one before it.
			foreach (var tree in trees)
			{
				MakePretty (tree);
			}
		}

		public void MakePretty (Tree tree)
		{
			// Dispatches the root to its matching Visit overload; a null tree is skipped by
			// CallAccept.
			CallAccept (tree);
		}



		void ExpectNewLine ()
		{
			// This only records the request. The indent applied is whatever _currentIndent holds
			// when the next token asks for a location, so in the block visitors below it matters
			// only that DecreaseIndent runs before the end token is positioned, not whether it
			// comes before or after this call.
			_endOfLineExpected = true;
		}

		/// <summary>
		/// Picks one of four forms in priority order: (1, 0, 0) when the no-whitespace flag is set,
		/// (1, 0, 1) when no new line is pending, (1, 2, indent) for a new line right after an
		/// inner block while the outer list is still open, and (1, 1, indent) for any other new
		/// line. All four pass 1 as the first argument.
		/// </summary>
		Location GetNextLocation ()
		{
			if (_noWhiteSpace)
			{
				// This path returns before the new-line check, so a pending new-line request
				// survives it and reaches the following token; leaf visitors that clear
				// _endOfLineExpected afterwards stop such a surviving request from moving the next
				// token.
				_noWhiteSpace = false;
				return new Location (1, 0, 0);
			}
			// No new line pending: the token stays on the current line with the one-space form.
			if (!_endOfLineExpected)
			{
				return new Location (1, 0, 1);
			}
			_endOfLineExpected = false;
			// Example: after Sub A ends inside a class, _endOfInnerBlock is true and
			// _endOfOuterBlock false, so the first token of the next member at indent 2 gets (1,
			// 2, 2) and the inner flag is cleared.
			if (_endOfInnerBlock && !_endOfOuterBlock)
			{
				_endOfInnerBlock = false;
				return new Location (1, 2, _currentIndent);
			}
			else
			{
				// Clearing both flags means a single new line ends the effect of a block end. The
				// End line of a top-level class whose last member set the inner flag lands here,
				// because VisitGenericBlock set the outer flag first, and gets (1, 1, 0).
				_endOfOuterBlock = false;
				_endOfInnerBlock = false;
				return new Location (1, 1, _currentIndent);
			}
		}

		void DecreaseIndent ()
		{
			// Every decrease must pair with an earlier increase made with the same IndentSize; an
			// unpaired call shifts every later new-line token and can make the indent negative.
			_currentIndent -= IndentSize;
		}

		void IncreaseIndent ()
		{
			_currentIndent += IndentSize;
		}

		#region ISyntaxTreeVisitor implementation

		void ISyntaxTreeVisitor.Visit (VariableDeclaratorCollection variableDeclaratorCollection)
		{
			SerializeCommaDelimitedList (variableDeclaratorCollection);
		}

		void ISyntaxTreeVisitor.Visit (VariableDeclarator variableDeclarator)
		{
			// Names come first. The As token is positioned unconditionally, New only when the tree
			// holds a valid New location, and the equals sign only when an initializer exists,
			// giving the order names, As, New, type, arguments, equals, initializer.
			CallAccept (variableDeclarator.VariableNames);
			
			variableDeclarator.RelativeAsLocation = GetNextLocation ();

			var newLocation = variableDeclarator.NewLocation;
			if (newLocation.IsValid)
			{
				variableDeclarator.RelativeNewLocation = GetNextLocation ();
			}
			
			CallAccept (variableDeclarator.VariableType);
			CallAccept (variableDeclarator.Arguments);
			
			// Without an initializer no equals location is assigned, so RelativeEqualsLocation
			// keeps whatever value it already had.
			if (variableDeclarator.Initializer != null)
			{
				variableDeclarator.RelativeEqualsLocation = GetNextLocation ();
				CallAccept (variableDeclarator.Initializer);
			}
		}

		void ISyntaxTreeVisitor.Visit (StructureDeclaration structureDeclaration)
		{
			// Structures share the generic block layout; the new-line request afterwards makes the
			// next sibling start on its own line. Interfaces and classes below follow the same
			// pattern.
			VisitGenericBlock (structureDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (ModuleDeclaration moduleDeclaration)
		{
			// Same sequence as VisitGenericBlock, but the keyword is positioned directly and there
			// are no type parameters.
			CallAccept (moduleDeclaration.Attributes);
			CallAccept (moduleDeclaration.Modifiers);
			
			moduleDeclaration.RelativeKeywordLocation = GetNextLocation ();
			CallAccept (moduleDeclaration.Name);
			
			AcceptComments (moduleDeclaration);
			ExpectNewLine ();
			
			IncreaseIndent ();
			CallAccept (moduleDeclaration.Declarations);
			// Setting the outer flag after the members means the End Module line uses the (1, 1,
			// indent) form even when the last member left _endOfInnerBlock set.
			_endOfOuterBlock = true;
			DecreaseIndent ();
			ExpectNewLine ();
			
			CallAccept (moduleDeclaration.EndDeclaration);
			ExpectNewLine ();
			
			// Leaving the inner flag set makes the next new-line token after this module use the
			// (1, 2, indent) form, unless an outer list ends first.
			_endOfInnerBlock = true;
		}

		void ISyntaxTreeVisitor.Visit (InterfaceDeclaration interfaceDeclaration)
		{
			VisitGenericBlock (interfaceDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (InheritsDeclaration inheritsDeclaration)
		{
			// The keyword comes first, then the comma-delimited type list, then trailing comments
			// on the same line; the same order is used for Implements below.
			inheritsDeclaration.RelativeLocation = GetNextLocation ();
			CallAccept (inheritsDeclaration.InheritedTypes);
			
			AcceptComments (inheritsDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (ImplementsDeclaration implementsDeclaration)
		{
			implementsDeclaration.RelativeLocation = GetNextLocation ();
			CallAccept (implementsDeclaration.ImplementedTypes);
			
			AcceptComments (implementsDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (EnumDeclaration enumDeclaration)
		{
			// Enum members are indented like a generic block, but this visitor also positions an
			// optional As clause and the element type.
			CallAccept (enumDeclaration.Attributes);
			CallAccept (enumDeclaration.Modifiers);
			
			enumDeclaration.RelativeKeywordLocation = GetNextLocation ();
			CallAccept (enumDeclaration.Name);
			
			var asLocation = enumDeclaration.AsLocation;
			// As is positioned only when its location was recorded; ElementType is visited in any
			// case, since CallAccept skips a null one.
			if (asLocation.IsValid)
			{
				enumDeclaration.RelativeAsLocation = GetNextLocation ();
			}
			
			CallAccept (enumDeclaration.ElementType);
			
			AcceptComments (enumDeclaration);
			ExpectNewLine ();
			
			IncreaseIndent ();
			
			CallAccept (enumDeclaration.Declarations);
			// As in the module visitor, the outer flag ensures the End Enum line gets the (1, 1,
			// indent) form regardless of what the last member set.
			_endOfOuterBlock = true;
			ExpectNewLine ();
			DecreaseIndent ();
			CallAccept (enumDeclaration.EndDeclaration);
			ExpectNewLine ();
			
			_endOfInnerBlock = true;
		}

		void ISyntaxTreeVisitor.Visit (DelegateSubDeclaration delegateSubDeclaration)
		{
			CallAccept (delegateSubDeclaration.Attributes);
			CallAccept (delegateSubDeclaration.Modifiers);
			
			// Two keyword tokens are positioned back to back with normal spacing: the declaration
			// keyword, then its Sub keyword.
			delegateSubDeclaration.RelativeKeywordLocation = GetNextLocation ();
			delegateSubDeclaration.RelativeSubOrFunctionLocation = GetNextLocation ();
			CallAccept (delegateSubDeclaration.Name);
			CallAccept (delegateSubDeclaration.TypeParameters);
			CallAccept (delegateSubDeclaration.Parameters);
			
			AcceptComments (delegateSubDeclaration);
			ExpectNewLine ();
			
			// A delegate has no body but still counts as an inner block end, so the next sibling
			// declaration on a new line gets the (1, 2, indent) form.
			_endOfInnerBlock = true;
		}

		void ISyntaxTreeVisitor.Visit (DelegateFunctionDeclaration delegateFunctionDeclaration)
		{
			CallAccept (delegateFunctionDeclaration.Attributes);
			CallAccept (delegateFunctionDeclaration.Modifiers);
			
			delegateFunctionDeclaration.RelativeKeywordLocation = GetNextLocation ();
			delegateFunctionDeclaration.RelativeSubOrFunctionLocation = GetNextLocation ();
			CallAccept (delegateFunctionDeclaration.Name);
			CallAccept (delegateFunctionDeclaration.Parameters);
			
			// For a delegate function the As token is positioned unconditionally, followed by any
			// result type attributes and the result type.
			delegateFunctionDeclaration.RelativeAsLocation = GetNextLocation ();
			CallAccept (delegateFunctionDeclaration.ResultTypeAttributes);
			CallAccept (delegateFunctionDeclaration.ResultType);
			
			AcceptComments (delegateFunctionDeclaration);
			ExpectNewLine ();
			
			_endOfInnerBlock = true;
		}

		void ISyntaxTreeVisitor.Visit (ClassDeclaration classDeclaration)
		{
			VisitGenericBlock (classDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (TypeParameterCollection typeParameterCollection)
		{
			// The stored right parenthesis decides whether either parenthesis is positioned;
			// without it, only Of and the parameters receive locations.
			var rpl = typeParameterCollection.RightParenthesisLocation;
			
			// The flag is set before and after the opening parenthesis, so it hugs the preceding
			// name and the next token hugs it: Of gets (1, 0, 0) and the first type parameter
			// after Of gets the one-space form.
			if (rpl.IsValid)
			{
				_noWhiteSpace = true;
				typeParameterCollection.RelativeLocation = GetNextLocation ();
				_noWhiteSpace = true;
			}
			
			var ol = typeParameterCollection.OfLocation;
			if (ol.IsValid)
			{
				typeParameterCollection.RelativeOfLocation = GetNextLocation ();
			}
			
			
			// Parameters are laid out with their commas packed against the preceding item.
			this.SerializeCommaDelimitedList (typeParameterCollection);
			
			// The closing parenthesis hugs the last parameter.
			if (rpl.IsValid)
			{
				_noWhiteSpace = true;
				typeParameterCollection.RelativeRightParenthesisLocation = GetNextLocation ();
			}
		}

		void ISyntaxTreeVisitor.Visit (TypeParameter typeParameter)
		{
			CallAccept (typeParameter.TypeName);
			
			var asLocation = typeParameter.AsLocation;
			// As is positioned only when recorded; the constraint list follows and positions its
			// own brackets.
			if (asLocation.IsValid)
			{
				typeParameter.RelativeAsLocation = GetNextLocation ();
			}
			
			CallAccept (typeParameter.TypeConstraints);
		}

		void ISyntaxTreeVisitor.Visit (TypeConstraintCollection typeConstraintCollection)
		{
			// Brackets around several constraints use the same tight pattern as parentheses, keyed
			// on the stored right bracket location.
			var bracketLocation = typeConstraintCollection.RightBracketLocation;
			if (bracketLocation.IsValid)
			{
				_noWhiteSpace = true;
				typeConstraintCollection.RelativeLocation = GetNextLocation ();
				_noWhiteSpace = true;
			}
			
			this.SerializeCommaDelimitedList (typeConstraintCollection);
				
			var rightBracketLocation = typeConstraintCollection.RightBracketLocation;
			if (rightBracketLocation.IsValid)
			{
				_noWhiteSpace = true;
				typeConstraintCollection.RelativeRightBracketLocation = GetNextLocation ();
			}
		}

		void ISyntaxTreeVisitor.Visit (DefaultCtorTypeConstraint defaultCtorTypeConstraint)
		{
			// A default constructor constraint is a single token with normal spacing.
			defaultCtorTypeConstraint.RelativeLocation = GetNextLocation ();
		}

		void ISyntaxTreeVisitor.Visit (AncestorTypeConstraint ancestorTypeConstraint)
		{
			CallAccept (ancestorTypeConstraint.TypeName);
		}

		void ISyntaxTreeVisitor.Visit (TypeNameCollection typeNameCollection)
		{
			SerializeCommaDelimitedList (typeNameCollection);
		}

		void ISyntaxTreeVisitor.Visit (TypeArgumentCollection typeArgumentCollection)
		{
			// Type arguments follow exactly the same parenthesis and Of pattern as
			// TypeParameterCollection.
			var rpl = typeArgumentCollection.RightParenthesisLocation;
			
			if (rpl.IsValid)
			{
				_noWhiteSpace = true;
				typeArgumentCollection.RelativeLocation = GetNextLocation ();
				_noWhiteSpace = true;
			}
			
			var ol = typeArgumentCollection.OfLocation;
			if (ol.IsValid)
			{
				typeArgumentCollection.RelativeOfLocation = GetNextLocation ();
			}
			
			
			this.SerializeCommaDelimitedList (typeArgumentCollection);
			
			
			if (rpl.IsValid)
			{
				_noWhiteSpace = true;
				typeArgumentCollection.RelativeRightParenthesisLocation = GetNextLocation ();
			}
		}
		
		void ISyntaxTreeVisitor.Visit (NamedTypeName namedTypeName)
		{
			CallAccept (namedTypeName.Name);
		}

		void ISyntaxTreeVisitor.Visit (IntrinsicTypeName intrinsicTypeName)
		{
			// A keyword type name is one token. Clearing the pending new-line flag afterwards
			// stops a request that survived a no-whitespace placement from moving the following
			// token onto a new line; the other leaf visitors below repeat this pattern.
			intrinsicTypeName.RelativeLocation = GetNextLocation ();
			_endOfLineExpected = false;
		}

		void ISyntaxTreeVisitor.Visit (ConstructedTypeName constructedTypeName)
		{
			CallAccept (constructedTypeName.Name);
			CallAccept (constructedTypeName.TypeArguments);
		}

		void ISyntaxTreeVisitor.Visit (ArrayTypeName arrayTypeName)
		{
			CallAccept (arrayTypeName.ElementTypeName);
			CallAccept (arrayTypeName.Arguments);
		}

		void ISyntaxTreeVisitor.Visit (WithBlockStatement withStatement)
		{
			// Header tokens and trailing comments come first, then a new-line request before the
			// body.
			withStatement.RelativeLocation = GetNextLocation ();
			CallAccept (withStatement.Expression);
			
			AcceptComments (withStatement);
			ExpectNewLine ();
			
			// The statements inside With are placed one level in from the With line.
			IncreaseIndent();
			CallAccept (withStatement.Statements);
			ExpectNewLine ();
			
			DecreaseIndent();
			// End With is positioned after the indent drops, so it lines up with the With keyword.
			CallAccept (withStatement.EndStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (WhileBlockStatement whileStatement)
		{
			whileStatement.RelativeLocation = GetNextLocation ();
			CallAccept (whileStatement.Expression);
			
			AcceptComments (whileStatement);
			
			// Raising the indent before or after ExpectNewLine makes no difference here, since
			// both are read only when the first body token asks for its location.
			IncreaseIndent();
			ExpectNewLine ();
			
			CallAccept (whileStatement.Statements);
			
			DecreaseIndent();
			ExpectNewLine ();
			
			CallAccept (whileStatement.EndStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (UsingBlockStatement usingBlockStatement)
		{
			usingBlockStatement.RelativeLocation = GetNextLocation ();
			// Using takes either a resource expression or a list of declared variables; when
			// Expression is null the declarators are visited instead.
			if (usingBlockStatement.Expression != null)
			{
				CallAccept (usingBlockStatement.Expression);
			}
			else
			{
				CallAccept (usingBlockStatement.VariableDeclarators);
			}
			
			AcceptComments (usingBlockStatement);
			
			IncreaseIndent();
			ExpectNewLine ();
			
			CallAccept (usingBlockStatement.Statements);
			
			DecreaseIndent();
			ExpectNewLine ();
			
			CallAccept (usingBlockStatement.EndStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (TryBlockStatement tryBlockStatement)
		{
			tryBlockStatement.RelativeLocation = GetNextLocation ();
			
			AcceptComments (tryBlockStatement);
			
			ExpectNewLine ();
			
			IncreaseIndent();
			CallAccept (tryBlockStatement.Statements);
			ExpectNewLine ();
			
			// The indent drops before the catch blocks, so each Catch line aligns with Try; the
			// catch and finally block visitors indent their own statements.
			DecreaseIndent();
			CallAccept (tryBlockStatement.CatchBlockStatements);
			
			ExpectNewLine ();
			
			// The Finally block and End Try both follow at the Try's indent; a missing Finally
			// block is skipped by CallAccept.
			CallAccept (tryBlockStatement.FinallyBlockStatement);
			
			ExpectNewLine ();
			
			CallAccept (tryBlockStatement.EndStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (ThrowStatement throwStatement)
		{
			// Simple statements position their keyword, then their operands, then any trailing
			// comments on the same line, and finally request a new line.
			throwStatement.RelativeLocation = GetNextLocation ();
			CallAccept (throwStatement.Expression);
			
			AcceptComments (throwStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (SyncLockBlockStatement syncLockBlockStatement)
		{
			syncLockBlockStatement.RelativeLocation = GetNextLocation ();
			CallAccept (syncLockBlockStatement.Expression);
			
			AcceptComments (syncLockBlockStatement);
			
			ExpectNewLine ();
			
			// The SyncLock body is indented one level and End SyncLock aligns with the keyword
			// after the decrease.
			IncreaseIndent();
			CallAccept (syncLockBlockStatement.Statements);
			ExpectNewLine ();
			
			DecreaseIndent();
			CallAccept (syncLockBlockStatement.EndStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (StopStatement stopStatement)
		{
			stopStatement.RelativeLocation = GetNextLocation ();
			
			AcceptComments (stopStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (StatementCollection statementCollection)
		{
			// Statements are visited in order without positioning any colon separators; each
			// statement requests its own new line, and this final request also covers an empty
			// collection.
			SerializeColonDelimitedList (statementCollection);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (SelectBlockStatement selectBlockStatement)
		{
			// The leading keyword and the Case keyword are positioned back to back before the
			// tested expression.
			selectBlockStatement.RelativeLocation = GetNextLocation ();
			
			selectBlockStatement.RelativeCaseLocation = GetNextLocation ();
			
			CallAccept (selectBlockStatement.Expression);
			
			AcceptComments (selectBlockStatement);
			
			ExpectNewLine ();
			
			// Everything between the header and End Select stays one level in: case block headers
			// sit there, and their statements go one level further.
			IncreaseIndent ();
			CallAccept (selectBlockStatement.Statements);
			ExpectNewLine ();

			CallAccept (selectBlockStatement.CaseBlockStatements);
			ExpectNewLine ();
			
			CallAccept (selectBlockStatement.CaseElseBlockStatement);
			ExpectNewLine ();
			
			// Lowering the indent only before End Select makes it align with the Select line.
			DecreaseIndent();
			CallAccept (selectBlockStatement.EndStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (ReturnStatement returnStatement)
		{
			returnStatement.RelativeLocation = GetNextLocation ();
			CallAccept (returnStatement.Expression);
			
			AcceptComments (returnStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (ResumeStatement resumeStatement)
		{
			resumeStatement.RelativeLocation = GetNextLocation ();

			// Plain Resume positions only its keyword, Resume Next adds the Next token, and the
			// label form visits the label name; any other ResumeType adds nothing after the
			// keyword.
			switch (resumeStatement.ResumeType)
			{
				case ResumeType.Resume:
					break;
				case ResumeType.ResumeNext:
					resumeStatement.RelativeNextLocation = GetNextLocation ();
					break;
				case ResumeType.ResumeLabel:
					CallAccept (resumeStatement.Name);
					break;
			}
			
			AcceptComments (resumeStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (RemoveHandlerStatement removeHandlerStatement)
		{
			removeHandlerStatement.RelativeLocation = GetNextLocation ();
			CallAccept (removeHandlerStatement.Name);
			// The comma between the event name and the delegate uses normal spacing, unlike the
			// packed commas of comma-delimited lists.
			removeHandlerStatement.RelativeCommaLocation = GetNextLocation ();
			CallAccept (removeHandlerStatement.DelegateExpression);
			
			AcceptComments (removeHandlerStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (RegionStatement regionStatement)
		{
			// Two tokens open the region line before its description; the body is indented and
			// closed with the same outer and inner flag handling as a module.
			regionStatement.RelativeLocation = GetNextLocation ();
			regionStatement.RelativeRegionLocation = GetNextLocation ();
			CallAccept (regionStatement.Description);
			
			AcceptComments (regionStatement);
			ExpectNewLine ();
			
			IncreaseIndent ();
			CallAccept (regionStatement.Declarations);
			_endOfOuterBlock = true;
			DecreaseIndent ();
			ExpectNewLine ();
			
			CallAccept (regionStatement.EndDeclaration);
			ExpectNewLine ();
			
			_endOfInnerBlock = true;
		}

		void ISyntaxTreeVisitor.Visit (ReDimStatement reDimStatement)
		{
			reDimStatement.RelativeLocation = GetNextLocation ();
			
			// Preserve is optional and positioned only when recorded; the variable list follows
			// either way.
			var preserveLocation = reDimStatement.PreserveLocation;
			if (preserveLocation.IsValid)
			{
				reDimStatement.RelativePreserveLocation = GetNextLocation ();
			}
			
			CallAccept (reDimStatement.Variables);
			
			AcceptComments (reDimStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (RaiseEventStatement raiseEventStatement)
		{
			// The keyword, the event name and the argument list follow one another; the argument
			// list packs its parentheses as ArgumentCollection does.
			raiseEventStatement.RelativeLocation = GetNextLocation ();
			
			CallAccept (raiseEventStatement.Name);
			CallAccept (raiseEventStatement.Arguments);
			
			AcceptComments (raiseEventStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (OnErrorStatement onErrorStatement)
		{
			// The statement's first token and the Error token are always positioned; the switch
			// decides which of the remaining tokens follow.
			onErrorStatement.RelativeLocation = GetNextLocation ();
			
			onErrorStatement.RelativeErrorLocation = GetNextLocation ();

			switch (onErrorStatement.OnErrorType)
			{
				// GoToZero positions nothing after the Error token.
				case OnErrorType.GoToZero:
					break;
				// Resume Next positions two further tokens, sharing the fields used by the numeric
				// GoTo forms.
				case OnErrorType.ResumeNext:
					onErrorStatement.RelativeResumeOrGoToLocation = GetNextLocation ();
					onErrorStatement.RelativeNextOrZeroOrMinusLocation = GetNextLocation ();
					break;
				case OnErrorType.GoToMinus1:
					onErrorStatement.RelativeResumeOrGoToLocation = GetNextLocation ();
					onErrorStatement.RelativeNextOrZeroOrMinusLocation = GetNextLocation ();
					// Any request still pending after the number token is cleared, as the leaf
					// visitors do, so trailing comments stay on this line.
					_endOfLineExpected = false;
					break;
				case OnErrorType.GoToZero_Obsolete:
					onErrorStatement.RelativeResumeOrGoToLocation = GetNextLocation ();
					onErrorStatement.RelativeNextOrZeroOrMinusLocation = GetNextLocation ();
					_endOfLineExpected = false;
					break;
				// The label form positions its GoTo token, then visits the label name.
				case OnErrorType.GoToLabel:
					onErrorStatement.RelativeResumeOrGoToLocation = GetNextLocation ();
					CallAccept (onErrorStatement.Name);
					break;
			}
			
			AcceptComments (onErrorStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (NextStatement nextStatement)
		{
			// Only the loop variables and comments are positioned; the Next keyword itself is
			// positioned by the For and For Each visitors before they visit this node.
			CallAccept (nextStatement.Variables);
			
			AcceptComments (nextStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (MidAssignmentStatement midAssignmentStatement)
		{
			// Every token of the Mid assignment, parentheses and commas included, gets normal
			// spacing in source order: keyword, left parenthesis, target, comma, start, comma,
			// length, right parenthesis, operator, source.
			midAssignmentStatement.RelativeLocation = GetNextLocation ();
			midAssignmentStatement.RelativeLeftParenthesisLocation = GetNextLocation ();
			CallAccept (midAssignmentStatement.TargetExpression);
			midAssignmentStatement.RelativeStartCommaLocation = GetNextLocation ();
			CallAccept (midAssignmentStatement.StartExpression);
			midAssignmentStatement.RelativeLengthCommaLocation = GetNextLocation ();
			CallAccept (midAssignmentStatement.LengthExpression);
			midAssignmentStatement.RelativeRightParenthesisLocation = GetNextLocation ();
			midAssignmentStatement.RelativeOperatorLocation = GetNextLocation ();
			CallAccept (midAssignmentStatement.SourceExpression);
			
			AcceptComments (midAssignmentStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (LoopStatement loopStatement)
		{
			loopStatement.RelativeLocation = GetNextLocation ();
			
			if (loopStatement.Expression != null)
			{
				// While and Until share one location field, so both branches assign the same
				// property; the keyword is positioned only when a condition expression exists.
				if (loopStatement.IsWhile)
				{
					loopStatement.RelativeWhileOrUntilLocation = GetNextLocation ();
				}
				else
				{
					loopStatement.RelativeWhileOrUntilLocation = GetNextLocation ();
				}
				CallAccept (loopStatement.Expression);
			}
			
			AcceptComments (loopStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (LocalDeclarationStatement localDeclarationStatement)
		{
			// Local declarations have no keyword field of their own; the leading keyword is
			// positioned as one of the modifiers.
			CallAccept (localDeclarationStatement.Modifiers);
			CallAccept (localDeclarationStatement.VariableDeclarators);
			
			AcceptComments (localDeclarationStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (LineIfStatement lineIfStatement)
		{
			// A single-line If positions If, the condition, Then and the statements after Then,
			// all in one visitor.
			lineIfStatement.RelativeLocation = GetNextLocation ();
			CallAccept (lineIfStatement.Expression);
			lineIfStatement.RelativeThenLocation = GetNextLocation ();
			CallAccept (lineIfStatement.IfStatements);
			
			// The Else token is positioned only when recorded; a null ElseStatements is skipped by
			// CallAccept.
			var elseLocation = lineIfStatement.ElseLocation;
			if (elseLocation.IsValid)
			{
				lineIfStatement.RelativeElseLocation = GetNextLocation ();
			}
			CallAccept (lineIfStatement.ElseStatements);
			
			AcceptComments (lineIfStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (LabelStatement labelStatement)
		{
			// The label name comes first and its colon follows with normal spacing.
			CallAccept (labelStatement.Name);
			labelStatement.RelativeColonLocation = GetNextLocation ();
			
			AcceptComments (labelStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (IfBlockStatement ifBlockStatement)
		{
			ifBlockStatement.RelativeLocation = GetNextLocation ();
			CallAccept (ifBlockStatement.Expression);
			
			ifBlockStatement.RelativeThenLocation = GetNextLocation ();
			
			AcceptComments (ifBlockStatement);
			ExpectNewLine ();
			
			IncreaseIndent();
			CallAccept (ifBlockStatement.Statements);
			// The indent drops before the ElseIf and Else blocks so their headers align with If;
			// each of those block visitors indents its own statements.
			DecreaseIndent();
			ExpectNewLine ();
			
			CallAccept (ifBlockStatement.ElseIfBlockStatements);
			ExpectNewLine ();
			
			CallAccept (ifBlockStatement.ElseBlockStatement);
			ExpectNewLine ();
			
			CallAccept (ifBlockStatement.EndStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (GotoStatement gotoStatement)
		{
			gotoStatement.RelativeLocation = GetNextLocation ();
			CallAccept (gotoStatement.Name);
			
			AcceptComments (gotoStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (ForEachBlockStatement forEachBlockStatement)
		{
			// The two keyword tokens of For Each are positioned before the control variable.
			forEachBlockStatement.RelativeLocation = GetNextLocation ();
			forEachBlockStatement.RelativeEachLocation = GetNextLocation ();
			// The control variable is either an existing expression or a new declarator, and only
			// one of them is visited.
			if (forEachBlockStatement.ControlVariableDeclarator == null)
			{
				CallAccept (forEachBlockStatement.ControlExpression);
			}
			else
			{
				CallAccept (forEachBlockStatement.ControlVariableDeclarator);
			}
			// In is positioned unconditionally, then the collection expression.
			forEachBlockStatement.RelativeInLocation = GetNextLocation ();
			CallAccept (forEachBlockStatement.CollectionExpression);

			AcceptComments (forEachBlockStatement);
			ExpectNewLine ();
			
			IncreaseIndent();
			CallAccept (forEachBlockStatement.Statements);
			DecreaseIndent();
			ExpectNewLine ();
			
			// Next is positioned here, at the For's indent since the body indent has already been
			// lowered; NextStatement must be non-null because it is dereferenced without a check.
			forEachBlockStatement.NextStatement.RelativeLocation = GetNextLocation ();
			CallAccept (forEachBlockStatement.NextStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (ForBlockStatement forBlockStatement)
		{
			forBlockStatement.RelativeLocation = GetNextLocation ();
			if (forBlockStatement.ControlVariableDeclarator == null)
			{
				CallAccept (forBlockStatement.ControlExpression);
			}
			else
			{
				CallAccept (forBlockStatement.ControlVariableDeclarator);
			}
			// Equals, To and Step are each positioned only when the tree holds a valid location
			// for them; the expressions after them are visited regardless, with CallAccept
			// skipping any that are null.
			var equalsLocation = forBlockStatement.EqualsLocation;
			if (equalsLocation.IsValid)
			{
				forBlockStatement.RelativeEqualsLocation = GetNextLocation ();
			}
			CallAccept (forBlockStatement.LowerBoundExpression);
			
			var toLocation = forBlockStatement.ToLocation;
			if (toLocation.IsValid)
			{
				forBlockStatement.RelativeToLocation = GetNextLocation ();
			}
			CallAccept (forBlockStatement.UpperBoundExpression);
			
			var stepLocation = forBlockStatement.StepLocation;
			if (stepLocation.IsValid)
			{
				forBlockStatement.RelativeStepLocation = GetNextLocation ();
			}
			CallAccept (forBlockStatement.StepExpression);
			
			AcceptComments (forBlockStatement);
			ExpectNewLine ();
			
			IncreaseIndent();
			CallAccept (forBlockStatement.Statements);
			DecreaseIndent();
			ExpectNewLine ();
			
			forBlockStatement.NextStatement.RelativeLocation = GetNextLocation ();
			CallAccept (forBlockStatement.NextStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (FinallyStatement finallyStatement)
		{
			// The Finally keyword is one token followed by its comments; the enclosing
			// FinallyBlockStatement handles indentation.
			finallyStatement.RelativeLocation = GetNextLocation ();
			
			AcceptComments (finallyStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (FinallyBlockStatement finallyBlockStatement)
		{
			// The Finally line comes from the inner FinallyStatement, then the statements one
			// level in.
			CallAccept (finallyBlockStatement.FinallyStatement);
			
			AcceptComments (finallyBlockStatement);
			ExpectNewLine ();
			
			IncreaseIndent();
			CallAccept (finallyBlockStatement.Statements);
			DecreaseIndent();
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (ExitStatement exitStatement)
		{
			// Exit and its argument word are two separately positioned tokens with normal spacing;
			// Continue below does the same.
			exitStatement.RelativeLocation = GetNextLocation ();
			exitStatement.RelativeExitArgumentLocation = GetNextLocation ();
			
			AcceptComments (exitStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (ErrorStatement errorStatement)
		{
			errorStatement.RelativeLocation = GetNextLocation ();
			CallAccept (errorStatement.Expression);
			
			AcceptComments (errorStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (EraseStatement eraseStatement)
		{
			eraseStatement.RelativeLocation = GetNextLocation ();
			CallAccept (eraseStatement.Variables);
			
			AcceptComments (eraseStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (EndStatement endStatement)
		{
		}

		void ISyntaxTreeVisitor.Visit (EndBlockStatement endBlockStatement)
		{
			// End and its block word are positioned, then any surviving new-line request is
			// cleared so trailing comments follow on the same line.
			endBlockStatement.RelativeLocation = GetNextLocation ();
			endBlockStatement.RelativeEndArgumentLocation = GetNextLocation ();
			_endOfLineExpected = false;
			
			AcceptComments (endBlockStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (EmptyStatement emptyStatement)
		{
			// An empty statement has no tokens of its own; only its comments are positioned,
			// followed by a new-line request.
			AcceptComments (emptyStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (ElseStatement elseStatement)
		{
			elseStatement.RelativeLocation = GetNextLocation ();
			
			AcceptComments (elseStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (ElseIfStatement elseIfStatement)
		{
			// ElseIf, the condition and Then always get locations; ElseIfBlockStatement supplies
			// the indentation of the following statements.
			elseIfStatement.RelativeLocation = GetNextLocation ();
			CallAccept (elseIfStatement.Expression);
			
			elseIfStatement.RelativeThenLocation = GetNextLocation ();
			
			AcceptComments (elseIfStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (ElseIfBlockStatement elseIfBlockStatement)
		{
			// The header comes from the inner ElseIfStatement, then the statements one level in;
			// Else blocks below follow the same shape.
			CallAccept (elseIfBlockStatement.ElseIfStatement);
			
			AcceptComments (elseIfBlockStatement);
			ExpectNewLine ();
			
			IncreaseIndent();
			CallAccept (elseIfBlockStatement.Statements);
			DecreaseIndent();
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (ElseBlockStatement elseBlockStatement)
		{
			CallAccept (elseBlockStatement.ElseStatement);
			
			AcceptComments (elseBlockStatement);
			ExpectNewLine ();
			
			IncreaseIndent();
			CallAccept (elseBlockStatement.Statements);
			DecreaseIndent();
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (DoBlockStatement doBlockStatement)
		{
			doBlockStatement.RelativeLocation = GetNextLocation ();
			
			// As in LoopStatement, both condition keywords share one field and are positioned only
			// when a condition exists.
			if (doBlockStatement.Expression != null)
			{
				if (doBlockStatement.IsWhile)
				{
					doBlockStatement.RelativeWhileOrUntilLocation = GetNextLocation ();
				}
				else
				{
					doBlockStatement.RelativeWhileOrUntilLocation = GetNextLocation ();
				}
				CallAccept (doBlockStatement.Expression);
			}
			
			AcceptComments (doBlockStatement);
			ExpectNewLine ();
			
			// The Do body is indented, and the closing Loop statement is positioned at the Do's
			// indent after the decrease.
			IncreaseIndent ();
			CallAccept (doBlockStatement.Statements);
			DecreaseIndent ();
			ExpectNewLine ();
			
			CallAccept (doBlockStatement.EndStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (ContinueStatement continueStatement)
		{
			continueStatement.RelativeLocation = GetNextLocation ();
			continueStatement.RelativeContinueArgumentLocation = GetNextLocation ();
			
			AcceptComments (continueStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CompoundAssignmentStatement compoundAssignmentStatement)
		{
			// Target, operator, source; the operator gets normal spacing on both sides, as in
			// AssignmentStatement.
			CallAccept (compoundAssignmentStatement.TargetExpression);
			compoundAssignmentStatement.RelativeOperatorLocation = GetNextLocation ();
			CallAccept (compoundAssignmentStatement.SourceExpression);
			
			AcceptComments (compoundAssignmentStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CCIfBlockStatement ccIfBlockStatement)
		{
			ccIfBlockStatement.RelativeLocation = GetNextLocation ();
			CallAccept (ccIfBlockStatement.Expression);
			
			// Then is optional after the conditional-compilation If, so it is positioned only when
			// recorded.
			if (ccIfBlockStatement.ThenLocation.IsValid)
			{
				ccIfBlockStatement.RelativeThenLocation = GetNextLocation ();
			}
			
			AcceptComments (ccIfBlockStatement);
			ExpectNewLine ();
			
			// The statements of a #If block are placed one level in; the #ElseIf blocks indent
			// their own statements.
			IncreaseIndent();
			CallAccept (ccIfBlockStatement.Statements);
			ExpectNewLine ();
			DecreaseIndent();
			
			// ElseIf and Else parts are visited at the If's indent; their block visitors indent
			// their own statements.
			CallAccept (ccIfBlockStatement.ElseIfBlockStatements);
			ExpectNewLine ();
			
			CallAccept (ccIfBlockStatement.ElseBlockStatement);
			ExpectNewLine ();
			
			// The end token pair is positioned here instead of by visiting EndStatement; with a
			// null EndStatement nothing is positioned and AcceptComments returns at once.
			if (ccIfBlockStatement.EndStatement != null)
			{
				ccIfBlockStatement.EndStatement.RelativeLocation = GetNextLocation ();
				ccIfBlockStatement.EndStatement.RelativeEndArgumentLocation = GetNextLocation ();
			}
			
			// Clearing the flag makes the end line's trailing comments start on the same line even
			// when no end token was positioned.
			_endOfLineExpected = false;
			AcceptComments (ccIfBlockStatement.EndStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CCElseStatement ccElseStatement)
		{
			ccElseStatement.RelativeLocation = GetNextLocation ();
			
			AcceptComments (ccElseStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CCElseIfStatement ccElseIfStatement)
		{
			ccElseIfStatement.RelativeLocation = GetNextLocation ();
			CallAccept (ccElseIfStatement.Expression);
			
			// As with the If form, Then is positioned only when recorded.
			if (ccElseIfStatement.ThenLocation.IsValid)
			{
				ccElseIfStatement.RelativeThenLocation = GetNextLocation ();
			}
			
			AcceptComments (ccElseIfStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CCElseIfBlockStatement ccElseIfBlockStatement)
		{
			CallAccept (ccElseIfBlockStatement.ElseIfStatement);
			
			AcceptComments (ccElseIfBlockStatement);
			ExpectNewLine ();
			
			IncreaseIndent ();
			CallAccept (ccElseIfBlockStatement.Statements);
			DecreaseIndent ();
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CCElseBlockStatement ccElseBlockStatement)
		{
			CallAccept (ccElseBlockStatement.ElseStatement);
			
			AcceptComments (ccElseBlockStatement);
			ExpectNewLine ();
			
			IncreaseIndent();
			CallAccept (ccElseBlockStatement.Statements);
			DecreaseIndent();
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CCConstantDeclarationStatement ccConstantDeclarationStatement)
		{
			// The leading keyword is positioned, then the wrapped constant declaration positions
			// its own parts.
			ccConstantDeclarationStatement.RelativeLocation = GetNextLocation ();
			CallAccept (ccConstantDeclarationStatement.ConstantDeclaration);
			
			AcceptComments (ccConstantDeclarationStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CatchStatement catchStatement)
		{
			catchStatement.RelativeLocation = GetNextLocation ();
			CallAccept (catchStatement.Name);
			
			// As and When are optional: each keyword is positioned only when recorded, and a null
			// exception type or filter is skipped by CallAccept.
			var asLocation = catchStatement.AsLocation;
			if (asLocation.IsValid)
			{
				catchStatement.RelativeAsLocation = GetNextLocation ();
			}
			CallAccept (catchStatement.ExceptionType);
			
			var whenLocation = catchStatement.WhenLocation;
			if (whenLocation.IsValid)
			{
				catchStatement.RelativeWhenLocation = GetNextLocation ();
			}
			CallAccept (catchStatement.FilterExpression);
			
			AcceptComments (catchStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CatchBlockStatement catchBlockStatement)
		{
			// The Catch line comes from the inner CatchStatement, then the handler statements one
			// level in.
			CallAccept (catchBlockStatement.CatchStatement);
			
			AcceptComments (catchBlockStatement);
			ExpectNewLine ();
			
			IncreaseIndent();
			CallAccept (catchBlockStatement.Statements);
			DecreaseIndent();
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CaseStatement caseStatement)
		{
			// Only the clauses are positioned here; the block's leading token belongs to
			// CaseBlockStatement.
			CallAccept (caseStatement.CaseClauses);
			
			AcceptComments (caseStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CaseElseStatement caseElseStatement)
		{
			// The Else token is the only token this node positions.
			caseElseStatement.RelativeElseLocation = GetNextLocation ();
			
			AcceptComments (caseElseStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CaseElseBlockStatement caseElseBlockStatement)
		{
			// The block positions its leading token, then CaseElseStatement positions Else after
			// it.
			caseElseBlockStatement.RelativeLocation = GetNextLocation ();
			CallAccept (caseElseBlockStatement.CaseElseStatement);
			
			AcceptComments (caseElseBlockStatement);
			ExpectNewLine ();
			
			IncreaseIndent();
			CallAccept (caseElseBlockStatement.Statements);
			DecreaseIndent();
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CaseBlockStatement caseBlockStatement)
		{
			// The block's leading token is positioned before the clauses, at the indent set by the
			// Select visitor.
			caseBlockStatement.RelativeLocation = GetNextLocation ();
			CallAccept (caseBlockStatement.CaseStatement);
			
			AcceptComments (caseBlockStatement);
			ExpectNewLine ();
			
			IncreaseIndent();
			CallAccept (caseBlockStatement.Statements);
			DecreaseIndent();
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CallStatement callStatement)
		{
			// The Call keyword is positioned only when its stored location has a nonzero column;
			// otherwise the statement starts with its target expression.
			if (callStatement.CallLocation.Column != 0)
			{
				callStatement.RelativeCallLocation = GetNextLocation ();
			}
			
			CallAccept (callStatement.TargetExpression);
			CallAccept (callStatement.Arguments);
			
			AcceptComments (callStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (AssignmentStatement assignmentStatement)
		{
			CallAccept (assignmentStatement.TargetExpression);
			// The assignment operator gets normal spacing between target and source.
			assignmentStatement.RelativeOperatorLocation = GetNextLocation ();
			CallAccept (assignmentStatement.SourceExpression);
			
			AcceptComments (assignmentStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (AddHandlerStatement addHandlerStatement)
		{
			// Same layout as RemoveHandler: keyword, event name, comma with normal spacing,
			// delegate expression.
			addHandlerStatement.RelativeLocation = GetNextLocation ();
			CallAccept (addHandlerStatement.Name);
			addHandlerStatement.RelativeCommaLocation = GetNextLocation ();
			CallAccept (addHandlerStatement.DelegateExpression);
			
			AcceptComments (addHandlerStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (ParameterCollection parameterCollection)
		{
			var rpl = parameterCollection.RightParenthesisLocation;
			
			// Tight parenthesis pattern: for Sub F(a, b) with no modifiers the order is F, then
			// the opening parenthesis at (1, 0, 0), a at (1, 0, 0), the comma at (1, 0, 0), b at
			// (1, 0, 1) and the closing parenthesis at (1, 0, 0).
			if (rpl.IsValid)
			{
				_noWhiteSpace = true;
				parameterCollection.RelativeLocation = GetNextLocation ();
				_noWhiteSpace = true;
			}
			
			this.SerializeCommaDelimitedList (parameterCollection);
			
			if (rpl.IsValid)
			{
				_noWhiteSpace = true;
				parameterCollection.RelativeRightParenthesisLocation = GetNextLocation ();
			}
		}

		void ISyntaxTreeVisitor.Visit (Parameter parameter)
		{
			// Attributes and modifiers come before the parameter name, each positioning its own
			// tokens.
			CallAccept (parameter.Attributes);
			CallAccept (parameter.Modifiers);
			CallAccept (parameter.VariableName);
			
			// As is positioned only when recorded; the parameter type is visited either way.
			var asLocation = parameter.AsLocation;
			if (asLocation.IsValid)
			{
				parameter.RelativeAsLocation = GetNextLocation ();
			}
			CallAccept (parameter.ParameterType);
			
			// The equals sign and default value are positioned only when an initializer exists.
			if (parameter.Initializer != null)
			{
				parameter.RelativeEqualsLocation = GetNextLocation ();
				CallAccept (parameter.Initializer);
			}
		}

		void ISyntaxTreeVisitor.Visit (VariableNameCollection variableNameCollection)
		{
			SerializeCommaDelimitedList (variableNameCollection);
		}

		void ISyntaxTreeVisitor.Visit (VariableName variableName)
		{
			// The name comes first, then any array bounds attached to it.
			CallAccept (variableName.Name);
			CallAccept (variableName.ArrayType);
		}

		void ISyntaxTreeVisitor.Visit (SpecialName specialName)
		{
			// Only the Base, Parent and Me kinds get a location; any other Type leaves the node
			// unpositioned.
			switch (specialName.Type)
			{
				case TreeType.Base:
					specialName.RelativeLocation = GetNextLocation ();
					break;
				case TreeType.Parent:
					specialName.RelativeLocation = GetNextLocation ();
					break;
				case TreeType.Me:
					specialName.RelativeLocation = GetNextLocation ();
					break;
			}
		}

		void ISyntaxTreeVisitor.Visit (SimpleName simpleName)
		{
			simpleName.RelativeLocation = GetNextLocation ();
			_endOfLineExpected = false;
		}

		void ISyntaxTreeVisitor.Visit (QualifiedName qualifiedName)
		{
			CallAccept (qualifiedName.Qualifier);
			// Setting the flag before and after the dot packs both the dot and the following name:
			// for A.B, A keeps its own spacing, then the dot and B each get (1, 0, 0).
			_noWhiteSpace = true;
			qualifiedName.RelativeDotLocation = GetNextLocation ();
			_noWhiteSpace = true;
			CallAccept (qualifiedName.Name);
		}

		void ISyntaxTreeVisitor.Visit (NameCollection nameCollection)
		{
			SerializeCommaDelimitedList (nameCollection);
		}

		void ISyntaxTreeVisitor.Visit (ModifierCollection modifierCollection)
		{
			// Each modifier is one token, so the collection positions no separators between them.
			foreach (var modifier in modifierCollection)
			{
				CallAccept (modifier);
			}
		}

		void ISyntaxTreeVisitor.Visit (Modifier modifier)
		{
			modifier.RelativeLocation = GetNextLocation ();
			_endOfLineExpected = false;
		}

		void ISyntaxTreeVisitor.Visit (VariableListDeclaration variableListDeclaration)
		{
			// Attributes, modifiers and declarators share one line, followed by comments and a
			// new-line request.
			CallAccept (variableListDeclaration.Attributes);
			CallAccept (variableListDeclaration.Modifiers);
			CallAccept (variableListDeclaration.VariableDeclarators);
			
			AcceptComments (variableListDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (SubDeclaration subDeclaration)
		{
			// Subs, functions and constructors all go through VisitMethod, followed by a new-line
			// request.
			VisitMethod (subDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (SetAccessorDeclaration setAccessorDeclaration)
		{
			CallAccept (setAccessorDeclaration.Attributes);
			CallAccept (setAccessorDeclaration.Modifiers);
			
			// The Set keyword comes after any attributes and modifiers, then the parameter list.
			setAccessorDeclaration.RelativeSetLocation = GetNextLocation ();
			CallAccept (setAccessorDeclaration.Parameters);
			
			AcceptComments (setAccessorDeclaration);
			ExpectNewLine ();
			
			
			IncreaseIndent ();
			CallAccept (setAccessorDeclaration.Statements);
			DecreaseIndent ();
			ExpectNewLine ();
			
			CallAccept (setAccessorDeclaration.EndDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (RemoveHandlerAccessorDeclaration removeHandlerAccessorDeclaration)
		{
			// The accessor keyword and parameters form the header; the body is indented and the
			// end statement aligns with the header. RaiseEvent and AddHandler accessors repeat
			// this layout.
			removeHandlerAccessorDeclaration.RelativeLocation = GetNextLocation ();
			CallAccept (removeHandlerAccessorDeclaration.Parameters);
			
			AcceptComments (removeHandlerAccessorDeclaration);
			ExpectNewLine ();
			
			IncreaseIndent ();
			CallAccept (removeHandlerAccessorDeclaration.Statements);
			DecreaseIndent ();
			ExpectNewLine ();
			
			CallAccept (removeHandlerAccessorDeclaration.EndStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (RaiseEventAccessorDeclaration raiseEventAccessorDeclaration)
		{
			raiseEventAccessorDeclaration.RelativeLocation = GetNextLocation ();
			CallAccept (raiseEventAccessorDeclaration.Parameters);
			
			AcceptComments (raiseEventAccessorDeclaration);
			ExpectNewLine ();
			
			IncreaseIndent ();
			CallAccept (raiseEventAccessorDeclaration.Statements);
			DecreaseIndent ();
			ExpectNewLine ();
			
			CallAccept (raiseEventAccessorDeclaration.EndStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (PropertyDeclaration propertyDeclaration)
		{
			CallAccept (propertyDeclaration.Attributes);
			CallAccept (propertyDeclaration.Modifiers);
			
			propertyDeclaration.RelativeKeywordLocation = GetNextLocation ();
			CallAccept (propertyDeclaration.Name);
			CallAccept (propertyDeclaration.Parameters);
			
			// The As token is positioned unconditionally, before any result type attributes.
			propertyDeclaration.RelativeAsLocation = GetNextLocation ();
			CallAccept (propertyDeclaration.ResultTypeAttributes);
			CallAccept (propertyDeclaration.ResultType);
			CallAccept (propertyDeclaration.ImplementsList);
			
			AcceptComments (propertyDeclaration);
			ExpectNewLine ();
			
			// Accessors are indented one level, and each accessor visitor indents its own
			// statements a further level.
			IncreaseIndent();
			CallAccept (propertyDeclaration.Accessors);
			DecreaseIndent();
			ExpectNewLine ();
			
			CallAccept (propertyDeclaration.EndDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (OperatorDeclaration operatorDeclaration)
		{
			CallAccept (operatorDeclaration.Attributes);
			CallAccept (operatorDeclaration.Modifiers);
			
			operatorDeclaration.RelativeKeywordLocation = GetNextLocation ();

			// The operator symbol is positioned directly on OperatorToken when it exists, without
			// visiting it.
			if (operatorDeclaration.OperatorToken != null)
			{
				operatorDeclaration.OperatorToken.RelativeLocation = GetNextLocation ();
			}
			
			
			CallAccept (operatorDeclaration.Parameters);
			
			// As is positioned unconditionally for operators.
			operatorDeclaration.RelativeAsLocation = GetNextLocation ();
			CallAccept (operatorDeclaration.ResultTypeAttributes);
			CallAccept (operatorDeclaration.ResultType);
			
			AcceptComments (operatorDeclaration);
			ExpectNewLine ();
			
			IncreaseIndent();
			CallAccept (operatorDeclaration.Statements);
			ExpectNewLine ();
			DecreaseIndent();
			
			CallAccept (operatorDeclaration.EndDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (GetAccessorDeclaration getAccessorDeclaration)
		{
			CallAccept (getAccessorDeclaration.Attributes);
			CallAccept (getAccessorDeclaration.Modifiers);
			
			// A get accessor has no parameter list, so its keyword is followed directly by
			// comments.
			getAccessorDeclaration.RelativeGetLocation = GetNextLocation ();
			
			AcceptComments (getAccessorDeclaration);
			ExpectNewLine ();
			
			IncreaseIndent();
			CallAccept (getAccessorDeclaration.Statements);
			DecreaseIndent();
			ExpectNewLine ();
			
			CallAccept (getAccessorDeclaration.EndDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (FunctionDeclaration functionDeclaration)
		{
			VisitMethod (functionDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (ExternalSubDeclaration externalSubDeclaration)
		{
			VisitExternalDeclaration (externalSubDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (ExternalFunctionDeclaration externalFunctionDeclaration)
		{
			VisitExternalDeclaration (externalFunctionDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (EventDeclaration eventDeclaration)
		{
			CallAccept (eventDeclaration.Attributes);
			CallAccept (eventDeclaration.Modifiers);
			
			// The event keyword, name and optional parameter list come first.
			eventDeclaration.RelativeKeywordLocation = GetNextLocation ();
			CallAccept (eventDeclaration.Name);
			CallAccept (eventDeclaration.Parameters);
			
			// The As token, result type attributes and result type are positioned only for events
			// with a recorded As location.
			if (eventDeclaration.AsLocation.IsValid)
			{
				eventDeclaration.RelativeAsLocation = GetNextLocation ();
				CallAccept (eventDeclaration.ResultTypeAttributes);
				CallAccept (eventDeclaration.ResultType);
			}
			CallAccept (eventDeclaration.ImplementsList);
			
			AcceptComments (eventDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (EnumValueDeclaration enumValueDeclaration)
		{
			CallAccept (enumValueDeclaration.Attributes);
			CallAccept (enumValueDeclaration.Modifiers);
			
			CallAccept (enumValueDeclaration.Name);
			
			// The equals sign is positioned only when recorded; the value expression is visited
			// either way.
			var equalsLocation = enumValueDeclaration.EqualsLocation;
			if (equalsLocation.IsValid)
			{
				enumValueDeclaration.RelativeEqualsLocation = GetNextLocation ();
			}
			CallAccept (enumValueDeclaration.Expression);
			
			AcceptComments (enumValueDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CustomEventDeclaration customEventDeclaration)
		{
			CallAccept (customEventDeclaration.Attributes);
			CallAccept (customEventDeclaration.Modifiers);
			
			// Custom and the event keyword are two separate tokens with normal spacing.
			customEventDeclaration.RelativeCustomLocation = GetNextLocation ();
			customEventDeclaration.RelativeKeywordLocation = GetNextLocation ();
			CallAccept (customEventDeclaration.Name);
			
			var asLocation = customEventDeclaration.AsLocation;
			if (asLocation.IsValid)
			{
				customEventDeclaration.RelativeAsLocation = GetNextLocation ();
			}
			CallAccept (customEventDeclaration.ResultType);
			CallAccept (customEventDeclaration.ImplementsList);
			
			AcceptComments (customEventDeclaration);
			ExpectNewLine ();
			
			IncreaseIndent();
			// Accessors are indented one level under the custom event header.
			CallAccept (customEventDeclaration.Accessors);
			DecreaseIndent();
			ExpectNewLine ();
			
			CallAccept (customEventDeclaration.EndDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (ConstructorDeclaration constructorDeclaration)
		{
			VisitMethod (constructorDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (AddHandlerAccessorDeclaration addHandlerAccessorDeclaration)
		{
			addHandlerAccessorDeclaration.RelativeLocation = GetNextLocation ();
			CallAccept (addHandlerAccessorDeclaration.Parameters);
			
			AcceptComments (addHandlerAccessorDeclaration);
			ExpectNewLine ();
			
			IncreaseIndent();
			CallAccept (addHandlerAccessorDeclaration.Statements);
			DecreaseIndent();
			ExpectNewLine ();
			
			CallAccept (addHandlerAccessorDeclaration.EndStatement);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (InitializerCollection initializerCollection)
		{
			// Braces follow the tight pattern: the opening brace and first element hug, and the
			// closing brace hugs the last element; without a stored right brace location neither
			// brace is positioned.
			var rcbl = initializerCollection.RightCurlyBraceLocation;
			
			if (rcbl.IsValid)
			{
				_noWhiteSpace = true;
				initializerCollection.RelativeLocation = GetNextLocation ();
				_noWhiteSpace = true;
			}
			
			this.SerializeCommaDelimitedList (initializerCollection);
				
			if (rcbl.IsValid)
			{
				_noWhiteSpace = true;
				initializerCollection.RelativeRightCurlyBraceLocation = GetNextLocation ();
			}
		}

		void ISyntaxTreeVisitor.Visit (ExpressionInitializer expressionInitializer)
		{
			CallAccept (expressionInitializer.Expression);
		}

		void ISyntaxTreeVisitor.Visit (AggregateInitializer aggregateInitializer)
		{
			CallAccept (aggregateInitializer.Elements);
		}

		void ISyntaxTreeVisitor.Visit (ImportCollection importCollection)
		{
			// Each import ends with a new-line request, and the comma after it is packed via the
			// no-whitespace path, which leaves that request pending, so the next import starts on
			// a new line.
			SerializeCommaDelimitedList (importCollection);
		}

		void ISyntaxTreeVisitor.Visit (NameImport nameImport)
		{
			CallAccept (nameImport.TypeName);
			
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (AliasImport aliasImport)
		{
			// The equals sign between alias and target gets normal spacing.
			CallAccept (aliasImport.Name);
			aliasImport.RelativeEqualsLocation = GetNextLocation ();
			CallAccept (aliasImport.AliasedTypeName);
			
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (OptionDeclaration optionDeclaration)
		{
			// The Option keyword is always positioned; OptionType.Statement adds nothing after it.
			optionDeclaration.RelativeLocation = GetNextLocation ();
			
			switch (optionDeclaration.OptionType)
			{
				case OptionType.Statement:
					break;
				// Strict without On or Off positions only the option word; the On and Off forms
				// add an argument token. Explicit below follows the same rule.
				case OptionType.OptionStrict:
				case OptionType.OptionStrictOn:
				case OptionType.OptionStrictOff:
					optionDeclaration.RelativeOptionTypeLocation = GetNextLocation ();
					
					if (optionDeclaration.OptionType == OptionType.OptionStrictOn)
					{
						optionDeclaration.RelativeOptionArgumentLocation = GetNextLocation ();
					}
					
					else if (optionDeclaration.OptionType == OptionType.OptionStrictOff)
					{
						optionDeclaration.RelativeOptionArgumentLocation = GetNextLocation ();
					}
					
					break;
				case OptionType.OptionExplicit:
				case OptionType.OptionExplicitOn:
				case OptionType.OptionExplicitOff:
					optionDeclaration.RelativeOptionTypeLocation = GetNextLocation ();
					
					if (optionDeclaration.OptionType == OptionType.OptionExplicitOn)
					{
						optionDeclaration.RelativeOptionArgumentLocation = GetNextLocation ();
					}
					
					else if (optionDeclaration.OptionType == OptionType.OptionExplicitOff)
					{
						optionDeclaration.RelativeOptionArgumentLocation = GetNextLocation ();
					}
					
					break;
				// Both Compare forms position the option word and an argument token.
				case OptionType.OptionCompareText:
				case OptionType.OptionCompareBinary:
					
					optionDeclaration.RelativeOptionTypeLocation = GetNextLocation ();
					if (optionDeclaration.OptionType == OptionType.OptionCompareText)
					{
						optionDeclaration.RelativeOptionArgumentLocation = GetNextLocation ();
					}
					else
					{
						optionDeclaration.RelativeOptionArgumentLocation = GetNextLocation ();
					}
					break;
			}
			
			AcceptComments (optionDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (NamespaceDeclaration namespaceDeclaration)
		{
			CallAccept (namespaceDeclaration.Attributes);
			CallAccept (namespaceDeclaration.Modifiers);
			
			namespaceDeclaration.RelativeNamespaceLocation = GetNextLocation ();
			CallAccept (namespaceDeclaration.Name);
			
			AcceptComments (namespaceDeclaration);
			ExpectNewLine ();
			
			// Namespace bodies are indented, and the outer and inner block flags are left as the
			// members set them.
			IncreaseIndent();
			CallAccept (namespaceDeclaration.Declarations);
			ExpectNewLine ();
			DecreaseIndent ();
			
			CallAccept (namespaceDeclaration.EndDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (ImportsDeclaration importsDeclaration)
		{
			// The Imports keyword, then the comma-delimited import list.
			importsDeclaration.RelativeLocation = GetNextLocation ();
			CallAccept (importsDeclaration.ImportMembers);
			
			AcceptComments (importsDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (File file)
		{
			// A file is its top-level declaration list followed by a final new-line request.
			CallAccept (file.Declarations);
			
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (UnaryOperatorExpression unaryOperatorExpression)
		{
			// The operator token and its operand are separated by the one-space form unless a new
			// line is pending.
			unaryOperatorExpression.RelativeLocation = GetNextLocation ();
			CallAccept (unaryOperatorExpression.Operand);
		}

		void ISyntaxTreeVisitor.Visit (UnaryExpression unaryExpression)
		{
			CallAccept (unaryExpression.Operand);
		}

		void ISyntaxTreeVisitor.Visit (UnsignedIntegerLiteralExpression unsignedIntegerLiteralExpression)
		{
			unsignedIntegerLiteralExpression.RelativeLocation = GetNextLocation ();
			_endOfLineExpected = false;
		}

		void ISyntaxTreeVisitor.Visit (TypeReferenceExpression typeReferenceExpression)
		{
			CallAccept (typeReferenceExpression.TypeName);
		}

		void ISyntaxTreeVisitor.Visit (TypeOfExpression typeOfExpression)
		{
			// The keyword, operand, Is and target all get normal spacing.
			typeOfExpression.RelativeLocation = GetNextLocation ();
			CallAccept (typeOfExpression.Operand);
			typeOfExpression.RelativeIsLocation = GetNextLocation ();
			CallAccept (typeOfExpression.Target);
		}

		void ISyntaxTreeVisitor.Visit (TryCastExpression tryCastExpression)
		{
			// Every token of TryCast, both parentheses and the comma included, uses normal
			// spacing; CTypeExpression below packs its parentheses instead.
			tryCastExpression.RelativeLocation = GetNextLocation ();
			tryCastExpression.RelativeLeftParenthesisLocation = GetNextLocation ();
			CallAccept (tryCastExpression.Operand);
			tryCastExpression.RelativeCommaLocation = GetNextLocation ();
			CallAccept (tryCastExpression.Target);
			tryCastExpression.RelativeRightParenthesisLocation = GetNextLocation ();
		}

		void ISyntaxTreeVisitor.Visit (StringLiteralExpression stringLiteralExpression)
		{
			stringLiteralExpression.RelativeLocation = GetNextLocation ();
			_endOfLineExpected = false;
		}

		void ISyntaxTreeVisitor.Visit (SimpleNameExpression simpleNameExpression)
		{
			CallAccept (simpleNameExpression.Name);
		}

		void ISyntaxTreeVisitor.Visit (QualifiedExpression qualifiedExpression)
		{
			// Same packed-dot pattern as QualifiedName.
			CallAccept (qualifiedExpression.Qualifier);
			_noWhiteSpace = true;
			qualifiedExpression.RelativeDotLocation = GetNextLocation ();
			_noWhiteSpace = true;
			CallAccept (qualifiedExpression.Name);
		}

		void ISyntaxTreeVisitor.Visit (ParentheticalExpression parentheticalExpression)
		{
			// The opening parenthesis keeps normal spacing before it, the operand's first token
			// hugs it, and the closing parenthesis hugs the operand's last token.
			parentheticalExpression.RelativeLocation = GetNextLocation ();
			_noWhiteSpace = true;
			CallAccept (parentheticalExpression.Operand);
			_noWhiteSpace = true;
			parentheticalExpression.RelativeRightParenthesisLocation = GetNextLocation ();
		}

		void ISyntaxTreeVisitor.Visit (NothingExpression nothingExpression)
		{
			nothingExpression.RelativeLocation = GetNextLocation ();
		}

		void ISyntaxTreeVisitor.Visit (NewExpression newExpression)
		{
			// New, then the type, then its argument list, whose parentheses hug as in
			// ArgumentCollection.
			newExpression.RelativeLocation = GetNextLocation ();
			CallAccept (newExpression.Target);
			CallAccept (newExpression.Arguments);
		}

		void ISyntaxTreeVisitor.Visit (NewAggregateExpression newAggregateExpression)
		{
			newAggregateExpression.RelativeLocation = GetNextLocation ();
			CallAccept (newAggregateExpression.Target);
			CallAccept (newAggregateExpression.Initializer);
		}

		void ISyntaxTreeVisitor.Visit (IntrinsicCastExpression intrinsicCastExpression)
		{
			// Intrinsic casts and GetType below position keyword, parentheses and operand with
			// normal spacing throughout.
			intrinsicCastExpression.RelativeLocation = GetNextLocation ();
			intrinsicCastExpression.RelativeLeftParenthesisLocation = GetNextLocation ();
			CallAccept (intrinsicCastExpression.Operand);
			intrinsicCastExpression.RelativeRightParenthesisLocation = GetNextLocation ();
		}

		void ISyntaxTreeVisitor.Visit (IntegerLiteralExpression integerLiteralExpression)
		{
			integerLiteralExpression.RelativeLocation = GetNextLocation ();
			_endOfLineExpected = false;
		}

		void ISyntaxTreeVisitor.Visit (InstanceExpression instanceExpression)
		{
			instanceExpression.RelativeLocation = GetNextLocation ();
			_endOfLineExpected = false;
		}

		void ISyntaxTreeVisitor.Visit (GlobalExpression globalExpression)
		{
			globalExpression.RelativeLocation = GetNextLocation ();
		}

		void ISyntaxTreeVisitor.Visit (GetTypeExpression getTypeExpression)
		{
			getTypeExpression.RelativeLocation = GetNextLocation ();
			getTypeExpression.RelativeLeftParenthesisLocation = GetNextLocation ();
			CallAccept (getTypeExpression.Target);
			getTypeExpression.RelativeRightParenthesisLocation = GetNextLocation ();
		}

		void ISyntaxTreeVisitor.Visit (GenericQualifiedExpression genericQualifiedExpression)
		{
			// The base expression is followed by its type argument list, which packs its own
			// parentheses.
			CallAccept (genericQualifiedExpression.Base);
			CallAccept (genericQualifiedExpression.TypeArguments);
		}

		void ISyntaxTreeVisitor.Visit (FloatingPointLiteralExpression floatingPointLiteralExpression)
		{
			floatingPointLiteralExpression.RelativeLocation = GetNextLocation ();
			_endOfLineExpected = false;
		}

		void ISyntaxTreeVisitor.Visit (ExpressionCollection expressionCollection)
		{
			SerializeCommaDelimitedList (expressionCollection);
		}

		void ISyntaxTreeVisitor.Visit (DirectCastExpression directCastExpression)
		{
			// Same unpacked layout as TryCast.
			directCastExpression.RelativeLocation = GetNextLocation ();
			directCastExpression.RelativeLeftParenthesisLocation = GetNextLocation ();
			CallAccept (directCastExpression.Operand);
			directCastExpression.RelativeCommaLocation = GetNextLocation ();
			CallAccept (directCastExpression.Target);
			directCastExpression.RelativeRightParenthesisLocation = GetNextLocation ();
		}

		void ISyntaxTreeVisitor.Visit (DictionaryLookupExpression dictionaryLookupExpression)
		{
			CallAccept (dictionaryLookupExpression.Qualifier);
			// The bang token uses normal spacing, unlike the packed dot of QualifiedExpression.
			dictionaryLookupExpression.RelativeBangLocation = GetNextLocation ();
			CallAccept (dictionaryLookupExpression.Name);
		}

		void ISyntaxTreeVisitor.Visit (DecimalLiteralExpression decimalLiteralExpression)
		{
			decimalLiteralExpression.RelativeLocation = GetNextLocation ();
			_endOfLineExpected = false;
		}

		void ISyntaxTreeVisitor.Visit (DateLiteralExpression dateLiteralExpression)
		{
			dateLiteralExpression.RelativeLocation = GetNextLocation ();
			_endOfLineExpected = false;
		}

		void ISyntaxTreeVisitor.Visit (CTypeExpression cTypeExpression)
		{
			cTypeExpression.RelativeLocation = GetNextLocation ();
			// The left parenthesis hugs the keyword and the operand hugs the left parenthesis.
			_noWhiteSpace = true;
			cTypeExpression.RelativeLeftParenthesisLocation = GetNextLocation ();
			_noWhiteSpace = true;
			CallAccept (cTypeExpression.Operand);
			// The comma keeps normal spacing, and the right parenthesis hugs the target.
			cTypeExpression.RelativeCommaLocation = GetNextLocation ();
			CallAccept (cTypeExpression.Target);
			_noWhiteSpace = true;
			cTypeExpression.RelativeRightParenthesisLocation = GetNextLocation ();
		}

		void ISyntaxTreeVisitor.Visit (CharacterLiteralExpression characterLiteralExpression)
		{
			characterLiteralExpression.RelativeLocation = GetNextLocation ();
			_endOfLineExpected = false;
		}

		void ISyntaxTreeVisitor.Visit (CallOrIndexExpression callOrIndexExpression)
		{
			// The target is followed by its argument list, which packs its parentheses when a
			// right parenthesis was recorded.
			CallAccept (callOrIndexExpression.TargetExpression);
			CallAccept (callOrIndexExpression.Arguments);
		}

		void ISyntaxTreeVisitor.Visit (BooleanLiteralExpression booleanLiteralExpression)
		{
			booleanLiteralExpression.RelativeLocation = GetNextLocation ();
			_endOfLineExpected = false;
		}

		void ISyntaxTreeVisitor.Visit (BinaryOperatorExpression binaryOperatorExpression)
		{
			CallAccept (binaryOperatorExpression.LeftOperand);
			// For a + b with no new line pending, both the operator and b get (1, 0, 1).
			binaryOperatorExpression.RelativeOperatorLocation = GetNextLocation ();
			CallAccept (binaryOperatorExpression.RightOperand);
		}

		void ISyntaxTreeVisitor.Visit (AddressOfExpression addressOfExpression)
		{
			addressOfExpression.RelativeLocation = GetNextLocation ();
			CallAccept (addressOfExpression.Operand);
		}

		void ISyntaxTreeVisitor.Visit (EndBlockDeclaration endBlockDeclaration)
		{
			// Both branches position the End token the same way; the block word follows with
			// normal spacing.
			if (endBlockDeclaration.EndType == BlockType.Class)
			{
				endBlockDeclaration.RelativeLocation = GetNextLocation ();
			}
			else
			{
				endBlockDeclaration.RelativeLocation = GetNextLocation ();
			}
			
			endBlockDeclaration.RelativeEndArgumentLocation = GetNextLocation ();
			
			AcceptComments (endBlockDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (EmptyDeclaration emptyDeclaration)
		{
			AcceptComments (emptyDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (DeclarationCollection declarationCollection)
		{
			// Same as StatementCollection: items in order, no colons positioned, then a new-line
			// request.
			SerializeColonDelimitedList (declarationCollection);
			ExpectNewLine ();
		}

		
		void ISyntaxTreeVisitor.Visit (CCIfBlockDeclaration ccIfBlockDeclaration)
		{
			ccIfBlockDeclaration.RelativeLocation = GetNextLocation ();
			CallAccept (ccIfBlockDeclaration.Expression);
			
			var thenLocation = ccIfBlockDeclaration.ThenLocation;
			if (thenLocation.IsValid)
			{
				ccIfBlockDeclaration.RelativeThenLocation = GetNextLocation ();
			}
			
			AcceptComments (ccIfBlockDeclaration);
			ExpectNewLine ();
			
			IncreaseIndent();
			CallAccept (ccIfBlockDeclaration.Declarations);
			ExpectNewLine ();
			DecreaseIndent();
			
			CallAccept (ccIfBlockDeclaration.ElseIfBlockDeclarations);
			ExpectNewLine ();
			
			CallAccept (ccIfBlockDeclaration.ElseBlockDeclaration);
			ExpectNewLine ();
			
			// The end pair is positioned directly on EndDeclaration, which must be non-null, and
			// its comments go through the Declaration overload.
			ccIfBlockDeclaration.EndDeclaration.RelativeLocation = GetNextLocation ();
			ccIfBlockDeclaration.EndDeclaration.RelativeEndArgumentLocation = GetNextLocation ();
			
			AcceptComments (ccIfBlockDeclaration.EndDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CCElseIfDeclaration ccElseIfDeclaration)
		{
			ccElseIfDeclaration.RelativeLocation = GetNextLocation ();
			CallAccept (ccElseIfDeclaration.Expression);
			
			var thenLocation = ccElseIfDeclaration.ThenLocation;
			if (thenLocation.IsValid)
			{
				ccElseIfDeclaration.RelativeThenLocation = GetNextLocation ();
			}
			
			AcceptComments (ccElseIfDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CCElseIfBlockDeclaration ccElseIfBlockDeclaration)
		{
			// The header comes from the inner ElseIf node, then the declarations one level in.
			CallAccept (ccElseIfBlockDeclaration.ElseIfStatement);
			
			AcceptComments (ccElseIfBlockDeclaration);
			ExpectNewLine ();
			
			IncreaseIndent ();
			CallAccept (ccElseIfBlockDeclaration.Declarations);
			DecreaseIndent ();
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CCElseDeclaration ccElseDeclaration)
		{
			ccElseDeclaration.RelativeLocation = GetNextLocation ();
			
			AcceptComments (ccElseDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CCElseBlockDeclaration ccElseBlockDeclaration)
		{
			CallAccept (ccElseBlockDeclaration.ElseDeclaration);
			
			AcceptComments (ccElseBlockDeclaration);
			// The indent rises here before the new-line request; since both are read only by the
			// next token, the order has no effect on the output.
			IncreaseIndent ();
			ExpectNewLine ();
			
			CallAccept (ccElseBlockDeclaration.Declarations);
			DecreaseIndent();
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (CCConstantDeclaration ccConstantDeclaration)
		{
			// The keyword, name, equals sign and value expression are all positioned with normal
			// spacing.
			ccConstantDeclaration.RelativeLocation = GetNextLocation ();
			CallAccept (ccConstantDeclaration.Name);
			ccConstantDeclaration.RelativeEqualsTokenLocation = GetNextLocation ();
			CallAccept (ccConstantDeclaration.Expression);
			
			AcceptComments (ccConstantDeclaration);
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (AttributeDeclaration attributeDeclaration)
		{
			CallAccept (attributeDeclaration.Attributes);
			
			// No new-line request follows, so whatever comes after the attribute block continues
			// on the same line unless a comment requested one.
			AcceptComments (attributeDeclaration);
		}

		void ISyntaxTreeVisitor.Visit (Comment comment)
		{
			// Both comment forms are positioned the same way.
			if (comment.IsREM)
			{
				comment.RelativeLocation = GetNextLocation ();
			}
			else
			{
				comment.RelativeLocation = GetNextLocation ();
			}
			// Each comment requests a new line, so a second comment starts its own line at the
			// current indent.
			ExpectNewLine ();
		}

		void ISyntaxTreeVisitor.Visit (RangeCaseClause rangeCaseClause)
		{
			CallAccept (rangeCaseClause.RangeExpression);
		}

		void ISyntaxTreeVisitor.Visit (ComparisonCaseClause comparisonCaseClause)
		{
			// The Is token and the comparison operator are positioned unconditionally, then the
			// operand.
			comparisonCaseClause.RelativeIsLocation = GetNextLocation ();
			comparisonCaseClause.RelativeOperatorLocation = GetNextLocation ();
			CallAccept (comparisonCaseClause.Operand);
		}

		void ISyntaxTreeVisitor.Visit (CaseClauseCollection caseClauseCollection)
		{
			SerializeCommaDelimitedList (caseClauseCollection);
		}

		void ISyntaxTreeVisitor.Visit (AttributeCollection attributeCollection)
		{
			// Brackets follow the tight pattern, keyed on the stored right bracket location.
			var rbl = attributeCollection.RightBracketLocation;
			if (rbl.IsValid)
			{
				_noWhiteSpace = true;
				attributeCollection.RelativeLocation = GetNextLocation ();
				_noWhiteSpace = true;
			}
			
			this.SerializeCommaDelimitedList (attributeCollection);
			
			if (rbl.IsValid)
			{
				_noWhiteSpace = true;
				attributeCollection.RelativeRightBracketLocation = GetNextLocation ();
			}
		}

		void ISyntaxTreeVisitor.Visit (AttributeBlockCollection attributeBlockCollection)
		{
			// Blocks are visited back to back with no separator tokens positioned between them.
			foreach (var child in attributeBlockCollection)
			{
				CallAccept (child);
			}
		}

		void ISyntaxTreeVisitor.Visit (Attribute attribute)
		{
			// An Assembly or Module target positions its word, then the colon. A plain attribute
			// positions neither, and goes straight to its name and arguments.
			switch (attribute.AttributeType)
			{
				case AttributeTypes.Assembly:
					attribute.RelativeAttributeTypeLocation = GetNextLocation ();
					attribute.RelativeColonLocation = GetNextLocation ();
					break;
				case AttributeTypes.Attribute:
					break;
				case AttributeTypes.Module:
					attribute.RelativeAttributeTypeLocation = GetNextLocation ();
					attribute.RelativeColonLocation = GetNextLocation ();
					break;
					
			}
			
			CallAccept (attribute.Name);
			CallAccept (attribute.Arguments);
		}

		void ISyntaxTreeVisitor.Visit (ArgumentCollection argumentCollection)
		{
			// Argument lists use the tight parenthesis pattern only when a right parenthesis was
			// recorded; without it the arguments follow the target with normal spacing.
			var rpl = argumentCollection.RightParenthesisLocation;
			
			if (rpl.IsValid)
			{
				_noWhiteSpace = true;
				argumentCollection.RelativeLocation = GetNextLocation ();
				_noWhiteSpace = true;
			}
			
			this.SerializeCommaDelimitedList (argumentCollection);
			
			if (rpl.IsValid)
			{
				_noWhiteSpace = true;
				argumentCollection.RelativeRightParenthesisLocation = GetNextLocation ();
			}
		}

		void ISyntaxTreeVisitor.Visit (Argument argument)
		{
			CallAccept (argument.Name);
			
			// Named arguments position the colon-equals token between name and value only when it
			// was recorded.
			var ceLocation = argument.ColonEqualsLocation;
			if (ceLocation.IsValid)
			{
				argument.RelativeColonEqualsLocation = GetNextLocation ();
			}
			
			CallAccept (argument.Expression);
		}

		/// <summary>
		/// An omitted argument has no tokens; the enclosing list still positions the comma that
		/// follows its slot.
		/// </summary>
		void ISyntaxTreeVisitor.Visit (EmptyArgument emptyArgument)
		{
		}

		#endregion

		/// <summary>
		/// Single entry point for recursion: null children are skipped, so visitors pass optional
		/// parts without checks, and non-null ones dispatch back into the matching Visit overload.
		/// </summary>
		void CallAccept (ISyntaxTreeNode node)
		{
			if (node == null)
			{
				return;
			}
			node.Accept (this);
		}

		void SerializeColonDelimitedList<T> (ColonDelimitedTreeCollection<T> list) where T : Tree
		{
			// Items are visited in order; separator colons receive no location.
			foreach (var item in list.Children)
			{
				CallAccept (item);
			}
		}

		void SerializeCommaDelimitedList<T> (CommaDelimitedTreeCollection<T> list) where T : Tree
		{
			// Comma number index follows item number index. Example: three items with two comma
			// locations produce item, comma, item, comma, item; when CommaLocations is null or
			// shorter, trailing items get no comma. Entries are overwritten in place.
			int index = 0;
			foreach (var item in list.Children)
			{
				CallAccept (item);
				if (list.CommaLocations != null && list.CommaLocations.Count > index)
				{
					// The comma hugs its item, while the next item gets the one-space form because
					// the flag is already spent.
					_noWhiteSpace = true;
					list.CommaLocations [index] = GetNextLocation ();
					++index;
				}
			}
		}

		void VisitMethod (MethodDeclaration methodDeclaration)
		{
			CallAccept (methodDeclaration.Attributes);
			CallAccept (methodDeclaration.Modifiers);
			
			// Constructors, functions and subs position their keyword here; any other Type leaves
			// RelativeKeywordLocation untouched.
			switch (methodDeclaration.Type)
			{
				case TreeType.ConstructorDeclaration:
					methodDeclaration.RelativeKeywordLocation = GetNextLocation ();
					break;
				case TreeType.FunctionDeclaration:
					methodDeclaration.RelativeKeywordLocation = GetNextLocation ();
					break;
				case TreeType.OperatorDeclaration:
					// KeywordLocation is handled in VisitOperatorDeclaration
					break;
				case TreeType.SubDeclaration:
					methodDeclaration.RelativeKeywordLocation = GetNextLocation ();
					break;
			}
			
			// Name, type parameters and parameter list follow the keyword, each positioning its
			// own tokens.
			CallAccept (methodDeclaration.Name);
			CallAccept (methodDeclaration.TypeParameters);
			CallAccept (methodDeclaration.Parameters);
			
			// As is positioned only when recorded; result type attributes and type are visited
			// either way, null ones skipped.
			if (methodDeclaration.AsLocation.IsValid)
			{
				methodDeclaration.RelativeAsLocation = GetNextLocation ();
			}
			
			CallAccept (methodDeclaration.ResultTypeAttributes);
			CallAccept (methodDeclaration.ResultType);
			
			// The Implements and Handles keywords are positioned on the list objects themselves
			// before their contents are visited.
			if (methodDeclaration.ImplementsList != null)
			{
				methodDeclaration.ImplementsList.RelativeLocation = GetNextLocation ();
			}
			CallAccept (methodDeclaration.ImplementsList);
				
			if (methodDeclaration.HandlesList != null)
			{
				methodDeclaration.HandlesList.RelativeLocation = GetNextLocation ();
			}
			CallAccept (methodDeclaration.HandlesList);
			
			AcceptComments (methodDeclaration);
			ExpectNewLine ();
			
			// Body statements sit one level deeper; the indent drops before End is positioned, so
			// it aligns with the method's header line.
			IncreaseIndent();
			CallAccept (methodDeclaration.Statements);
			ExpectNewLine ();
			DecreaseIndent();
			
			CallAccept (methodDeclaration.EndDeclaration);
			ExpectNewLine ();
			
			// Marks the method as an inner block end so the next sibling member gets the (1, 2,
			// indent) form.
			_endOfInnerBlock = true;
		}

		void VisitExternalDeclaration (ExternalDeclaration externalDeclaration)
		{
			CallAccept (externalDeclaration.Attributes);
			CallAccept (externalDeclaration.Modifiers);
			
			externalDeclaration.RelativeKeywordLocation = GetNextLocation ();

			// A charset token is positioned only when recorded and the Charset is Auto,
			// Auto_Obsolete or Unicode; any other value positions nothing.
			if (externalDeclaration.CharsetLocation.IsValid)
			{
				switch (externalDeclaration.Charset)
				{
					case Charset.Auto:
						externalDeclaration.RelativeCharsetLocation = GetNextLocation ();
						break;
					case Charset.Auto_Obsolete:
						externalDeclaration.RelativeCharsetLocation = GetNextLocation ();
						break;
					case Charset.Unicode:
						externalDeclaration.RelativeCharsetLocation = GetNextLocation ();
						break;
				}
			}
			
			// Both Sub and Function kinds position the same field; other Type values skip it.
			switch (externalDeclaration.Type)
			{
				case TreeType.ExternalSubDeclaration:
					externalDeclaration.RelativeSubOrFunctionLocation = GetNextLocation ();
					break;
				case TreeType.ExternalFunctionDeclaration:
					externalDeclaration.RelativeSubOrFunctionLocation = GetNextLocation ();
					break;
					
			}
			
			CallAccept (externalDeclaration.Name);
			
			// Lib and Alias keywords depend on recorded locations, while their string literals are
			// visited whenever present.
			if (externalDeclaration.LibLocation.IsValid)
			{
				externalDeclaration.RelativeLibLocation = GetNextLocation ();
			}
			CallAccept (externalDeclaration.LibLiteral);
			
			if (externalDeclaration.AliasLocation.IsValid)
			{
				externalDeclaration.RelativeAliasLocation = GetNextLocation ();
			}
			CallAccept (externalDeclaration.AliasLiteral);
			CallAccept (externalDeclaration.Parameters);
			
			// As is positioned only when recorded; result type parts are visited either way.
			if (externalDeclaration.AsLocation.IsValid)
			{
				externalDeclaration.RelativeAsLocation = GetNextLocation ();
			}
			CallAccept (externalDeclaration.ResultTypeAttributes);
			CallAccept (externalDeclaration.ResultType);
			
			AcceptComments (externalDeclaration);
			ExpectNewLine ();
			
			// External declarations have no body but still mark an inner block end for the next
			// sibling.
			_endOfInnerBlock = true;
		}

		void VisitGenericBlock (GenericBlockDeclaration genericBlockDeclaration)
		{
			CallAccept (genericBlockDeclaration.Attributes);
			CallAccept (genericBlockDeclaration.Modifiers);
			
			// Class, interface, structure and enum kinds position their keyword; any other Type
			// positions none.
			switch (genericBlockDeclaration.Type)
			{
				case TreeType.ClassDeclaration:
					genericBlockDeclaration.RelativeKeywordLocation = GetNextLocation ();
					break;
				case TreeType.InterfaceDeclaration:
					genericBlockDeclaration.RelativeKeywordLocation = GetNextLocation ();
					break;
				case TreeType.StructureDeclaration:
					genericBlockDeclaration.RelativeKeywordLocation = GetNextLocation ();
					break;
				case TreeType.EnumDeclaration:
					genericBlockDeclaration.RelativeKeywordLocation = GetNextLocation ();
					break;
			}
			
			CallAccept (genericBlockDeclaration.Name);
			CallAccept (genericBlockDeclaration.TypeParameters);
			
			AcceptComments (genericBlockDeclaration);
			ExpectNewLine ();
			
			// Members are indented one level inside the block.
			IncreaseIndent();
			CallAccept (genericBlockDeclaration.Declarations);
			// Example: Class C containing Sub A and Sub B ends with the inner flag set by B;
			// setting the outer flag here makes End Class take the (1, 1, 0) form instead of (1,
			// 2, 0).
			_endOfOuterBlock = true;
			ExpectNewLine ();
			
			DecreaseIndent();
			CallAccept (genericBlockDeclaration.EndDeclaration);
			ExpectNewLine ();
			
			// The block itself then counts as an inner block end for its next sibling.
			_endOfInnerBlock = true;
		}

		void AcceptComments (Declaration declaration)
		{
			// The declaration must be non-null, since only its Comments collection is checked; a
			// null collection means there are no comments.
			if (declaration.Comments == null)
			{
				return;
			}
			
			// The first comment usually follows the header with the one-space form, because no new
			// line is pending yet; each later comment starts a new line at the current indent
			// because the previous one requested it.
			foreach (var comment in declaration.Comments)
			{
				CallAccept (comment);
				ExpectNewLine ();
			}
		}

		void AcceptComments (Statement statement)
		{
			// Unlike the Declaration overload, a null statement is also accepted, which lets the
			// conditional If visitor pass an absent end statement.
			if (statement == null || statement.Comments == null)
			{
				return;
			}
			foreach (var comment in statement.Comments)
			{
				CallAccept (comment);
				ExpectNewLine ();
			}
		}
	}

}
