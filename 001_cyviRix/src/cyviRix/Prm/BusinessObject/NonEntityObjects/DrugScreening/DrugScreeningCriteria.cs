using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.DrugScreening
{
    /// <summary>
    /// A provider's or the practice's drug screening settings, read from the saved state of the settings
    /// screen's controls (&lt;Control Name="chkBoxAllergies" Value="true" ForeColor="Red"/&gt; ...). A control
    /// missing from the text keeps its default: unchecked, black, and for the numbers a geriatric age of 65
    /// and 60 days of expired data.
    /// </summary>
    [Serializable]
    public class DrugScreeningCriteria
    {
        /// <summary>A check box or radio button of the settings screen.</summary>
        [Serializable]
        public class CheckControl
        {
            public bool Checked { get; set; }
            /// <summary>The colour alerts of this kind are written in.</summary>
            public Color ForeColor { get; set; } = Color.Black;
        }

        /// <summary>A number field of the settings screen.</summary>
        [Serializable]
        public class NumericControl
        {
            public decimal Value { get; set; }
        }

        public CheckControl chkBoxAllergenClass, chkBoxAllergies, chkBoxBaseIngredient, chkBoxCrossSensitivity, chkBoxCustomDrugAllergy,
            chkBoxDrugToDrug, chkBoxDuplicateIngredient, chkBoxDuplicateTherapy, chkBoxGeriatric, chkBoxIngredient, chkBoxLactation,
            chkBoxMedicalCondition, chkBoxPediatric, chkBoxPregnancy, chkBoxScreenAddingAllergy, chkBoxScreenAddingDx,
            chkBoxUsePracticeSettings, chkBoxUserDefinedDrug, chkBoxWarnFDB,
            d2dFilter1, d2dFilter2, d2dFilter3, d2dFilter4, d2dFilter5, d2dFilter6,
            radioNewAllergyOnly, radioNewDxOnly;

        public NumericControl minGeriatricAge, daysExpired;

        public DrugScreeningCriteria(string savedControls)
        {
            XElement root = XElement.Parse("<Controls>" + (savedControls ?? string.Empty) + "</Controls>");
            foreach (var field in GetType().GetFields())
            {
                XElement control = root.Descendants("Control").FirstOrDefault(c => (string)c.Attribute("Name") == field.Name);
                string value = (string)control?.Attribute("Value");
                if (field.FieldType == typeof(CheckControl))
                {
                    var check = new CheckControl { Checked = string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) };
                    string color = (string)control?.Attribute("ForeColor");
                    if (!string.IsNullOrEmpty(color))
                    {
                        int argb;
                        check.ForeColor = int.TryParse(color, out argb) ? Color.FromArgb(argb) : Color.FromName(color);
                    }
                    field.SetValue(this, check);
                }
                else
                {
                    decimal number;
                    bool given = decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number);
                    field.SetValue(this, new NumericControl { Value = given ? number : field.Name == "minGeriatricAge" ? 65 : 60 });
                }
            }
        }
    }
}
