/*
 * Type declaration for a generic type parameter. Its constraints serve as its base types, and it
 * builds its qualified name, lowercased key and parser type name from its own path and name.
 */
using System;
using System.Collections.Generic;
using EVLAFEN.DejaVu.Members;
using VBParser;

namespace EVLAFEN.DejaVu.Types
{
	public class TypeParameter : TypeDeclaration
	{

		#region Constructor(s)

		public TypeParameter(Guid projectGuid, string qualifiedPath, string name, CodeFile codeFile) : base(projectGuid, qualifiedPath, name, codeFile)
		{
			Constraints = new List<TypeDeclaration>();
		}

		#endregion

		#region Properties

		public List<TypeDeclaration> Constraints { get; set; }

		#endregion

		#region Overrides

		public override MemberDeclaration NewInstanceOfType()
		{
			// The copy gets the same four constructor values but starts with an empty Constraints
			// list.
			return new TypeParameter(this.ProjectGuid, this.QualifiedPath, this.Name, this.CodeFile);
		}

		public override List<TypeDeclaration> Bases
		{
			// Returns the Constraints list itself, so changes made through Bases also change
			// Constraints.
			get { return Constraints; }
		}

		public override string Key
		{
			get
			{
				// The key is lowercased, so keys that differ only in case are equal.
				return String.Format("{0}:{1}", ProjectGuid, QualifiedName).ToLower();
			}
		}

		public override string QualifiedName
		{
			get
			{
				// For example, path "Ns.Cls" with name "T" gives "Ns.Cls.T", and an empty path
				// gives just "T".
				if (String.IsNullOrEmpty(QualifiedPath))
				{
					return Name;
				}
				return String.Format("{0}.{1}", QualifiedPath, Name);
			}
		}

		public override TypeName TypeName
		{
			get { return new NamedTypeName(new SimpleName(Name, TypeCharacter.None, false, new Span()), new Span()); }
		}

		#endregion
	}
}
