/*
 * An interface, named and keyed as a generic type. NewInstanceOfType keeps its project, path,
 * name, rank and file, but starts with an empty TypeParameters list.
 */
using System;

namespace EVLAFEN.DejaVu.Types
{
	public class InterfaceDeclaration : GenericTypeDeclaration
	{
		public InterfaceDeclaration(Guid projectGuid, string qualifiedPath, string name, int rank, CodeFile codeFile)
			: base(projectGuid, qualifiedPath, name, rank, codeFile)
		{
		}

		public override Members.MemberDeclaration NewInstanceOfType()
		{
			return new InterfaceDeclaration(ProjectGuid, QualifiedPath, Name, Rank, this.CodeFile);
		}
	}
}
