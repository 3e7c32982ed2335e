/*
 * Decides, for one variable, how it is first touched when a run of VB statements executes in
 * order: read first, written first, declared, touched in a way that depends on control flow, or
 * not touched. Statements are split by kind down to their expressions, which ExpressionTypeCache
 * turns into ResolveResult trees, and those trees are walked until a reference to the variable
 * turns up. Every combiner shares one rule: FirstRead, FirstWritten and Declared end the scan at
 * once, IndecisivelyUsed is remembered while scanning goes on, and NotUsed changes nothing. A
 * boolean flag passed down the walk says whether a direct hit on the variable counts as a write
 * (assignment target, loop control slot, declared name) or as a read. A write found inside a loop
 * body or a conditional branch is downgraded to IndecisivelyUsed, while a read there is still
 * reported as FirstRead.
 */
using VBParser;
using EVLAFEN.DejaVu.ResolveResults;
using Microsoft.VisualBasic;
using EVLAFEN.DejaVu.Members;

namespace EVLAFEN.DejaVu.Unify
{
    /// <summary>
    /// Holds nothing but the cache, so one instance can be asked about any number of variables and
    /// ranges; each answer comes from walking the given syntax again on every call.
    /// </summary>
    public class DependencyAnalyzer
    {
        /// <summary>
        /// Every ResolveResult inspected here comes from this cache; resolving against the CodeFile
        /// is what lets a name in an expression be compared with the MemberDeclaration being
        /// tracked.
        /// </summary>
        public ExpressionTypeCache ExpressionTypeCache { get; private set; }

        /// <summary>
        /// The cache is stored as given, with no null check.
        /// </summary>
        public DependencyAnalyzer(ExpressionTypeCache expressionTypeCache)
        {
            ExpressionTypeCache = expressionTypeCache;
        }

        /// <summary>
        /// Scans collection[fromIndex] up to but not including collection[toIndex], in order, and
        /// returns the first decisive Usage. For three statements giving NotUsed, IndecisivelyUsed,
        /// NotUsed the answer is IndecisivelyUsed; for NotUsed, IndecisivelyUsed, FirstRead it is
        /// FirstRead, because a decisive result overrides the remembered fallback. When fromIndex
        /// &gt;= toIndex no statement is examined and NotUsed comes back. Unlike the private
        /// overload there is no null check on the collection, and the bounds are used as given.
        /// </summary>
        public Usage IsWrittenBeforeReadInStatementCollection(StatementCollection collection,MemberDeclaration variable,CodeFile codefile,int fromIndex,int toIndex)
        {
            // Can only move from NotUsed to IndecisivelyUsed; decisive answers are returned
            // directly rather than stored.
            Usage result = Usage.NotUsed;
            for (int i = fromIndex;i<toIndex;i++)
            {
                // Each statement is judged on its own through the type dispatcher; nothing carries
                // over between iterations except the fallback value.
                Usage usage = IsWrittenBeforeReadIn(collection[i], variable, codefile);
                switch (usage)
                {
                    case Usage.IndecisivelyUsed:
                    case Usage.NotUsed:
                        // Both non-decisive values share this case so the loop continues; only
                        // IndecisivelyUsed changes the fallback.
                        if (usage == Usage.IndecisivelyUsed)
                            result = Usage.IndecisivelyUsed;
                        break;
                    // FirstRead, FirstWritten and Declared end the scan, since later statements
                    // cannot change which access came first.
                    default:
                        return usage;
                }
            }
            return result;
        }

        /// <summary>
        /// Whole-collection form used for nested bodies such as loop and branch blocks, with the
        /// same combining rule as the range form; a null collection counts as NotUsed.
        /// </summary>
        private Usage IsWrittenBeforeReadInStatementCollection(StatementCollection collection,MemberDeclaration variable,CodeFile codefile)
        {
            Usage result = Usage.NotUsed;            
            if (collection == null)
                return result;
            foreach (Statement i in collection)
            {
                // Statements are visited in collection order, which is taken as execution order.
                Usage usage = IsWrittenBeforeReadIn(i, variable, codefile);
                switch (usage)
                {
                    case Usage.IndecisivelyUsed:
                    case Usage.NotUsed:
                        if (usage == Usage.IndecisivelyUsed)
                            result = Usage.IndecisivelyUsed;
                        break;
                    default:
                        return usage;
                }
            }
            return result;
        }

        /// <summary>
        /// Routes a statement to its handler by runtime type. A statement kind with no branch here
        /// returns NotUsed and its contents are not inspected.
        /// </summary>
        private Usage IsWrittenBeforeReadIn(Statement statement, MemberDeclaration variable,CodeFile codeFile)
        {
            // Assignments are tested first; the order only matters if one of these statement types
            // derives from another, in which case the first matching test decides.
            if (statement is AssignmentStatement)
                return IsWrittenBeforeReadInAssignmentStatements(statement as AssignmentStatement, variable, codeFile);
            if (statement is CallStatement)
                return IsWrittenBeforeReadInCallStatement(statement as CallStatement, variable, codeFile);
            if (statement is WhileBlockStatement)
                return IsWrittenBeforeReadInWhileStatement(statement as WhileBlockStatement, variable, codeFile);
            if (statement is LocalDeclarationStatement)
                return IsWrittenBeforeReadInLocalDeclarationStatement(statement as LocalDeclarationStatement, variable, codeFile);
            if (statement is IfBlockStatement)
                return IsWrittenBeforeReadInIfBlockStatement(statement as IfBlockStatement, variable, codeFile);
            if (statement is ElseBlockStatement)
                return IsWrittenBeforeReadInElseBlockStatement(statement as ElseBlockStatement, variable, codeFile);
            if (statement is ElseIfBlockStatement)
                return IsWrittenBeforeReadInElseIfBlockStatement(statement as ElseIfBlockStatement, variable, codeFile);
            if (statement is ElseIfStatement)
                return IsWrittenBeforeReadInElseIfStatement(statement as ElseIfStatement, variable, codeFile);
            if (statement is ForEachBlockStatement)
                return IsWrittenBeforeReadInForEachBlockStatement(statement as ForEachBlockStatement, variable, codeFile);
            if (statement is ForBlockStatement)
                return IsWrittenBeforeReadInForBlockStatement(statement as ForBlockStatement, variable, codeFile);
            if (statement is CompoundAssignmentStatement)
                return IsWrittenBeforeReadInCompoundAssignmentStatement(statement as CompoundAssignmentStatement, variable, codeFile);
            if (statement is DoBlockStatement)
                return IsWrittenBeforeReadInDoBlock(statement as DoBlockStatement, variable, codeFile);
            if (statement is ReturnStatement)
                return IsWrittenBeforeReadInReturnStatement(statement as ReturnStatement, variable, codeFile);
            // A Select reads its expression first; its cases are not scanned.
            if (statement is SelectBlockStatement)
                return IsWrittenBeforeReadInExpression((statement as SelectBlockStatement).Expression, variable, codeFile, false);
            return Usage.NotUsed;
        }

        /// <summary>
        /// A return only evaluates its expression, so any match there is a read.
        /// </summary>
        private Usage IsWrittenBeforeReadInReturnStatement(ReturnStatement statement, MemberDeclaration variable,CodeFile codeFile)
        {
            return IsWrittenBeforeReadInExpression(statement.Expression, variable, codeFile, false);
        }
        
        /// <summary>
        /// The loop's Expression is examined before the body, as a read, and a decisive result
        /// there is returned unchanged. In the body a read is still returned as FirstRead, but
        /// FirstWritten becomes IndecisivelyUsed: for Do While c, x = 1, Loop the variable x is
        /// reported as IndecisivelyUsed, while Do While x &gt; 0 reports FirstRead from the
        /// condition.
        /// </summary>
        private Usage IsWrittenBeforeReadInDoBlock(DoBlockStatement statement, MemberDeclaration variable, CodeFile codeFile)
        {
            Usage result = Usage.NotUsed;
            Usage usage = IsWrittenBeforeReadInExpression(statement.Expression, variable, codeFile, false);
            switch(usage)
            {
                case Usage.IndecisivelyUsed:
                case Usage.NotUsed:
                    if (usage == Usage.IndecisivelyUsed)
                        result = Usage.IndecisivelyUsed;
                    // The body is scanned only after the condition has said nothing decisive.
                    Usage usage2 = IsWrittenBeforeReadInStatementCollection(statement.Statements, variable, codeFile);
                    switch (usage2)
                    {
                        case Usage.FirstRead:
                        case Usage.Declared:                        
                            return usage2;
                        // A write in the body might never run, so it cannot prove the variable is
                        // written first.
                        case Usage.FirstWritten: return Usage.IndecisivelyUsed;
                        case Usage.IndecisivelyUsed: 
                            result = Usage.IndecisivelyUsed; break;
                    }
                    return result;
                default:
                    return usage;
            }            
        }

        /// <summary>
        /// The target is examined before the source and both with the write flag off, so x += 1 for
        /// variable x reports FirstRead: the compound form uses the old value before storing. A
        /// decisive target result returns before the source is resolved at all.
        /// </summary>
        private Usage IsWrittenBeforeReadInCompoundAssignmentStatement(CompoundAssignmentStatement statement, MemberDeclaration variable,CodeFile codeFile)
        {
            Usage result = Usage.NotUsed;
            // Write flag is false on purpose, unlike a plain assignment target.
            Usage usage = IsWrittenBeforeReadInExpression(statement.TargetExpression, variable, codeFile, false);
            switch (usage)
            {
                case Usage.IndecisivelyUsed:
                case Usage.NotUsed:
                    if (usage == Usage.IndecisivelyUsed)
                        result = Usage.IndecisivelyUsed;
                    Usage usage2 = IsWrittenBeforeReadInExpression(statement.SourceExpression, variable, codeFile, false);
                    switch (usage2)
                    {
                        case Usage.IndecisivelyUsed:
                        case Usage.NotUsed:
                            if (usage2 == Usage.IndecisivelyUsed)
                                result = Usage.IndecisivelyUsed;
                            break;
                        default:
                            return usage2;
                    }
                    return result;
                default:
                    return usage;
            }     
        }

        /// <summary>
        /// Checks the loop header in this order: lower bound, upper bound, optional step, control
        /// slot, then the body. Bounds and step are reads and the control slot is a write. For x =
        /// 1 To n with x as the variable gives FirstWritten from the control slot, while For i = x
        /// To 10 gives FirstRead from the lower bound, because bounds are checked before the
        /// control slot.
        /// </summary>
        private Usage IsWrittenBeforeReadInForBlockStatement(ForBlockStatement statement, MemberDeclaration variable, CodeFile codeFile)
        {
            Usage result = Usage.NotUsed;
            Usage usage = IsWrittenBeforeReadInExpression(statement.LowerBoundExpression, variable, codeFile, false);
            switch (usage)
            {
                case Usage.IndecisivelyUsed:
                case Usage.NotUsed:
                    if (usage == Usage.IndecisivelyUsed)
                        result = Usage.IndecisivelyUsed;
                    Usage usage2 = IsWrittenBeforeReadInExpression(statement.UpperBoundExpression, variable, codeFile, false);
                    // Any decisive upper-bound result is returned, matching the switches used for
                    // the other parts.
                    if (usage2 != Usage.IndecisivelyUsed && usage2 != Usage.NotUsed)
                        return usage2;
                    if (usage2 == Usage.IndecisivelyUsed)
                        result = Usage.IndecisivelyUsed;
                    // With no Step clause this part is skipped and contributes NotUsed.
                    if (statement.StepExpression != null)
                    {
                        Usage usage3 = IsWrittenBeforeReadInExpression(statement.StepExpression, variable, codeFile, false);
                        switch (usage3)
                        {
                            case Usage.IndecisivelyUsed:
                            case Usage.NotUsed:
                                if (usage3 == Usage.IndecisivelyUsed)
                                    result = Usage.IndecisivelyUsed;
                                break;
                            default:
                                return usage3;
                        }
                    }
                    // A control slot without a declarator is an existing expression resolved with
                    // the write flag on, giving FirstWritten on a match; a declared control
                    // variable goes through the declarator path, where a matching name comes back
                    // as Declared.
                    if (statement.ControlVariableDeclarator == null)
                    {
                        Usage usage4 = IsWrittenBeforeReadInExpression(statement.ControlExpression, variable, codeFile, true);

                        switch (usage4)
                        {
                            case Usage.IndecisivelyUsed:
                            case Usage.NotUsed:
                                if (usage4 == Usage.IndecisivelyUsed)
                                    result = Usage.IndecisivelyUsed;
                                break;
                            default:
                                return usage4;
                        }
                    }
                    else
                    {
                        Usage usage5 = IsWrittenBeforeReadInVariableDeclarator(statement.ControlVariableDeclarator, variable, codeFile);
                        switch (usage5)
                        {
                            case Usage.IndecisivelyUsed:
                            case Usage.NotUsed:
                                if (usage5 == Usage.IndecisivelyUsed)
                                    result = Usage.IndecisivelyUsed;
                                break;
                            default:
                                return usage5;
                        }
                    }

                    // Body handling matches the other loops: reads and declarations pass through,
                    // writes become IndecisivelyUsed because the body may run zero times.
                    Usage usage6 = IsWrittenBeforeReadInStatementCollection(statement.Statements, variable, codeFile);
                    switch (usage6)
                    {
                        case Usage.FirstRead:
                        case Usage.Declared:
                            return usage6;
                        case Usage.FirstWritten:
                            return Usage.IndecisivelyUsed;
                        case Usage.IndecisivelyUsed:
                            result = Usage.IndecisivelyUsed;
                            break;
                    }
                    return result;
                default:
                    return usage;
            }     
        }

        /// <summary>
        /// The collection expression is read first, then the control slot is written, then the body
        /// is scanned; For Each x In x therefore reports FirstRead for x, because the collection is
        /// checked before the control slot.
        /// </summary>
        private Usage IsWrittenBeforeReadInForEachBlockStatement(ForEachBlockStatement statement, MemberDeclaration variable, CodeFile codeFile)
        {
            Usage result = Usage.NotUsed;
            Usage usage = IsWrittenBeforeReadInExpression(statement.CollectionExpression, variable, codeFile, false);
            switch (usage)
            {
                case Usage.IndecisivelyUsed:
                case Usage.NotUsed:
                    if (usage == Usage.IndecisivelyUsed)
                        result = Usage.IndecisivelyUsed;

                    // Same two shapes as in the For handler: a bare control expression gives
                    // FirstWritten on a match, a declarator gives Declared through its name.
                    if (statement.ControlVariableDeclarator == null)
                    {
                        Usage usage2 = IsWrittenBeforeReadInExpression(statement.ControlExpression, variable, codeFile, true);
                        switch (usage2)
                        {
                            case Usage.IndecisivelyUsed:
                            case Usage.NotUsed:
                                if (usage2 == Usage.IndecisivelyUsed)
                                    result = Usage.IndecisivelyUsed;
                                break;
                            default:
                                return usage2;
                        }
                    }
                    else
                    {
                        Usage usage3 = IsWrittenBeforeReadInVariableDeclarator(statement.ControlVariableDeclarator, variable, codeFile);
                        switch (usage3)
                        {
                            case Usage.IndecisivelyUsed:
                            case Usage.NotUsed:
                                if (usage3 == Usage.IndecisivelyUsed)
                                    result = Usage.IndecisivelyUsed;
                                break;
                            default:
                                return usage3;
                        }
                    }

                    // A body write is downgraded to IndecisivelyUsed because the collection may be
                    // empty; reads and declarations are reported as they are.
                    Usage usage4 = IsWrittenBeforeReadInStatementCollection(statement.Statements, variable, codeFile);
                    switch (usage4)
                    {
                        case Usage.FirstRead:
                        case Usage.Declared:
                            return usage4;
                        case Usage.FirstWritten:
                            return Usage.IndecisivelyUsed;
                        case Usage.IndecisivelyUsed:
                            result = Usage.IndecisivelyUsed;
                            break;
                    }
                    return result;
                default:
                    return usage;
            }     
        }

        /// <summary>
        /// The condition is read first, then the Then body, the ElseIf blocks and the Else block,
        /// each of which may or may not run. A read or declaration in any of them is returned at
        /// once, but a write only marks the result IndecisivelyUsed, even when every branch writes.
        /// For If c Then x = 1 Else x = 2 the variable x is therefore reported as IndecisivelyUsed.
        /// </summary>
        private Usage IsWrittenBeforeReadInIfBlockStatement(IfBlockStatement statement, MemberDeclaration variable,CodeFile codeFile)
        {
            Usage result = Usage.NotUsed;
            // A condition read is decisive and skips all branches.
            Usage usage = IsWrittenBeforeReadInExpression(statement.Expression, variable, codeFile, false);
            switch (usage)
            {
                case Usage.NotUsed:
                case Usage.IndecisivelyUsed:
                    if (usage == Usage.IndecisivelyUsed)
                        result = Usage.IndecisivelyUsed;
                    Usage usage2 = IsWrittenBeforeReadInStatementCollection(statement.Statements, variable, codeFile);
                    switch (usage2)
                    {
                        case Usage.FirstRead:
                        case Usage.Declared: return usage2;
                        case Usage.FirstWritten:
                        case Usage.IndecisivelyUsed: result = Usage.IndecisivelyUsed; break;
                    }
                    // ElseIf blocks are held as a statement collection; each element dispatches to
                    // the ElseIfBlockStatement handler, which already downgrades writes in its own
                    // condition and body.
                    if (statement.ElseIfBlockStatements != null)
                    {
                        Usage usage3 = IsWrittenBeforeReadInStatementCollection(statement.ElseIfBlockStatements, variable, codeFile);
                        switch (usage3)
                        {
                            case Usage.FirstRead:
                            case Usage.Declared:
                                return usage3;
                            case Usage.FirstWritten:
                            case Usage.IndecisivelyUsed:
                                result = Usage.IndecisivelyUsed;
                                break;
                        }
                    }

                    // The Else block is dispatched as a single statement; its handler passes
                    // FirstWritten through unchanged, and the downgrade happens here.
                    if (statement.ElseBlockStatement != null)
                    {
                        Usage usage3 = IsWrittenBeforeReadIn(statement.ElseBlockStatement, variable, codeFile);
                        switch (usage3)
                        {
                            case Usage.FirstRead:
                            case Usage.Declared:
                                return usage3;
                            case Usage.FirstWritten:
                            case Usage.IndecisivelyUsed:
                                result = Usage.IndecisivelyUsed;
                                break;
                        }
                    }

                    return result;
                default:
                    return usage;
            }         
        }

        /// <summary>
        /// Returns the body's result unchanged; writes are downgraded by the If handler, which owns
        /// the branch.
        /// </summary>
        private Usage IsWrittenBeforeReadInElseBlockStatement(ElseBlockStatement statement, MemberDeclaration variable,CodeFile codeFile)
        {
            return IsWrittenBeforeReadInStatementCollection(statement.Statements, variable, codeFile);
        }

        /// <summary>
        /// Checks the ElseIf condition, dispatched through IsWrittenBeforeReadIn to the
        /// ElseIfStatement handler, and then the body. In both parts a read or declaration is
        /// returned at once while FirstWritten only sets IndecisivelyUsed, so a write inside one
        /// ElseIf branch never counts as a definite write.
        /// </summary>
        private Usage IsWrittenBeforeReadInElseIfBlockStatement(ElseIfBlockStatement statement, MemberDeclaration variable,CodeFile codeFile)
        {
            Usage result = Usage.NotUsed;
            Usage usage = IsWrittenBeforeReadIn(statement.ElseIfStatement, variable, codeFile);
            switch (usage)
            {
                case Usage.Declared:
                case Usage.FirstRead: return usage;
                case Usage.FirstWritten:
                case Usage.IndecisivelyUsed: result = Usage.IndecisivelyUsed;break;
            }

            // The body is reached even when the condition set IndecisivelyUsed; only FirstRead or
            // Declared stop it.
            Usage usage2 = IsWrittenBeforeReadInStatementCollection(statement.Statements, variable, codeFile);
            switch (usage2)
            {
                case Usage.Declared:
                case Usage.FirstRead:
                    return usage2;
                case Usage.FirstWritten:
                case Usage.IndecisivelyUsed:
                    result = Usage.IndecisivelyUsed;
                    break;
            }
            return result;            
        }

        /// <summary>
        /// Only the condition expression, judged as a read.
        /// </summary>
        private Usage IsWrittenBeforeReadInElseIfStatement(ElseIfStatement statement, MemberDeclaration variable,CodeFile codeFile)
        {
            return IsWrittenBeforeReadInExpression(statement.Expression, variable, codeFile, false);
        }

        /// <summary>
        /// A single Dim line can hold several declarators, such as Dim a = 1, b As Integer; they
        /// are checked left to right and the first decisive one wins.
        /// </summary>
        private Usage IsWrittenBeforeReadInLocalDeclarationStatement(LocalDeclarationStatement statement, MemberDeclaration variable, CodeFile codeFile)
        {
            return IsWrittenBeforeReadInVariableDeclaratorCollection(statement.VariableDeclarators, variable, codeFile);
        }

        /// <summary>
        /// Same combining rule as the statement scans; the collection is enumerated without a null
        /// check.
        /// </summary>
        private Usage IsWrittenBeforeReadInVariableDeclaratorCollection(VariableDeclaratorCollection statement, MemberDeclaration variable,CodeFile codeFile)
        {
            Usage result = Usage.NotUsed;
            foreach (VariableDeclarator i in statement)
            {
                Usage usage = IsWrittenBeforeReadInVariableDeclarator(i, variable, codeFile);
                switch (usage)
                {
                    case Usage.IndecisivelyUsed:
                    case Usage.NotUsed:
                        if (usage == Usage.IndecisivelyUsed)
                            result = Usage.IndecisivelyUsed;
                        break;
                    default:
                        return usage;
                }
            }
            return result;
        }

        /// <summary>
        /// Checks one declarator in the order initializer, arguments, declared type, names. A read
        /// in the initializer is found before the name is reached, so Dim y = x reports FirstRead
        /// for x. Dim x = 5 reports Declared for x when the name resolves to the variable: the
        /// literal gives NotUsed, and the name match, found with the write flag on, is turned into
        /// Declared by the name handler.
        /// </summary>
        private Usage IsWrittenBeforeReadInVariableDeclarator(VariableDeclarator statement, MemberDeclaration variable,CodeFile codeFile)
        {
            Usage result = Usage.NotUsed;
            // The declared type is resolved up front, before the initializer, but its result is
            // only inspected after the initializer and arguments came back non-decisive.
            ResolveResult type = ExpressionTypeCache.ResolveType(statement.VariableType,codeFile);
            // The initializer is checked before the declared names, so a value read to initialize
            // the variable shows up ahead of its declaration.
            Usage usage = IsWrittenBeforeReadInInitializer(statement.Initializer, variable,codeFile);
            switch (usage)
            {
                case Usage.IndecisivelyUsed:
                case Usage.NotUsed:
                    if (usage == Usage.IndecisivelyUsed)
                        result = Usage.IndecisivelyUsed;
                    Usage usage2 = IsWrittenBeforeReadInArgumentCollection(statement.Arguments, variable,codeFile);
                    switch (usage2)
                    {
                        case Usage.IndecisivelyUsed:
                        case Usage.NotUsed:
                            if (usage2 == Usage.IndecisivelyUsed)
                                result = Usage.IndecisivelyUsed;
                            // A type that resolves to a TypeReferenceResult yields NotUsed here,
                            // since the dispatcher sends that kind to a handler that inspects
                            // nothing.
                            Usage usage3 = IsWrittenBeforeReadInResolveResult(type, variable,codeFile,true);
                            switch (usage3)
                            {
                                case Usage.IndecisivelyUsed:
                                case Usage.NotUsed:
                                    if (usage3 == Usage.IndecisivelyUsed)
                                        result = Usage.IndecisivelyUsed;
                                    // Names come last so that anything read in the same declarator
                                    // has already been seen.
                                    Usage usage4 = IsWrittenBeforeReadInNameCollection(statement.VariableNames, variable,codeFile);
                                    switch (usage4)
                                    {
                                        case Usage.IndecisivelyUsed:
                                        case Usage.NotUsed:
                                            if (usage4 == Usage.IndecisivelyUsed)
                                                result = Usage.IndecisivelyUsed;
                                            break;
                                        default:
                                            return usage4;
                                    }
                                    break;
                                default:
                                    return usage3;
                            }
                            break;
                        default:
                            return usage2;
                    }
                    break;
                default:
                    return usage;
            }           
            return result;
        }

        /// <summary>
        /// A null collection, as for a declarator with no argument list, gives NotUsed.
        /// </summary>
        private Usage IsWrittenBeforeReadInArgumentCollection(ArgumentCollection statement, MemberDeclaration variable,CodeFile codeFile)
        {
            Usage result = Usage.NotUsed;           
            if (statement == null)
                return result;
            foreach (ArgumentBase i in statement)
            {
                Usage usage = IsWrittenBeforeReadInArgument(i, variable, codeFile);
                switch (usage)
                {
                    case Usage.IndecisivelyUsed:
                    case Usage.NotUsed:
                        if (usage == Usage.IndecisivelyUsed)
                            result = Usage.IndecisivelyUsed;
                        break;
                    default:
                        return usage; 
                }
            }
            return result;
        }

        /// <summary>
        /// Empty arguments hold no expression and give NotUsed. Every other argument is cast to
        /// Argument and judged with the write flag off, so an argument passed by reference is still
        /// counted as a read.
        /// </summary>
        private Usage IsWrittenBeforeReadInArgument(ArgumentBase statement,MemberDeclaration variable, CodeFile codeFile)
        {
            Usage result = Usage.NotUsed;
            if (statement is EmptyArgument)
                return result;
            Argument s = statement as Argument;
            ResolveResult expressionResult = ExpressionTypeCache.ResolveType(s.Expression,codeFile);            
            return IsWrittenBeforeReadInResolveResult(expressionResult, variable,codeFile,false);
        }

        /// <summary>
        /// Dim a, b As Integer carries two names; each is checked in order and the first decisive
        /// result wins.
        /// </summary>
        private Usage IsWrittenBeforeReadInNameCollection(VariableNameCollection statement, MemberDeclaration variable,CodeFile codeFile)
        {
            Usage result = Usage.NotUsed;
            foreach (VariableName name in statement)
            {
                Usage usage = IsWrittenBeforeReadInVariableName(name,variable,codeFile);
                switch (usage)
                {
                    case Usage.IndecisivelyUsed:
                    case Usage.NotUsed:
                        if (usage == Usage.IndecisivelyUsed)
                            result = Usage.IndecisivelyUsed;
                        break;
                    default:
                        return usage;
                }
            }
            return result;
        }

        /// <summary>
        /// Resolves the declared name with the write flag on; a match comes back as FirstWritten
        /// and is relabelled Declared, so callers can tell the variable being introduced apart from
        /// it being assigned. Any other result passes through unchanged.
        /// </summary>
        private Usage IsWrittenBeforeReadInVariableName(VariableName statement, MemberDeclaration variable,CodeFile codeFile)
        {
            ResolveResult resolveResult = ExpressionTypeCache.ResolveType(statement.Name,codeFile);
            Usage usage = IsWrittenBeforeReadInResolveResult(resolveResult, variable,codeFile,true);
            if (usage == Usage.FirstWritten)
                return Usage.Declared;
            return usage;
        }

        /// <summary>
        /// Only expression initializers are examined; every other Initializer subclass returns
        /// NotUsed without inspection.
        /// </summary>
        private Usage IsWrittenBeforeReadInInitializer(Initializer statement,MemberDeclaration variable,CodeFile codeFile)
        {
            if (statement is ExpressionInitializer)
                return IsWrittenBeforeReadInExpressionInitializer(statement, variable,codeFile);
            return Usage.NotUsed;
        }

        /// <summary>
        /// The initializer value is read, like the source of an assignment, so a match on the
        /// variable here reports FirstRead.
        /// </summary>
        private Usage IsWrittenBeforeReadInExpressionInitializer(Initializer statement,MemberDeclaration variable,CodeFile codeFile)
        {
            // The cast relies on IsWrittenBeforeReadInInitializer having checked the type first;
            // reached any other way, i could be null.
            ExpressionInitializer i = statement as ExpressionInitializer;
            ResolveResult resolveResult = ExpressionTypeCache.ResolveType(i.Expression,codeFile);
            return IsWrittenBeforeReadInResolveResult(resolveResult, variable,codeFile,false);
        }

        /// <summary>
        /// The condition is read first, then the body, where a write becomes IndecisivelyUsed
        /// because the loop may not run. While c with x = 1 inside reports IndecisivelyUsed for x,
        /// while While x &gt; 0 reports FirstRead from the condition.
        /// </summary>
        private Usage IsWrittenBeforeReadInWhileStatement(WhileBlockStatement statement, MemberDeclaration variable,CodeFile codeFile)
        {
            Usage result = Usage.NotUsed;
            Usage usage = IsWrittenBeforeReadInExpression(statement.Expression, variable, codeFile, false);
            switch (usage)
            {
                case Usage.IndecisivelyUsed:
                case Usage.NotUsed:
                    if (usage == Usage.IndecisivelyUsed)
                        result = Usage.IndecisivelyUsed;
                    Usage usage2 = IsWrittenBeforeReadInStatementCollection(statement.Statements, variable, codeFile);
                    switch (usage2)
                    {
                        case Usage.IndecisivelyUsed:
                        case Usage.FirstWritten:
                            result = Usage.IndecisivelyUsed;
                            break;
                        case Usage.FirstRead:
                        case Usage.Declared:
                            return usage2;
                    }
                    return result;
                default:
                    return usage;
            }                       
        }

        /// <summary>
        /// Every expression goes through the cache and is judged only on its ResolveResult;
        /// directIsWrite marks whether the expression sits in a write position, such as an
        /// assignment target or loop control slot.
        /// </summary>
        private Usage IsWrittenBeforeReadInExpression(Expression statement, MemberDeclaration variable, CodeFile codeFile, bool directIsWrite)
        {
            ResolveResult resolveResult = ExpressionTypeCache.ResolveType(statement, codeFile);
            return IsWrittenBeforeReadInResolveResult(resolveResult, variable, codeFile, directIsWrite);
        }

        /// <summary>
        /// The whole call statement is resolved as one result, so its arguments and qualifier are
        /// checked inside the MemberCallResult walk, all as reads.
        /// </summary>
        private Usage IsWrittenBeforeReadInCallStatement(CallStatement statement, MemberDeclaration variable,CodeFile codeFile)
        {
            ResolveResult resolveResult = ExpressionTypeCache.ResolveType(statement,codeFile);
            return IsWrittenBeforeReadInResolveResult(resolveResult, variable,codeFile,false);
        }

        /// <summary>
        /// The source is evaluated before the target: x = x + 1 reports FirstRead and x = 1 reports
        /// FirstWritten. When the source gave NotUsed, any target result other than NotUsed is
        /// returned as it is. When the source gave IndecisivelyUsed, the target can only keep
        /// IndecisivelyUsed, so x = y followed by a target hit on x after an indecisive source
        /// returns IndecisivelyUsed, not FirstWritten.
        /// </summary>
        private Usage IsWrittenBeforeReadInAssignmentStatements(AssignmentStatement statement,MemberDeclaration variable,CodeFile codeFile)
        {
            Usage result = Usage.NotUsed;
            Usage usage = IsWrittenBeforeReadInExpression(statement.SourceExpression, variable, codeFile, false);
            switch (usage)
            {
                case Usage.IndecisivelyUsed:
                case Usage.NotUsed:
                    if (usage == Usage.IndecisivelyUsed)
                        result = Usage.IndecisivelyUsed;
                    // Target resolved with the write flag on; only a direct hit on the variable
                    // counts as a write, while indexes and qualifiers inside the target are still
                    // judged as reads.
                    Usage usage2 = IsWrittenBeforeReadInExpression(statement.TargetExpression, variable, codeFile, true);
                    if (usage != Usage.IndecisivelyUsed && usage2 != Usage.NotUsed)
                        return usage2;
                    if (usage2 == Usage.IndecisivelyUsed)
                        result = Usage.IndecisivelyUsed;

                    return result;
                default:
                    return usage;
            }           
        }

        /// <summary>
        /// Central dispatcher over resolved expression trees, passing the write flag on to the
        /// handler. The first matching test wins, so a result type deriving from one tested earlier
        /// is handled by the earlier branch. Null and every unlisted result type give NotUsed.
        /// </summary>
        private Usage IsWrittenBeforeReadInResolveResult(ResolveResult statement,MemberDeclaration variable,CodeFile codeFile,bool directlyIsWrite)
        {
            if (statement == null)
                return Usage.NotUsed;
            // Only this branch and the member-call branch can report a match on the variable; the
            // rest either recurse or return NotUsed.
            if (statement is LocalVariableReferenceResult)
                return IsWrittenBeforeReadInLocalVariableReferenceResult(statement as LocalVariableReferenceResult, variable, codeFile, directlyIsWrite);                 
            if (statement is MemberCallResult)
                return IsWrittenBeforeReadInMember(statement as MemberCallResult, variable,codeFile,directlyIsWrite);
            if (statement is InstanceTypeResult)
                return IsWrittenBeforeReadInInstanceType(statement as InstanceTypeResult, variable,codeFile,directlyIsWrite);
            if (statement is LiteralTypeResult)
                return IsWrittenBeforeReadInLiteralType(statement as LiteralTypeResult, variable,codeFile,directlyIsWrite);
            if (statement is TypeReferenceResult)
                return IsWrittenBeforeReadInTypeReference(statement as TypeReferenceResult, variable,codeFile,directlyIsWrite);
            if (statement is BuildInBinaryOperatorResult)
                return IsWrittenBeforeReadInBuildInBinaryOperator(statement as BuildInBinaryOperatorResult, variable,codeFile, directlyIsWrite);
            if (statement is ArrayIndexResult)
                return IsWrittenBeforeReadInArrayIndexResult(statement as ArrayIndexResult, variable,codeFile, directlyIsWrite);
            if (statement is BuildInUnaryOperatorResult)
                return IsWrittenBeforeReadInBuildInUnaryOperatorResult(statement as BuildInUnaryOperatorResult, variable, codeFile, directlyIsWrite);
            if (statement is EnumerationMemberResult)
                return IsWrittenBeforeReadInEnumerationMemberResult(statement as EnumerationMemberResult, variable, codeFile, directlyIsWrite);
            if (statement is ImplicitInstanceTypeResult)
                return IsWrittenBeforeReadInImplicitInstanceTypeResult(statement as ImplicitInstanceTypeResult, variable, codeFile, directlyIsWrite);
            if (statement is NewInstanceTypeResult)
                return IsWrittenBeforeReadInNewInstanceTypeResult(statement as NewInstanceTypeResult, variable, codeFile, directlyIsWrite);
            if (statement is UserDefinedBinaryOperatorResult)
                return IsWrittenBeforeReadInUserDefinedBinaryOperator(statement as UserDefinedBinaryOperatorResult, variable, codeFile, directlyIsWrite);
            if (statement is UserDefinedUnaryOperatorResult)
                return IsWrittenBeforeReadInUserDefinedUnaryOperatorResult(statement as UserDefinedUnaryOperatorResult, variable, codeFile, directlyIsWrite);
            if (statement is ArgumentResult)
                return IsWrittenBeforeReadInArgumentResult(statement as ArgumentResult, variable, codeFile, directlyIsWrite);
            if (statement is ParentheticalExpressionResult)
                return IsWrittenBeforeReadInParentheticalExpressionResult(statement as ParentheticalExpressionResult, variable, codeFile, directlyIsWrite);
            return Usage.NotUsed;
        }

        /// <summary>
        /// Parentheses are transparent: the write flag reaches the operand unchanged.
        /// </summary>
        private Usage IsWrittenBeforeReadInParentheticalExpressionResult(ParentheticalExpressionResult statement, MemberDeclaration variable, CodeFile codeFile, bool directlyIsWrite)
        {
            return IsWrittenBeforeReadInResolveResult(statement.OperandResult, variable, codeFile, directlyIsWrite);
        }

        /// <summary>
        /// An argument result is judged by its inner expression, keeping the caller's flag.
        /// </summary>
        private Usage IsWrittenBeforeReadInArgumentResult(ArgumentResult statement, MemberDeclaration variable, CodeFile codeFile, bool directlyIsWrite)
        {
            return IsWrittenBeforeReadInResolveResult(statement.ExpressionResult, variable, codeFile, directlyIsWrite);
        }

        /// <summary>
        /// Only the operand is examined, with the caller's flag.
        /// </summary>
        private Usage IsWrittenBeforeReadInUserDefinedUnaryOperatorResult(UserDefinedUnaryOperatorResult statement, MemberDeclaration variable, CodeFile codeFile, bool directlyIsWrite)
        {
            return IsWrittenBeforeReadInResolveResult(statement.Operand, variable, codeFile, directlyIsWrite);
        }

        /// <summary>
        /// Left operand before right, both with the caller's flag; in x + x the left read alone
        /// decides FirstRead and the right side is not resolved.
        /// </summary>
        private Usage IsWrittenBeforeReadInUserDefinedBinaryOperator(UserDefinedBinaryOperatorResult statement, MemberDeclaration variable, CodeFile codeFile, bool directlyIsWrite)
        {
            Usage result = Usage.NotUsed;
            Usage usage = IsWrittenBeforeReadInResolveResult(statement.LeftOperand, variable, codeFile, directlyIsWrite);
            switch (usage)
            {
                case Usage.IndecisivelyUsed:
                case Usage.NotUsed:
                    if (usage == Usage.IndecisivelyUsed)
                        result = Usage.IndecisivelyUsed;
                    Usage usage2 = IsWrittenBeforeReadInResolveResult(statement.RightOperand, variable, codeFile, directlyIsWrite);
                    switch (usage2)
                    {
                        case Usage.IndecisivelyUsed:
                        case Usage.NotUsed:
                            if (usage2 == Usage.IndecisivelyUsed)
                                result = Usage.IndecisivelyUsed;
                            break;
                        default:
                            return usage2;
                    }
                    return result;
                default: return usage;
            }
        }

        /// <summary>
        /// A New expression is judged only by its InstanceType result, with the caller's flag.
        /// </summary>
        private Usage IsWrittenBeforeReadInNewInstanceTypeResult(NewInstanceTypeResult statement, MemberDeclaration variable, CodeFile codeFile, bool directlyIsWrite)
        {
            return IsWrittenBeforeReadInResolveResult(statement.InstanceType,variable,codeFile,directlyIsWrite);
        }

        /// <summary>
        /// Always NotUsed; the result is not inspected.
        /// </summary>
        private Usage IsWrittenBeforeReadInImplicitInstanceTypeResult(ImplicitInstanceTypeResult statement, MemberDeclaration variable, CodeFile codeFile, bool directlyIsWrite)
        {
            return Usage.NotUsed;
        }

        /// <summary>
        /// One of the two places where a hit on the variable is decided: the referenced declaration
        /// is compared with variable, and on a match the flag picks FirstRead or FirstWritten.
        /// </summary>
        private Usage IsWrittenBeforeReadInLocalVariableReferenceResult(LocalVariableReferenceResult statement, MemberDeclaration variable,CodeFile codeFile,bool directlyIsWrite)
        {
            if (statement.Variable != variable)
                return Usage.NotUsed;
            if (!directlyIsWrite)
                return Usage.FirstRead;
            return Usage.FirstWritten;
        }

        /// <summary>
        /// Only the operand is examined, with the caller's flag.
        /// </summary>
        private Usage IsWrittenBeforeReadInBuildInUnaryOperatorResult(BuildInUnaryOperatorResult statement, MemberDeclaration variable, CodeFile codeFile, bool directlyIsWrite)
        {
            return IsWrittenBeforeReadInResolveResult(statement.Operand, variable, codeFile, directlyIsWrite);
        }

        /// <summary>
        /// Always NotUsed; the enumeration member is not inspected.
        /// </summary>
        private Usage IsWrittenBeforeReadInEnumerationMemberResult(EnumerationMemberResult statement, MemberDeclaration variable, CodeFile codeFile, bool directlyIsWrite)
        {
            return Usage.NotUsed;
        }

        /// <summary>
        /// The array and its indexes are judged as reads whatever the caller's flag is, so a(i) = 1
        /// gives FirstRead for a or for i, never FirstWritten.
        /// </summary>
        private Usage IsWrittenBeforeReadInArrayIndexResult(ArrayIndexResult statement,MemberDeclaration variable,CodeFile codeFile,bool directlyIsWrite)
        {
            Usage result = Usage.NotUsed;
            Usage usage = IsWrittenBeforeReadInResolveResult(statement.Qualifier, variable, codeFile, false);
            switch (usage)
            {
                case Usage.IndecisivelyUsed:
                case Usage.NotUsed:
                    if (usage == Usage.IndecisivelyUsed)
                        result = Usage.IndecisivelyUsed;
                    // Indexes are checked left to right after the array itself; unlike member
                    // calls, Arguments is enumerated without a null check.
                    foreach (ResolveResultArgument i in statement.Arguments)
                    {
                        Usage usage2 = IsWrittenBeforeReadInResolveResult(i.ResolveResult, variable, codeFile, false);
                        switch (usage2)
                        {
                            case Usage.IndecisivelyUsed:
                            case Usage.NotUsed:
                                if (usage2 == Usage.IndecisivelyUsed)
                                    result = Usage.IndecisivelyUsed;
                                break;
                            default:
                                return usage2;
                        }
                    }
                    return result;
                default:
                    return usage;
            }
        }

        /// <summary>
        /// Arguments are checked first, as reads, then the member itself, then its qualifier. A
        /// match on the member uses the caller's flag, so it can be a read or a write. The
        /// qualifier is always a read: obj.Value = 1 with obj as the variable gives FirstRead.
        /// </summary>
        private Usage IsWrittenBeforeReadInMember(MemberCallResult statement,MemberDeclaration variable,CodeFile codeFile,bool directlyIsWrite)
        {
            Usage result = Usage.NotUsed;
            if (statement.Arguments != null)
            {
                foreach (ResolveResultArgument i in statement.Arguments)
                {
                    // Arguments are always reads here, whatever position the call itself sits in.
                    Usage usage = IsWrittenBeforeReadInResolveResult(i.ResolveResult, variable,codeFile,false);
                    switch (usage)
                    {
                        case Usage.IndecisivelyUsed:
                        case Usage.NotUsed:
                            if (usage == Usage.IndecisivelyUsed)
                                result = Usage.IndecisivelyUsed;
                            break;
                        default:
                            return usage;
                    }
                }
            }
            // A match here returns before the qualifier is looked at.
            if (statement.Member == variable)
            {
                if (!directlyIsWrite)
                    return Usage.FirstRead;
                else
                    return Usage.FirstWritten;
            }
            // The qualifier is reached only when the member is not the variable.
            Usage usage2 = IsWrittenBeforeReadInResolveResult(statement.Qualifier, variable, codeFile, false);
            switch (usage2)
            {
                case Usage.IndecisivelyUsed:
                case Usage.NotUsed:
                    if (usage2 == Usage.IndecisivelyUsed)
                        result = Usage.IndecisivelyUsed;
                    return result;
                default:
                    return usage2;
            }
        }

        /// <summary>
        /// Always NotUsed; the instance result is not inspected.
        /// </summary>
        private Usage IsWrittenBeforeReadInInstanceType(InstanceTypeResult statement, MemberDeclaration variable,CodeFile codeFile,bool directlyIsWrite)
        {
            return Usage.NotUsed;
        }

        /// <summary>
        /// Literals cannot refer to a variable, so they are NotUsed.
        /// </summary>
        private Usage IsWrittenBeforeReadInLiteralType(LiteralTypeResult statement,MemberDeclaration variable,CodeFile codeFile,bool directlyIsWrite)
        {
            return Usage.NotUsed;
        }

        /// <summary>
        /// Always NotUsed; type references are not inspected.
        /// </summary>
        private Usage IsWrittenBeforeReadInTypeReference(TypeReferenceResult statement,MemberDeclaration variable, CodeFile codeFile,bool directlyIsWrite)
        {
            return Usage.NotUsed;
        }

        /// <summary>
        /// Same order as the user-defined form: left operand, then right, with the caller's flag
        /// passed to both.
        /// </summary>
        private Usage IsWrittenBeforeReadInBuildInBinaryOperator(BuildInBinaryOperatorResult statement, MemberDeclaration variable,CodeFile codeFile,bool directlyIsWrite)
        {
            Usage result = Usage.NotUsed;
            Usage usage = IsWrittenBeforeReadInResolveResult(statement.LeftOperand, variable,codeFile,directlyIsWrite);
            switch (usage)
            {
                case Usage.IndecisivelyUsed:
                case Usage.NotUsed:
                    if (usage == Usage.IndecisivelyUsed)
                        result = Usage.IndecisivelyUsed;
                    Usage usage2 = IsWrittenBeforeReadInResolveResult(statement.RightOperand, variable, codeFile,directlyIsWrite);
                    switch (usage2)
                    {
                        case Usage.IndecisivelyUsed:
                        case Usage.NotUsed:
                            if (usage2 == Usage.IndecisivelyUsed)
                                result = Usage.IndecisivelyUsed;
                            break;
                        default:
                            return usage2;
                    }
                    return result;
                default: 
                    return usage;
            }
            
        }
    }
}
