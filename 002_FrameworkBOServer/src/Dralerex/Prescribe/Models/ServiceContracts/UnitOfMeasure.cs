/*
 * Maps each of the 84 unit-of-measure members to a string code through its Code attribute. Eight
 * members also carry a Description attribute with multi-word text, and 56 carry the Deprecated
 * attribute. Integer values come from position: Bag is set to 1 and every later member counts up
 * from it, so inserting or reordering a member shifts the number of each member after it. Zero
 * names no member, so an unset field holds no listed unit.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts
{
    /// <summary>
    /// The Deprecated region name is not what marks a member: Capsule, Gram, Kit and others inside
    /// it carry no Deprecated attribute, while members after the region can carry one.
    /// </summary>
    public enum UnitOfMeasure
    {
        #region Deprecated

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48474")]
        [Models.Attributes.Deprecated]
        Bag = 1,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48477")]
        [Models.Attributes.Deprecated]
        Bottle,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48478")]
        [Models.Attributes.Deprecated]
        Box,

        /// <summary>
        /// Capsule is 4 and has no Deprecated attribute, though it sits inside the Deprecated
        /// region.
        /// </summary>
        [Models.Attributes.Code("C48480")]
        Capsule,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48481")]
        [Models.Attributes.Deprecated]
        Cartridge,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48484")]
        [Models.Attributes.Deprecated]
        Container,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Description("Metric Drop")]
        [Models.Attributes.Code("C48491")]
        [Models.Attributes.Deprecated]
        MetricDrop,

        /// <summary>
        /// Gram is 8, and unlike Milligram and Kilogram it carries no Deprecated attribute.
        /// </summary>
        [Models.Attributes.Code("C48155")]
        Gram,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C62275")]
        [Models.Attributes.Deprecated]
        Inhaler,

        /// <summary>
        /// Kit is 10, counted up from Bag = 1, and it has no Deprecated attribute.
        /// </summary>
        [Models.Attributes.Code("C48504")]
        Kit,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48505")]
        [Models.Attributes.Deprecated]
        Liter,

        /// <summary>
        /// Lozenge is 12; Liter just before it is deprecated, but Lozenge is not.
        /// </summary>
        [Models.Attributes.Code("C48506")]
        Lozenge,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C28253")]
        [Models.Attributes.Deprecated]
        Milligram,

        /// <summary>
        /// Milliliter is 14; Liter, Pint, Quart, Gallon and FluidOunce are all deprecated, but this
        /// one is not.
        /// </summary>
        [Models.Attributes.Code("C28254")]
        Milliliter,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48494")]
        [Models.Attributes.Deprecated]
        FluidOunce,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48520")]
        [Models.Attributes.Deprecated]
        Package,

        /// <summary>
        /// Packet is 17, while Package just before it at 16 is deprecated.
        /// </summary>
        [Models.Attributes.Code("C48521")]
        Packet,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48529")]
        [Models.Attributes.Deprecated]
        Pint,

        /// <summary>
        /// Suppository is 19 and carries only a Code attribute.
        /// </summary>
        [Models.Attributes.Code("C48539")]
        Suppository,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48540")]
        [Models.Attributes.Deprecated]
        Syringe,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48541")]
        [Models.Attributes.Deprecated]
        Tablespoon,

        /// <summary>
        /// Tablet is 22, and the spoon units on both sides of it, Tablespoon at 21 and Teaspoon at
        /// 23, are deprecated.
        /// </summary>
        [Models.Attributes.Code("C48542")]
        Tablet,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48544")]
        [Models.Attributes.Deprecated]
        Teaspoon,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48549")]
        [Models.Attributes.Deprecated]
        Tube,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48551")]
        [Models.Attributes.Deprecated]
        Vial,
        #endregion


        /// <summary>
        /// Each is 26, the first value after the region, continuing from Vial at 25.
        /// </summary>
        [Models.Attributes.Code("C64933")]
        Each,

        /// <summary>
        /// Gum is 27 and has no Deprecated attribute.
        /// </summary>
        [Models.Attributes.Code("C69124")]
        Gum,

        /// <summary>
        /// Unspecified is 28 and is an ordinary member, not the zero default, which names nothing.
        /// </summary>
        [Models.Attributes.Code("C38046")]
        Unspecified,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48473")]
        [Models.Attributes.Deprecated]
        Ampule,

        /// <summary>
        /// Applicator is 30, while the similar Applicatorful at 31 is deprecated.
        /// </summary>
        [Models.Attributes.Code("C62412")]
        Applicator,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C78783")]
        [Models.Attributes.Deprecated]
        Applicatorful,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48475")]
        [Models.Attributes.Deprecated]
        Bar,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C53495")]
        [Models.Attributes.Deprecated]
        Bead,

        /// <summary>
        /// Blister is 34 and is not deprecated, unlike Bead before it and Block after it.
        /// </summary>
        [Models.Attributes.Code("C54564")]
        Blister,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C53498")]
        [Models.Attributes.Deprecated]
        Block,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48476")]
        [Models.Attributes.Deprecated]
        Bolus,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48479")]
        [Models.Attributes.Deprecated]
        Can,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C62413")]
        [Models.Attributes.Deprecated]
        Canister,

        /// <summary>
        /// Caplet is 39 and is not deprecated, sitting between the deprecated Canister and Carton.
        /// </summary>
        [Models.Attributes.Code("C64696")]
        Caplet,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C54702")]
        [Models.Attributes.Deprecated]
        Carton,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C69093")]
        [Models.Attributes.Deprecated]
        Cassette,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C62414")]
        [Models.Attributes.Deprecated]
        Case,

        /// <summary>
        /// Cylinder is 43 and carries the Deprecated attribute without the summary that the other
        /// deprecated members have.
        /// </summary>
        [Models.Attributes.Code("C48489")]
        [Models.Attributes.Deprecated]
        Cylinder,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48490")]
        [Models.Attributes.Deprecated]
        Disk,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Description("Dose Pack")]
        [Models.Attributes.Code("C62417")]
        [Models.Attributes.Deprecated]
        DosePack,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Description("Dual Pack")]
        [Models.Attributes.Code("C96265")]
        [Models.Attributes.Deprecated]
        DualPack,

        /// <summary>
        /// Film is 47 and is not deprecated.
        /// </summary>
        [Models.Attributes.Code("C53499")]
        Film,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48580")]
        [Models.Attributes.Deprecated]
        Gallon,

        /// <summary>
        /// Implant is 49 and is not deprecated, unlike Inhalation right after it.
        /// </summary>
        [Models.Attributes.Code("C48499")]
        Implant,

        /// <summary>
        /// Inhalation is 50 and, like Cylinder, has the Deprecated attribute but no summary.
        /// </summary>
        [Models.Attributes.Code("C48501")]
        [Models.Attributes.Deprecated]
        Inhalation,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C62418")]
        [Models.Attributes.Deprecated]
        InhalerRefill,

        /// <summary>
        /// Insert is 52 and is not deprecated, while InhalerRefill before it is.
        /// </summary>
        [Models.Attributes.Code("C62276")]
        Insert,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Description("Intravenous Bag")]
        [Models.Attributes.Code("C67283")]
        [Models.Attributes.Deprecated]
        IntravenousBag,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C28252")]
        [Models.Attributes.Deprecated]
        Kilogram,

        /// <summary>
        /// Wafer is 55; it sits between the deprecated Kilogram and Millimeter but has no
        /// Deprecated attribute.
        /// </summary>
        [Models.Attributes.Code("C48552")]
        Wafer,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C28251")]
        [Models.Attributes.Deprecated]
        Millimeter,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C71204")]
        [Models.Attributes.Deprecated]
        Nebule,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Description("Needle Free Injection")]
        [Models.Attributes.Code("C100052")]
        [Models.Attributes.Deprecated]
        NeedleFreeInjection,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Description("Ocular System")]
        [Models.Attributes.Code("C69086")]
        [Models.Attributes.Deprecated]
        OcularSystem,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48519")]
        [Models.Attributes.Deprecated]
        Ounce,

        /// <summary>
        /// Troche is 61 and has no Deprecated attribute.
        /// </summary>
        [Models.Attributes.Code("C48548")]
        Troche,

        /// <summary>
        /// Pad is 62 and has no Deprecated attribute.
        /// </summary>
        [Models.Attributes.Code("C65032")]
        Pad,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C82484")]
        [Models.Attributes.Deprecated]
        Paper,

        /// <summary>
        /// Patch is 64 and has no Deprecated attribute, while Transdermal at 81 does.
        /// </summary>
        [Models.Attributes.Code("C48524")]
        Patch,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48530")]
        [Models.Attributes.Deprecated]
        Pouch,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48531")]
        [Models.Attributes.Deprecated]
        Pound,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C65060")]
        [Models.Attributes.Deprecated]
        Puff,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48534")]
        [Models.Attributes.Deprecated]
        Quart,

        /// <summary>
        /// Ring is 69 and is not deprecated.
        /// </summary>
        [Models.Attributes.Code("C62609")]
        Ring,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C71324")]
        [Models.Attributes.Deprecated]
        Sachet,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48536")]
        [Models.Attributes.Deprecated]
        Scoopful,

        /// <summary>
        /// Sponge is 72 and is not deprecated.
        /// </summary>
        [Models.Attributes.Code("C53502")]
        Sponge,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48537")]
        [Models.Attributes.Deprecated]
        Spray,

        /// <summary>
        /// Stick is 74 and is not deprecated.
        /// </summary>
        [Models.Attributes.Code("C53503")]
        Stick,

        /// <summary>
        /// Strip is 75 and is not deprecated.
        /// </summary>
        [Models.Attributes.Code("C48538")]
        Strip,

        /// <summary>
        /// Swab is 76, the last member without a Deprecated attribute before the deprecated run
        /// that ends at Unit, 82.
        /// </summary>
        [Models.Attributes.Code("C53504")]
        Swab,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C62421")]
        [Models.Attributes.Deprecated]
        Tabminder,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C48543")]
        [Models.Attributes.Deprecated]
        Tampon,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C54704")]
        [Models.Attributes.Deprecated]
        Tray,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Description("International Unit")]
        [Models.Attributes.Code("C48579")]
        [Models.Attributes.Deprecated]
        InternationalUnit,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C70626")]
        [Models.Attributes.Deprecated]
        Transdermal,

        /// <summary>
        /// Deprecated
        /// </summary>
        [Models.Attributes.Code("C44278")]
        [Models.Attributes.Deprecated]
        Unit,

        /// <summary>
        /// Lancet is 83; adding new members after PenNeedle keeps every existing number unchanged.
        /// </summary>
        [Models.Attributes.Code("C120263")]
        Lancet,

        /// <summary>
        /// PenNeedle is 84, the highest value, and the only member with a Description attribute
        /// that is not deprecated.
        /// </summary>
        [Models.Attributes.Description("Pen Needle")]
        [Models.Attributes.Code("C120216")]
        PenNeedle,
    }
}
