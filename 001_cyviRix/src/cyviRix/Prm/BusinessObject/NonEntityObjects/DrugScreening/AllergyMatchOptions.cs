using System;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.DrugScreening
{
    /// <summary>
    /// How a drug may match a drug allergy for the allergy screening to report it; the bits are those of the
    /// matches the screening returns (AllergyMatchType).
    /// </summary>
    [Flags]
    public enum AllergyMatchOptions
    {
        NoChecks = 0,
        Ingredient = 0x1,
        BaseIngredient = 0x2,
        AllergenClass = 0x4,
        CrossSensitivity = 0x8,
        InactiveIngredient = 0x10,
        All = 0xFFFFFFF
    }
}
