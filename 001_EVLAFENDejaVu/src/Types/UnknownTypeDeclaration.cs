/*
 * Type declaration with fixed, permissive answers: it is visible to every declaration, is never a
 * subtype or widening target, and has no TypeName.
 */
namespace EVLAFEN.DejaVu.Types
{
    using System;
    using EVLAFEN.DejaVu.Members;

    using VBParser;

    public class UnknownTypeDeclaration : TypeDeclaration
    {
        public UnknownTypeDeclaration(Guid projectGuid, string qualifiedPath, string name, CodeFile codeFile)
            : base(projectGuid, qualifiedPath, name, codeFile)
        {
        }

        public override MemberDeclaration NewInstanceOfType()
        {
            // Builds a new instance from the same project, path, name and code file.
            return new UnknownTypeDeclaration(ProjectGuid, QualifiedPath, Name, this.CodeFile);
        }

        public override bool IsVisibleTo(TypeDeclaration declaration)
        {
            return true;
        }

        public override bool IsSubTypeOfOrHasWideningTo(TypeDeclaration typeDeclaration)
        {
            return false;
        }

        public override string Key
        {
            // With path "Ns" and name "Foo", the key is the project guid, a colon and "ns.foo",
            // all lower-cased.
            get { return string.Format("{0}:{1}", ProjectGuid, QualifiedName).ToLower(); }
        }

        public override string QualifiedName
        {
            // A null or empty path yields the bare name, with no leading dot.
            get { return string.IsNullOrEmpty(QualifiedPath) ? Name : string.Format("{0}.{1}", QualifiedPath, Name); }
        }

        public override TypeName TypeName
        {
            get { return null; }
        }
    }
}
