namespace EVLAFEN.DejaVu.Members
{
	/// <summary>
	/// A field, local, parameter, Catch variable or function result variable.
	/// </summary>
	public class VariableDeclaration : MemberDeclaration
	{
		public VariableDeclaration(CodeFile codeFile)
			: base(codeFile)
		{
		}

		public override MemberDeclaration NewInstanceOfType()
		{
			return new VariableDeclaration(CodeFile);
		}
	}
}
