/*
 * Plain classes that the configuration JSON is deserialized into: a root holds yearly entries,
 * each with ordered rules (a name and a formula in method) and categories that map a model number
 * to a description.
 */
namespace cyviRix.FrameworkBO.HCCDisease
{
	public class Rule
	{
		public Rule()
		{
		}

		public string name { get; set; }
		public string method { get; set; }
	}

	public class Category
	{
		public Category()
		{
		}

		public string Description { get; set; }
		public int HccModelCat { get; set; }
	}

	public class DiseaseHCCRoot
	{
		public DiseaseHCCRoot()
		{
		}

		public HCCYear[] HCCYear { get; set; }
	}

	public class HCCYear
	{
		public HCCYear()
		{
		}

		public int Year { get; set; }
		public string Version { get; set; }
		public string Description { get; set; }
		public string LastModifiedDate { get; set; }
		public Rule[] rules { get; set; }
		public Category[] categories { get; set; }
	}
}
