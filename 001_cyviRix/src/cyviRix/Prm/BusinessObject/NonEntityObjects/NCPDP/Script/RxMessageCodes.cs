using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script
{
    /// <summary>
    /// NCPDP SCRIPT code lists. Units of measure and strength forms are NCI Thesaurus codes (the FDA terminology
    /// NCPDP uses); their terms come from the code tables of the prescribing models
    /// (Dralerex.Prescribe.Models.ServiceContracts: UnitOfMeasure, MedHistory.StrengthForm, MedHistory.StrengthUnitOfMeasure),
    /// whose members carry the codes. Countries are ISO 3166-1 alpha-2 codes, as Surescripts requires.
    /// </summary>
    public static class RxMessageCodes
    {
        private const string ModelsNamespace = "Dralerex.Prescribe.Models.ServiceContracts";
        private static readonly Lazy<Dictionary<string, string>> QuantityUnits = new Lazy<Dictionary<string, string>>(() => Terms(ModelsNamespace + ".UnitOfMeasure", ModelsNamespace + ".MedHistory.UnitOfMeasure"));
        private static readonly Lazy<Dictionary<string, string>> StrengthForms = new Lazy<Dictionary<string, string>>(() => Terms(ModelsNamespace + ".MedHistory.StrengthForm"));
        private static readonly Lazy<Dictionary<string, string>> DoseUnits = new Lazy<Dictionary<string, string>>(() => Terms(ModelsNamespace + ".MedHistory.StrengthUnitOfMeasure", ModelsNamespace + ".UnitOfMeasure", ModelsNamespace + ".MedHistory.UnitOfMeasure"));

        /// <summary>NCPDP DEA schedule codes (NCI Thesaurus).</summary>
        private static readonly Dictionary<string, string> DeaSchedules = new Dictionary<string, string>
        {
            { "C48672", "Schedule I" }, { "C48675", "Schedule II" }, { "C48676", "Schedule III" },
            { "C48677", "Schedule IV" }, { "C48679", "Schedule V" }, { "C38046", "Unspecified" }
        };

        private static readonly Lazy<Dictionary<string, string>> Countries = new Lazy<Dictionary<string, string>>(CountryCodes);

        /// <summary>The term of a quantity unit of measure code, or empty when the code is unknown.</summary>
        public static string NCPDP_QuantityUnitOfMeasure_Terminology(string code) { return Lookup(QuantityUnits.Value, code); }

        /// <summary>The term of a quantity unit of measure kept by its identifier, or empty when it is unknown.</summary>
        public static string NCPDP_QuantityUnitOfMeasure_Terminology(Guid unitOfMeasureUid) { return NCPDP_QuantityUnitOfMeasure_Terminology(unitOfMeasureUid.ToString()); }

        /// <summary>The term of a strength form code, or empty when the code is unknown.</summary>
        public static string NCPDP_StrengthForm_Terminology(string code) { return Lookup(StrengthForms.Value, code); }

        /// <summary>The term of a dose (strength) unit of measure code, or empty when the code is unknown.</summary>
        public static string NCPDP_DoseUnitOfMeasure_Terminology(string code) { return Lookup(DoseUnits.Value, code); }

        /// <summary>The DEA schedule of an NCPDP DEA schedule code, or empty when the code is unknown.</summary>
        public static string NCPDP_DEASchedule(string code) { return Lookup(DeaSchedules, code); }

        /// <summary>The note for a pharmacy's follow-up request count, or empty when this is the first request.</summary>
        public static string FollowUpRequest(string followUpRequest)
        {
            int count;
            return int.TryParse(followUpRequest, out count) && count > 0 ? $"Follow-up request {count}." : string.Empty;
        }

        /// <summary>
        /// The ISO 3166-1 alpha-2 code Surescripts takes for a country as kept in an address (a code or a name).
        /// An empty or unknown country gives "US" when <paramref name="defaultToUS"/> is set; otherwise an empty
        /// country stays empty and an unknown one is passed on as written.
        /// </summary>
        public static string SurescriptsCountryCode(string country, bool defaultToUS = true)
        {
            string key = (country ?? string.Empty).Trim().Replace(".", string.Empty).ToUpperInvariant();
            if (key.Length == 0) return defaultToUS ? "US" : string.Empty;
            string code;
            if (Countries.Value.TryGetValue(key, out code)) return code;
            return defaultToUS ? "US" : country.Trim();
        }

        private static string Lookup(Dictionary<string, string> terms, string code)
        {
            string term;
            return !string.IsNullOrEmpty(code) && terms.TryGetValue(code.Trim(), out term) ? term : string.Empty;
        }

        /// <summary>Code to term of the members of the given code enums: the code is the argument of the member's Code attribute, the term its name in words.</summary>
        private static Dictionary<string, string> Terms(params string[] enumTypeNames)
        {
            Dictionary<string, string> terms = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string typeName in enumTypeNames)
            {
                Type type = typeof(RxMessageCodes).Assembly.GetType(typeName);
                if (type == null || !type.IsEnum) continue;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    CustomAttributeData code = field.GetCustomAttributesData().FirstOrDefault(a => a.AttributeType.Name == "CodeAttribute" && a.ConstructorArguments.Count > 0);
                    string value = code?.ConstructorArguments[0].Value as string;
                    if (!string.IsNullOrEmpty(value) && !terms.ContainsKey(value))
                    {
                        terms.Add(value, Regex.Replace(field.Name, "(?<=[a-z])(?=[A-Z0-9])", " "));
                    }
                }
            }
            return terms;
        }

        /// <summary>Two-letter, three-letter and English names of the countries .NET knows, to the two-letter code.</summary>
        private static Dictionary<string, string> CountryCodes()
        {
            Dictionary<string, string> codes = new Dictionary<string, string>
            {
                { "USA", "US" }, { "UNITED STATES", "US" }, { "UNITED STATES OF AMERICA", "US" }, { "AMERICA", "US" }
            };
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                RegionInfo region;
                try { region = new RegionInfo(culture.Name); }
                catch (ArgumentException) { continue; }
                string code = region.TwoLetterISORegionName.ToUpperInvariant();
                if (code.Length != 2) continue;
                foreach (string name in new[] { code, region.ThreeLetterISORegionName, region.EnglishName })
                {
                    string key = (name ?? string.Empty).Replace(".", string.Empty).ToUpperInvariant();
                    if (key.Length > 0 && !codes.ContainsKey(key)) codes.Add(key, code);
                }
            }
            return codes;
        }
    }
}
