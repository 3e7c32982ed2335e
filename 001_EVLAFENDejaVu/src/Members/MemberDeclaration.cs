using System.Collections.Generic;
using EVLAFEN.DejaVu.Types;
using VBParser;

namespace EVLAFEN.DejaVu.Members
{
	/// <summary>
	/// Root of every member and, through TypeDeclaration, of every type: its name, its type, the
	/// type that declares it, its access and the syntax nodes it was built from.
	/// </summary>
	public abstract class MemberDeclaration
	{
		public MemberDeclaration(CodeFile codeFile)
		{
			CodeFile = codeFile;
			ASTNodes = new List<Tree>();
		}

		public abstract MemberDeclaration NewInstanceOfType();

		public string Name { get; set; }
		public TypeDeclaration Type { get; set; }
		public TypeDeclaration Parent { get; set; }
		public CodeFile CodeFile { get; private set; }
		public CodeFile File { get; set; }
		public List<Tree> ASTNodes { get; private set; }
		public AccessModifier AccessModifier { get; set; }
		public bool IsShared { get; set; }
		public bool Shadows { get; set; }

		/// <summary>
		/// Private members are seen from the declaring type and the types nested in it, Protected
		/// ones also from its subtypes, Friend ones from the same project; the rest from anywhere.
		/// </summary>
		public virtual bool IsVisibleTo(TypeDeclaration callingType)
		{
			switch (AccessModifier)
			{
				case AccessModifier.Private:
					return Parent == null || IsNestedIn(callingType, Parent);
				case AccessModifier.Protected:
					return Parent == null || IsNestedIn(callingType, Parent) || IsSubTypeNestedIn(callingType, Parent);
				case AccessModifier.Friend:
					return IsInSameProject(callingType);
				case AccessModifier.ProtectedFriend:
					return Parent == null || IsInSameProject(callingType) || IsSubTypeNestedIn(callingType, Parent);
				default:
					return true;
			}
		}

		static bool IsNestedIn(TypeDeclaration type, TypeDeclaration container)
		{
			for (var t = type; t != null; t = t.Parent)
				if (t == container)
					return true;
			return false;
		}

		static bool IsSubTypeNestedIn(TypeDeclaration type, TypeDeclaration container)
		{
			for (var t = type; t != null; t = t.Parent)
				if (t.IsSubTypeOfOrHasWideningTo(container))
					return true;
			return false;
		}

		bool IsInSameProject(TypeDeclaration callingType)
		{
			return callingType == null || CodeFile == null || callingType.CodeFile == null || CodeFile.Project == callingType.CodeFile.Project;
		}

		public override string ToString()
		{
			return Type == null ? Name : string.Format("{0} As {1}", Name, Type.QualifiedName);
		}
	}
}
