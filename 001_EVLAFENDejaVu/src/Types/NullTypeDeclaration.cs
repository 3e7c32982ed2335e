/*
 * Type declaration for the null type: it has an empty guid and path, and its name, key and
 * qualified name are all "NULL". Because it counts as a subtype of, or widening to, any type, it
 * passes every such check, and it has no TypeName.
 */
using EVLAFEN.DejaVu.Members;

namespace EVLAFEN.DejaVu.Types
{
	public class NullTypeDeclaration : TypeDeclaration
	{
		public NullTypeDeclaration( CodeFile codeFile ) : base( System.Guid.Empty, "", "NULL", codeFile )
		{
			
		}
       public override MemberDeclaration NewInstanceOfType()
        {
            // A new instance keeps the same code file, and every instance shares the key "NULL".
            return new NullTypeDeclaration(this.CodeFile);
        }
        
        public override bool IsSubTypeOfOrHasWideningTo( TypeDeclaration typeDeclaration )
        {
        	return true;
        }
		
        public override string Key
        {
            get
            {
                return "NULL";
            }
        }
        
        public override string QualifiedName 
        {
        	get
        	{
        		return "NULL";
        	}
        }
        
        public override VBParser.TypeName TypeName
        {
        	get 
        	{
        		return null;
        	}
        }
	}
}
