/*
 * Works out the resolve result of VB expression trees, meaning the type an expression has and, for
 * calls, the member it binds to, using the scopes and types held by a TypeSystem. GetType sends
 * each node kind to its own handler. Names are looked up in a fixed order: local variables,
 * members of the enclosing type and of its parent types, modules in enclosing namespaces, then
 * file imports and project imports. For calls and indexers, the argument types are resolved first;
 * GetMatchingMembers then collects candidates across the inheritance chain, and
 * GetMostApplicableMatchingMember narrows them in stages. When a generic method is called without
 * type arguments, its type arguments are inferred from the arguments, and the constructed members
 * are added to the qualifier type's Members list, which later lookups share. Operator expressions
 * look for user-defined operators on the operand types before falling back to intrinsic operator
 * result types.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using EVLAFEN.DejaVu.ResolveResults;
using EVLAFEN.DejaVu.Scopes;
using EVLAFEN.DejaVu.Types;
using EVLAFEN.DejaVu.Unify;
using VBParser;
using SignatureDeclaration = EVLAFEN.DejaVu.Members.SignatureDeclaration;
using TypeParameter = EVLAFEN.DejaVu.Types.TypeParameter;
using EnumDeclaration = EVLAFEN.DejaVu.Types.EnumDeclaration;
using OperatorDeclaration = EVLAFEN.DejaVu.Members.OperatorDeclaration;
using PropertyDeclaration = EVLAFEN.DejaVu.Members.PropertyDeclaration;
using DelegateDeclaration = EVLAFEN.DejaVu.Types.DelegateDeclaration;
using EVLAFEN.DejaVu.Members;

#endregion

namespace EVLAFEN.DejaVu
{
    /// <summary>
    /// Keeps no per-call state of its own. Everything it resolves is read from TypeSystem. It also
    /// writes back into that system: aggregate array types go through AddType, and constructed
    /// generic members are added to a type's Members list.
    /// </summary>
    public class ExpressionResolver
    {
        /// <summary>
        /// Binds a new IntrinsicTypeResolver to the same type system. The intrinsic types that the
        /// literal, cast and overload code compare against therefore come from that system.
        /// </summary>
        public ExpressionResolver(TypeSystem typeSystem)
        {
            TypeSystem = typeSystem;
            IntrinsicTypeResolver = new IntrinsicTypeResolver(typeSystem);
        }

        public IntrinsicTypeResolver IntrinsicTypeResolver { get; private set; }

        /// <summary>
        /// Reassigning this property leaves IntrinsicTypeResolver bound to the type system that was
        /// passed to the constructor.
        /// </summary>
        public TypeSystem TypeSystem { get; set; }

        /// <summary>
        /// Every resolution step reads the scope of the node it is working on. The scope supplies
        /// the enclosing type (GetScopeType), the qualified location used for name lookup, local
        /// variables and the With expression.
        /// </summary>
        private Scope GetScope(Tree node)
        {
            return TypeSystem.GetScope(node);
        }

        /// <summary>
        /// The first five kinds are picked by TreeType; the rest are picked by `is` tests on the
        /// node class. Because `is` also matches derived node classes, the first test that matches
        /// wins, so the order of the tests decides which handler gets a node. A null return means
        /// the expression could not be resolved. An unhandled node kind throws.
        /// </summary>
        public ResolveResult GetType(Expression expression, CodeFile codeFile)
        {
            if (expression.Type == TreeType.QualifiedExpression)
                return GetTypeFromQualifiedExpression(expression as QualifiedExpression, codeFile);
            if (expression.Type == TreeType.SimpleNameExpression)
                return GetTypeFromSimpleNameExpression(expression as SimpleNameExpression, codeFile);
            if (expression.Type == TreeType.CallOrIndexExpression)
                return GetTypeFromCallOrIndexExpression(expression as CallOrIndexExpression, codeFile);
            if (expression.Type == TreeType.TypeReferenceExpression)
                return GetTypeFromTypeReferenceExpression(expression as TypeReferenceExpression, codeFile);
            if (expression.Type == TreeType.NothingExpression)
                return GetTypeFromNothingExpression(expression as NothingExpression, codeFile);
            if (expression is LiteralExpression)
                return GetTypeFromLiteralExpression(expression as LiteralExpression, codeFile);
            if (expression is NewAggregateExpression)
                return GetTypeFromNewAggregateExpression(expression as NewAggregateExpression, codeFile);
            if (expression is NewExpression)
                return GetTypeFromNewExpression(expression as NewExpression, codeFile);
            if (expression is BinaryOperatorExpression)
                return GetTypeFromBinaryOperatorExpression(expression as BinaryOperatorExpression, codeFile);
            if (expression is InstanceExpression)
                return GetTypeFromInstanceExpression(expression as InstanceExpression, codeFile);
            if (expression is CTypeExpression)
                return GetTypeFromCTypeExpression(expression as CTypeExpression, codeFile);
            if (expression is UnaryOperatorExpression)
                return GetTypeFromUnaryOperatorExpression(expression as UnaryOperatorExpression, codeFile);
            if (expression is ParentheticalExpression)
                return GetTypeFromParentheticalExpression(expression as ParentheticalExpression, codeFile);
            if (expression is DictionaryLookupExpression)
                return GetTypeFromDictionaryLookupExpression(expression as DictionaryLookupExpression, codeFile);
            if (expression is GetTypeExpression)
                return GetTypeFromGetTypeExpression(expression as GetTypeExpression, codeFile);
            if (expression is IntrinsicCastExpression)
                return GetTypeFromIntrinsicCastExpression(expression as IntrinsicCastExpression, codeFile);
            if (expression is DirectCastExpression)
                return GetTypeFromDirectCastExpression(expression as DirectCastExpression, codeFile);
            if (expression is TryCastExpression)
                return GetTypeFromTryCastExpression(expression as TryCastExpression, codeFile);
            // Returns null here. Used as a qualifier, this makes GetQualifiedNamedMemberType skip
            // the enum and member checks and reach the "Global." module shortcut, which works on
            // the serialized qualifier text.
            if (expression is GlobalExpression)
                return null;
            if (expression is TypeOfExpression)
                return GetTypeFromTypeOfExpression(expression as TypeOfExpression, codeFile);
            // A generic qualified expression resolves to nothing when it stands alone. Only as a
            // call target does GetCallOrIndexType unwrap it and pass on its type arguments.
            if (expression is GenericQualifiedExpression)
                return null;
            // An AddressOf expression becomes a marker result; no type is computed from its
            // operand.
            if (expression is AddressOfExpression)
                return new AddressOfResult();
            throw new Exception("Expression type not handled");
        }

        /// <summary>
        /// An expression initializer resolves exactly like its expression. Any other initializer is
        /// treated as a nested aggregate, that is, an array literal.
        /// </summary>
        public ResolveResult GetTypeFromInitializer(Initializer initializer, CodeFile codeFile)
        {
            if (initializer is ExpressionInitializer)
                return GetType((initializer as ExpressionInitializer).Expression, codeFile);
            return GetTypeFromAggregateInitializer(initializer as AggregateInitializer, codeFile);
        }

        /// <summary>
        /// Builds an array type. Its element type comes from the first leaf expression and its rank
        /// is the nesting depth. The type is registered with TypeSystem.AddType and wrapped as an
        /// implicit instance of that type. For example, {{1, 2}, {3, 4}} gives an Int32 array of
        /// rank 2.
        /// </summary>
        private ResolveResult GetTypeFromAggregateInitializer(AggregateInitializer aggregateInitializer, CodeFile codeFile)
        {
            var elementType = GetInnerTypeFromAggregateInitializer(aggregateInitializer, codeFile);

            return new ImplicitInstanceTypeResult(
                TypeSystem.AddType(
                    new ArrayTypeDeclaration(
                        elementType.ProjectGuid,
                        elementType.QualifiedPath,
                        GetRankFromAggregateInitializer(aggregateInitializer),
                        elementType,
                        TypeSystem,
                        codeFile)),
                aggregateInitializer);
        }

        /// <summary>
        /// Follows the first element down through the nesting, adding one for each aggregate level.
        /// For example, {{{1}}} goes down three levels: 1 + 1 + 1 = 3. An aggregate with no
        /// elements makes First throw InvalidOperationException.
        /// </summary>
        private int GetRankFromAggregateInitializer(AggregateInitializer aggregateInitializer)
        {
            var first = aggregateInitializer.Elements.First();

            if (first is ExpressionInitializer)
                return 1;
            return GetRankFromAggregateInitializer(first as AggregateInitializer) + 1;
        }

        /// <summary>
        /// Only the first leaf decides the element type; later elements are not consulted. For
        /// example, {1, 2.5} yields Int32, because the leaf 1 resolves to an Int32 literal.
        /// </summary>
        private TypeDeclaration GetInnerTypeFromAggregateInitializer(AggregateInitializer aggregateInitializer, CodeFile codeFile)
        {
            var first = aggregateInitializer.Elements.First();

            if (first is ExpressionInitializer)
                return GetTypeFromInitializer(first as ExpressionInitializer, codeFile).Type;
            return GetInnerTypeFromAggregateInitializer(first as AggregateInitializer, codeFile);
        }
        
        /// <summary>
        /// Resolves a dictionary lookup `q!name` as a call to the default member of the qualifier,
        /// with a single String argument carrying the name. When there is no explicit qualifier,
        /// GetTypeFromQualifier falls back to the enclosing With expression. Returns null when no
        /// default member accepts the argument.
        /// </summary>
        private ResolveResult GetTypeFromDictionaryLookupExpression(DictionaryLookupExpression dictionaryLookupExpression, CodeFile codeFile)
        {
            Scope scope = GetScope(dictionaryLookupExpression);
            var qualifierType = GetTypeFromQualifier(dictionaryLookupExpression.Qualifier, scope, codeFile);
            // The name is wrapped as a String-typed result, so default members are matched against
            // the String type.
            var name = new LiteralTypeResult(IntrinsicTypeResolver.StringType, dictionaryLookupExpression.Name);
            var argumentTypes = new List<ArgumentType> { new ArgumentType { ResolveResult = name } };

            // An empty member name makes GetMatchingMembers select default properties. The
            // qualifier's Initialized flag decides whether instance members are eligible.
            var potential = GetMostApplicableMatchingMember(qualifierType.Type, scope.GetScopeType(), "", argumentTypes, null, qualifierType.Initialized, codeFile);
            if (potential != null)
                return new MemberCallResult(qualifierType, potential, GetOrderedArgumentResolveResults(potential, argumentTypes), dictionaryLookupExpression);
            return null;
        }

        /// <summary>
        /// Models `TypeOf x Is T` as a built-in binary operation with OperatorType.None and a
        /// Boolean result. The left side is the resolved operand; the right side is the target type
        /// resolved in the current scope.
        /// </summary>
        private ResolveResult GetTypeFromTypeOfExpression(TypeOfExpression typeOfExpression, CodeFile codeFile)
        {
            Scope scope = GetScope(typeOfExpression);
            return new BuildInBinaryOperatorResult(
                GetType(typeOfExpression.Operand, codeFile), 
                TypeSystem.GetType(typeOfExpression.Target, scope.QualifiedLocation, codeFile, false),
                OperatorType.None, 
                IntrinsicTypeResolver.BooleanType,
                typeOfExpression);
        }

        /// <summary>
        /// Models `GetType(T)` as a built-in unary operation whose result type is the intrinsic
        /// Type. The resolved target stands in the operand slot.
        /// </summary>
        private ResolveResult GetTypeFromGetTypeExpression(GetTypeExpression getTypeExpression, CodeFile codeFile)
        {
            Scope scope = GetScope(getTypeExpression);
            return new BuildInUnaryOperatorResult(
                TypeSystem.GetType(getTypeExpression.Target, scope.QualifiedLocation, codeFile, false),
                IntrinsicTypeResolver.TypeType,
                OperatorType.None,
                getTypeExpression);
        }

        /// <summary>
        /// The result type is fixed by the conversion keyword alone; the operand is not resolved
        /// here. For example, CLng(x) is Int64 whatever x is. An intrinsic type not listed below
        /// returns null.
        /// </summary>
        private ResolveResult GetTypeFromIntrinsicCastExpression(IntrinsicCastExpression intrinsicCastExpression, CodeFile codeFile)
        {
            switch (intrinsicCastExpression.IntrinsicType)
            {
                case IntrinsicType.Boolean:
                    return new LiteralTypeResult(IntrinsicTypeResolver.BooleanType, intrinsicCastExpression);
                case IntrinsicType.SByte:
                    return new LiteralTypeResult(IntrinsicTypeResolver.SByteType, intrinsicCastExpression);
                case IntrinsicType.Byte:
                    return new LiteralTypeResult(IntrinsicTypeResolver.ByteType, intrinsicCastExpression);
                case IntrinsicType.Short:
                    return new LiteralTypeResult(IntrinsicTypeResolver.Int16Type, intrinsicCastExpression);
                case IntrinsicType.UShort:
                    return new LiteralTypeResult(IntrinsicTypeResolver.UInt16Type, intrinsicCastExpression);
                case IntrinsicType.Integer:
                    return new LiteralTypeResult(IntrinsicTypeResolver.Int32Type, intrinsicCastExpression);
                case IntrinsicType.UInteger:
                    return new LiteralTypeResult(IntrinsicTypeResolver.UInt32Type, intrinsicCastExpression);
                case IntrinsicType.Long:
                    return new LiteralTypeResult(IntrinsicTypeResolver.Int64Type, intrinsicCastExpression);
                case IntrinsicType.ULong:
                    return new LiteralTypeResult(IntrinsicTypeResolver.UInt64Type, intrinsicCastExpression);
                case IntrinsicType.Decimal:
                    return new LiteralTypeResult(IntrinsicTypeResolver.DecimalType, intrinsicCastExpression);
                case IntrinsicType.Single:
                    return new LiteralTypeResult(IntrinsicTypeResolver.SingleType, intrinsicCastExpression);
                case IntrinsicType.Double:
                    return new LiteralTypeResult(IntrinsicTypeResolver.DoubleType, intrinsicCastExpression);
                case IntrinsicType.Date:
                    return new LiteralTypeResult(IntrinsicTypeResolver.DateTimeType, intrinsicCastExpression);
                case IntrinsicType.Char:
                    return new LiteralTypeResult(IntrinsicTypeResolver.CharType, intrinsicCastExpression);
                case IntrinsicType.String:
                    return new LiteralTypeResult(IntrinsicTypeResolver.StringType, intrinsicCastExpression);
                case IntrinsicType.Object:
                    return new LiteralTypeResult(IntrinsicTypeResolver.ObjectType, intrinsicCastExpression);
                default:
                    return null;
            }
        }

        /// <summary>
        /// CType, DirectCast and TryCast are all modeled the same way. The result keeps the
        /// resolved operand and takes its type from the target, which is resolved in the
        /// expression's scope. The cast kind survives only through the tree node that is passed
        /// last.
        /// </summary>
        private ResolveResult GetTypeFromCTypeExpression(CTypeExpression cTypeExpression, CodeFile codeFile)
        {
            return new BuildInUnaryOperatorResult(
                GetType(cTypeExpression.Operand, codeFile), 
                TypeSystem.GetType(cTypeExpression.Target, GetScope(cTypeExpression).QualifiedLocation, codeFile, true).Type,
                OperatorType.None, 
                cTypeExpression);
        }

        private ResolveResult GetTypeFromDirectCastExpression(DirectCastExpression directCastExpression, CodeFile codeFile)
        {
            return new BuildInUnaryOperatorResult(
                GetType(directCastExpression.Operand, codeFile),
                TypeSystem.GetType(directCastExpression.Target, GetScope(directCastExpression).QualifiedLocation, codeFile, true).Type,
                OperatorType.None,
                directCastExpression);
        }

        private ResolveResult GetTypeFromTryCastExpression(TryCastExpression tryCastExpression, CodeFile codeFile)
        {
            return new BuildInUnaryOperatorResult(
                GetType(tryCastExpression.Operand, codeFile),
                TypeSystem.GetType(tryCastExpression.Target, GetScope(tryCastExpression).QualifiedLocation, codeFile, true).Type,
                OperatorType.None,
                tryCastExpression);
        }

        /// <summary>
        /// Keeps the parentheses visible in the result tree. A null inner result is passed up as
        /// null rather than wrapped.
        /// </summary>
        private ResolveResult GetTypeFromParentheticalExpression(ParentheticalExpression parentheticalExpression, CodeFile codeFile)
        {
            var innerResult = GetType(parentheticalExpression.Operand, codeFile);
            if (innerResult == null)
                return null;

            return new ParentheticalExpressionResult(innerResult, parentheticalExpression);
        }

        /// <summary>
        /// Looks for a user-defined operator on the operand type first. Negation and unary plus are
        /// searched under Minus and Plus (see GetNonUnaryOperatorType). When nothing matches,
        /// IntrinsicTypeResolver.FindOperatorType supplies the built-in result type.
        /// </summary>
        private ResolveResult GetTypeFromUnaryOperatorExpression(UnaryOperatorExpression unaryOperatorExpression, CodeFile codeFile)
        {
            var operandResolveResult = GetType(unaryOperatorExpression.Operand, codeFile);
            var mostSpecificOperator = GetMostSpecificMatchingOperator(GetNonUnaryOperatorType(unaryOperatorExpression.Operator), operandResolveResult.Type, codeFile);
            if (mostSpecificOperator != null)
                return new UserDefinedUnaryOperatorResult(operandResolveResult, mostSpecificOperator, unaryOperatorExpression);
            return new BuildInUnaryOperatorResult(operandResolveResult, 
                                                  IntrinsicTypeResolver.FindOperatorType(unaryOperatorExpression.Operator, operandResolveResult.Type), 
                                                  unaryOperatorExpression.Operator, 
                                                  unaryOperatorExpression);
        }

        /// <summary>
        /// User-defined unary operators are searched under the binary operator kind. They are told
        /// apart from binary operators by parameter count: GetMatchingOperators keeps only
        /// one-parameter declarations.
        /// </summary>
        private OperatorType GetNonUnaryOperatorType(OperatorType type)
        {
            switch (type)
            {
                case OperatorType.Negate:
                    return OperatorType.Minus;
                case OperatorType.UnaryPlus:
                    return OperatorType.Plus;
                default:
                    return type;
            }
        }

        /// <summary>
        /// Both operands are resolved before anything else. If either fails, the whole expression
        /// resolves to null.
        /// </summary>
        private ResolveResult GetTypeFromBinaryOperatorExpression(BinaryOperatorExpression binaryOperatorExpression, CodeFile codeFile)
        {
            var leftOperandResult = GetType(binaryOperatorExpression.LeftOperand, codeFile);
            var rightOperandResult = GetType(binaryOperatorExpression.RightOperand, codeFile);

            if (leftOperandResult == null)
            {
                leftOperandResult = GetType(binaryOperatorExpression.LeftOperand, codeFile);
                leftOperandResult = GetType(binaryOperatorExpression.LeftOperand, codeFile);
                leftOperandResult = GetType(binaryOperatorExpression.LeftOperand, codeFile);
                return null;
            }
            if (rightOperandResult == null)
            {
                rightOperandResult = GetType(binaryOperatorExpression.RightOperand, codeFile);
                rightOperandResult = GetType(binaryOperatorExpression.RightOperand, codeFile);
                rightOperandResult = GetType(binaryOperatorExpression.RightOperand, codeFile);
                return null;
            }

            // A user-defined operator takes priority over the intrinsic result type. For example,
            // with two Vector operands and an operator + (Vector, Vector) declared on Vector, that
            // operator is chosen and the result is UserDefinedBinaryOperatorResult.
            var mostSpecificOperator = GetMostSpecificMatchingOperator(binaryOperatorExpression.Operator, leftOperandResult.Type, rightOperandResult.Type, codeFile);
            if (mostSpecificOperator != null)
                return new UserDefinedBinaryOperatorResult(leftOperandResult, rightOperandResult, mostSpecificOperator, binaryOperatorExpression);
            return new BuildInBinaryOperatorResult(leftOperandResult, 
                                                   rightOperandResult, 
                                                   binaryOperatorExpression.Operator,
                                                   IntrinsicTypeResolver.FindOperatorType(
                                                        binaryOperatorExpression.Operator, 
                                                        leftOperandResult.Type, 
                                                        rightOperandResult.Type),
                                                   binaryOperatorExpression);
        }
        
        /// <summary>
        /// Picks one of the one-parameter operators that accept the operand type. A candidate whose
        /// parameter type is exactly the operand type wins at once; otherwise the candidates are
        /// ranked with IsMoreSpecificThen.
        /// </summary>
        private OperatorDeclaration GetMostSpecificMatchingOperator(OperatorType operatorType, TypeDeclaration type, CodeFile codeFile)
        {
            var matchingOperators = GetMatchingOperators(type, operatorType, type, codeFile);
            if (matchingOperators.Count == 0)
                return null;
            // For example, with an operand of type Derived and candidates -(Base) and -(Derived),
            // the exact match -(Derived) is returned without any ranking.
            var most = matchingOperators.FirstOrDefault(op => op.ParameterTypes[0].Type == type);
            if (most != null)
                return most;
            most = matchingOperators.First();
            // The current pick is replaced only when a candidate is more specific than it. Among
            // equally specific candidates, the earliest in the list stays: the declaring type's
            // own operators come first, then those of its bases, depth-first.
            foreach (var op in matchingOperators)
            {
                if (op.IsMoreSpecificThen(most))
                    most = op;
            }

            return most;
        }

        /// <summary>
        /// Collects operators of the requested kind that have exactly one parameter, from `from`
        /// and then recursively from its bases. A parameter qualifies when the operand type equals
        /// it or passes IsSubTypeOfOrHasWideningTo against it.
        /// </summary>
        private List<OperatorDeclaration> GetMatchingOperators(TypeDeclaration from, OperatorType operatorType, TypeDeclaration type, CodeFile codeFile)
        {
            var result = (from op in @from.Members.Where(m => m is OperatorDeclaration).Cast<OperatorDeclaration>()
                          where op.OperatorType == operatorType
                          where op.ParameterTypes.Count == 1
                          where (type == op.ParameterTypes[0].Type || type.IsSubTypeOfOrHasWideningTo(op.ParameterTypes[0].Type))
                          select op).ToList();
            foreach (var baze in from.Bases)
                result.AddRange(GetMatchingOperators(baze, operatorType, type, codeFile));
            return result;
        }
        
        /// <summary>
        /// Same ranking as the unary version, but an exact match requires both the left and the
        /// right parameter types to equal the operand types.
        /// </summary>
        private OperatorDeclaration GetMostSpecificMatchingOperator(OperatorType operatorType, TypeDeclaration leftType, TypeDeclaration rightType, CodeFile codeFile)
        {
            var matchingOperators = GetMatchingOperators(operatorType, leftType, rightType, codeFile);
            if (matchingOperators.Count == 0)
                return null;
            var most = matchingOperators.FirstOrDefault(op => op.ParameterTypes[0].Type == leftType && op.ParameterTypes[1].Type == rightType);
            if (most != null)
                return most;
            most = matchingOperators.First();
            foreach (var op in matchingOperators)
            {
                if (op.IsMoreSpecificThen(most))
                    most = op;
            }

            return most;
        }

        /// <summary>
        /// Searches the left operand's type and then the right operand's type, so an operator
        /// declared on either type is found. When both operands have the same type, each candidate
        /// is listed twice.
        /// </summary>
        private List<OperatorDeclaration> GetMatchingOperators(OperatorType operatorType, TypeDeclaration leftType, TypeDeclaration rightType, CodeFile codeFile)
        {
            var result = GetMatchingOperatorsFrom(leftType, operatorType, leftType, rightType, codeFile);
            result.AddRange(GetMatchingOperatorsFrom(rightType, operatorType, leftType, rightType, codeFile));
            return result;
        }

        /// <summary>
        /// A null type, for example an operand whose type did not resolve, contributes no
        /// candidates. The left parameter must accept the left type and the right parameter must
        /// accept the right type; the search recurses through Bases.
        /// </summary>
        private List<OperatorDeclaration> GetMatchingOperatorsFrom(TypeDeclaration from, OperatorType operatorType, TypeDeclaration leftType, TypeDeclaration rightType, CodeFile codeFile)
        {
            if (from == null)
                return new List<OperatorDeclaration>();
            var result = (from op in @from.Members.Where(m => m is OperatorDeclaration).Cast<OperatorDeclaration>()
                          where op.OperatorType == operatorType
                          where op.ParameterTypes.Count == 2
                          where (leftType == op.ParameterTypes[0].Type || leftType.IsSubTypeOfOrHasWideningTo(op.ParameterTypes[0].Type))
                          where (rightType == op.ParameterTypes[1].Type || rightType.IsSubTypeOfOrHasWideningTo(op.ParameterTypes[1].Type))
                          select op).ToList();
            foreach (var baze in from.Bases)
                result.AddRange(GetMatchingOperatorsFrom(baze, operatorType, leftType, rightType, codeFile));
            return result;
        }

        /// <summary>
        /// Me and MyClass resolve to the enclosing type. MyBase resolves to the first entry in the
        /// enclosing type's Bases, or to null when that list is empty.
        /// </summary>
        private ResolveResult GetTypeFromInstanceExpression(InstanceExpression instanceExpression, CodeFile codefile)
        {
            Scope scope = GetScope(instanceExpression);
            if (instanceExpression.InstanceType == InstanceType.MyBase)
                return new InstanceTypeResult((scope.GetScopeType() as GenericTypeDeclaration).Bases.FirstOrDefault(), instanceExpression.InstanceType, instanceExpression);
            return new InstanceTypeResult(scope.GetScopeType(), instanceExpression.InstanceType, instanceExpression);
        }

        /// <summary>
        /// Resolves the target type, then looks for a constructor named "New" that fits the
        /// arguments, counting instance members. When no constructor matches, the result still
        /// carries the target type as a NewInstanceTypeResult. Returns null when the node has no
        /// argument collection or when any argument fails to resolve.
        /// </summary>
        private ResolveResult GetTypeFromNewExpression(NewExpression newExpression, CodeFile codeFile)
        {
            Scope scope = GetScope(newExpression);
            var resolveResult = TypeSystem.GetType(newExpression.Target, scope.QualifiedLocation, codeFile, true);
            var argumentTypes = ArgumentCollectionToTypes(newExpression.Arguments, codeFile);
            if (argumentTypes == null)
                return null;

            var potentialConstructor = GetMostApplicableMatchingMember(resolveResult.Type, scope.GetScopeType(), "New", argumentTypes, null, true, codeFile);
            if (potentialConstructor != null)
            {
                var resolveResultArguments = GetOrderedArgumentResolveResults(potentialConstructor, argumentTypes);
                return new MemberCallResult(resolveResult, potentialConstructor, resolveResultArguments, newExpression);
            }
            return new NewInstanceTypeResult(resolveResult, newExpression);
        }

        /// <summary>
        /// For a New with an aggregate initializer, the constructor search uses an empty argument
        /// list. Either way, the result is typed as the resolved target.
        /// </summary>
        private ResolveResult GetTypeFromNewAggregateExpression(NewAggregateExpression newAggregateExpression, CodeFile codeFile)
        {
            Scope scope = GetScope(newAggregateExpression);
            var resolveResult = TypeSystem.GetType(newAggregateExpression.Target, scope.QualifiedLocation, codeFile, true);
            var argumentTypes = new List<ArgumentType>();
            var potentialConstructor = GetMostApplicableMatchingMember(resolveResult.Type, scope.GetScopeType(), "New", argumentTypes, null, true, codeFile);
            if (potentialConstructor != null)
            {
                var resolveResultArguments = GetOrderedArgumentResolveResults(potentialConstructor, argumentTypes);
                return new MemberCallResult(resolveResult, potentialConstructor, resolveResultArguments, newAggregateExpression);
            }
            return new NewInstanceTypeResult(resolveResult, newAggregateExpression);
        }

        /// <summary>
        /// Maps each literal kind to an intrinsic type and a ConstantType. These constants later
        /// feed the narrowing checks in IsArgumentAFittingConstantExpression. A type character wins
        /// over the value, so 42S is Int16. Character and Boolean literals keep their value as
        /// ToString text instead of the scanned text.
        /// </summary>
        private ResolveResult GetTypeFromLiteralExpression(LiteralExpression literalExpression, CodeFile codeFile)
        {
            Scope scope = GetScope(literalExpression);
            TypeDeclaration callingType = scope.GetScopeType();

            if (literalExpression.Type == TreeType.StringLiteralExpression)
                return new LiteralTypeResult(TypeSystem.IntrinsicTypeResolver.StringType, (literalExpression as StringLiteralExpression).Literal, ConstantType.String, literalExpression);
            if (literalExpression.Type == TreeType.CharacterLiteralExpression)
                return new LiteralTypeResult(IntrinsicTypeResolver.CharType, (literalExpression as CharacterLiteralExpression).Literal.ToString(), ConstantType.Char, literalExpression);
            if (literalExpression.Type == TreeType.DateLiteralExpression)
                return new LiteralTypeResult(IntrinsicTypeResolver.DateTimeType, literalExpression.ScannedLiteral, ConstantType.Date, literalExpression);
            if (literalExpression.Type == TreeType.IntegerLiteralExpression)
            {
                var integerLiteralExpression = literalExpression as IntegerLiteralExpression;
                if (integerLiteralExpression.TypeCharacter == TypeCharacter.Short)
                    return new LiteralTypeResult(IntrinsicTypeResolver.Int16Type, literalExpression.ScannedLiteral, ConstantType.Integral, literalExpression);
                if (integerLiteralExpression.TypeCharacter == TypeCharacter.Integer)
                    return new LiteralTypeResult(IntrinsicTypeResolver.Int32Type, literalExpression.ScannedLiteral, ConstantType.Integral, literalExpression);
                if (integerLiteralExpression.TypeCharacter == TypeCharacter.Long)
                    return new LiteralTypeResult(IntrinsicTypeResolver.Int64Type, literalExpression.ScannedLiteral, ConstantType.Integral, literalExpression);
                // An integer literal without a suffix is Int32 while it fits and Int64 beyond
                // that. For example, 2147483647 is Int32 and 2147483648 is Int64.
                if (Int32.MinValue <= integerLiteralExpression.Literal &&
                    integerLiteralExpression.Literal <= Int32.MaxValue)
                    return new LiteralTypeResult(IntrinsicTypeResolver.Int32Type, literalExpression.ScannedLiteral, ConstantType.Integral, literalExpression);
                return new LiteralTypeResult(IntrinsicTypeResolver.Int64Type, literalExpression.ScannedLiteral, ConstantType.Integral, literalExpression);
            }
            if (literalExpression.Type == TreeType.UnsignedInteralLiteralExpression)
            {
                var unsignedIntegerLiteralExpression = literalExpression as UnsignedIntegerLiteralExpression;
                if (unsignedIntegerLiteralExpression.TypeCharacter == TypeCharacter.UnsignedShort)
                    return new LiteralTypeResult(IntrinsicTypeResolver.UInt16Type, literalExpression.ScannedLiteral, ConstantType.Integral, literalExpression);
                if (unsignedIntegerLiteralExpression.TypeCharacter == TypeCharacter.UnsignedInteger)
                    return new LiteralTypeResult(IntrinsicTypeResolver.UInt32Type, literalExpression.ScannedLiteral, ConstantType.Integral, literalExpression);
                if (unsignedIntegerLiteralExpression.TypeCharacter == TypeCharacter.UnsignedLong)
                    return new LiteralTypeResult(IntrinsicTypeResolver.UInt64Type, literalExpression.ScannedLiteral, ConstantType.Integral, literalExpression);
                // An unsigned literal without a suffix is UInt32 up to 4294967295 and UInt64 from
                // 4294967296.
                if (UInt32.MinValue <= unsignedIntegerLiteralExpression.Literal &&
                    unsignedIntegerLiteralExpression.Literal <= UInt32.MaxValue)
                    return new LiteralTypeResult(IntrinsicTypeResolver.UInt32Type, literalExpression.ScannedLiteral, ConstantType.Integral, literalExpression);
                return new LiteralTypeResult(IntrinsicTypeResolver.UInt64Type, literalExpression.ScannedLiteral, ConstantType.Integral, literalExpression);
            }
            if (literalExpression.Type == TreeType.FloatingPointLiteralExpression)
            {
                var floatingPointLiteralExpression = literalExpression as FloatingPointLiteralExpression;
                if (floatingPointLiteralExpression.TypeCharacter == TypeCharacter.Single)
                    return new LiteralTypeResult(IntrinsicTypeResolver.SingleType, literalExpression.ScannedLiteral, ConstantType.FloatingPoint, literalExpression);
                if (floatingPointLiteralExpression.TypeCharacter == TypeCharacter.Double)
                    return new LiteralTypeResult(IntrinsicTypeResolver.DoubleType, literalExpression.ScannedLiteral, ConstantType.FloatingPoint, literalExpression);
                // A floating literal with no type character falls through to Double, the same as
                // one with the Double type character.
                return new LiteralTypeResult(IntrinsicTypeResolver.DoubleType, literalExpression.ScannedLiteral, ConstantType.FloatingPoint, literalExpression);
            }
            // Decimal literals are tagged ConstantType.FloatingPoint. As a result,
            // IsArgumentAFittingConstantExpression rejects them for every integral parameter type.
            if (literalExpression.Type == TreeType.DecimalLiteralExpression)
                return new LiteralTypeResult(IntrinsicTypeResolver.DecimalType, literalExpression.ScannedLiteral, ConstantType.FloatingPoint, literalExpression);
            if (literalExpression.Type == TreeType.BooleanLiteralExpression)
                return new LiteralTypeResult(IntrinsicTypeResolver.BooleanType, (literalExpression as BooleanLiteralExpression).Literal.ToString(), ConstantType.Boolean, literalExpression);
            throw new Exception("unknown literal");
        }

        private ResolveResult GetTypeFromNothingExpression(NothingExpression nothingExpression, CodeFile codeFile)
        {
            // Creates a new NullTypeDeclaration for each Nothing expression, so two Nothing
            // results do not share one type object.
            return new LiteralTypeResult(new NullTypeDeclaration(codeFile), nothingExpression);
        }

        /// <summary>
        /// A type used as an expression resolves through the type system in the current scope. The
        /// result is returned unchanged, including its Tree.
        /// </summary>
        private ResolveResult GetTypeFromTypeReferenceExpression(TypeReferenceExpression typeReferenceExpression, CodeFile codeFile)
        {
            Scope scope = GetScope(typeReferenceExpression);
            return TypeSystem.GetType(typeReferenceExpression.TypeName, scope.QualifiedLocation, codeFile, false);
        }

        /// <summary>
        /// Points the result at the whole simple name expression rather than at the inner name
        /// node.
        /// </summary>
        private ResolveResult GetTypeFromSimpleNameExpression(SimpleNameExpression simpleNameExpression, CodeFile codeFile)
        {
            var result = GetTypeFromSimpleName(simpleNameExpression.Name, codeFile);
            if (result != null)
                result.Tree = simpleNameExpression;
            return result;
        }

        /// <summary>
        /// Resolves a plain name that is not being called. A substituted variable name
        /// short-circuits everything. Otherwise the name is tried first as a variable or member,
        /// with argumentTypes null meaning "no argument list", and then as a type name in the
        /// current scope. Returns null when neither lookup succeeds.
        /// </summary>
        public ResolveResult GetTypeFromSimpleName(SimpleName simpleName, CodeFile codeFile)
        {
            if (simpleName is SubstitutedVariableName)
                return new SubstitutedResolveResult(simpleName as SubstitutedVariableName);

            Scope scope = GetScope(simpleName);
            string name = simpleName.Name;
            var simpleNamedMemberType = GetSimpleNamedMemberType(simpleName, null, null, codeFile, simpleName);
            if (simpleNamedMemberType != null)
                return simpleNamedMemberType;

            var type = TypeSystem.GetType(name, scope.QualifiedLocation, scope.GetScopeType(), codeFile, false, scope);
            if (type != null)
                return new TypeReferenceResult(type, simpleName);
            return null;
        }
        
        private ResolveResult GetTypeFromQualifiedExpression(QualifiedExpression qualifiedExpression, CodeFile codeFile)
        {
            // No argument list is passed, so only members that take no arguments, or that are not
            // signatures at all, can match.
            return GetQualifiedNamedMemberType(qualifiedExpression, null, null, codeFile, qualifiedExpression);
        }

        /// <summary>
        /// Wraps an argument with the data the overload checks need. IsLiteral0 is true only when
        /// the unwrapped result is a literal whose scanned text is exactly "0"; this is what lets 0
        /// convert to an enum parameter. Name is empty for positional arguments and holds the
        /// parameter name for `name:=value`. An argument that fails to resolve yields a null
        /// ResolveResult, which ArgumentCollectionToTypes then rejects.
        /// </summary>
        private ArgumentType GetArgumentType(ArgumentBase argument, CodeFile codeFile)
        {
            var result = GetTypeFromArgument(argument, codeFile);
            var expressionResult = result is ArgumentResult ? (result as ArgumentResult).ExpressionResult : result;
            return new ArgumentType
                       {
                           ResolveResult = result,
                           IsLiteral0 = expressionResult is LiteralTypeResult && (expressionResult as LiteralTypeResult).ScannedLiteral == "0",
                           Name = argument is Argument && (argument as Argument).Name != null ? (argument as Argument).Name.Name : ""
                       };
        }

        /// <summary>
        /// An omitted argument, as in F(1, , 3), is typed EmptyArgumentType, which MatchesSignature
        /// checks against the parameter's Optional flag. A real argument whose expression fails
        /// resolves to null instead of being wrapped.
        /// </summary>
        public ResolveResult GetTypeFromArgument(ArgumentBase argument, CodeFile codeFile)
        {
            if (argument is EmptyArgument)
                return new LiteralTypeResult(new EmptyArgumentType(codeFile), argument);
            var resolveResult = GetType((argument as Argument).Expression, codeFile);
            if (resolveResult == null)
                return null;
            return new ArgumentResult(resolveResult, argument);
        }

        /// <summary>
        /// Resolves a type name in the scope of its own node and points the result at that node.
        /// Returns null when the type is not found.
        /// </summary>
        public ResolveResult GetTypeFromTypeName(TypeName typeName, CodeFile codeFile)
        {
            var resolveResult = TypeSystem.GetType(typeName, GetScope(typeName).QualifiedLocation, codeFile, false);
            if (resolveResult == null)
                return null;
            resolveResult.Tree = typeName;
            return resolveResult;
        }

        /// <summary>
        /// A call statement resolves like a call expression with its argument list, and the result
        /// is then pointed at the statement node.
        /// </summary>
        public ResolveResult GetTypeFromCallStatement(CallStatement callStatement, CodeFile codeFile)
        {
            var result = GetCallOrIndexType(callStatement.TargetExpression, callStatement.Arguments, null, codeFile, callStatement);
            if (result == null)
                result = GetCallOrIndexType(callStatement.TargetExpression, callStatement.Arguments, null, codeFile, callStatement);
            if (result == null)
                return null;
            result.Tree = callStatement;
            return result;
        }

        /// <summary>
        /// The target expression is passed as the original reference for the lookup. Afterwards the
        /// result's Tree is replaced with the whole call or index expression.
        /// </summary>
        private ResolveResult GetTypeFromCallOrIndexExpression(CallOrIndexExpression callOrIndexExpression, CodeFile codeFile)
        {
            var result = GetCallOrIndexType(callOrIndexExpression.TargetExpression, callOrIndexExpression.Arguments, null, codeFile, callOrIndexExpression.TargetExpression);
            if (result == null)
                return null;
            result.Tree = callOrIndexExpression;
            return result;
        }

        /// <summary>
        /// Resolves all argument types first; if any fails, the whole call is null. Type arguments
        /// are then converted. The target's shape decides the path: simple and qualified names go
        /// to member lookup with the argument list, a nested call is indexed, and a generic
        /// qualified target is unwrapped so that its Of-list becomes the type arguments. Any other
        /// target shape throws.
        /// </summary>
        private ResolveResult GetCallOrIndexType(Expression expression, ArgumentCollection arguments, TypeArgumentCollection typeArguments, CodeFile codeFile, Tree originalReference)
        {
            var argumentTypes = ArgumentCollectionToTypes(arguments, codeFile);
            if (argumentTypes == null)
                return null;
            var typeArgumentsTypes = TypeArgumentCollectionToTypes(typeArguments, codeFile);
            if (expression is SimpleNameExpression)
                return GetSimpleNamedMemberType((expression as SimpleNameExpression).Name, argumentTypes, typeArgumentsTypes, codeFile, originalReference);
            if (expression is QualifiedExpression)
                return GetQualifiedNamedMemberType(expression as QualifiedExpression, argumentTypes, typeArgumentsTypes, codeFile, originalReference);
            // Handles chained indexing such as a(0)(1) on a jagged array. The inner a(0) resolves
            // to an array type, so the outer argument list becomes an ArrayIndexResult. When the
            // inner result is not an array, an exception is thrown.
            if (expression is CallOrIndexExpression)
            {
                var targetResolveResult = GetType(expression, codeFile);
                if (targetResolveResult != null && targetResolveResult.Type is ArrayTypeDeclaration)
                {
                    return new ArrayIndexResult(targetResolveResult, ConvertToResolveResultArguments(argumentTypes), originalReference);
                }
                targetResolveResult = GetType(expression, codeFile);
                targetResolveResult = GetType(expression, codeFile);
                targetResolveResult = GetType(expression, codeFile);
               throw new Exception("unhandled type");
            }
            if (expression is GenericQualifiedExpression)
            {
                var genericQualifiedExpression = expression as GenericQualifiedExpression;
                return GetCallOrIndexType(genericQualifiedExpression.Base, arguments, genericQualifiedExpression.TypeArguments, codeFile, originalReference);
            }
            throw new Exception("unhandled type");
        }

        /// <summary>
        /// Projects each argument to its bare resolve result. A null list yields an empty list
        /// rather than null.
        /// </summary>
        private static List<ResolveResult> ConvertToResolveResults(List<ArgumentType> argumentTypes)
        {
            return argumentTypes == null ? new List<ResolveResult>() : argumentTypes.Select(a => a.ResolveResult).ToList();
        }

        /// <summary>
        /// Keeps the arguments in call order, with no reordering by parameter name, unlike
        /// GetOrderedArgumentResolveResults. A null list stays null.
        /// </summary>
        private static List<ResolveResultArgument> ConvertToResolveResultArguments(List<ArgumentType> argumentTypes)
        {
            return argumentTypes == null ? null : argumentTypes.Select(a => new ResolveResultArgument(a.ResolveResult)).ToList();
        }

        /// <summary>
        /// A missing qualifier, as in `.Name` inside a With block, resolves against the scope's
        /// With expression.
        /// </summary>
        private ResolveResult GetTypeFromQualifier(Expression expression, Scope scope, CodeFile codeFile)
        {
            if (expression == null)
                return GetType(scope.WithExpression, codeFile);
            return GetType(expression, codeFile);
        }
        
        /// <summary>
        /// Tries each strategy in a fixed order and returns the first hit. It first resolves the
        /// qualifier as an expression and looks up the member on it. If that fails, it works on the
        /// dotted text of the qualifier to find modules through the Global prefix, enclosing
        /// namespaces, aliases and imports. Last, it tries the whole expression as a type name. For
        /// example, `Tools.Log(x)`, where Tools is a namespace holding a module with Log, fails as
        /// an expression and is found as a module member.
        /// </summary>
        private ResolveResult GetQualifiedNamedMemberType(QualifiedExpression qualifiedExpression, List<ArgumentType> argumentTypes, List<TypeDeclaration> typeArgumentsTypes, CodeFile codeFile, Tree originalReference)
        {
            Scope scope = GetScope(qualifiedExpression);
            TypeDeclaration callingType = scope.GetScopeType();
            var serializedName = SerializationHelper.SerializeName(qualifiedExpression.Name);
            var serializedQualifier = SerializationHelper.SerializeExpression(qualifiedExpression.Qualifier);

            // Check for enumeration members
            var qualifierResolveResult = GetTypeFromQualifier(qualifiedExpression.Qualifier, scope, codeFile);
            // An enum member is returned directly only when the qualifier result is not
            // Initialized, for example an enum reached through its type name. An enum-typed value
            // with Initialized set goes on to ordinary member lookup.
            if (qualifierResolveResult != null && 
                qualifierResolveResult.Type is EnumDeclaration &&
               !qualifierResolveResult.Initialized)
                return new EnumerationMemberResult(qualifierResolveResult, qualifiedExpression.Name.Name, qualifiedExpression);

            // Check for members
            if (qualifierResolveResult != null)
            {
                var resolved = ResolveMemberCallOrIndex(qualifierResolveResult, scope.GetScopeType(), qualifiedExpression.Name.Name, argumentTypes, typeArgumentsTypes, qualifierResolveResult.Initialized, codeFile, qualifiedExpression.Qualifier, originalReference);
                if (resolved != null)
                    return resolved;
            }

            // Short cut for global module access in the form "Global.[nameSpace].[moduleName].[name]"
            var shortCutModule = ResolveModuleSpecialNames(serializedName, callingType, serializedQualifier, argumentTypes, typeArgumentsTypes, codeFile, originalReference);
            if (shortCutModule != null)
                return shortCutModule;

            // Check for module members of the global namespace and all "super namespaces" not in an import
            var locallyWithPathResult = ResolveModuleLocallyWithPath(serializedName, callingType, serializedQualifier, scope.QualifiedLocation, argumentTypes, typeArgumentsTypes, codeFile, originalReference);
            if (locallyWithPathResult != null)
                return locallyWithPathResult;

            // Check for module import alias
            foreach (var import in codeFile.Imports.Where(import => !String.IsNullOrEmpty(import.Alias)))
            {
                var result = ResolveModuleWithAliasImport(serializedName, callingType, serializedQualifier, import, argumentTypes, typeArgumentsTypes, codeFile, originalReference);
                if (result != null)
                    return result;
            }

            // Check for modules with a special import namespace
            foreach (var import in codeFile.Imports.Where(import => String.IsNullOrEmpty(import.Alias)))
            {
                var result = ResolveModuleWithImport(serializedName, callingType, serializedQualifier, import.Namespace, argumentTypes, typeArgumentsTypes, codeFile, originalReference);
                if (result != null)
                    return result;
            }

            // Check for module import alias in project
            foreach (var import in codeFile.Project.Imports.Where(import => !String.IsNullOrEmpty(import.Alias)))
            {
                var result = ResolveModuleWithAliasImport(serializedName, callingType, serializedQualifier, import, argumentTypes, typeArgumentsTypes, codeFile, originalReference);
                if (result != null)
                    return result;
            }

            // Check for modules in project with a special import namespace
            foreach (var import in codeFile.Project.Imports.Where(import => String.IsNullOrEmpty(import.Alias)))
            {
                var result = ResolveModuleWithImport(serializedName, callingType, serializedQualifier, import.Namespace, argumentTypes, typeArgumentsTypes, codeFile, originalReference);
                if (result != null)
                    return result;
            }
            
            // Static type access
            var type = TypeSystem.GetType(SerializationHelper.SerializeExpression(qualifiedExpression), scope.QualifiedLocation, callingType, codeFile, false, scope);
            if (type != null)
                return new TypeReferenceResult(type, qualifiedExpression);
            return null;
        }
        
        /// <summary>
        /// Accepts qualifier text that begins with "global" in any letter case. The seven
        /// characters of "Global." are then stripped. For example, "Global.Acme.Tools" leaves
        /// "Acme.Tools", whose modules are searched for the member.
        /// </summary>
        private ResolveResult ResolveModuleSpecialNames(string memberName, TypeDeclaration callingType, string qualifiedPath, List<ArgumentType> argumentTypes, List<TypeDeclaration> typeArguments, CodeFile codeFile, Tree originalReference)
        {
            if (!qualifiedPath.ToLower().StartsWith("global") || qualifiedPath.Length < 7)
                return null;

            var substring = qualifiedPath.Substring(7); // 7 is the length of "Global."
            return GetMemberFromModuleInNameSpace(substring, callingType, memberName, argumentTypes, typeArguments, codeFile, originalReference);
        }

        /// <summary>
        /// Prefixes the qualifier path with each namespace that CreateSuperNamespaces yields for
        /// the current location, and returns the first hit. For example, with a super namespace
        /// "Acme", the qualifier "Tools" is tried as "Acme.Tools". Only after all of these is the
        /// path tried as written.
        /// </summary>
        private ResolveResult ResolveModuleLocallyWithPath(string memberName, TypeDeclaration callingType, string qualifiedPath, string qualifiedLocation, List<ArgumentType> argumentTypes, List<TypeDeclaration> typeArguments, CodeFile codeFile, Tree originalReference)
        {
            var superNamespaces = ResolveHelper.CreateSuperNamespaces(qualifiedLocation);
            foreach (var superNamespace in superNamespaces)
            {
                var potentialNamespace = string.Format("{0}.{1}", superNamespace, qualifiedPath);
                var result = GetMemberFromModuleInNameSpace(potentialNamespace, callingType, memberName, argumentTypes, typeArguments, codeFile, originalReference);
                if (result != null)
                    return result;
            }
            return GetMemberFromModuleInNameSpace(qualifiedPath, callingType, memberName, argumentTypes, typeArguments, codeFile, originalReference);
        }

        /// <summary>
        /// Looks for the member in each module that TypeSystem.GetModules returns for the namespace
        /// in the current project. The module is wrapped in a TypeReferenceResult with no tree, and
        /// the first module that yields a result wins.
        /// </summary>
        private ResolveResult GetMemberFromModuleInNameSpace(string moduleNamespace, TypeDeclaration callingType, string memberName, List<ArgumentType> argumentTypes, List<TypeDeclaration> typeArguments, CodeFile codeFile, Tree originalReference)
        {
            foreach (var module in TypeSystem.GetModules(moduleNamespace, codeFile.Project))
            {
                var resolveResult = ResolveMemberCallOrIndex(new TypeReferenceResult(module, null), callingType, memberName, argumentTypes, typeArguments, false, codeFile, null, originalReference);
                if (resolveResult != null)
                    return resolveResult;
            }
            return null;
        }

        /// <summary>
        /// Replaces an import alias at the start of the qualifier with its namespace. For example,
        /// with `Imports T = Acme.Tools`, the qualifier "T.Sub" becomes "Acme.Tools.Sub". Returns
        /// null when the qualifier does not start with the alias.
        /// </summary>
        private ResolveResult ResolveModuleWithAliasImport(string memberName, TypeDeclaration callingType, string qualifiedPath, Import import, List<ArgumentType> argumentTypes, List<TypeDeclaration> typeArguments, CodeFile codeFile, Tree originalReference)
        {
            if (!qualifiedPath.StartsWith(import.Alias))
                return null;
            var potentialNamespace = string.Format("{0}{1}", import.Namespace, qualifiedPath.Substring(import.Alias.Length));
            return GetMemberFromModuleInNameSpace(potentialNamespace, callingType, memberName, argumentTypes, typeArguments, codeFile, originalReference);
        }

        /// <summary>
        /// Places an unaliased import in front of the qualifier. For example, with `Imports Acme`,
        /// the qualifier "Tools" is searched as "Acme.Tools".
        /// </summary>
        private ResolveResult ResolveModuleWithImport(string memberName, TypeDeclaration callingType, string qualifiedPath, string import, List<ArgumentType> argumentTypes, List<TypeDeclaration> typeArguments, CodeFile codeFile, Tree originalReference)
        {
            var potentialNamespace = string.Format("{0}.{1}", import, qualifiedPath);
            return GetMemberFromModuleInNameSpace(potentialNamespace, callingType, memberName, argumentTypes, typeArguments, codeFile, originalReference);
        }
        
        /// <summary>
        /// Resolves a bare name in a fixed order and returns the first hit. The order is: local
        /// variables (only without type arguments), members of the current type used as an
        /// instance, members of enclosing types, modules in enclosing namespaces, then the file's
        /// unaliased imports as types and then as module namespaces, then the project's imports the
        /// same way. A null argumentTypes means a plain reference; a non-null list means a call or
        /// an index.
        /// </summary>
        private ResolveResult GetSimpleNamedMemberType(SimpleName simpleName, List<ArgumentType> argumentTypes, List<TypeDeclaration> typeArgumentsTypes, CodeFile codeFile, Tree originalReference)
        {
            var scope = GetScope(simpleName);
            string name = simpleName.Name;
            TypeDeclaration currentType = scope.GetScopeType();

            if (typeArgumentsTypes == null || !typeArgumentsTypes.Any())
            {
                // A local variable used with arguments is indexed: arrays give an
                // ArrayIndexResult, and other types go through their default member. A local with
                // an empty argument list `x()`, or one whose type has no fitting indexer, falls
                // through to member lookup.
                var variable = scope.FindByNameInMemberScope(name);
                if (variable != null && argumentTypes != null && argumentTypes.Any())
                {
                    if (variable.Type is ArrayTypeDeclaration)
                    {
                        return new ArrayIndexResult(new LocalVariableReferenceResult(variable, simpleName), ConvertToResolveResultArguments(argumentTypes), originalReference);
                    }
                    var indexer = GetMostApplicableMatchingMember(variable.Type, currentType, "", argumentTypes, typeArgumentsTypes, true, codeFile);

                    if (indexer != null)
                        return new MemberCallResult(new LocalVariableReferenceResult(variable, simpleName), indexer, GetOrderedArgumentResolveResults(indexer, argumentTypes), originalReference);
                }
                if (variable != null && argumentTypes == null)
                    return new LocalVariableReferenceResult(variable, simpleName);
            }

            // The current type is wrapped as an implicit instance and lookup counts instance
            // members. This lets an unqualified name reach instance methods and properties of the
            // enclosing class.
            var callResult = ResolveMemberCallOrIndex(new ImplicitInstanceTypeResult(currentType, null), currentType, name, argumentTypes, typeArgumentsTypes, true, codeFile, null, originalReference);
            if (callResult != null)
                return callResult;

            // Check implicit nested type of current type
            var parent = currentType.Parent;
            while (parent != null)
            {
                callResult = ResolveMemberCallOrIndex(new TypeReferenceResult(parent, null), currentType, name, argumentTypes, typeArgumentsTypes, false, codeFile, null, originalReference);
                if (callResult != null)
                    return callResult;
                parent = parent.Parent;
            }

            var importsInNamespace = ResolveHelper.CreateSuperNamespaces(scope.QualifiedLocation);

            callResult = GetModuleMember(importsInNamespace, currentType, name, argumentTypes, typeArgumentsTypes, codeFile, originalReference);
            if (callResult != null)
                return callResult;

            // Only unaliased imports are used here. Each import is first tried as a type name
            // whose members can be reached directly; then it is tried as a namespace whose modules
            // are searched.
            var imports = codeFile.Imports
                .Where(import => String.IsNullOrEmpty(import.Alias))
                .Select(i => i.Namespace).ToList();

            callResult = GetMemberFromImportedType(argumentTypes, typeArgumentsTypes, codeFile, scope, name, currentType, imports, originalReference);
            if (callResult != null)
                return callResult;

            callResult = GetModuleMember(imports, currentType, name, argumentTypes, typeArgumentsTypes, codeFile, originalReference);
            if (callResult != null)
                return callResult;

            imports = codeFile.Project.Imports
                .Where(import => String.IsNullOrEmpty(import.Alias))
                .Select(i => i.Namespace).ToList();

            callResult = GetMemberFromImportedType(argumentTypes, typeArgumentsTypes, codeFile, scope, name, currentType, imports, originalReference);
            if (callResult != null)
                return callResult;

            callResult = GetModuleMember(imports, currentType, name, argumentTypes, typeArgumentsTypes, codeFile, originalReference);
            if (callResult != null)
                return callResult;

            return null;
        }

        /// <summary>
        /// Tries each import string as a type in the current scope. When it names a type, the
        /// member is looked up on that type through a type reference. The first import that yields
        /// a result wins.
        /// </summary>
        private ResolveResult GetMemberFromImportedType(List<ArgumentType> argumentTypes, List<TypeDeclaration> typeArgumentsTypes, CodeFile codeFile, Scope scope, string name, TypeDeclaration currentType, List<string> localImports, Tree originalReference)
        {
            foreach (var import in localImports)
            {
                var type = TypeSystem.GetType(import, scope.QualifiedLocation, currentType, codeFile, false, scope);
                if (type != null)
                {
                    var callResult = ResolveMemberCallOrIndex(new TypeReferenceResult(type, null), currentType, name, argumentTypes, typeArgumentsTypes, false, codeFile, null, originalReference);
                    if (callResult != null)
                        return callResult;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the namespaces in the given order and, within each, the modules in the order
        /// GetModules returns them. The first module that resolves the member wins.
        /// </summary>
        private ResolveResult GetModuleMember(List<string> availableNamespaces, TypeDeclaration callingType, string memberName, List<ArgumentType> argumentTypes, List<TypeDeclaration> typeArguments, CodeFile codeFile, Tree originalReference)
        {
            foreach (var importedNamespace in availableNamespaces)
            {
                foreach (var module in TypeSystem.GetModules(importedNamespace, codeFile.Project))
                {
                    var callResult = ResolveMemberCallOrIndex(new TypeReferenceResult(module, null), callingType, memberName, argumentTypes, typeArguments, false, codeFile, null, originalReference);
                    if (callResult != null)
                        return callResult;
                }
            }
            return null;
        }

        /// <summary>
        /// Makes three attempts in turn. First, a member that takes the arguments directly, such as
        /// a method or a parameterized property. Second, a member taken with no arguments and then
        /// indexed: an array member becomes an ArrayIndexResult, otherwise the default member of
        /// the member's type is used. Third, an enum qualifier. For example, `obj.Items(3)`, where
        /// Items is a parameterless property of a list type, fails the first attempt and succeeds
        /// through the list type's default member.
        /// </summary>
        private ResolveResult ResolveMemberCallOrIndex(ResolveResult qualifier, TypeDeclaration callingType, string memberName, List<ArgumentType> argumentTypes, List<TypeDeclaration> typeArguments, bool initialized, CodeFile codeFile, Tree originalQualifierReference, Tree originalReference)
        {
            if (qualifier == null)
                return null;
            var memberCall = GetMostApplicableMatchingMember(qualifier.Type, callingType, memberName, argumentTypes, typeArguments, qualifier.Initialized, codeFile);
            if (memberCall != null)
                return new MemberCallResult(qualifier, memberCall, GetOrderedArgumentResolveResults(memberCall, argumentTypes), originalReference);

            var member = GetMostApplicableMatchingMember(qualifier.Type, callingType, memberName, null, typeArguments, qualifier.Initialized, codeFile);
            if (member != null)
            {
                if (member.Type is ArrayTypeDeclaration)
                {
                    return new ArrayIndexResult(new MemberCallResult(qualifier, member, null, originalReference), ConvertToResolveResultArguments(argumentTypes), originalReference);
                }
                // The member's value is an instance, so the search for its default member counts
                // instance members.
                var indexer = GetMostApplicableMatchingMember(member.Type, callingType, "", argumentTypes, typeArguments, true, codeFile);

                if (indexer != null)
                    return new MemberCallResult(new MemberCallResult(qualifier, member, null, originalQualifierReference), indexer, GetOrderedArgumentResolveResults(indexer, argumentTypes), originalReference);
            }

            // On an enum qualifier, any name that is still unresolved becomes an
            // EnumerationMemberResult. The name is not checked against the enum's values here.
            if (qualifier.Type is EnumDeclaration)
                return new EnumerationMemberResult(qualifier, memberName, originalQualifierReference);

            return null;
        }
        
        /// <summary>
        /// Narrows the candidates in stages and stops as soon as one is left. The stages are:
        /// candidates that match with narrowing allowed; those that match without narrowing; those
        /// not beaten by a more applicable, a less generic, or a more specific parent member. If
        /// any stage empties the list, the result is null; for example, two candidates that both
        /// need a narrowing constant are both dropped at the second stage. Several survivors
        /// resolve to the first one.
        /// </summary>
        private MemberDeclaration GetMostApplicableMatchingMember(TypeDeclaration qualifierType, TypeDeclaration callingType, string memberName, List<ArgumentType> argumentTypes, List<TypeDeclaration> typeArguments, bool initialized, CodeFile codeFile)
        {
            var matchingMembers = GetMatchingMembers(qualifierType, callingType, memberName, argumentTypes, typeArguments, initialized, codeFile);

            if (matchingMembers.Count == 0)
                return null;
            if (matchingMembers.Count == 1)
                return matchingMembers [0];

            // For example, F(Short) and F(Long) called with the literal 5. Both pass the first
            // stage: F(Short) through the constant fitting Int16, and F(Long) when
            // IsSubTypeOfOrHasWideningTo reports Int32 widening to Int64. Only F(Long) survives
            // here, because narrowing is now off.
            matchingMembers = (from member in matchingMembers
                              where MatchesSignature(argumentTypes, typeArguments, member, false)
                              select member).ToList();

            if (matchingMembers.Count == 0)
                return null;
            if (matchingMembers.Count == 1)
                return matchingMembers[0];

            // The inner Where runs during ToList, before the assignment. Each member is therefore
            // compared against the whole list from the previous stage, not against a list that is
            // already being filtered.
            matchingMembers = (from member in matchingMembers
                              where !matchingMembers.Where((other) => (other != member))
                                                    .Any((other) => IsMoreApplicableThen(other, member, argumentTypes))
                              select member).ToList();

            if (matchingMembers.Count == 0)
                return null;
            if (matchingMembers.Count == 1)
                return matchingMembers[0];

            // A member is dropped when another survivor is less generic for these arguments, so a
            // non-generic overload beats a generic one that fits equally well.
            matchingMembers = (from member in matchingMembers
                              where !matchingMembers.Where((other) => (other != member))
                                                    .Any((other) => IsLessGeneric(other, member, argumentTypes))
                              select member).ToList();

            if (matchingMembers.Count == 0)
                return null;
            if (matchingMembers.Count == 1)
                return matchingMembers[0];

            // Ties between members that are otherwise equal go to the member whose declaring type
            // derives from or widens to the other's.
            matchingMembers = (from member in matchingMembers
                              where !matchingMembers.Where((other) => (other != member))
                                                    .Any((other) => HasMoreSpecificParent(other, member))
                              select member).ToList();

            if (matchingMembers.Count == 0)
                return null;
            if (matchingMembers.Count == 1)
                return matchingMembers[0];

            // The order of GetMatchingMembers puts the qualifier's own members before those of its
            // bases, so the first survivor is the one declared closest to the qualifier.
            return matchingMembers.First();
        }
        
        /// <summary>
        /// Throws when either member has no Parent. Otherwise returns true when the first member's
        /// declaring type derives from or widens to the second's, so a member in a derived class
        /// counts as more specific than one in its base.
        /// </summary>
        private bool HasMoreSpecificParent(MemberDeclaration firstMember, MemberDeclaration secondMember)
        {
            if (firstMember.Parent == null || secondMember.Parent == null)
                throw new Exception();

            return firstMember.Parent.IsSubTypeOfOrHasWideningTo(secondMember.Parent);
        }

        /// <summary>
        /// Decides whether the first member is less generic than the second. For two constructed
        /// generic members, fewer method type parameters wins; at equal counts, the argument
        /// positions bound to type parameters are compared, first for method and then for class
        /// type parameters. For two members that are not constructed, fewer type parameters wins,
        /// and null counts as none. In a mixed pair, the member that is not constructed wins. For
        /// example, F(x As Integer) is less generic than F(Of T)(x As T).
        /// </summary>
        private bool IsLessGeneric(MemberDeclaration firstMember, MemberDeclaration secondMember, List<ArgumentType> arguments)
        {
            if (firstMember is ConstructedMemberDeclaration && secondMember is ConstructedMemberDeclaration)
            {
                var firstConstructedMethod = firstMember as ConstructedMemberDeclaration;
                var secondConstructedMethod = secondMember as ConstructedMemberDeclaration;
                if (firstConstructedMethod.GenericMember.TypeParameters.Count != secondConstructedMethod.GenericMember.TypeParameters.Count)
                    return firstConstructedMethod.GenericMember.TypeParameters.Count < secondConstructedMethod.GenericMember.TypeParameters.Count;
                if (IsLessGenericWithRespectToTypeParameters(arguments, firstConstructedMethod, secondConstructedMethod, firstConstructedMethod.GenericMember.TypeParameters, secondConstructedMethod.GenericMember.TypeParameters))
                    return true;
                // Reached when the method type parameters do not settle the order. The declaring
                // types must then be GenericTypeDeclaration; otherwise this throws.
                if (!(firstMember.Parent is GenericTypeDeclaration) || !(secondMember.Parent is GenericTypeDeclaration))
                    throw new Exception("This should not happen if the input code is compilable");

                var firstType = firstMember.Parent;
                var secondType = secondMember.Parent;
                if (IsLessGenericWithRespectToTypeParameters(arguments, firstConstructedMethod, secondConstructedMethod, (firstType as GenericTypeDeclaration).TypeParameters, (secondType as GenericTypeDeclaration).TypeParameters))
                    return true;
                return false;
            }
            if (!(firstMember is ConstructedMemberDeclaration) && !(secondMember is ConstructedMemberDeclaration))
            {
                if (!(firstMember is SignatureDeclaration) || !(secondMember is SignatureDeclaration))
                    return false;
                var first = firstMember as SignatureDeclaration;
                var second = secondMember as SignatureDeclaration;
                if (first.TypeParameters == null && second.TypeParameters == null)
                    return false;
                if (first.TypeParameters == null || second.TypeParameters == null)
                    return first.TypeParameters == null;
                return first.TypeParameters.Count < second.TypeParameters.Count;
            }
            return secondMember is ConstructedMemberDeclaration;
        }

        /// <summary>
        /// For each argument position, checks whether the parameter declared on the generic member
        /// is one of the given type parameters. Only positions where exactly one side has a type
        /// parameter count. Returns true when just the second member has such positions. For
        /// example, with arguments (1, 2), F(Of T)(a As T, b As Integer) against F(Of T)(a As T, b
        /// As T): position 1 counts only for the second, so the first is less generic.
        /// </summary>
        private bool IsLessGenericWithRespectToTypeParameters(List<ArgumentType> arguments, ConstructedMemberDeclaration firstMethod, ConstructedMemberDeclaration secondMethod, List<TypeParameter> firstTypeParameters, List<TypeParameter> secondTypeParameters)
        {
            bool hasFirstTypeParameter = false, hasSecondTypeParameter = false;
            for (int i = 0; i < arguments.Count; i++)
            {
                var firstTypeParameter = GetGenericParameterAt(firstMethod, arguments, i) is TypeParameter && firstTypeParameters.Contains(GetGenericParameterAt(firstMethod, arguments, i) as TypeParameter);
                var secondTypeParameter = GetGenericParameterAt(secondMethod, arguments, i) is TypeParameter && secondTypeParameters.Contains(GetGenericParameterAt(secondMethod, arguments, i) as TypeParameter);
                if (firstTypeParameter != secondTypeParameter)
                {
                    if (firstTypeParameter)
                        hasFirstTypeParameter = true;
                    if (secondTypeParameter)
                        hasSecondTypeParameter = true;
                }

            }
            if (hasFirstTypeParameter != hasSecondTypeParameter)
                return hasSecondTypeParameter;
            return false;
        }

        /// <summary>
        /// With no argument list, neither member is more applicable. Members that are not
        /// signatures are compared by declaring type. For signatures, each argument scores for the
        /// side whose parameter is more applicable; the first member wins when it scores and the
        /// second does not. If neither scores, the first wins only when it has no trailing
        /// ParamArray and the second does.
        /// </summary>
        private bool IsMoreApplicableThen(MemberDeclaration first, MemberDeclaration second, List<ArgumentType> arguments)
        {
            if (arguments == null)
                return false;
            if (!(first is SignatureDeclaration) || !(second is SignatureDeclaration))
                return first.Parent.IsSubTypeOfOrHasWideningTo(second.Parent);

            var firstSignatureDeclaration = first as SignatureDeclaration;
            var secondSignatureDeclaration = second as SignatureDeclaration;
            bool firstUsesAllWide = false;
            bool secondUsesAllWide = false;

            for (int i = 0; i < arguments.Count; i++)
            {
                var firstParameter = GetParameterAt(firstSignatureDeclaration, arguments, i);
                var secondParameter = GetParameterAt(secondSignatureDeclaration, arguments, i);
                var argument = arguments[i];
                // At a position where both parameters have the same type, only how the argument is
                // passed differs. The member that takes it as an ordinary parameter scores over
                // one that takes it as a ParamArray element.
                if (firstParameter == secondParameter)
                {
                    if (!IsPartOfParamArray(firstSignatureDeclaration, i) && IsPartOfParamArray(secondSignatureDeclaration, i))
                        firstUsesAllWide = true;
                    if (IsPartOfParamArray(firstSignatureDeclaration, i) && !IsPartOfParamArray(secondSignatureDeclaration, i))
                        secondUsesAllWide = true;
                    continue;
                }
                if (IsParameterMoreApplicable(firstParameter, secondParameter, argument))
                    firstUsesAllWide = true;
                if (IsParameterMoreApplicable(secondParameter, firstParameter, argument))
                    secondUsesAllWide = true;
            }
            if (firstUsesAllWide && !secondUsesAllWide)
                return true;
            if (!firstUsesAllWide && !secondUsesAllWide)
                return (!firstSignatureDeclaration.ParameterTypes.Any() || !firstSignatureDeclaration.ParameterTypes.Last().IsParamArray) && secondSignatureDeclaration.ParameterTypes.Any() && secondSignatureDeclaration.ParameterTypes.Last().IsParamArray;
            return false;
        }

        /// <summary>
        /// The first parameter is more applicable when it derives from or widens to the second. It
        /// also is when the argument is the literal 0 and the first parameter is numeric while the
        /// second is an enum. The signed types win over the unsigned ones of the same width: Byte
        /// over SByte, Int16 over UInt16, Int32 over UInt32, Int64 over UInt64. Last, an enum
        /// parameter wins over a non-enum one only when the argument itself is enum-typed.
        /// </summary>
        private bool IsParameterMoreApplicable(TypeDeclaration firstParameter, TypeDeclaration secondParameter, ArgumentType argument)
        {
            if (!firstParameter.IsSubTypeOfOrHasWideningTo(secondParameter))
            {
                if (!argument.IsLiteral0 || !IntrinsicTypeResolver.IsNumericType(firstParameter) || !(secondParameter is EnumDeclaration))
                {
                    if (firstParameter != IntrinsicTypeResolver.ByteType || secondParameter != IntrinsicTypeResolver.SByteType)
                    {
                        if (firstParameter != IntrinsicTypeResolver.Int16Type || secondParameter != IntrinsicTypeResolver.UInt16Type)
                        {
                            if (firstParameter != IntrinsicTypeResolver.Int32Type || secondParameter != IntrinsicTypeResolver.UInt32Type)
                            {
                                if (firstParameter != IntrinsicTypeResolver.Int64Type || secondParameter != IntrinsicTypeResolver.UInt64Type)
                                {
                                    if (firstParameter is EnumDeclaration && !(secondParameter is EnumDeclaration))
                                        return argument.Type is EnumDeclaration;
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// An index counts as part of the ParamArray when it is at or past the last parameter and
        /// that parameter is a ParamArray. For (a, ParamArray rest()), the indexes 1, 2, 3 and up
        /// count. For an empty parameter list this is false.
        /// </summary>
        private static bool IsPartOfParamArray(SignatureDeclaration signature, int index)
        {
            if (signature.ParameterTypes.Count - 1 <= index)
                return LastParameterIsParamArray(signature);
            return false;
        }

        private static bool LastParameterIsParamArray(SignatureDeclaration signature)
        {
            return signature.ParameterTypes.Count != 0 && signature.ParameterTypes.Last().IsParamArray;
        }
        
        /// <summary>
        /// Maps argument i to the parameter type as declared on the generic member, before
        /// substitution, so that positions bound to type parameters can be seen. A named argument
        /// is found by name in the constructed member, and its index is read in the generic member,
        /// so the two lists must line up. First throws when no parameter has that name. Positions
        /// past the parameters without a ParamArray give null.
        /// </summary>
        private TypeDeclaration GetGenericParameterAt(ConstructedMemberDeclaration method, List<ArgumentType> arguments, int i)
        {
            var argument = arguments[i];
            if (!String.IsNullOrEmpty(argument.Name))
                return method.GenericMember.ParameterTypes[method.ParameterTypes.IndexOf(method.ParameterTypes.First(p => ResolveHelper.IsSameName(p.Name, argument.Name)))].Type;
            if (LastParameterIsParamArray(method) && method.ParameterTypes.Count - 1 <= i)
                return (method.GenericMember.ParameterTypes.Last().Type as ArrayTypeDeclaration).ElementType;
            if (i < method.GenericMember.ParameterTypes.Count) 
                return method.GenericMember.ParameterTypes [i].Type;
            return null;
        }

        /// <summary>
        /// Same mapping on the member's own parameter types. For Sum(a As Integer, ParamArray r()
        /// As Long) called with four positional arguments, index 0 gives Integer and indexes 1 to 3
        /// give the element type Long. First throws for an unknown name.
        /// </summary>
        private TypeDeclaration GetParameterAt(SignatureDeclaration method, List<ArgumentType> arguments, int argumentIndex)
        {
            var argument = arguments[argumentIndex];
            if (!String.IsNullOrEmpty(argument.Name))
                return method.ParameterTypes.First(p => ResolveHelper.IsSameName(p.Name, argument.Name)).Type;
            if (LastParameterIsParamArray(method) && method.ParameterTypes.Count - 1 <= argumentIndex)
                return (method.ParameterTypes.Last().Type as ArrayTypeDeclaration).ElementType;
            if (argumentIndex < method.ParameterTypes.Count) 
                return method.ParameterTypes [argumentIndex].Type;
            return null;
        }

        /// <summary>
        /// Finds the argument for parameter position parameterIndex. It takes the positional
        /// argument at that index if that argument is unnamed; otherwise the argument named like
        /// the parameter; otherwise a placeholder for an omitted Optional value. For F(a, b, c)
        /// called as F(1, c:=3): a gets 1; b gets the placeholder, because argument 1 is named and
        /// none is named b; c gets 3.
        /// </summary>
        private ResolveResult GetArgumentAt(SignatureDeclaration method, List<ArgumentType> arguments, int parameterIndex)
        {
            if (parameterIndex < arguments.Count && string.IsNullOrEmpty(arguments[parameterIndex].Name))
                return arguments[parameterIndex].ResolveResult;
            if (arguments.Any(a => ResolveHelper.IsSameName(a.Name, method.ParameterTypes[parameterIndex].Name)))
                return arguments.First(a => ResolveHelper.IsSameName(a.Name, method.ParameterTypes[parameterIndex].Name)).ResolveResult;
            return new LiteralTypeResult(new EmptyArgumentType(method.CodeFile), new EmptyArgument(new Span()));
        }
        
        /// <summary>
        /// A member that is not a signature (a field or a plain property) has no parameters to
        /// order. A null argument list gives null, and any other list throws.
        /// </summary>
        private List<ResolveResultArgument> GetOrderedArgumentResolveResults(MemberDeclaration method, List<ArgumentType> arguments)
        {
            if (method is SignatureDeclaration)
                return GetOrderedArgumentResolveResults(method as SignatureDeclaration, arguments);
            if (arguments == null)
                return null;
            throw new Exception();
        }

        /// <summary>
        /// When there are more arguments than parameters, as with an expanded ParamArray, the
        /// arguments are kept in call order. Otherwise there is one entry per parameter, in
        /// declaration order. For Sum(1, 2, 3) against (a, ParamArray r()), 3 &gt; 2, so the call
        /// order is kept.
        /// </summary>
        private List<ResolveResultArgument> GetOrderedArgumentResolveResults(SignatureDeclaration method, List<ArgumentType> arguments)
        {
            if (arguments == null)
                return null;
            if (method.ParameterTypes.Count < arguments.Count)
            {
                return arguments.Select(a => new ResolveResultArgument(a.ResolveResult)).ToList();
            }
            return Enumerable.Range(0, method.ParameterTypes.Count).Select(i => new ResolveResultArgument(GetArgumentAt(method, arguments, i))).ToList();
        }
        
        /// <summary>
        /// A null collection yields null, which callers read as "no argument list". One failed
        /// argument makes the whole list null, so the call cannot resolve.
        /// </summary>
        private List<ArgumentType> ArgumentCollectionToTypes(ArgumentCollection arguments, CodeFile codeFile)
        {
            if (arguments == null)
                return null;
            var result = arguments.Select(a => GetArgumentType(a, codeFile)).ToList();
            if (result.Any(a => a.ResolveResult == null))
                return null;
            return result;
        }

        /// <summary>
        /// Each type argument is resolved in the scope of its own node. A null collection yields
        /// null, meaning no explicit type arguments.
        /// </summary>
        private List<TypeDeclaration> TypeArgumentCollectionToTypes(TypeArgumentCollection arguments, CodeFile codeFile)
        {
            if (arguments == null)
                return null;
            return arguments.Select(a => GetTypeFromTypeName(a, codeFile).Type).ToList();
        }
        
        /// <summary>
        /// Collects the candidates named memberName on qualifierType and its bases. An empty name
        /// selects default properties. A candidate must be shared or the qualifier initialized,
        /// must match the arguments with narrowing allowed, and must be visible to callingType.
        /// Before filtering, generic candidates are instantiated if there is a name and an argument
        /// list. A null qualifier gives no candidates. Distinct removes members reached through
        /// more than one base.
        /// </summary>
        private List<MemberDeclaration> GetMatchingMembers(TypeDeclaration qualifierType, TypeDeclaration callingType, string memberName, List<ArgumentType> argumentTypes, List<TypeDeclaration> typeArguments, bool initialized, CodeFile codeFile)
        {
            if (qualifierType == null)
                return new List<MemberDeclaration>();

            List<MemberDeclaration> result;
            // AddConstructedMembers adds to qualifierType.Members, so the constructed generic
            // members are in place for the query below and for later lookups on the same type.
            if (!String.IsNullOrEmpty(memberName) && argumentTypes != null)
                AddConstructedMembers(memberName, qualifierType, argumentTypes, typeArguments);
            result = (from m in qualifierType.Members.ToList()
                      where (String.IsNullOrEmpty(memberName) && m is PropertyDeclaration && (m as PropertyDeclaration).IsDefault) || ResolveHelper.IsSameName(m.Name, memberName)
                      where m.IsShared || initialized
                      where MatchesSignature(argumentTypes, typeArguments, m, true)
                      where m.IsVisibleTo(callingType)
                      select m).ToList();
            // Shadowing is checked at each level of the recursion. A shadowing member found on a
            // type stops the search from reaching that type's bases.
            if (result.Any((m) => m.Shadows))
                return result;

            // A type with no listed bases, other than Object itself, still gets the members of
            // Object.
            if (qualifierType.Bases.Count == 0 && qualifierType != IntrinsicTypeResolver.ObjectType)
                result.AddRange(GetMatchingMembers(IntrinsicTypeResolver.ObjectType, callingType, memberName, argumentTypes, typeArguments, initialized, codeFile));

            foreach (var baze in qualifierType.Bases)
                result.AddRange(GetMatchingMembers(baze, callingType, memberName, argumentTypes, typeArguments, initialized, codeFile));
            return result.Distinct().ToList();
        }

        /// <summary>
        /// Adds constructed versions of generic methods to qualifierType.Members. With explicit
        /// type arguments, every same-named generic signature with that many type parameters is
        /// constructed. Without them, each type parameter is inferred from the arguments; a
        /// candidate is skipped when any parameter cannot be inferred, and is kept only if the
        /// result matches the call. A constructed member equal to an existing one in name, generic
        /// source, parameter types and type arguments is not added again.
        /// </summary>
        private void AddConstructedMembers(string memberName, TypeDeclaration qualifierType, List<ArgumentType> argumentTypes, List<TypeDeclaration> typeArguments)
        {
            // Every ExpressionResolver instance locks on the same type object. The duplicate check
            // and the Add therefore run as one step relative to other calls of this method.
            lock (typeof(ExpressionResolver))
            {
                if (typeArguments != null)
                {
                    var members = (from SignatureDeclaration m in (from m in qualifierType.Members
                                                                  where m is SignatureDeclaration
                                                                  select m).ToList()
                                  where ResolveHelper.IsSameName(m.Name, memberName)
                                  where m.TypeParameters != null
                                  where m.TypeParameters.Count == typeArguments.Count
                                  select m).ToList();
                    foreach (var m in members)
                    {
                        var constructedMember = CreateConstructedMember(qualifierType, typeArguments, m);
                        // With explicit type arguments, the constructed member is added without a
                        // signature check. GetMatchingMembers filters it against the arguments
                        // afterwards.
                        if (!(from o in qualifierType.Members.Where(member => member is ConstructedMemberDeclaration).Cast<ConstructedMemberDeclaration>() where ResolveHelper.IsSameName(o.Name, constructedMember.Name) where o.GenericMember == constructedMember.GenericMember where Equals(o.ParameterTypes, constructedMember.ParameterTypes) where Equals(o.TypeArguments, constructedMember.TypeArguments) select o).Any())
                            qualifierType.Members.Add(constructedMember);
                    }
                    return;
                }
                var signatures = qualifierType.Members.Where(m => m is SignatureDeclaration).Cast<SignatureDeclaration>().ToList();
                var candidates = signatures.Where(m => ResolveHelper.IsSameName(m.Name, memberName) && m.ParameterTypes != null && m.TypeParameters != null && m.TypeParameters.Count != 0).ToList();

                foreach (var m in candidates)
                {
                    // The typeArguments parameter is null in this branch and is reused to hold the
                    // inferred arguments of each candidate, one entry per type parameter, in
                    // order.
                    typeArguments = new List<TypeDeclaration>();
                    foreach (var typeParameter in m.TypeParameters)
                        typeArguments.Add(GetTypeArgument(typeParameter, m.ParameterTypes, argumentTypes));
                    if (typeArguments.Contains(null))
                        continue;
                    var constructedMember = CreateConstructedMember(qualifierType, typeArguments, m);
                    if (!(from o in qualifierType.Members.Where(member => member is ConstructedMemberDeclaration).Cast<ConstructedMemberDeclaration>() where ResolveHelper.IsSameName(o.Name, constructedMember.Name) where o.GenericMember == constructedMember.GenericMember where Equals(o.ParameterTypes, constructedMember.ParameterTypes) where Equals(o.TypeArguments, constructedMember.TypeArguments) select o).Any()
                        && MatchesSignature(argumentTypes, typeArguments, constructedMember, true))
                        qualifierType.Members.Add(constructedMember);
                }
            }
        }

        /// <summary>
        /// Infers one type parameter. First it pairs parameters with positional arguments up to the
        /// first named argument; then it matches the remaining parameters to named arguments by
        /// name. The first pair that yields a type wins. For example, Max(Of T)(a As T, b As T)
        /// called with (1, 2.0) gives T = Int32 from the first argument; the second is not
        /// consulted.
        /// </summary>
        private TypeDeclaration GetTypeArgument(TypeParameter typeParameter, List<ParameterType> parameterTypes, List<ArgumentType> argumentTypes)
        {
            int paramIndex = 0;
            for (; paramIndex < parameterTypes.Count && paramIndex < argumentTypes.Count; paramIndex++)
            {
                if (!String.IsNullOrEmpty(argumentTypes[paramIndex].Name))
                    break;
                var result = GetTypeArgument(typeParameter, parameterTypes[paramIndex].Type, argumentTypes[paramIndex].Type);
                if (result != null)
                    return result;
            }

            // Continues from the position where the positional arguments stopped. Parameters
            // without a named argument are skipped.
            for (; paramIndex < parameterTypes.Count; paramIndex++)
            {
                if (!argumentTypes.Any(a => ResolveHelper.IsSameName(a.Name, parameterTypes[paramIndex].Name)))
                    continue;
                var result = GetTypeArgument(typeParameter, parameterTypes[paramIndex].Type, argumentTypes.First(a => ResolveHelper.IsSameName(a.Name, parameterTypes[paramIndex].Name)).Type);
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Pairs the two lists by position up to the shorter length; the first inferred type wins.
        /// </summary>
        private TypeDeclaration GetTypeArgument(TypeParameter typeParameter, List<TypeDeclaration> parameterTypes, List<TypeDeclaration> argumentTypes)
        {
            for (int i = 0; i < parameterTypes.Count && i < argumentTypes.Count; i++)
            {
                var result = GetTypeArgument(typeParameter, parameterTypes[i], argumentTypes[i]);
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Matches a parameter type against an argument type structurally. The parameter may be the
        /// type parameter itself. For two constructed types, the type arguments are compared by
        /// position, then the generic types. After that the argument's bases and implemented types
        /// are tried, then array element types. Type arguments are compared without first checking
        /// that the generic types are the same, so IEnumerable(Of T) against List(Of Integer) gives
        /// Integer at once, and T() against Integer() gives Integer.
        /// </summary>
        private TypeDeclaration GetTypeArgument(TypeParameter typeParameter, TypeDeclaration parameterType, TypeDeclaration argumentType)
        {
            if (typeParameter == parameterType)
                return argumentType;
            if (parameterType is ConstructedTypeDeclaration && argumentType is ConstructedTypeDeclaration)
            {
                var result = GetTypeArgument(typeParameter, (parameterType as ConstructedTypeDeclaration).TypeArguments, (argumentType as ConstructedTypeDeclaration).TypeArguments);
                if (result != null)
                    return result;
                result = GetTypeArgument(typeParameter, (parameterType as ConstructedTypeDeclaration).GenericType, (argumentType as ConstructedTypeDeclaration).GenericType);
                if (result != null)
                    return result;
            }
            foreach (var baze in argumentType.Bases)
            {
                var result = GetTypeArgument(typeParameter, parameterType, baze);
                if (result != null)
                    return result;
            }
            if (argumentType is GenericTypeDeclaration)
                foreach (var implementedType in (argumentType as GenericTypeDeclaration).ImplementedTypes)
                {
                    var result = GetTypeArgument(typeParameter, parameterType, implementedType);
                    if (result != null)
                        return result;
                }
            if (parameterType is ArrayTypeDeclaration && argumentType is ArrayTypeDeclaration)
                return GetTypeArgument(typeParameter, (parameterType as ArrayTypeDeclaration).ElementType, (argumentType as ArrayTypeDeclaration).ElementType);
            return null;
        }

        /// <summary>
        /// Copies Shadows, IsShared and AccessModifier, so the shadowing, shared and visibility
        /// filters in GetMatchingMembers treat the constructed member like its generic source.
        /// Parent is the type whose Members list receives it, which HasMoreSpecificParent and
        /// IsLessGeneric read.
        /// </summary>
        private ConstructedMemberDeclaration CreateConstructedMember(TypeDeclaration qualifierType, List<TypeDeclaration> typeArguments, SignatureDeclaration member)
        {
            ConstructedMemberDeclaration constructedMember =
                new ConstructedMemberDeclaration(member, typeArguments, TypeSystem);
            constructedMember.Shadows = member.Shadows;
            constructedMember.IsShared = member.IsShared;
            constructedMember.AccessModifier = member.AccessModifier;
            constructedMember.Parent = qualifierType;
            return constructedMember;
        }

        /// <summary>
        /// Two parameter lists are equal when their lengths agree and each position has the same
        /// Type object. Two null lists are equal; one null list is never equal to a non-null one.
        /// </summary>
        private bool Equals(List<ParameterType> first, List<ParameterType> second)
        {
            if (first == null && second == null)
                return true;
            if (first == null || second == null)
                return false;
            if (first.Count != second.Count)
                return false;
            for (int i = 0; i < first.Count; i++)
                if (first[i].Type != second[i].Type)
                    return false;
            return true;
        }

        /// <summary>
        /// Same rule for lists of types, compared element by element with the equality operator.
        /// </summary>
        private bool Equals(List<TypeDeclaration> first, List<TypeDeclaration> second)
        {
            if (first == null && second == null)
                return true;
            if (first == null || second == null)
                return false;
            if (first.Count != second.Count)
                return false;
            for (int i = 0; i < first.Count; i++)
                if (first[i] != second[i])
                    return false;
            return true;
        }
        
        /// <summary>
        /// Checks whether an argument list fits a member. Explicit type arguments must equal those
        /// of a constructed member, position by position. A member that is not a signature matches
        /// only a plain reference (null arguments); for signatures, a null list counts as empty.
        /// The positional arguments are checked first, then the named ones, then any parameters
        /// left over must be Optional. For Sum(a As Integer, ParamArray r() As Integer): (1)
        /// matches, (1, 2, 3) matches through the element type, and (1, arr, 4) with arr an
        /// Integer() array fails.
        /// </summary>
        private bool MatchesSignature(List<ArgumentType> argumentTypes, List<TypeDeclaration> memberTypeArguments, MemberDeclaration potentialMatchingMember, bool allowNarrowing)
        {
            if (memberTypeArguments != null && memberTypeArguments.Count != 0)
            {
                if (!(potentialMatchingMember is ConstructedMemberDeclaration) || (potentialMatchingMember as ConstructedMemberDeclaration).TypeArguments.Count != memberTypeArguments.Count)
                    return false;
                for (int i = 0; i < memberTypeArguments.Count; i++)
                    if ((potentialMatchingMember as ConstructedMemberDeclaration).TypeArguments[i] != memberTypeArguments[i])
                        return false;
            }
            if (!(potentialMatchingMember is SignatureDeclaration))
                return argumentTypes == null;

            if (argumentTypes == null)
                argumentTypes = new List<ArgumentType>();

            var signatureDeclaration = potentialMatchingMember as SignatureDeclaration;
            bool paramArrayPassed = false;
            bool namedPassed = false;

            int parameterIndex = 0;
            while (parameterIndex < argumentTypes.Count)
            {
                // A null argument entry rejects the member outright.
                if (argumentTypes [parameterIndex] == null)
                    return false;

                if (!String.IsNullOrEmpty(argumentTypes [parameterIndex].Name))
                {
                    namedPassed = true;
                    break;
                }

                // An omitted argument, as in "F(1, , 3)", is allowed only where the parameter at
                // that position exists and is Optional.
                if (argumentTypes[parameterIndex].Type is EmptyArgumentType)
                {
                    if (signatureDeclaration.ParameterTypes.Count <= parameterIndex || !signatureDeclaration.ParameterTypes [parameterIndex].IsOptional)
                        return false;
                    parameterIndex++;
                    continue;
                }

                // Once the index reaches the last parameter and that parameter is a ParamArray, an
                // argument matching the whole array type is accepted only there and only once;
                // after it, any further argument fails. Otherwise each argument must fit the
                // array's element type.
                if ((signatureDeclaration.ParameterTypes.Count - 1 <= parameterIndex) && LastParameterIsParamArray(signatureDeclaration))
                {
                    if (paramArrayPassed)
                        return false;
                    if ((signatureDeclaration.ParameterTypes.Count - 1 == parameterIndex) && ArgumentMatchesParameter(argumentTypes [parameterIndex], signatureDeclaration.ParameterTypes [parameterIndex].Type, allowNarrowing))
                    {
                        paramArrayPassed = true;
                        parameterIndex++;
                        continue;
                    }
                    var signatureDeclarationArrayTypeDeclaration = signatureDeclaration.ParameterTypes [signatureDeclaration.ParameterTypes.Count - 1].Type as ArrayTypeDeclaration;
                    if (ArgumentMatchesParameter(argumentTypes[parameterIndex], signatureDeclarationArrayTypeDeclaration.ElementType, allowNarrowing))
                    {
                        parameterIndex++;
                        continue;
                    }
                    return false;
                }
                // A positional argument beyond the last parameter, with no ParamArray to take it,
                // rejects the member.
                if (((signatureDeclaration.ParameterTypes.Count <= parameterIndex) || (argumentTypes.Count <= parameterIndex)))
                    return false;
                if (!ArgumentMatchesParameter(argumentTypes[parameterIndex], signatureDeclaration.ParameterTypes [parameterIndex].Type, allowNarrowing))
                    return false;
                parameterIndex++;
            }
            // From the first named argument on, each argument must name a parameter at or after
            // that position that is not a ParamArray. Each parameter from that position either
            // takes its named argument, which must fit its type, or must be Optional.
            if (namedPassed)
            {
                int argumentIndex = parameterIndex;
                while (argumentIndex < argumentTypes.Count)
                {
                    if (!signatureDeclaration.ParameterTypes.Skip(parameterIndex).Any((p => ResolveHelper.IsSameName(p.Name, argumentTypes [argumentIndex].Name) && !p.IsParamArray)))
                        return false;
                    argumentIndex++;
                }

                for (; parameterIndex < signatureDeclaration.ParameterTypes.Count; parameterIndex++)
                {
                    if (argumentTypes.Any(a => ResolveHelper.IsSameName(a.Name, signatureDeclaration.ParameterTypes[parameterIndex].Name)))
                    {
                        if (ArgumentMatchesParameter(argumentTypes.First(a => ResolveHelper.IsSameName(a.Name, signatureDeclaration.ParameterTypes[parameterIndex].Name)), signatureDeclaration.ParameterTypes[parameterIndex].Type, allowNarrowing))
                            continue;
                        return false;
                    }
                    if (!signatureDeclaration.ParameterTypes [parameterIndex].IsOptional)
                        return false;
                }
            }
            // Stopping exactly at a trailing ParamArray means the call passes it zero elements,
            // which is accepted.
            if ((parameterIndex == signatureDeclaration.ParameterTypes.Count - 1) && LastParameterIsParamArray(signatureDeclaration))
                return true;
            while (parameterIndex < signatureDeclaration.ParameterTypes.Count)
            {
                if (!signatureDeclaration.ParameterTypes [parameterIndex].IsOptional)
                    return false;
                parameterIndex++;
            }
            return true;
        }

        /// <summary>
        /// An argument fits a parameter when: the types are the same or widen; narrowing is allowed
        /// and the argument is a constant in range; it is the literal 0 going to an enum; both are
        /// delegate types (the delegate signatures are not compared here); or it is an enum whose
        /// underlying type equals or widens to the parameter. For example, an enum with underlying
        /// type Integer fits a Long parameter when Integer widens to Long.
        /// </summary>
        private bool ArgumentMatchesParameter(ArgumentType argumentType, TypeDeclaration parameterType, bool allowNarrowing)
        {
            if (argumentType.Type != parameterType && !argumentType.Type.IsSubTypeOfOrHasWideningTo(parameterType))
            {
                if (!allowNarrowing || !IsArgumentAFittingConstantExpression(argumentType, parameterType))
                {
                    if (!argumentType.IsLiteral0 || !(parameterType is EnumDeclaration))
                    {
                        if (!(argumentType.Type is DelegateDeclaration) || !(parameterType is DelegateDeclaration))
                        {
                            if (argumentType.Type is EnumDeclaration)
                            {
                                if ((argumentType.Type as EnumDeclaration).UnderlyingType != parameterType)
                                    return (argumentType.Type as EnumDeclaration).UnderlyingType.IsSubTypeOfOrHasWideningTo(parameterType);
                                return true;
                            }
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Range-checks a constant argument against an intrinsic numeric parameter type. For
        /// example, 200 fits Byte, 300 does not, and -1 does not fit UInt32 because of the negative
        /// check. FloatingPoint constants, which include Decimal literals, never fit the integral
        /// types. Double and Decimal accept any constant, and parameter types not listed here
        /// accept none.
        /// </summary>
        private bool IsArgumentAFittingConstantExpression(ArgumentType argument, TypeDeclaration parameterType)
        {
            // A call argument is wrapped in an ArgumentResult, which is never constant itself.
            var resolveResult = argument.ResolveResult is ArgumentResult ? (argument.ResolveResult as ArgumentResult).ExpressionResult : argument.ResolveResult;
            if (!resolveResult.IsConstant)
                return false;
            if (parameterType == IntrinsicTypeResolver.SByteType)
            {
                // IsIntegralConstantValueToBigForSigned is tested before SignedIntegralValue is
                // read, so a value above Int64.MaxValue is rejected before any signed range test.
                if (resolveResult.IsIntegralConstantValueToBigForSigned() || resolveResult.ConstantType == ConstantType.FloatingPoint)
                    return false;
                long value = resolveResult.SignedIntegralValue;
                if (SByte.MinValue <= value)
                    return value <= SByte.MaxValue;
                return false;
            }
            if (parameterType == IntrinsicTypeResolver.ByteType)
            {
                // The unsigned types reject negative constants first; the rest are compared
                // through UnsignedIntegralValue.
                if (resolveResult.IsIntegralConstantValueNegative() || resolveResult.ConstantType == ConstantType.FloatingPoint)
                    return false;
                ulong value = resolveResult.UnsignedIntegralValue;
                if (Byte.MinValue <= value)
                    return value <= Byte.MaxValue;
                return false;
            }
            if (parameterType == IntrinsicTypeResolver.Int16Type)
            {
                if (resolveResult.IsIntegralConstantValueToBigForSigned() || resolveResult.ConstantType == ConstantType.FloatingPoint)
                    return false;
                long value = resolveResult.SignedIntegralValue;
                if (Int16.MinValue <= value)
                    return value <= Int16.MaxValue;
                return false;
            }
            if (parameterType == IntrinsicTypeResolver.Int32Type)
            {
                if (resolveResult.IsIntegralConstantValueToBigForSigned() || resolveResult.ConstantType == ConstantType.FloatingPoint)
                    return false;
                long value = resolveResult.SignedIntegralValue;
                if (Int32.MinValue <= value)
                    return value <= Int32.MaxValue;
                return false;
            }
            if (parameterType == IntrinsicTypeResolver.Int64Type)
            {
                if (resolveResult.IsIntegralConstantValueToBigForSigned() || resolveResult.ConstantType == ConstantType.FloatingPoint)
                    return false;
                return true;
            }
            if (parameterType == IntrinsicTypeResolver.UInt16Type)
            {
                if (resolveResult.IsIntegralConstantValueNegative() || resolveResult.ConstantType == ConstantType.FloatingPoint)
                    return false;
                ulong value = resolveResult.UnsignedIntegralValue;
                if (UInt16.MinValue <= value)
                    return value <= UInt16.MaxValue;
                return false;
            }
            if (parameterType == IntrinsicTypeResolver.UInt32Type)
            {
                if (resolveResult.IsIntegralConstantValueNegative() || resolveResult.ConstantType == ConstantType.FloatingPoint)
                    return false;
                ulong value = resolveResult.UnsignedIntegralValue;
                if (UInt32.MinValue <= value)
                    return value <= UInt32.MaxValue;
                return false;
            }
            if (parameterType == IntrinsicTypeResolver.UInt64Type)
            {
                if (resolveResult.IsIntegralConstantValueNegative() || resolveResult.ConstantType == ConstantType.FloatingPoint)
                    return false;
                return true;
            }
            // Single accepts any constant whose DoubleValue lies within the Single range, integer
            // constants included. For example, 1e39 fails because it exceeds Single.MaxValue.
            if (parameterType == IntrinsicTypeResolver.SingleType)
            {
                double value = resolveResult.DoubleValue;
                if (Single.MinValue <= value)
                    return value <= Single.MaxValue;
                return false;
            }
            if (parameterType == IntrinsicTypeResolver.DoubleType)
                return true;
            if (parameterType == IntrinsicTypeResolver.DecimalType)
                return true;
            return false;
        }
    }
}
