/*
 * Decides two relations between resolved expression results: whether one result depends on another
 * (IsDependant) and whether two results are structurally equivalent (IsInterchangable). Each
 * relation has a dispatcher that picks a typed overload by runtime type. The typed overloads
 * recurse into qualifiers, operands and argument lists. Dependency is built on interchangeability:
 * a result depends on a subject if it is interchangeable with it, or if some part reached by
 * recursion is. Literal, enumeration member, type reference, new instance and implicit instance
 * results always report no dependency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVLAFEN.DejaVu.ResolveResults;
using VBParser;

namespace EVLAFEN.DejaVu
{
    public class ResolveResultCompareHelper
    {
        #region ResolveResults Dependancy
        /// <summary>
        /// Dispatches on the runtime type of the substitution; a null substitution, such as a
        /// missing qualifier or an argument slot with no result, depends on nothing. A result type
        /// not listed here throws, so each new ResolveResult subclass must be added both here and
        /// in IsInterchangable.
        /// </summary>
        public static bool IsDependant(ResolveResult substitution, ResolveResult subject)
        {
            if (substitution == null)
                return false;
            // The checks run in this order, so if one listed type derives from another listed
            // earlier, the earlier branch handles it; keep that in mind when adding types.
            if (substitution is ArrayIndexResult)
                return IsDependant(substitution as ArrayIndexResult, subject);
            if (substitution is BuildInBinaryOperatorResult)
                return IsDependant(substitution as BuildInBinaryOperatorResult, subject);
            if (substitution is BuildInUnaryOperatorResult)
                return IsDependant(substitution as BuildInUnaryOperatorResult, subject);
            if (substitution is EnumerationMemberResult)
                return IsDependant(substitution as EnumerationMemberResult, subject);
            if (substitution is InstanceTypeResult)
                return IsDependant(substitution as InstanceTypeResult, subject);
            if (substitution is LocalVariableReferenceResult)
                return IsDependant(substitution as LocalVariableReferenceResult, subject);
            if (substitution is MemberCallResult)
                return IsDependant(substitution as MemberCallResult, subject);
            if (substitution is TypeReferenceResult)
                return IsDependant(substitution as TypeReferenceResult, subject);
            if (substitution is UserDefinedBinaryOperatorResult)
                return IsDependant(substitution as UserDefinedBinaryOperatorResult, subject);
            if (substitution is UserDefinedUnaryOperatorResult)
                return IsDependant(substitution as UserDefinedUnaryOperatorResult, subject);
            if (substitution is LiteralTypeResult)
                return IsDependant(substitution as LiteralTypeResult, subject);
            if (substitution is ImplicitInstanceTypeResult)
                return IsDependant(substitution as ImplicitInstanceTypeResult, subject);
            if (substitution is NewInstanceTypeResult)
                return IsDependant(substitution as NewInstanceTypeResult, subject);
            if (substitution is ArgumentResult)
                return IsDependant(substitution as ArgumentResult, subject);
            if (substitution is ParentheticalExpressionResult)
                return IsDependant(substitution as ParentheticalExpressionResult, subject);
            // Reached only for an unlisted result type.
            throw new Exception();
        }

        /// <summary>
        /// An argument list depends on the subject when any one argument does; a null list or a
        /// null subject gives false. Example: arguments (x, 1) with subject x give true, because
        /// the first argument's local variable reference is interchangeable with x.
        /// </summary>
        public static bool IsDependant(List<ResolveResultArgument> first, ResolveResult second)
        {
            if (first == null
                || second == null)
                return false;
            // Each argument's ResolveResult is passed straight to the dispatcher, which counts a
            // null entry as no dependency.
            for (int i = 0; i < first.Count; i++)
                if (IsDependant(first[i].ResolveResult, second))
                    return true;
            return false;
        }
        /// <summary>
        /// A parenthesised expression depends on the subject when it equals the subject as a whole,
        /// or when its inner operand does. Example: (x) with subject x is caught by the operand
        /// check.
        /// </summary>
        public static bool IsDependant(ParentheticalExpressionResult first, ResolveResult second)
        {
            // A null subject matches no result, so it gives false.
            if (IsInterchangable(first, second)
                || IsDependant(first.OperandResult, second))
                return true;
            return false;
        }
        /// <summary>
        /// An argument wrapper is checked as a whole first, then through the expression it wraps.
        /// </summary>
        public static bool IsDependant(ArgumentResult first, ResolveResult second)
        {
            if (IsInterchangable(first, second)
                || IsDependant(first.ExpressionResult, second))
                return true;
            return false;
        }
        /// <summary>
        /// No sub-results of a new instance are inspected, so it always gives false.
        /// </summary>
        public static bool IsDependant(NewInstanceTypeResult first, ResolveResult second)
        {
            return false;
        }
        public static bool IsDependant(LiteralTypeResult first, ResolveResult second)
        {
            return false;
        }
        /// <summary>
        /// An indexed access depends on the subject when it equals the subject as a whole, or when
        /// its qualifier or any index argument does. Example: a(i) with subject i gives true
        /// through the argument check.
        /// </summary>
        public static bool IsDependant(ArrayIndexResult first, ResolveResult second)
        {
            if (IsInterchangable(first, second)
                || IsDependant(first.Qualifier, second)
                || IsDependant(first.Arguments, second))
                return true;
            return false;
        }
        /// <summary>
        /// The operator result itself is never compared with the subject; only its two operands are
        /// checked, each recursively.
        /// </summary>
        public static bool IsDependant(BuildInBinaryOperatorResult first, ResolveResult second)
        {
            if (IsDependant(first.LeftOperand, second)
                || IsDependant(first.RightOperand, second))
                return true;
            return false;
        }
        /// <summary>
        /// As with binary operators, only the operand is checked, not the operator result itself.
        /// </summary>
        public static bool IsDependant(BuildInUnaryOperatorResult first, ResolveResult second)
        {
            return IsDependant(first.Operand, second);
        }
        public static bool IsDependant(EnumerationMemberResult first, ResolveResult second)
        {
            return false;
        }
        /// <summary>
        /// An instance result depends only on a subject that is an interchangeable instance result
        /// of the same runtime type.
        /// </summary>
        public static bool IsDependant(InstanceTypeResult first, ResolveResult second)
        {
            return IsInterchangable(first, second);
        }
        /// <summary>
        /// A local variable reference depends on the subject only when the subject is a local
        /// variable reference whose Variable compares equal.
        /// </summary>
        public static bool IsDependant(LocalVariableReferenceResult first, ResolveResult second)
        {
            return IsInterchangable(first, second);
        }
        /// <summary>
        /// A member call depends on the subject when it equals the subject as a whole, or through
        /// its qualifier or any argument. Example: obj.F(y) with subject obj gives true through the
        /// qualifier.
        /// </summary>
        public static bool IsDependant(MemberCallResult first, ResolveResult second)
        {
            if (IsInterchangable(first, second)
                || IsDependant(first.Qualifier, second)
                || IsDependant(first.Arguments, second))
                return true;
            return false;
        }
        public static bool IsDependant(TypeReferenceResult first, ResolveResult second)
        {
            return false;
        }
        /// <summary>
        /// User-defined operators follow the same rule as built-in ones: only the operands are
        /// checked.
        /// </summary>
        public static bool IsDependant(UserDefinedBinaryOperatorResult first, ResolveResult second)
        {
            if (IsDependant(first.LeftOperand, second)
                || IsDependant(first.RightOperand, second))
                return true;
            return false;
        }
        public static bool IsDependant(UserDefinedUnaryOperatorResult first, ResolveResult second)
        {
            return IsDependant(first.Operand, second);
        }
        public static bool IsDependant(ImplicitInstanceTypeResult first, ResolveResult second)
        {
            return false;
        }
        #endregion

        #region ResolveResult Interchange
        /// <summary>
        /// Results of different runtime types are never interchangeable, so every typed overload
        /// below may assume both arguments share one type. Two nulls, such as two missing
        /// qualifiers, match each other; a null never matches a result.
        /// </summary>
        public static bool IsInterchangable(ResolveResult first, ResolveResult second)
        {
            if (first == null || second == null)
                return first == second;
            if (first.GetType() != second.GetType())
                return false;
            if (first is ArrayIndexResult) 
                return IsInterchangable(first as ArrayIndexResult, second as ArrayIndexResult);
            if (first is BuildInBinaryOperatorResult)
                return IsInterchangable(first as BuildInBinaryOperatorResult, second as BuildInBinaryOperatorResult);
            if (first is BuildInUnaryOperatorResult)
                return IsInterchangable(first as BuildInUnaryOperatorResult, second as BuildInUnaryOperatorResult);
            if (first is EnumerationMemberResult)
                return IsInterchangable(first as EnumerationMemberResult, second as EnumerationMemberResult);
            if (first is InstanceTypeResult)
                return IsInterchangable(first as InstanceTypeResult, second as InstanceTypeResult);
            if (first is LocalVariableReferenceResult)
                return IsInterchangable(first as LocalVariableReferenceResult, second as LocalVariableReferenceResult);
            if (first is MemberCallResult)
                return IsInterchangable(first as MemberCallResult, second as MemberCallResult);
            if (first is TypeReferenceResult)
                return IsInterchangable(first as TypeReferenceResult, second as TypeReferenceResult);
            if (first is UserDefinedBinaryOperatorResult)
                return IsInterchangable(first as UserDefinedBinaryOperatorResult, second as UserDefinedBinaryOperatorResult);
            if (first is UserDefinedUnaryOperatorResult)
                return IsInterchangable(first as UserDefinedUnaryOperatorResult, second as UserDefinedUnaryOperatorResult);
            if (first is LiteralTypeResult)
                return IsInterchangable(first as LiteralTypeResult, second as LiteralTypeResult);
            if (first is ImplicitInstanceTypeResult)
                return IsInterchangable(first as ImplicitInstanceTypeResult, second as ImplicitInstanceTypeResult);
            if (first is NewInstanceTypeResult)
                return IsInterchangable(first as NewInstanceTypeResult, second as NewInstanceTypeResult);
            if (first is ArgumentResult)
                return IsInterchangable(first as ArgumentResult, second as ArgumentResult);
            if (first is ParentheticalExpressionResult)
                return IsInterchangable(first as ParentheticalExpressionResult, second as ParentheticalExpressionResult);
            throw new Exception();
        }

        /// <summary>
        /// Two lists match when both are null, or when they have equal counts and each slot matches
        /// pairwise. A slot whose ResolveResult is null on both sides counts as a match; null on
        /// one side only fails. Example: lists of two and three arguments fail at the count check.
        /// </summary>
        public static bool IsInterchangable(List<ResolveResultArgument> first, List<ResolveResultArgument> second)
        {
            if (first == null && second == null)
                return true;
            if (first == null || second == null)
                return false;
            if (first.Count != second.Count)
                return false;
            for (int i = 0; i < first.Count; i++)
                if (first[i].ResolveResult != null || second[i].ResolveResult != null)
                {
                    if (first[i].ResolveResult == null || second[i].ResolveResult == null)
                        return false;
                    if (!IsInterchangable(first[i].ResolveResult, second[i].ResolveResult))
                        return false;
                }
            return true;
        }
        public static bool IsInterchangable(ParentheticalExpressionResult first, ParentheticalExpressionResult second)
        {
            return IsInterchangable(first.OperandResult, second.OperandResult);
        }
        public static bool IsInterchangable(ArgumentResult first, ArgumentResult second)
        {
            return IsInterchangable(first.ExpressionResult, second.ExpressionResult);
        }
        /// <summary>
        /// Only the created type is compared, with ==; constructor arguments are not looked at.
        /// </summary>
        public static bool IsInterchangable(NewInstanceTypeResult first, NewInstanceTypeResult second)
        {
            return first.Type == second.Type;
        }
        /// <summary>
        /// Both the type and the scanned literal must compare equal with ==.
        /// </summary>
        public static bool IsInterchangable(LiteralTypeResult first, LiteralTypeResult second)
        {
            if (first.Type == second.Type
                && first.ScannedLiteral == second.ScannedLiteral)
                return true;
            return false;
        }
        /// <summary>
        /// No further type check is needed, because the dispatcher already required the same
        /// runtime type; the qualifier and every index argument must match.
        /// </summary>
        public static bool IsInterchangable(ArrayIndexResult first, ArrayIndexResult second)
        {
            if (IsInterchangable(first.Qualifier, second.Qualifier)
                && IsInterchangable(first.Arguments, second.Arguments))
                return true;
            return false;
        }
        /// <summary>
        /// Operands are matched in position, so a+b and b+a do not match even under the same
        /// operator type.
        /// </summary>
        public static bool IsInterchangable(BuildInBinaryOperatorResult first, BuildInBinaryOperatorResult second)
        {
            if (first.OperatorType == second.OperatorType
                && IsInterchangable(first.LeftOperand, second.LeftOperand)
                && IsInterchangable(first.RightOperand, second.RightOperand))
                return true;
            return false;
        }
        public static bool IsInterchangable(BuildInUnaryOperatorResult first, BuildInUnaryOperatorResult second)
        {
            if (first.OperatorType == second.OperatorType
                && IsInterchangable(first.Operand, second.Operand))
                return true;
            return false;
        }
        /// <summary>
        /// Enumeration members match on both type and EnumValue.
        /// </summary>
        public static bool IsInterchangable(EnumerationMemberResult first, EnumerationMemberResult second)
        {
            if (first.Type == second.Type
                && first.EnumValue == second.EnumValue)
                return true;
            return false;
        }
        public static bool IsInterchangable(InstanceTypeResult first, InstanceTypeResult second)
        {
            return first.Type == second.Type;
        }
        /// <summary>
        /// Only the Variable references are compared, with ==.
        /// </summary>
        public static bool IsInterchangable(LocalVariableReferenceResult first, LocalVariableReferenceResult second)
        {
            return first.Variable == second.Variable;
        }
        /// <summary>
        /// The member, the qualifier and every argument must all match. Example: obj.F(1) and
        /// obj.F(2) fail on the literal argument, because the scanned literals differ.
        /// </summary>
        public static bool IsInterchangable(MemberCallResult first, MemberCallResult second)
        {
            if (first.Member == second.Member
                && IsInterchangable(first.Qualifier, second.Qualifier)
                && IsInterchangable(first.Arguments, second.Arguments))
                return true;
            return false;
        }
        public static bool IsInterchangable(TypeReferenceResult first, TypeReferenceResult second)
        {
            return first.Type == second.Type;
        }
        /// <summary>
        /// The user-defined Operator objects are compared with ==, then the operands in position.
        /// </summary>
        public static bool IsInterchangable(UserDefinedBinaryOperatorResult first, UserDefinedBinaryOperatorResult second)
        {
            if (first.Operator == second.Operator
                && IsInterchangable(first.LeftOperand, second.LeftOperand)
                && IsInterchangable(first.RightOperand, second.RightOperand))
                return true;
            return false;
        }
        /// <summary>
        /// The user-defined operator and its single operand must both match.
        /// </summary>
        public static bool IsInterchangable(UserDefinedUnaryOperatorResult first, UserDefinedUnaryOperatorResult second)
        {
            if (first.Operator == second.Operator
                && IsInterchangable(first.Operand, second.Operand))
                return true;
            return false;
        }
        public static bool IsInterchangable(ImplicitInstanceTypeResult first, ImplicitInstanceTypeResult second)
        {
            return first.Type == second.Type;
        }
        #endregion
    }
}
