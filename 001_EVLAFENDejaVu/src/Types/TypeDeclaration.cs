using System;
using System.Collections.Generic;
using System.Linq;
using EVLAFEN.DejaVu.Members;

namespace EVLAFEN.DejaVu.Types
{
	/// <summary>
	/// A type: a member that has members and bases, and is found in the type system by its Key.
	/// </summary>
	public abstract class TypeDeclaration : MemberDeclaration
	{
		/// <summary>
		/// The widening conversions between intrinsic types, by qualified name.
		/// </summary>
		static readonly Dictionary<string, string[]> WideningConversions = new Dictionary<string, string[]>
		{
			{ "System.SByte", new[] { "System.Int16", "System.Int32", "System.Int64", "System.Decimal", "System.Single", "System.Double" } },
			{ "System.Byte", new[] { "System.Int16", "System.UInt16", "System.Int32", "System.UInt32", "System.Int64", "System.UInt64", "System.Decimal", "System.Single", "System.Double" } },
			{ "System.Int16", new[] { "System.Int32", "System.Int64", "System.Decimal", "System.Single", "System.Double" } },
			{ "System.UInt16", new[] { "System.Int32", "System.UInt32", "System.Int64", "System.UInt64", "System.Decimal", "System.Single", "System.Double" } },
			{ "System.Int32", new[] { "System.Int64", "System.Decimal", "System.Single", "System.Double" } },
			{ "System.UInt32", new[] { "System.Int64", "System.UInt64", "System.Decimal", "System.Single", "System.Double" } },
			{ "System.Int64", new[] { "System.Decimal", "System.Single", "System.Double" } },
			{ "System.UInt64", new[] { "System.Decimal", "System.Single", "System.Double" } },
			{ "System.Decimal", new[] { "System.Single", "System.Double" } },
			{ "System.Single", new[] { "System.Double" } },
			{ "System.Char", new[] { "System.String" } },
		};

		List<MemberDeclaration> _members = new List<MemberDeclaration>();
		List<TypeDeclaration> _bases = new List<TypeDeclaration>();

		public TypeDeclaration(Guid projectGuid, string qualifiedPath, string name, CodeFile codeFile)
			: base(codeFile)
		{
			ProjectGuid = projectGuid;
			QualifiedPath = qualifiedPath;
			Name = name;
			IsAvailableInCode = codeFile != null;
		}

		public Guid ProjectGuid { get; private set; }
		public string QualifiedPath { get; private set; }
		public bool IsAvailableInCode { get; protected set; }

		/// <summary>
		/// The type system's key: "guid:QualifiedName" in lower case.
		/// </summary>
		public abstract string Key { get; }
		public abstract string QualifiedName { get; }
		/// <summary>
		/// A type name node that names this type in code.
		/// </summary>
		public abstract VBParser.TypeName TypeName { get; }

		public virtual List<MemberDeclaration> Members
		{
			get { return _members; }
		}

		public virtual List<TypeDeclaration> Bases
		{
			get { return _bases; }
			set { _bases = value; }
		}

		/// <summary>
		/// True for the type itself, for any of its bases and implemented interfaces (through
		/// every level), for Object and for the widening conversions between intrinsic types.
		/// </summary>
		public virtual bool IsSubTypeOfOrHasWideningTo(TypeDeclaration typeDeclaration)
		{
			return IsSubTypeOfOrHasWideningTo(typeDeclaration, new HashSet<TypeDeclaration>());
		}

		bool IsSubTypeOfOrHasWideningTo(TypeDeclaration typeDeclaration, HashSet<TypeDeclaration> visited)
		{
			if (typeDeclaration == null || !visited.Add(this))
				return false;
			if (this == typeDeclaration || typeDeclaration.QualifiedName == "System.Object")
				return true;
			string[] widenings;
			if (WideningConversions.TryGetValue(QualifiedName, out widenings) && widenings.Contains(typeDeclaration.QualifiedName))
				return true;
			var implemented = this is GenericTypeDeclaration ? (this as GenericTypeDeclaration).ImplementedTypes : Enumerable.Empty<TypeDeclaration>();
			return Bases.Concat(implemented).Any(b => b != null && b.IsSubTypeOfOrHasWideningTo(typeDeclaration, visited));
		}

		public override string ToString()
		{
			return QualifiedName;
		}
	}
}
