/*
 * Computes a patient's disease HCC score from a JSON rule set. The configuration text is held in a
 * static property, can be loaded from a ListProductParameter record, and is parsed into yearly
 * entries; CalculateDiseaseHCC picks the entry for a given year. Reset seeds a category table from
 * every MAX(...) rule, diagnosis values are copied into it, and each rule is then evaluated in
 * configured order: as the largest category value, as a sum of earlier results, or as an
 * arithmetic expression over numbers and earlier rule names. The tables are per-instance state
 * reused by every call.
 */
using AppService.Core.Models.HCCDisease;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace cyviRix.FrameworkBO.HCCDisease
{
	/// <summary>
	///This class performs Disease HCC value calculation based on Disease HCC coding block set up in ListProductParameter.
    ///It set Disease HCC calculation maxtir values using Disease HCC value of all dx assigned to patient then make calculation based on the Disease HCC ProductParameter formula
    ///and return the result.
	/// </summary>
	public class HCCDiseaseCalculator : Interfaces.IHCCDiseaseCalculator
	{
		/// <summary>
		/// Custom numeric format with up to four decimals, so 1.5 prints as "1.5" and 2 prints as
		/// "2".
		/// </summary>
		public const string HCCValueMask = "0.####";
		/// <summary>
		/// Sentinel key that Reset seeds with a zero value; a formula ending in this token makes
		/// ProcessRule return 0 without storing a result.
		/// </summary>
		private const string MissingCategory = "MISSINGCATEGORY";

		public HCCDiseaseResult HCCDiseaseResult { get; private set; }

		public double DiseaseHCCTotal
		{
			get { return diseaseHCCTotal; }
		}

		/// <summary>
		/// Category values keyed by the names listed inside MAX(...) rules, filled from the
		/// diagnosis list.
		/// </summary>
		private Dictionary<string, HCCResult> categoryHCCValues;
		/// <summary>
		/// Results keyed by upper-cased rule name; later rules read them, and they are passed to
		/// the returned result.
		/// </summary>
		private Dictionary<string, HCCResult> hccResultValues;
		/// <summary>
		/// Names a non-MAX formula may reference: the upper-cased rule names plus the sentinel.
		/// </summary>
		private List<string> variables;
		private DiseaseHCCRoot diseaseHCCRoot;
		/// <summary>
		/// Entry chosen by the last CalculateDiseaseHCC or FindRule call; GetCategoryName reads it.
		/// </summary>
		private HCCYear hccYear;
		private double diseaseHCCTotal;

		/// <summary>
		/// Shared by all instances; each constructor parses whatever text it holds at that moment.
		/// </summary>
		public static string HCCDiseaseConfiguration { get; set; } = "";

		public HCCDiseaseCalculator()
		{
			Initialize();
		}

		#region Private Methods

		/// <summary>
		/// Example: " max(HCC1, HCC2)" is upper-cased, has every MAX removed and its parentheses
		/// and spaces stripped to give "HCC1,HCC2", then splits into HCC1 and HCC2; returns null
		/// when the formula does not start with MAX.
		/// </summary>
		private string[] GetMaxHCCCategories(string method)
		{
			var cleanCategories = method.Trim().ToUpper();
			if (!cleanCategories.StartsWith("MAX"))
			{
				return null;
			}
			cleanCategories = cleanCategories.Replace("MAX", "");
			var hccCategoriesString = "";
			foreach (var item in cleanCategories)
			{
				if (item != ')' && item != '(' && item != ' ')
				{
					hccCategoriesString += item;
				}
			}
			var hccCategories = hccCategoriesString.Split(',');

			return hccCategories;
		}

		/// <summary>
		/// Keeps the category with the strictly largest value together with its model category,
		/// diagnosis detail and visit flag; ties keep the first. Because max starts at 0, when no
		/// value is positive the result is 0 with model category 0 and a new empty DxDto. Example:
		/// HCC1 0.3 and HCC2 0.5 give 0.5 with HCC2's details.
		/// </summary>
		private HCCResult GetMaxResult(string method)
		{
			double max = 0;
			int hccModelCat = 0;
			bool inCurrentVisit = false;
			Prm.BusinessObject.DxDto dxDetail = new Prm.BusinessObject.DxDto();
			var hccCategories = GetMaxHCCCategories(method);
			if (hccCategories == null)
			{
				return null;
			}
			foreach (var item in hccCategories)
			{
				var val = categoryHCCValues[item.Trim()].Value;
				if (val > max)
				{
					max = val;
					hccModelCat = categoryHCCValues[item.Trim()].HccModelCat;
					dxDetail = categoryHCCValues[item.Trim()].DxDetail;
					inCurrentVisit = categoryHCCValues[item.Trim()].InCurrentVisit;
				}
			}

			var result = new HCCResult
			{
				Value = max,
				HccModelCat = hccModelCat,
				DxDetail = dxDetail,
				InCurrentVisit = inCurrentVisit
			};
			return result;
		}

		/// <summary>
		/// Splits on parentheses, commas, whitespace and the four operators, then tests for an
		/// exact token.
		/// </summary>
		internal static bool MethodHasCategory(string method, string category)
		{
			return method.Split(new[] { '(', ')', ',', ' ', '\t', '*', '+', '-', '/' }, StringSplitOptions.RemoveEmptyEntries).Contains(category);
		}

		private bool IsNumeric(string value)
		{
			double val;
			return double.TryParse(value, out val);
		}

		/// <summary>
		/// Prefers an earlier rule result over a category of the same name; an unknown name yields
		/// an empty string, which drops that operand from the expression.
		/// </summary>
		private string GetValue(string name)
		{
			var val = "";
			if (hccResultValues.ContainsKey(name))
			{
				val = hccResultValues[name].Value.ToString();
			}
			else if (categoryHCCValues.ContainsKey(name))
			{
				val = categoryHCCValues[name].Value.ToString();
			}
			return val;
		}

		/// <summary>
		///This method calculates the maxtir and hcc maodel category and return hcc value based on method, and set HCCResult to hccResultValues. 
		/// </summary>
		private double ProcessRule(Rule rule)
		{
			double value = 0;
			// SUM_ALL adds every result stored so far by earlier rules, then stores the sum under
			// this rule's name.
			if (rule.method.ToUpper() == "SUM_ALL")
			{
				value = hccResultValues.Sum(x => x.Value.Value);
				if (hccResultValues.ContainsKey(rule.name.ToUpper()))
				{
					hccResultValues[rule.name.ToUpper()].Value = value;
				}
				else
				{
					hccResultValues.Add(rule.name.ToUpper(), new HCCResult { Value = value, CategoryName = rule.name });
				}
				return value;
			}

			var currentVar = "";
			var calculationString = "";

			// Max Function
			HCCResult result = GetMaxResult(rule.method);
			if (result != null)
			{
				value = result.Value;
			}
			else
			{
				// Non Max Function
				foreach (var item in rule.method.ToUpper())
				{
					if (item == '*' || item == '+' || item == '-' || item == '/' || item == '(' || item == ')')
					{
						if (!string.IsNullOrEmpty(currentVar))
						{
							if (IsNumeric(currentVar.Trim()))
							{
								calculationString += currentVar;
							}
							else if (variables.Contains(currentVar.Trim()))
							{
								calculationString += GetValue(currentVar.Trim());
							}
						}
						calculationString += item;
						currentVar = "";
					}
					else
					{
						currentVar += item;
					}
				}
				// Checked before trimming, so only a formula whose last token is exactly the
				// sentinel returns here.
				if (currentVar == MissingCategory)
				{
					return 0;
				}
				if (!string.IsNullOrEmpty(currentVar))
				{
					if (IsNumeric(currentVar.Trim()))
					{
						calculationString += currentVar.Trim();
					}
					else if (variables.Contains(currentVar.Trim()))
					{
						calculationString += GetValue(currentVar.Trim());
					}
				}
				if (!string.IsNullOrEmpty(calculationString))
				{
					// DataTable.Compute evaluates the built string with the DataTable expression
					// syntax.
					value = Convert.ToDouble(new DataTable().Compute(calculationString, null));
				}
			}

			if (result == null)
			{
				result = new HCCResult();
			}
			result.Value = value;
			result.CategoryName = rule.name;
			// A rule that reuses an existing name replaces the earlier result.
			if (hccResultValues.ContainsKey(rule.name.ToUpper()))
			{
				hccResultValues[rule.name.ToUpper()] = result;
			}
			else
			{
				hccResultValues.Add(rule.name.ToUpper(), result);
			}
			return value;
		}

		/// <summary>
		/// Clears state from the previous call, then seeds the sentinel and one zero entry per
		/// MAX-rule category so that diagnosis values have slots to fill.
		/// </summary>
		private void Reset()
		{
			variables.Clear();
			categoryHCCValues.Clear();
			hccResultValues.Clear();

			// Assing default value for nonstandard dx
			categoryHCCValues.Add(MissingCategory, new HCCResult());
			variables.Add(MissingCategory);

			// Collect category variables used in ListProductParameter rules 
			if (hccYear.rules != null)
			{
				foreach (var rule in hccYear.rules)
				{
					variables.Add(rule.name.ToUpper());
					var hccCategories = GetMaxHCCCategories(rule.method);
					if (hccCategories != null)
					{
						foreach (var item in hccCategories)
						{
							categoryHCCValues.Add(item, new HCCResult());
						}
					}
				}
			}
		}

		/// <summary>
		///This method perform disease HCC value calculation. 
		/// </summary>
		private HCCDiseaseResult PerformCalculate(List<HCC_Dto> dxList)
		{
			if (hccYear == null)
			{
				return null;
			}

			Reset();

			foreach (var dx in dxList)
			{
				// Only diagnoses whose category appears in some MAX rule are kept; when two share
				// a category, the later one overwrites the earlier.
				if (!string.IsNullOrEmpty(dx.Category) && categoryHCCValues.ContainsKey(dx.Category))
				{
					categoryHCCValues[dx.Category].Value = dx.HCC;
					categoryHCCValues[dx.Category].HccModelCat = dx.HccModelCat;
					categoryHCCValues[dx.Category].DxDetail = dx.DxDetail;
					categoryHCCValues[dx.Category].InCurrentVisit = dx.InCurrentVisit;
				}
			}

			foreach (var rule in hccYear.rules)
			{
				var ruleResult = ProcessRule(rule);
				// The rule named Disease HCC Total, in any letter case, supplies the total.
				if (rule.name.ToUpper() == "DISEASE HCC TOTAL")
				{
					diseaseHCCTotal = ruleResult;
				}
			}

			// Counts distinct positive model categories among the stored results; for example,
			// results carrying 12, 12 and 85 give 2.
			var cCount = new Dictionary<string, int>();
			foreach (var item in hccResultValues)
			{
				if (item.Value.HccModelCat > 0)
				{
					if (!cCount.ContainsKey(item.Value.HccModelCat.ToString()))
					{
						cCount.Add(item.Value.HccModelCat.ToString(), item.Value.HccModelCat);
					}
				}
			}

			HCCDiseaseResult = new HCCDiseaseResult(
				hccYear.Year,
				hccYear.Version,
				hccYear.Description,
				diseaseHCCTotal,
				cCount.Count,
				hccResultValues);
			return HCCDiseaseResult;
		}

		#endregion Private Methods

		protected void Initialize()
		{
			// The tables are created only when configuration text exists; otherwise diseaseHCCRoot
			// stays null and CalculateDiseaseHCC returns null.
			if (!string.IsNullOrEmpty(HCCDiseaseConfiguration))
			{
				diseaseHCCRoot = JsonConvert.DeserializeObject<DiseaseHCCRoot>(HCCDiseaseConfiguration);
				variables = new List<string>();
				categoryHCCValues = new Dictionary<string, HCCResult>();
				hccResultValues = new Dictionary<string, HCCResult>();
			}
		}

		protected void SetHCCDiseaseConfiguration(Neo.Core.ObjectContext objectContext)
		{
			var plf = new Prm.BusinessObject.ListProductParameterFactory(objectContext);
			var plp = plf.FindObject(Prm.BusinessObject.SystemGuid.HCCDiseaseConfigurationUid);

			if (plp != null)
			{
				HCCDiseaseConfiguration = plp.StringValue;
			}
		}

		#region Interface public Methods

		/// <summary>
		///This method Loads Disease HCC cofiguration for disease HCC calculation from ListProductParameter.
		/// </summary>
		public void LoadHCCDiseaseConfiguration(Neo.Core.ObjectContext objectContext)
		{
			// The parameter record is read only while the shared text is empty; later instances
			// reuse that text.
			if (string.IsNullOrEmpty(HCCDiseaseConfiguration))
			{
				SetHCCDiseaseConfiguration(objectContext);
			}
			Initialize();
		}

		/// <summary>
		///This method Calculates Disease HCC Value based on HCC Disease Configuration where hccYear matches current year or document Date//
		/// </summary>
		public HCCDiseaseResult CalculateDiseaseHCC(List<HCC_Dto> dxList, int year)
		{
			if (diseaseHCCRoot == null)
			{
				return null;
			}
			// Each sorted entry covers its own year up to the year before the next entry; the
			// first reaches down to 0 and the last up to 3000. Example with 2019, 2021 and 2023:
			// year 2022 selects 2021, and 2010 selects 2019.
			var hccYears = diseaseHCCRoot.HCCYear.OrderBy(x => x.Year).ToList();
			for (var i = 0; i < hccYears.Count; i++)
			{
				//get rec year range
				var maxRecYear = 3000;
				if (i < hccYears.Count - 1)
				{
					maxRecYear = hccYears[i + 1].Year - 1;
				}
				var minRecYear = 0;
				if (i > 0)
				{
					minRecYear = hccYears[i].Year;
				}

				if (year >= minRecYear && year <= maxRecYear)
				{
					hccYear = hccYears[i];
					break;
				}

			}

			// if current year is older than any of HCCDiseaseConfiguration years, use the most recent year
			if (hccYear == null)
			{
				hccYear = diseaseHCCRoot.HCCYear.OrderByDescending(x => x.Year).First();
			}

			return PerformCalculate(dxList);
		}

		/// <summary>
		///This method Find Rule from ListProductParameter based on category. 
		/// </summary>
		public Rule FindRule(string category)
		{
			// Always searches the latest year's rules and leaves that entry as the current one.
			hccYear = diseaseHCCRoot.HCCYear.OrderByDescending(x => x.Year).First();
			foreach (var item in hccYear.rules)
			{
				// The match is case-sensitive and compares whole category names, so "HCC1" does
				// not match "HCC10".
				if (MethodHasCategory(item.method, category))
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the name of the first latest-year rule whose formula contains the token HCC plus
		/// the number, or an empty string for 0 or no match.
		/// </summary>
		public string HCCModelDescription(int hccModelCat)
		{
			if (hccModelCat == 0) { return ""; }

			var hccGrp = $"HCC{hccModelCat}";
			var currentHccYear = diseaseHCCRoot.HCCYear.OrderByDescending(x => x.Year).First();
			foreach (var item in currentHccYear.rules)
			{
				if (MethodHasCategory(item.method, hccGrp))
				{
					return item.name;
				}
			}
			return "";
		}

		public string GetCategoryName(int hccModelCat, string defaultName)
		{
			var categoryName = defaultName;
			// Uses the entry from the last calculation and returns defaultName when the number is
			// not positive or no category matches.
			if (hccYear.categories != null && hccModelCat > 0)
			{
				foreach (var category in hccYear.categories)
				{
					if (hccModelCat == category.HccModelCat)
					{
						categoryName = category.Description;
						break;
					}
				}
			}
			return categoryName;
		}
		#endregion
	}
}
