/*
 * Turns one match between two VB statement ranges, which may be in different files, into an
 * extract-method refactoring. Initialize checks the match for length, data flow and returns. It
 * merges the match's substitutions into named variables and sorts them into parameters and return
 * variables, rejecting matches that need more than one result or more than seven parameters.
 * CheckMethod then builds, on first call, the call-site replacements for both sides and a new
 * protected ExtractedMethod Sub or Function from the match's extracted tree. Apply splices the
 * replacements into both statement collections and adds the method to the type; it reads what
 * CheckMethod builds, so the calls must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVLAFEN.DejaVu.Types;
using EVLAFEN.DejaVu.ResolveResults;
using EVLAFEN.DejaVu.Members;
using EVLAFEN.DejaVu.Unify;
using System.Collections;
using VBParser;
using PropertyDeclaration = EVLAFEN.DejaVu.Members.PropertyDeclaration;

namespace EVLAFEN.DejaVu.Unify
{
    /// <summary>
    /// Other members assume Initialize has returned true, which is the only path that sets
    /// UnifyResult, Variables, Parameters and ReturnVariables together.
    /// </summary>
    public class ExtractedMethod
    {
        #region Fields

        /// <summary>
        /// Supplies the expression type cache and the written-before-read analysis used by the
        /// data-flow, usage and return-type checks.
        /// </summary>
        private DependencyAnalyzer _usageAnalyzer;

        #endregion Fields


        #region Properties

        /// <summary>
        /// The type whose declaration collection receives the method in Apply; Initialize stores it
        /// even when it rejects the match.
        /// </summary>
        public TypeDeclaration Type { get; private set; }

        /// <summary>
        /// Set by the caller; in this class it is only read by ToString, which prints it first.
        /// </summary>
        public int Number { get; set; }

        public MatchResult UnifyResult { get; private set; }

        /// <summary>
        /// Filled by DetermineParameters from Variables; one variable can appear both here and in
        /// ReturnVariables.
        /// </summary>
        public List<MatchSubstitutionVariable> Parameters { get; private set; }
        public List<MatchSubstitutionVariable> ReturnVariables { get; private set; }
        /// <summary>
        /// One entry per distinct pair of interchangeable first-side and second-side differences,
        /// built by DetermineVariables.
        /// </summary>
        public List<MatchSubstitutionVariable> Variables { get; private set; }

        /// <summary>
        /// Null until CheckMethod runs; once it is non-null, CheckMethod does nothing.
        /// </summary>
        public Declaration Method { get; private set; }
        /// <summary>
        /// Statements that take the place of the matched code on the first and second side
        /// respectively.
        /// </summary>
        public List<Tree> LeftReplacement { get; private set; }
        public List<Tree> RightReplacement { get; private set; }

        public ExtractedMethod(DependencyAnalyzer usageAnalyzer)
        {
            this._usageAnalyzer = usageAnalyzer;
        }

        public string MethodToString
        {
            get
            {
                // Reading any of these string properties may build the method and mutate the
                // extracted tree on first access.
                CheckMethod();
                return TreeSerializer.SerializeToString(Method);
            }
        }

        public string LeftReplacementToString
        {
            get
            {
                CheckMethod();
                return TreeSerializer.SerializeToString(LeftReplacement);
            }
        }

        public string RightReplacementToString
        {
            get
            {
                CheckMethod();
                return TreeSerializer.SerializeToString(RightReplacement);
            }
        }

        public override string ToString()
        {
            // Produces text such as "3: X 5", then one indented line per side with the file name
            // and the start line and column of its first matched tree; X marks
            // IsSemanticDifferenceRisk and 5 is Length.
            return string.Format("{0}: {7} {8}\n\t{1}({2},{3})\n\t{4}({5}, {6})", 
                Number, 
                UnifyResult.FirstFile.Name, UnifyResult.FirstOriginalTrees.First().Span.Start.Line, UnifyResult.FirstOriginalTrees.First().Span.Start.Column,
                UnifyResult.SecondFile.Name, UnifyResult.SecondOriginalTrees.First().Span.Start.Line, UnifyResult.SecondOriginalTrees.First().Span.Start.Column,
                IsSemanticDifferenceRisk ? "X" : "", Length);
        }

        #endregion Properties


        #region Methods

        /// <summary>
        /// Each side is compared only with the same side of the other extraction; sharing an
        /// endpoint on either side counts as overlap.
        /// </summary>
        public bool Overlaps(ExtractedMethod other)
        {
            return 
                Overlaps(UnifyResult.FirstOriginalTrees, other.UnifyResult.FirstOriginalTrees)
                || Overlaps(UnifyResult.SecondOriginalTrees, other.UnifyResult.SecondOriginalTrees);
        }

        /// <summary>
        /// Compares only endpoints: true when either list contains the other's first or last tree.
        /// With first [s3,s4,s5] and second [s5,s6], second's first tree s5 lies in first. An empty
        /// list yields a null endpoint, which matches nothing unless the other list holds null.
        /// </summary>
        private bool Overlaps(List<Tree> first, List<Tree> second)
        {
            return 
                second.Contains(first.FirstOrDefault())
                || second.Contains(first.LastOrDefault())
                || first.Contains(second.FirstOrDefault())
                || first.Contains(second.LastOrDefault());
        }

        /// <summary>
        /// Runs the checks and analyses in a fixed order and reports whether the match can be
        /// extracted.
        /// </summary>
        public bool Initialize(MatchResult unifyResult, TypeDeclaration type)
        {
            this.Type = type;

            if (unifyResult == null)
            {
                return false;
            }

            if ((
                unifyResult.ExtractedTree as StatementCollection)
                .Last().Span.Finish.Line - (unifyResult.ExtractedTree as StatementCollection).First().Span.Start.Line
                < 3)
            {
                return false;
            }

            // Assigned only after the length check; every helper called below reads UnifyResult.
            UnifyResult = unifyResult;

            if (!IsDataFlowConsistent())
            {
                return false;
            }
            // Extracted code containing Return statements is accepted only if its last statement
            // returns on every path, because the call site replaces the whole range with a call
            // followed by a return.
            if (ContainsReturnStatements() && !DoesUnconditionallyReturn(UnifyResult.ExtractedTree as StatementCollection))
            {
                return false;
            }

            // The order matters: DetermineVariables creates Variables, AnalyzeUsage sets their
            // IsParameter, IsDeclaredWithin and IsReturnVariable flags, and DetermineParameters
            // splits them by those flags.
            DetermineVariables();
            AnalyzeUsage();
            DetermineParameters();

            // If the Return statements already yield a typed value, no return variable is allowed;
            // otherwise at most one is. Two return variables and no typed returns give 1 >= 2,
            // which rejects the match. More than seven parameters also rejects it.
            return (
                (HasReturnType() ? 0 : 1) >= ReturnVariables.Count
                && Parameters.Count <= 7 
                )
                ? true : false;
        }

        /// <summary>
        /// Once Method is set this returns at once, so the declarations that
        /// ConstructExtractedMethod inserts into the extracted tree are never added twice.
        /// </summary>
        public void CheckMethod()
        {
            if (Method != null)
            {
                return;
            }

            ConstructReplacements();
            ConstructExtractedMethod();
        }

        /// <summary>
        /// True when any parameter's first-side expression contains a member call at any depth;
        /// that call is then evaluated as an argument before the extracted body runs.
        /// </summary>
        public bool IsSemanticDifferenceRisk
        {
            get
            {
                return Parameters
                    .Any(p =>
                        ContainsResultType<MemberCallResult>(p.First));
            }
        }

        public int Length
        {
            get
            {
                return
                    (int)Math.Min(
                        (int)UnifyResult.FirstOriginalTrees.Last().Span.Finish.Line - (int)UnifyResult.FirstOriginalTrees.First().Span.Start.Line,
                        (int)UnifyResult.SecondOriginalTrees.Last().Span.Finish.Line - (int)UnifyResult.SecondOriginalTrees.First().Span.Start.Line)
                    + 1;
            }
        }

        /// <summary>
        /// Depth-first search through the resolve result and its Children for an instance of T.
        /// </summary>
        private bool ContainsResultType<T>(ResolveResult resolveResult) where T : ResolveResult
        {
            return resolveResult is T || resolveResult.Children.Any(r => ContainsResultType<T>(r));
        }

        /// <summary>
        /// Builds one combined dependency set per side from each sub-result's first statement, then
        /// checks it against that side's substituted expressions. Aggregate has no seed, so
        /// SubResults must be non-empty, and Combine merges everything into the first sub-result's
        /// dependency object.
        /// </summary>
        private bool IsDataFlowConsistent()
        {
            var analyzer = new VariableDependencyAnalyzer(_usageAnalyzer.ExpressionTypeCache);
            var dependances = UnifyResult.SubResults
                .Select(r => analyzer.GetDependanciesFrom(r.FirstOriginalTrees.First() as Statement, r.FirstFile))
                .Aggregate((d1, d2) =>
                {
                    d1.Combine(d2);
                    return d1;
                });

            var secondDependances = UnifyResult.SubResults
                .Select(r => analyzer.GetDependanciesFrom(r.SecondOriginalTrees.First() as Statement, r.SecondFile))
                .Aggregate((d1, d2) =>
                {
                    d1.Combine(d2);
                    return d1;
                });

            var substitutions = UnifyResult.SubResults.SelectMany(r => r.Substitutions.Select(s => s.FirstResolveResult))
                .ToList();
            var secondSubstitutions = UnifyResult.SubResults.SelectMany(r => r.Substitutions.Select(s => s.SecondResolveResult))
                .ToList();

            return IsDataFlowConsistent(dependances, substitutions)
                && IsDataFlowConsistent(secondDependances, secondSubstitutions);
        }

        /// <summary>
        /// Checks, for each assigned member that some substituted expression depends on, two rules;
        /// if either fails the side is inconsistent.
        /// </summary>
        private static bool IsDataFlowConsistent(Dependancy dependancies, List<ResolveResult> substitions)
        {
            foreach (var assignedMember in dependancies.AssignedMembers)
            {
                if (substitions.Any(substitutedExpression => ResolveResultCompareHelper.IsDependant(substitutedExpression, assignedMember)))
                {
                    // Rule one: every substitution that depends on the assigned member must be
                    // interchangeable with that member itself, not an expression built from it.
                    if (!substitions.All(substitutedExpression => !ResolveResultCompareHelper.IsDependant(substitutedExpression, assignedMember) || ResolveResultCompareHelper.IsInterchangable(substitutedExpression, assignedMember)))
                        return false;
                    // Rule two: every assigned or read use interchangeable with that member must
                    // itself be a substituted tree, compared by Tree reference, so all its
                    // occurrences turn into the variable.
                    if(!dependancies.AssignedMembers.Union(dependancies.RetrievedMembers).Where(usedMember => ResolveResultCompareHelper.IsInterchangable(usedMember, assignedMember)).All(usedMember => substitions.Any(substitution => substitution.Tree == usedMember.Tree)))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Maps each substitution to a variable, reusing one whose first and second results are
        /// both interchangeable with it, so repeated differences share one name.
        /// </summary>
        private void DetermineVariables()
        {
            int newVarIndex = 0;
            Variables = new List<MatchSubstitutionVariable>();
            foreach(var difference in UnifyResult.Substitutions)
            {
                var existingVariable = Variables.FirstOrDefault(p =>
                        ResolveResultCompareHelper.IsInterchangable(difference.FirstResolveResult, p.First) &&
                        ResolveResultCompareHelper.IsInterchangable(difference.SecondResolveResult, p.Second));
                if (existingVariable == null)
                {
                    string name = null;
                    int i;
                    // Finds the first potential name not yet taken. With PotentialNames [count,
                    // total] and count already used, i stops at 1 and total is chosen; if all are
                    // taken, i equals Count and no name is picked.
                    for (i = 0; i < difference.PotentialNames.Count && Variables.Any(v => v.Name == difference.PotentialNames[i]); i++) { }
                    if (i < difference.PotentialNames.Count)
                        name = difference.PotentialNames[i];
                    // A null or empty candidate name also falls back to generated names, numbered
                    // newVar0, newVar1 and so on within this call.
                    if (string.IsNullOrEmpty(name))
                    {
                        name = string.Format("newVar{0}", newVarIndex);
                        newVarIndex++;
                    }
                    existingVariable = new MatchSubstitutionVariable(difference.FirstResolveResult, difference.SecondResolveResult, name);
                    Variables.Add(existingVariable);
                }
                // Renames the placeholder in the extracted tree, so the method body uses the
                // variable's chosen name.
                difference.VariableSubstitute.Name = existingVariable.Name;
            }
        }

        /// <summary>
        /// CheckMethod must already have run, because this method reads LeftReplacement,
        /// RightReplacement and Method.
        /// </summary>
        public void Apply()
        {
            // The start index is taken before removal. Replacements are then inserted from that
            // index, which is incremented each time so they keep their order: originals at 4 to 7
            // are removed and replacements go to 4, 5 and onward.
            var firstMatchStart =  UnifyResult.firstCollection.IndexOf(UnifyResult.FirstOriginalTrees.First() as Statement);
            UnifyResult.FirstOriginalTrees.ForEach(t => UnifyResult.firstCollection.Remove(t as Statement));
            LeftReplacement.ForEach(t => UnifyResult.firstCollection.Insert(firstMatchStart++, t as Statement));

            var secondMatchStart = UnifyResult.secondCollection.IndexOf(UnifyResult.SecondOriginalTrees.First() as Statement);
            UnifyResult.SecondOriginalTrees.ForEach(t => UnifyResult.secondCollection.Remove(t as Statement));
            RightReplacement.ForEach(t => UnifyResult.secondCollection.Insert(secondMatchStart++, t as Statement));

            // The method goes into the first DeclarationCollection found depth-first under the
            // type's first AST node.
            var declarationCollection = GetNodes<DeclarationCollection>(Type.ASTNodes.FirstOrDefault()).FirstOrDefault();
            declarationCollection.Add(Method);

            new TreePrettyMaker().MakePretty(Type.ASTNodes);
        }

        /// <summary>
        /// [firstIndex, firstLastIndex) is the matched range itself and [firstLastIndex, Count) is
        /// everything after it, so the "Before" results describe usage inside the range. Matched
        /// indexes 2 to 4 in a collection of 10 give the ranges 2 to 5 and 5 to 10.
        /// </summary>
        private void AnalyzeUsage()
        {
            var firstIndex = UnifyResult.firstCollection.IndexOf(UnifyResult.FirstOriginalTrees.First() as Statement);
            var firstLastIndex = UnifyResult.firstCollection.IndexOf(UnifyResult.FirstOriginalTrees.Last() as Statement) + 1;
            var firstCount = UnifyResult.firstCollection.Count;
            var secondIndex = UnifyResult.secondCollection.IndexOf(UnifyResult.SecondOriginalTrees.First() as Statement);
            var secondLastIndex = UnifyResult.secondCollection.IndexOf(UnifyResult.SecondOriginalTrees.Last() as Statement) + 1;
            var secondCount = UnifyResult.secondCollection.Count;

            foreach(var v in Variables)
            {
                var firstUsedBefore = AnalyzeUsage(v.First, UnifyResult.firstCollection, UnifyResult.FirstFile, firstIndex, firstLastIndex);
                var secondUsedBefore = AnalyzeUsage(v.Second, UnifyResult.secondCollection, UnifyResult.SecondFile, secondIndex, secondLastIndex);
                
                var firstUsedAfter = AnalyzeUsage(v.First, UnifyResult.firstCollection, UnifyResult.FirstFile, firstLastIndex, firstCount);
                var secondUsedAfter = AnalyzeUsage(v.Second, UnifyResult.secondCollection, UnifyResult.SecondFile, secondLastIndex, secondCount);

                // A variable whose first use inside the range is a read on either side must have
                // its value passed in as an argument.
                v.IsParameter = firstUsedBefore == Usage.FirstRead || secondUsedBefore == Usage.FirstRead;
                v.IsDeclaredWithin = firstUsedBefore == Usage.Declared || secondUsedBefore == Usage.Declared;
                // There are two ways to become a return variable. One: both sides are a local,
                // array element, field or property and the variable is used after the range on
                // some side, unless both are locals whose later use is IndecisivelyUsed. Two: it
                // is declared inside the range and is not IndecisivelyUsed afterwards on both
                // sides.
                v.IsReturnVariable = IsVariableOrProperty(v.First) && IsVariableOrProperty(v.Second) &&
                    !(firstUsedAfter == Usage.NotUsed && secondUsedAfter == Usage.NotUsed
                        || (v.First as LocalVariableReferenceResult != null && firstUsedAfter == Usage.IndecisivelyUsed
                        && v.Second as LocalVariableReferenceResult != null && secondUsedAfter == Usage.IndecisivelyUsed))
                    || v.IsDeclaredWithin && !(firstUsedAfter == Usage.IndecisivelyUsed && secondUsedAfter == Usage.IndecisivelyUsed);
            }
        }

        /// <summary>
        /// A MemberCallResult qualifies only when its member is a property or variable declaration;
        /// any other member does not.
        /// </summary>
        private bool IsVariableOrProperty(ResolveResult result)
        {
            return result as LocalVariableReferenceResult != null
                || result as ArrayIndexResult != null
                || result as MemberCallResult != null && (
                (result as MemberCallResult).Member as PropertyDeclaration != null
                || (result as MemberCallResult).Member as VariableDeclaration != null);
        }

        /// <summary>
        /// Reduces the result to the member whose writes and reads are tracked: a property, a local
        /// variable, or the qualifier of an array element. Anything else, fields included, counts
        /// as FirstRead, so it always becomes a parameter.
        /// </summary>
        private Usage AnalyzeUsage(ResolveResult result, StatementCollection collection, CodeFile codeFile, int fromIndex, int toIndex)
        {
            MemberDeclaration member;
            if (result as MemberCallResult != null && (result as MemberCallResult).Member as PropertyDeclaration != null)
                member = (result as MemberCallResult).Member;
            else if (result as ArrayIndexResult != null)
                return AnalyzeUsage((result as ArrayIndexResult).Qualifier, collection, codeFile, fromIndex, toIndex);
            else if (result as LocalVariableReferenceResult != null)
                member = (result as LocalVariableReferenceResult).Variable;
            else
                return Usage.FirstRead;

            return _usageAnalyzer.IsWrittenBeforeReadInStatementCollection(collection, member, codeFile, fromIndex, toIndex);
        }

        private void DetermineParameters()
        {
            // Both lists follow the order of Variables.
            Parameters = new List<MatchSubstitutionVariable>();
            ReturnVariables = new List<MatchSubstitutionVariable>();
            foreach(var variable in Variables)
            {
                if (variable.IsParameter)
                {
                    Parameters.Add(variable);
                }
                if(variable.IsReturnVariable)
                {
                    ReturnVariables.Add(variable);
                }
            }
        }

        private ModifierCollection GetModifierCollection()
        {
            // Every extracted method gets a single Protected modifier.
            var modifiers = new List<Modifier>
            {
                new Modifier(ModifierTypes.Protected, new Span()){ RelativeLocation = new Location(1,1,0) }
            };
            return new ModifierCollection(modifiers, new Span());
        }

        private void ConstructReplacements()
        {
            // Builds the call site once per side, using the selector to choose first-side or
            // second-side expressions.
            LeftReplacement = ConstructReplacement(v => v.First);
            RightReplacement = ConstructReplacement(v => v.Second);
        }

        private List<Tree> ConstructReplacement(Func<MatchSubstitutionVariable, ResolveResult> func)
        {
            // Produces, in order: Dim declarations for variables declared inside the range (other
            // than the return variable), then the call, then possibly a Return. The declarations
            // are named by serialising that side's own expression, so code after the range still
            // finds the names it used.
            var methodArguments = Parameters.Select(p => func(p));
            var returnVariable = ReturnVariables.FirstOrDefault();
            var returnExpression = returnVariable != null ? func(returnVariable) : null;
            var declarations = Variables.Where(v => v.IsDeclaredWithin && v != returnVariable).Select(v => func(v));
            
            var replacement = new List<Tree>();

            var methodName = new SimpleNameExpression(new SimpleName("ExtractedMethod", TypeCharacter.None, false, new Span()), new Span());
            // Each argument copies that side's expression, and a bare SimpleName is wrapped in a
            // SimpleNameExpression. The separator list holds one location per argument after the
            // first.
            var arguments = methodArguments.Select(a => new Argument(null, new Location(), a.Tree is SimpleName ? new SimpleNameExpression(a.Tree.Copy() as SimpleName, new Span()) : a.Tree.Copy() as Expression, new Span()) as ArgumentBase).ToList();
            var argumentCollection = new ArgumentCollection(arguments, arguments.Skip(1).Select(a => new Location(1, 0, 1)).ToList(), new Location(1, 1, 1), new Span());
            Expression assignedVariable = null;

            replacement.AddRange(ToDeclarators(declarations)); 
            // The assignment target for the result; if the return variable's tree is neither a
            // SimpleName nor an Expression, an exception is thrown.
            if(returnExpression != null)
            if (returnExpression.Tree is SimpleName)
                    assignedVariable = new SimpleNameExpression(returnExpression.Tree.Copy() as SimpleName, new Span());
                else if (returnExpression.Tree is Expression)
                    assignedVariable = returnExpression.Tree.Copy() as Expression;
                else throw new Exception();

            if (IsFunction())
            { 
                var callExpression = new CallOrIndexExpression(methodName, argumentCollection, new Span());

                // With a return variable, the call either initialises a new Dim (the variable was
                // declared inside the range) or is assigned to the variable. A Function with typed
                // returns and no return variable becomes "Return ExtractedMethod(...)".
                if (ReturnVariables.Any())
                    if (returnVariable != null && returnVariable.IsDeclaredWithin)
                        replacement.Add(ToDeclarator(returnExpression, callExpression));
                    else
                        replacement.Add(new AssignmentStatement(assignedVariable, new Location(), callExpression, new Span(), new List<Comment>()));
                else
                    replacement.Add(new ReturnStatement(callExpression, new Span(), new List<Comment>()));
            }
            else
            {
                replacement.Add(new CallStatement(new Location(), methodName, argumentCollection, new Span(), new List<Comment>()));
            }
            // Initialize required the extracted code to end in a return on every path, so the
            // caller must also return after the call whenever the call statement is not itself a
            // Return.
            if (ContainsReturnStatements())
            {
                if (!IsFunction() || ReturnVariables.Any())
                {
                    if (HasReturnType())
                    {
                        replacement.Add(new ReturnStatement(assignedVariable, new Span(), new List<Comment>()));
                    }
                    else
                    {
                        replacement.Add(new ReturnStatement(null, new Span(), new List<Comment>()));
                    }
                }
            }

            new TreePrettyMaker().MakePretty(replacement);

            return replacement;
        }

        private void ConstructExtractedMethod()
        {
            // The extracted tree becomes the method body and is changed in place. Variables that
            // are neither parameters nor declared inside get Dim declarations at its top; each
            // goes in at index 0, so they end up in reverse order.
            var statementCollection = UnifyResult.ExtractedTree as StatementCollection;
            GetDeclarators().ToList().ForEach(dec => statementCollection.Insert(0, dec));
            if (!IsFunction())
            {
                Method = new SubDeclaration(
                    null,
                    GetModifierCollection(),
                    new Location(),
                    new SimpleName("ExtractedMethod", TypeCharacter.None, false, new Span()),
                    null,
                    GetParameterCollection(),
                    null,
                    null,
                    statementCollection,
                    new EndBlockDeclaration(BlockType.Sub, new Location(), new Span(), new List<Comment>()),
                    new Span(),
                    new List<Comment>()
                    );
            }
            else
            {
                // With no typed Return expressions, the function returns its single return
                // variable: existing Return statements are rewritten to return it, and if there
                // are none, a Return is appended.
                if (!HasReturnType())
                {
                    if (ContainsReturnStatements())
                    {
                        ReplaceReturnExpressions();
                    }
                    else
                    {
                        statementCollection.Add(GetReturnStatement());
                    }
                }

                // The result type is the least specific type among all Return expressions, or
                // otherwise the return variable's type.
                Method = new FunctionDeclaration(
                    null,
                    GetModifierCollection(),
                    new Location(1, 1, 1),
                    new SimpleName("ExtractedMethod", TypeCharacter.None, false, new Span()),
                    null,
                    GetParameterCollection(),
                    new Location(1, 1, 1),
                    null,
                    GetResultType(),
                    null,
                    null,
                    statementCollection,
                    new EndBlockDeclaration(BlockType.Function, new Location(), new Span(), new List<Comment>()),
                    new Span(),
                    new List<Comment>()
                    );
            }
            FixMethodLayout();
        }

        private bool IsFunction()
        {
            // A Function is needed when there is a return variable or any Return expression has a
            // resolvable type; otherwise a Sub is built.
            return ReturnVariables.Count == 0 ? HasReturnType() : true;
        }

        private void FixMethodLayout()
        {
            new TreePrettyMaker().MakePretty(new List<Tree>() { Method });
        }

        private IEnumerable<LocalDeclarationStatement> GetDeclarators()
        {
            // Variables that are neither passed in nor declared within the range need a local
            // declaration inside the new method.
            return ToDeclarators(Variables.Where(p => !p.IsParameter && !p.IsDeclaredWithin));
        }

        private IEnumerable<LocalDeclarationStatement> ToDeclarators(IEnumerable<MatchSubstitutionVariable> variables)
        {
            return variables.Select(v =>
                ToLLocalDeclarationStatement(ToVariableDeclarator(v, (Initializer)null))
                    ).ToList();
        }

        private IEnumerable<LocalDeclarationStatement> ToDeclarators(IEnumerable<ResolveResult> variables)
        {
            // Overload for call-site declarations, which take their names from the side's
            // expressions.
            return variables.Select(v => ToDeclarator(v, null)).ToList();
        }

        private LocalDeclarationStatement ToDeclarator(ResolveResult v, Expression initializerExpression)
        {
            return ToLLocalDeclarationStatement(ToVariableDeclarator(v, initializerExpression));
        }

        private LocalDeclarationStatement ToLLocalDeclarationStatement(VariableDeclarator variable)
        {
            return new LocalDeclarationStatement(new ModifierCollection(new List<Modifier>
                {
                        new Modifier(ModifierTypes.Dim, new Span())
                }, new Span()),
                new VariableDeclaratorCollection(new List<VariableDeclarator>
                {
                    variable
                }, new List<Location>(), new Span()),
                new Span(), new List<Comment>());
        }

        private VariableDeclarator ToVariableDeclarator(ResolveResult variable, Expression initializerExpression)
        {
            // The name is the serialised tree of the expression and the type is its resolved type.
            return ToVariableDeclarator(TreeSerializer.SerializeToString(variable.Tree), (variable as ResolveResult).Type, ToInitializer(initializerExpression));
        }

        private Initializer ToInitializer(Expression initializerExpression)
        {
            return initializerExpression == null ? null : new ExpressionInitializer(initializerExpression, new Span());
        }

        private VariableDeclarator ToVariableDeclarator(MatchSubstitutionVariable variable, Initializer initializer)
        {
            // Method-body declarations use the variable's chosen name and type.
            return ToVariableDeclarator(variable.Name, variable.Type, initializer);
        }

        private VariableDeclarator ToVariableDeclarator(string name, TypeDeclaration type, Initializer initializer)
        {
            return new VariableDeclarator(
                new VariableNameCollection(new List<VariableName>
                {
                    new VariableName(new SimpleName(name, TypeCharacter.None, false, new Span()), null, new Span())
                }, null, new Span()),
                new Location(),
                new Location(),
                type.TypeName,
                new ArgumentCollection(new List<ArgumentBase>(), new List<Location>(), new Location(), new Span()),
                new Location(),
                initializer,
                new Span()
             );
        }

        private ReturnStatement GetReturnStatement()
        {
            var expression = GetReturnExpression();
            return new ReturnStatement(expression, new Span(), new List<Comment>());
        }

        private SimpleNameExpression GetReturnExpression()
        {
            // Builds a fresh name node for the first return variable on every call, so each Return
            // gets its own node; it is only reached when ReturnVariables is non-empty.
            var returnVariable = ReturnVariables.First();
            return TreeNodeCreateHelper.GetNewSimpleNameExpression(TreeNodeCreateHelper.GetNewSimpleName(returnVariable.Name));
        }

        private void ReplaceReturnExpressions()
        {
            // Covers every Return in the extracted tree, including nested ones.
            foreach (var returnStatement in GetReturnStatements(UnifyResult.ExtractedTree))
            {
                returnStatement.Expression = GetReturnExpression();
            }
        }

        private TypeName GetResultType()
        {
            if (HasReturnType())
            {
                return GetTypeNameFromType(GetReturnTypeFromReturnStatements());
            }
            else
            {
                var returnVariable = ReturnVariables.FirstOrDefault();
                if (returnVariable == null)
                {
                    return null;
                }

                return GetTypeNameFromVariable(returnVariable);
            }
        }

        private ParameterCollection GetParameterCollection()
        {
            // Parameters are ByVal and are named and typed from their variables. Only the first
            // one gets a different relative location, and the separator list holds one location
            // per parameter after the first.
            var parameters = Parameters.Select(parameter => GetParameter(parameter, parameter == Parameters.First())).ToList();

            return new ParameterCollection(parameters, Parameters.Skip(1).Select(p => new Location(1, 0, 1)).ToList(), new Location(1, 1, 1), new Span())
            {
                RelativeLocation = new Location(),
                RelativeRightParenthesisLocation = new Location()
            };
        }

        private Parameter GetParameter(MatchSubstitutionVariable variable, bool isFirst)
        {
            var parameter = new Parameter(
                        null,
                        new ModifierCollection(new List<Modifier> { new Modifier(ModifierTypes.ByVal, new Span()) { RelativeLocation = new Location(1, 0, isFirst ? 0 : 1) } }, new Span()),
                        new VariableName(new SimpleName(variable.Name, TypeCharacter.None, false, new Span()), null, new Span()),
                        new Location(1, 1, 1),
                        GetTypeNameFromVariable(variable),
                        new Location(),
                        null,
                        new Span()
                        );
            parameter.RelativeAsLocation = new Location(1, 0, 1);
            parameter.RelativeLocation = new Location(1, 0, isFirst ? 0 : 1);
            return parameter;

        }

        private static TypeName GetTypeNameFromVariable(MatchSubstitutionVariable variable)
        {
            return GetTypeNameFromType(variable.Type);
        }

        private static TypeName GetTypeNameFromType(TypeDeclaration type)
        {
            return type.TypeName;
        }

        private bool DoesUnconditionallyReturn(StatementCollection collection)
        {
            // Only the last statement decides; a null or empty collection counts as not returning.
            return collection == null ? false : DoesUnconditionallyReturn(collection.LastOrDefault());
        }

        private bool DoesUnconditionallyReturn(Statement statement)
        {
            // Recurses into compound statements. If needs its Then block, an Else block and every
            // ElseIf to return, so If..Return..Else..Return passes but If..Return with no Else
            // fails. Try needs its body, the Finally block if present and every Catch. With,
            // SyncLock, Case and Using need their body. Any other statement counts as not
            // returning.
            if(statement == null)
            {
                return false;
            }
            if(statement as ReturnStatement != null)
            {
                return true;
            }
            if (statement as IfBlockStatement != null)
            {
                var ifStatement = statement as IfBlockStatement;
                return DoesUnconditionallyReturn(ifStatement.Statements) && ifStatement.ElseBlockStatement != null && DoesUnconditionallyReturn(ifStatement.ElseBlockStatement.Statements)
                    && (ifStatement.ElseIfBlockStatements == null || ifStatement.ElseIfBlockStatements.Cast<ElseIfBlockStatement>().All(elseIfBlockStatement => DoesUnconditionallyReturn(elseIfBlockStatement.Statements)));
            }
            if(statement as TryBlockStatement != null)
            {
                var tryStatement = statement as TryBlockStatement;
                return DoesUnconditionallyReturn(tryStatement.Statements) &&
                    (tryStatement.FinallyBlockStatement == null || DoesUnconditionallyReturn(tryStatement.FinallyBlockStatement.Statements)) &&
                    (tryStatement.CatchBlockStatements == null || tryStatement.CatchBlockStatements.Cast<CatchBlockStatement>().All(catchBlockStatement => DoesUnconditionallyReturn(catchBlockStatement.Statements)));
            }
            if(statement as WithBlockStatement != null)
            {
                return DoesUnconditionallyReturn((statement as WithBlockStatement).Statements);
            }
            if(statement as SyncLockBlockStatement != null)
            {
                return DoesUnconditionallyReturn((statement as SyncLockBlockStatement).Statements);
            }
            if(statement as CaseBlockStatement != null)
            {
                return DoesUnconditionallyReturn((statement as CaseBlockStatement).Statements);
            }
            if(statement as UsingBlockStatement != null)
            {
                return DoesUnconditionallyReturn((statement as UsingBlockStatement).Statements);
            }
            return false;
        }

        private bool ContainsReturnStatements()
        {
            return ContainsReturnStatements(UnifyResult.ExtractedTree);
        }

        private bool ContainsReturnStatements(Tree node)
        {
            return GetReturnStatements(node).Any();
        }

        private bool HasReturnType()
        {
            // True when any Return on either side has an expression that the type cache resolves
            // to a non-null result.
            return GetAllReturnTypes().Any();
        }

        private TypeDeclaration GetReturnTypeFromReturnStatements()
        {
            var types = GetAllReturnTypes();
            return GetLeastSpecific(types.Select(r => r.Type));
        }

        private IEnumerable<ResolveResult> GetAllReturnTypes()
        {
            // Union joins both sides' results and drops duplicates.
            return UnifyResult.FirstOriginalTrees.SelectMany<Tree, ResolveResult>(tree => GetReturnTypes(tree, UnifyResult.FirstFile))
                .Union(UnifyResult.SecondOriginalTrees.SelectMany<Tree, ResolveResult>(tree => GetReturnTypes(tree, UnifyResult.SecondFile)));
        }

        private TypeDeclaration GetLeastSpecific(IEnumerable<TypeDeclaration> types)
        {
            // An empty sequence gives null; otherwise the types are folded pairwise from left to
            // right.
            if (!types.Any())
            {
                return null;
            }
            return types.Aggregate((t1, t2) => GetLeastSpecific(t1, t2));
        }

        /// <summary>
        /// Picks the wider of two types: if A is a subtype of B or widens to B, the pair gives B.
        /// Nulls are skipped, and unrelated types keep the first, so the folded result depends on
        /// order.
        /// </summary>
        private TypeDeclaration GetLeastSpecific(TypeDeclaration first, TypeDeclaration second)
        {
            if (first == null)
            {
                return second;
            }
            if (second == null)
            {
                return first;
            }

            if (first == second)
            {
                return first;
            }
            if (first.IsSubTypeOfOrHasWideningTo(second))
            {
                return second;
            }
            if (second.IsSubTypeOfOrHasWideningTo(first))
            {
                return first;
            }

            return first;
        }

        private IEnumerable<ResolveResult> GetReturnTypes(Tree node, CodeFile file)
        {
            // Return statements whose type does not resolve are dropped.
            return GetReturnStatements(node).Select(returnStatement => GetTypeResult(file, returnStatement))
                .Where(result => result != null);
        }

        private ResolveResult GetTypeResult(CodeFile file, ReturnStatement returnStatement)
        {
            if (returnStatement == null)
            {
                return null;
            }

            return _usageAnalyzer.ExpressionTypeCache.ResolveType(returnStatement.Expression, file);
        }

        private IEnumerable<ReturnStatement> GetReturnStatements(Tree node)
        {
            return GetNodes<ReturnStatement>(node);
        }

        public static IEnumerable<T> GetNodes<T>(Tree node) where T : Tree
        {
            // Lazy pre-order walk that yields the node itself if it is a T, then all matches from
            // each child subtree; a null node yields nothing.
            if (node == null)
                yield break;
            if (node as T != null)
                yield return node as T;

            foreach (var childNode in node.ChildNodes.OfType<Tree>().SelectMany<Tree, T>(n => GetNodes<T>(n)))
                yield return childNode;
        }

        #endregion Methods
    }
}
