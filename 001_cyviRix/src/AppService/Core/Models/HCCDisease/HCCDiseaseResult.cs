/*
 * Holds a computed result for one year and version: a description, a double total, an int category
 * total and a dictionary of named results.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.HCCDisease
{
    public class HCCDiseaseResult
    {
        /// <summary>
        /// Leaves ResultValues and the strings null and the numbers 0.
        /// </summary>
        public HCCDiseaseResult() { }

        /// <summary>
        /// Sets all six members; the dictionary reference is stored as given, so later changes the
        /// caller makes to it show here too.
        /// </summary>
        public HCCDiseaseResult(int year, string version, string description, double diseaseHCCTotal, int hccCategoryTotal, Dictionary<string, HCCResult> resultValues)
        {
            Year = year;
            Version = version;
            Description = description;
            DiseaseHCCTotal = diseaseHCCTotal;
            HccCategoryTotal = hccCategoryTotal;
            ResultValues = resultValues;
        }

        public string Description { get; set; }
        public double DiseaseHCCTotal { get; set; }
        public int HccCategoryTotal { get; set; }
        public Dictionary<string, HCCResult> ResultValues { get; set; }
        public string Version { get; set; }
        public int Year { get; set; }
    }
}
