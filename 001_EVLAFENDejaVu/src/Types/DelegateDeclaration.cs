/*
 * A delegate type, keyed by its project GUID and dotted qualified name in lower case. In code it
 * is named by one SimpleName holding that whole dotted name, and, unlike a generic type, its
 * qualified name carries no "`Rank" suffix.
 */
using System;

namespace EVLAFEN.DejaVu.Types
{
	/// <summary>
	/// A delegate type; its Invoke, BeginInvoke and EndInvoke are its members.
	/// </summary>
	public class DelegateDeclaration : TypeDeclaration
	{
		public DelegateDeclaration(Guid projectGuid, string qualifiedPath, string name, CodeFile codeFile)
			: base(projectGuid, qualifiedPath, name, codeFile)
		{
		}

		public override Members.MemberDeclaration NewInstanceOfType()
		{
			return new DelegateDeclaration(ProjectGuid, QualifiedPath, Name, this.CodeFile);
		}

		public override string Key
		{
			get { return string.Format("{0}:{1}", ProjectGuid, QualifiedName).ToLower(); }
		}

		public override string QualifiedName
		{
			// With no QualifiedPath the bare name is used, e.g. "Handler"; otherwise the two are
			// joined, e.g. "Ns.Handler".
			get { return string.IsNullOrEmpty(QualifiedPath) ? Name : string.Format("{0}.{1}", QualifiedPath, Name); }
		}

		public override VBParser.TypeName TypeName
		{
			get { return new VBParser.NamedTypeName(new VBParser.SimpleName(QualifiedName, VBParser.TypeCharacter.None, false, new VBParser.Span()), new VBParser.Span()); }
		}
	}
}
