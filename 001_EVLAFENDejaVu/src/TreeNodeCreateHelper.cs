/*
 * Builds new VBParser syntax nodes to stand in for parts of an existing tree, copying relative
 * locations, spans and comments from the node being replaced so that only the supplied children
 * differ. Argument lists arrive as MatchResult lists: each ExtractedTree goes through ToArgument
 * and is gathered by GetNewArgumentCollection, which both the call statement and the call-or-index
 * builders share. Name extraction follows SimpleNameExpression, QualifiedExpression and
 * CallOrIndexExpression nodes down to a SimpleName. The class holds no state, and node kinds it
 * does not handle end in a plain Exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VBParser;

namespace EVLAFEN.DejaVu
{
    public static class TreeNodeCreateHelper
    {
        #region These are methods to create new VBParser nodes.

        public static VBParser.AssignmentStatement GetNewAssignmentStatement(
            Expression target, Expression source,
            VBParser.AssignmentStatement originalAssignmentStatment)
        {
            // A null target or source gives null instead of a node, so callers must check the
            // result; the original statement is only read after this check and must not be null.
            if (target == null || source == null)
            {
                return null;
            }

            // The new statement gets an empty location, an empty span and an empty comment list;
            // only the relative locations of the statement and its operator come from the
            // original.
            AssignmentStatement assignmentStatement = new AssignmentStatement(
                target, new Location(), source, new Span(),
                new List<Comment>());
            assignmentStatement.RelativeLocation = originalAssignmentStatment.RelativeLocation;
            assignmentStatement.RelativeOperatorLocation = originalAssignmentStatment.RelativeOperatorLocation;

            return assignmentStatement;
        }

        public static WhileBlockStatement GetNewWhileBlockStatement(
            Expression expressionReplacement, StatementCollection statementsReplacement,
            VBParser.WhileBlockStatement originalWhileBlockStatement)
        {
            // Condition and body come from the caller and the span from the original, while the
            // End statement and comment list are rebuilt as new objects through the helpers below.
            WhileBlockStatement whileBlockStatement = new WhileBlockStatement(
                expressionReplacement, statementsReplacement,
                GetNewEndBlockStatement(originalWhileBlockStatement.EndStatement),
                originalWhileBlockStatement.Span,
                GetNewComments(originalWhileBlockStatement.Comments));
            whileBlockStatement.RelativeLocation = originalWhileBlockStatement.RelativeLocation;

            return whileBlockStatement;
        }

        public static EndBlockStatement GetNewEndBlockStatement(VBParser.EndBlockStatement originalEndBlockStatement)
        {
            BlockType endType = originalEndBlockStatement.EndType;
            Location endArgumentLocation = originalEndBlockStatement.EndArgumentLocation;
            // Only the end type and the end argument locations are kept; the span is empty and the
            // last constructor argument is passed as null.
            EndBlockStatement endBlockStatement = new EndBlockStatement(endType, endArgumentLocation, new Span(), null);

            endBlockStatement.RelativeEndArgumentLocation = originalEndBlockStatement.RelativeEndArgumentLocation;
            endBlockStatement.RelativeLocation = originalEndBlockStatement.RelativeLocation;

            return endBlockStatement;
        }

        public static SimpleName GetNewSimpleName(VBParser.CallStatement statement)
        {
            return GetNewSimpleName(statement.TargetExpression);
        }

        /// <summary>
        /// Descends until a SimpleName is found: for a.b.c the qualified expression's Name (c) is
        /// taken, and for Foo(x) the search goes into the target Foo first. Any other expression
        /// kind, including null, falls through to the plain Exception.
        /// </summary>
        public static SimpleName GetNewSimpleName(VBParser.Expression expression)
        {
            if (expression is SimpleNameExpression)
            {
                return GetNewSimpleName((expression as SimpleNameExpression).Name);
            }
            else if (expression as QualifiedExpression != null)
            {
                return GetNewSimpleName((expression as QualifiedExpression).Name);
            }
            else if (expression as CallOrIndexExpression != null)
            {
                return GetNewSimpleName((expression as CallOrIndexExpression).TargetExpression);
            }

            throw new Exception();
        }

        public static SimpleName GetNewSimpleName(VBParser.SimpleName originalSimpleName)
        {
            // Copies the text, type character, escaped flag and span into a new node, then the
            // relative location, so the result is a separate SimpleName.
            SimpleName newSimpleName = new SimpleName(originalSimpleName.Name,
                originalSimpleName.TypeCharacter, originalSimpleName.Escaped,
                originalSimpleName.Span);
            newSimpleName.RelativeLocation = originalSimpleName.RelativeLocation;

            return newSimpleName;
        }

        public static Expression GetNewNewInstanceExpression(VBParser.Expression expression,
            List<MatchResult> arguments)
        {
            // Only NewExpression is handled; its type target node is reused as is, while the
            // arguments are rebuilt from the match results and the span is left empty.
            if (expression as NewExpression != null)
            {
                TypeName target = (expression as NewExpression).Target;
                ArgumentCollection argumentCollection = GetNewArgumentCollection(arguments);

                NewExpression newExpression = new NewExpression(target, argumentCollection, new Span());
                newExpression.RelativeLocation = expression.RelativeLocation;

                return newExpression;
            }
            throw new Exception();
        }

        public static CallStatement GetNewCallStatement(Expression replacementTargetExpression,
            List<MatchResult> arguments, VBParser.CallStatement originalStatement)
        {
            // Keeps the original call-keyword location, span and relative locations and clones its
            // comments; only the target and the arguments built from the match results are new.
            CallStatement callStatement = new CallStatement(originalStatement.CallLocation,
                replacementTargetExpression, GetNewArgumentCollection(arguments),
                originalStatement.Span, GetNewComments(originalStatement.Comments));
            callStatement.RelativeLocation = originalStatement.RelativeLocation;
            callStatement.RelativeCallLocation = originalStatement.RelativeCallLocation;

            return callStatement;
        }

        public static CallOrIndexExpression GetNewCallOrIndexExpression(Expression expression, List<MatchResult> arguments)
        {
            // Uses an empty span and sets no relative location, unlike the overload that takes the
            // original CallOrIndexExpression.
            return new CallOrIndexExpression(expression, GetNewArgumentCollection(arguments), new Span());
        }

        public static List<Comment> GetNewComments(IList<Comment> comments)
        {
            // Null stays null; otherwise each comment is copied with the same text, REM flag and
            // span into a new list, so later edits to that list leave the original's comments
            // alone.
            if (comments == null)
            {
                return null;
            }

            return comments.Select(c => new Comment(c.Comment, c.IsREM, c.Span)).ToList();
        }

        public static ArgumentCollection GetNewArgumentCollection(List<MatchResult> arguments)
        {
            // Null gives an empty collection with default locations; an empty list instead takes
            // the path below and gives zero arguments, zero commas and the fixed parenthesis
            // location.
            if (arguments == null)
            {
                return new ArgumentCollection(new List<ArgumentBase>(), new List<Location>(),
                    new Location(), new Span());
            }

            // Each match result's ExtractedTree becomes one argument, and the comma list holds one
            // entry per gap: three arguments give three argument nodes and two comma locations.
            List<ArgumentBase> newArguments = arguments.Select(a => ToArgument(a.ExtractedTree)).ToList();
            List<Location> commaLocations = GenerateCommaLocationList(arguments);

            ArgumentCollection argumentCollection = new ArgumentCollection(newArguments,
                commaLocations, new Location(1, 1, 1), new Span());
            argumentCollection.RelativeLocation = new Location(0, 0, 0);

            return argumentCollection;
        }

        public static List<Location> GenerateCommaLocationList(List<MatchResult> arguments)
        {
            // Both null and empty give an empty list; for an empty list this also keeps
            // Enumerable.Range from getting a count of -1, which would throw.
            if (arguments == null || arguments.Count == 0)
            {
                return new List<Location>();
            }

            // Count - 1 default locations, one per gap between arguments: four arguments give
            // three entries.
            return Enumerable.Range(0, arguments.Count - 1).Select(l => new Location()).ToList();
        }

        public static ArgumentBase ToArgument(Tree tree)
        {
            // A bare Expression is used directly, and an Argument is unwrapped to its Expression,
            // so an argument name is not carried into the new node; anything else, or null,
            // becomes an EmptyArgument.
            Expression expression = tree as Expression;
            if (tree is Argument)
            {
                expression = (tree as Argument).Expression;
            }
            if (expression == null)
            {
                return new EmptyArgument(new Span());
            }
            else
            {
                return new Argument(null, new Location(), expression, new Span());
            }
        }

        public static SimpleNameExpression GetNewSimpleNameExpression(VBParser.SimpleName simpleName)
        {
            // Wraps the given SimpleName instance itself rather than a copy and takes its span and
            // relative location.
            SimpleNameExpression simpleNameExpression = new SimpleNameExpression(simpleName, simpleName.Span);
            simpleNameExpression.RelativeLocation = simpleName.RelativeLocation;

            return simpleNameExpression;
        }

        public static SimpleName GetNewSimpleName(string name)
        {
            // No type character, not escaped, an empty span and no relative location set.
            return new SimpleName(name, TypeCharacter.None, false, new Span());
        }

        public static QualifiedExpression GetNewQualifiedExpression(Expression qualifier, SimpleName name)
        {
            // Changes the passed name's relative location in place, so any other tree that still
            // holds this name sees the reset too.
            name.RelativeLocation = new Location();
            return new QualifiedExpression(qualifier, new Location(), name, new Span());
        }

        public static CallOrIndexExpression GetNewCallOrIndexExpression(Expression targetExpression,
            List<ArgumentBase> arguments, CallOrIndexExpression originalCallOrIndexExpression)
        {
            // Unlike the MatchResult overload, this keeps the original span, relative location,
            // comma locations and parenthesis locations, and swaps in only the target and the
            // given argument list.
            CallOrIndexExpression callOrIndexExpression = new CallOrIndexExpression(targetExpression,
            GetNewArgumentCollection(arguments, originalCallOrIndexExpression.Arguments),
            originalCallOrIndexExpression.Span);
            callOrIndexExpression.RelativeLocation = originalCallOrIndexExpression.RelativeLocation;

            return callOrIndexExpression;
        }

        public static ArgumentCollection GetNewArgumentCollection(List<ArgumentBase> arguments,
            ArgumentCollection originalArgumentCollection)
        {
            // The original comma locations are reused as they are, whatever the number of new
            // arguments.
            ArgumentCollection argumentCollection = new ArgumentCollection(arguments,
                originalArgumentCollection.CommaLocations, originalArgumentCollection.RightParenthesisLocation,
            originalArgumentCollection.Span);
            argumentCollection.RelativeLocation = originalArgumentCollection.RelativeLocation;
            argumentCollection.RelativeRightParenthesisLocation = originalArgumentCollection.RelativeRightParenthesisLocation;

            return argumentCollection;
        }

        public static SimpleName GetNewVariableNode(string variableName, Location relativeLocation)
        {
            // Same as the string-only name builder, but the relative location comes from the
            // caller.
            SimpleName statementVariableName = new SimpleName(variableName, TypeCharacter.None,
                false, new Span());
            statementVariableName.RelativeLocation = relativeLocation;

            return statementVariableName;
        }

        public static Tree GetNewBinaryOperatorExpressionNode(Expression leftOperand, Expression rightOperand,
            Tree originalExpression)
        {
            // Chooses by the node being replaced: a binary expression is rebuilt with the new
            // operands, while a parenthesised or Argument node is rebuilt around a recursively
            // rebuilt inner node. For example, (a + b) passed as an argument goes Argument, then
            // ParentheticalExpression, then BinaryOperatorExpression. Any other kind throws.
            if (originalExpression is BinaryOperatorExpression)
            {
                return GetNewBinaryOperatorExpressionNode(leftOperand, rightOperand,
                    originalExpression as BinaryOperatorExpression);
            }
            else if (originalExpression is ParentheticalExpression)
            {
                ParentheticalExpression parentheticalExpression = originalExpression as ParentheticalExpression;
                // If the recursive result were an Argument, the cast would give null; unsupported
                // inner kinds make the recursion throw instead.
                Expression replacementOperand = GetNewBinaryOperatorExpressionNode(leftOperand, rightOperand,
                    parentheticalExpression.Operand) as Expression;

                return GetNewParenthecalExpression(replacementOperand, parentheticalExpression);
            }
            else if (originalExpression is Argument)
            {
                Argument argument = originalExpression as Argument;
                Expression replacementExpression = GetNewBinaryOperatorExpressionNode(leftOperand, rightOperand,
                    argument.Expression) as Expression;

                SimpleName newName = null;
                // A named argument keeps a copy of its name, and its colon-equals location and
                // relative locations carry over as well, unlike ToArgument.
                if (argument.Name != null)
                {
                    newName = argument.Name.Copy() as SimpleName;
                }

                Argument newArgument = new Argument(newName, argument.ColonEqualsLocation, 
                    replacementExpression, argument.Span);
                newArgument.RelativeColonEqualsLocation = argument.RelativeColonEqualsLocation;
                newArgument.RelativeLocation = argument.RelativeLocation;

                return newArgument;
            }

            throw new Exception();
        }

        public static BinaryOperatorExpression GetNewBinaryOperatorExpressionNode(Expression leftOperand,
            Expression rightOperand, BinaryOperatorExpression originalBinaryOperatorExpression)
        {
            // The operator, its locations, the span and the relative location all come from the
            // original; only the two operands are new.
            BinaryOperatorExpression binaryOperatorExpression = new BinaryOperatorExpression(leftOperand,
                originalBinaryOperatorExpression.Operator, originalBinaryOperatorExpression.OperatorLocation,
                rightOperand, originalBinaryOperatorExpression.Span);
            binaryOperatorExpression.RelativeLocation = originalBinaryOperatorExpression.RelativeLocation;
            binaryOperatorExpression.RelativeOperatorLocation =
                originalBinaryOperatorExpression.RelativeOperatorLocation;

            return binaryOperatorExpression;
        }

        public static ParentheticalExpression GetNewParenthecalExpression(
            Expression replacementOperand, ParentheticalExpression originalParentheticalExpression)
        {
            // The right-parenthesis locations, span and relative location are kept around the new
            // operand.
            ParentheticalExpression parentheticalExpression = new ParentheticalExpression(replacementOperand,
                originalParentheticalExpression.RightParenthesisLocation, originalParentheticalExpression.Span);
            parentheticalExpression.RelativeLocation = originalParentheticalExpression.RelativeLocation;
            parentheticalExpression.RelativeRightParenthesisLocation =
                originalParentheticalExpression.RelativeRightParenthesisLocation;

            return parentheticalExpression;
        }

        #endregion
    }
}
