/*
 * Wraps a runtime Type as a class declaration with no code file and marks it unavailable in code.
 * Members, base types and implemented types are filled in through ReferenceResolver the first time
 * each is read.
 */
namespace EVLAFEN.DejaVu.Types
{
	using System;
	using System.Collections.Generic;

	using EVLAFEN.DejaVu.Members;

	/// <summary>
	/// A class declation for a referenced type e.g. a type that is not i code/not in the repository
	/// Will resolve members and base/implemented types only when they are requested
	/// </summary>
	public class ReferencedClassDeclaration : ClassDeclaration
	{
		private bool _membersResolved;
		/// <summary>
		/// Bases and ImplementedTypes share this flag, so reading either one resolves both through
		/// a single AddInheritance call.
		/// </summary>
		private bool _inheritanceResolved;
		
		private ReferenceResolver _referenceResolver;
		private Type _type;

		public ReferencedClassDeclaration(Guid projectGuid, string qualifiedPath, string name, int rank, ReferenceResolver referenceResolver, Type type)
			: base(projectGuid, qualifiedPath, name, rank, null)
		{
			_referenceResolver = referenceResolver;
			_type = type;
			IsAvailableInCode = false;
		}

		public override List<MemberDeclaration> Members 
		{ 
			get 
			{
				// The lock is on the type object, so every instance shares it and lazy resolution
				// of any two referenced classes runs one at a time.
				lock (typeof(ReferencedClassDeclaration))
				{
					UpdateMembers();
					return base.Members;
				}
			} 
		}

		public override List<TypeDeclaration> Bases 
		{ 
			get 
			{ 
				lock (typeof(ReferencedClassDeclaration))
				{
					UpdateInheritance();
					return base.Bases;
				}
			} 
		}

		public override List<TypeDeclaration> ImplementedTypes 
		{ 
			get 
			{ 
				lock (typeof(ReferencedClassDeclaration))
				{
					UpdateInheritance();
					return base.ImplementedTypes;
				}
			} 
		}

		private void UpdateMembers()
		{
			if (!_membersResolved)
			{
				// The flag is set before the resolver runs. If Members is read again on the same
				// thread during AddMembers, the re-entrant lock lets that read through and it
				// returns the list built so far instead of resolving again. If AddMembers throws,
				// it is not retried.
				_membersResolved = true;
				_referenceResolver.AddMembers(_type, this, QualifiedNameWithoutTypeParameters, false);
			}
		}

		private void UpdateInheritance()
		{
			if (!_inheritanceResolved)
			{
				_inheritanceResolved = true;
				_referenceResolver.AddInheritance(_type, this, QualifiedNameWithoutTypeParameters);
			}
		}

	}
}
