/*
 * Represents a generic type closed over concrete type arguments, and builds its member list on
 * read by copying each member of the generic type with its type parameters replaced. The Members
 * getter compares the generic type's current member count with _substitutedCount under a lock, and
 * rebuilds the whole list only when the two differ. Substitute copies one member, and Replace maps
 * a single type. Replace turns a TypeParameter into the argument at the same index, and recurses
 * into constructed and array types, sending each new one through the type system's AddType. Any
 * other type is returned unchanged. Bases come straight from the generic type, while Key,
 * QualifiedName and TypeName are composed from the generic type's name and the arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVLAFEN.DejaVu.Members;

namespace EVLAFEN.DejaVu.Types
{
	/// <summary>
	/// A generic type with its type arguments, such as List(Of String). It has the members and
	/// bases of its generic type.
	/// </summary>
	public class ConstructedTypeDeclaration : TypeDeclaration
	{
		/// <summary>
		/// Replace sends every constructed or array type it builds through this system's AddType
		/// and uses whatever that returns.
		/// </summary>
		readonly TypeSystem _typeSystem;
		/// <summary>
		/// -1 means nothing has been substituted yet. Because a member count is never negative, the
		/// first read of Members always builds the list, even when the generic type has no members
		/// (0 ≠ -1).
		/// </summary>
		int _substitutedCount = -1;

		public ConstructedTypeDeclaration(Guid projectGuid, string qualifiedPath, string name, GenericTypeDeclaration genericType, List<TypeDeclaration> typeArguments, TypeSystem typeSystem, CodeFile codeFile)
			: base(projectGuid, qualifiedPath, name, codeFile)
		{
			GenericType = genericType;
			TypeArguments = typeArguments;
			_typeSystem = typeSystem;
			// This overrides the base constructor, which sets IsAvailableInCode from codeFile !=
			// null: a constructed type is never marked as available in code, even when it has a
			// code file.
			IsAvailableInCode = false;
			// Replace passes "" as the name for the nested types it builds, so those take their
			// name from the generic type here.
			if (string.IsNullOrEmpty(name) && genericType != null)
				Name = genericType.Name;
		}

		public GenericTypeDeclaration GenericType { get; private set; }
		public List<TypeDeclaration> TypeArguments { get; private set; }

		public override MemberDeclaration NewInstanceOfType()
		{
			// The new instance gets the same TypeArguments list object, not a copy of it, and
			// starts with an empty member list and _substitutedCount at -1.
			return new ConstructedTypeDeclaration(ProjectGuid, QualifiedPath, Name, GenericType, TypeArguments, _typeSystem, this.CodeFile);
		}

		/// <summary>
		/// The generic type's members, with its type parameters replaced by the type arguments;
		/// made again when the generic type's member list has grown.
		/// </summary>
		public override List<MemberDeclaration> Members
		{
			get
			{
				// With no generic type there is nothing to substitute, so the plain list from the
				// base class is returned.
				if (GenericType == null)
					return base.Members;
				lock (this)
				{
					// The snapshot keeps the count that is compared and stored in step with the
					// members that are actually copied.
					var genericMembers = GenericType.Members.ToList();
					// Only a change in count triggers a rebuild. For example, 3 members were
					// substituted and a fourth is added: 4 ≠ 3, so all 4 are copied again. A
					// change that keeps the count the same does not trigger a rebuild.
					if (_substitutedCount != genericMembers.Count)
					{
						// The list is cleared and refilled rather than appended to, so member
						// copies handed out by an earlier read are no longer in it.
						base.Members.Clear();
						base.Members.AddRange(genericMembers.Select(Substitute));
						_substitutedCount = genericMembers.Count;
					}
					return base.Members;
				}
			}
		}

		/// <summary>
		/// The copy comes from NewInstanceOfType, so it has the member's runtime type. Parent is
		/// set to this constructed type, and only the member's Type and parameter types pass
		/// through Replace. ASTNodes adds the same node objects, so the copy shares the syntax
		/// nodes of the original.
		/// </summary>
		MemberDeclaration Substitute(MemberDeclaration member)
		{
			var copy = member.NewInstanceOfType();
			copy.Name = member.Name;
			copy.Parent = this;
			copy.AccessModifier = member.AccessModifier;
			copy.IsShared = member.IsShared;
			copy.Shadows = member.Shadows;
			copy.Type = Replace(member.Type);
			copy.ASTNodes.AddRange(member.ASTNodes);
			var signature = member as SignatureDeclaration;
			if (signature != null)
			{
				// The cast assumes that NewInstanceOfType on a SignatureDeclaration gives a
				// SignatureDeclaration; otherwise it throws InvalidCastException.
				var signatureCopy = (SignatureDeclaration)copy;
				// A method's own type parameters are kept by reference and are not replaced,
				// because Replace only looks up the generic type's TypeParameters.
				signatureCopy.TypeParameters = signature.TypeParameters;
				signatureCopy.ParameterTypes = signature.ParameterTypes.Select(p => new ParameterType { Name = p.Name, Type = Replace(p.Type), IsByRef = p.IsByRef, IsOptional = p.IsOptional, IsParamArray = p.IsParamArray }).ToList();
				if (member is PropertyDeclaration)
					((PropertyDeclaration)copy).IsDefault = ((PropertyDeclaration)member).IsDefault;
				if (member is OperatorDeclaration)
					((OperatorDeclaration)copy).OperatorToken = ((OperatorDeclaration)member).OperatorToken;
			}
			return copy;
		}

		TypeDeclaration Replace(TypeDeclaration type)
		{
			// For Dictionary(Of TKey, TValue) constructed with (String, Integer), TValue is at
			// index 1 and becomes Integer. A parameter whose index has no argument (too few
			// arguments) stays unreplaced. A null type falls through every check and comes back as
			// null.
			int index = type is TypeParameter ? GenericType.TypeParameters.IndexOf((TypeParameter)type) : -1;
			if (index >= 0 && index < TypeArguments.Count)
				return TypeArguments[index];
			var constructed = type as ConstructedTypeDeclaration;
			// For example, a member of type List(Of T) in Foo(Of T), read through Foo(Of String),
			// becomes a new List(Of String). Replace runs again on each argument, so nesting at
			// any depth is handled.
			if (constructed != null && constructed.GenericType != null)
				return _typeSystem.AddType(new ConstructedTypeDeclaration(constructed.ProjectGuid, constructed.QualifiedPath, "", constructed.GenericType, constructed.TypeArguments.Select(Replace).ToList(), _typeSystem, constructed.CodeFile));
			var array = type as ArrayTypeDeclaration;
			if (array != null)
				return _typeSystem.AddType(new ArrayTypeDeclaration(array.ProjectGuid, array.QualifiedPath, array.Rank, Replace(array.ElementType), _typeSystem, array.CodeFile));
			return type;
		}

		public override List<TypeDeclaration> Bases
		{
			// The generic type's own Bases list is returned, without substitution, so a base
			// written with T still shows T.
			get { return GenericType != null ? GenericType.Bases : base.Bases; }
		}

		public override string Key
		{
			// Gives "{generic key}({argument key},{argument key})" in lower case. A null argument
			// leaves an empty slot, e.g. "x(,y)", so two constructions of the same generic type
			// with equal argument keys get the same Key.
			get { return string.Format("{0}({1})", GenericType == null ? Name : GenericType.Key, string.Join(",", TypeArguments.Select(a => a == null ? "" : a.Key))).ToLower(); }
		}

		public override string QualifiedName
		{
			get
			{
				// Uses the name without the "`Rank" suffix, giving e.g.
				// "System.Collections.Generic.List(Of System.String)"; a null argument shows as
				// "?".
				string genericName = GenericType == null ? Name : GenericType.QualifiedNameWithoutTypeParameters;
				return string.Format("{0}(Of {1})", genericName, string.Join(", ", TypeArguments.Select(a => a == null ? "?" : a.QualifiedName)));
			}
		}

		public override VBParser.TypeName TypeName
		{
			get
			{
				var genericName = new VBParser.SimpleName(GenericType == null ? Name : GenericType.QualifiedNameWithoutTypeParameters, VBParser.TypeCharacter.None, false, new VBParser.Span());
				// Unlike Key and QualifiedName, this does not allow a null argument: reading
				// TypeName on it throws NullReferenceException.
				var arguments = TypeArguments.Select(a => a.TypeName).ToList();
				// One comma fewer than arguments, each at a default Location. Math.Max keeps the
				// count at 0 for zero arguments, since Enumerable.Range throws on a negative
				// count.
				var commas = Enumerable.Range(1, Math.Max(arguments.Count - 1, 0)).Select(i => new VBParser.Location()).ToList();
				// The parentheses get Location(1,1,1) and the spans are empty, so the node is not
				// tied to any position in a source file.
				return new VBParser.ConstructedTypeName(genericName, new VBParser.TypeArgumentCollection(new VBParser.Location(1, 1, 1), arguments, commas, new VBParser.Location(1, 1, 1), new VBParser.Span()), new VBParser.Span());
			}
		}
	}
}
