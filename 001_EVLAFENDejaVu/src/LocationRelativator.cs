/*
 * Walks a parsed syntax tree depth-first in source order and, for every node and for each keyword
 * or punctuation position stored on a node, writes an offset relative to the end of the token
 * before it. A single cursor field holds where the last consumed token ended. GetDifference
 * measures from that cursor to a stored absolute position and moves the cursor there.
 * ShiftCurrentLocation then steps the cursor over a token of known width on the same line.
 * CallAccept records each child's start before dispatching to its Visit method, which consumes
 * that node's tokens left to right, so every Visit must follow the text's token order or the
 * offsets come out wrong. The cursor state carries across all trees passed to Relativate, and
 * token widths come from fixed counts, enum names or two lookup tables built on first use.
 */
using System.Collections.Generic;
using VBParser;
namespace EVLAFEN.DejaVu
{
	/// <summary>
	/// Makes sure that the locations in each node are relative
	/// </summary>
	internal class LocationRelativator : ISyntaxTreeVisitor
	{
		/// <summary>
		/// Filled on the first GetTypeCharacterLength call that isn't for TypeCharacter.None. It
		/// maps each type-character flag to its suffix text, so a width is just the length of that
		/// string.
		/// </summary>
		Dictionary<TypeCharacter, string> _typeCharacterTable;
		/// <summary>
		/// Filled on the first GetTokenLength call with the written text of punctuation and
		/// operator tokens, whose enum names don't match their width. Tokens missing from it fall
		/// back to the length of their enum name.
		/// </summary>
		Dictionary<TokenType, string> _tokenTypeTable;
		Location _currentLocation = new Location(1, 1, 1);
		/// <summary>
		/// The offset GetDifference computed most recently. It is returned again when the requested
		/// position equals the cursor, so a child that starts exactly where its parent starts gets
		/// the parent's offset. ShiftCurrentLocation and SetCurrentLocation reset it to a default
		/// Location.
		/// </summary>
		Location _currentRelativeLocation = new Location();
		public void Relativate(List<Tree> nodes)
		{
			foreach (Tree node in nodes)
				CallAccept(node);
		}

		/// <summary>
		/// Records where a node begins, relative to the cursor, and moves the cursor onto that
		/// start without stepping over anything. The node's Visit method then consumes its first
		/// token from there, usually with a ShiftCurrentLocation.
		/// </summary>
		private void RelativateTreeStart(Tree node)
		{
			node.RelativeLocation = GetDifference(node.Span.Start);
		}
		private Location GetDifference(Location location, int tokenLength)
		{
			Location retVal = GetDifference(location);
			ShiftCurrentLocation(tokenLength);
			return retVal;
		}
		/// <summary>
		/// Steps the cursor over a token of the given width that starts at the cursor. Only the
		/// column changes, so a token is taken to lie on one line. A width of 0 leaves the position
		/// unchanged but still resets the stored offset, so a following token at the same spot gets
		/// the default offset.
		/// </summary>
		private void ShiftCurrentLocation(int tokenLength)
		{
			_currentRelativeLocation = new Location();
			_currentLocation = new Location(1, _currentLocation.Line, _currentLocation.Column + tokenLength);
		}
		/// <summary>
		/// Moves the cursor to an absolute position and returns the offset to it. If the position
		/// equals the cursor, nothing is recomputed and the stored offset comes back. Right after a
		/// shift that stored offset is the reset default, which is what a token gets when it
		/// follows the previous one with no gap.
		/// </summary>
		private Location GetDifference(Location location)
		{
			if (location != _currentLocation)
			{
				_currentRelativeLocation = GetDifference(_currentLocation, location);
				_currentLocation = location;
			}
			return _currentRelativeLocation;
		}

		private Location GetDifference(Location previousLocation, Location newLocation)
		{
			return previousLocation.Line == newLocation.Line
				? new Location(1, 0, newLocation.Column - previousLocation.Column)
				: new Location(1, newLocation.Line - previousLocation.Line, newLocation.Column - 1);
		}

		private void EndNodeRelativate(Tree node) { }
		/// <summary>
		/// Puts the cursor at an absolute position without recording any offset, and resets the
		/// stored offset as ShiftCurrentLocation does.
		/// </summary>
		private void SetCurrentLocation(Location location)
		{
			_currentLocation = location;
			_currentRelativeLocation = new Location();
		}

		#region ISyntaxTreeVisitor Members

		void ISyntaxTreeVisitor.Visit(VariableDeclaratorCollection variableDeclaratorCollection)
		{
			// Declarators separated by commas. Each comma's stored location is rewritten as an
			// offset by SerializeCommaDelimitedList.
			SerializeCommaDelimitedList(variableDeclaratorCollection);
		}

		void ISyntaxTreeVisitor.Visit(VariableDeclarator variableDeclarator)
		{
			// Consumes a declarator in text order: the names, then "As" (2 columns), an optional
			// "New" (3), the type and constructor arguments, then "=" (1) and the initializer.
			// "New" is recorded only when its location is valid, and the whole "As" part only when
			// a type is present.
			CallAccept(variableDeclarator.VariableNames);
			if (variableDeclarator.VariableType != null)
			{
				variableDeclarator.RelativeAsLocation = GetDifference(variableDeclarator.AsLocation, 2);
				if (variableDeclarator.NewLocation.IsValid)
					variableDeclarator.RelativeNewLocation = GetDifference(variableDeclarator.NewLocation, 3);
				CallAccept(variableDeclarator.VariableType);
				CallAccept(variableDeclarator.Arguments);
			}
			if (variableDeclarator.Initializer != null)
			{
				variableDeclarator.RelativeEqualsLocation = GetDifference(variableDeclarator.EqualsLocation, 1);
				CallAccept(variableDeclarator.Initializer);
			}
		}

		void ISyntaxTreeVisitor.Visit(StructureDeclaration structureDeclaration)
		{
			// Class, structure and interface declarations share VisitGenericBlock, which chooses
			// the keyword width from the node type.
			VisitGenericBlock(structureDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(ModuleDeclaration moduleDeclaration)
		{
			// Attributes and modifiers may come before the keyword, so the keyword can't be
			// assumed to sit at the node start. It is located through its stored position with a
			// width of 6 and not by shifting from the start.
			CallAccept(moduleDeclaration.Attributes);
			CallAccept(moduleDeclaration.Modifiers);
			((BlockDeclaration)moduleDeclaration).RelativeKeywordLocation = GetDifference(((BlockDeclaration)moduleDeclaration).KeywordLocation, 6); //of length 6
			CallAccept(((BlockDeclaration)moduleDeclaration).Name);
			// Trailing comments on the header line come before the member declarations, matching
			// their place in the text.
			AcceptComments(moduleDeclaration);
			CallAccept(((BlockDeclaration)moduleDeclaration).Declarations);
			CallAccept(((BlockDeclaration)moduleDeclaration).EndDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(InterfaceDeclaration interfaceDeclaration)
		{
			VisitGenericBlock(interfaceDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(InheritsDeclaration inheritsDeclaration)
		{
			// "Inherits" begins at the statement start, which CallAccept has already recorded, so
			// stepping 8 columns past it is enough. The inherited type names are then measured
			// from the keyword's end.
			ShiftCurrentLocation(8);
			CallAccept(inheritsDeclaration.InheritedTypes);
			AcceptComments(inheritsDeclaration);
		}
		
		void ISyntaxTreeVisitor.Visit(ImplementsDeclaration implementsDeclaration)
		{
			// Same pattern with the 10-column "Implements" keyword, followed by the implemented
			// type names.
			ShiftCurrentLocation(10);
			CallAccept(implementsDeclaration.ImplementedTypes);
			AcceptComments(implementsDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(EnumDeclaration enumDeclaration)
		{
			// Attributes, modifiers, the 4-column keyword and the name come first. The optional
			// "As" and element type follow, before the comments and members. CallAccept skips a
			// null element type, so no check is needed for it.
			CallAccept(enumDeclaration.Attributes);
			CallAccept(enumDeclaration.Modifiers);
			((BlockDeclaration)enumDeclaration).RelativeKeywordLocation = GetDifference(((BlockDeclaration)enumDeclaration).KeywordLocation, 4); //of length 4
			CallAccept(((BlockDeclaration)enumDeclaration).Name);
			if (enumDeclaration.AsLocation.IsValid)
				enumDeclaration.RelativeAsLocation = GetDifference(enumDeclaration.AsLocation, 2); //of length 2
			CallAccept(enumDeclaration.ElementType);
			AcceptComments(enumDeclaration);
			CallAccept(((BlockDeclaration)enumDeclaration).Declarations);
			CallAccept(((BlockDeclaration)enumDeclaration).EndDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(DelegateSubDeclaration delegateSubDeclaration)
		{
			// Both keywords of the Sub form, 8 columns then 3, are located through stored
			// positions, because attributes and modifiers may precede them. The name, type
			// parameters and parameters follow.
			CallAccept(delegateSubDeclaration.Attributes);
			CallAccept(delegateSubDeclaration.Modifiers);
			((SignatureDeclaration)delegateSubDeclaration).RelativeKeywordLocation = GetDifference(((SignatureDeclaration)delegateSubDeclaration).KeywordLocation, 8); //of length 8
			((DelegateDeclaration)delegateSubDeclaration).RelativeSubOrFunctionLocation = GetDifference(((DelegateDeclaration)delegateSubDeclaration).SubOrFunctionLocation, 3); //of length 3
			CallAccept(((SignatureDeclaration)delegateSubDeclaration).Name);
			CallAccept(((SignatureDeclaration)delegateSubDeclaration).TypeParameters);
			CallAccept(((SignatureDeclaration)delegateSubDeclaration).Parameters);
			AcceptComments(delegateSubDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(DelegateFunctionDeclaration delegateFunctionDeclaration)
		{
			// Same as the Sub form, except the second keyword is 8 wide and the signature ends
			// with "As" (2), result attributes and result type. That "As" is measured
			// unconditionally, so this path expects a valid AsLocation.
			CallAccept(delegateFunctionDeclaration.Attributes);
			CallAccept(delegateFunctionDeclaration.Modifiers);
			((SignatureDeclaration)delegateFunctionDeclaration).RelativeKeywordLocation = GetDifference(((SignatureDeclaration)delegateFunctionDeclaration).KeywordLocation, 8); //of length 8
			((DelegateDeclaration)delegateFunctionDeclaration).RelativeSubOrFunctionLocation = GetDifference(((DelegateDeclaration)delegateFunctionDeclaration).SubOrFunctionLocation, 8); //of length 8
			CallAccept(((SignatureDeclaration)delegateFunctionDeclaration).Name);
			CallAccept(((SignatureDeclaration)delegateFunctionDeclaration).TypeParameters);
			CallAccept(((SignatureDeclaration)delegateFunctionDeclaration).Parameters);
			((SignatureDeclaration)delegateFunctionDeclaration).RelativeAsLocation = GetDifference(((SignatureDeclaration)delegateFunctionDeclaration).AsLocation, 2); //of length 2
			CallAccept(((SignatureDeclaration)delegateFunctionDeclaration).ResultTypeAttributes);
			CallAccept(((SignatureDeclaration)delegateFunctionDeclaration).ResultType);
			AcceptComments(delegateFunctionDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(ClassDeclaration classDeclaration)
		{
			VisitGenericBlock(classDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(TypeParameterCollection typeParameterCollection)
		{
			// The opening parenthesis is taken to begin at the collection's recorded start, so a
			// 1-column step goes past it before "Of" (2) and the parameters. Both parentheses are
			// stepped over only when the closing one is present, which keeps the pair consistent.
			if (typeParameterCollection.RightParenthesisLocation.IsValid)
				ShiftCurrentLocation(1);
			if (typeParameterCollection.OfLocation.IsValid)
				typeParameterCollection.RelativeOfLocation = GetDifference(typeParameterCollection.OfLocation, 2); //of length 2
			SerializeCommaDelimitedList(typeParameterCollection);
			if (typeParameterCollection.RightParenthesisLocation.IsValid)
				typeParameterCollection.RelativeRightParenthesisLocation = GetDifference(typeParameterCollection.RightParenthesisLocation, 1);
		}

		void ISyntaxTreeVisitor.Visit(TypeParameter typeParameter)
		{
			// The name, then an optional "As" (2), then the constraint list. A null constraint
			// list is skipped by CallAccept.
			CallAccept(typeParameter.TypeName);
			if (typeParameter.AsLocation.IsValid)
				typeParameter.RelativeAsLocation = GetDifference(typeParameter.AsLocation, 2); //of length 2
			CallAccept(typeParameter.TypeConstraints);
		}

		void ISyntaxTreeVisitor.Visit(TypeConstraintCollection typeConstraintCollection)
		{
			// The opening bracket is taken to be at the recorded start and is stepped over only
			// when the closing bracket's location is valid. That closing bracket is recorded after
			// the comma-separated constraints.
			if (typeConstraintCollection.RightBracketLocation.IsValid)
				ShiftCurrentLocation(1);
			SerializeCommaDelimitedList(typeConstraintCollection);
			if (typeConstraintCollection.RightBracketLocation.IsValid)
				typeConstraintCollection.RelativeRightBracketLocation = GetDifference(typeConstraintCollection.RightBracketLocation, 1);
		}

		void ISyntaxTreeVisitor.Visit(DefaultCtorTypeConstraint defaultCtorTypeConstraint)
		{
			// The whole constraint is one 3-column keyword at the recorded start, with nothing
			// after it.
			ShiftCurrentLocation(3);
		}

		void ISyntaxTreeVisitor.Visit(AncestorTypeConstraint ancestorTypeConstraint)
		{
			// Only the type name carries tokens here. Its start was already recorded through
			// CallAccept.
			CallAccept(ancestorTypeConstraint.TypeName);
		}

		void ISyntaxTreeVisitor.Visit(TypeNameCollection typeNameCollection)
		{
			SerializeCommaDelimitedList(typeNameCollection);
		}

		void ISyntaxTreeVisitor.Visit(TypeArgumentCollection typeArgumentCollection)
		{
			// Same shape as the type-parameter list: "(" stepped at the start, optional "Of" (2),
			// the arguments with their commas, then ")".
			if (typeArgumentCollection.RightParenthesisLocation.IsValid)
				ShiftCurrentLocation(1);
			if (typeArgumentCollection.OfLocation.IsValid)
				typeArgumentCollection.RelativeOfLocation = GetDifference(typeArgumentCollection.OfLocation, 2); //of length 2
			SerializeCommaDelimitedList(typeArgumentCollection);
			if (typeArgumentCollection.RightParenthesisLocation.IsValid)
				typeArgumentCollection.RelativeRightParenthesisLocation = GetDifference(typeArgumentCollection.RightParenthesisLocation, 1);
		}

		void ISyntaxTreeVisitor.Visit(NamedTypeName namedTypeName)
		{
			CallAccept(namedTypeName.Name);
		}

		/// <summary>
		/// Example: IntrinsicType.Integer steps 7 columns, and ShortIntegral becomes "Short" and
		/// steps 5.
		/// </summary>
		void ISyntaxTreeVisitor.Visit(IntrinsicTypeName intrinsicTypeName)
		{
			// Width is the length of the IntrinsicType enum name without the Integral of
			// ShortIntegral, UShortIntegral and ULongIntegral.
			ShiftCurrentLocation(intrinsicTypeName.IntrinsicType.ToString().Replace("Integral", "").Length);
		}

		void ISyntaxTreeVisitor.Visit(ConstructedTypeName constructedTypeName)
		{
			// The base name comes before its type-argument list, matching the text.
			CallAccept(constructedTypeName.Name);
			CallAccept(constructedTypeName.TypeArguments);
		}

		void ISyntaxTreeVisitor.Visit(ArrayTypeName arrayTypeName)
		{
			// The element type comes before the array bounds, matching the text.
			CallAccept(arrayTypeName.ElementTypeName);
			CallAccept(arrayTypeName.Arguments);
		}
		void ISyntaxTreeVisitor.Visit(WithBlockStatement withStatement)
		{
			// Block statements follow one pattern: a keyword at the recorded statement start, the
			// expression, trailing comments, the body and the end statement. Several Visits below
			// repeat this with their own widths: While 5, SyncLock 8, Using 5.
			ShiftCurrentLocation(4); //of length 4
			CallAccept(withStatement.Expression);
			AcceptComments(withStatement);
			CallAccept(withStatement.Statements);
			CallAccept(withStatement.EndStatement);
		}

		void ISyntaxTreeVisitor.Visit(WhileBlockStatement whileStatement)
		{
			ShiftCurrentLocation(5); //of length 5
			CallAccept(whileStatement.Expression);
			AcceptComments(whileStatement);
			CallAccept(whileStatement.Statements);
			CallAccept(whileStatement.EndStatement);
		}

		void ISyntaxTreeVisitor.Visit(UsingBlockStatement usingBlockStatement)
		{
			// After the 5-column keyword, either an expression or variable declarators follow, and
			// the expression wins when both are set. With neither, the walk goes straight to the
			// comments.
			ShiftCurrentLocation(5); //of length 5
			if (usingBlockStatement.Expression != null)
			{
				CallAccept(usingBlockStatement.Expression);
			}
			else if (usingBlockStatement.VariableDeclarators != null)
			{
				CallAccept(usingBlockStatement.VariableDeclarators);
			}
			AcceptComments(usingBlockStatement);
			CallAccept(usingBlockStatement.Statements);
			CallAccept(usingBlockStatement.EndStatement);
		}

		void ISyntaxTreeVisitor.Visit(TryBlockStatement tryBlockStatement)
		{
			// Try has no expression. The body is followed by the catch blocks, the optional
			// finally block and the end, each skipped by CallAccept when null.
			ShiftCurrentLocation(3);
			AcceptComments(tryBlockStatement);
			CallAccept(tryBlockStatement.Statements);
			CallAccept(tryBlockStatement.CatchBlockStatements);
			CallAccept(tryBlockStatement.FinallyBlockStatement);
			CallAccept(tryBlockStatement.EndStatement);
		}

		void ISyntaxTreeVisitor.Visit(ThrowStatement throwStatement)
		{
			// The 5-column keyword comes first, then an optional expression, which CallAccept
			// skips when null.
			ShiftCurrentLocation(5); //of length 5
			CallAccept(throwStatement.Expression);
			AcceptComments(throwStatement);
		}

		void ISyntaxTreeVisitor.Visit(SyncLockBlockStatement syncLockBlockStatement)
		{
			ShiftCurrentLocation(8); //of length 8
			CallAccept(syncLockBlockStatement.Expression);
			AcceptComments(syncLockBlockStatement);
			CallAccept(syncLockBlockStatement.Statements);
			CallAccept(syncLockBlockStatement.EndStatement);
		}

		void ISyntaxTreeVisitor.Visit(StopStatement stopStatement)
		{
			// Only the 4-column keyword and any trailing comments.
			ShiftCurrentLocation(4);
			AcceptComments(stopStatement);
		}

		void ISyntaxTreeVisitor.Visit(StatementCollection statementCollection)
		{
			// Statements sharing a line are separated by colons. SerializeColonDelimitedList steps
			// over each colon where it falls between children.
			SerializeColonDelimitedList(statementCollection);
		}

		void ISyntaxTreeVisitor.Visit(SelectBlockStatement selectStatement)
		{
			// The first keyword (6) sits at the start, but "Case" (4) is found through its stored
			// position, since the spacing between the two words can vary.
			ShiftCurrentLocation(6); //of length 6
			selectStatement.RelativeCaseLocation = GetDifference(selectStatement.CaseLocation, 4); //of length 4
			CallAccept(selectStatement.Expression);
			AcceptComments(selectStatement);
			CallAccept(selectStatement.Statements);
			CallAccept(selectStatement.CaseBlockStatements);
			CallAccept(selectStatement.CaseElseBlockStatement);
			CallAccept(selectStatement.EndStatement);
		}

		void ISyntaxTreeVisitor.Visit(ReturnStatement returnStatement)
		{
			// The keyword (6) and then the optional value.
			ShiftCurrentLocation(6); //of length 6
			CallAccept(returnStatement.Expression);
			AcceptComments(returnStatement);
		}
		void ISyntaxTreeVisitor.Visit(ResumeStatement resumeStatement)
		{
			ShiftCurrentLocation(6); //of length 6
			// A plain Resume needs nothing more. The Next form records the 4-column "Next", and
			// the label form walks the label name.
			switch (resumeStatement.ResumeType)
			{
				case ResumeType.Default:
					break;
				case ResumeType.Next:
					resumeStatement.RelativeNextLocation = GetDifference(resumeStatement.NextLocation, 4);
					break;
				case ResumeType.WithLabel:
					CallAccept(resumeStatement.Name);
					break;
			}
			AcceptComments(resumeStatement);
		}
		void ISyntaxTreeVisitor.Visit(RemoveHandlerStatement removeHandlerStatement)
		{
			// The 13-column keyword, then the event name, a comma whose offset is stored on the
			// HandlerStatement view of the node, and the delegate expression.
			ShiftCurrentLocation(13); //of length 13
			CallAccept(((HandlerStatement)removeHandlerStatement).Name);
			((HandlerStatement)removeHandlerStatement).RelativeCommaLocation = GetDifference(((HandlerStatement)removeHandlerStatement).CommaLocation, 1);
			CallAccept(((HandlerStatement)removeHandlerStatement).DelegateExpression);
			AcceptComments(removeHandlerStatement);
		}
		void ISyntaxTreeVisitor.Visit(RegionStatement regionStatement)
		{
			// One column for the hash at the recorded start, then "Region" (6) at its stored
			// position. The description, comments, nested declarations and end follow in that
			// order.
			ShiftCurrentLocation(1);
			regionStatement.RelativeRegionLocation = GetDifference(regionStatement.RegionLocation, 6); //of length 6
			CallAccept(regionStatement.Description);
			AcceptComments(regionStatement);
			CallAccept(regionStatement.Declarations);
			CallAccept(regionStatement.EndDeclaration);
		}
		void ISyntaxTreeVisitor.Visit(ReDimStatement reDimStatement)
		{
			ShiftCurrentLocation(5); //of length 5
			// The optional "Preserve" (8) comes between the keyword and the variable list.
			if (reDimStatement.PreserveLocation.IsValid)
				reDimStatement.RelativePreserveLocation = GetDifference(reDimStatement.PreserveLocation, 8); //of length 8
			CallAccept(reDimStatement.Variables);
			AcceptComments(reDimStatement);
		}
		void ISyntaxTreeVisitor.Visit(RaiseEventStatement raiseEventStatement)
		{
			// The keyword (10), the event name and the optional argument list, each skipped when
			// null.
			ShiftCurrentLocation(10); //of length 10
			CallAccept(raiseEventStatement.Name);
			CallAccept(raiseEventStatement.Arguments);
			AcceptComments(raiseEventStatement);
		}
		void ISyntaxTreeVisitor.Visit(OnErrorStatement onErrorStatement)
		{
			// "On" (2) at the start, then "Error" (5) at its stored position. The rest depends on
			// the form: GoTo 0 and GoTo -1 record both the keyword and the number, Resume Next
			// records both words, and the label form records the keyword and walks the name.
			// Widths are the lengths of literal strings, for example "-1".Length is 2.
			ShiftCurrentLocation(2); //of length 2
			onErrorStatement.RelativeErrorLocation = GetDifference(onErrorStatement.ErrorLocation, 5); //of length 5
			switch (onErrorStatement.OnErrorType)
			{
				case OnErrorType.None:
					break;
				case OnErrorType.GoTo0:
					onErrorStatement.RelativeResumeOrGoToLocation = GetDifference(onErrorStatement.ResumeOrGoToLocation, "Goto".Length);
					onErrorStatement.RelativeNextOrZeroOrMinusLocation = GetDifference(onErrorStatement.NextOrZeroOrMinusLocation, "0".Length);
					break;
				case OnErrorType.GoToMinus1:
					onErrorStatement.RelativeResumeOrGoToLocation = GetDifference(onErrorStatement.ResumeOrGoToLocation, "Goto".Length);
					onErrorStatement.RelativeNextOrZeroOrMinusLocation = GetDifference(onErrorStatement.NextOrZeroOrMinusLocation, "-1".Length);
					break;
				case OnErrorType.ResumeNext:
					onErrorStatement.RelativeResumeOrGoToLocation = GetDifference(onErrorStatement.ResumeOrGoToLocation, "Resume".Length);
					onErrorStatement.RelativeNextOrZeroOrMinusLocation = GetDifference(onErrorStatement.NextOrZeroOrMinusLocation, "Next".Length);
					break;
				case OnErrorType.WithLabel:
					onErrorStatement.RelativeResumeOrGoToLocation = GetDifference(onErrorStatement.ResumeOrGoToLocation, "Goto".Length);
					CallAccept(onErrorStatement.Name);
					break;
			}
			AcceptComments(onErrorStatement);
		}
		void ISyntaxTreeVisitor.Visit(NextStatement nextStatement)
		{
			// The keyword (4), then any loop variables.
			ShiftCurrentLocation(4); //of length 4
			CallAccept(nextStatement.Variables);
			AcceptComments(nextStatement);
		}
		void ISyntaxTreeVisitor.Visit(MidAssignmentStatement midAssignmentStatement)
		{
			// "Mid" (3), plus 1 more when the keyword carries a type character. Then come "(", the
			// target, two commas around the start and length expressions, ")", "=" and the source.
			// Each punctuation offset is taken only after the expression before it has been
			// consumed, which keeps the cursor in text order.
			ShiftCurrentLocation(3); //of length 3
			if (midAssignmentStatement.HasTypeCharacter)
				ShiftCurrentLocation(1);
			midAssignmentStatement.RelativeLeftParenthesisLocation = GetDifference(midAssignmentStatement.LeftParenthesisLocation, "(".Length);
			CallAccept(midAssignmentStatement.TargetExpression);
			midAssignmentStatement.RelativeStartCommaLocation = GetDifference(midAssignmentStatement.StartCommaLocation, ",".Length);
			CallAccept(midAssignmentStatement.StartExpression);
			midAssignmentStatement.RelativeLengthCommaLocation = GetDifference(midAssignmentStatement.LengthCommaLocation, ",".Length);
			CallAccept(midAssignmentStatement.LengthExpression);
			midAssignmentStatement.RelativeRightParenthesisLocation = GetDifference(midAssignmentStatement.RightParenthesisLocation, ")".Length);
			midAssignmentStatement.RelativeOperatorLocation = GetDifference(midAssignmentStatement.OperatorLocation, "=".Length);
			CallAccept(midAssignmentStatement.SourceExpression);
			AcceptComments(midAssignmentStatement);
		}
		void ISyntaxTreeVisitor.Visit(LoopStatement loopStatement)
		{
			// Both condition words are 5 letters, so one width covers either keyword. It is
			// recorded only when the loop has a condition.
			ShiftCurrentLocation(4); //of length 4
			if (loopStatement.Expression != null)
			{
				loopStatement.RelativeWhileOrUntilLocation = GetDifference(loopStatement.WhileOrUntilLocation, 5);
				CallAccept(loopStatement.Expression);
			}
			AcceptComments(loopStatement);
		}
		void ISyntaxTreeVisitor.Visit(LocalDeclarationStatement localDeclarationStatement)
		{
			// No keyword is stepped here. The modifiers and declarators supply every token of the
			// statement.
			CallAccept(localDeclarationStatement.Modifiers);
			CallAccept(localDeclarationStatement.VariableDeclarators);
			AcceptComments(localDeclarationStatement);
		}
		void ISyntaxTreeVisitor.Visit(LineIfStatement lineIfStatement)
		{
			// A single-line If: the keyword (2), the condition, "Then" (4), the statements after
			// it, and an optional "Else" (4) with its statements. Comments come last, since they
			// end the line.
			ShiftCurrentLocation(2); //of length 2
			CallAccept(lineIfStatement.Expression);
			lineIfStatement.RelativeThenLocation = GetDifference(lineIfStatement.ThenLocation, 4); //of length 4
			CallAccept(lineIfStatement.IfStatements);
			if (lineIfStatement.ElseLocation.IsValid)
				lineIfStatement.RelativeElseLocation = GetDifference(lineIfStatement.ElseLocation, 4); //of length 4
			CallAccept(lineIfStatement.ElseStatements);
			AcceptComments(lineIfStatement);
		}
		void ISyntaxTreeVisitor.Visit(LabelStatement labelStatement)
		{
			// The label name comes first, then the 1-column colon after it.
			CallAccept(((LabelReferenceStatement)labelStatement).Name);
			labelStatement.RelativeColonLocation = GetDifference(labelStatement.ColonLocation, 1);
			AcceptComments(labelStatement);
		}
		void ISyntaxTreeVisitor.Visit(IfBlockStatement ifBlockStatement)
		{
			// The keyword (2) at the start, the condition, and "Then" (4) at its stored position.
			// Header comments come before the body, the ElseIf blocks, the Else block and the end.
			ShiftCurrentLocation(2);
			CallAccept(ifBlockStatement.Expression);
			ifBlockStatement.RelativeThenLocation = GetDifference(ifBlockStatement.ThenLocation, 4);
			AcceptComments(ifBlockStatement);
			CallAccept(ifBlockStatement.Statements);
			CallAccept(ifBlockStatement.ElseIfBlockStatements);
			CallAccept(ifBlockStatement.ElseBlockStatement);
			CallAccept(ifBlockStatement.EndStatement);
		}
		void ISyntaxTreeVisitor.Visit(GotoStatement gotoStatement)
		{
			// The keyword (4), then the target label name.
			ShiftCurrentLocation(4);
			CallAccept(gotoStatement.Name);
			AcceptComments(gotoStatement);
		}
		void ISyntaxTreeVisitor.Visit(ForEachBlockStatement forEachBlockStatement)
		{
			// The first keyword (3) at the start, then "Each" (4) and "In" (2) at their stored
			// positions. The control variable is either a declarator or an expression, and the
			// declarator wins when it is present.
			ShiftCurrentLocation(3);
			forEachBlockStatement.RelativeEachLocation = GetDifference(forEachBlockStatement.EachLocation, 4);
			if (forEachBlockStatement.ControlVariableDeclarator == null)
				CallAccept(forEachBlockStatement.ControlExpression);
			else
				CallAccept(forEachBlockStatement.ControlVariableDeclarator);
			forEachBlockStatement.RelativeInLocation = GetDifference(forEachBlockStatement.InLocation, 2);
			CallAccept(forEachBlockStatement.CollectionExpression);
			AcceptComments(forEachBlockStatement);
			CallAccept(forEachBlockStatement.Statements);
			CallAccept(forEachBlockStatement.NextStatement);
		}
		void ISyntaxTreeVisitor.Visit(ForBlockStatement forBlockStatement)
		{
			// After the keyword and control variable, "=" (1), "To" (2) and "Step" (4) are each
			// recorded only when their location is valid. The bound and step expressions are
			// skipped by CallAccept when null.
			ShiftCurrentLocation(3); //of length 3
			if (forBlockStatement.ControlVariableDeclarator == null)
				CallAccept(forBlockStatement.ControlExpression);
			else
				CallAccept(forBlockStatement.ControlVariableDeclarator);
			if (forBlockStatement.EqualsLocation.IsValid)
				forBlockStatement.RelativeEqualsLocation = GetDifference(forBlockStatement.EqualsLocation, 1); //of length 1
			CallAccept(forBlockStatement.LowerBoundExpression);
			if (forBlockStatement.ToLocation.IsValid)
				forBlockStatement.RelativeToLocation = GetDifference(forBlockStatement.ToLocation, 2); //of length 2
			CallAccept(forBlockStatement.UpperBoundExpression);
			if (forBlockStatement.StepLocation.IsValid)
				forBlockStatement.RelativeStepLocation = GetDifference(forBlockStatement.StepLocation, 4); //of length 4
			CallAccept(forBlockStatement.StepExpression);
			AcceptComments(forBlockStatement);
			CallAccept(forBlockStatement.Statements);
			CallAccept(forBlockStatement.NextStatement);
		}
		void ISyntaxTreeVisitor.Visit(FinallyStatement finallyStatement)
		{
			// The 7-column keyword only. The finally block's body is walked by the
			// FinallyBlockStatement visit.
			ShiftCurrentLocation(7); //of lenght 7
			AcceptComments(finallyStatement);
		}

		void ISyntaxTreeVisitor.Visit(FinallyBlockStatement finallyBlockStatement)
		{
			// A block's header statement is visited first, then the block's own comments, then its
			// body. The ElseIf, Else, Catch, CaseElse and Case block Visits below share this
			// shape.
			CallAccept(finallyBlockStatement.FinallyStatement);
			AcceptComments(finallyBlockStatement);
			CallAccept(finallyBlockStatement.Statements);
		}
		void ISyntaxTreeVisitor.Visit(ExitStatement exitStatement)
		{
			// "Exit" (4), then the block kind, whose width is the length of its TokenType name.
			// "Exit Sub" gives Sub, 3 columns, and "Exit Function" gives 8.
			ShiftCurrentLocation(4); //of length 4
			exitStatement.RelativeExitArgumentLocation = GetDifference(exitStatement.ExitArgumentLocation, GetBlockTypeToken(exitStatement.ExitType).ToString().Length);
			AcceptComments(exitStatement);
		}
		void ISyntaxTreeVisitor.Visit(ErrorStatement errorStatement)
		{
			ShiftCurrentLocation(5); //of length 5
			// The keyword (5) and the error number expression.
			CallAccept(errorStatement.Expression);
			AcceptComments(errorStatement);
		}
		void ISyntaxTreeVisitor.Visit(EraseStatement eraseStatement)
		{
			ShiftCurrentLocation(5); //of length 5
			// The keyword (5) and the list of variables.
			CallAccept(eraseStatement.Variables);
			AcceptComments(eraseStatement);
		}
		/// <summary>
		/// No tokens are stepped over. Only the start that CallAccept recorded is set on this node.
		/// </summary>
		void ISyntaxTreeVisitor.Visit(EndStatement endStatement)
		{
		}
		void ISyntaxTreeVisitor.Visit(EndBlockStatement endBlockStatement)
		{
			// "End" (3), then the block kind, whose width is the length of its BlockType name.
			// "End If" gives 2 and "End While" gives 5.
			ShiftCurrentLocation(3); //of length 3
			endBlockStatement.RelativeEndArgumentLocation = GetDifference(endBlockStatement.EndArgumentLocation, endBlockStatement.EndType.ToString().Length);
			AcceptComments(endBlockStatement);
		}
		void ISyntaxTreeVisitor.Visit(EmptyStatement emptyStatement)
		{
			// An empty statement has no tokens of its own, only possible trailing comments.
			AcceptComments(emptyStatement);
		}
		void ISyntaxTreeVisitor.Visit(ElseStatement elseStatement)
		{
			// A 4-column keyword at the recorded start, then comments.
			ShiftCurrentLocation(4); //"Else"
			AcceptComments(elseStatement);
		}
		void ISyntaxTreeVisitor.Visit(ElseIfStatement elseIfStatement)
		{
			// The 6-column keyword, the condition, then "Then" (4) at its stored position.
			ShiftCurrentLocation(6); //of length 6
			CallAccept(elseIfStatement.Expression);
			elseIfStatement.RelativeThenLocation = GetDifference(elseIfStatement.ThenLocation, 4); //of length 4
			AcceptComments(elseIfStatement);
		}
		void ISyntaxTreeVisitor.Visit(ElseIfBlockStatement elseIfBlockStatement)
		{
			CallAccept(elseIfBlockStatement.ElseIfStatement);
			AcceptComments(elseIfBlockStatement);
			CallAccept(elseIfBlockStatement.Statements);
		}
		void ISyntaxTreeVisitor.Visit(ElseBlockStatement elseBlockStatement)
		{
			CallAccept(elseBlockStatement.ElseStatement);
			AcceptComments(elseBlockStatement);
			CallAccept(elseBlockStatement.Statements);
		}
		void ISyntaxTreeVisitor.Visit(DoBlockStatement doBlockStatement)
		{
			// The keyword (2), then a While or Until word (5) and the condition, only when the
			// statement has an expression.
			ShiftCurrentLocation(2); //of length 2
			if (doBlockStatement.Expression != null)
			{
				doBlockStatement.RelativeWhileOrUntilLocation = GetDifference(doBlockStatement.WhileOrUntilLocation, 5);
				CallAccept(doBlockStatement.Expression);
			}
			AcceptComments(doBlockStatement);
			CallAccept(doBlockStatement.Statements);
			CallAccept(doBlockStatement.EndStatement);
		}
		void ISyntaxTreeVisitor.Visit(ContinueStatement continueStatement)
		{
			// The keyword (8), then the loop kind with its width taken from the TokenType name, as
			// Exit does.
			ShiftCurrentLocation(8); //of length 8
			continueStatement.RelativeContinueArgumentLocation = GetDifference(continueStatement.ContinueArgumentLocation, GetBlockTypeToken(continueStatement.ContinueType).ToString().Length);
			AcceptComments(continueStatement);
		}
		void ISyntaxTreeVisitor.Visit(CompoundAssignmentStatement compoundAssignmentStatement)
		{
			// The target, operator and source. Example: x += 1 has OperatorType.Add, which maps to
			// LargerEqual; the token table spells that "+=", so the operator is 2 columns wide.
			CallAccept(compoundAssignmentStatement.TargetExpression);
			compoundAssignmentStatement.RelativeOperatorLocation = GetDifference(compoundAssignmentStatement.OperatorLocation, GetTokenLength(GetCompoundAssignmentOperatorToken(compoundAssignmentStatement.CompoundOperator)));
			CallAccept(compoundAssignmentStatement.SourceExpression);
			AcceptComments(compoundAssignmentStatement);
		}
		void ISyntaxTreeVisitor.Visit(CCIfBlockStatement ccIfBlockStatement)
		{
			// A 3-column opening at the start, the condition, and "Then" (4) only when it is
			// present in the text.
			ShiftCurrentLocation(3);
			CallAccept(ccIfBlockStatement.Expression);
			if (ccIfBlockStatement.ThenLocation.IsValid)
				ccIfBlockStatement.RelativeThenLocation = GetDifference(ccIfBlockStatement.ThenLocation, 4);
			AcceptComments(ccIfBlockStatement);
			CallAccept(ccIfBlockStatement.Statements);
			CallAccept(ccIfBlockStatement.ElseIfBlockStatements);
			CallAccept(ccIfBlockStatement.ElseBlockStatement);
			// Steps over the hash that comes before the End of the conditional block, after the
			// End's start (on the hash) is relativated.
			if (ccIfBlockStatement.EndStatement != null)
			{
				// The end's start is recorded here by hand instead of through CallAccept, so the
				// 1-column step can fit between that start and the end's own Visit.
				RelativateTreeStart(ccIfBlockStatement.EndStatement);
				ShiftCurrentLocation(1);
				ccIfBlockStatement.EndStatement.Accept(this);
			}
		}
		void ISyntaxTreeVisitor.Visit(CCElseStatement ccElseStatement)
		{
			// A 5-column opening at the recorded start, then comments.
			ShiftCurrentLocation(5); //of length 5
			AcceptComments(ccElseStatement);
		}
		void ISyntaxTreeVisitor.Visit(CCElseIfStatement ccElseIfStatement)
		{
			// A 7-column opening, the condition and an optional "Then" (4).
			ShiftCurrentLocation(7); //width length 7
			CallAccept(ccElseIfStatement.Expression);
			if (ccElseIfStatement.ThenLocation.IsValid)
				ccElseIfStatement.RelativeThenLocation = GetDifference(ccElseIfStatement.ThenLocation, 4);
			AcceptComments(ccElseIfStatement);
		}
		void ISyntaxTreeVisitor.Visit(CCElseIfBlockStatement ccElseIfBlockStatement)
		{
			CallAccept(ccElseIfBlockStatement.ElseIfStatement);
			AcceptComments(ccElseIfBlockStatement);
			CallAccept(ccElseIfBlockStatement.Statements);
		}
		void ISyntaxTreeVisitor.Visit(CCElseBlockStatement ccElseBlockStatement)
		{
			CallAccept(ccElseBlockStatement.ElseStatement);
			AcceptComments(ccElseBlockStatement);
			CallAccept(ccElseBlockStatement.Statements);
		}
		void ISyntaxTreeVisitor.Visit(CCConstantDeclarationStatement ccConstantDeclarationStatement)
		{
			// One column at the start, then the constant declaration. Its Visit records its own
			// start and steps 6 more before the name.
			ShiftCurrentLocation(1); //of length 1
			CallAccept(ccConstantDeclarationStatement.ConstantDeclaration);
			AcceptComments(ccConstantDeclarationStatement);
		}
		void ISyntaxTreeVisitor.Visit(CatchStatement catchStatement)
		{
			// The keyword (5), an optional name, an optional "As" (2) with its type, and an
			// optional "When" (4) with a filter. Each optional token is recorded only when its
			// location is valid.
			ShiftCurrentLocation(5);
			CallAccept(catchStatement.Name);
			if (catchStatement.AsLocation.IsValid)
				catchStatement.RelativeAsLocation = GetDifference(catchStatement.AsLocation, 2); //of length 2
			CallAccept(catchStatement.ExceptionType);
			if (catchStatement.WhenLocation.IsValid)
				catchStatement.RelativeWhenLocation = GetDifference(catchStatement.WhenLocation, 4); //of length 4
			CallAccept(catchStatement.FilterExpression);
			AcceptComments(catchStatement);
		}
		void ISyntaxTreeVisitor.Visit(CatchBlockStatement catchBlockStatement)
		{
			CallAccept(catchBlockStatement.CatchStatement);
			AcceptComments(catchBlockStatement);
			CallAccept(catchBlockStatement.Statements);
		}
		void ISyntaxTreeVisitor.Visit(CaseStatement caseStatement)
		{
			// The keyword (4) at the start, then the comma-separated clauses.
			ShiftCurrentLocation(4); //of length 4
			CallAccept(caseStatement.CaseClauses);
			AcceptComments(caseStatement);
		}

		void ISyntaxTreeVisitor.Visit(CaseElseStatement caseElseStatement)
		{
			// "Case" (4) at the start, then "Else" (4) at its stored position, since the spacing
			// between them can vary.
			ShiftCurrentLocation(4); //of length 4
			caseElseStatement.RelativeElseLocation = GetDifference(caseElseStatement.ElseLocation, 4);
			AcceptComments(caseElseStatement);
		}

		void ISyntaxTreeVisitor.Visit(CaseElseBlockStatement caseElseBlockStatement)
		{
			CallAccept(caseElseBlockStatement.CaseElseStatement);
			AcceptComments(caseElseBlockStatement);
			CallAccept(caseElseBlockStatement.Statements);
		}

		void ISyntaxTreeVisitor.Visit(CaseBlockStatement caseBlockStatement)
		{
			CallAccept(caseBlockStatement.CaseStatement);
			AcceptComments(caseBlockStatement);
			CallAccept(caseBlockStatement.Statements);
		}
		void ISyntaxTreeVisitor.Visit(CallStatement callStatement)
		{
			// "Call" is optional. When it is missing, the target expression's start, already
			// recorded, is the first token.
			if (callStatement.CallLocation.IsValid)
				callStatement.RelativeCallLocation = GetDifference(callStatement.CallLocation, 4); //of length 4
			CallAccept(callStatement.TargetExpression);
			CallAccept(callStatement.Arguments);
			AcceptComments(callStatement);
		}
		void ISyntaxTreeVisitor.Visit(AssignmentStatement assignmentStatement)
		{
			CallAccept(assignmentStatement.TargetExpression);
			// The target, the 1-column "=", then the source.
			assignmentStatement.RelativeOperatorLocation = GetDifference(assignmentStatement.OperatorLocation, 1);
			CallAccept(assignmentStatement.SourceExpression);
			AcceptComments(assignmentStatement);
		}
		void ISyntaxTreeVisitor.Visit(AddHandlerStatement addHandlerStatement)
		{
			// The same shape as RemoveHandler, with a 10-column keyword.
			ShiftCurrentLocation(10);
			CallAccept(((HandlerStatement)addHandlerStatement).Name);
			((HandlerStatement)addHandlerStatement).RelativeCommaLocation = GetDifference(((HandlerStatement)addHandlerStatement).CommaLocation, 1);
			CallAccept(((HandlerStatement)addHandlerStatement).DelegateExpression);
			AcceptComments(addHandlerStatement);
		}
		void ISyntaxTreeVisitor.Visit(ParameterCollection parameterCollection)
		{
			// The parentheses are stepped over only when the closing one is valid, matching the
			// other parenthesised lists.
			if (parameterCollection.RightParenthesisLocation.IsValid)
				ShiftCurrentLocation(1);
			SerializeCommaDelimitedList(parameterCollection);
			if (parameterCollection.RightParenthesisLocation.IsValid)
				parameterCollection.RelativeRightParenthesisLocation = GetDifference(parameterCollection.RightParenthesisLocation, 1);
		}
		void ISyntaxTreeVisitor.Visit(Parameter parameter)
		{
			// Attributes, modifiers, the name, an optional "As" (2) with its type, then an
			// optional "=" (1) and default value, recorded only when an initializer exists.
			CallAccept(parameter.Attributes);
			CallAccept(parameter.Modifiers);
			CallAccept(parameter.VariableName);
			if (parameter.AsLocation.IsValid)
				parameter.RelativeAsLocation = GetDifference(parameter.AsLocation, 2);
			CallAccept(parameter.ParameterType);
			if (parameter.Initializer != null)
			{
				parameter.RelativeEqualsLocation = GetDifference(parameter.EqualsLocation, 1);
				CallAccept(parameter.Initializer);
			}
		}

		void ISyntaxTreeVisitor.Visit(VariableNameCollection variableNameCollection)
		{
			SerializeCommaDelimitedList(variableNameCollection);
		}

		void ISyntaxTreeVisitor.Visit(VariableName variableName)
		{
			// The name, then any array bounds on the name.
			CallAccept(variableName.Name);
			CallAccept(variableName.ArrayType);
		}

		void ISyntaxTreeVisitor.Visit(SpecialName specialName)
		{
			// Me is 2 columns, MyClass 7 and MyBase 6. Any other tree type steps nothing.
			switch (specialName.Type)
			{
				case TreeType.Me:
					ShiftCurrentLocation(2);
					break;
				case TreeType.MyClass:
					ShiftCurrentLocation(7);
					break;
				case TreeType.MyBase:
					ShiftCurrentLocation(6);
					break;
			}
		}
		void ISyntaxTreeVisitor.Visit(SimpleName simpleName)
		{
			// The width is the name, plus brackets when escaped, followed by the type character.
			// Example: an escaped Foo counts as "[Foo]", 5 columns. A null name counts as empty,
			// so only the type character is stepped over.
			string name = null;
			if (simpleName.Escaped)
			{
				name = "[" + simpleName.Name + "]";
			}
			else
			{
				name = simpleName.Name ?? "";
			}
			ShiftCurrentLocation(name.Length);
			ShiftCurrentLocation(GetTypeCharacterLength(simpleName.TypeCharacter));
		}
		void ISyntaxTreeVisitor.Visit(QualifiedName qualifiedName)
		{
			CallAccept(qualifiedName.Qualifier);
			// The qualifier, the 1-column dot at its stored position, then the right-hand name.
			qualifiedName.RelativeDotLocation = GetDifference(qualifiedName.DotLocation, 1); //of length 1
			CallAccept(qualifiedName.Name);
		}
		void ISyntaxTreeVisitor.Visit(NameCollection nameCollection)
		{
			SerializeCommaDelimitedList(nameCollection);
		}
		void ISyntaxTreeVisitor.Visit(ModifierCollection modifierCollection)
		{
			// Each modifier gets its own start through CallAccept, so whitespace between modifiers
			// is captured in that modifier's offset.
			foreach (Modifier modifier in modifierCollection)
				CallAccept(modifier);
		}

		void ISyntaxTreeVisitor.Visit(Modifier modifier)
		{
			// The width equals the length of the modifier's ModifierType name, so each keyword's
			// text must be as long as its enum name.
			ShiftCurrentLocation(modifier.ModifierType.ToString().Length); //of variable length
		}

		void ISyntaxTreeVisitor.Visit(VariableListDeclaration variableListDeclaration)
		{
			// Attributes, modifiers, then the declarators and comments. No separate keyword is
			// stepped here.
			CallAccept(variableListDeclaration.Attributes);
			CallAccept(variableListDeclaration.Modifiers);
			CallAccept(variableListDeclaration.VariableDeclarators);
			AcceptComments(variableListDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(SubDeclaration subDeclaration)
		{
			VisitMethod(subDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(SetAccessorDeclaration setAccessorDeclaration)
		{
			// Attributes, modifiers, "Set" (3) at its stored position, optional parameters,
			// comments, the body and the end.
			CallAccept(setAccessorDeclaration.Attributes);
			CallAccept(setAccessorDeclaration.Modifiers);
			setAccessorDeclaration.RelativeSetLocation = GetDifference(setAccessorDeclaration.SetLocation, 3); //of length 3
			CallAccept(setAccessorDeclaration.Parameters);
			AcceptComments(setAccessorDeclaration);
			CallAccept(setAccessorDeclaration.Statements);
			CallAccept(setAccessorDeclaration.EndDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(RemoveHandlerAccessorDeclaration removeHandlerAccessorDeclaration)
		{
			// The keyword (13) is taken to be at the recorded start, then the parameters,
			// comments, body and end.
			ShiftCurrentLocation(13); //of length 13
			CallAccept(removeHandlerAccessorDeclaration.Parameters);
			AcceptComments(removeHandlerAccessorDeclaration);
			CallAccept(removeHandlerAccessorDeclaration.Statements);
			CallAccept(removeHandlerAccessorDeclaration.EndStatement);
		}

		void ISyntaxTreeVisitor.Visit(RaiseEventAccessorDeclaration raiseEventAccessorDeclaration)
		{
			// The same shape with a 10-column keyword.
			ShiftCurrentLocation(10); //of length 10
			CallAccept(raiseEventAccessorDeclaration.Parameters);
			AcceptComments(raiseEventAccessorDeclaration);
			CallAccept(raiseEventAccessorDeclaration.Statements);
			CallAccept(raiseEventAccessorDeclaration.EndStatement);
		}

		void ISyntaxTreeVisitor.Visit(PropertyDeclaration propertyDeclaration)
		{
			// Attributes, modifiers, the 8-column keyword, the name and parameters, then an
			// optional "As" (2). Result attributes, result type, the implements list, comments,
			// accessors and the end follow in text order.
			CallAccept(propertyDeclaration.Attributes);
			CallAccept(propertyDeclaration.Modifiers);
			((SignatureDeclaration)propertyDeclaration).RelativeKeywordLocation = GetDifference(((SignatureDeclaration)propertyDeclaration).KeywordLocation, 8); //of length 8
			CallAccept(((SignatureDeclaration)propertyDeclaration).Name);
			CallAccept(((SignatureDeclaration)propertyDeclaration).Parameters);
			if (((SignatureDeclaration)propertyDeclaration).AsLocation.IsValid)
				((SignatureDeclaration)propertyDeclaration).RelativeAsLocation = GetDifference(((SignatureDeclaration)propertyDeclaration).AsLocation, 2); //of length 2
			CallAccept(((SignatureDeclaration)propertyDeclaration).ResultTypeAttributes);
			CallAccept(((SignatureDeclaration)propertyDeclaration).ResultType);
			CallAccept(propertyDeclaration.ImplementsList);
			AcceptComments(propertyDeclaration);
			CallAccept(propertyDeclaration.Accessors);
			CallAccept(propertyDeclaration.EndDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(OperatorDeclaration operatorDeclaration)
		{
			// The 8-column keyword. Then the operator token's offset is set on the token itself,
			// with its width from GetTokenLength: "+" gives 1 and "And" gives 3. The parameters,
			// an unconditional "As" (2), the result and the body follow.
			CallAccept(operatorDeclaration.Attributes);
			CallAccept(operatorDeclaration.Modifiers);
			((SignatureDeclaration)operatorDeclaration).RelativeKeywordLocation = GetDifference(((SignatureDeclaration)operatorDeclaration).KeywordLocation, 8); //of length 8
			if (operatorDeclaration.OperatorToken != null)
				operatorDeclaration.OperatorToken.RelativeLocation = GetDifference(operatorDeclaration.OperatorToken.Span.Start, GetTokenLength(operatorDeclaration.OperatorToken.Type));
			CallAccept(((SignatureDeclaration)operatorDeclaration).Parameters);
			((SignatureDeclaration)operatorDeclaration).RelativeAsLocation = GetDifference(((SignatureDeclaration)operatorDeclaration).AsLocation, 2); //of length 2
			CallAccept(((SignatureDeclaration)operatorDeclaration).ResultTypeAttributes);
			CallAccept(((SignatureDeclaration)operatorDeclaration).ResultType);
			AcceptComments(operatorDeclaration);
			CallAccept(((MethodDeclaration)operatorDeclaration).Statements);
			CallAccept(((MethodDeclaration)operatorDeclaration).EndDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(GetAccessorDeclaration getAccessorDeclaration)
		{
			// Attributes, modifiers, "Get" (3) at its stored position, then comments, the body and
			// the end.
			CallAccept(getAccessorDeclaration.Attributes);
			CallAccept(getAccessorDeclaration.Modifiers);
			getAccessorDeclaration.RelativeGetLocation = GetDifference(getAccessorDeclaration.GetLocation, 3); //of length 3
			AcceptComments(getAccessorDeclaration);
			CallAccept(getAccessorDeclaration.Statements);
			CallAccept(getAccessorDeclaration.EndDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(FunctionDeclaration functionDeclaration)
		{
			// Function, Sub and constructor declarations share VisitMethod, which picks the
			// keyword width by node type.
			VisitMethod(functionDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(ExternalSubDeclaration externalSubDeclaration)
		{
			// Sub and Function forms share VisitExternalDeclaration, which handles charset,
			// library and alias parts.
			VisitExternalDeclaration(externalSubDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(ExternalFunctionDeclaration externalFunctionDeclaration)
		{
			VisitExternalDeclaration(externalFunctionDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(EventDeclaration eventDeclaration)
		{
			// The keyword (5), the name and parameters. The "As" part and its result type are
			// walked only when AsLocation is valid, then the implements list and comments.
			CallAccept(eventDeclaration.Attributes);
			CallAccept(eventDeclaration.Modifiers);
			((SignatureDeclaration)eventDeclaration).RelativeKeywordLocation = GetDifference(((SignatureDeclaration)eventDeclaration).KeywordLocation, 5); //of length 5
			CallAccept(((SignatureDeclaration)eventDeclaration).Name);
			CallAccept(((SignatureDeclaration)eventDeclaration).Parameters);
			if (((SignatureDeclaration)eventDeclaration).AsLocation.IsValid)
			{
				((SignatureDeclaration)eventDeclaration).RelativeAsLocation = GetDifference(((SignatureDeclaration)eventDeclaration).AsLocation, 2); //of length 2
				CallAccept(((SignatureDeclaration)eventDeclaration).ResultTypeAttributes);
				CallAccept(((SignatureDeclaration)eventDeclaration).ResultType);
			}
			CallAccept(eventDeclaration.ImplementsList);
			AcceptComments(eventDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(EnumValueDeclaration enumValueDeclaration)
		{
			// Attributes, modifiers, the name, then an optional "=" (1) and value expression.
			CallAccept(enumValueDeclaration.Attributes);
			CallAccept(enumValueDeclaration.Modifiers);
			CallAccept(enumValueDeclaration.Name);
			if (enumValueDeclaration.EqualsLocation.IsValid)
				enumValueDeclaration.RelativeEqualsLocation = GetDifference(enumValueDeclaration.EqualsLocation, 1); //of length 1
			CallAccept(enumValueDeclaration.Expression);
			AcceptComments(enumValueDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(CustomEventDeclaration customEventDeclaration)
		{
			// "Custom" (6) and then the 5-column keyword are both located through stored
			// positions, since attributes and modifiers can precede them. The name, optional "As",
			// type, implements list, comments, accessors and end follow.
			CallAccept(customEventDeclaration.Attributes);
			CallAccept(customEventDeclaration.Modifiers);
			customEventDeclaration.RelativeCustomLocation = GetDifference(customEventDeclaration.CustomLocation, 6); //of length 6
			((SignatureDeclaration)customEventDeclaration).RelativeKeywordLocation = GetDifference(((SignatureDeclaration)customEventDeclaration).KeywordLocation, 5); //of length 5
			CallAccept(((SignatureDeclaration)customEventDeclaration).Name);
			if (((SignatureDeclaration)customEventDeclaration).AsLocation.IsValid)
				((SignatureDeclaration)customEventDeclaration).RelativeAsLocation = GetDifference(((SignatureDeclaration)customEventDeclaration).AsLocation, 2); //of length 2
			CallAccept(((SignatureDeclaration)customEventDeclaration).ResultType);
			CallAccept(customEventDeclaration.ImplementsList);
			AcceptComments(customEventDeclaration);
			CallAccept(customEventDeclaration.Accessors);
			CallAccept(customEventDeclaration.EndDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(ConstructorDeclaration constructorDeclaration)
		{
			VisitMethod(constructorDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(AddHandlerAccessorDeclaration addHandlerAccessorDeclaration)
		{
			// The 10-column keyword at the start, then the parameters, comments, body and end.
			ShiftCurrentLocation(10); //of length 10
			CallAccept(addHandlerAccessorDeclaration.Parameters);
			AcceptComments(addHandlerAccessorDeclaration);
			CallAccept(addHandlerAccessorDeclaration.Statements);
			CallAccept(addHandlerAccessorDeclaration.EndStatement);
		}

		void ISyntaxTreeVisitor.Visit(InitializerCollection initializerCollection)
		{
			// The braces are stepped over only when the closing brace's location is valid, as with
			// parentheses elsewhere.
			if (initializerCollection.RightCurlyBraceLocation.IsValid)
				ShiftCurrentLocation(1);
			SerializeCommaDelimitedList(initializerCollection);
			if (initializerCollection.RightCurlyBraceLocation.IsValid)
				initializerCollection.RelativeRightCurlyBraceLocation = GetDifference(initializerCollection.RightCurlyBraceLocation, 1);
		}

		void ISyntaxTreeVisitor.Visit(ExpressionInitializer expressionInitializer)
		{
			CallAccept(expressionInitializer.Expression);
		}

		void ISyntaxTreeVisitor.Visit(AggregateInitializer aggregateInitializer)
		{
			// Only the element list carries tokens, and it handles its own braces.
			CallAccept(aggregateInitializer.Elements);
		}

		void ISyntaxTreeVisitor.Visit(ImportCollection importCollection)
		{
			// Imports are comma-separated, and each comma's location is rewritten as an offset.
			SerializeCommaDelimitedList(importCollection);
		}

		void ISyntaxTreeVisitor.Visit(NameImport nameImport)
		{
			CallAccept(nameImport.TypeName);
		}

		void ISyntaxTreeVisitor.Visit(AliasImport aliasImport)
		{
			// The alias name, the 1-column "=", then the aliased type.
			CallAccept(aliasImport.Name);
			aliasImport.RelativeEqualsLocation = GetDifference(aliasImport.EqualsLocation, 1); //of length 1
			CallAccept(aliasImport.AliasedTypeName);
		}

		void ISyntaxTreeVisitor.Visit(OptionDeclaration optionDeclaration)
		{
			// The keyword (6) sits at the start, then the option kind and its argument. "Explicit"
			// or "Strict" alone records only the kind, while the On and Off forms add 2 or 3
			// columns. Compare always has a word after it, 6 or 4 columns wide. None records
			// nothing past the keyword.
			ShiftCurrentLocation(6); //of length 6
			switch (optionDeclaration.OptionType)
			{
				case OptionType.None:
					break;
				case OptionType.Explicit:
				case OptionType.ExplicitOn:
				case OptionType.ExplicitOff:
					optionDeclaration.RelativeOptionTypeLocation = GetDifference(optionDeclaration.OptionTypeLocation, 8); //of length 8
					if (optionDeclaration.OptionType == OptionType.ExplicitOn)
						optionDeclaration.RelativeOptionArgumentLocation = GetDifference(optionDeclaration.OptionArgumentLocation, 2);
					else if (optionDeclaration.OptionType == OptionType.ExplicitOff)
						optionDeclaration.RelativeOptionArgumentLocation = GetDifference(optionDeclaration.OptionArgumentLocation, 3);
					else { }//do nothing for Explicit
					break;
				case OptionType.Strict:
				case OptionType.StrictOn:
				case OptionType.StrictOff:
					optionDeclaration.RelativeOptionTypeLocation = GetDifference(optionDeclaration.OptionTypeLocation, 6); //of length 6
					if (optionDeclaration.OptionType == OptionType.StrictOn)
						optionDeclaration.RelativeOptionArgumentLocation = GetDifference(optionDeclaration.OptionArgumentLocation, 2);
					else if (optionDeclaration.OptionType == OptionType.StrictOff)
						optionDeclaration.RelativeOptionArgumentLocation = GetDifference(optionDeclaration.OptionArgumentLocation, 3);
					else { }//do nothing for Strict
					break;
				case OptionType.CompareBinary:
				case OptionType.CompareText:
					optionDeclaration.RelativeOptionTypeLocation = GetDifference(optionDeclaration.OptionTypeLocation, 7); //of length 7
					if (optionDeclaration.OptionType == OptionType.CompareBinary)
					{
						optionDeclaration.RelativeOptionArgumentLocation = GetDifference(optionDeclaration.OptionArgumentLocation, 6); //of length 6
					}
					else // it is a CompareText
					{
						optionDeclaration.RelativeOptionArgumentLocation = GetDifference(optionDeclaration.OptionArgumentLocation, 4); //of length 4
					}
					break;
			}
			AcceptComments(optionDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(NamespaceDeclaration namespaceDeclaration)
		{
			// Attributes, modifiers, the 9-column keyword at its stored position, the name,
			// comments, nested declarations and the end.
			CallAccept(namespaceDeclaration.Attributes);
			CallAccept(namespaceDeclaration.Modifiers);
			namespaceDeclaration.RelativeNamespaceLocation = GetDifference(namespaceDeclaration.NamespaceLocation, 9); //of length 9
			CallAccept(namespaceDeclaration.Name);
			AcceptComments(namespaceDeclaration);
			CallAccept(namespaceDeclaration.Declarations);
			CallAccept(namespaceDeclaration.EndDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(ImportsDeclaration importsDeclaration)
		{
			// The keyword (7), then the comma-separated import members.
			ShiftCurrentLocation(7); //of length 7
			CallAccept(importsDeclaration.ImportMembers);
			AcceptComments(importsDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(File file)
		{
			CallAccept(file.Declarations);
		}

		void ISyntaxTreeVisitor.Visit(UnaryOperatorExpression unaryOperatorExpression)
		{
			// The prefix operator's width comes from its token. Not maps to a token whose name
			// "Not" gives 3, and Negate maps to Minus, spelled "-", giving 1.
			ShiftCurrentLocation(GetTokenLength(GetOperatorToken(unaryOperatorExpression.Operator)));
			CallAccept(unaryOperatorExpression.Operand);
		}

		void ISyntaxTreeVisitor.Visit(UnaryExpression unaryExpression)
		{
			// No operator token is stepped. Only the operand is walked.
			CallAccept(unaryExpression.Operand);
		}

		void ISyntaxTreeVisitor.Visit(UnsignedIntegerLiteralExpression unsignedIntegerLiteralExpression)
		{
			// Numeric literals step the scanned text, then the type character, which is 0 when
			// there is none. The integer, floating-point and decimal forms below do the same.
			ShiftCurrentLocation(unsignedIntegerLiteralExpression.ScannedLiteral.Length);
			ShiftCurrentLocation(GetTypeCharacterLength(unsignedIntegerLiteralExpression.TypeCharacter));
		}

		void ISyntaxTreeVisitor.Visit(TypeReferenceExpression typeReferenceExpression)
		{
			CallAccept(typeReferenceExpression.TypeName);
		}

		void ISyntaxTreeVisitor.Visit(TypeOfExpression typeOfExpression)
		{
			// The keyword (6), the operand, "Is" (2) at its stored position, then the target type.
			ShiftCurrentLocation(6);
			CallAccept(typeOfExpression.Operand);
			typeOfExpression.RelativeIsLocation = GetDifference(typeOfExpression.IsLocation, 2);
			CallAccept(typeOfExpression.Target);
		}

		void ISyntaxTreeVisitor.Visit(TryCastExpression tryCastExpression)
		{
			// The keyword (7), "(", the operand, a comma, the target type and ")". DirectCast (10)
			// and CType (5) below have the same shape.
			ShiftCurrentLocation(7); //of length 7
			tryCastExpression.RelativeLeftParenthesisLocation = GetDifference(tryCastExpression.LeftParenthesisLocation, 1);
			CallAccept(tryCastExpression.Operand);
			tryCastExpression.RelativeCommaLocation = GetDifference(tryCastExpression.CommaLocation, 1);
			CallAccept(tryCastExpression.Target);
			tryCastExpression.RelativeRightParenthesisLocation = GetDifference(tryCastExpression.RightParenthesisLocation, 1);
		}

		void ISyntaxTreeVisitor.Visit(StringLiteralExpression stringLiteralExpression)
		{
			// The literal's length plus 2. Example: a 3-character literal steps 5 columns.
			ShiftCurrentLocation(stringLiteralExpression.Literal.Length + 2);
		}

		void ISyntaxTreeVisitor.Visit(SimpleNameExpression simpleNameExpression)
		{
			CallAccept(simpleNameExpression.Name);
		}

		void ISyntaxTreeVisitor.Visit(QualifiedExpression qualifiedExpression)
		{
			CallAccept(qualifiedExpression.Qualifier);
			qualifiedExpression.RelativeDotLocation = GetDifference(qualifiedExpression.DotLocation, 1);
			CallAccept(qualifiedExpression.Name);
		}

		void ISyntaxTreeVisitor.Visit(ParentheticalExpression parentheticalExpression)
		{
			// The opening parenthesis is at the recorded start. The closing one is found after the
			// operand.
			ShiftCurrentLocation(1); //of length 1
			CallAccept(parentheticalExpression.Operand);
			parentheticalExpression.RelativeRightParenthesisLocation = GetDifference(parentheticalExpression.RightParenthesisLocation, 1);
		}

		void ISyntaxTreeVisitor.Visit(NothingExpression nothingExpression)
		{
			// The 7-column keyword only.
			ShiftCurrentLocation(7); //of length 7
		}

		void ISyntaxTreeVisitor.Visit(NewExpression newExpression)
		{
			// The keyword (3), the type and optional arguments. The aggregate form below has an
			// initializer in place of the arguments.
			ShiftCurrentLocation(3); //of length 3
			CallAccept(newExpression.Target);
			CallAccept(newExpression.Arguments);
		}

		void ISyntaxTreeVisitor.Visit(NewAggregateExpression newAggregateExpression)
		{
			ShiftCurrentLocation(3); //"New"
			CallAccept(newAggregateExpression.Target);
			CallAccept(newAggregateExpression.Initializer);
		}

		void ISyntaxTreeVisitor.Visit(IntrinsicCastExpression intrinsicCastExpression)
		{
			// The width comes from the cast keyword's TokenType name. Integer maps to CInt and
			// gives 4, and ShortIntegral maps to CShort and gives 6.
			ShiftCurrentLocation(GetTokenLength(GetIntristicCastTokenFromIntristicType(intrinsicCastExpression.IntrinsicType)));
			intrinsicCastExpression.RelativeLeftParenthesisLocation = GetDifference(intrinsicCastExpression.LeftParenthesisLocation, 1);
			CallAccept(intrinsicCastExpression.Operand);
			intrinsicCastExpression.RelativeRightParenthesisLocation = GetDifference(intrinsicCastExpression.RightParenthesisLocation, 1);
		}

		void ISyntaxTreeVisitor.Visit(IntegerLiteralExpression integerLiteralExpression)
		{
			ShiftCurrentLocation(integerLiteralExpression.ScannedLiteral.Length);
			ShiftCurrentLocation(GetTypeCharacterLength(integerLiteralExpression.TypeCharacter));
		}

		void ISyntaxTreeVisitor.Visit(InstanceExpression instanceExpression)
		{
			// The width is the length of the InstanceType name.
			ShiftCurrentLocation(instanceExpression.InstanceType.ToString().Length);
		}

		void ISyntaxTreeVisitor.Visit(GlobalExpression globalExpression)
		{
			// The 6-column keyword only.
			ShiftCurrentLocation(6); //of length 6
		}

		void ISyntaxTreeVisitor.Visit(GetTypeExpression getTypeExpression)
		{
			// The keyword (7), "(", the target type and ")".
			ShiftCurrentLocation(7);//of length 7
			getTypeExpression.RelativeLeftParenthesisLocation = GetDifference(getTypeExpression.LeftParenthesisLocation, 1);
			CallAccept(getTypeExpression.Target);
			getTypeExpression.RelativeRightParenthesisLocation = GetDifference(getTypeExpression.RightParenthesisLocation, 1);
		}

		void ISyntaxTreeVisitor.Visit(GenericQualifiedExpression genericQualifiedExpression)
		{
			// The base expression comes before its type-argument list, matching the text.
			CallAccept(genericQualifiedExpression.Base);
			CallAccept(genericQualifiedExpression.TypeArguments);
		}

		void ISyntaxTreeVisitor.Visit(FloatingPointLiteralExpression floatingPointLiteralExpression)
		{
			ShiftCurrentLocation(floatingPointLiteralExpression.ScannedLiteral.Length);
			ShiftCurrentLocation(GetTypeCharacterLength(floatingPointLiteralExpression.TypeCharacter));
		}

		void ISyntaxTreeVisitor.Visit(ExpressionCollection expressionCollection)
		{
			// Expressions separated by commas, each comma's location rewritten as an offset.
			SerializeCommaDelimitedList(expressionCollection);
		}

		void ISyntaxTreeVisitor.Visit(DirectCastExpression directCastExpression)
		{
			ShiftCurrentLocation(10); //of length 10
			directCastExpression.RelativeLeftParenthesisLocation = GetDifference(directCastExpression.LeftParenthesisLocation, 1);
			CallAccept(directCastExpression.Operand);
			directCastExpression.RelativeCommaLocation = GetDifference(directCastExpression.CommaLocation, 1);
			CallAccept(directCastExpression.Target);
			directCastExpression.RelativeRightParenthesisLocation = GetDifference(directCastExpression.RightParenthesisLocation, 1);

		}

		void ISyntaxTreeVisitor.Visit(DictionaryLookupExpression dictionaryLookupExpression)
		{
			CallAccept(dictionaryLookupExpression.Qualifier);
			// The qualifier, the 1-column "!" at its stored position, then the name.
			dictionaryLookupExpression.RelativeBangLocation = GetDifference(dictionaryLookupExpression.BangLocation, 1);
			CallAccept(dictionaryLookupExpression.Name);
		}

		void ISyntaxTreeVisitor.Visit(DecimalLiteralExpression decimalLiteralExpression)
		{
			ShiftCurrentLocation(decimalLiteralExpression.ScannedLiteral.Length);
			ShiftCurrentLocation(GetTypeCharacterLength(decimalLiteralExpression.TypeCharacter));
		}

		void ISyntaxTreeVisitor.Visit(DateLiteralExpression dateLiteralExpression)
		{
			// Only the scanned text is stepped, since this literal form has no type character
			// here.
			ShiftCurrentLocation(dateLiteralExpression.ScannedLiteral.Length);
		}

		void ISyntaxTreeVisitor.Visit(CTypeExpression cTypeExpression)
		{
			// The keyword (5), "(", the operand, a comma, the target type and ")", each in text
			// order.
			ShiftCurrentLocation(5); //["CType"]
			cTypeExpression.RelativeLeftParenthesisLocation = GetDifference(cTypeExpression.LeftParenthesisLocation, 1);
			CallAccept(cTypeExpression.Operand);
			cTypeExpression.RelativeCommaLocation = GetDifference(cTypeExpression.CommaLocation, 1);
			CallAccept(cTypeExpression.Target);
			cTypeExpression.RelativeRightParenthesisLocation = GetDifference(cTypeExpression.RightParenthesisLocation, 1);
		}

		void ISyntaxTreeVisitor.Visit(CharacterLiteralExpression characterLiteralExpression)
		{
			// Double quotes inside the character are doubled before measuring, then 3 is added.
			// Example: the letter a steps 1 + 3 = 4 columns, and a double-quote character becomes
			// 2 + 3 = 5.
			ShiftCurrentLocation(characterLiteralExpression.Literal.ToString().Replace("\"", "\"\"").Length + 3);
		}

		void ISyntaxTreeVisitor.Visit(CallOrIndexExpression callOrIndexExpression)
		{
			CallAccept(callOrIndexExpression.TargetExpression);
			// The target, then the optional argument list, which steps over its own parentheses.
			CallAccept(callOrIndexExpression.Arguments);
		}

		void ISyntaxTreeVisitor.Visit(BooleanLiteralExpression booleanLiteralExpression)
		{
			// The width is the length of the literal's ToString text.
			ShiftCurrentLocation(booleanLiteralExpression.Literal.ToString().Length);
		}

		void ISyntaxTreeVisitor.Visit(BinaryOperatorExpression binaryOperatorExpression)
		{
			// The left operand, the operator and the right operand. The operator's width comes
			// from its token: AndAlso gives 7 from the enum name, and LessThanOrEqual maps to
			// SmallerEqual, spelled "<=", giving 2.
			CallAccept(binaryOperatorExpression.LeftOperand);
			binaryOperatorExpression.RelativeOperatorLocation = GetDifference(binaryOperatorExpression.OperatorLocation, GetTokenLength(GetOperatorToken(binaryOperatorExpression.Operator)));
			CallAccept(binaryOperatorExpression.RightOperand);
		}

		void ISyntaxTreeVisitor.Visit(AddressOfExpression addressOfExpression)
		{
			ShiftCurrentLocation(9);
			// The 9-column keyword, then the operand.
			CallAccept(addressOfExpression.Operand);
		}

		void ISyntaxTreeVisitor.Visit(EndBlockDeclaration endBlockDeclaration)
		{
			// "#End Region" starts with a hash
			if (endBlockDeclaration.EndType == BlockType.Region)
				ShiftCurrentLocation(1); //of length 1

			// The 3-column "End", after the hash step for regions.
			ShiftCurrentLocation(3); //of length 3

			// The block kind's width comes through its token. "End Class" gives the Class token, 5
			// columns, and BlockType.Region gives Region, 6 columns.
			endBlockDeclaration.RelativeEndArgumentLocation = GetDifference(endBlockDeclaration.EndArgumentLocation, GetTokenLength(GetBlockTypeToken(endBlockDeclaration.EndType)));
			AcceptComments(endBlockDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(EmptyDeclaration emptyDeclaration)
		{
			// An empty declaration has no tokens, only possible trailing comments.
			AcceptComments(emptyDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(DeclarationCollection declarationCollection)
		{
			// Declarations sharing a line are separated by colons, stepped over in
			// SerializeColonDelimitedList.
			SerializeColonDelimitedList(declarationCollection);
		}

		void ISyntaxTreeVisitor.Visit(CCIfBlockDeclaration ccIfBlockDeclaration)
		{
			// The same opening as the statement form: 3 columns, the condition, an optional "Then"
			// (4), comments, the nested declarations, the ElseIf blocks and the Else block.
			ShiftCurrentLocation(3); //of length 3
			CallAccept(ccIfBlockDeclaration.Expression);
			if (ccIfBlockDeclaration.ThenLocation.IsValid)
				ccIfBlockDeclaration.RelativeThenLocation = GetDifference(ccIfBlockDeclaration.ThenLocation, 4);
			AcceptComments(ccIfBlockDeclaration);
			CallAccept(ccIfBlockDeclaration.Declarations);
			CallAccept(ccIfBlockDeclaration.ElseIfBlockDeclarations);
			CallAccept(ccIfBlockDeclaration.ElseBlockDeclaration);
			// The end declaration is handled inline and not through its own Visit: its start is
			// recorded, 4 columns are stepped, then its end argument and comments. This path reads
			// EndDeclaration directly, so it must be present.
			RelativateTreeStart(ccIfBlockDeclaration.EndDeclaration);
			ShiftCurrentLocation(4); //of length 4
			ccIfBlockDeclaration.EndDeclaration.RelativeEndArgumentLocation = GetDifference(ccIfBlockDeclaration.EndDeclaration.EndArgumentLocation, GetTokenLength(GetBlockTypeToken(ccIfBlockDeclaration.EndDeclaration.EndType)));
			AcceptComments(ccIfBlockDeclaration.EndDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(CCElseIfDeclaration ccElseIfDeclaration)
		{
			// A 7-column opening, the condition and an optional "Then" (4).
			ShiftCurrentLocation(7); //of length 7
			CallAccept(ccElseIfDeclaration.Expression);
			if (ccElseIfDeclaration.ThenLocation.IsValid)
				ccElseIfDeclaration.RelativeThenLocation = GetDifference(ccElseIfDeclaration.ThenLocation, 4); //of length 4
			AcceptComments(ccElseIfDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(CCElseIfBlockDeclaration ccElseIfBlockDeclaration)
		{
			// The header declaration first, then the block's comments, then its nested
			// declarations.
			CallAccept(ccElseIfBlockDeclaration.ElseIfStatement);
			AcceptComments(ccElseIfBlockDeclaration);
			CallAccept(ccElseIfBlockDeclaration.Declarations);
		}

		void ISyntaxTreeVisitor.Visit(CCElseDeclaration ccElseDeclaration)
		{
			// A 5-column opening at the recorded start, then comments.
			ShiftCurrentLocation(5); //of length 5
			AcceptComments(ccElseDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(CCElseBlockDeclaration ccElseBlockDeclaration)
		{
			CallAccept(ccElseBlockDeclaration.ElseDeclaration);
			AcceptComments(ccElseBlockDeclaration);
			CallAccept(ccElseBlockDeclaration.Declarations);
		}

		void ISyntaxTreeVisitor.Visit(CCConstantDeclaration ccConstantDeclaration)
		{
			// The keyword (6), the constant's name, "=" (1) at its stored position, then the value
			// expression.
			ShiftCurrentLocation(6); //of length 6
			CallAccept(ccConstantDeclaration.Name);
			ccConstantDeclaration.RelativeEqualsTokenLocation = GetDifference(ccConstantDeclaration.EqualsTokenLocation, 1); //of length 1
			CallAccept(ccConstantDeclaration.Expression);
			AcceptComments(ccConstantDeclaration);

		}

		void ISyntaxTreeVisitor.Visit(AttributeDeclaration attributeDeclaration)
		{
			// The attribute blocks first, then the comments on the line.
			CallAccept(attributeDeclaration.Attributes);
			AcceptComments(attributeDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(Comment comment)
		{
			// REM is 3 columns and an apostrophe is 1, followed by the comment text's own length.
			// Example: an apostrophe comment whose text is 5 characters steps 6 columns in all.
			if (comment.IsREM)
				ShiftCurrentLocation(3); //of length 3
			else
				ShiftCurrentLocation(1); // "'"
			ShiftCurrentLocation(comment.Comment.Length);
		}
		void ISyntaxTreeVisitor.Visit(RangeCaseClause rangeCaseClause)
		{
			// Only the range expression carries tokens.
			CallAccept(rangeCaseClause.RangeExpression);
		}
		void ISyntaxTreeVisitor.Visit(ComparisonCaseClause comparisonCaseClause)
		{
			// "Is" (2), then the operator width through its token. For Is >= 5, GreaterThanOrEqual
			// maps to CloseAngleEqual, spelled ">=", so 2 columns; then the operand.
			comparisonCaseClause.RelativeIsLocation = GetDifference(comparisonCaseClause.IsLocation, 2);
			comparisonCaseClause.RelativeOperatorLocation = GetDifference(comparisonCaseClause.OperatorLocation, GetTokenLength(GetOperatorToken(comparisonCaseClause.ComparisonOperator)));
			CallAccept(comparisonCaseClause.Operand);
		}
		void ISyntaxTreeVisitor.Visit(CaseClauseCollection caseClauseCollection)
		{
			SerializeCommaDelimitedList(caseClauseCollection);
		}
		void ISyntaxTreeVisitor.Visit(AttributeCollection attributeCollection)
		{
			// Attribute lists are stepped into only when the closing bracket is valid. The opening
			// bracket is taken to sit at the recorded start.
			if (attributeCollection.RightBracketLocation.IsValid)
				ShiftCurrentLocation(1);
			SerializeCommaDelimitedList(attributeCollection);
			if (attributeCollection.RightBracketLocation.IsValid)
				attributeCollection.RelativeRightBracketLocation = GetDifference(attributeCollection.RightBracketLocation, 1);

		}
		void ISyntaxTreeVisitor.Visit(AttributeBlockCollection attributeBlockCollection)
		{
			// Each bracketed block gets its own start through CallAccept, so spacing between
			// blocks lands in each block's offset.
			foreach(AttributeCollection attributeCollection in attributeBlockCollection)
				CallAccept(attributeCollection);
		}

		#endregion

		/// <summary>
		/// Every child visit goes through here. Null children are skipped, so optional parts need
		/// no checks where they are called. The start is recorded before dispatch, which is why
		/// Visits for nodes that open with a fixed keyword only need to shift past it.
		/// </summary>
		private void CallAccept(Tree node)
		{
			if (node == null)
				return;
			RelativateTreeStart(node);
			node.Accept(this);
		}
		/// <summary>
		/// Colons are not children, so they are consumed by position between children. Each colon
		/// costs one column from wherever the cursor is, and no offset is stored for it.
		/// </summary>
		private void SerializeColonDelimitedList<T>(ColonDelimitedTreeCollection<T> list) where T : Tree
		{
			IEnumerator<Location> locationEn;
			bool stillHasLocations;
			// A null colon list means there are no separators, and only the children are walked.
			if (list.ColonLocations != null)
			{
				locationEn = list.ColonLocations.GetEnumerator();
				stillHasLocations = locationEn.MoveNext();
			}
			else
			{
				locationEn = null;
				stillHasLocations = false;
			}
			foreach (Tree child in list.Children)
			{
				// Every colon at or before the child's start is consumed before that child.
				// Example: with a colon stored at column 8 and the next child at column 10, the
				// colon step happens first, and the child's start is then measured from the
				// advanced cursor.
				while (stillHasLocations && locationEn.Current <= child.Span.Start)
				{
					ShiftCurrentLocation(1);
					stillHasLocations = locationEn.MoveNext();
				}
				CallAccept(child);
			}
			// Colons after the last child are still stepped over, so the cursor ends past them.
			while (stillHasLocations)
			{
				ShiftCurrentLocation(1);
				stillHasLocations = locationEn.MoveNext();
			}
		}
		/// <summary>
		/// After each child, the matching comma's absolute location in CommaLocations is replaced
		/// in place with its offset, so a list must be walked only once. A child with no matching
		/// comma simply skips the step, and extra comma entries are left as they were.
		/// </summary>
		private void SerializeCommaDelimitedList<T>(CommaDelimitedTreeCollection<T> list) where T : Tree
		{
			int i = 0;
			foreach (Tree child in list.Children)
			{
				CallAccept(child);
				if (list.CommaLocations != null && list.CommaLocations.Count > i)
				{
					list.CommaLocations[i] = GetDifference(list.CommaLocations[i], 1);
					++i;
				}
			}
		}
		/// <summary>
		/// Shared by Sub, Function and constructor declarations. The keyword width is chosen by
		/// node type: Sub 3, Function 8, Operator 3. The constructor case records no keyword, so
		/// the cursor goes straight to the name.
		/// </summary>
		private void VisitMethod(MethodDeclaration methodDeclaration)
		{
			CallAccept(methodDeclaration.Attributes);
			CallAccept(methodDeclaration.Modifiers);
			switch (methodDeclaration.Type)
			{
				case TreeType.SubDeclaration:
					((SignatureDeclaration)methodDeclaration).RelativeKeywordLocation = GetDifference(((SignatureDeclaration)methodDeclaration).KeywordLocation, 3); //of length 3
					break;
				case TreeType.FunctionDeclaration:
					((SignatureDeclaration)methodDeclaration).RelativeKeywordLocation = GetDifference(((SignatureDeclaration)methodDeclaration).KeywordLocation, 8); //of length 8
					break;
				case TreeType.ConstructorDeclaration:
					break;
				case TreeType.OperatorDeclaration:
					((SignatureDeclaration)methodDeclaration).RelativeKeywordLocation = GetDifference(((SignatureDeclaration)methodDeclaration).KeywordLocation, 3); //of length 3
					break;
			}

			CallAccept(((SignatureDeclaration)methodDeclaration).Name);
			CallAccept(((SignatureDeclaration)methodDeclaration).TypeParameters);
			CallAccept(((SignatureDeclaration)methodDeclaration).Parameters);
			if (((SignatureDeclaration)methodDeclaration).AsLocation.IsValid)
				((SignatureDeclaration)methodDeclaration).RelativeAsLocation = GetDifference(((SignatureDeclaration)methodDeclaration).AsLocation, 2); //of length 2
			CallAccept(((SignatureDeclaration)methodDeclaration).ResultTypeAttributes);
			CallAccept(((SignatureDeclaration)methodDeclaration).ResultType);
			// Implements and Handles lists are entered by hand: the list's start is recorded, its
			// keyword (10 or 7) is stepped, and the names are serialised. The list's own Visit
			// method is not run.
			if (methodDeclaration.ImplementsList != null)
			{
				methodDeclaration.ImplementsList.RelativeLocation = GetDifference(methodDeclaration.ImplementsList.Span.Start);
				ShiftCurrentLocation(10);//Implements
				SerializeCommaDelimitedList(methodDeclaration.ImplementsList);
			}
			if (methodDeclaration.HandlesList != null)
			{
				methodDeclaration.HandlesList.RelativeLocation = GetDifference(methodDeclaration.HandlesList.Span.Start);
				ShiftCurrentLocation(7); //"Handles"
				SerializeCommaDelimitedList(methodDeclaration.HandlesList);
			}
			AcceptComments(methodDeclaration);
			CallAccept(methodDeclaration.Statements);
			CallAccept(methodDeclaration.EndDeclaration);
		}
		/// <summary>
		/// The 7-column keyword comes first. An optional charset word follows, 7 columns for
		/// Unicode or 4 for Ansi and Auto, recorded only when its location is valid. Then Sub (3)
		/// or Function (8), the name, optional library and alias words (3 and 5) with their
		/// literals, the parameters, an optional "As", and the result.
		/// </summary>
		private void VisitExternalDeclaration(ExternalDeclaration externalDeclaration)
		{
			CallAccept(externalDeclaration.Attributes);
			CallAccept(externalDeclaration.Modifiers);
			((SignatureDeclaration)externalDeclaration).RelativeKeywordLocation = GetDifference(((SignatureDeclaration)externalDeclaration).KeywordLocation, 7); //of length 7
			if (externalDeclaration.CharsetLocation.IsValid)
			{
				switch (externalDeclaration.Charset)
				{
					case Charset.Unicode:
						externalDeclaration.RelativeCharsetLocation = GetDifference(externalDeclaration.CharsetLocation, 7);
						break;
					case Charset.Ansi:
						externalDeclaration.RelativeCharsetLocation = GetDifference(externalDeclaration.CharsetLocation, 4);
						break;
					case Charset.Auto:
						externalDeclaration.RelativeCharsetLocation = GetDifference(externalDeclaration.CharsetLocation, 4);
						break;
				}
			}
			switch (externalDeclaration.Type)
			{
				case TreeType.ExternalSubDeclaration:
					externalDeclaration.RelativeSubOrFunctionLocation = GetDifference(externalDeclaration.SubOrFunctionLocation, 3); //of length 3
					break;
				case TreeType.ExternalFunctionDeclaration:
					externalDeclaration.RelativeSubOrFunctionLocation = GetDifference(externalDeclaration.SubOrFunctionLocation, 8); //of length 8
					break;
			}
			CallAccept(((SignatureDeclaration)externalDeclaration).Name);
			if (externalDeclaration.LibLocation.IsValid)
				externalDeclaration.RelativeLibLocation = GetDifference(externalDeclaration.LibLocation, 3); //of length 3
			CallAccept(externalDeclaration.LibLiteral);
			if (externalDeclaration.AliasLocation.IsValid)
				externalDeclaration.RelativeAliasLocation = GetDifference(externalDeclaration.AliasLocation, 5); //of length 5
			CallAccept(externalDeclaration.AliasLiteral);
			CallAccept(((SignatureDeclaration)externalDeclaration).Parameters);
			if (((SignatureDeclaration)externalDeclaration).AsLocation.IsValid)
				((SignatureDeclaration)externalDeclaration).RelativeAsLocation = GetDifference(((SignatureDeclaration)externalDeclaration).AsLocation, 2);
			CallAccept(((SignatureDeclaration)externalDeclaration).ResultTypeAttributes);
			CallAccept(((SignatureDeclaration)externalDeclaration).ResultType);
			AcceptComments(externalDeclaration);
		}
		/// <summary>
		/// The keyword width depends on the node type: Class 5, Structure 9, Module 6, Interface 9.
		/// Other types record no keyword. The name, type parameters, comments, members and end
		/// follow.
		/// </summary>
		private void VisitGenericBlock(GenericBlockDeclaration genericBlockDeclaration)
		{
			CallAccept(genericBlockDeclaration.Attributes);
			CallAccept(genericBlockDeclaration.Modifiers);
			switch (genericBlockDeclaration.Type)
			{
				case TreeType.ClassDeclaration:
					genericBlockDeclaration.RelativeKeywordLocation = GetDifference(genericBlockDeclaration.KeywordLocation, 5); //of length 5
					break;
				case TreeType.StructureDeclaration:
					genericBlockDeclaration.RelativeKeywordLocation = GetDifference(genericBlockDeclaration.KeywordLocation, 9); //of length 9
					break;
				case TreeType.ModuleDeclaration:
					genericBlockDeclaration.RelativeKeywordLocation = GetDifference(genericBlockDeclaration.KeywordLocation, 6); //of length 6
					break;
				case TreeType.InterfaceDeclaration:
					genericBlockDeclaration.RelativeKeywordLocation = GetDifference(genericBlockDeclaration.KeywordLocation, 9); //of length 9
					break;
			}
			CallAccept(genericBlockDeclaration.Name);
			CallAccept(genericBlockDeclaration.TypeParameters);
			AcceptComments(genericBlockDeclaration);
			CallAccept(genericBlockDeclaration.Declarations);
			CallAccept(genericBlockDeclaration.EndDeclaration);
		}
		/// <summary>
		/// Walks a declaration's trailing comments in order, where a null list means none. Each
		/// comment gets its start through CallAccept before its width is stepped.
		/// </summary>
		private void AcceptComments(Declaration declaration)
		{
			if (declaration.Comments == null)
				return;
			foreach(Comment comment in declaration.Comments)
				this.CallAccept(comment);
		}
		/// <summary>
		/// The same walk for a statement's trailing comments.
		/// </summary>
		private void AcceptComments(Statement statement)
		{
			if (statement.Comments == null)
				return;
			foreach (Comment comment in statement.Comments)
				this.CallAccept(comment);
		}
		#region ISyntaxTreeVisitor Members


		void ISyntaxTreeVisitor.Visit(Attribute attribute)
		{
			// An Assembly target records its 8-column word and then the colon, and a Module target
			// records 6 columns and the colon. With None, the attribute name comes first.
			switch (attribute.AttributeType)
			{
				case AttributeTypes.Assembly:
					attribute.RelativeAttributeTypeLocation = GetDifference(attribute.AttributeTypeLocation, 8); //of length 8
					attribute.RelativeColonLocation = GetDifference(attribute.ColonLocation, 1); // :
					break;
				case AttributeTypes.None:
					break;
				case AttributeTypes.Module:
					attribute.RelativeAttributeTypeLocation = GetDifference(attribute.AttributeTypeLocation, 6); //of length 6
					attribute.RelativeColonLocation = GetDifference(attribute.ColonLocation, 1); // :
					break;
			}
			CallAccept(attribute.Name);
			CallAccept(attribute.Arguments);
		}
		void ISyntaxTreeVisitor.Visit(ArgumentCollection argumentCollection)
		{
			// The parentheses are stepped over only when the closing one is valid, around
			// comma-separated arguments.
			if (argumentCollection.RightParenthesisLocation.IsValid)
				ShiftCurrentLocation(1);
			SerializeCommaDelimitedList(argumentCollection);
			if (argumentCollection.RightParenthesisLocation.IsValid)
				argumentCollection.RelativeRightParenthesisLocation = this.GetDifference(argumentCollection.RightParenthesisLocation, 1);

		}
		void ISyntaxTreeVisitor.Visit(Argument argument)
		{
			// A named argument has its name, then ":=" (2) at its stored position, then the value.
			// A positional argument has only the value.
			CallAccept(argument.Name);
			if (argument.ColonEqualsLocation.IsValid)
				argument.RelativeColonEqualsLocation = this.GetDifference(argument.ColonEqualsLocation, 2); // :=
			CallAccept(argument.Expression);
		}
		/// <summary>
		/// An omitted argument has no tokens, so nothing moves.
		/// </summary>
		void ISyntaxTreeVisitor.Visit(EmptyArgument emptyArgument)
		{
		}
		#endregion


		/// <summary>
		/// Maps a block kind to the token whose table entry or enum name gives its width. None maps
		/// to LexicalError, and any unlisted kind maps to TokenType.None.
		/// </summary>
		private TokenType GetBlockTypeToken(BlockType blockType)
		{
			switch (blockType)
			{
				case BlockType.None: return TokenType.LexicalError;
				case BlockType.Do: return TokenType.Do;
				case BlockType.For: return TokenType.For;
				case BlockType.While: return TokenType.While;
				case BlockType.Select: return TokenType.Select;
				case BlockType.If: return TokenType.If;
				case BlockType.Try: return TokenType.Try;
				case BlockType.SyncLock: return TokenType.SyncLock;
				case BlockType.Using: return TokenType.Using;
				case BlockType.With: return TokenType.With;
				case BlockType.Sub: return TokenType.Sub;
				case BlockType.Function: return TokenType.Function;
				case BlockType.Operator: return TokenType.Operator;
				case BlockType.Event: return TokenType.Event;
				case BlockType.AddHandler: return TokenType.AddHandler;
				case BlockType.RemoveHandler: return TokenType.RemoveHandler;
				case BlockType.RaiseEvent: return TokenType.RaiseEvent;
				case BlockType.Get: return TokenType.Get;
				case BlockType.Set: return TokenType.Set;
				case BlockType.Property: return TokenType.Property;
				case BlockType.Class: return TokenType.Class;
				case BlockType.Structure: return TokenType.Structure;
				case BlockType.Module: return TokenType.Module;
				case BlockType.Interface: return TokenType.Interface;
				case BlockType.Enum: return TokenType.Enum;
				case BlockType.Region: return TokenType.Region;
				case BlockType.Namespace: return TokenType.Namespace;
				default: return TokenType.None;
			}
		}
		/// <summary>
		/// Maps a compound-assignment operator to its token. Add maps to LargerEqual, which
		/// GetTokenLength spells "+=". Any operator not listed throws, which stops the whole walk.
		/// </summary>
		private TokenType GetCompoundAssignmentOperatorToken(OperatorType compoundOperator)
		{
			switch (compoundOperator)
			{
				case OperatorType.Add: return TokenType.LargerEqual;
				case OperatorType.Concatenate: return TokenType.AmpersandEqual;
				case OperatorType.Divide: return TokenType.SlashEqual;
				case OperatorType.Multiply: return TokenType.AsteriskEqual;
				case OperatorType.IntegralDivide: return TokenType.BackslashEqual;
				case OperatorType.ShiftLeft: return TokenType.OpenAngleOpenAngleEqual;
				case OperatorType.ShiftRight: return TokenType.CloseAngleCloseAngleEqual;
				case OperatorType.Exponent: return TokenType.CaretEqual;
				case OperatorType.Subtract: return TokenType.MinusEqual;
				default: throw new System.Exception();
			}
		}
		/// <summary>
		/// None returns 0 before the table is touched. The table pairs the suffix strings in order
		/// with flag values starting at TypeCharacter.String, shifting left one bit each step, so
		/// the enum must be single-bit flags in that same order. A value missing from the table
		/// makes the dictionary indexer throw KeyNotFoundException. Example: a two-letter suffix
		/// gives 2.
		/// </summary>
		private int GetTypeCharacterLength(TypeCharacter typeCharacter)
		{
			if (typeCharacter == TypeCharacter.None)
				return 0;
			if (_typeCharacterTable == null)
			{
				_typeCharacterTable = new Dictionary<TypeCharacter, string>();
				string[] chars = new string[15] { "$", "%", "&", "S", "I", "L", "!", "#", "@", "F", "R", "D", "US", "UI", "UL" };
				TypeCharacter typeChar = TypeCharacter.String;
				for (int i = 0; i < chars.Length; i++)
				{
					_typeCharacterTable.Add(typeChar, chars[i]);
					typeChar = (TypeCharacter)((int)typeChar << 1);
				}
			}
			return _typeCharacterTable[typeCharacter].Length;
		}
		/// <summary>
		/// Punctuation and operators come from the table, for example Comma gives 1 and
		/// OpenAngleOpenAngleEqual gives 3. Keywords fall back to their enum name's length, so
		/// AndAlso gives 7.
		/// </summary>
		private int GetTokenLength(TokenType tokenType)
		{
			//if all tokens had toString() with length, we wouldn't need this method.
			if (_tokenTypeTable == null)
			{
				_tokenTypeTable = new Dictionary<TokenType, string>();
				_tokenTypeTable.Add(TokenType.OpenParenthesis, "(");
				_tokenTypeTable.Add(TokenType.CloseParenthesis, ")");
				_tokenTypeTable.Add(TokenType.OpenCurlyBrace, "{");
				_tokenTypeTable.Add(TokenType.CloseCurlyBrace, "}");
				_tokenTypeTable.Add(TokenType.Bang, "!");
				_tokenTypeTable.Add(TokenType.Hash, "#");
				_tokenTypeTable.Add(TokenType.Comma, ",");
				_tokenTypeTable.Add(TokenType.Dot, ".");
				_tokenTypeTable.Add(TokenType.Colon, ":");
				_tokenTypeTable.Add(TokenType.EndlabelToken, ":=");
				_tokenTypeTable.Add(TokenType.Ampersand, "&");
				_tokenTypeTable.Add(TokenType.AmpersandEqual, "&=");
				_tokenTypeTable.Add(TokenType.Asterisk, "*");
				_tokenTypeTable.Add(TokenType.AsteriskEqual, "*=");
				_tokenTypeTable.Add(TokenType.Plus, "+");
				_tokenTypeTable.Add(TokenType.LargerEqual, "+=");
				_tokenTypeTable.Add(TokenType.Minus, "-");
				_tokenTypeTable.Add(TokenType.MinusEqual, "-=");
				_tokenTypeTable.Add(TokenType.Slash, "/");
				_tokenTypeTable.Add(TokenType.SlashEqual, "/=");
				_tokenTypeTable.Add(TokenType.Backslash, "\\");
				_tokenTypeTable.Add(TokenType.BackslashEqual, "\\=");
				_tokenTypeTable.Add(TokenType.Caret, "^");
				_tokenTypeTable.Add(TokenType.CaretEqual, "^=");
				_tokenTypeTable.Add(TokenType.OpenAngle, "<");
				_tokenTypeTable.Add(TokenType.SmallerEqual, "<=");
				_tokenTypeTable.Add(TokenType.Equal, "=");
				_tokenTypeTable.Add(TokenType.NotEqual, "<>");
				_tokenTypeTable.Add(TokenType.CloseAngle, ">");
				_tokenTypeTable.Add(TokenType.CloseAngleEqual, ">=");
				_tokenTypeTable.Add(TokenType.OpenAngleOpenAngle, "<<");
				_tokenTypeTable.Add(TokenType.OpenAngleOpenAngleEqual, "<<=");
				_tokenTypeTable.Add(TokenType.CloseAngleCloseAngle, ">>");
				_tokenTypeTable.Add(TokenType.CloseAngleCloseAngleEqual, ">>=");
			}
			// The enum-name fallback is only right when a token's text has the same length as its
			// TokenType name.
			if (_tokenTypeTable.ContainsKey(tokenType))
				return _tokenTypeTable[tokenType].Length;
			return tokenType.ToString().Length;
		}
		/// <summary>
		/// Maps an expression operator to its token. Unary shares Plus with Add, and Negate shares
		/// Minus with Subtract. Any operator not listed becomes LexicalError, whose width then
		/// comes from its enum name.
		/// </summary>
		private TokenType GetOperatorToken(OperatorType type)
		{
			switch (type)
			{
				case OperatorType.Unary:
				case OperatorType.Add: return TokenType.Plus;
				case OperatorType.Negate:
				case OperatorType.Subtract:
					return TokenType.Minus;
				case OperatorType.Not: return TokenType.Not;
				case OperatorType.Multiply: return TokenType.Asterisk;
				case OperatorType.Divide: return TokenType.Slash;
				case OperatorType.IntegralDivide: return TokenType.Backslash;
				case OperatorType.Concatenate: return TokenType.Ampersand;
				case OperatorType.ShiftLeft: return TokenType.OpenAngleOpenAngle;
				case OperatorType.ShiftRight: return TokenType.CloseAngleCloseAngle;
				case OperatorType.Exponent: return TokenType.Caret;
				case OperatorType.Xor: return TokenType.Xor;
				case OperatorType.And: return TokenType.And;
				case OperatorType.AndAlso: return TokenType.AndAlso;
				case OperatorType.Mod: return TokenType.Mod;
				case OperatorType.Or: return TokenType.Or;
				case OperatorType.OrElse: return TokenType.OrElse;
				case OperatorType.Like: return TokenType.Like;
				case OperatorType.Is: return TokenType.Is;
				case OperatorType.IsNot: return TokenType.IsNot;
				case OperatorType.To: return TokenType.To;
				case OperatorType.Equality: return TokenType.Equal;
				case OperatorType.Inequality: return TokenType.NotEqual;
				case OperatorType.LessThan: return TokenType.OpenAngle;
				case OperatorType.LessThanOrEqual: return TokenType.SmallerEqual;
				case OperatorType.GreaterThan: return TokenType.CloseAngle;
				case OperatorType.GreaterThanOrEqual: return TokenType.CloseAngleEqual;
				default: return TokenType.LexicalError;
			}
		}
		/// <summary>
		/// Maps a cast's target type to its keyword token, whose enum name gives the width. Any
		/// type not listed falls back to CObj, 4 columns.
		/// </summary>
		private TokenType GetIntristicCastTokenFromIntristicType(IntrinsicType intrinsicType)
		{
			switch (intrinsicType)
			{
				case IntrinsicType.Boolean: return TokenType.CBool;
				case IntrinsicType.Byte: return TokenType.CByte;
				case IntrinsicType.Char: return TokenType.CChar;
				case IntrinsicType.Date: return TokenType.CDate;
				case IntrinsicType.Decimal: return TokenType.CDec;
				case IntrinsicType.Double: return TokenType.CDbl;
				case IntrinsicType.SByte: return TokenType.CSByte;
				case IntrinsicType.Integer: return TokenType.CInt;
				case IntrinsicType.Long: return TokenType.CLng;
				case IntrinsicType.Object: return TokenType.CObj;
				case IntrinsicType.ShortIntegral: return TokenType.CShort;
				case IntrinsicType.Single: return TokenType.CSng;
				case IntrinsicType.String: return TokenType.CStr;
				case IntrinsicType.UInteger: return TokenType.CUInt;
				case IntrinsicType.ULongIntegral: return TokenType.CULng;
				case IntrinsicType.UShortIntegral: return TokenType.CUShort;
				default: return TokenType.CObj;
			}
		}
	}
}
