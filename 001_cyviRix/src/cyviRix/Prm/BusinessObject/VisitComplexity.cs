/*
 * Adds to VisitComplexityBase a lookup that maps a history group to one ...Checked column by words
 * in the group's name, then reports whether that column is non-zero. VisitComplexityFactory
 * creates instances in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitComplexity : VisitComplexityBase
    {
        /// <summary>Whether the history group is marked reviewed on the visit complexity (its ...Checked column, by group name).</summary>
        public static bool GetComplexityChecked(ListHistoryGroup historyGroup, VisitComplexity visitComplexity)
        {
            // A null name becomes an empty string, which matches no test and returns false.
            // Lower-casing makes "Drug Allergy" and "DRUG ALLERGY" match alike.
            string name = (historyGroup.Name ?? "").ToLowerInvariant();
            // The tests run in order and the first match wins. A name such as "Social/Family"
            // returns FamilyChecked because "family" is tested before "social". Any non-zero value
            // counts as checked: 2 gives true and 0 gives false.
            if (name.Contains("drug allergy")) return visitComplexity.DrugAllergyChecked != 0;
            if (name.Contains("envt allergy") || name.Contains("environment")) return visitComplexity.EnvtAllergyChecked != 0;
            if (name.Contains("food allergy")) return visitComplexity.FoodAllergyChecked != 0;
            if (name.Contains("family")) return visitComplexity.FamilyChecked != 0;
            if (name.Contains("social")) return visitComplexity.SocialChecked != 0;
            if (name.Contains("surg")) return visitComplexity.SurgeryChecked != 0;
            if (name.Contains("genetic")) return visitComplexity.GeneticChecked != 0;
            if (name.Contains("immunization")) return visitComplexity.ImmunizationChecked != 0;
            if (name.Contains("infection")) return visitComplexity.InfectionChecked != 0;
            if (name.Contains("medication")) return visitComplexity.MedicationChecked != 0;
            if (name.Contains("menstrual")) return visitComplexity.MenstrualChecked != 0;
            if (name.Contains("pregnan")) return visitComplexity.PregnancyChecked != 0;
            if (name.Contains("special")) return visitComplexity.SpecialtyQAChecked != 0;
            // This test comes last, so "Family Medical History" stops at "family" and never
            // reaches MedicalChecked.
            if (name.Contains("problem") || name.Contains("medical")) return visitComplexity.MedicalChecked != 0;
            // A name that contains none of the words, such as "Hospitalization", is reported as
            // not checked.
            return false;
        }
    }

    public class VisitComplexityFactory : ObjectFactory<VisitComplexity>
    {
        public VisitComplexityFactory(ObjectContext context) : base(context) { }
    }
}
