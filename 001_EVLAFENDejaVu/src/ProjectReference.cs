/*
 * Overrides Name with its own stored value, so it no longer reads or writes Include.
 */
namespace EVLAFEN.DejaVu
{
	public class ProjectReference : Reference
	{
		public override string Name { get; set; } 
    }
}
