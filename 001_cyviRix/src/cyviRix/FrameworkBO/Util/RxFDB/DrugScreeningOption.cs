using System;

namespace cyviRix.FrameworkBO.Util.RxFDB
{
    /// <summary>
    /// Values are single bits so options combine with |. For example, Interaction | Allergies gives
    /// 0x5.
    /// </summary>
    [Flags]
    public enum DrugScreeningOption
    {
        Interaction = 0x1,
        Pregnancy = 0x2,
        Allergies = 0x4,
        Lactation = 0x8,
        DuplicateTherapy = 0x10,
        DuplicateIngredient = 0x20,
        Pediatric = 0x40,
        Geriatric = 0x80,
        WarnCustomDrugAllergy = 0x100,
        WarnUserDefinedDrug = 0x200,
        WarnFDBExpired = 0x400,
        MedicalCondition = 0x800,

        /// <summary>The names the screening settings give the same options.</summary>
        NoScreening = 0,
        DrugToDrug = Interaction,
        Allergy = Allergies,
        PregnancyAllergyAdviceClass = WarnCustomDrugAllergy,
        UserDefinedDrugs = WarnUserDefinedDrug,
        FDBAlertsWarnings = WarnFDBExpired,

        /// <summary>
        /// Sets bits beyond the options defined here, so test single flags with HasFlag or a mask
        /// rather than comparing a value to All.
        /// </summary>
        All = 0xFFFFFFF
    }

    /// <summary>
    /// These flags are used for screening, the DrugScreeningOptions flags are used for screening, whereas these are the types
    /// returned from reading the alert data in this module.
    /// </summary>
    public enum AllergyMatchType
    {
        /// <summary>
        /// These bits describe how a returned allergy alert matched, not which screening to run.
        /// They combine like flags, although the enum has no [Flags] attribute.
        /// </summary>
        AMTIngredient = 0x1,
        AMTBaseIngredient = 0x2,
        AMTAllergenClass = 0x4,
        AMTCrossSensitivity = 0x8,
        AMTInactiveIngredient = 0x10,

        /// <summary>
        /// Sets every bit up to 0xFFFFFFF, far more than the five match types defined here.
        /// </summary>
        All = 0xFFFFFFF
    }

    public enum SearchType
    {
        /// <summary>
        /// The members after this one number on from 0, so adding an entry in the middle changes
        /// their values.
        /// </summary>
        DispensableRx = 0
        , DispensableHx
        , DrugNameRx
        , RoutedDrugHx
    }

    public enum fdbDispensableDrugLoadType
    {
        /// <summary>
        /// Numbers are set explicitly and do not run in sequence, so keep them as given.
        /// </summary>
        fdbDDLTMedID = 3
        , fdbDDLTGCNSeqNo = 6
    }

    public enum fdbDDCMSeverityFilter
    {
        // severity of allergy interactions to filter in
        // interaction severity 0 - each allergy match has a severity set at the time of data installation
        //      these cannot be changed by the user
        fdbDDCMSFContraindicated = 1
        , fdbDDCMSFExtremeCaution = 2
        , fdbDDCMSFWarning = 3
    }

    public enum fdbDDIMSeverityFilter
    {
        // severity of interactions to filter in
        // interaction severity 0 - each interaction has a severity set at the time of data installation
        //      these cannot be changed by the user
        fdbDDIMSFContraindicated = 1
        , fdbDDIMSFSevere = 2
        , fdbDDIMSFModerate = 3
        , fdbDDIMSFUnknownContraindicated = 4
        , fdbDDIMSFUnknownSevere = 5
        , fdbDDIMSFUnknownModerate = 6
    }

    public enum fdbPEDISeverityFilter
    {
        // severity of interactions to filter in
        // interaction severity 0 - each interaction has a severity set at the time of data installation
        //      these cannot be changed by the user
        fdbPEDISFContraindicated = 1
        , fdbPEDISFExtremeCaution = 2
        , fdbPEDISFAll = 3
    }

    public enum fdbGERISeverityFilter
    {
        // severity of interactions to filter in
        // interaction severity 0 - each interaction has a severity set at the time of data installation
        //      these cannot be changed by the user
        fdbGERISFContraindicated = 1
        , fdbGERISFAll = 2
    }

    public enum fdbLACTSeverityFilter
    {
        // severity of interactions to filter in
        // interaction severity 0 - each interaction has a severity set at the time of data installation
        //      these cannot be changed by the user
        fdbLACTSFContraindicated = 1
        , fdbLACTSFWarning = 2
        , fdbLACTSFAll = 3
    }

    public enum fdbDrugNameTypeFilter
    {
        // type of drug to filter
        fdbDNTFBoth = 0
        , fdbDNTFBrandName = 1
        , fdbDNTFGenericName = 2
        , fdbNone = 3
    }

    public enum AddingDrugScreeningOption
    {
        /// <summary>
        /// Numeric values may be stored, so keep them fixed when adding options.
        /// </summary>
        NoScreening = 0 // allow adding of drugs and drug therapies without screening
        , All = 1       // screen all the drugs before adding a drug or drug therapy
        , AddedOnly = 2 // add the drug wthout screening, screen all the drug in therapy after adding the drug.
        , NewAdditionsOnly = AddedOnly
    }
}
