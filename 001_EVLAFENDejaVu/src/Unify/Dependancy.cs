/*
 * Two lists of resolve results, one for writes and one for reads. Partial results from the
 * analyzer are merged into them.
 */
using System.Collections.Generic;
using EVLAFEN.DejaVu.ResolveResults;

namespace EVLAFEN.DejaVu.Unify
{
	public class Dependancy
	{
		#region Constructor(s)

		public Dependancy()
		{
			AssignedMembers = new List<ResolveResult>();
			RetrievedMembers = new List<ResolveResult>();
		}

		#endregion

		#region Properties

		public List<ResolveResult> AssignedMembers { get; private set; }

		public List<ResolveResult> RetrievedMembers { get; private set; }

		#endregion

		#region Public Methods

		/// <summary>
		/// Appends the other object's entries and keeps discovery order. Duplicates are not merged.
		/// </summary>
		public void Combine(Dependancy dependancy)
		{
			AssignedMembers.AddRange(dependancy.AssignedMembers);
			RetrievedMembers.AddRange(dependancy.RetrievedMembers);
		}

		#endregion
	}
}
