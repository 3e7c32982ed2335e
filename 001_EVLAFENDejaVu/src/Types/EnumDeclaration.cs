/*
 * Type declaration for an enumeration, keyed by its project and qualified name. It can produce a
 * fresh declaration with the same identity and a simple named type name for itself.
 */
using System;

namespace EVLAFEN.DejaVu.Types
    {
    class EnumDeclaration
        : TypeDeclaration
        {
        public EnumDeclaration(Guid projectGuid, string qualifiedPath, string name, CodeFile codeFile)
            : base(projectGuid, qualifiedPath, name, codeFile)
            {
            }

        public override Members.MemberDeclaration NewInstanceOfType()
            {
            // The new instance keeps the project, path, name and file, but not UnderlyingType.
            return new EnumDeclaration(this.ProjectGuid, this.QualifiedPath, this.Name, this.CodeFile);
            }

        public TypeDeclaration UnderlyingType { get; set; }

        public override string Key
            {
            // The key is lowercased, so keys that differ only in case coincide.
            get { return string.Format("{0}:{1}", ProjectGuid, QualifiedName).ToLower(); }
            }

        public override string QualifiedName
            {
            get
                {
                if ((string.IsNullOrEmpty(QualifiedPath)))
                    return Name;
                return string.Format("{0}.{1}", QualifiedPath, Name);
                }
            }

        public override VBParser.TypeName TypeName
            {
            get
                {
                // Only the bare Name is used, without QualifiedPath, and both spans are empty.
                return new VBParser.NamedTypeName(new VBParser.SimpleName(Name, VBParser.TypeCharacter.None, false, new VBParser.Span()), new VBParser.Span());
                }
            }
        }
    }
