/*
 * Structure declaration built from a runtime System.Type, with a rank and no source file. Members,
 * Bases and ImplementedTypes are all resolved lazily through the reference resolver: members by
 * AddMembers, and both inheritance lists by AddInheritance. Each kind of resolution runs at most
 * once per instance, guarded by its own flag under a lock shared by all instances of the class.
 */
namespace EVLAFEN.DejaVu.Types
{
    using System;
    using System.Collections.Generic;

    using EVLAFEN.DejaVu.Members;

    public class ReferencedStructureDeclaration : StructureDeclaration
    {
        #region private classes
        #endregion

        private bool _membersResolved;
        private bool _inheritanceResolved;

        private readonly ReferenceResolver _referenceResolver;
        private readonly Type _type;

        public ReferencedStructureDeclaration(Guid projectGuid, string qualifiedPath, string name, int rank, ReferenceResolver referenceResolver, Type type)
            : base(projectGuid, qualifiedPath, name, rank, (CodeFile)null)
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
                lock (typeof(ReferencedStructureDeclaration))
                {
                    this.UpdateMembers();
                    return base.Members;
                }
            }
        }
        #endregion

        #region Bases
        public override List<TypeDeclaration> Bases
        {
            get
            {
                // This is the same class-wide lock that Members uses, so member and inheritance
                // resolution for any two structures never run at the same time.
                lock (typeof(ReferencedStructureDeclaration))
                {
                    this.UpdateInheritance();
                    return base.Bases;
                }
            }
        }

        public override List<TypeDeclaration> ImplementedTypes
        {
            get
            {
                lock (typeof(ReferencedStructureDeclaration))
                {
                    // One flag covers both inheritance lists, so AddInheritance runs once,
                    // whichever of Bases or ImplementedTypes is read first.
                    this.UpdateInheritance();
                    return base.ImplementedTypes;
                }
            }
        }
        #endregion

        #region update methods
        private void UpdateMembers()
        {
            if (!_membersResolved)
            {
                // Setting the flag first lets a nested read on the same thread return the partly
                // filled list instead of resolving again.
                _membersResolved = true;
                // The path passed here is QualifiedNameWithoutTypeParameters, whereas the module
                // version asks the resolver to build its path from the Type.
                _referenceResolver.AddMembers(
                    _type, this, QualifiedNameWithoutTypeParameters, false);
            }
        }

        private void UpdateInheritance()
        {
            if (!_inheritanceResolved)
            {
                _inheritanceResolved = true;
                _referenceResolver.AddInheritance(
                    _type, this, QualifiedNameWithoutTypeParameters);
            }
        }
        #endregion
    }
}
