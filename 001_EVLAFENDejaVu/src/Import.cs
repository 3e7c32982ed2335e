/*
 * Pairs a namespace string with an alias string; no behaviour.
 */
namespace EVLAFEN.DejaVu
{
	public class Import
	{
		public string Namespace { get; set; }
		public string Alias { get; set; }
	}
}
