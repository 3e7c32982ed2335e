/*
 * Compares two VB statement trees taken from two code files and, when their shapes agree, builds
 * one merged tree from copies of the first side's nodes. Wherever the two sides differ, the merged
 * tree holds a generated variable name instead. Match dispatches on the exact statement type, each
 * statement method recurses into its expressions and nested statement lists, and expressions are
 * compared through the ResolveResult objects that ExpressionTypeCache produces for each side.
 * Every method returns null for no match, or a MatchResult that holds the extracted tree plus the
 * MatchSubstitution records gathered from its parts. A substitution needs both sides initialized
 * and their types related by widening, and every generated name comes from one static counter
 * shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVLAFEN.DejaVu.ResolveResults;
using EVLAFEN.DejaVu.Types;
using EVLAFEN.DejaVu.Unify;
using VBParser;

namespace EVLAFEN.DejaVu
{
    /// <summary>
    /// Holds no per-match state beyond the injected cache, so one instance can compare many
    /// statement pairs in turn. Each result tree is assembled by calling Copy() on a node of the
    /// first side and then assigning the matched children to that copy.
    /// </summary>
    public class StatementMatcher
    {
        /// <summary>
        /// Numeric suffix for generated names, read and incremented once per substitution in
        /// GetSubstitutedResult. Because it is static, names stay distinct across every
        /// StatementMatcher in the process: the first three substitutions made anywhere become
        /// newVar0, newVar1 and newVar2.
        /// </summary>
        private static int varNum;

        /// <summary>
        /// Turns expressions, type names and call statements of either file into ResolveResult
        /// objects. Every comparison below goes through it, and MatchExpression treats a null
        /// resolution as no match.
        /// </summary>
        public ExpressionTypeCache ExpressionTypeCache { get; private set; }

        /// <summary>
        /// Only stores the cache; no other setup is needed before Match can be called.
        /// </summary>
        public StatementMatcher(ExpressionTypeCache expressionTypeCache)
        {
            this.ExpressionTypeCache = expressionTypeCache;
        }

        /// <summary>
        /// Entry point, and also the dispatcher that MatchStatements, MatchIfBlockStatement and
        /// MatchElseIfBlockStatement call back into. The runtime types must be identical, not
        /// merely related, so an IfBlockStatement never matches any other statement kind. A
        /// statement kind with no branch below returns null, which makes every enclosing block fail
        /// too.
        /// </summary>
        public MatchResult Match(Statement first, Statement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first.GetType() != second.GetType())
            {
                return null;
            }

            // Both casts in each branch succeed because the runtime types were proven equal just
            // above.
            if (first is AssignmentStatement)
            {
                return this.MatchAssignmentStatements(first as AssignmentStatement, second as AssignmentStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is CallStatement)
            {
                return this.MatchCallStatement(first as CallStatement, second as CallStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is WhileBlockStatement)
            {
                return this.MatchWhileStatement(first as WhileBlockStatement, second as WhileBlockStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is LocalDeclarationStatement)
            {
                return this.MatchLocalDeclarationStatement(first as LocalDeclarationStatement, second as LocalDeclarationStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is IfBlockStatement)
            {
                return this.MatchIfBlockStatement(first as IfBlockStatement, second as IfBlockStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is ElseBlockStatement)
            {
                return this.MatchElseBlockStatement(first as ElseBlockStatement, second as ElseBlockStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is ElseIfBlockStatement)
            {
                return this.MatchElseIfBlockStatement(first as ElseIfBlockStatement, second as ElseIfBlockStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is ElseIfStatement)
            {
                return this.MatchElseIfStatement(first as ElseIfStatement, second as ElseIfStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is ForEachBlockStatement)
            {
                return this.MatchForEachBlockStatement(first as ForEachBlockStatement, second as ForEachBlockStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is ForBlockStatement)
            {
                return this.MatchForBlockStatement(first as ForBlockStatement, second as ForBlockStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is CompoundAssignmentStatement)
            {
                return this.MatchCompoundAssignmentStatement(first as CompoundAssignmentStatement, second as CompoundAssignmentStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is DoBlockStatement)
            {
                return this.MatchDoBlock(first as DoBlockStatement, second as DoBlockStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is ReturnStatement)
            {
                return this.MatchReturnStatement(first as ReturnStatement, second as ReturnStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is CaseBlockStatement)
            {
                return this.MatchCaseBlockStatement(first as CaseBlockStatement, second as CaseBlockStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is CaseElseBlockStatement)
            {
                return this.MatchCaseElseBlockStatement(first as CaseElseBlockStatement, second as CaseElseBlockStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is ContinueStatement)
            {
                return this.MatchContinueStatement(first as ContinueStatement, second as ContinueStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is FinallyBlockStatement)
            {
                return this.MatchFinallyBlockStatement(first as FinallyBlockStatement, second as FinallyBlockStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is SelectBlockStatement)
            {
                return this.MatchSelectBlockStatement(first as SelectBlockStatement, second as SelectBlockStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is SyncLockBlockStatement)
            {
                return this.MatchSyncLockBlockStatement(first as SyncLockBlockStatement, second as SyncLockBlockStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is TryBlockStatement)
            {
                return this.MatchTryBlockStatement(first as TryBlockStatement, second as TryBlockStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is UsingBlockStatement)
            {
                return this.MatchUsingBlockStatement(first as UsingBlockStatement, second as UsingBlockStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is WithBlockStatement)
            {
                return this.MatchWithBlockStatement(first as WithBlockStatement, second as WithBlockStatement, firstCodeFile, secondCodeFile);
            }
            else if (first is CatchBlockStatement)
            {
                return this.MatchCatchBlockStatement(first as CatchBlockStatement, second as CatchBlockStatement, firstCodeFile, secondCodeFile);
            }

            return null;
        }

        /// <summary>
        /// Only the body's substitutions reach the result. The exception type is checked with
        /// isDirectlySubstitutable set to false, so a differing type fails here instead of becoming
        /// a generated variable.
        /// </summary>
        private MatchResult MatchCatchBlockStatement(CatchBlockStatement first, CatchBlockStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            // The copied catch clause stays the first side's, so both must catch the same type.
            if (this.MatchResolveResult(ExpressionTypeCache.ResolveType(first.CatchStatement.ExceptionType, firstCodeFile), ExpressionTypeCache.ResolveType(second.CatchStatement.ExceptionType, secondCodeFile), firstCodeFile, secondCodeFile, false) == null)
            {
                return null;
            }

            var statementsResult = this.MatchStatements(first.Statements, second.Statements, firstCodeFile, secondCodeFile);
            if (statementsResult == null)
            {
                return null;
            }

            // The copy keeps the first side's Catch line and receives the merged body.
            var blockResult = first.Copy() as CatchBlockStatement;
            blockResult.Statements = statementsResult.ExtractedTree as StatementCollection;
            var catchBlockStatementResult = new MatchResult(blockResult, first, second, firstCodeFile, secondCodeFile, false);
            catchBlockStatementResult.Combine(statementsResult);
            return catchBlockStatementResult;
        }

        /// <summary>
        /// Matches Select Case blocks in a fixed order: the selector expression, then the Case
        /// blocks pairwise, then the optional Case Else. The Case blocks go through
        /// MatchStatements, which reaches MatchCaseBlockStatement via Match. Any failure returns
        /// null at once, so no partial result is handed back.
        /// </summary>
        private MatchResult MatchSelectBlockStatement(SelectBlockStatement first, SelectBlockStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var expressionResult = this.MatchExpression(first.Expression, second.Expression, firstCodeFile, secondCodeFile);
            if (expressionResult == null)
            {
                return null;
            }

            // CaseBlockStatements is a StatementCollection, so empty statements are dropped first
            // and the number of remaining Case blocks must agree.
            var caseBlockStatementsResult = this.MatchStatements(first.CaseBlockStatements, second.CaseBlockStatements, firstCodeFile, secondCodeFile);
            if (caseBlockStatementsResult == null)
            {
                return null;
            }

            MatchResult caseElseBlockResult = null;
            CaseElseBlockStatement caseElseBlockStatement = null;
            // A Case Else on only one side fails the match.
            if (first.CaseElseBlockStatement == null ^ second.CaseElseBlockStatement == null)
            {
                return null;
            }
            // When this is true both sides have a Case Else, because the XOR test above already
            // rejected a lone one.
            if (first.CaseElseBlockStatement != null)
            {
                caseElseBlockResult = this.MatchCaseElseBlockStatement(first.CaseElseBlockStatement, second.CaseElseBlockStatement, firstCodeFile, secondCodeFile);
                if (caseElseBlockResult == null)
                {
                    return null;
                }

                caseElseBlockStatement = caseElseBlockResult.ExtractedTree as CaseElseBlockStatement;
            }

            // A null caseElseBlockStatement leaves the copied Select without a Case Else, just
            // like the two inputs.
            var selectBlockStatement = first.Copy() as SelectBlockStatement;
            selectBlockStatement.Expression = expressionResult.ExtractedTree as Expression;
            selectBlockStatement.CaseBlockStatements = caseBlockStatementsResult.ExtractedTree as StatementCollection;
            selectBlockStatement.CaseElseBlockStatement = caseElseBlockStatement;

            // caseElseBlockResult is still null here when neither side has a Case Else.
            var selectBlockResult = new MatchResult(selectBlockStatement, first, second, firstCodeFile, secondCodeFile, false);
            selectBlockResult.Combine(expressionResult);
            selectBlockResult.Combine(caseBlockStatementsResult);
            selectBlockResult.Combine(caseElseBlockResult);
            return selectBlockResult;
        }

        /// <summary>
        /// A Case block matches when both its Case line and its body match. The Case line is
        /// matched first, but its result is combined after the body's.
        /// </summary>
        private MatchResult MatchCaseBlockStatement(CaseBlockStatement first, CaseBlockStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var caseStatementResult = this.MatchCaseStatement(first.CaseStatement, second.CaseStatement, firstCodeFile, secondCodeFile);
            if (caseStatementResult == null)
            {
                return null;
            }

            var statementsResult = this.MatchStatements(first.Statements, second.Statements, firstCodeFile, secondCodeFile);
            if (statementsResult == null)
            {
                return null;
            }

            var caseBlock = first.Copy() as CaseBlockStatement;
            caseBlock.Statements = statementsResult.ExtractedTree as StatementCollection;
            caseBlock.CaseStatement = caseStatementResult.ExtractedTree as CaseStatement;
            var caseBlockResult = new MatchResult(caseBlock, first, second, firstCodeFile, secondCodeFile, false);
            caseBlockResult.Combine(statementsResult);
            caseBlockResult.Combine(caseStatementResult);

            return caseBlockResult;
        }

        /// <summary>
        /// Compares only the clause list. Every other part of the Case line is taken from the copy
        /// of the first side.
        /// </summary>
        private MatchResult MatchCaseStatement(CaseStatement first, CaseStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var caseClausesResult = this.MatchCaseClauseCollection(first.CaseClauses, second.CaseClauses, firstCodeFile, secondCodeFile);
            if (caseClausesResult == null)
            {
                return null;
            }

            var caseStatement = first.Copy() as CaseStatement;
            caseStatement.CaseClauses = caseClausesResult.ExtractedTree as CaseClauseCollection;
            var caseStatementResult = new MatchResult(caseStatement, first, second, firstCodeFile, secondCodeFile, false);
            caseStatementResult.Combine(caseClausesResult);
            return caseStatementResult;
        }

        /// <summary>
        /// Clause lists are matched position by position, so Case 1, 2 and Case 2, 1 match only if
        /// each pair matches on its own. Two absent lists count as a match with no tree, while one
        /// absent list fails.
        /// </summary>
        private MatchResult MatchCaseClauseCollection(CaseClauseCollection first, CaseClauseCollection second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first == null && second == null)
            {
                return new MatchResult(null, first, second, firstCodeFile, secondCodeFile, false);
            }
            else if (first == null || second == null)
            {
                return null;
            }

            if (first.Count != second.Count)
            {
                return null;
            }

            // Every clause is matched before the null check. Names drawn from varNum for clauses
            // that matched are therefore used up even when a later clause fails.
            var clauseResults = new List<MatchResult>();
            for (int i = 0; i < first.Count; i++)
            {
                clauseResults.Add(this.MatchCaseClause(first[i], second[i], firstCodeFile, secondCodeFile));
            }

            if (clauseResults.Any(r => r == null))
            {
                return null;
            }

            var results = clauseResults.Select(r => r.ExtractedTree as CaseClause);
            // The rebuilt collection takes its comma locations, span and relative location from
            // the first side, so it follows the first file's layout.
            var caseClauses = new CaseClauseCollection(results.ToList(), first.CommaLocations, first.Span);
            caseClauses.RelativeLocation = first.RelativeLocation;
            var caseClausesResult = new MatchResult(caseClauses, first, second, firstCodeFile, secondCodeFile, false);
            caseClausesResult.Combine(clauseResults);

            return caseClausesResult;
        }

        /// <summary>
        /// Any clause that is not a ComparisonCaseClause goes to the range branch. Both casts agree
        /// because the runtime types were checked just above.
        /// </summary>
        private MatchResult MatchCaseClause(CaseClause first, CaseClause second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first.GetType() != second.GetType())
            {
                return null;
            }

            if (first is ComparisonCaseClause)
            {
                return this.MatchComparisonCaseClause(first as ComparisonCaseClause, second as ComparisonCaseClause, firstCodeFile, secondCodeFile);
            }
            else
            {
                return this.MatchRangeCaseClause(first as RangeCaseClause, second as RangeCaseClause, firstCodeFile, secondCodeFile);
            }
        }

        /// <summary>
        /// The comparison operators must be identical, so Is &gt; 5 never matches Is &lt; 5. Only
        /// the operand may differ and be substituted.
        /// </summary>
        private MatchResult MatchComparisonCaseClause(ComparisonCaseClause first, ComparisonCaseClause second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first.ComparisonOperator != second.ComparisonOperator)
            {
                return null;
            }

            var operandResult = this.MatchExpression(first.Operand, second.Operand, firstCodeFile, secondCodeFile);
            if (operandResult == null)
            {
                return null;
            }

            var comparisonClause = first.Copy() as ComparisonCaseClause;
            comparisonClause.Operand = operandResult.ExtractedTree as Expression;
            var comparisonClauseResult = new MatchResult(comparisonClause, first, second, firstCodeFile, secondCodeFile, false);
            comparisonClauseResult.Combine(operandResult);

            return comparisonClauseResult;
        }

        /// <summary>
        /// The range is matched as one expression through MatchExpression, so its bounds are
        /// compared through whatever that expression resolves to.
        /// </summary>
        private MatchResult MatchRangeCaseClause(RangeCaseClause first, RangeCaseClause second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var rangeExpressionResult = this.MatchExpression(first.RangeExpression, second.RangeExpression, firstCodeFile, secondCodeFile);
            if (rangeExpressionResult == null)
            {
                return null;
            }

            var rangeCaseClause = first.Copy() as RangeCaseClause;
            rangeCaseClause.RangeExpression = rangeExpressionResult.ExtractedTree as Expression;
            var rangeCaseClauseResult = new MatchResult(rangeCaseClause, first, second, firstCodeFile, secondCodeFile, false);
            rangeCaseClauseResult.Combine(rangeExpressionResult);

            return rangeCaseClauseResult;
        }

        /// <summary>
        /// Only the body varies here, so two Case Else blocks match exactly when their statement
        /// lists match.
        /// </summary>
        private MatchResult MatchCaseElseBlockStatement(CaseElseBlockStatement first, CaseElseBlockStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var statementsResult = this.MatchStatements(first.Statements, second.Statements, firstCodeFile, secondCodeFile);
            if (statementsResult == null)
            {
                return null;
            }

            var caseElseBlock = first.Copy() as CaseElseBlockStatement;
            caseElseBlock.Statements = statementsResult.ExtractedTree as StatementCollection;
            var caseElseBlockResult = new MatchResult(caseElseBlock, first, second, firstCodeFile, secondCodeFile, false);
            caseElseBlockResult.Combine(statementsResult);
            return caseElseBlockResult;
        }

        /// <summary>
        /// Compares no field of either statement, so any two Continue statements match; the result
        /// is a copy of the first with no substitutions.
        /// </summary>
        private MatchResult MatchContinueStatement(ContinueStatement first, ContinueStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            return new MatchResult(first.Copy(), first, second, firstCodeFile, secondCodeFile, false);
        }

        /// <summary>
        /// Matches the protected body, then the Catch blocks pairwise (each one reaches
        /// MatchCatchBlockStatement through Match), then an optional Finally. The number and order
        /// of Catch blocks must agree.
        /// </summary>
        private MatchResult MatchTryBlockStatement(TryBlockStatement first, TryBlockStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var statementsResult = this.MatchStatements(first.Statements, second.Statements, firstCodeFile, secondCodeFile);
            if (statementsResult == null)
            {
                return null;
            }

            var catchBlockStatementsResult = this.MatchStatements(first.CatchBlockStatements, second.CatchBlockStatements, firstCodeFile, secondCodeFile);
            if (catchBlockStatementsResult == null)
            {
                return null;
            }

            MatchResult finallyBlockResult = null;
            FinallyBlockStatement finallyBlockStatement = null;
            // Same shape as Case Else: a Finally on only one side fails the match.
            if (first.FinallyBlockStatement == null ^ second.FinallyBlockStatement == null)
            {
                return null;
            }
            if (first.FinallyBlockStatement != null)
            {
                finallyBlockResult = this.MatchFinallyBlockStatement(first.FinallyBlockStatement, second.FinallyBlockStatement, firstCodeFile, secondCodeFile);
                if (finallyBlockResult == null)
                {
                    return null;
                }

                finallyBlockStatement = finallyBlockResult.ExtractedTree as FinallyBlockStatement;
            }

            // The copy of the first Try gets the matched body, Catch list and Finally; the Finally
            // stays null when neither side has one.
            var tryBlockStatement = first.Copy() as TryBlockStatement;
            tryBlockStatement.Statements = statementsResult.ExtractedTree as StatementCollection;
            tryBlockStatement.FinallyBlockStatement = finallyBlockStatement;
            tryBlockStatement.CatchBlockStatements = catchBlockStatementsResult.ExtractedTree as StatementCollection;

            var tryBlockStatementResult = new MatchResult(tryBlockStatement, first, second, firstCodeFile, secondCodeFile, false);
            tryBlockStatementResult.Combine(finallyBlockResult);
            tryBlockStatementResult.Combine(statementsResult);
            tryBlockStatementResult.Combine(catchBlockStatementsResult);

            return tryBlockStatementResult;
        }

        /// <summary>
        /// A Finally block matches exactly when its statement lists match.
        /// </summary>
        private MatchResult MatchFinallyBlockStatement(FinallyBlockStatement first, FinallyBlockStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var statementsResult = this.MatchStatements(first.Statements, second.Statements, firstCodeFile, secondCodeFile);
            if (statementsResult == null)
            {
                return null;
            }

            var finallyBlock = first.Copy() as FinallyBlockStatement;
            finallyBlock.Statements = statementsResult.ExtractedTree as StatementCollection;
            var finallyBlockResult = new MatchResult(finallyBlock, first, second, firstCodeFile, secondCodeFile, false);
            finallyBlockResult.Combine(statementsResult);
            return finallyBlockResult;
        }

        /// <summary>
        /// The lock expression is matched like any other expression, so SyncLock a and SyncLock b
        /// still match when a and b can be substituted.
        /// </summary>
        private MatchResult MatchSyncLockBlockStatement(SyncLockBlockStatement first, SyncLockBlockStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var expressionResult = this.MatchExpression(first.Expression, second.Expression, firstCodeFile, secondCodeFile);
            if (expressionResult == null)
            {
                return null;
            }

            var statementsResult = this.MatchStatements(first.Statements, second.Statements, firstCodeFile, secondCodeFile);
            if (statementsResult == null)
            {
                return null;
            }

            var syncLockBlock = first.Copy() as SyncLockBlockStatement;
            syncLockBlock.Expression = expressionResult.ExtractedTree as Expression;
            syncLockBlock.Statements = statementsResult.ExtractedTree as StatementCollection;
            var syncLockBlockResult = new MatchResult(syncLockBlock, first, second, firstCodeFile, secondCodeFile, false);
            syncLockBlockResult.Combine(expressionResult);
            syncLockBlockResult.Combine(statementsResult);

            return syncLockBlockResult;
        }

        /// <summary>
        /// Same pattern as SyncLock: resource expression first, then body, each of which may carry
        /// substitutions.
        /// </summary>
        private MatchResult MatchUsingBlockStatement(UsingBlockStatement first, UsingBlockStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var expressionResult = this.MatchExpression(first.Expression, second.Expression, firstCodeFile, secondCodeFile);
            if (expressionResult == null)
            {
                return null;
            }

            var statementsResult = this.MatchStatements(first.Statements, second.Statements, firstCodeFile, secondCodeFile);
            if (statementsResult == null)
            {
                return null;
            }

            var usingBlock = first.Copy() as UsingBlockStatement;
            usingBlock.Expression = expressionResult.ExtractedTree as Expression;
            usingBlock.Statements = statementsResult.ExtractedTree as StatementCollection;
            var usingBlockResult = new MatchResult(usingBlock, first, second, firstCodeFile, secondCodeFile, false);
            usingBlockResult.Combine(expressionResult);
            usingBlockResult.Combine(statementsResult);

            return usingBlockResult;
        }

        /// <summary>
        /// Same pattern as SyncLock: the With target expression first, then the body.
        /// </summary>
        private MatchResult MatchWithBlockStatement(WithBlockStatement first, WithBlockStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var expressionResult = this.MatchExpression(first.Expression, second.Expression, firstCodeFile, secondCodeFile);
            if (expressionResult == null)
            {
                return null;
            }

            var statementsResult = this.MatchStatements(first.Statements, second.Statements, firstCodeFile, secondCodeFile);
            if (statementsResult == null)
            {
                return null;
            }

            var withBlock = first.Copy() as WithBlockStatement;
            withBlock.Expression = expressionResult.ExtractedTree as Expression;
            withBlock.Statements = statementsResult.ExtractedTree as StatementCollection;
            var withBlockResult = new MatchResult(withBlock, first, second, firstCodeFile, secondCodeFile, false);
            withBlockResult.Combine(expressionResult);
            withBlockResult.Combine(statementsResult);

            return withBlockResult;
        }

        /// <summary>
        /// The expression is matched only when at least one side has one. Two bare Return
        /// statements match as a plain copy with no substitutions, and expressionResult then stays
        /// null.
        /// </summary>
        private MatchResult MatchReturnStatement(ReturnStatement first, ReturnStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var returnStatement = first.Copy() as ReturnStatement;
            MatchResult expressionResult = null;
            if (first.Expression != null || second.Expression != null)
            {
                expressionResult = this.MatchExpression(first.Expression, second.Expression, firstCodeFile, secondCodeFile);
                if (expressionResult == null)
                {
                    return null;
                }

                returnStatement.Expression = expressionResult.ExtractedTree as Expression;
            }

            var returnStatementResult = new MatchResult(returnStatement, first, second, firstCodeFile, secondCodeFile, false);
            returnStatementResult.Combine(expressionResult);
            return returnStatementResult;
        }

        /// <summary>
        /// The IsWhile flags must agree before anything else is compared. A condition missing on
        /// both sides is accepted, because MatchExpression treats two null expressions as an empty
        /// match.
        /// </summary>
        private MatchResult MatchDoBlock(DoBlockStatement first, DoBlockStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first.IsWhile != second.IsWhile)
            {
                return null;
            }

            var expressionResult = this.MatchExpression(first.Expression, second.Expression, firstCodeFile, secondCodeFile);
            if (expressionResult == null)
            {
                return null;
            }

            var statementsResult = this.MatchStatements(first.Statements, second.Statements, firstCodeFile, secondCodeFile);
            if (statementsResult == null)
            {
                return null;
            }

            var doBlock = first.Copy() as DoBlockStatement;
            doBlock.Expression = expressionResult.ExtractedTree as Expression;
            doBlock.Statements = statementsResult.ExtractedTree as StatementCollection;
            var doBlockResult = new MatchResult(doBlock, first, second, firstCodeFile, secondCodeFile, false);
            doBlockResult.Combine(expressionResult);
            doBlockResult.Combine(statementsResult);

            return doBlockResult;
        }

        /// <summary>
        /// The operators must be identical, so += never matches -=. Target and source are each
        /// matched as expressions and may each turn into a substitution.
        /// </summary>
        private MatchResult MatchCompoundAssignmentStatement(CompoundAssignmentStatement first, CompoundAssignmentStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first.CompoundOperator != second.CompoundOperator)
            {
                return null;
            }

            var targetExpressionResult = this.MatchExpression(first.TargetExpression, second.TargetExpression, firstCodeFile, secondCodeFile);
            if (targetExpressionResult == null)
            {
                return null;
            }

            var sourceExpressionResult = this.MatchExpression(first.SourceExpression, second.SourceExpression, firstCodeFile, secondCodeFile);
            if (sourceExpressionResult == null)
            {
                return null;
            }

            var compoundAssignmentStatement = first.Copy() as CompoundAssignmentStatement;
            compoundAssignmentStatement.TargetExpression = targetExpressionResult.ExtractedTree as Expression;
            compoundAssignmentStatement.SourceExpression = sourceExpressionResult.ExtractedTree as Expression;

            var compoundAssignmentStatementResult = new MatchResult(compoundAssignmentStatement, first, second, firstCodeFile, secondCodeFile, false);
            compoundAssignmentStatementResult.Combine(targetExpressionResult);
            compoundAssignmentStatementResult.Combine(sourceExpressionResult);

            return compoundAssignmentStatementResult;
        }

        /// <summary>
        /// Matches the header parts in order: control expression, control variable declarator
        /// (present on both sides or on neither), lower bound, upper bound, optional Step (also on
        /// both or neither), and then the body. Example: two loops over 0 To n and 0 To m keep the
        /// literal 0, because equal literals copy. They substitute n and m with one generated name
        /// when both are locals of related types.
        /// </summary>
        private MatchResult MatchForBlockStatement(ForBlockStatement first, ForBlockStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var controlExpressionResult = this.MatchExpression(first.ControlExpression, second.ControlExpression, firstCodeFile, secondCodeFile);
            if (controlExpressionResult == null)
            {
                return null;
            }

            MatchResult controlVariableDeclaratorResult = null;
            VariableDeclarator controlVariableDecl = null;
            if (first.ControlVariableDeclarator == null ^ second.ControlVariableDeclarator == null)
            {
                return null;
            }
            if (first.ControlVariableDeclarator != null)
            {
                controlVariableDeclaratorResult = this.MatchVariableDeclarator(first.ControlVariableDeclarator, second.ControlVariableDeclarator, firstCodeFile, secondCodeFile);
                if (controlVariableDeclaratorResult == null)
                {
                    return null;
                }

                controlVariableDecl = controlVariableDeclaratorResult.ExtractedTree as VariableDeclarator;
            }

            var lowerBoundExpressionResult = this.MatchExpression(first.LowerBoundExpression, second.LowerBoundExpression, firstCodeFile, secondCodeFile);
            if (lowerBoundExpressionResult == null)
            {
                return null;
            }

            var upperBoundExpressionResult = this.MatchExpression(first.UpperBoundExpression, second.UpperBoundExpression, firstCodeFile, secondCodeFile);
            if (upperBoundExpressionResult == null)
            {
                return null;
            }

            MatchResult stepExpressionResult = null;
            Expression stepExpression = null;
            // The XOR test looks only at presence, so a loop with Step 1 never matches one with no
            // Step.
            if (first.StepExpression == null ^ second.StepExpression == null)
            {
                return null;
            }
            if (first.StepExpression != null)
            {
                stepExpressionResult = this.MatchExpression(first.StepExpression, second.StepExpression, firstCodeFile, secondCodeFile);
                if (stepExpressionResult == null)
                {
                    return null;
                }

                stepExpression = stepExpressionResult.ExtractedTree as Expression;
            }

            // The body is matched last, so a header mismatch fails the loop without recursing into
            // its statements.
            var statementsResult = this.MatchStatements(first.Statements, second.Statements, firstCodeFile, secondCodeFile);
            if (statementsResult == null)
            {
                return null;
            }

            // Every header part of the copy is replaced, including a null declarator or Step when
            // both sides lack one.
            var forBlock = first.Copy() as ForBlockStatement;
            forBlock.ControlExpression = controlExpressionResult.ExtractedTree as Expression;
            forBlock.ControlVariableDeclarator = controlVariableDecl;
            forBlock.LowerBoundExpression = lowerBoundExpressionResult.ExtractedTree as Expression;
            forBlock.UpperBoundExpression = upperBoundExpressionResult.ExtractedTree as Expression;
            forBlock.StepExpression = stepExpression;
            forBlock.Statements = statementsResult.ExtractedTree as StatementCollection;
            var forBlockResult = new MatchResult(forBlock, first, second, firstCodeFile, secondCodeFile, false);
            forBlockResult.Combine(controlExpressionResult);
            forBlockResult.Combine(controlVariableDeclaratorResult);
            forBlockResult.Combine(lowerBoundExpressionResult);
            forBlockResult.Combine(upperBoundExpressionResult);
            forBlockResult.Combine(stepExpressionResult);
            forBlockResult.Combine(statementsResult);

            return forBlockResult;
        }

        /// <summary>
        /// Same pattern as the For loop, with the collection expression in place of the bounds and
        /// no Step.
        /// </summary>
        private MatchResult MatchForEachBlockStatement(ForEachBlockStatement first, ForEachBlockStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var controlExpressionResult = this.MatchExpression(first.ControlExpression, second.ControlExpression, firstCodeFile, secondCodeFile);
            if (controlExpressionResult == null)
            {
                return null;
            }

            MatchResult controlVariableDeclaratorResult = null;
            VariableDeclarator controlVariableDecl = null;
            if (first.ControlVariableDeclarator == null ^ second.ControlVariableDeclarator == null)
            {
                return null;
            }
            if (first.ControlVariableDeclarator != null)
            {
                controlVariableDeclaratorResult = this.MatchVariableDeclarator(first.ControlVariableDeclarator, second.ControlVariableDeclarator, firstCodeFile, secondCodeFile);
                if (controlVariableDeclaratorResult == null)
                {
                    return null;
                }

                controlVariableDecl = controlVariableDeclaratorResult.ExtractedTree as VariableDeclarator;
            }

            var collectionExpressionResult = this.MatchExpression(first.CollectionExpression, second.CollectionExpression, firstCodeFile, secondCodeFile);
            if (collectionExpressionResult == null)
            {
                return null;
            }

            var statementsResult = this.MatchStatements(first.Statements, second.Statements, firstCodeFile, secondCodeFile);
            if (statementsResult == null)
            {
                return null;
            }

            var forEachBlock = first.Copy() as ForEachBlockStatement;
            forEachBlock.ControlExpression = controlExpressionResult.ExtractedTree as Expression;
            forEachBlock.ControlVariableDeclarator = controlVariableDecl;
            forEachBlock.CollectionExpression = collectionExpressionResult.ExtractedTree as Expression;
            forEachBlock.Statements = statementsResult.ExtractedTree as StatementCollection;
            var forEachBlockResult = new MatchResult(forEachBlock, first, second, firstCodeFile, secondCodeFile, false);
            forEachBlockResult.Combine(controlExpressionResult);
            forEachBlockResult.Combine(controlVariableDeclaratorResult);
            forEachBlockResult.Combine(collectionExpressionResult);
            forEachBlockResult.Combine(statementsResult);

            return forEachBlockResult;
        }

        /// <summary>
        /// Matches the condition and the Then body, then the ElseIf blocks as one statement list,
        /// then the Else block. Each ElseIf pair reaches MatchElseIfBlockStatement through Match.
        /// The lists must have the same length, so an If with two ElseIf blocks never matches one
        /// with three.
        /// </summary>
        private MatchResult MatchIfBlockStatement(IfBlockStatement first, IfBlockStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var expressionResult = this.MatchExpression(first.Expression, second.Expression, firstCodeFile, secondCodeFile);
            if (expressionResult == null)
            {
                return null;
            }

            var statementsResult = this.MatchStatements(first.Statements, second.Statements, firstCodeFile, secondCodeFile);
            if (statementsResult == null)
            {
                return null;
            }

            StatementCollection elseIfBlockStatementsExtractedTree = null;
            MatchResult elseIfBlockStatementsResult = null;
            // A null ElseIf list differs from an empty one. A null list on only one side fails
            // here, and a null list on both sides skips the match, while two empty lists go
            // through MatchStatements and match with zero statements.
            if (first.ElseIfBlockStatements == null ^ second.ElseIfBlockStatements == null)
            {
                return null;
            }
            if (first.ElseIfBlockStatements != null)
            {
                elseIfBlockStatementsResult = this.MatchStatements(first.ElseIfBlockStatements, second.ElseIfBlockStatements, firstCodeFile, secondCodeFile);
                if (elseIfBlockStatementsResult == null)
                {
                    return null;
                }

                elseIfBlockStatementsExtractedTree = elseIfBlockStatementsResult.ExtractedTree as StatementCollection;
            }

            ElseBlockStatement elseBlockStatement = null;
            MatchResult elseBlockStatementsResult = null;
            if (first.ElseBlockStatement == null ^ second.ElseBlockStatement == null)
            {
                return null;
            }
            if (first.ElseBlockStatement != null)
            {
                // Going through Match instead of calling MatchElseBlockStatement directly also
                // checks that the two Else blocks have the same runtime type.
                elseBlockStatementsResult = this.Match(first.ElseBlockStatement, second.ElseBlockStatement, firstCodeFile, secondCodeFile);
                if (elseBlockStatementsResult == null)
                {
                    return null;
                }

                elseBlockStatement = elseBlockStatementsResult.ExtractedTree as ElseBlockStatement;
            }

            var ifBlock = first.Copy() as IfBlockStatement;
            ifBlock.Expression = expressionResult.ExtractedTree as Expression;
            ifBlock.Statements = statementsResult.ExtractedTree as StatementCollection;
            ifBlock.ElseIfBlockStatements = elseIfBlockStatementsExtractedTree;
            ifBlock.ElseBlockStatement = elseBlockStatement;

            var ifBlockStatementResult = new MatchResult(ifBlock, first, second, firstCodeFile, secondCodeFile, false);
            ifBlockStatementResult.Combine(expressionResult);
            ifBlockStatementResult.Combine(statementsResult);
            ifBlockStatementResult.Combine(elseIfBlockStatementsResult);
            ifBlockStatementResult.Combine(elseBlockStatementsResult);

            return ifBlockStatementResult;
        }

        /// <summary>
        /// An Else block matches exactly when its statement lists match.
        /// </summary>
        private MatchResult MatchElseBlockStatement(ElseBlockStatement first, ElseBlockStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var statementsResult = this.MatchStatements(first.Statements, second.Statements, firstCodeFile, secondCodeFile);
            if (statementsResult == null)
            {
                return null;
            }

            var elseBlock = first.Copy() as ElseBlockStatement;
            elseBlock.Statements = statementsResult.ExtractedTree as StatementCollection;
            var elseBlockStatementResult = new MatchResult(elseBlock, first, second, firstCodeFile, secondCodeFile, false);
            elseBlockStatementResult.Combine(statementsResult);
            return elseBlockStatementResult;
        }

        /// <summary>
        /// The body is matched before the ElseIf line. The line goes through Match, which checks
        /// type equality and then reaches MatchElseIfStatement.
        /// </summary>
        private MatchResult MatchElseIfBlockStatement(ElseIfBlockStatement first, ElseIfBlockStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var statementsResult = this.MatchStatements(first.Statements, second.Statements, firstCodeFile, secondCodeFile);
            if (statementsResult == null)
            {
                return null;
            }

            var elseIfStatementResult = this.Match(first.ElseIfStatement, second.ElseIfStatement, firstCodeFile, secondCodeFile);
            if (elseIfStatementResult == null)
            {
                return null;
            }
            var elseIfBlock = first.Copy() as ElseIfBlockStatement;
            elseIfBlock.ElseIfStatement = elseIfStatementResult.ExtractedTree as ElseIfStatement;
            elseIfBlock.Statements = statementsResult.ExtractedTree as StatementCollection;
            var elseIfBlockStatementResult = new MatchResult(elseIfBlock, first, second, firstCodeFile, secondCodeFile, false);
            elseIfBlockStatementResult.Combine(statementsResult);
            elseIfBlockStatementResult.Combine(elseIfStatementResult);
            return elseIfBlockStatementResult;
        }

        /// <summary>
        /// Only the ElseIf condition is compared; the rest of the line comes from the first side's
        /// copy.
        /// </summary>
        private MatchResult MatchElseIfStatement(ElseIfStatement first, ElseIfStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var expressionResult = this.MatchExpression(first.Expression, second.Expression, firstCodeFile, secondCodeFile);
            if (expressionResult == null)
            {
                return null;
            }

            var elseIfStatement = first.Copy() as ElseIfStatement;
            elseIfStatement.Expression = expressionResult.ExtractedTree as Expression;
            var elseIfStatementResult = new MatchResult(elseIfStatement, first, second, firstCodeFile, secondCodeFile, false);
            elseIfStatementResult.Combine(expressionResult);
            return elseIfStatementResult;
        }

        /// <summary>
        /// Only the declarator list is compared; every other part of the declaration statement
        /// comes from the copy of the first side.
        /// </summary>
        private MatchResult MatchLocalDeclarationStatement(LocalDeclarationStatement first, LocalDeclarationStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var localDeclarationsResult = this.MatchVariableDeclaratorCollection(first.VariableDeclarators, second.VariableDeclarators, firstCodeFile, secondCodeFile);
            if (localDeclarationsResult == null)
            {
                return null;
            }

            var localDeclaration = first.Copy() as LocalDeclarationStatement;
            localDeclaration.VariableDeclarators = localDeclarationsResult.ExtractedTree as VariableDeclaratorCollection;
            var localDeclarationResult = new MatchResult(localDeclaration, first, second, firstCodeFile, secondCodeFile, false);
            localDeclarationResult.Combine(localDeclarationsResult);
            return localDeclarationResult;
        }

        /// <summary>
        /// Declarators are paired by position and the counts must agree. Unlike the clause and
        /// argument lists, there is no null handling, so both collections must be present.
        /// </summary>
        private MatchResult MatchVariableDeclaratorCollection(VariableDeclaratorCollection first, VariableDeclaratorCollection second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first.Count != second.Count)
            {
                return null;
            }

            var declaratorResults = new List<MatchResult>();
            for (int i = 0; i < first.Count; i++)
            {
                declaratorResults.Add(this.MatchVariableDeclarator(first[i], second[i], firstCodeFile, secondCodeFile));
            }

            if (declaratorResults.Any(r => r == null))
            {
                return null;
            }

            var results = declaratorResults.Select(r => r.ExtractedTree as VariableDeclarator);
            var variableDeclarators = new VariableDeclaratorCollection(results.ToList(), first.CommaLocations, first.Span);
            variableDeclarators.RelativeLocation = first.RelativeLocation;
            var variableDeclaratorsResult = new MatchResult(variableDeclarators, first, second, firstCodeFile, secondCodeFile, false);
            variableDeclaratorsResult.Combine(declaratorResults);

            return variableDeclaratorsResult;
        }

        /// <summary>
        /// Compares the declared type, the initializer, the names and the arguments, in that order.
        /// The type is resolved from its TypeName and matched with substitution allowed, so two
        /// related declared types can become a substitution. If both type resolutions are null, the
        /// match has a null tree and the copy's VariableType becomes null.
        /// </summary>
        private MatchResult MatchVariableDeclarator(VariableDeclarator first, VariableDeclarator second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var variableTypeNameFirst = ExpressionTypeCache.ResolveType(first.VariableType, firstCodeFile);
            var variableTypeNameSecond = ExpressionTypeCache.ResolveType(second.VariableType, secondCodeFile);
            var variableTypeNameResult = this.MatchResolveResult(variableTypeNameFirst, variableTypeNameSecond, firstCodeFile, secondCodeFile, true);
            if (variableTypeNameResult == null)
            {
                return null;
            }

            var initializerResult = this.MatchInitializer(first.Initializer, second.Initializer, firstCodeFile, secondCodeFile);
            if (initializerResult == null)
            {
                return null;
            }

            // Each declared name is run through TrySubstitute, so it becomes a fresh generated
            // name whenever the types relate and both sides are initialized. For example, total
            // and sum declared As Integer turn into newVarN, with total and sum recorded as
            // potential names.
            var variableNamesResult = this.MatchNameCollection(first.VariableNames, second.VariableNames, firstCodeFile, secondCodeFile);
            if (variableNamesResult == null)
            {
                return null;
            }

            var argumentsResult = this.MatchArgumentCollection(first.Arguments, second.Arguments, firstCodeFile, secondCodeFile);
            if (argumentsResult == null)
            {
                return null;
            }

            // The copy of the first declarator receives all four matched parts; an absent
            // initializer or argument list carries over as null.
            var variableDeclarator = first.Copy() as VariableDeclarator;
            variableDeclarator.VariableNames = variableNamesResult.ExtractedTree as VariableNameCollection;
            variableDeclarator.VariableType = variableTypeNameResult.ExtractedTree as TypeName;
            variableDeclarator.Arguments = argumentsResult.ExtractedTree as ArgumentCollection;
            variableDeclarator.Initializer = initializerResult.ExtractedTree as Initializer;
            var variableDeclaratorResult = new MatchResult(variableDeclarator, first, second, firstCodeFile, secondCodeFile, false);
            variableDeclaratorResult.Combine(variableTypeNameResult);
            variableDeclaratorResult.Combine(initializerResult);
            variableDeclaratorResult.Combine(variableNamesResult);
            variableDeclaratorResult.Combine(argumentsResult);

            return variableDeclaratorResult;
        }

        /// <summary>
        /// Two absent argument lists match with a null tree, and a single absent list fails.
        /// Otherwise the counts must agree and each position is matched by MatchArgument. The
        /// rebuilt collection takes its comma, right parenthesis and relative locations from the
        /// first side.
        /// </summary>
        private MatchResult MatchArgumentCollection(ArgumentCollection first, ArgumentCollection second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first == null && second == null)
            {
                return new MatchResult(null, first, second, firstCodeFile, secondCodeFile, false);
            }
            else if (first == null || second == null)
            {
                return null;
            }

            if (first.Count != second.Count)
            {
                return null;
            }

            var argumentResults = new List<MatchResult>();
            for (int i = 0; i < first.Count; i++)
            {
                argumentResults.Add(this.MatchArgument(first[i], second[i], firstCodeFile, secondCodeFile));
            }

            if (argumentResults.Any(r => r == null))
            {
                return null;
            }

            var results = argumentResults.Select(r => r.ExtractedTree as ArgumentBase);
            var arguments = new ArgumentCollection(results.ToList(), first.CommaLocations, first.RightParenthesisLocation, first.Span);
            arguments.RelativeLocation = first.RelativeLocation;
            arguments.RelativeRightParenthesisLocation = first.RelativeRightParenthesisLocation;
            var argumentsResult = new MatchResult(arguments, first, second, firstCodeFile, secondCodeFile, false);
            argumentsResult.Combine(argumentResults);

            return argumentsResult;
        }

        /// <summary>
        /// An EmptyArgument matches only another EmptyArgument and is copied as is. For other
        /// arguments the Name values must compare equal. The expression is then resolved and
        /// matched with substitution allowed, so f(x) against f(y) gives an argument whose
        /// expression is a generated name.
        /// </summary>
        private MatchResult MatchArgument(ArgumentBase first, ArgumentBase second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first.GetType() != second.GetType())
            {
                return null;
            }

            if (first is EmptyArgument)
            {
                return new MatchResult(first.Copy() as EmptyArgument, first, second, firstCodeFile, secondCodeFile, false);
            }

            var argumentFirst = first as Argument;
            var argumentSecond = second as Argument;
            if (argumentFirst.Name != argumentSecond.Name)
            {
                return null;
            }
            var argumentResolveResultFirst = this.ExpressionTypeCache.ResolveType(argumentFirst.Expression, firstCodeFile);
            var argumentResolveResultSecond = this.ExpressionTypeCache.ResolveType(argumentSecond.Expression, secondCodeFile);
            var argumentResult = this.MatchResolveResult(argumentResolveResultFirst, argumentResolveResultSecond, firstCodeFile, secondCodeFile, true);
            if (argumentResult == null)
            {
                return null;
            }

            var argument = first.Copy() as Argument;
            argument.Expression = argumentResult.ExtractedTree as Expression;
            var argumentResultFinal = new MatchResult(argument, first, second, firstCodeFile, secondCodeFile, false);
            argumentResultFinal.Combine(argumentResult);

            return argumentResultFinal;
        }

        /// <summary>
        /// Names are paired by position and the counts must agree. The rebuilt collection follows
        /// the first side's comma locations and span.
        /// </summary>
        private MatchResult MatchNameCollection(VariableNameCollection first, VariableNameCollection second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first.Count != second.Count)
            {
                return null;
            }

            var nameResults = new List<MatchResult>();
            for (int i = 0; i < first.Count; i++)
            {
                nameResults.Add(this.MatchVariableName(first[i], second[i], firstCodeFile, secondCodeFile));
            }

            if (nameResults.Any(r => r == null))
            {
                return null;
            }

            var results = nameResults.Select(r => r.ExtractedTree as VariableName);
            var variableNames = new VariableNameCollection(results.ToList(), first.CommaLocations, first.Span);
            variableNames.RelativeLocation = first.RelativeLocation;
            var variableNamesResult = new MatchResult(variableNames, first, second, firstCodeFile, secondCodeFile, false);
            variableNamesResult.Combine(nameResults);

            return variableNamesResult;
        }

        /// <summary>
        /// The resolved names go to TrySubstitute directly instead of TrySubstituteWithExpression,
        /// because VariableName.Name holds a SimpleName, not an expression. The array shape must
        /// also agree, and the result keeps a copy of the first side's array type.
        /// </summary>
        private MatchResult MatchVariableName(VariableName first, VariableName second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var variableTypeNameFirst = ExpressionTypeCache.ResolveType(first.Name, firstCodeFile);
            var variableTypeNameSecond = ExpressionTypeCache.ResolveType(second.Name, secondCodeFile);
            var nameResult = TrySubstitute(variableTypeNameFirst, variableTypeNameSecond, firstCodeFile, secondCodeFile);
            if (nameResult == null)
            {
                return null;
            }

            if(!this.IsArrayTypeNameInterChangable(first.ArrayType, second.ArrayType))
            {
                return null;
            }

            ArrayTypeName arrayType = null;
            if (first.ArrayType != null)
            {
                arrayType = first.ArrayType.Copy() as ArrayTypeName;
            }

            var variableName = first.Copy() as VariableName;
            variableName.Name = nameResult.ExtractedTree as SimpleName;
            variableName.ArrayType = arrayType;
            var variableNameResult = new MatchResult(variableName, first, second, firstCodeFile, secondCodeFile, false);
            variableNameResult.Combine(nameResult);

            return variableNameResult;
        }

        /// <summary>
        /// Walks nested array types in step: every level needs an equal Rank, and the walk returns
        /// true only when both sides run out together. Example: rank 2 against rank 2 with
        /// non-array elements recurses on (null, null) and returns true. A jagged array against a
        /// one-level array fails at the second level, where only one side is an ArrayTypeName.
        /// </summary>
        private bool IsArrayTypeNameInterChangable(ArrayTypeName first, ArrayTypeName second)
        {
            if (first == null && second == null)
            {
                return true;
            }

            if (first == null || second == null)
            {
                return false;
            }

            if (first.Rank == second.Rank)
            {
                return this.IsArrayTypeNameInterChangable(first.ElementTypeName as ArrayTypeName, second.ElementTypeName as ArrayTypeName);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Two absent initializers match with a null tree, and one absent initializer fails. Only
        /// pairs of ExpressionInitializer can match; every other initializer kind returns null,
        /// even when both sides share it.
        /// </summary>
        private MatchResult MatchInitializer(Initializer first, Initializer second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first == null && second == null)
            {
                return new MatchResult(null, first, second, firstCodeFile, secondCodeFile, false);
            }

            if (first == null || second == null)
            {
                return null;
            }

            if (first.GetType() != second.GetType())
            {
                return null;
            }

            if (first is ExpressionInitializer)
            {
                return this.MatchExpressionInitializer(first, second, firstCodeFile, secondCodeFile);
            }

            return null;
        }

        /// <summary>
        /// Resolves both initializer expressions and matches them with substitution allowed. A
        /// match that yields no tree is rejected here, because the copied initializer would
        /// otherwise be left with no expression. Two implicit instance results of the same type are
        /// one such case.
        /// </summary>
        private MatchResult MatchExpressionInitializer(Initializer first, Initializer second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var firstExpressionInextracter = first as ExpressionInitializer;
            var secondExpressionInextracter = second as ExpressionInitializer;
            var firstResult = this.ExpressionTypeCache.ResolveType(firstExpressionInextracter.Expression, firstCodeFile);
            var secondResult = this.ExpressionTypeCache.ResolveType(secondExpressionInextracter.Expression, secondCodeFile);
            var expressionResult = this.MatchResolveResult(firstResult, secondResult, firstCodeFile, secondCodeFile, true);
            if (expressionResult == null || expressionResult.ExtractedTree == null)
            {
                return null;
            }

            var expressionInitializer = first.Copy() as ExpressionInitializer;
            expressionInitializer.Expression = expressionResult.ExtractedTree as Expression;
            var expressionInitializerResult = new MatchResult(expressionInitializer, first, second, firstCodeFile, secondCodeFile, false);
            expressionInitializerResult.Combine(expressionResult);

            return expressionInitializerResult;
        }

        /// <summary>
        /// Same pattern as the Do loop, without a flag to compare: condition first, then body.
        /// </summary>
        private MatchResult MatchWhileStatement(WhileBlockStatement first, WhileBlockStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var expressionResult = this.MatchExpression(first.Expression, second.Expression, firstCodeFile, secondCodeFile);
            if (expressionResult == null)
            {
                return null;
            }

            var statementsResult = this.MatchStatements(first.Statements, second.Statements, firstCodeFile, secondCodeFile);
            if (statementsResult == null)
            {
                return null;
            }

            var whileBlockStatement = first.Copy() as WhileBlockStatement;
            whileBlockStatement.Expression = expressionResult.ExtractedTree as Expression;
            whileBlockStatement.Statements = statementsResult.ExtractedTree as StatementCollection;
            var whileBlockStatementResult = new MatchResult(whileBlockStatement, first, second, firstCodeFile, secondCodeFile, false);
            whileBlockStatementResult.Combine(expressionResult);
            whileBlockStatementResult.Combine(statementsResult);

            return whileBlockStatementResult;
        }

        private MatchResult MatchExpression(Expression first, Expression second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            // Two absent expressions, such as the control expression of two loops that declare
            // their variable, match with no tree.
            if (first == null && second == null)
                return new MatchResult(null, (List<Tree>)null, null, firstCodeFile, secondCodeFile, false);
            // An expression that cannot be resolved fails the match outright; there is no textual
            // comparison to fall back on.
            var firstExpressionResolveResult = ExpressionTypeCache.ResolveType(first, firstCodeFile);
            if (firstExpressionResolveResult == null)
            {
                return null;
            }

            var secondExpressionResolveResult = ExpressionTypeCache.ResolveType(second, secondCodeFile);
            if (secondExpressionResolveResult == null)
            {
                return null;
            }

            // Top-level expressions may be substituted whole. For example, x + 1 against y * 2 has
            // different operators and becomes a single generated name when the two types relate.
            var expressionResult = MatchResolveResult(firstExpressionResolveResult, secondExpressionResolveResult, firstCodeFile, secondCodeFile, true);
            return expressionResult;
        }

        /// <summary>
        /// Drops EmptyStatement entries from both lists, then pairs the remaining statements by
        /// position and sends each pair back through Match. A null list on either side fails. Two
        /// lists that are empty after filtering match and give an empty collection.
        /// </summary>
        private MatchResult MatchStatements(StatementCollection first, StatementCollection second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first == null || second == null)
            {
                return null;
            }

            var statementResults = new List<MatchResult>();
            var firstStatements = first.Where(s => !(s is EmptyStatement)).ToList();
            var secondStatements = second.Where(s => !(s is EmptyStatement)).ToList();

            if (firstStatements.Count != secondStatements.Count)
            {
                return null;
            }

            // Every pair is matched before the null check. Counter values taken by earlier pairs
            // stay used even when a later pair fails.
            for (int i = 0; i < firstStatements.Count; i++)
            {
                statementResults.Add(this.Match(firstStatements[i], secondStatements[i], firstCodeFile, secondCodeFile));
            }

            if (statementResults.Contains(null))
            {
                return null;
            }

            var results = statementResults.Select(r => r.ExtractedTree as Statement);
            // Unlike the other rebuilt collections, this one gets no comma locations and a default
            // span instead of the first side's layout.
            var matchStatements = new StatementCollection(results.ToList(), new List<VBParser.Location>(), new VBParser.Span());
            var matchStatementResult = new MatchResult(matchStatements, first, second, firstCodeFile, secondCodeFile, false);
            // Substitutions are copied straight from each statement result, in statement order,
            // instead of going through Combine.
            matchStatementResult.Substitutions.AddRange(statementResults.SelectMany(r => r.Substitutions));

            return matchStatementResult;
        }

        /// <summary>
        /// Both calls must resolve to a MemberCallResult for the same Member, so calls to different
        /// methods never match. The call is then matched with isDirectlySubstitutable false, so it
        /// cannot collapse into one variable. A result flagged IsCompletelySubstituted is rejected
        /// as well.
        /// </summary>
        private MatchResult MatchCallStatement(CallStatement first, CallStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var firstResolveResult = this.ExpressionTypeCache.ResolveType(first, firstCodeFile);
            var secondResolveResult = this.ExpressionTypeCache.ResolveType(second, secondCodeFile);
            if (!(firstResolveResult is MemberCallResult) || !(secondResolveResult is MemberCallResult) || (firstResolveResult as MemberCallResult).Member != (secondResolveResult as MemberCallResult).Member)
            {
                return null;
            }

            var callExpressionResult = this.MatchResolveResult(firstResolveResult, secondResolveResult, firstCodeFile, secondCodeFile, false);
            if (callExpressionResult == null)
            {
                return null;
            }

            if (callExpressionResult.IsCompletelySubstituted)
            {
                return null;
            }

            return callExpressionResult;
        }

        /// <summary>
        /// Target and source are each matched as expressions with substitution allowed.
        /// Substitutions are copied into the result with the target's first, then the source's.
        /// </summary>
        private MatchResult MatchAssignmentStatements(AssignmentStatement first, AssignmentStatement second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var firstTargetResult = MatchExpression(first.TargetExpression, second.TargetExpression, firstCodeFile, secondCodeFile);
            if (firstTargetResult == null)
            {
                return null;
            }

            if (firstTargetResult.ExtractedTree == null)
            {
                firstTargetResult = MatchExpression(first.TargetExpression, second.TargetExpression, firstCodeFile, secondCodeFile);
                firstTargetResult = MatchExpression(first.TargetExpression, second.TargetExpression, firstCodeFile, secondCodeFile);
                firstTargetResult = MatchExpression(first.TargetExpression, second.TargetExpression, firstCodeFile, secondCodeFile);
            }

            var secondSourceResult = MatchExpression(first.SourceExpression, second.SourceExpression, firstCodeFile, secondCodeFile);
            if (secondSourceResult == null)
            {
                return null;
            }

            var assignmentStatement = first.Copy() as AssignmentStatement;
            assignmentStatement.TargetExpression = firstTargetResult.ExtractedTree as Expression;
            assignmentStatement.SourceExpression = secondSourceResult.ExtractedTree as Expression;

            var assignmentStatementResult = new MatchResult(assignmentStatement, first, second, firstCodeFile, secondCodeFile, false);
            assignmentStatementResult.Substitutions.AddRange(firstTargetResult.Substitutions);
            assignmentStatementResult.Substitutions.AddRange(secondSourceResult.Substitutions);
            return assignmentStatementResult;
        }

        /// <summary>
        /// Central comparison for resolved expressions. isDirectlySubstitutable says whether this
        /// node, when it differs, may be replaced whole by a generated variable. Callers pass false
        /// where the node must stay as written, such as call statements, catch types and the type
        /// after New. Two nulls match with a null tree, and a single null fails.
        /// </summary>
        private MatchResult MatchResolveResult(ResolveResult first, ResolveResult second, CodeFile firstCodeFile, CodeFile secondCodeFile, bool isDirectlySubstitutable)
        {
            if (first == null && second == null)
            {
                return new MatchResult(null, (List<Tree>)null, null, firstCodeFile, secondCodeFile, false);
            }

            if (first == null || second == null)
            {
                return null;
            }

            // Results of different kinds can still match when both are constants with the same
            // integral value. For example, the literal 10 against a constant whose value is 10
            // copies the first side's tree and makes no substitution.
            if (first.GetType() != second.GetType())
            {
                if (first.IsConstant && second.IsConstant)
                {
                    // The values are compared as signed unless either is reported too big for
                    // signed, and then as unsigned unless either is negative. A pair that passes
                    // neither test falls through to substitution.
                    if (!first.IsIntegralConstantValueToBigForSigned() &&
                        !second.IsIntegralConstantValueToBigForSigned() &&
                        first.SignedIntegralValue == second.SignedIntegralValue)
                    {
                        return new MatchResult(first.Tree.Copy(), first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
                    }

                    if (!first.IsIntegralConstantValueNegative() &&
                        !second.IsIntegralConstantValueNegative() &&
                        first.UnsignedIntegralValue == second.UnsignedIntegralValue)
                    {
                        return new MatchResult(first.Tree.Copy(), first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
                    }
                }

                // Otherwise, results of different kinds can only be substituted whole, and only
                // when the caller allows it.
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, isDirectlySubstitutable);
            }

            // From here on both results have the same runtime type, so each pair of casts agrees.
            // A kind not listed below returns null.
            if (first is LocalVariableReferenceResult)
            {
                return this.MatchLocalVariableReferenceResult(first as LocalVariableReferenceResult, second as LocalVariableReferenceResult, firstCodeFile, secondCodeFile);
            }

            if (first is MemberCallResult)
            {
                return this.MatchMember(first as MemberCallResult, second as MemberCallResult, firstCodeFile, secondCodeFile, isDirectlySubstitutable);
            }

            if (first is InstanceTypeResult)
            {
                return this.MatchInstanceType(first as InstanceTypeResult, second as InstanceTypeResult, firstCodeFile, secondCodeFile);
            }

            if (first is LocalVariableReferenceResult)
            {
                return this.MatchLocalVariableReference(first as LocalVariableReferenceResult, second as LocalVariableReferenceResult, firstCodeFile, secondCodeFile);
            }

            if (first is LiteralTypeResult)
            {
                return this.MatchLiteralType(first as LiteralTypeResult, second as LiteralTypeResult, firstCodeFile, secondCodeFile);
            }

            if (first is TypeReferenceResult)
            {
                return this.MatchTypeReference(first as TypeReferenceResult, second as TypeReferenceResult, firstCodeFile, secondCodeFile);
            }

            if (first is BuildInBinaryOperatorResult)
            {
                return this.MatchBuildInBinaryOperator(first as BuildInBinaryOperatorResult, second as BuildInBinaryOperatorResult, firstCodeFile, secondCodeFile);
            }

            if (first is ArrayIndexResult)
            {
                return this.MatchArrayIndexResult(first as ArrayIndexResult, second as ArrayIndexResult, firstCodeFile, secondCodeFile, isDirectlySubstitutable);
            }

            if (first is BuildInUnaryOperatorResult)
            {
                return this.MatchBuildInUnaryOperatorResult(first as BuildInUnaryOperatorResult, second as BuildInUnaryOperatorResult, firstCodeFile, secondCodeFile);
            }

            if (first is EnumerationMemberResult)
            {
                return this.MatchEnumerationMemberResult(first as EnumerationMemberResult, second as EnumerationMemberResult, firstCodeFile, secondCodeFile);
            }

            if (first is ImplicitInstanceTypeResult)
            {
                return this.MatchImplicitInstanceTypeResult(first as ImplicitInstanceTypeResult, second as ImplicitInstanceTypeResult, firstCodeFile, secondCodeFile);
            }

            if (first is NewInstanceTypeResult)
            {
                return this.MatchNewInstanceTypeResult(first as NewInstanceTypeResult, second as NewInstanceTypeResult, firstCodeFile, secondCodeFile);
            }

            if (first is UserDefinedBinaryOperatorResult)
            {
                return this.MatchUserDefinedBinaryOperator(first as UserDefinedBinaryOperatorResult, second as UserDefinedBinaryOperatorResult, firstCodeFile, secondCodeFile);
            }

            if (first is UserDefinedUnaryOperatorResult)
            {
                return this.MatchUserDefinedUnaryOperatorResult(first as UserDefinedUnaryOperatorResult, second as UserDefinedUnaryOperatorResult, firstCodeFile, secondCodeFile);
            }

            if (first is ArgumentResult)
            {
                return this.MatchArgumentResult(first as ArgumentResult, second as ArgumentResult, firstCodeFile, secondCodeFile);
            }

            if (first is ParentheticalExpressionResult)
            {
                return this.MatchParentheticalExpressionResult(first as ParentheticalExpressionResult, second as ParentheticalExpressionResult, firstCodeFile, secondCodeFile);
            }

            return null;
        }

        /// <summary>
        /// The parentheses are kept and only the operand varies. A failing operand fails the whole
        /// expression instead of substituting it, although the operand itself may already have been
        /// substituted.
        /// </summary>
        private MatchResult MatchParentheticalExpressionResult(ParentheticalExpressionResult first, ParentheticalExpressionResult second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var operandResult = this.MatchResolveResult(first.OperandResult, second.OperandResult, firstCodeFile, secondCodeFile, true);
            if (operandResult == null)
            {
                return null;
            }

            var parentheticalExpression = first.Tree.Copy() as ParentheticalExpression;
            parentheticalExpression.Operand = operandResult.ExtractedTree as Expression;
            var parentheticalResult = new MatchResult(parentheticalExpression, first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
            parentheticalResult.Combine(operandResult);

            return parentheticalResult;
        }

        /// <summary>
        /// Keeps the argument node and matches only its expression, with substitution allowed.
        /// </summary>
        private MatchResult MatchArgumentResult(ArgumentResult first, ArgumentResult second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var expressionResult = this.MatchResolveResult(first.ExpressionResult, second.ExpressionResult, firstCodeFile, secondCodeFile, true);
            if (expressionResult == null)
            {
                return null;
            }

            var argument = first.Tree.Copy() as Argument;
            argument.Expression = expressionResult.ExtractedTree as Expression;
            var argumentResult = new MatchResult(argument, first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
            argumentResult.Combine(expressionResult);

            return argumentResult;
        }

        /// <summary>
        /// With the same result type and operator, the structure is kept and the operand is matched
        /// recursively. Otherwise, or if the operand fails, the whole expression is substituted;
        /// this fallback passes true regardless of the caller's flag.
        /// </summary>
        private MatchResult MatchUserDefinedUnaryOperatorResult(UserDefinedUnaryOperatorResult first, UserDefinedUnaryOperatorResult second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first.Type != second.Type || first.Operator != second.Operator)
            {
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, true);
            }

            var operandResult = this.MatchResolveResult(first.Operand, second.Operand, firstCodeFile, secondCodeFile, true);
            if (operandResult == null)
            {
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, true);
            }

            var unaryOperatorExpression = first.Tree.Copy() as UnaryOperatorExpression;
            unaryOperatorExpression.Operand = operandResult.ExtractedTree as Expression;
            var unaryOperatorResult = new MatchResult(unaryOperatorExpression, first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
            unaryOperatorResult.Combine(operandResult);

            return unaryOperatorResult;
        }

        /// <summary>
        /// Both operands are matched before either result is checked. If either fails, or the
        /// operators differ, the whole expression is substituted; otherwise both operands are
        /// rebuilt on a copy of the first expression.
        /// </summary>
        private MatchResult MatchUserDefinedBinaryOperator(UserDefinedBinaryOperatorResult first, UserDefinedBinaryOperatorResult second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first.Operator != second.Operator)
            {
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, true);
            }

            var firstOperandResult = this.MatchResolveResult(first.LeftOperand, second.LeftOperand, firstCodeFile, secondCodeFile, true);
            var secondOperandResult = this.MatchResolveResult(first.RightOperand, second.RightOperand, firstCodeFile, secondCodeFile, true);
            if (firstOperandResult == null || secondOperandResult == null)
            {
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, true);
            }

            var binaryOperatorExpression = first.Tree.Copy() as BinaryOperatorExpression;
            binaryOperatorExpression.LeftOperand = firstOperandResult.ExtractedTree as Expression;
            binaryOperatorExpression.RightOperand = secondOperandResult.ExtractedTree as Expression;
            var binaryOperatorResult = new MatchResult(binaryOperatorExpression, first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
            binaryOperatorResult.Combine(firstOperandResult);
            binaryOperatorResult.Combine(secondOperandResult);

            return binaryOperatorResult;
        }

        /// <summary>
        /// The created types are compared with substitution forbidden, so they must agree exactly.
        /// When they agree, the first New expression is copied as is. When they do not, the whole
        /// New expression may still be substituted.
        /// </summary>
        private MatchResult MatchNewInstanceTypeResult(NewInstanceTypeResult first, NewInstanceTypeResult second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            var instanceTypeResult = this.MatchResolveResult(first.InstanceType, second.InstanceType, firstCodeFile, secondCodeFile, false);
            if (instanceTypeResult == null)
            {
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, true);
            }
            
            return new MatchResult(first.Tree.Copy(), first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
        }

        /// <summary>
        /// Two implicit instance references of the same type match with no tree. MatchMember reads
        /// that null tree as a signal to rebuild the target from the first side's own syntax.
        /// </summary>
        private MatchResult MatchImplicitInstanceTypeResult(ImplicitInstanceTypeResult first, ImplicitInstanceTypeResult second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first.Type != second.Type)
            {
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, true);
            }
            
            return new MatchResult(null, (List<Tree>)null, null, firstCodeFile, secondCodeFile, false);
        }

        /// <summary>
        /// Local variable references are always substituted, even when both sides name the same
        /// local, so every local in the extracted tree becomes a generated name.
        /// </summary>
        private MatchResult MatchLocalVariableReferenceResult(LocalVariableReferenceResult first, LocalVariableReferenceResult second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, true);
        }

        /// <summary>
        /// An OperatorType of None never keeps structure and goes straight to substitution, as do
        /// differing types or operators.
        /// </summary>
        private MatchResult MatchBuildInUnaryOperatorResult(BuildInUnaryOperatorResult first, BuildInUnaryOperatorResult second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first.Type != second.Type || first.OperatorType != second.OperatorType || first.OperatorType == OperatorType.None)
            {
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, true);
            }

            var operandResult = this.MatchResolveResult(first.Operand, second.Operand, firstCodeFile, secondCodeFile, true);
            if (operandResult == null)
            {
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, true);
            }

            var unaryOperatorExpression = first.Tree.Copy() as UnaryOperatorExpression;
            unaryOperatorExpression.Operand = operandResult.ExtractedTree as Expression;
            var unaryOperatorResult = new MatchResult(unaryOperatorExpression, first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
            unaryOperatorResult.Combine(operandResult);

            return unaryOperatorResult;
        }

        /// <summary>
        /// The same enum type and value copy the first side's qualified expression; any difference
        /// substitutes the whole reference.
        /// </summary>
        private MatchResult MatchEnumerationMemberResult(EnumerationMemberResult first, EnumerationMemberResult second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first.Type != second.Type || first.EnumValue != second.EnumValue)
            {
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, true);
            }

            var extractedTree = first.Tree.Copy() as QualifiedExpression;
            return new MatchResult(extractedTree, first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
        }

        /// <summary>
        /// A differing qualifier Type substitutes the whole indexing expression regardless of the
        /// caller's flag. A failed qualifier or index match uses the caller's flag instead. Indexes
        /// are paired by position up to the first side's count.
        /// </summary>
        private MatchResult MatchArrayIndexResult(ArrayIndexResult first, ArrayIndexResult second, CodeFile firstCodeFile, CodeFile secondCodeFile, bool isDirectlySubstitutable)
        {
            if (first.Qualifier.Type != second.Qualifier.Type)
            {
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, true);
            }

            var qualifierResult = this.MatchResolveResult(first.Qualifier, second.Qualifier, firstCodeFile, secondCodeFile, true);
            if (qualifierResult == null)
            {
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, isDirectlySubstitutable);
            }

            var argumentResults = new List<MatchResult>();
            for (int i = 0; i < first.Arguments.Count; i++)
            {
                argumentResults.Add(this.MatchResolveResult(first.Arguments[i].ResolveResult, second.Arguments[i].ResolveResult, firstCodeFile, secondCodeFile, true));
            }

            if (argumentResults.Contains(null))
            {
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, isDirectlySubstitutable);
            }

            // The new argument list is built only from the matched index results; the target is
            // the matched qualifier.
            var arguments = TreeNodeCreateHelper.GetNewArgumentCollection(argumentResults);

            var callOrIndexExpression = first.Tree.Copy() as CallOrIndexExpression;
            callOrIndexExpression.TargetExpression = qualifierResult.ExtractedTree as Expression;
            callOrIndexExpression.Arguments = arguments;
            var callOrIndexResult = new MatchResult(callOrIndexExpression, first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
            callOrIndexResult.Combine(qualifierResult);
            callOrIndexResult.Combine(argumentResults);

            return callOrIndexResult;
        }

        /// <summary>
        /// Matches two uses of a member. The same Member with the same argument shape (both without
        /// arguments, or the same count) keeps the structure; anything else is substituted whole if
        /// the caller allows it. The qualifier and every argument are matched with substitution
        /// allowed, and the result tree is rebuilt according to the first side's syntax.
        /// </summary>
        private MatchResult MatchMember(MemberCallResult first, MemberCallResult second, CodeFile firstCodeFile, CodeFile secondCodeFile, bool isDirectlySubstitutable)
        {
            // With no syntax on one side there is nothing to copy or substitute, so this fails
            // with no fallback.
            if (first.Tree == null || second.Tree == null)
            {
                return null;
            }

            // Example: Foo() against Foo(1) differs in shape, empty against one argument, and goes
            // to substitution, while Foo(a) against Foo(b) goes on with one argument pair.
            if (first.Member != second.Member || IsNullOrEmpty(first.Arguments) && !IsNullOrEmpty(second.Arguments) || !IsNullOrEmpty(first.Arguments) && IsNullOrEmpty(second.Arguments) || (!IsNullOrEmpty(first.Arguments) && !IsNullOrEmpty(second.Arguments) && first.Arguments.Count != second.Arguments.Count))
            {
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, isDirectlySubstitutable);
            }

            var qualifierResult = this.MatchResolveResult(first.Qualifier, second.Qualifier, firstCodeFile, secondCodeFile, true);
            if (qualifierResult == null)
            {
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, isDirectlySubstitutable);
            }

            List<MatchResult> argumentResults = null;
            // An empty argument list also takes this branch and yields an empty result list; only
            // a null list leaves argumentResults null.
            if (first.Arguments != null)
            {
                argumentResults = new List<MatchResult>();
                for (int i = 0; i < first.Arguments.Count; i++)
                {
                    argumentResults.Add(this.MatchResolveResult(first.Arguments[i].ResolveResult, second.Arguments[i].ResolveResult, firstCodeFile, secondCodeFile, true));
                }
                
                if (argumentResults.Contains(null))
                {
                    return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, isDirectlySubstitutable);
                }
            }

            MatchResult result;
            // A qualifier with no extracted tree, such as no qualifier at all or an implicit
            // instance, means the target has to come from the first side's own syntax.
            if (qualifierResult.ExtractedTree == null)
            {
                // New expressions are rebuilt with the matched arguments in place of the
                // originals.
                if (first.Tree is NewExpression || (first.Tree as VBParser.Tree) is NewAggregateExpression)
                {
                    var newInstanceExpression = TreeNodeCreateHelper.GetNewNewInstanceExpression(first.Tree as Expression, argumentResults);
                    result = new MatchResult(newInstanceExpression, first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
                }
                else if (first.Tree is CallStatement || first.Tree is CallOrIndexExpression)
                {
                    var targetExpression = GetTargetExpression(first, qualifierResult);
                    result = GetCallStatementOrExpressionResult(first, second, firstCodeFile, secondCodeFile, argumentResults, targetExpression);
                }
                else if (first.Tree is SimpleNameExpression)
                {
                    var simpleNameExpression = first.Tree.Copy() as SimpleNameExpression;
                    result = new MatchResult(simpleNameExpression, first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
                }
                else if (first.Tree is Argument)
                {
                    // A member wrapped in an Argument is unpacked the same way, by the kind of its
                    // inner expression; any other kind throws.
                    var argument = first.Tree as Argument;
                    if (argument.Expression is NewExpression || argument.Expression is NewAggregateExpression)
                    {
                        var newInstanceExpression = TreeNodeCreateHelper.GetNewNewInstanceExpression(argument.Expression, argumentResults);
                        result = new MatchResult(newInstanceExpression, first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
                    }
                    else if (argument.Expression is CallOrIndexExpression)
                    {
                        var targetExpression = GetTargetExpression(first, qualifierResult);
                        result = GetCallStatementOrExpressionResult(first, second, firstCodeFile, secondCodeFile, argumentResults, targetExpression);
                    }
                    else if (argument.Expression is SimpleNameExpression)
                    {
                        var simpleNameExpression = argument.Expression.Copy() as SimpleNameExpression;
                        result = new MatchResult(simpleNameExpression, first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                else
                {
                    // Any other syntax with no qualifier tree fails the match.
                    return null;
                }
            }
            else
            {
                // With a qualifier tree, the member is attached to the matched qualifier. Calls
                // get a new qualified target, and a simple name or qualified name becomes
                // Qualifier.Name, using a copy of the first side's name.
                if (first.Tree is CallStatement || first.Tree is CallOrIndexExpression)
                {
                    var targetExpression = GetTargetExpression(first, qualifierResult);
                    result = GetCallStatementOrExpressionResult(first, second, firstCodeFile, secondCodeFile, argumentResults, targetExpression);
                }
                else if (first.Tree is SimpleNameExpression)
                {
                    var qualifiedExpression = TreeNodeCreateHelper.GetNewQualifiedExpression((qualifierResult.ExtractedTree as Expression), (first.Tree as SimpleNameExpression).Name.Copy() as SimpleName);
                    result = new MatchResult(qualifiedExpression, first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
                }
                else if (first.Tree is QualifiedExpression)
                {
                    var qualifiedExpression = TreeNodeCreateHelper.GetNewQualifiedExpression((qualifierResult.ExtractedTree as Expression), (first.Tree as QualifiedExpression).Name.Copy() as SimpleName);
                    result = new MatchResult(qualifiedExpression, first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
                }
                else if (first.Tree is Argument)
                {
                    var targetExpression = GetTargetExpression(first, qualifierResult);
                    result = GetCallStatementOrExpressionResult(first, second, firstCodeFile, secondCodeFile, argumentResults, targetExpression);
                }
                else
                {
                    return null;
                }
            }

            // Argument substitutions are combined before the qualifier's.
            result.Combine(argumentResults);
            result.Combine(qualifierResult);

            return result;
        }

        /// <summary>
        /// Builds the call node that fits the first side's syntax. An Argument yields a new
        /// call-or-index expression whose recorded first original is the argument's inner
        /// expression, not the Argument itself. A CallStatement yields a new statement built with
        /// the first statement as template, and a CallOrIndexExpression yields a new one; any other
        /// syntax throws.
        /// </summary>
        private static MatchResult GetCallStatementOrExpressionResult(MemberCallResult first, MemberCallResult second, CodeFile firstCodeFile, CodeFile secondCodeFile, List<MatchResult> argumentResults, Expression targetExpression)
        {
            MatchResult result;
            if (first.Tree is Argument)
            {
                var argument = first.Tree as Argument;
                var newCallOrIndexExpression = TreeNodeCreateHelper.GetNewCallOrIndexExpression(targetExpression, argumentResults);
                result = new MatchResult(newCallOrIndexExpression, argument.Expression, second.Tree, firstCodeFile, secondCodeFile, false);
            }
            else if (first.Tree is CallStatement)
            {
                var newCallStatement = TreeNodeCreateHelper.GetNewCallStatement(targetExpression, argumentResults, first.Tree as CallStatement);
                result = new MatchResult(newCallStatement, first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
            }
            else if (first.Tree is CallOrIndexExpression)
            {
                var newCallOrIndexExpression = TreeNodeCreateHelper.GetNewCallOrIndexExpression(targetExpression, argumentResults);
                result = new MatchResult(newCallOrIndexExpression, first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
            }
            else
            {
                throw new Exception();
            }

            return result;
        }

        /// <summary>
        /// With no qualifier tree, the first side's original target is copied; only a generic
        /// qualified expression or a simple name expression is accepted, and anything else throws.
        /// With a qualifier tree, a new Qualifier.Name target is built from Member.Name instead of
        /// from the source text.
        /// </summary>
        private static Expression GetTargetExpression(MemberCallResult first, MatchResult qualifierResult)
        {
            Expression targetExpression;
            if (qualifierResult.ExtractedTree == null)
            {
                var qualifierTreeNode = GetOriginalTargetExpression(first.Tree);
                if (qualifierTreeNode is GenericQualifiedExpression)
                {
                    targetExpression = qualifierTreeNode.Copy() as GenericQualifiedExpression;
                }
                else if (qualifierTreeNode is SimpleNameExpression)
                {
                    targetExpression = qualifierTreeNode.Copy() as SimpleNameExpression;
                }
                else
                {
                    throw new Exception();
                }
            }
            else
            {
                var simpleName = TreeNodeCreateHelper.GetNewSimpleName(first.Member.Name);
                targetExpression = TreeNodeCreateHelper.GetNewQualifiedExpression((qualifierResult.ExtractedTree as Expression), simpleName);
            }

            return targetExpression;
        }

        /// <summary>
        /// Unwraps Arguments recursively until a call statement or a call-or-index expression
        /// supplies its target expression; other trees throw.
        /// </summary>
        private static Expression GetOriginalTargetExpression(Tree callStatementOrExpression)
        {
            if (callStatementOrExpression is CallStatement)
            {
                return (callStatementOrExpression as CallStatement).TargetExpression;
            }
            else if (callStatementOrExpression is CallOrIndexExpression)
            {
                return (callStatementOrExpression as CallOrIndexExpression).TargetExpression;
            }
            else if (callStatementOrExpression is Argument)
            {
                return GetOriginalTargetExpression((callStatementOrExpression as Argument).Expression);
            }
            else
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// True for a null list and for an empty list, so MatchMember treats both as having no
        /// arguments.
        /// </summary>
        private static bool IsNullOrEmpty(List<ResolveResultArgument> arguments)
        {
            return !(arguments != null && arguments.Count != 0);
        }

        /// <summary>
        /// The InstanceType and Type must both be equal, or the whole reference is substituted. The
        /// tree comes from the first side, else the second, else a new InstanceExpression with the
        /// default instance type and a fixed relative location, so a match here never has a null
        /// tree.
        /// </summary>
        private MatchResult MatchInstanceType(InstanceTypeResult first, InstanceTypeResult second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first.InstanceType != second.InstanceType)
            {
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, isDirectlySubstitutable: true);
            }

            if (first.Type != second.Type)
            {
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, isDirectlySubstitutable: true);
            }

            Tree extractedTree;
            if (first.Tree != null)
            {
                extractedTree = first.Tree.Copy();
            }
            else if (second.Tree != null)
            {
                extractedTree = second.Tree.Copy();
            }
            else
            {
                InstanceExpression implicitInstanceReferenceTreeNode = new VBParser.InstanceExpression(default(InstanceType), default(Span));
                implicitInstanceReferenceTreeNode.RelativeLocation = new VBParser.Location(1, 1, 2);
                extractedTree = implicitInstanceReferenceTreeNode;
            }

            return new MatchResult(extractedTree, first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
        }

        private MatchResult MatchLocalVariableReference(LocalVariableReferenceResult first, LocalVariableReferenceResult second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, isDirectlySubstitutable: true);
        }

        /// <summary>
        /// Equal scanned literals copy the first tree. Different ones, such as 1 against 2, are
        /// substituted whole when their types relate.
        /// </summary>
        private MatchResult MatchLiteralType(LiteralTypeResult first, LiteralTypeResult second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first.ScannedLiteral != second.ScannedLiteral)
            {
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, isDirectlySubstitutable: true);
            }

            var extractedTree = first.Tree.Copy();
            return new MatchResult(extractedTree, first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
        }

        /// <summary>
        /// Type references never take part in substitution: different types fail outright. When the
        /// first side has no tree, the match succeeds with a null tree.
        /// </summary>
        private MatchResult MatchTypeReference(TypeReferenceResult first, TypeReferenceResult second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first.Type != second.Type)
            {
                return null;
            }

            Tree extractedTree;
            if (first.Tree != null)
            {
                extractedTree = first.Tree.Copy();
            }
            else
            {
                extractedTree = null;
            }

            return new MatchResult(extractedTree, first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
        }

        /// <summary>
        /// The same OperatorType keeps the structure, and both operands are matched with
        /// substitution allowed. Example: a + 1 against b + 1, with a and b locals, gives newVarN +
        /// 1 with one substitution, because the equal literals are copied. Different operators
        /// substitute the whole expression.
        /// </summary>
        private MatchResult MatchBuildInBinaryOperator(BuildInBinaryOperatorResult first, BuildInBinaryOperatorResult second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (first.OperatorType != second.OperatorType)
            {
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, isDirectlySubstitutable: true);
            }

            var firstOperandResult = this.MatchResolveResult(first.LeftOperand, second.LeftOperand, firstCodeFile, secondCodeFile, isDirectlySubstitutable: true);
            var secondOperandResult = this.MatchResolveResult(first.RightOperand, second.RightOperand, firstCodeFile, secondCodeFile, isDirectlySubstitutable: true);
            if (firstOperandResult == null || secondOperandResult == null)
            {
                return TrySubstituteWithExpression(first, second, firstCodeFile, secondCodeFile, isDirectlySubstitutable: true);
            }

            Expression expression;
            // A TypeOf expression is also reported as a built-in binary result. Its right
            // operand's matched tree is placed into the Target slot as a TypeName.
            if (first.Tree is TypeOfExpression)
            {
                var typeOfExpression = first.Tree.Copy() as TypeOfExpression;
                typeOfExpression.Operand = firstOperandResult.ExtractedTree as Expression;
                typeOfExpression.Target = secondOperandResult.ExtractedTree as TypeName;
                expression = typeOfExpression;
            }
            else
            {
                var binaryExpression = first.Tree.Copy() as BinaryOperatorExpression;
                binaryExpression.LeftOperand = firstOperandResult.ExtractedTree as Expression;
                binaryExpression.RightOperand = secondOperandResult.ExtractedTree as Expression;
                expression = binaryExpression;
            }

            MatchResult binaryOperatorResult = new MatchResult(expression, first.Tree, second.Tree, firstCodeFile, secondCodeFile, false);
            binaryOperatorResult.Combine(firstOperandResult);
            binaryOperatorResult.Combine(secondOperandResult);

            return binaryOperatorResult;
        }

        /// <summary>
        /// Returns the type that both sides widen to. Identical types give that type, and if one
        /// type is a subtype of the other or widens to it, the other type is returned. For example,
        /// if IsSubTypeOfOrHasWideningTo reports that Integer widens to Long, Integer with Long
        /// gives Long. Unrelated or null types give null, which blocks substitution.
        /// </summary>
        private static TypeDeclaration MostSpecificType(TypeDeclaration first, TypeDeclaration second)
        {
            if (first == null || second == null)
            {
                return null;
            }

            if (first == second)
            {
                return first;
            }
            else if (first.IsSubTypeOfOrHasWideningTo(second))
            {
                return second;
            }
            else if (second.IsSubTypeOfOrHasWideningTo(first))
            {
                return first;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Wraps a substitution in a SimpleNameExpression with a default span, so it can stand
        /// wherever an expression is expected. Returns null when the caller forbids substitution or
        /// TrySubstitute refuses. The result carries true in the last constructor argument, as
        /// GetSubstitutedResult's does.
        /// </summary>
        private static MatchResult TrySubstituteWithExpression(ResolveResult first, ResolveResult second, CodeFile firstCodeFile, CodeFile secondCodeFile, bool isDirectlySubstitutable)
        {
            if (!isDirectlySubstitutable)
            {
                return null;
            }

            var result = TrySubstitute(first, second, firstCodeFile, secondCodeFile);
            if (result == null)
            {
                return null;
            }

            var simpleName = result.ExtractedTree as SimpleName;
            var simpleNameExpression = new SimpleNameExpression(simpleName, default(Span));
            var simpleNameExpressionResult = new MatchResult(simpleNameExpression, first.Tree, second.Tree, firstCodeFile, secondCodeFile, true);
            simpleNameExpressionResult.Combine(result);

            return simpleNameExpressionResult;
        }

        /// <summary>
        /// Substitution needs related types (see MostSpecificType) and both results Initialized.
        /// The checks run in that order, and either failure returns null before any counter value
        /// is taken.
        /// </summary>
        private static MatchResult TrySubstitute(ResolveResult first, ResolveResult second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            if (MostSpecificType(first.Type, second.Type) == null)
            {
                return null;
            }

            if (!first.Initialized || !second.Initialized)
            {
                return null;
            }

            var result = GetSubstitutedResult(first, second, firstCodeFile, secondCodeFile);
            return result;
        }

        /// <summary>
        /// Creates one fresh SubstitutedVariableName and records a MatchSubstitution with both
        /// original trees, both resolve results, the common type and the new name. A side without a
        /// tree is recorded as a new InstanceExpression, so the substitution always holds two
        /// trees.
        /// </summary>
        private static MatchResult GetSubstitutedResult(ResolveResult first, ResolveResult second, CodeFile firstCodeFile, CodeFile secondCodeFile)
        {
            // Each call takes one counter value, newVar0 and then newVar1 for example, whether or
            // not the enclosing match later succeeds.
            var extractedTree = new SubstitutedVariableName(string.Format("newVar{0}", varNum++));
            MatchResult result = new MatchResult(extractedTree, first.Tree, second.Tree, firstCodeFile, secondCodeFile, true);

            var substitution = new MatchSubstitution(
                first.Tree ?? new InstanceExpression(default(InstanceType), default(Span)),
                second.Tree ?? new InstanceExpression(default(InstanceType), default(Span)),
                first,
                second,
                MostSpecificType(first.Type, second.Type),
                extractedTree);

            // Name candidates come from either side's simple names; other expression kinds add
            // none.
            AddPotentialName(substitution, first.Tree);
            AddPotentialName(substitution, second.Tree);

            result.Substitutions.Add(substitution);

            return result;
        }

        /// <summary>
        /// Only a SimpleNameExpression, unwrapped to its SimpleName, or a bare SimpleName
        /// contributes a name. For example, count against total adds both names, while count
        /// against x + 1 adds only count.
        /// </summary>
        private static void AddPotentialName(MatchSubstitution substitution, Tree originalExpression)
        {
            if (originalExpression is SimpleNameExpression)
            {
                AddPotentialName(substitution, (originalExpression as SimpleNameExpression).Name);
            }
            else if (originalExpression is SimpleName)
            {
                substitution.PotentialNames.Add((originalExpression as SimpleName).Name);
            }
        }
    }
}
