using EVLAFEN.DejaVu.Members;

namespace EVLAFEN.DejaVu.Types
{
	/// <summary>
	/// The type of an omitted argument, which only an Optional parameter accepts.
	/// </summary>
	public class EmptyArgumentType : TypeDeclaration
	{
		public EmptyArgumentType(CodeFile codeFile) : base(System.Guid.Empty, "", "EMPTY", codeFile)
		{
		}

		public override MemberDeclaration NewInstanceOfType()
		{
			return new EmptyArgumentType(this.CodeFile);
		}

		public override string Key
		{
			get { return "EMPTY"; }
		}

		public override string QualifiedName
		{
			get { return "EMPTY"; }
		}

		public override VBParser.TypeName TypeName
		{
			get { return null; }
		}
	}
}
