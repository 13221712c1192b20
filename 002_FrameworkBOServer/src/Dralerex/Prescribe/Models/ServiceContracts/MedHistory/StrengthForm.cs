/*
 * Defines a closed list of named form values and ties each one to a code string through a Code
 * attribute placed on every member. No member is given an explicit numeric value, so the compiler
 * numbers the 380 members 0 through 379 in declaration order. Any stored or compared integer
 * therefore depends on that order staying fixed. The member name is what ToString and Enum.Parse
 * work with, while the code string is only reachable by reading the member's custom attributes
 * through reflection.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
    using Dralerex.Prescribe.Models.Attributes;
    /// <summary>
    /// The FDA DailyMed Drug Form Codes
    /// https://mor.nlm.nih.gov/RxNorm/#sources/DAILYMED
    /// </summary>
    public enum StrengthForm
    {
        /// <summary>
        /// As the first member, this gets the underlying value 0. That means default(StrengthForm),
        /// a fresh array element or an unassigned field of this type reads as TwentyOneDayTablet,
        /// not as NotApplicable or Unspecified. A caller that needs an unknown state has to set one
        /// of those explicitly.
        /// </summary>
        [Code("C78746")]
        TwentyOneDayTablet,

        /// <summary>
        /// This has value 1, the previous member plus one, and each later member likewise counts up
        /// by one from its predecessor. Inserting a member anywhere except the end shifts every
        /// value below it, so integers saved earlier would then decode to a different form.
        /// </summary>
        [Code("C78747")]
        TwentyEightDayTablet,

        /// <summary>
        /// The Code argument is a compile-time constant kept in assembly metadata, and it has no
        /// effect on the member's integer value. Editing a code string therefore never renumbers
        /// members. Two members given the same string would still be distinct values that only an
        /// attribute lookup could confuse.
        /// </summary>
        [Code("C107670")]
        AdjustableDosePrefilledPenSyringe,

        [Code("C64886")]
        AdultSuppository,

        [Code("C42887")]
        Aerosol,

        [Code("C42888")]
        AerosolFoam,

        [Code("C68935")]
        AerosolMist,

        [Code("C69030")]
        AerosolSolution,

        [Code("C42889")]
        AerosolSpray,

        [Code("C60897")]
        AugmentedCream,

        [Code("C91136")]
        AugmentedGel,

        [Code("C60957")]
        AugmentedLotion,

        [Code("C60984")]
        AugmentedOintment,

        [Code("C91227")]
        AutoInjector,

        [Code("C69012")]
        Bandage,

        [Code("C68950")]
        Bar,

        [Code("C91137")]
        BarSoap,

        [Code("C42890")]
        Bead,

        [Code("C64875")]
        BitingCapsule,

        [Code("C42891")]
        Block,

        [Code("C64874")]
        BuccalCapsule,

        [Code("C91138")]
        BuccalFilm,

        [Code("C42755")]
        BuccalTablet,

        [Code("C64878")]
        Cachet,

        [Code("C68951")]
        Cake,

        [Code("C64880")]
        Candy,

        /// <summary>
        /// This sits ahead of the plain Capsule member, so the list is ordered by name only
        /// loosely. Textual position matters only for the integer values, which is why appending at
        /// the end is the one placement that leaves existing values unchanged.
        /// </summary>
        [Code("C68943")]
        Capsule12HourSustainedRelease,

        [Code("C68944")]
        Capsule24HourSustainedRelease,

        /// <summary>
        /// Capsule is the 29th member and so has value 28. Moving it above its sustained-release
        /// variants, for example to make the list strictly alphabetical, would give it value 26 and
        /// push those two variants up by one each.
        /// </summary>
        [Code("C25158")]
        Capsule,

        [Code("C45414")]
        Cement,

        [Code("C42892")]
        ChewableBar,

        [Code("C64876")]
        ChewableCapsule,

        [Code("C42893")]
        ChewableTablet,

        [Code("C42894")]
        ChewingGum,

        [Code("C42678")]
        Cigarette,

        [Code("C60884")]
        Cloth,

        [Code("C42895")]
        CoatedCapsule,

        [Code("C42896")]
        CoatedPelletinCapsule,

        [Code("C42897")]
        CoatedTablet,

        [Code("C69002")]
        CompressedSugarCoatedCaplet,

        [Code("C60891")]
        Concentrated,

        [Code("C42899")]
        ConcentratedInjectableSolution,

        [Code("C69001")]
        ConcentratedOral,

        [Code("C42898")]
        ConcentratedSolution,

        [Code("C42900")]
        Cone,

        [Code("C69024")]
        ControlledReleaseCapsule,

        /// <summary>
        /// This bare release member and its capsule, liquid and tablet variants are unrelated
        /// values as far as the enum is concerned. Grouping a variant under its release family has
        /// to be done by whatever code consumes these values. The same holds for DelayedRelease,
        /// ExtendedRelease, SustainedRelease and ModifiedRelease.
        /// </summary>
        [Code("C42731")]
        ControlledRelease,

        [Code("C69026")]
        ControlledReleaseLiquid,

        [Code("C69025")]
        ControlledReleaseTablet,

        [Code("C28944")]
        Cream,

        [Code("C42901")]
        Crystal,

        [Code("C64881")]
        Cube,

        [Code("C45415")]
        Culture,

        [Code("C68949")]
        DegradableControlledReleaseCapsule,

        [Code("C42902")]
        DelayedReleaseCapsule,

        [Code("C42730")]
        DelayedRelease,

        [Code("C42903")]
        DelayedReleaseGranule,

        [Code("C42997")]
        DelayedReleaseParticleTablet,

        [Code("C42904")]
        DelayedReleasePelletinCapsule,

        [Code("C42905")]
        DelayedReleaseTablet,

        [Code("C68954")]
        DentalCone,

        [Code("C69059")]
        Dental,

        [Code("C45413")]
        DentalLiner,

        [Code("C42906")]
        DentifriceGel,

        [Code("C42907")]
        DentifricePaste,

        [Code("C42908")]
        DentifricePowder,

        [Code("C42740")]
        DiffusionControlledExtendedRelease,

        [Code("C43525")]
        Disc,

        [Code("C69071")]
        DisintegratingTablet,

        [Code("C42756")]
        DispensingTablet,

        [Code("C42741")]
        DissolutionControlledExtendedRelease,

        /// <summary>
        /// The name starts with a lowercase letter and is used exactly as written. ToString returns
        /// "forSolution", and a case-sensitive Enum.Parse accepts only that spelling. Renaming it
        /// changes every name-based text form of this value, even though its integer stays the
        /// same.
        /// </summary>
        [Code("C60927")]
        forSolution,

        /// <summary>
        /// This shares the lowercase pattern of the member above, so the same name-matching rule
        /// applies. A case-sensitive parse of "ForSuspension" fails, while "forSuspension"
        /// succeeds.
        /// </summary>
        [Code("C60928")]
        forSuspension,

        /// <summary>
        /// NotApplicable has value 73 and sits among names starting with D rather than near N.
        /// Re-sorting the list by name would move it and renumber it along with every member it
        /// passes.
        /// </summary>
        [Code("C48624")]
        NotApplicable,

        [Code("C42679")]
        Douche,

        [Code("C69033")]
        DouchePowder,

        [Code("C69032")]
        DoucheSolution,

        [Code("C42763")]
        Dressing,

        [Code("C29012")]
        Drop,

        [Code("C60992")]
        DropSolution,

        [Code("C60995")]
        DropSuspension,

        [Code("C68997")]
        DropSuspensionFinal,

        [Code("C64883")]
        DustingPowder,

        [Code("C42909")]
        EffervescentGranule,

        [Code("C64884")]
        EffervescentPowder,

        [Code("C42910")]
        EffervescentTablet,

        [Code("C42911")]
        ElectricallyControlledExtendedReleasePatch,

        [Code("C42912")]
        Elixir,

        [Code("C42913")]
        Emulsion,

        [Code("C42914")]
        EmulsionforInjection,

        [Code("C42915")]
        Enema,

        [Code("C64885")]
        EnemaPowder,

        [Code("C64871")]
        EnemaTablet,

        [Code("C68945")]
        EntericCoatedCapsule,

        [Code("C42758")]
        EntericCoatedTablet,

        [Code("C42742")]
        ErosionControlledExtendedRelease,

        [Code("C43451")]
        ExtendedReleaseBeadImplant,

        [Code("C42916")]
        ExtendedReleaseCapsule,

        [Code("C42917")]
        ExtendedReleaseCoatedCapsule,

        [Code("C42918")]
        ExtendedReleaseCoatedPellet,

        [Code("C42919")]
        ExtendedReleaseCore,

        [Code("C42713")]
        ExtendedRelease,

        [Code("C60929")]
        ExtendedReleaseforSuspension,

        [Code("C91140")]
        ExtendedReleaseEntericCoatedCapsule,

        [Code("C91141")]
        ExtendedReleaseEntericCoatedTablet,

        [Code("C60926")]
        ExtendedReleaseFiber,

        [Code("C42928")]
        ExtendedReleaseFilmCoatedCapsule,

        [Code("C42920")]
        ExtendedReleaseFilm,

        [Code("C42935")]
        ExtendedReleaseGelFormingSolution,

        [Code("C69067")]
        ExtendedReleaseGranule,

        [Code("C42921")]
        ExtendedReleaseGranuleforSuspension,

        [Code("C42922")]
        ExtendedReleaseInsert,

        [Code("C60934")]
        ExtendedReleaseLiquid,

        [Code("C42923")]
        ExtendedReleasePatch,

        [Code("C42924")]
        ExtendedReleaseSuppository,

        [Code("C42925")]
        ExtendedReleaseSuspension,

        [Code("C42927")]
        ExtendedReleaseTablet,

        [Code("C42929")]
        Extract,

        [Code("C42930")]
        FilmCoatedExtendedReleaseTablet,

        [Code("C42931")]
        FilmCoatedTablet,

        [Code("C42932")]
        Film,

        [Code("C68982")]
        Flake,

        [Code("C68991")]
        FluidExtract,

        [Code("C64899")]
        FoamBath,

        [Code("C64898")]
        Foam,

        [Code("C68966")]
        FrozenPremixIntravenousPiggybackSolution,

        [Code("C78748")]
        Gargle,

        [Code("C42933")]
        Gas,

        [Code("C42934")]
        Gel,

        [Code("C60994")]
        GelFormingDropSolution,

        [Code("C68973")]
        GelFormingSolution,

        [Code("C42936")]
        GelatinCoatedCapsule,

        [Code("C64872")]
        GelatinCoatedTablet,

        [Code("C48193")]
        Generator,

        [Code("C42937")]
        Globule,

        [Code("C45416")]
        Graft,

        [Code("C42938")]
        Granule,

        [Code("C69066")]
        GranuleforReconstitution,

        [Code("C42939")]
        GranuleforSolution,

        [Code("C42940")]
        GranuleforSuspension,

        [Code("C42941")]
        Gum,

        [Code("C64904")]
        HardCapsule,

        [Code("C64882")]
        HomeopathicGlobule,

        [Code("C42752")]
        HypodermicTablet,

        /// <summary>
        /// ImmediateRelease is an ordinary member, not the zero value. Only an explicit assignment
        /// produces it, never a default-initialized field.
        /// </summary>
        [Code("C42669")]
        ImmediateRelease,

        [Code("C42942")]
        Implant,

        [Code("C42943")]
        ImplantablePellet,

        [Code("C42944")]
        Inhalant,

        [Code("C91142")]
        InhalantPowder,

        [Code("C91143")]
        InhalantSolution,

        [Code("C64879")]
        InhalerCapsule,

        [Code("C42946")]
        Injectable,

        [Code("C42926")]
        InjectableExtendedReleaseSuspension,

        [Code("C42950")]
        InjectableLipidComplex,

        [Code("C42951")]
        InjectableLiposomalSuspension,

        [Code("C69037")]
        InjectableLyophilizedPowder,

        [Code("C42945")]
        InjectableSolution,

        [Code("C42988")]
        InjectableSonicatedSuspension,

        [Code("C42995")]
        InjectableSuspension,

        [Code("C60933")]
        Insert,

        [Code("C78793")]
        InternalPowder,

        [Code("C68971")]
        IntraperitonealSolution,

        [Code("C47915")]
        IntrauterineDevice,

        [Code("C68967")]
        IntravenousPiggybackSolution,

        [Code("C68965")]
        IntravenousSolution,

        [Code("C42947")]
        Irrigant,

        [Code("C42948")]
        Jelly,

        [Code("C47916")]
        Kit,

        [Code("C42949")]
        Liniment,

        [Code("C60931")]
        LiposomalInjection,

        [Code("C42952")]
        Lipstick,

        [Code("C42953")]
        Liquid,

        [Code("C42954")]
        LiquidFilledCapsule,

        [Code("C68953")]
        LiquidSoap,

        [Code("C69068")]
        Lollipop,

        [Code("C29167")]
        Lotion,

        [Code("C60958")]
        LotionShampoo,

        [Code("C42955")]
        Lozenge,

        [Code("C42956")]
        LyophilizedPowderforExtendedReleaseInjectableSuspension,

        [Code("C42959")]
        LyophilizedPowderforInjectableLiposomalSuspension,

        [Code("C42957")]
        LyophilizedPowderforInjectableSolution,

        [Code("C42958")]
        LyophilizedPowderforInjectableSuspension,

        [Code("C68988")]
        MedicatedAdhesivePatch,

        [Code("C91144")]
        MedicatedBarSoap,

        [Code("C68958")]
        MedicatedFilm,

        [Code("C91145")]
        MedicatedLiquidSoap,

        [Code("C68957")]
        MedicatedPad,

        [Code("C91146")]
        MedicatedShampoo,

        [Code("C68952")]
        MedicatedSoap,

        [Code("C64901")]
        MedicatedSponge,

        [Code("C68955")]
        MedicatedSwab,

        [Code("C91147")]
        MedicatedTape,

        [Code("C64877")]
        MembraneCoatedCapsule,

        [Code("C64873")]
        MembraneCoatedTablet,

        [Code("C42960")]
        MeteredAerosol,

        [Code("C91148")]
        MeteredDoseInhaler,

        [Code("C60930")]
        MeteredGel,

        [Code("C42961")]
        MeteredPowder,

        [Code("C42962")]
        MeteredSpray,

        [Code("C64888")]
        MicroEnema,

        [Code("C42712")]
        ModifiedRelease,

        [Code("C29269")]
        Mouthwash,

        [Code("C91149")]
        MucosalSpray,

        [Code("C91150")]
        MucousMembraneTopicalSolution,

        [Code("C42963")]
        MultilayeredExtendedReleaseTablet,

        [Code("C42964")]
        MultilayeredTablet,

        [Code("C91151")]
        NasalCream,

        [Code("C69064")]
        Nasal,

        [Code("C91152")]
        NasalGel,

        [Code("C91153")]
        NasalInhalant,

        [Code("C91154")]
        NasalInhaler,

        [Code("C91155")]
        NasalOintment,

        [Code("C91156")]
        NasalSolution,

        [Code("C91157")]
        NasalSpray,

        [Code("C91158")]
        NasalSuspension,

        [Code("C68941")]
        NonAerosolSpray,

        [Code("C69017")]
        NonMedicatedSwab,

        [Code("C69031")]
        OcularSystem,

        [Code("C42965")]
        Oil,

        [Code("C42966")]
        Ointment,

        [Code("C91159")]
        OphthalmicCream,

        [Code("C69039")]
        Ophthalmic,

        [Code("C91160")]
        OphthalmicGel,

        [Code("C91161")]
        OphthalmicIrrigationSolution,

        [Code("C69038")]
        OphthalmicLiquid,

        [Code("C91162")]
        OphthalmicOintment,

        [Code("C91163")]
        OphthalmicSolution,

        [Code("C91164")]
        OphthalmicSuspension,

        [Code("C91165")]
        OralCapsule,

        [Code("C91166")]
        OralCream,

        /// <summary>
        /// The route-only member Oral and the more specific oral forms that follow, such as
        /// OralCapsule or OralSolution, are independent values. A check meant to cover every oral
        /// form has to list each of them and be extended whenever an oral member is added.
        /// </summary>
        [Code("C42744")]
        Oral,

        [Code("C91167")]
        OralFoam,

        [Code("C91168")]
        OralGel,

        [Code("C91169")]
        OralOintment,

        [Code("C91170")]
        OralPaste,

        [Code("C91171")]
        OralPowder,

        [Code("C68981")]
        OralReconstitutedSuspension,

        [Code("C68996")]
        OralSolution,

        [Code("C91172")]
        OralSpray,

        [Code("C91173")]
        OralStrip,

        [Code("C68992")]
        OralSuspension,

        [Code("C68993")]
        OralSuspensionFinal,

        /// <summary>
        /// OralTablet has value 242 and Tablet has value 335, each with its own code. A comparison
        /// against one will not match the other, so treating both as tablets means testing both.
        /// </summary>
        [Code("C43243")]
        OralTablet,

        [Code("C61006")]
        OrallyDisintegratingDelayedReleaseTablet,

        [Code("C42999")]
        OrallyDisintegratingTablet,

        [Code("C69008")]
        OsmoticLaserDrilledTablet,

        [Code("C42760")]
        OsmoticPumpExtendedRelease,

        [Code("C91174")]
        OticCream,

        [Code("C69040")]
        Otic,

        [Code("C91175")]
        OticOintment,

        [Code("C91176")]
        OticSolution,

        [Code("C91177")]
        OticSuspension,

        [Code("C62653")]
        Pack,

        [Code("C47887")]
        Packing,

        [Code("C69016")]
        Pad,

        [Code("C42746")]
        Parenteral,

        [Code("C42967")]
        Paste,

        [Code("C60985")]
        Pastille,

        [Code("C42968")]
        Patch,

        [Code("C69042")]
        PediatricLiquid,

        [Code("C64887")]
        PediatricSuppository,

        [Code("C42969")]
        Pellet,

        /// <summary>
        /// Pharmaceutical is a plain member with value 262. Nothing in the enum marks it as a
        /// parent or catch-all for the other forms.
        /// </summary>
        [Code("C42636")]
        Pharmaceutical,

        [Code("C25394")]
        Pill,

        [Code("C42970")]
        Plaster,

        [Code("C42736")]
        PolymericMicrosphere,

        [Code("C47913")]
        Poultice,

        [Code("C42971")]
        PowderAerosol,

        [Code("C42972")]
        Powder,

        [Code("C42977")]
        PowderforInjectableExtendedReleaseSuspension,

        [Code("C42974")]
        PowderforInjectableSolution,

        [Code("C42976")]
        PowderforInjectableSuspension,

        [Code("C69069")]
        PowderforInjection,

        [Code("C64907")]
        PowderforOralSolution,

        [Code("C64908")]
        PowderforOralSuspension,

        [Code("C69070")]
        PowderforReconstitution,

        [Code("C42973")]
        PowderforSolution,

        [Code("C42975")]
        PowderforSuspension,

        [Code("C91139")]
        PowderInhaler,

        [Code("C68983")]
        PowderLikeNonEffervescentGranule,

        [Code("C97717")]
        PrefilledPenSyringe,

        [Code("C91179")]
        PrefilledApplicator,

        [Code("C91180")]
        PrefilledSyringe,

        [Code("C68972")]
        Pudding,

        [Code("C68984")]
        ReconstitutedOralDrop,

        [Code("C68985")]
        ReconstitutedOralSolution,

        [Code("C69045")]
        RectalCream,

        [Code("C69046")]
        Rectal,

        [Code("C91181")]
        RectalFoam,

        [Code("C91182")]
        RectalGel,

        [Code("C69047")]
        RectalOintment,

        [Code("C91183")]
        RectalPowder,

        [Code("C91184")]
        RectalSpray,

        [Code("C68989")]
        RectalSuppository,

        [Code("C42978")]
        ResinGum,

        [Code("C60988")]
        Ring,

        [Code("C42979")]
        Rinse,

        [Code("C42980")]
        Salve,

        [Code("C45244")]
        Semisolid,

        [Code("C42981")]
        Shampoo,

        [Code("C42982")]
        ShampooSuspension,

        [Code("C28276")]
        SkinPatch,

        [Code("C42983")]
        Soap,

        [Code("C64909")]
        SoftCapsule,

        [Code("C45235")]
        Solid,

        [Code("C42984")]
        SolubleFilm,

        [Code("C42985")]
        SolubleTablet,

        [Code("C42986")]
        Solution,

        [Code("C69028")]
        SolutionforReconstitution,

        [Code("C42987")]
        SolutionforSlush,

        [Code("C47912")]
        Sponge,

        [Code("C42989")]
        Spray,

        [Code("C42990")]
        SpraySuspension,

        [Code("C68946")]
        SprinkleCapsule,

        [Code("C42991")]
        Stick,

        [Code("C47914")]
        Strip,

        [Code("C42751")]
        SublingualTablet,

        [Code("C42992")]
        SugarCoatedTablet,

        [Code("C42993")]
        Suppository,

        /// <summary>
        /// The 12-hour part of this name is text only. The enum carries no duration, so code that
        /// needs the number of hours must map members to it separately, as with the Capsule and
        /// Tablet 12-hour and 24-hour variants.
        /// </summary>
        [Code("C68986")]
        Suspension12HourSustainedRelease,

        [Code("C42994")]
        Suspension,

        [Code("C69027")]
        SuspensionforReconstitution,

        [Code("C69007")]
        SustainedReleaseBuccalTablet,

        [Code("C69043")]
        SustainedReleaseCapsule,

        [Code("C42672")]
        SustainedRelease,

        [Code("C69044")]
        SustainedReleaseOralLiquid,

        [Code("C69036")]
        SustainedReleaseParenteral,

        [Code("C68947")]
        SustainedReleasePelletCapsule,

        [Code("C78751")]
        SustainedReleaseTablet,

        [Code("C47889")]
        Suture,

        [Code("C47898")]
        Swab,

        [Code("C42996")]
        Syrup,

        [Code("C69004")]
        Tablet12HourSustainedRelease,

        [Code("C69003")]
        Tablet24HourSustainedRelease,

        [Code("C60997")]
        TabletCoatedParticle,

        /// <summary>
        /// Tablet is value 335. Like every other member, it is distinguished from its coated,
        /// chewable or release-modified relatives only by name and code, not by any shared flag.
        /// </summary>
        [Code("C42998")]
        Tablet,

        [Code("C61004")]
        TabletforSolution,

        [Code("C61005")]
        TabletforSuspension,

        [Code("C69006")]
        TabletParticleCrystal,

        [Code("C42759")]
        TabletTriturate,

        [Code("C47892")]
        Tampon,

        [Code("C47897")]
        Tape,

        [Code("C78749")]
        Tar,

        [Code("C69063")]
        ThroatSpray,

        [Code("C43000")]
        Tincture,

        [Code("C91186")]
        Toothpaste,

        [Code("C91187")]
        TopicalCream,

        [Code("C42747")]
        Topical,

        [Code("C91188")]
        TopicalFoam,

        [Code("C91189")]
        TopicalGel,

        [Code("C91190")]
        TopicalLotion,

        [Code("C91191")]
        TopicalOil,

        [Code("C91192")]
        TopicalOintment,

        [Code("C91193")]
        TopicalPowder,

        [Code("C91178")]
        TopicalPowderSpray,

        [Code("C64905")]
        TopicalSolution,

        [Code("C91194")]
        TopicalSpray,

        [Code("C68998")]
        TopicalSuspension,

        [Code("C43001")]
        Troche,

        /// <summary>
        /// Unassigned (value 359) and Unspecified (value 361) are two separate members with
        /// different codes. An equality test against one does not catch the other, and neither is
        /// what a zero or default value reads as.
        /// </summary>
        [Code("C43002")]
        Unassigned,

        [Code("C64902")]
        UnmedicatedSponge,

        /// <summary>
        /// Unspecified must be assigned explicitly. A missing value that was never set reads as the
        /// first member, value 0, rather than as this one.
        /// </summary>
        [Code("C38046")]
        Unspecified,

        [Code("C69052")]
        Urethral,

        [Code("C91195")]
        UrethralGel,

        [Code("C69053")]
        UrethralSuppository,

        [Code("C69050")]
        VaginalCream,

        [Code("C47890")]
        VaginalDiaphragm,

        [Code("C69048")]
        Vaginal,

        [Code("C69051")]
        VaginalFoam,

        [Code("C91197")]
        VaginalGel,

        [Code("C69054")]
        VaginalOintment,

        [Code("C91198")]
        VaginalPowder,

        [Code("C91199")]
        VaginalRing,

        [Code("C91200")]
        VaginalSpray,

        [Code("C68990")]
        VaginalSuppository,

        [Code("C69049")]
        VaginalTablet,

        [Code("C43003")]
        Wafer,

        [Code("C64903")]
        Wash,

        [Code("C78750")]
        Wax,

        /// <summary>
        /// This is the last member, with value 379. A form appended after it takes 380 and leaves
        /// every earlier value unchanged, and the trailing comma lets it be added without editing
        /// this line. Casting an integer outside 0 through 379 to StrengthForm still compiles and
        /// runs, but the result has no member name and no Code attribute, and Enum.IsDefined
        /// returns false for it.
        /// </summary>
        [Code("C64910")]
        WoundStick,
    }
}
