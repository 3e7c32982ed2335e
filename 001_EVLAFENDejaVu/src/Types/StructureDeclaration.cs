/*
 * A structure type declaration whose NewInstanceOfType builds a fresh StructureDeclaration from
 * the same project, path, name, rank and code file.
 */
using System;

namespace EVLAFEN.DejaVu.Types
{
	public class StructureDeclaration : GenericTypeDeclaration
	{
		public StructureDeclaration(Guid projectGuid, string qualifiedPath, string name, int rank, CodeFile codeFile)
			: base(projectGuid, qualifiedPath, name, rank, codeFile)
		{
		}

		public override Members.MemberDeclaration NewInstanceOfType()
		{
			return new StructureDeclaration(ProjectGuid, QualifiedPath, Name, Rank, this.CodeFile);
		}
	}
}
