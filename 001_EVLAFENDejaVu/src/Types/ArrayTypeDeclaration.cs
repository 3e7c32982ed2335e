/*
 * Models an array type as an element type plus a rank. Its name, key and qualified name are the
 * element type's with a parenthesised comma suffix appended. The base list gets the type system's
 * intrinsic array type on first read, and TypeName builds a fresh parser array type name on every
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVLAFEN.DejaVu.Members;
using VBParser;

namespace EVLAFEN.DejaVu.Types
{
	/// <summary>
	/// An array of ElementType with Rank dimensions; its base is System.Array.
	/// </summary>
	public class ArrayTypeDeclaration : TypeDeclaration
	{
		readonly TypeSystem _typeSystem;

		public ArrayTypeDeclaration(Guid projectGuid, string qualifiedPath, int rank, TypeDeclaration elementType, TypeSystem typeSystem, CodeFile codeFile)
			: base(projectGuid, qualifiedPath, elementType.Name + RankSuffix(rank), codeFile)
		{
			Rank = rank;
			ElementType = elementType;
			_typeSystem = typeSystem;
			IsAvailableInCode = false;
		}

		public int Rank { get; private set; }
		public TypeDeclaration ElementType { get; private set; }

		static string RankSuffix(int rank)
		{
			// Gives one comma fewer than the rank, so rank 3 yields "(,,)" and rank 0 or 1 yields
			// "()".
			return "(" + new string(',', Math.Max(rank - 1, 0)) + ")";
		}

		public override MemberDeclaration NewInstanceOfType()
		{
			return new ArrayTypeDeclaration(ProjectGuid, QualifiedPath, Rank, ElementType, _typeSystem, this.CodeFile);
		}

		public override List<TypeDeclaration> Bases
		{
			get
			{
				// Adds the array base on first read, when the list is still empty, so later reads
				// don't add it again.
				if (base.Bases.Count == 0)
					base.Bases.Add(_typeSystem.IntrinsicTypeResolver.ArrayType);
				return base.Bases;
			}
		}

		public override string Key
		{
			// Lowercased, so "Integer(,)" and "integer(,)" produce the same key.
			get { return (ElementType.Key + RankSuffix(Rank)).ToLower(); }
		}

		public override string QualifiedName
		{
			get { return ElementType.QualifiedName + RankSuffix(Rank); }
		}

		public override TypeName TypeName
		{
			get
			{
				var dimensions = Enumerable.Range(0, Rank).Select(i => (ArgumentBase)new EmptyArgument(new Span())).ToList();
				// Yields one comma location fewer than the number of dimensions, so rank 2 gives
				// two empty arguments and one comma, matching "(,)".
				var commas = Enumerable.Range(1, dimensions.Count - 1).Select(i => new Location()).ToList();
				return new ArrayTypeName(ElementType.TypeName, new ArgumentCollection(dimensions, commas, new Location(1, 1, 1), new Span()), new Span());
			}
		}
	}
}
