/*
 * Describes one parameter of a member: its declared type, its name, and whether it is ByRef,
 * Optional or a ParamArray.
 */
using EVLAFEN.DejaVu.Types;

namespace EVLAFEN.DejaVu
{
	public class ParameterType
	{
		public TypeDeclaration Type { get; set; }
        public string Name { get; set; }
        public bool IsByRef { get; set; }
        public bool IsOptional { get; set; }
        public bool IsParamArray { get; set; }
	}
}
