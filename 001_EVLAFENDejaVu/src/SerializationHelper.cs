/*
 * Turns parsed VB type names, names and a set of expressions into text. The three serializers call
 * one another: an array type writes its element type and then its argument separators, and
 * qualified names and expressions join their parts with dots. Argument contents are never written,
 * only one comma per separator, so F(a, b) and F(c, d) both give "F(,)". An unsupported type-name
 * or name kind throws, while an unsupported expression gives an empty string.
 */
using System;
using System.Linq;
using System.Text;
using EVLAFEN.DejaVu.ResolveResults;
using VBParser;

namespace EVLAFEN.DejaVu
{
    public static class SerializationHelper
    {
        #region ResolveResult Serialization
        public static string SerializeTypeName(TypeName name)
        {
            // A missing type name adds nothing to the text.
            if (name == null)
                return "";
            switch (name.Type)
            {
                case TreeType.ArrayTypeName:
                    // Example: a named element type Foo with two array arguments, so one comma,
                    // gives "Foo(,)".
                    return string.Format("{0}({1})", SerializeTypeName((name as ArrayTypeName).ElementTypeName)
                        , SerializeArguments((name as ArrayTypeName).Arguments));
                case TreeType.IntrinsicTypeName:
                    // The intrinsic type is written as the name of its enum member.
                    return (name as IntrinsicTypeName).IntrinsicType.ToString();
                case TreeType.NamedTypeName:
                    return SerializeName((name as NamedTypeName).Name);
            }
            throw new Exception("unhandeled treetype");
        }

        public static string SerializeArguments(ArgumentCollection argumentCollection)
        {
            // Without recorded comma locations the result is empty. Otherwise there is one comma
            // per location, so three arguments give ",,".
            if (argumentCollection.CommaLocations == null)
                return "";
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < argumentCollection.CommaLocations.Count; i++)
                builder.Append(",");

            return builder.ToString();
        }

        /// <summary>
        /// At least one type argument is required, because index 0 is read without a check. The
        /// rest are joined with ", ", so arguments A and B give "A, B".
        /// </summary>
        public static string SerializeTypes(TypeArgumentCollection typeArgumentCollection)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(SerializeTypeName(typeArgumentCollection[0]));
            for (int i = 1; i < typeArgumentCollection.Count; i++)
            {
                builder.Append(", ");
                builder.Append(SerializeTypeName(typeArgumentCollection[i]));
            }
            return builder.ToString();
        }

		public static string SerializeName(Name name)
			{
			if (name == null)
				return "";
				switch (name.Type)
			{
					case TreeType.QualifiedName:
						// The qualifier recurses. Example: A.B.C writes the qualifier A.B, then
						// "." and C.
						return string.Format("{0}.{1}", SerializeName((name as QualifiedName).Qualifier), SerializeName((name as QualifiedName).Name));
					case TreeType.SimpleName:
						return (name as SimpleName).Name;
                    case TreeType.GlobalName:
                        return "Global";
                    default:
                        throw new Exception("unhandeled treetype");
                }

			
				}

        internal static string SerializeExpression(Expression expression)
            {
            // A null expression adds nothing, the same as any unlisted kind.
            if (expression == null)
                return "";
            if (expression is QualifiedExpression)
                {
                QualifiedExpression exp = (expression as QualifiedExpression);
                return string.Format("{0}.{1}", SerializeExpression(exp.Qualifier)
                    , SerializeName(exp.Name));
            }
            else if (expression is SimpleNameExpression)
            {
                SimpleNameExpression e = (expression as SimpleNameExpression);
                return SerializeName(e.Name);
            }
            else if (expression is TypeReferenceExpression)
            {
                TypeReferenceExpression e = (expression as TypeReferenceExpression);
                return SerializeTypeName(e.TypeName);
            }
            else if (expression is InstanceExpression)
            {
                // An instance expression of any other instance type falls through to the final
                // empty return.
                if ((expression as InstanceExpression).InstanceType == InstanceType.Me)
                    return "Me";
                if ((expression as InstanceExpression).InstanceType == InstanceType.MyBase)
                    return "MyBase";
                if ((expression as InstanceExpression).InstanceType == InstanceType.MyClass)
                    return "MyClass";
            }
            else if (expression is CallOrIndexExpression)
            {
                CallOrIndexExpression e = (expression as CallOrIndexExpression);
                // The target is written with its arguments reduced to commas. Example: GetItem(i,
                // j) gives "GetItem(,)".
                return string.Format("{0}({1})", SerializeExpression(e.TargetExpression), SerializeArguments(e.Arguments));

            }
            else if (expression is CTypeExpression)
            {
                CTypeExpression e = (expression as CTypeExpression);
                // The output has no space after the comma. Example: CType(x, Foo) gives
                // "CType(x,Foo)".
                return string.Format("CType({0},{1})", SerializeExpression(e.Operand), SerializeTypeName(e.Target));
            }
            else if (expression is GlobalExpression)
            {
                return "Global";
            }
            else if (expression is ParentheticalExpression)
            {
                ParentheticalExpression exp = (expression as ParentheticalExpression);
                return string.Format("({0})", SerializeExpression(exp.Operand));
            }
            // Any other expression kind, such as a literal or binary expression, gives an empty
            // string.
            return "";
        }
        #endregion
    }
}
