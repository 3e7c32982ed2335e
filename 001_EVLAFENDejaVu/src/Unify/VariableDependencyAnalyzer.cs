/*
 * Walks parsed statements and sorts the local-variable and member references they touch into
 * assigned and retrieved lists. The walk has two stages. Statements are dispatched by kind, and
 * each expression they hold goes through the shared ExpressionTypeCache. The resolve result that
 * comes back is then walked with a flag that says whether a direct reference is a write. Only the
 * leaf handlers for local variables and member calls add entries. Every other handler builds a
 * fresh Dependancy and combines children into it, so the class holds no state besides the cache.
 */
using EVLAFEN.DejaVu.ResolveResults;
using EVLAFEN.DejaVu.Members;
using VBParser;
using EVLAFEN.DejaVu.Types;

namespace EVLAFEN.DejaVu.Unify
{
	public class VariableDependencyAnalyzer
	{
		#region Properties

		/// <summary>
		/// Every expression, call statement, declared type and variable name is resolved through
		/// this cache before it is sorted.
		/// </summary>
		public ExpressionTypeCache ExpressionTypeCache { get; private set; }

		#endregion

		#region Constructor(s)

		public VariableDependencyAnalyzer(ExpressionTypeCache expressionTypeCache)
		{
			ExpressionTypeCache = expressionTypeCache;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// A null collection yields an empty result. Otherwise each statement's result is appended
		/// in source order.
		/// </summary>
		private Dependancy GetDependanciesFromStatementCollection(StatementCollection collection, CodeFile codefile)
		{
			var dependancy = new Dependancy();

			if (collection == null)
			{
				return dependancy;
			}

			foreach (var statement in collection)
			{
				dependancy.Combine(GetDependanciesFrom(statement, codefile));
			}
			
			return dependancy;
		}

		/// <summary>
		/// Public entry point for one statement. It tests the statement kind and sends it to the
		/// matching handler. Kinds not listed here, along with any bodies nested inside them,
		/// contribute nothing and return an empty Dependancy.
		/// </summary>
		public Dependancy GetDependanciesFrom(Statement statement, CodeFile codefile)
		{
			if (statement is AssignmentStatement)
			{
				return GetDependanciesFromAssignmentStatements(statement as AssignmentStatement, codefile);
			}
			if (statement is CallStatement)
			{
				return GetDependanciesFromCallStatement(statement as CallStatement, codefile);
			}
			if (statement is WhileBlockStatement)
			{
				return GetDependanciesFromWhileStatement(statement as WhileBlockStatement, codefile);
			}
			if (statement is LocalDeclarationStatement)
			{
				return GetDependanciesFromLocalDeclarationStatement(statement as LocalDeclarationStatement, codefile);
			}
			if (statement is IfBlockStatement)
			{
				return GetDependanciesFromIfBlockStatement(statement as IfBlockStatement, codefile);
			}
			if (statement is ElseBlockStatement)
			{
				return GetDependanciesFromElseBlockStatement(statement as ElseBlockStatement, codefile);
			}
			if (statement is ElseIfBlockStatement)
			{
				return GetDependanciesFromElseIfBlockStatement(statement as ElseIfBlockStatement, codefile);
			}
			if (statement is ElseIfStatement)
			{
				return GetDependanciesFromElseIfStatement(statement as ElseIfStatement, codefile);
			}
			if (statement is ForEachBlockStatement)
			{
				return GetDependanciesFromForEachBlockStatement(statement as ForEachBlockStatement, codefile);
			}
			if (statement is ForBlockStatement)
			{
				return GetDependanciesFromForBlockStatement(statement as ForBlockStatement, codefile);
			}
			if (statement is CompoundAssignmentStatement)
			{
				return GetDependanciesFromCompoundAssignmentStatement(statement as CompoundAssignmentStatement, codefile);
			}
			if (statement is DoBlockStatement)
			{
				return GetDependanciesFromDoBlock(statement as DoBlockStatement, codefile);
			}
			if (statement is ReturnStatement)
			{
				return GetDependanciesFromReturnStatement(statement as ReturnStatement, codefile);
			}

			return new Dependancy();
		}

		/// <summary>
		/// The returned expression is only read.
		/// </summary>
		private Dependancy GetDependanciesFromReturnStatement(ReturnStatement statement, CodeFile codefile)
		{
			return GetDependanciesFromExpression(statement.Expression, codefile, false);
		}

		/// <summary>
		/// The loop condition is read first, and then the body is walked.
		/// </summary>
		private Dependancy GetDependanciesFromDoBlock(DoBlockStatement statement, CodeFile codefile)
		{
			var dependancy = new Dependancy();
			dependancy.Combine(GetDependanciesFromExpression(statement.Expression, codefile, false));
			dependancy.Combine(GetDependanciesFromStatementCollection(statement.Statements, codefile));
			return dependancy;
		}

		/// <summary>
		/// Both sides count as reads, and the target is also written, so it is recorded as both
		/// retrieved and assigned.
		/// </summary>
		private Dependancy GetDependanciesFromCompoundAssignmentStatement(CompoundAssignmentStatement statement, CodeFile codefile)
		{
			// Worked example: with x and y resolving to local variables, `x += y` gives Retrieved
			// [x, y] and Assigned [x]. The target's read entry comes before the source's.
			var dependancy = new Dependancy();
			dependancy.Combine(GetDependanciesFromExpression(statement.TargetExpression, codefile, false));
			dependancy.Combine(GetDependanciesFromExpression(statement.TargetExpression, codefile, true));
			dependancy.Combine(GetDependanciesFromExpression(statement.SourceExpression, codefile, false));
			return dependancy;
		}

		/// <summary>
		/// The bounds and step are read. The control variable is recorded only as a write, not as a
		/// read. The step is skipped when absent.
		/// </summary>
		private Dependancy GetDependanciesFromForBlockStatement(ForBlockStatement statement, CodeFile codefile)
		{
			var dependancy = new Dependancy();
			dependancy.Combine(GetDependanciesFromExpression(statement.LowerBoundExpression, codefile, false));
			dependancy.Combine(GetDependanciesFromExpression(statement.UpperBoundExpression, codefile, false));
			if (statement.StepExpression != null)
			{
				dependancy.Combine(GetDependanciesFromExpression(statement.StepExpression, codefile, false));
			}
			dependancy.Combine(GetDependanciesFromExpression(statement.ControlExpression, codefile, true));
			dependancy.Combine(GetDependanciesFromStatementCollection(statement.Statements, codefile));
			return dependancy;
		}

		/// <summary>
		/// The collection is read, the control variable is written, and then the body is walked.
		/// </summary>
		private Dependancy GetDependanciesFromForEachBlockStatement(ForEachBlockStatement statement, CodeFile codefile)
		{
			var dependancy = new Dependancy();
			dependancy.Combine(GetDependanciesFromExpression(statement.CollectionExpression, codefile, false));
			dependancy.Combine(GetDependanciesFromExpression(statement.ControlExpression, codefile, true));
			dependancy.Combine(GetDependanciesFromStatementCollection(statement.Statements, codefile));
			return dependancy;
		}

		/// <summary>
		/// The condition is read first, then the body. The ElseIf blocks are held as a statement
		/// collection, so each one goes back through the dispatcher to its own handler. The Else
		/// block goes through the dispatcher as well.
		/// </summary>
		private Dependancy GetDependanciesFromIfBlockStatement(IfBlockStatement statement, CodeFile codefile)
		{
			var dependancy = new Dependancy();
			dependancy.Combine(GetDependanciesFromExpression(statement.Expression, codefile, false));
			dependancy.Combine(GetDependanciesFromStatementCollection(statement.Statements, codefile));
			if (statement.ElseIfBlockStatements != null)
			{
				dependancy.Combine(GetDependanciesFromStatementCollection(statement.ElseIfBlockStatements, codefile));
			}
			if (statement.ElseBlockStatement != null)
			{
				dependancy.Combine(GetDependanciesFrom(statement.ElseBlockStatement, codefile));
			}
			return dependancy;
		}

		private Dependancy GetDependanciesFromElseBlockStatement(ElseBlockStatement statement, CodeFile codefile)
		{
			var dependancy = new Dependancy();
			dependancy.Combine(GetDependanciesFromStatementCollection(statement.Statements, codefile));
			return dependancy;
		}

		/// <summary>
		/// The ElseIf condition comes first, through the ElseIfStatement handler, and then the
		/// block's body.
		/// </summary>
		private Dependancy GetDependanciesFromElseIfBlockStatement(ElseIfBlockStatement statement, CodeFile codefile)
		{
			var dependancy = new Dependancy();
			dependancy.Combine(GetDependanciesFrom(statement.ElseIfStatement, codefile));
			dependancy.Combine(GetDependanciesFromStatementCollection(statement.Statements, codefile));
			return dependancy;
		}

		private Dependancy GetDependanciesFromElseIfStatement(ElseIfStatement statement, CodeFile codefile)
		{
			return GetDependanciesFromExpression(statement.Expression, codefile, false);
		}

		private Dependancy GetDependanciesFromLocalDeclarationStatement(LocalDeclarationStatement statement, CodeFile codefile)
		{
			return GetDependanciesFromVariableDeclaratorCollection(statement.VariableDeclarators, codefile);
		}

		/// <summary>
		/// Each declarator is combined in order. The collection is enumerated directly, so it must
		/// not be null.
		/// </summary>
		private Dependancy GetDependanciesFromVariableDeclaratorCollection(VariableDeclaratorCollection statement, CodeFile codefile)
		{
			var dependancy = new Dependancy();

			foreach (var variableDeclarator in statement)
			{
				dependancy.Combine(GetDependanciesFromVariableDeclarator(variableDeclarator, codefile));
			}

			return dependancy;
		}

		/// <summary>
		/// Order of entries: the initializer and arguments are read, then the declared type's
		/// result goes through with the write flag, and then the declared names are written.
		/// Example: declaring x initialized from local y gives Retrieved [y], Assigned [x].
		/// </summary>
		private Dependancy GetDependanciesFromVariableDeclarator(VariableDeclarator statement, CodeFile codefile)
		{
			var dependancy = new Dependancy();
			var resolvedResult = this.ExpressionTypeCache.ResolveType(statement.VariableType, codefile);
			// The initializer expression is only read, so variables it reads land in the retrieved
			// list.
			dependancy.Combine(GetDependanciesFromInitializer(statement.Initializer, codefile));
			dependancy.Combine(GetDependanciesFromArgumentCollection(statement.Arguments, codefile));
			// The type's result adds entries only if it resolves to one of the kinds that record
			// references.
			dependancy.Combine(GetDependanciesFrom(resolvedResult, codefile, true));
			dependancy.Combine(GetDependanciesFromNameCollection(statement.VariableNames, codefile));
			return dependancy;
		}

		private Dependancy GetDependanciesFromArgumentCollection(ArgumentCollection statement, CodeFile codefile)
		{
			var dependancy = new Dependancy();

			if (statement == null)
			{
				return dependancy;
			}

			foreach (var argument in statement)
			{
				dependancy.Combine(GetDependanciesFromArgument(argument, codefile));
			}
			
			return dependancy;
		}

		/// <summary>
		/// An EmptyArgument contributes nothing. Any other argument is cast to Argument and its
		/// expression is resolved as a read.
		/// </summary>
		private Dependancy GetDependanciesFromArgument(ArgumentBase statement, CodeFile codefile)
		{
			if (statement is EmptyArgument)
			{
				return new Dependancy();
			}
			var argument = statement as Argument;
			var resolvedResult = this.ExpressionTypeCache.ResolveType(argument.Expression, codefile);
			return GetDependanciesFrom(resolvedResult, codefile, false);
		}

		/// <summary>
		/// The name collection has no null check, so it must be present.
		/// </summary>
		private Dependancy GetDependanciesFromNameCollection(VariableNameCollection statement, CodeFile codefile)
		{
			var dependancy = new Dependancy();

			foreach (var variableName in statement)
			{
				dependancy.Combine(GetDependanciesFromVariableName(variableName, codefile));
			}

			return dependancy;
		}

		/// <summary>
		/// Declaring a name counts as assigning it, so its resolved reference goes to the write
		/// list.
		/// </summary>
		private Dependancy GetDependanciesFromVariableName(VariableName statement, CodeFile codefile)
		{
			var resolvedResult = this.ExpressionTypeCache.ResolveType(statement.Name, codefile);
			return GetDependanciesFrom(resolvedResult, codefile, true);
		}

		/// <summary>
		/// Only expression initializers are inspected. Every other initializer kind yields an empty
		/// result.
		/// </summary>
		private Dependancy GetDependanciesFromInitializer(Initializer statement, CodeFile codefile)
		{
			if (statement is ExpressionInitializer)
			{
				return GetDependanciesFromExpressionInitializer(statement, codefile);
			}
			return new Dependancy();
		}

		private Dependancy GetDependanciesFromExpressionInitializer(Initializer statement, CodeFile codefile)
		{
			var expressionInitializer = statement as ExpressionInitializer;
			var resolvedResult = this.ExpressionTypeCache.ResolveType(expressionInitializer.Expression, codefile);
			return GetDependanciesFrom(resolvedResult, codefile, false);
		}

		private Dependancy GetDependanciesFromWhileStatement(WhileBlockStatement statement, CodeFile codefile)
		{
			var dependancy = new Dependancy();
			dependancy.Combine(GetDependanciesFromExpression(statement.Expression, codefile, false));
			dependancy.Combine(GetDependanciesFromStatementCollection(statement.Statements, codefile));
			return dependancy;
		}

		/// <summary>
		/// Bridge from syntax to resolve results. The flag passes down unchanged and picks the list
		/// at the leaves.
		/// </summary>
		private Dependancy GetDependanciesFromExpression(Expression statement, CodeFile codefile, bool directIsWrite)
		{
			var expressionResult = this.ExpressionTypeCache.ResolveType(statement, codefile);
			return GetDependanciesFrom(expressionResult, codefile, directIsWrite);
		}

		/// <summary>
		/// The whole call statement is resolved at once and walked as a read. A member call
		/// recorded this way lands in Retrieved together with its qualifier and arguments.
		/// </summary>
		private Dependancy GetDependanciesFromCallStatement(CallStatement statement, CodeFile codefile)
		{
			var expressionResult = this.ExpressionTypeCache.ResolveType(statement, codefile);
			return GetDependanciesFrom(expressionResult, codefile, false);
		}

		/// <summary>
		/// The source is collected before the target. Example: `x = x + 1` with x local gives
		/// Retrieved [x] and Assigned [x].
		/// </summary>
		private Dependancy GetDependanciesFromAssignmentStatements(AssignmentStatement statement, CodeFile codefile)
		{
			var dependancy = new Dependancy();

			dependancy.Combine(GetDependanciesFromExpression(statement.SourceExpression, codefile, false));
			dependancy.Combine(GetDependanciesFromExpression(statement.TargetExpression, codefile, true));

			return dependancy;
		}

		/// <summary>
		/// Second public entry point, for resolve results. Wrapper and operator results recurse,
		/// and literals, type references, enumeration members and instance results stop with
		/// nothing. Only local-variable and member-call results create entries. Unlisted kinds
		/// return empty.
		/// </summary>
		public Dependancy GetDependanciesFrom(ResolveResult statement, CodeFile codefile, bool directlyIsWrite)
		{
			if (statement is LocalVariableReferenceResult)
			{
				return GetDependanciesFromLocalVariableReferenceResult(statement as LocalVariableReferenceResult, codefile, directlyIsWrite);
			}
			if (statement is MemberCallResult)
			{
				return GetDependanciesFromMember(statement as MemberCallResult, codefile, directlyIsWrite);
			}
			if (statement is InstanceTypeResult)
			{
				return GetDependanciesFromInstanceType(statement as InstanceTypeResult, codefile, directlyIsWrite);
			}
			if (statement is LiteralTypeResult)
			{
				return GetDependanciesFromLiteralType(statement as LiteralTypeResult, codefile, directlyIsWrite);
			}
			if (statement is TypeReferenceResult)
			{
				return GetDependanciesFromTypeReference(statement as TypeReferenceResult, codefile, directlyIsWrite);
			}
			if (statement is BuildInBinaryOperatorResult)
			{
				return GetDependanciesFromBuildInBinaryOperator(statement as BuildInBinaryOperatorResult, codefile, directlyIsWrite);
			}
			if (statement is ArrayIndexResult)
			{
				return GetDependanciesFromArrayIndexResult(statement as ArrayIndexResult, codefile, directlyIsWrite);
			}
			if (statement is BuildInUnaryOperatorResult)
			{
				return GetDependanciesFromBuildInUnaryOperatorResult(statement as BuildInUnaryOperatorResult, codefile, directlyIsWrite);
			}
			if (statement is EnumerationMemberResult)
			{
				return GetDependanciesFromEnumerationMemberResult(statement as EnumerationMemberResult, codefile, directlyIsWrite);
			}
			if (statement is ImplicitInstanceTypeResult)
			{
				return GetDependanciesFromImplicitInstanceTypeResult(statement as ImplicitInstanceTypeResult, codefile, directlyIsWrite);
			}
			if (statement is NewInstanceTypeResult)
			{
				return GetDependanciesFromNewInstanceTypeResult(statement as NewInstanceTypeResult, codefile, directlyIsWrite);
			}
			if (statement is UserDefinedBinaryOperatorResult)
			{
				return GetDependanciesFromUserDefinedBinaryOperator(statement as UserDefinedBinaryOperatorResult, codefile, directlyIsWrite);
			}
			if (statement is UserDefinedUnaryOperatorResult)
			{
				return GetDependanciesFromUserDefinedUnaryOperatorResult(statement as UserDefinedUnaryOperatorResult, codefile, directlyIsWrite);
			}
			if (statement is ArgumentResult)
			{
				return GetDependanciesFromArgumentResult(statement as ArgumentResult, codefile, directlyIsWrite);
			}
			if (statement is ParentheticalExpressionResult)
			{
				return GetDependanciesFromParentheticalExpressionResult(statement as ParentheticalExpressionResult, codefile, directlyIsWrite);
			}

			return new Dependancy();
		}

		/// <summary>
		/// Parentheses are transparent, and the operand keeps the caller's flag.
		/// </summary>
		private Dependancy GetDependanciesFromParentheticalExpressionResult(ParentheticalExpressionResult statement, CodeFile codefile, bool directlyIsWrite)
		{
			return GetDependanciesFrom(statement.OperandResult, codefile, directlyIsWrite);
		}

		/// <summary>
		/// Argument wrappers pass the flag through to the inner expression result.
		/// </summary>
		private Dependancy GetDependanciesFromArgumentResult(ArgumentResult statement, CodeFile codefile, bool directlyIsWrite)
		{
			return GetDependanciesFrom(statement.ExpressionResult, codefile, directlyIsWrite);
		}

		private Dependancy GetDependanciesFromUserDefinedUnaryOperatorResult(UserDefinedUnaryOperatorResult statement, CodeFile codefile, bool directlyIsWrite)
		{
			return GetDependanciesFrom(statement.Operand, codefile, directlyIsWrite);
		}

		/// <summary>
		/// Both operands inherit the flag, the same as for built-in operators.
		/// </summary>
		private Dependancy GetDependanciesFromUserDefinedBinaryOperator(UserDefinedBinaryOperatorResult statement, CodeFile codefile, bool directlyIsWrite)
		{
			var dependancy = new Dependancy();

			dependancy.Combine(GetDependanciesFrom(statement.LeftOperand, codefile, directlyIsWrite));
			dependancy.Combine(GetDependanciesFrom(statement.RightOperand, codefile, directlyIsWrite));

			return dependancy;
		}

		/// <summary>
		/// Forwards to the instance type's result with the same flag.
		/// </summary>
		private Dependancy GetDependanciesFromNewInstanceTypeResult(NewInstanceTypeResult statement, CodeFile codefile, bool directlyIsWrite)
		{
			return GetDependanciesFrom(statement.InstanceType, codefile, directlyIsWrite);
		}

		private Dependancy GetDependanciesFromImplicitInstanceTypeResult(ImplicitInstanceTypeResult statement, CodeFile codefile, bool directlyIsWrite)
		{
			return new Dependancy();
		}

		/// <summary>
		/// The whole result object is stored, so consumers can reach its Variable and Type.
		/// </summary>
		private Dependancy GetDependanciesFromLocalVariableReferenceResult(LocalVariableReferenceResult statement, CodeFile codefile, bool directlyIsWrite)
		{
			var dependancy = new Dependancy();
			if (directlyIsWrite)
			{
				dependancy.AssignedMembers.Add(statement);
			}
			else
			{
				dependancy.RetrievedMembers.Add(statement);
			}
			return dependancy;
		}

		private Dependancy GetDependanciesFromBuildInUnaryOperatorResult(BuildInUnaryOperatorResult statement, CodeFile codefile, bool directlyIsWrite)
		{
			
			// The operand keeps the flag the caller gave.
			return GetDependanciesFrom(statement.Operand, codefile, directlyIsWrite);
		}

		private Dependancy GetDependanciesFromEnumerationMemberResult(EnumerationMemberResult statement, CodeFile codefile, bool directlyIsWrite)
		{
			return new Dependancy();
		}

		/// <summary>
		/// The qualifier inherits the flag, and the index arguments are always read. Example: if a
		/// write target resolves here with local arr as qualifier and local i as argument, then arr
		/// goes to Assigned and i to Retrieved.
		/// </summary>
		private Dependancy GetDependanciesFromArrayIndexResult(ArrayIndexResult statement, CodeFile codefile, bool directlyIsWrite)
		{
			var dependancy = new Dependancy();

			dependancy.Combine(GetDependanciesFrom(statement.Qualifier, codefile, directlyIsWrite));
			foreach (var argument in statement.Arguments)
			{
				dependancy.Combine(GetDependanciesFrom(argument.ResolveResult, codefile, false));
			}

			return dependancy;
		}

		/// <summary>
		/// The member itself is recorded according to the flag. Its qualifier and arguments are
		/// always read. Example: with p resolving to a local variable and the target p.Count
		/// written, Count goes to Assigned and p to Retrieved.
		/// </summary>
		private Dependancy GetDependanciesFromMember(MemberCallResult statement, CodeFile codefile, bool directlyIsWrite)
		{
			var dependancy = new Dependancy();

			if (directlyIsWrite)
			{
				dependancy.AssignedMembers.Add(statement);
			}
			else
			{
				dependancy.RetrievedMembers.Add(statement);
			}

			dependancy.Combine(GetDependanciesFrom(statement.Qualifier, codefile, false));
			// With no argument list, the walk stops after the qualifier.
			if (statement.Arguments == null)
			{
				return dependancy;
			}
			foreach (var argument in statement.Arguments)
			{
				dependancy.Combine(GetDependanciesFrom(argument.ResolveResult, codefile, false));
			}

			return dependancy;
		}

		/// <summary>
		/// Instance, literal and type-reference results name no variable, so they add nothing.
		/// </summary>
		private Dependancy GetDependanciesFromInstanceType(InstanceTypeResult statement, CodeFile codefile, bool directlyIsWrite)
		{
			return new Dependancy();
		}

		private Dependancy GetDependanciesFromLiteralType(LiteralTypeResult statement, CodeFile codefile, bool directlyIsWrite)
		{
			return new Dependancy();
		}

		private Dependancy GetDependanciesFromTypeReference(TypeReferenceResult statement, CodeFile codefile, bool directlyIsWrite)
		{
			return new Dependancy();
		}

		/// <summary>
		/// Both operands inherit the caller's flag. When read, `a + b` with both local gives
		/// Retrieved [a, b].
		/// </summary>
		private Dependancy GetDependanciesFromBuildInBinaryOperator(BuildInBinaryOperatorResult statement, CodeFile codefile, bool directlyIsWrite)
		{
			var dependancy = new Dependancy();
			dependancy.Combine(GetDependanciesFrom(statement.LeftOperand, codefile, directlyIsWrite));
			dependancy.Combine(GetDependanciesFrom(statement.RightOperand, codefile, directlyIsWrite));
			return dependancy;
		}

		#endregion
	}
}
