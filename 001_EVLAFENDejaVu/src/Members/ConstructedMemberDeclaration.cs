/*
 * Builds a concrete copy of a generic member by putting the given type arguments in place of the
 * member's own type parameters. The constructor takes statements, code file and name from the
 * generic member, then rebuilds the parameter list and the result type through
 * ReplaceTypeParameters. That method walks constructed and array types recursively, registers each
 * rebuilt type with the shared type system through AddType, and maps each of the member's type
 * parameters to the argument at the same index; any other type passes through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVLAFEN.DejaVu.Types;

namespace EVLAFEN.DejaVu.Members
{
	public class ConstructedMemberDeclaration : SignatureDeclaration
	{
		List<TypeDeclaration> _parameterTypes;
		TypeSystem _typeSystem;
		/// <summary>
		/// typeArguments is matched to GenericMember.TypeParameters by position: for M&lt;T,U&gt;
		/// with arguments [int, string], U becomes string; a missing entry throws once that
		/// parameter is looked up.
		/// </summary>
		public ConstructedMemberDeclaration (SignatureDeclaration genericMember, List<TypeDeclaration> typeArguments, TypeSystem typeSystem)
			: base (genericMember.Statements, genericMember.CodeFile)
		{
			// These are assigned before the Update calls because ReplaceTypeParameters reads both.
			_typeSystem = typeSystem;
			GenericMember = genericMember;
			TypeArguments = typeArguments;
			Name = GenericMember.Name;
			UpdateParameterTypes ();
			UpdateType ();
		}
		public SignatureDeclaration GenericMember { get; private set; }
		public List<TypeDeclaration> TypeArguments { get; private set; }
		void UpdateType ()
		{
			// A bare type parameter of this member is substituted here; a constructed or array
			// return type is rebuilt as the parameter types are.
			if (GenericMember.Type is TypeParameter
			    && GenericMember.TypeParameters.Contains (GenericMember.Type as TypeParameter))
				Type = TypeArguments [GenericMember.TypeParameters.IndexOf (GenericMember.Type as TypeParameter)];
			else
				Type = ReplaceTypeParameters (GenericMember.Type);
		}

		void UpdateParameterTypes ()
		{
			// A new list is built, so the generic member's own parameter entries are left as they
			// were, in the same order and with the same names.
			ParameterTypes = new List<ParameterType> ();
			foreach (ParameterType parameterType in GenericMember.ParameterTypes) {
				ParameterTypes.Add (new ParameterType () {
					Type = ReplaceTypeParameters (parameterType.Type),
					Name = parameterType.Name
				});
			}
		}
		
		public TypeDeclaration ReplaceTypeParameters (TypeDeclaration type)
		{
			if (type is ConstructedTypeDeclaration) {
				// Type arguments are rebuilt recursively, so List<Dictionary<T,int>> becomes
				// List<Dictionary<string,int>> when T maps to string; the value AddType returns is
				// what is used.
				ConstructedTypeDeclaration replaceTypeDeclaration = new ConstructedTypeDeclaration(type.ProjectGuid, type.QualifiedPath, type.Name,
				                                                                                  (type as ConstructedTypeDeclaration).GenericType
				                                                                                 , (type as ConstructedTypeDeclaration).TypeArguments.Select(a => ReplaceTypeParameters(a)).ToList(),
				                                                                                  _typeSystem, type.CodeFile);
				return _typeSystem.AddType (replaceTypeDeclaration);
			} else if (type is ArrayTypeDeclaration) {
				// The rank is kept and only the element type is rebuilt, so T[,] becomes int[,].
				ArrayTypeDeclaration arrayType = new ArrayTypeDeclaration(type.ProjectGuid, type.QualifiedPath, (type as ArrayTypeDeclaration).Rank,
				                                                          ReplaceTypeParameters((type as ArrayTypeDeclaration).ElementType),
				                                                          _typeSystem, type.CodeFile);
				return _typeSystem.AddType(arrayType);
			} else if (type is TypeParameter) {
				// A type parameter that is not in this member's own list is returned as it is.
				if (GenericMember.TypeParameters.Contains (type as TypeParameter))
					return TypeArguments [GenericMember.TypeParameters.IndexOf (type as TypeParameter)];
				else
					return type;
			} else {
				return type;
			}
		}

		public override MemberDeclaration NewInstanceOfType ()
		{
			// Each copy rebuilds its parameter and result types again from the same generic member
			// and arguments.
			return new ConstructedMemberDeclaration (GenericMember, TypeArguments, _typeSystem);
		}
	}
}
