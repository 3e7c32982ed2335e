/*
 * Holds one reference's project path, include, hint path and target framework, and Name reads and
 * writes Include.
 */
namespace EVLAFEN.DejaVu
{
	public class Reference
	{
		public string ProjectPath { get; set; }
		public string Include { get; set; }
		public string HintPath { get; set; }
		public string RequiredTargetFramework { get; set; }
		public virtual string Name
		{ 
			get
			{
				return Include;
			}
			set
			{
				Include = value;
			}
		}
	}
}
