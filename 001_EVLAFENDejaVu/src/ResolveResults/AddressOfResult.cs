/*
 * Stands for the result of resolving an address-of expression: a placeholder delegate declaration
 * with an empty GUID and the name "dummy", with no child results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVLAFEN.DejaVu.Members;
using EVLAFEN.DejaVu.Types;

namespace EVLAFEN.DejaVu.ResolveResults
{
	public class AddressOfResult : ResolveResult
	{
        public AddressOfResult()
            : base(new DelegateDeclaration(System.Guid.Empty, "", "dummy", null), true, false, null)
		{
        }
		
        public override string ToString(int indentDepth, int indentWidth)
        {
            return "Dummy delegate declaration from address of expression";
        }
		
		public override IEnumerable<ResolveResult> Children
		{
			get
			{
				// A new empty list is returned on each access.
				return new List<ResolveResult>();
			}
		}
	}
}
