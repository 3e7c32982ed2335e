using System;
using System.Collections.Generic;

namespace EVLAFEN.DejaVu.Types
{
	/// <summary>
	/// A type that can take type parameters; Rank is their number. Its qualified name carries the
	/// "`Rank" suffix when Rank is not 0, as the type system looks generic types up.
	/// </summary>
	public abstract class GenericTypeDeclaration : TypeDeclaration
	{
		List<TypeDeclaration> _implementedTypes = new List<TypeDeclaration>();

		public GenericTypeDeclaration(Guid projectGuid, string qualifiedPath, string name, int rank, CodeFile codeFile)
			: base(projectGuid, qualifiedPath, name, codeFile)
		{
			Rank = rank;
			TypeParameters = new List<TypeParameter>();
		}

		public int Rank { get; private set; }
		public List<TypeParameter> TypeParameters { get; set; }

		public virtual List<TypeDeclaration> ImplementedTypes
		{
			get { return _implementedTypes; }
		}

		public string QualifiedNameWithoutTypeParameters
		{
			get { return string.IsNullOrEmpty(QualifiedPath) ? Name : string.Format("{0}.{1}", QualifiedPath, Name); }
		}

		public override string QualifiedName
		{
			get { return Rank == 0 ? QualifiedNameWithoutTypeParameters : string.Format("{0}`{1}", QualifiedNameWithoutTypeParameters, Rank); }
		}

		public override string Key
		{
			get { return string.Format("{0}:{1}", ProjectGuid, QualifiedName).ToLower(); }
		}

		public override VBParser.TypeName TypeName
		{
			get { return new VBParser.NamedTypeName(new VBParser.SimpleName(QualifiedNameWithoutTypeParameters, VBParser.TypeCharacter.None, false, new VBParser.Span()), new VBParser.Span()); }
		}
	}
}
