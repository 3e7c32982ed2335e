/*
 * Generic type declaration marked unknown, which keeps the guid, path, name, rank and code file it
 * was given. NewInstanceOfType copies all five. TypeName builds a plain named type from the
 * qualified name without type parameters, with no type character and empty spans, so any type
 * arguments are left out.
 */
using EVLAFEN.DejaVu.Members;
using VBParser;

namespace EVLAFEN.DejaVu.Types
{
	public class UnknownGenericTypeDeclaration : GenericTypeDeclaration
	{
       public UnknownGenericTypeDeclaration( System.Guid projectGuid, string qualifiedPath, string name, int rank, CodeFile codeFile ) : base( projectGuid, qualifiedPath, name, rank, codeFile )
        {
        }

       public override MemberDeclaration NewInstanceOfType()
        {
            return new UnknownGenericTypeDeclaration( ProjectGuid, QualifiedPath, Name, Rank, this.CodeFile );
        }

        public override TypeName TypeName
        {
        	get 
        	{
        		return new NamedTypeName( new SimpleName( QualifiedNameWithoutTypeParameters, TypeCharacter.None, false, new Span() ), new Span() );
        	}
        }
	}
}
