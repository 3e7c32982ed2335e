/*
 * Module declaration built from a runtime System.Type rather than from source, and flagged as not
 * available in code. Its members are filled in through the reference resolver the first time
 * Members is read. Later reads return the same list without resolving again.
 */
namespace EVLAFEN.DejaVu.Types
{
    using System;
    using System.Collections.Generic;

    using EVLAFEN.DejaVu.Members;

    public class ReferencedModuleDeclaration : ModuleDeclaration
    {
        #region private classes
        #endregion

        private bool _membersResolved;
        private bool _inheritanceResolved;

        private readonly ReferenceResolver _referenceResolver;
        private readonly Type _type;

        public ReferencedModuleDeclaration(Guid projectGuid, string qualifiedPath, string name, ReferenceResolver referenceResolver, Type type, CodeFile codeFile)
            : base(projectGuid, qualifiedPath, name, codeFile)
        {
            _referenceResolver = referenceResolver;
            _type = type;
            this.IsAvailableInCode = false;
        }

        #region Members
        public override List<MemberDeclaration> Members
        {
            get
            {
                // Locking on the type object gives one lock shared by every instance of this
                // class, so member resolution for different modules is serialized as well.
                lock (typeof(ReferencedModuleDeclaration))
                {
                    this.UpdateMembers();
                    return base.Members;
                }
            }
        }

        private void UpdateMembers()
        {
            if (!_membersResolved)
            {
                // The flag is set before AddMembers runs. A nested read of Members on the same
                // thread during that call passes the reentrant lock and returns the list as filled
                // so far, instead of starting resolution again.
                _membersResolved = true;
                _referenceResolver.AddMembers( 
                    _type, this, _referenceResolver.GetQualifiedPath(_type, ""), true);
            }
        }
        #endregion
    }
}
