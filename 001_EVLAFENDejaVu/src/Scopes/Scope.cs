/*
 * Node in a tree of lexical scopes linked through SuperScope. Each scope holds its declared
 * members, its nested scopes and a cache of resolve results keyed by serialized syntax. The With
 * expression, scope type and type parameter signature are found by walking outward until some
 * scope sets them. AddMember records a member locally and also attaches it to the enclosing type
 * when this scope sits at that type's qualified location.
 */
using System.Linq;
using System.Collections.Generic;
using EVLAFEN.DejaVu.Members;
using EVLAFEN.DejaVu.ResolveResults;
using EVLAFEN.DejaVu.Types;
using VBParser;
using SignatureDeclaration = EVLAFEN.DejaVu.Members.SignatureDeclaration;
using ModuleDeclaration = EVLAFEN.DejaVu.Types.ModuleDeclaration;

namespace EVLAFEN.DejaVu.Scopes
{
	public abstract class Scope
	{
		public Scope()
		{
			SubScopes = new List<Scope>();
			Members = new List<MemberDeclaration>();
			Calls = new Dictionary<string, ResolveResult>();
		}

		private Expression _withExpression;
		/// <summary>
		/// An inner With block shadows outer ones; the result is null only when no scope up the
		/// chain sets one.
		/// </summary>
		public Expression WithExpression
		{
			get
			{
				if(_withExpression != null)
					return _withExpression;

				if(SuperScope == null)
					return null;

				return SuperScope.WithExpression;
			}
			set { _withExpression = value; }
		}

		public TypeDeclaration ScopeType { get; set; }

		public SignatureDeclaration TypeParameterSignature { get; set; }

		public string QualifiedLocation { get; set; }

		public List<Scope> SubScopes { get; set; }

		public Scope SuperScope { get; set; }

		public List<MemberDeclaration> Members { get; set; }

		/// <summary>
		/// Keyed by the serialized syntax text, so identical expressions in one scope share a
		/// single entry.
		/// </summary>
		public Dictionary<string,ResolveResult> Calls { get; set; }

		public void AddMember(MemberDeclaration memberDeclaration, TypeSystem typeSystem, CodeFile codeFile)
		{
			Members.Add(memberDeclaration);

			AddMemberToScopeType(memberDeclaration, typeSystem, codeFile);
		}

		private void AddMemberToScopeType(MemberDeclaration memberDeclaration, TypeSystem typeSystem, CodeFile codeFile)
		{
			TypeDeclaration scopeType = GetScopeType();

			// Stops when no type encloses this scope, or when this scope's location matches
			// neither the type's qualified name nor, for a generic type, its name without type
			// parameters.
			if(scopeType == null ||
				(scopeType.QualifiedName != QualifiedLocation &&
				(!(scopeType is GenericTypeDeclaration) || (scopeType as GenericTypeDeclaration).QualifiedNameWithoutTypeParameters != QualifiedLocation)))
				return;

			// Members placed in a module are forced to shared.
			if(scopeType is ModuleDeclaration)
				memberDeclaration.IsShared = true;

			scopeType.Members.Add(memberDeclaration);
			memberDeclaration.Parent = scopeType;
		}

		internal TypeDeclaration GetScopeType()
		{
			if(ScopeType != null)
				return ScopeType;

			if(SuperScope == null)
				return null;

			return SuperScope.GetScopeType();
		}

		internal SignatureDeclaration GetTypeParameterSignature()
		{
			// A type scope ends the search with null, so only signatures set between this scope
			// and the nearest enclosing type scope are found.
			if(this is TypeScope)
				return null;

			if(TypeParameterSignature != null)
				return TypeParameterSignature;

			if(SuperScope == null)
				return null;

			return SuperScope.GetTypeParameterSignature();
		}

		internal MemberDeclaration FindByNameInMemberScope(string name)
		{
			// Searches this scope and its ancestors up to, but not including, the nearest type
			// scope; the first IsSameName match wins.
			if(this is TypeScope)
				return null;

			var member = Members.FirstOrDefault(m=>ResolveHelper.IsSameName(m.Name, name));
			if(member != null)
				return member;

			if(SuperScope == null || SuperScope is TypeScope)
				return null;

			return SuperScope.FindByNameInMemberScope(name);
		}

		/// <summary>
		/// Unlike FindByNameInMemberScope, this search passes through type scopes all the way to
		/// the root.
		/// </summary>
		internal MemberDeclaration FindMemberByName(string name)
		{
			var member = Members.FirstOrDefault(m => ResolveHelper.IsSameName(m.Name, name));
			if(member != null)
				return member;

			if(SuperScope == null)
				return null;

			return SuperScope.FindMemberByName(name);
		}
	}
}
