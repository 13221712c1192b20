/*
 * Builds a fixed lookup of 40 combined UDS report definitions, keyed by report type. Each
 * definition bundles a GUID-string report id, a heading, a display position, a second GUID-string
 * id passed as the RDL id, an Excel file name and a query timeout. Inside this class the constants
 * are read only by the ReportDefinitions initializer, which pairs them per report type and then
 * rebuilds the dictionary sorted by display order. No methods run here: all the work happens once,
 * when the runtime initializes the static class before ReportDefinitions is first read. The report
 * count, the display-order enum and the dictionary entries are kept in step by hand, since nothing
 * here derives one from another.
 */
namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS
{
    using AppService.Core.Models.BatchProcess;
    using cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Models;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// ReportDefinitions is built during type initialization. The initializer first fills a
    /// dictionary in source order. OrderBy then sorts its pairs by DisplayOrder; it is a stable
    /// sort, so equal orders keep source order. ToDictionary copies the result into the dictionary
    /// that is actually stored. The entries are already written in display order 1 to 40, so the
    /// sort leaves that sequence unchanged. Dictionary itself does not promise an enumeration
    /// order, so display order is only guaranteed by sorting on DisplayOrder where it is used.
    /// </summary>
    public static class CombinedUdsReports
    {
        /// <summary>
        /// Supplies the display position handed to each definition. Only the first member is given
        /// a value; each later member is one more than the one before, so the members run from 1 to
        /// 40. A member's value therefore depends on where it sits in this list. Inserting a member
        /// in the middle renumbers every member after it, and with them the positions of every
        /// later definition.
        /// </summary>
        public enum ReportDisplayOrderEnums
        {
            /// <summary>
            /// Starts the sequence at 1 instead of the default 0, so
            /// default(ReportDisplayOrderEnums), whose value is 0, matches no member.
            /// </summary>
            UdsCombinedGPDisplayOrder = 1,
            /// <summary>
            /// Value 2. The 3AAG entry is the only one that uses the Table 3A heading.
            /// </summary>
            UDSCombined3AAGDisplayOrder,
            /// <summary>
            /// Value 3. This is the first of four members, 3 through 6, whose entries share the
            /// Table 3B heading.
            /// </summary>
            UdsCombined3BREDisplayOrder,
            UdsCombined3BLDisplayOrder,
            UdsCombined3BSODisplayOrder,
            /// <summary>
            /// Value 6, the last of the Table 3B group. Its report id, RDL id and file name
            /// constants all use the same 3BGI suffix.
            /// </summary>
            UdsCombined3BGIDisplayOrder,
            /// <summary>
            /// Value 7. The four entries under the Table 4 heading take positions 7 through 10.
            /// </summary>
            UDSCombined40106DisplayOrder,
            UDSCombined40712DisplayOrder,
            UDSCombined413DisplayOrder,
            UDSCombined41426DisplayOrder,
            /// <summary>
            /// Value 11. The four Table 5 entries take positions 11 through 14.
            /// </summary>
            UDSCombined5PVDisplayOrder,
            UDSCombined5PBPDisplayOrder,
            UDSCombined5MHDisplayOrder,
            UDSCombined5SUDDisplayOrder,
            /// <summary>
            /// Value 15. 6ADX and 6ACPT, at 15 and 16, are the only two entries under the Table 6A
            /// heading.
            /// </summary>
            UDSCombined6ADXDisplayOrder,
            UDSCombined6ACPTDisplayOrder,
            /// <summary>
            /// Value 17. From here through 6BMDenSeal at 33, seventeen members map to entries that
            /// all use the Table 6B heading.
            /// </summary>
            UDSCombined6BRefDisplayOrder,
            UDSCombined6BAAgeDisplayOrder,
            UDSCombined6BATrimDisplayOrder,
            UDSCombined6BC117DisplayOrder,
            UDSCombined6BD125DisplayOrder,
            /// <summary>
            /// Value 22. It follows 6BD125 at 21 even though its number suffix is lower, so display
            /// order comes from position in this enum, not from the digits in the names.
            /// </summary>
            UDSCombined6BD124DisplayOrder,
            UDSCombined6BE155DisplayOrder,
            UDSCombined6BF069DisplayOrder,
            UDSCombined6BG138DisplayOrder,
            UDSCombined6BH347DisplayOrder,
            UDSCombined6BI164DisplayOrder,
            UDSCombined6BJ130DisplayOrder,
            /// <summary>
            /// Value 29, between 6BJ130 at 28 and 6BK349 at 30. Its entry also carries the Table 6B
            /// heading, so this placement keeps it among the other Table 6B entries when they are
            /// sorted.
            /// </summary>
            UDSCombined6KHIVDisplayOrder,
            UDSCombined6BK349DisplayOrder,
            UDSCombined6BL159DisplayOrder,
            /// <summary>
            /// Value 32, after 6BL159 at 31. The two L members share a letter and are told apart
            /// only by their number suffix.
            /// </summary>
            UDSCombined6BL002DisplayOrder,
            /// <summary>
            /// Value 33, the last position that carries the Table 6B heading.
            /// </summary>
            UDSCombined6BMDenSealDisplayOrder,
            /// <summary>
            /// Value 34. The four Table 7 entries take positions 34 through 37.
            /// </summary>
            UDSCombined7HIVDisplayOrder,
            UDSCombined7ADelBwDisplayOrder,
            UDSCombined7B165DisplayOrder,
            UDSCombined7C122DisplayOrder,
            /// <summary>
            /// Value 38, the only entry with the Table 8A heading.
            /// </summary>
            UDSCombined8AFinCstDisplayOrder,
            /// <summary>
            /// Value 39. 9D and 9E, at 39 and 40, each have a heading of their own.
            /// </summary>
            UDSCombined9DDisplayOrder,
            /// <summary>
            /// Value 40, the highest. It equals UsbCombinedReportCount only as long as members are
            /// added or removed together with that constant.
            /// </summary>
            UDSCombined9EDisplayOrder
        }

        /// <summary>
        /// Marks which variant of a report a definition describes. Every entry in ReportDefinitions
        /// passes UDSCombinedDefaultReportInstance, so Undefined is given to no definition here.
        /// </summary>
        public enum CombinedUdsReportInstanceEnums
        {
            /// <summary>
            /// Undefined is 0, the value default(CombinedUdsReportInstanceEnums) or an unassigned
            /// field of this type yields, so it stands for an instance that was never set. The
            /// Description texts can be read by reflection through
            /// System.ComponentModel.DescriptionAttribute on each member.
            /// </summary>
            [Description("Undefined")]
            Undefined = 0,
            /// <summary>
            /// Given the value 1 explicitly, so it stays 1 even if members are reordered or new
            /// ones are inserted before it.
            /// </summary>
            [Description("Default Report")]
            UDSCombinedDefaultReportInstance = 1
        }

        /// <summary>
        /// Passed as the last constructor argument of all 40 definitions, so changing it changes
        /// every report at once. At 600 seconds it allows ten minutes per report query. A single
        /// report that needs a different limit would need its own value in its entry.
        /// </summary>
        public const int DefaultReportQueryDefaultTimeoutSeconds = 600;

        #region Category

        /// <summary>
        /// Heading strings, passed as the fourth constructor argument. A heading is a grouping
        /// label, not a key. The 40 definitions use only these 11 headings and several reports
        /// share one, so a heading cannot identify a report on its own.
        /// </summary>
        public const string ReportTablePatientsByZipCode = "Table: Patients by Zip Code";
        /// <summary>
        /// Used by a single entry, 3AAG, at display position 2.
        /// </summary>
        public const string ReportTable3APatientsByAgeAndSexAssignedAtBirth = "Table 3A: Patients by Age and by Sex Assigned at Birth";
        /// <summary>
        /// Shared by four entries: 3BRE, 3BL, 3BSO and 3BGI.
        /// </summary>
        public const string ReportTable3BDemographicCharacteristics = "Table 3B: Demographic Characteristics";
        /// <summary>
        /// Shared by the 40106, 40712, 413 and 41426 entries.
        /// </summary>
        public const string ReportTable4SelectedPatientCharacteristics = "Table 4: Selected Patient Characteristics";
        /// <summary>
        /// Shared by the 5PV, 5PBP, 5MH and 5SUD entries.
        /// </summary>
        public const string ReportTable5StaffingAndUtilization = "Table 5: Staffing and Utilization";
        /// <summary>
        /// Shared by exactly two entries, 6ADX and 6ACPT.
        /// </summary>
        public const string ReportTable6ASelectedDiagnosesAndServicesRendered = "Table 6A: Selected Diagnoses and Services Rendered";
        /// <summary>
        /// The most widely shared heading. Seventeen entries use it, from 6BRef through 6BMDenSeal,
        /// including 6KHIV.
        /// </summary>
        public const string ReportTable6BQualityOfCareMeasures = "Table 6B: Quality of Care Measures";
        /// <summary>
        /// Shared by the 7HIV, 7ADelBw, 7B165 and 7C122 entries.
        /// </summary>
        public const string ReportTable7HealthOutcomesAndDisparities = "Table 7: Health Outcomes and Disparities";
        /// <summary>
        /// Used only by the 8AFinCst entry.
        /// </summary>
        public const string ReportTable8AFinancialCosts = "Table 8A: Finanical Costs";
        /// <summary>
        /// Used only by the 9D entry.
        /// </summary>
        public const string ReportTable9DPatientServiceRevenue = "Table 9D: Patient Service Revenue";
        /// <summary>
        /// Used only by the 9E entry.
        /// </summary>
        public const string ReportTable9EOtherRevenue = "Table 9E: Other Revenue";
        #endregion

        #region 
        /// <summary>
        /// Report ids, passed as the first constructor argument of each definition. They are GUIDs
        /// in hyphenated uppercase string form, not System.Guid values. C# string equality is
        /// ordinal and case-sensitive by default, so a lowercase or brace-wrapped form of the same
        /// GUID would not compare equal unless the caller normalizes it.
        /// </summary>
        public const string UDSCombinedGPReportId = "BDD27BA8-DDB4-4945-9B36-C8E83772E2D8";
        public const string UDSCombined3AAGReportId = "4F6F9A41-4031-42D2-B7F9-AD1980EA4C80";
        /// <summary>
        /// Belongs to the 3BRE entry. That entry takes its file name from
        /// UdsCombined3BRReportIdFileName, whose name has no E, so searching by the full 3BRE
        /// suffix finds this id but not the file name.
        /// </summary>
        public const string UDSCombined3BREReportId = "AAF15726-2338-4461-8222-3ABB3406CCCC";
        public const string UDSCombined3BLReportId = "8E63A7CB-FC93-4BB9-9418-E88DC8509B7A";
        public const string UDSCombined3BSOReportId = "20C2351F-A13B-4682-80A1-930F741813F8";
        public const string UDSCombined3BGIReportId = "C71A2769-1F87-46E3-BC53-4C9D360F875B";
        /// <summary>
        /// This and the next three ids belong to the entries under the Table 4 heading.
        /// </summary>
        public const string UDSCombined40106ReportId = "377389ED-8DC7-40C9-B82F-5FFE15E87D39";
        public const string UDSCombined40712ReportId = "F80CE0AA-E74F-40A4-A2E8-87269EC5F2E1";
        public const string UDSCombined413ReportId = "613D2D0C-E92A-4066-A21E-B22EA3349A61";
        public const string UDSCombined41426ReportId = "D35BFBF1-19EF-4B29-B69D-570E7CEA7CCB";
        public const string UDSCombined5PVReportId = "1525BC59-8DF6-40BF-A000-66DD0239B179";
        public const string UDSCombined5PBPReportId = "E51C505F-5BEE-473C-9B99-D5C9DED43D3E";
        public const string UDSCombined5MHReportId = "B4488DC0-1BF7-4B07-AAD0-AEEA131A2CA4";
        public const string UDSCombined5SUDReportId = "E6656605-BE77-4B8C-AEAE-ED852C9D405E";
        /// <summary>
        /// This id and the next belong to the two Table 6A entries.
        /// </summary>
        public const string UDSCombined6ADXReportId = "749F4440-BE8F-4CA5-89D5-22E7A49E83A4";
        public const string UDSCombined6ACPTReportId = "722035E1-10A5-4E17-A360-9D494C4B6E34";
        /// <summary>
        /// The first of the seventeen ids whose entries use the Table 6B heading. The run ends with
        /// 6BMDenSeal and includes 6KHIV.
        /// </summary>
        public const string UDSCombined6BRefReportId = "17CDBE4E-7E00-4516-A82D-5A5C4DB39083";
        public const string UDSCombined6BAAgeReportId = "8D048650-2B41-43EA-B4EC-335712183DDA";
        public const string UDSCombined6BATrimReportId = "F278898C-6178-4A72-901C-50B2DEB7469E";
        public const string UDSCombined6BC117ReportId = "10B40A0B-C60C-4E50-AE16-4294EB0BCEB9";
        public const string UDSCombined6BD125ReportId = "EB23E96D-6660-4F6B-96A8-0F83EB639960";
        public const string UDSCombined6BD124ReportId = "320078B8-BA6B-447C-9222-2D3E0614D88A";
        public const string UDSCombined6BE155ReportId = "45D19BE4-EE83-429A-A79E-431AF622AF26";
        public const string UDSCombined6BF069ReportId = "8E3DE330-45D6-4C46-B9FE-941E46323CDE";
        public const string UDSCombined6BG138ReportId = "80FC0181-B790-43D0-A39E-281093E4CFBE";
        public const string UDSCombined6BH347ReportId = "75F3709C-77CF-407F-8AF4-A1AE2E125691";
        public const string UDSCombined6BI164ReportId = "DD3F27FE-7A77-4BA6-B592-16BA1A5986F2";
        public const string UDSCombined6BJ130ReportId = "F6410AAA-B416-4578-A79B-769719F0AE50";
        /// <summary>
        /// Belongs to 6KHIV. Its name has no B after the 6, but its entry still uses the Table 6B
        /// heading and sits between 6BJ130 and 6BK349.
        /// </summary>
        public const string UDSCombined6KHIVReportId = "DF7E9C6B-AA76-44F4-B401-9F0A67AC6EDF";
        public const string UDSCombined6BK349ReportId = "B1B901EA-279D-4AF0-9B93-E15DC2FBD24E";
        public const string UDSCombined6BL159ReportId = "6390D80E-F69B-40B6-8B6E-BBF0AA8E9D33";
        public const string UDSCombined6BL002ReportId = "EE48DBF4-8D88-45B6-AB7A-692F5FE79074";
        public const string UDSCombined6BMDenSealReportId = "3B6C3E01-E0FE-40DD-B0F6-D64597513AF1";
        /// <summary>
        /// The first of the four ids under the Table 7 heading.
        /// </summary>
        public const string UDSCombined7HIVReportId = "20FAC432-CCE9-4794-9E46-807BCFD40C21";
        public const string UDSCombined7ADelBwReportId = "0F55DCB2-628A-44F5-8A81-1630BF3AA477";
        public const string UDSCombined7B165ReportId = "5627E12E-875A-4A26-85E4-B4FF0BCF3404";
        public const string UDSCombined7C122ReportId = "7D2BC8FC-2B77-4C0E-937C-E548643859F1";
        public const string UDSCombined8AFinCstReportId = "02F8DCE4-2083-40E3-9620-E99D3207894A";
        public const string UDSCombined9DReportId = "DAD5C7A9-8AF1-4D9A-BAB9-13C68D1232B8";
        public const string UDSCombined9EReportId = "D1815ECF-4CAA-4AAD-B05D-35FFD8D6058D";
        #endregion 

        #region 
        /// <summary>
        /// Excel workbook names, passed as the seventh constructor argument and handed to each
        /// definition exactly as written. The constants for the first six reports start with
        /// UdsCombined in mixed case and the rest with UDSCombined. C# identifiers are
        /// case-sensitive, so each spelling must be used exactly as declared.
        /// </summary>
        public const string UdsCombinedGPReportIdFileName = "UDSCombinedGPPatientsByZipCode.xlsx";
        public const string UdsCombined3AAGReportIdFileName = "UDSCombined3APatientsByAgeAndGender.xlsx";
        /// <summary>
        /// Used by the 3BRE entry. Unlike the report id and RDL id constants of that entry, its
        /// name ends in 3BR without the E.
        /// </summary>
        public const string UdsCombined3BRReportIdFileName = "UDSCombined3BPatientByRaceAndEthnicity.xlsx";
        public const string UdsCombined3BLReportIdFileName = "UDSCombined3BPatientsByLanguage.xlsx";
        public const string UdsCombined3BSOReportIdFileName = "UDSCombined3BPPatientsBySexualOrientation.xlsx";
        public const string UdsCombined3BGIReportIdFileName = "UDSCombined3BPatientsByGenderIdentity.xlsx";
        public const string UDSCombined40106ReportIdFileName = "UDSCombined40106PatsByPercentPoverty.xlsx";
        public const string UDSCombined40712ReportIdFileName = "UDSCombined40712PatsByAccountType.xlsx";
        public const string UDSCombined413ReportIdFileName = "UDSCombined413ManagedCareUtilization.xlsx";
        public const string UDSCombined41426ReportIdFileName = "UDSCombined41426PatsByAgWorkStatus.xlsx";
        public const string UDSCombined5PVReportIdFileName = "UDSCombined5PVStaffingAndUtilization.xlsx";
        public const string UDSCombined5PBPReportIdFileName = "UDSCombined5PBPStaffingAndUtilizationContinued.xlsx";
        public const string UDSCombined5MHReportIdFileName = "UDSCombined5MHMentalHealthServiceDetail.xlsx";
        public const string UDSCombined5SUDReportIdFileName = "UDSCombined5SUDSubstanceUseDisorderDetail.xlsx";
        public const string UDSCombined6ADXReportIdFileName = "UDSCombined6ADXPatsAndVisitsByDxCategory.xlsx";
        public const string UDSCombined6ACPTReportIdFileName = "UDSCombined6ACPTPatsAndVisitsByCPTCategory.xlsx";
        /// <summary>
        /// The first of the seventeen workbook names used by entries under the Table 6B heading.
        /// </summary>
        public const string UDSCombined6BRefReportIdFileName = "UDSCombined6BRefPrenatalCareProvidedByReferralOnly.xlsx";
        public const string UDSCombined6BAAgeReportIdFileName = "UDSCombined6BAAgePatientsByPrenatalVisitsByAge.xlsx";
        public const string UDSCombined6BATrimReportIdFileName = "UDSCombined6BATrimPatientsByPrenatalVisitsByTrimester.xlsx";
        public const string UDSCombined6BC117ReportIdFileName = "UDSCombined6BC117PatientsByChildhoodImmunizationsCMS117.xlsx";
        public const string UDSCombined6BD125ReportIdFileName = "UDSCombined6BD125PatientsByBreastCancerScreeningCMS125.xlsx";
        public const string UDSCombined6BD124ReportIdFileName = "UDSCombined6BD124PatientsByCervicalCancerScreeningCMS124.xlsx";
        public const string UDSCombined6BE155ReportIdFileName = "UDSCombined6BE155PatientsByBMIChildCMS155.xlsx";
        public const string UDSCombined6BF069ReportIdFileName = "UDSCombined6BE155PatientsByBMIAdultCMS069.xlsx";
        public const string UDSCombined6BG138ReportIdFileName = "UDSCombined6BG138PatientsByTobaccoCombinedCMS138.xlsx";
        public const string UDSCombined6BH347ReportIdFileName = "UDSCombined6BH347PatientsByCADCMS347.xlsx";
        public const string UDSCombined6BI164ReportIdFileName = "UDSCombined6BI164PatientsByIVDCMS164.xlsx";
        public const string UDSCombined6BJ130ReportIdFileName = "UDSCombined6BJ130PatientsByColorectalCancerScreeningCMS130.xlsx";
        /// <summary>
        /// Used by the 6KHIV entry, one of the Table 6B entries despite the missing B in its name.
        /// </summary>
        public const string UDSCombined6KHIVReportIdFileName = "UDSCombined6KHIVHIVLinkagetoCare.xlsx";
        public const string UDSCombined6BK349ReportIdFileName = "UDSCombined6BK349HIVScreeningCMS349.xlsx";
        public const string UDSCombined6BL159ReportIdFileName = "UDSCombined6BL159DepressionRemissionAt12MonthsCMS159.xlsx";
        public const string UDSCombined6BL002ReportIdFileName = "UDSCombined6BL002PatientsByDepressionScreeningCMS002.xlsx";
        public const string UDSCombined6BMDenSealReportIdFileName = "UDSCombined6BMDenSeal.xlsx";
        public const string UDSCombined7HIVReportIdFileName = "UDSCombined7HIVPregnantPatientsWithHIV.xlsx";
        public const string UDSCombined7ADelBwReportIdFileName = "UDSCombined7ADelBwDeliveriesAndBirthWeightByRaceAndEthnicity.xlsx";
        public const string UDSCombined7B165ReportIdFileName = "UDSCombined7B165PatientsByHypertensionCMS165.xlsx";
        public const string UDSCombined7C122ReportIdFileName = "UDSCombined7C122HbA1cPoorControlCMS122.xlsx";
        public const string UDSCombined8AFinCstReportIdFileName = "UDSCombined8AFinCstFinancial Costs.xlsx";
        public const string UDSCombined9DReportIdFileName = "UDSCombined9DPatientServiceRevenue.xlsx";
        public const string UDSCombined9EReportIdFileName = "UDSCombined9EOtherRevenues.xlsx";
        #endregion

        #region
        /// <summary>
        /// A second set of GUID strings, passed as the sixth constructor argument, right after the
        /// display order. They are separate constants from the report ids. Both are plain string
        /// constants in their positions, so swapping the two in an entry still compiles and would
        /// only show up at run time.
        /// </summary>
        public const string UDSCombinedGPReportRdlId = "A4733932-0BB1-4765-AE67-F5F0A1591433";
        public const string UDSCombined3AAGReportRdlId = "D1148348-FAE4-4151-97EF-C432EA4FAD3E";
        public const string UDSCombined3BREReportRdlId = "E892E883-EF08-4B68-AF1A-1FE2BC356032";
        public const string UDSCombined3BLReportRdlId = "7B84EFCF-71FD-4A13-A3D8-D6D4989B4ABB";
        public const string UDSCombined3BSOReportRdlId = "E82BCB79-C3CF-40A5-A9B4-E1176BD0F7E6";
        public const string UDSCombined3BGIReportRdlId = "A2EC5CAF-51F8-4EAD-B364-0082651EF51E";
        /// <summary>
        /// This and the next three RDL ids belong to the Table 4 entries, in the same order as
        /// their report ids and display positions.
        /// </summary>
        public const string UDSCombined40106ReportRdlId = "754086D3-09BE-4A16-A5D3-0C776D25ED32";
        public const string UDSCombined40712ReportRdlId = "B69696BC-CA7A-4A1A-B243-72D1D5338D01";
        public const string UDSCombined413ReportRdlId = "8B5C83C8-6732-4B59-8319-2DF7120C5A9A";
        public const string UDSCombined41426ReportRdlId = "67104DCC-1872-4656-9CBD-7DC96F11D19E";
        public const string UDSCombined5PVReportRdlId = "B5415C7A-30D0-49DC-A4F5-A41EBE15B3DD";
        public const string UDSCombined5PBPReportRdlId = "E6FB4DB3-9189-4CF7-9CAD-196AC8D2366F";
        public const string UDSCombined5MHReportRdlId = "3C76CA31-4B69-4AA0-B170-127954AC784C";
        public const string UDSCombined5SUDReportRdlId = "A2FC34DC-54B5-42B4-960D-D968EC2DD05D";
        /// <summary>
        /// This RDL id and the next belong to 6ADX and 6ACPT, the two entries under the Table 6A
        /// heading.
        /// </summary>
        public const string UDSCombined6ADXReportRdlId = "D973232A-1448-4462-842B-854038C516D6";
        public const string UDSCombined6ACPTReportRdlId = "6BDD21BC-20BF-47DB-BD14-0A982405F4C5";
        public const string UDSCombined6BRefReportRdlId = "27F9DB3E-CDA8-4C20-8EB4-34A848274AD5";
        public const string UDSCombined6BAAgeReportRdlId = "3B10EA21-2EA4-4384-8520-4F7CF7E8C246";
        public const string UDSCombined6BATrimReportRdlId = "65F067BB-9858-4ABD-AB08-D0EACD4DF952";
        public const string UDSCombined6BC117ReportRdlId = "E8524D42-0F77-437E-9935-89FA078D2DC0";
        public const string UDSCombined6BD125ReportRdlId = "45145A5A-6F5C-4EDF-860C-D2D892EA6F6D";
        public const string UDSCombined6BD124ReportRdlId = "4981B2C9-99EB-4B40-BD73-6E4E6E899A90";
        public const string UDSCombined6BE155ReportRdlId = "360D6AD6-6055-4C0B-AA93-5F7058DBE114";
        public const string UDSCombined6BF069ReportRdlId = "6E22D154-BF0D-48E1-87A3-DB6DD80FF46D";
        public const string UDSCombined6BG138ReportRdlId = "255FF0F4-C6B5-4771-9916-253930D84ED0";
        public const string UDSCombined6BH347ReportRdlId = "4F99DBCC-4CD3-4807-BA0F-17AEB5A24321";
        public const string UDSCombined6BI164ReportRdlId = "9DC23DD8-32C4-441F-82F0-A0178A1F0D79";
        public const string UDSCombined6BJ130ReportRdlId = "25BE4982-5653-4059-83CF-7CBDF11D54CE";
        public const string UDSCombined6KHIVReportRdlId = "AFD3B490-9300-48DB-9DE0-7345A387F650";
        public const string UDSCombined6BK349ReportRdlId = "E6482B5F-F80B-4A07-BFA9-5349B4A1C1D4";
        public const string UDSCombined6BL159ReportRdlId = "BF352B0D-0F52-49FB-99F7-B5E6EB1C840A";
        public const string UDSCombined6BL002ReportRdlId = "260F3125-79ED-4320-AE2C-171FC5582F8B";
        public const string UDSCombined6BMDenSealReportRdlId = "FACFB163-133C-4E07-BE0A-1D1795AB5481";
        public const string UDSCombined7HIVReportRdlId = "107F78D1-D5C9-4A2C-98D7-EA14B89E89AE";
        public const string UDSCombined7ADelBwReportRdlId = "88CAD468-543D-4CEF-A43E-3D59D9E2543D";
        public const string UDSCombined7B165ReportRdlId = "B8E2639E-6E59-4AB6-BE8E-751342BF36AE";
        public const string UDSCombined7C122ReportRdlId = "338075E9-A34C-48C8-A41D-698422940170";
        public const string UDSCombined8AFinCstReportRdlId = "E61D0DC4-3251-4C2A-93C8-60A725152A9D";
        public const string UDSCombined9DReportRdlId = "46D8D8E8-09FE-4B72-A4A4-FBE07C35FBAD";
        public const string UDSCombined9EReportRdlId = "011567B8-E763-45A5-BB27-955192828966";
        #endregion

        /// <summary>
        /// Maps each report type to its definition. Each entry passes eight arguments in one fixed
        /// order: report id, the same type as its key, instance, heading, display order, RDL id,
        /// file name and timeout. Keeping the key and the second argument equal is left to whoever
        /// edits the list. The collection initializer calls Add, which throws ArgumentException on
        /// a repeated key, and that exception surfaces as a TypeInitializationException when the
        /// class is first used. Because the field is readonly, the field cannot be reassigned, but
        /// the dictionary it holds can still be changed.
        /// </summary>
        public static readonly Dictionary<CombinedUdsReportTypeEnums, CombinedUdsReportDefinition> ReportDefinitions =
            new Dictionary<CombinedUdsReportTypeEnums, CombinedUdsReportDefinition>
        {
                { CombinedUdsReportTypeEnums.UdsCombinedGPId, new CombinedUdsReportDefinition(UDSCombinedGPReportId, CombinedUdsReportTypeEnums.UdsCombinedGPId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTablePatientsByZipCode, ReportDisplayOrderEnums.UdsCombinedGPDisplayOrder, UDSCombinedGPReportRdlId, UdsCombinedGPReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined3AAGId, new CombinedUdsReportDefinition(UDSCombined3AAGReportId, CombinedUdsReportTypeEnums.UDSCombined3AAGId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable3APatientsByAgeAndSexAssignedAtBirth, ReportDisplayOrderEnums.UDSCombined3AAGDisplayOrder, UDSCombined3AAGReportRdlId, UdsCombined3AAGReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined3BREId, new CombinedUdsReportDefinition(UDSCombined3BREReportId, CombinedUdsReportTypeEnums.UDSCombined3BREId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable3BDemographicCharacteristics, ReportDisplayOrderEnums.UdsCombined3BREDisplayOrder, UDSCombined3BREReportRdlId, UdsCombined3BRReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },                
                { CombinedUdsReportTypeEnums.UDSCombined3BLId, new CombinedUdsReportDefinition(UDSCombined3BLReportId, CombinedUdsReportTypeEnums.UDSCombined3BLId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable3BDemographicCharacteristics, ReportDisplayOrderEnums.UdsCombined3BLDisplayOrder, UDSCombined3BLReportRdlId, UdsCombined3BLReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined3BSOId, new CombinedUdsReportDefinition(UDSCombined3BSOReportId, CombinedUdsReportTypeEnums.UDSCombined3BSOId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable3BDemographicCharacteristics, ReportDisplayOrderEnums.UdsCombined3BSODisplayOrder, UDSCombined3BSOReportRdlId, UdsCombined3BSOReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined3BGIId, new CombinedUdsReportDefinition(UDSCombined3BGIReportId, CombinedUdsReportTypeEnums.UDSCombined3BGIId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable3BDemographicCharacteristics, ReportDisplayOrderEnums.UdsCombined3BGIDisplayOrder, UDSCombined3BGIReportRdlId, UdsCombined3BGIReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined40106Id, new CombinedUdsReportDefinition(UDSCombined40106ReportId, CombinedUdsReportTypeEnums.UDSCombined40106Id, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable4SelectedPatientCharacteristics, ReportDisplayOrderEnums.UDSCombined40106DisplayOrder, UDSCombined40106ReportRdlId, UDSCombined40106ReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined40712Id, new CombinedUdsReportDefinition(UDSCombined40712ReportId, CombinedUdsReportTypeEnums.UDSCombined40712Id, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable4SelectedPatientCharacteristics, ReportDisplayOrderEnums.UDSCombined40712DisplayOrder, UDSCombined40712ReportRdlId, UDSCombined40712ReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined413Id, new CombinedUdsReportDefinition(UDSCombined413ReportId, CombinedUdsReportTypeEnums.UDSCombined413Id, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable4SelectedPatientCharacteristics, ReportDisplayOrderEnums.UDSCombined413DisplayOrder, UDSCombined413ReportRdlId, UDSCombined413ReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined41426Id, new CombinedUdsReportDefinition(UDSCombined41426ReportId, CombinedUdsReportTypeEnums.UDSCombined41426Id, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable4SelectedPatientCharacteristics, ReportDisplayOrderEnums.UDSCombined41426DisplayOrder, UDSCombined41426ReportRdlId, UDSCombined41426ReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined5PVId, new CombinedUdsReportDefinition(UDSCombined5PVReportId, CombinedUdsReportTypeEnums.UDSCombined5PVId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable5StaffingAndUtilization, ReportDisplayOrderEnums.UDSCombined5PVDisplayOrder, UDSCombined5PVReportRdlId, UDSCombined5PVReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined5PBPId, new CombinedUdsReportDefinition(UDSCombined5PBPReportId, CombinedUdsReportTypeEnums.UDSCombined5PBPId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable5StaffingAndUtilization, ReportDisplayOrderEnums.UDSCombined5PBPDisplayOrder, UDSCombined5PBPReportRdlId, UDSCombined5PBPReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined5MHId, new CombinedUdsReportDefinition(UDSCombined5MHReportId, CombinedUdsReportTypeEnums.UDSCombined5MHId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable5StaffingAndUtilization, ReportDisplayOrderEnums.UDSCombined5MHDisplayOrder, UDSCombined5MHReportRdlId, UDSCombined5MHReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined5SUDId, new CombinedUdsReportDefinition(UDSCombined5SUDReportId, CombinedUdsReportTypeEnums.UDSCombined5SUDId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable5StaffingAndUtilization, ReportDisplayOrderEnums.UDSCombined5SUDDisplayOrder, UDSCombined5SUDReportRdlId, UDSCombined5SUDReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined6ADXId, new CombinedUdsReportDefinition(UDSCombined6ADXReportId, CombinedUdsReportTypeEnums.UDSCombined6ADXId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable6ASelectedDiagnosesAndServicesRendered, ReportDisplayOrderEnums.UDSCombined6ADXDisplayOrder, UDSCombined6ADXReportRdlId, UDSCombined6ADXReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined6ACPTId, new CombinedUdsReportDefinition(UDSCombined6ACPTReportId, CombinedUdsReportTypeEnums.UDSCombined6ACPTId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable6ASelectedDiagnosesAndServicesRendered, ReportDisplayOrderEnums.UDSCombined6ACPTDisplayOrder, UDSCombined6ACPTReportRdlId, UDSCombined6ACPTReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined6BRefId, new CombinedUdsReportDefinition(UDSCombined6BRefReportId, CombinedUdsReportTypeEnums.UDSCombined6BRefId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable6BQualityOfCareMeasures, ReportDisplayOrderEnums.UDSCombined6BRefDisplayOrder, UDSCombined6BRefReportRdlId, UDSCombined6BRefReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined6BAAgeId, new CombinedUdsReportDefinition(UDSCombined6BAAgeReportId, CombinedUdsReportTypeEnums.UDSCombined6BAAgeId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable6BQualityOfCareMeasures, ReportDisplayOrderEnums.UDSCombined6BAAgeDisplayOrder, UDSCombined6BAAgeReportRdlId, UDSCombined6BAAgeReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined6BATrimId, new CombinedUdsReportDefinition(UDSCombined6BATrimReportId, CombinedUdsReportTypeEnums.UDSCombined6BATrimId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable6BQualityOfCareMeasures, ReportDisplayOrderEnums.UDSCombined6BATrimDisplayOrder, UDSCombined6BATrimReportRdlId, UDSCombined6BATrimReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined6BC117Id, new CombinedUdsReportDefinition(UDSCombined6BC117ReportId, CombinedUdsReportTypeEnums.UDSCombined6BC117Id, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable6BQualityOfCareMeasures, ReportDisplayOrderEnums.UDSCombined6BC117DisplayOrder, UDSCombined6BC117ReportRdlId, UDSCombined6BC117ReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined6BD125Id, new CombinedUdsReportDefinition(UDSCombined6BD125ReportId, CombinedUdsReportTypeEnums.UDSCombined6BD125Id, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable6BQualityOfCareMeasures, ReportDisplayOrderEnums.UDSCombined6BD125DisplayOrder, UDSCombined6BD125ReportRdlId, UDSCombined6BD125ReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined6BD124Id, new CombinedUdsReportDefinition(UDSCombined6BD124ReportId, CombinedUdsReportTypeEnums.UDSCombined6BD124Id, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable6BQualityOfCareMeasures, ReportDisplayOrderEnums.UDSCombined6BD124DisplayOrder, UDSCombined6BD124ReportRdlId, UDSCombined6BD124ReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined6BE155Id, new CombinedUdsReportDefinition(UDSCombined6BE155ReportId, CombinedUdsReportTypeEnums.UDSCombined6BE155Id, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable6BQualityOfCareMeasures, ReportDisplayOrderEnums.UDSCombined6BE155DisplayOrder, UDSCombined6BE155ReportRdlId, UDSCombined6BE155ReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined6BF069Id, new CombinedUdsReportDefinition(UDSCombined6BF069ReportId, CombinedUdsReportTypeEnums.UDSCombined6BF069Id, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable6BQualityOfCareMeasures, ReportDisplayOrderEnums.UDSCombined6BF069DisplayOrder, UDSCombined6BF069ReportRdlId, UDSCombined6BF069ReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined6BG138Id, new CombinedUdsReportDefinition(UDSCombined6BG138ReportId, CombinedUdsReportTypeEnums.UDSCombined6BG138Id, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable6BQualityOfCareMeasures, ReportDisplayOrderEnums.UDSCombined6BG138DisplayOrder, UDSCombined6BG138ReportRdlId, UDSCombined6BG138ReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined6BH347Id, new CombinedUdsReportDefinition(UDSCombined6BH347ReportId, CombinedUdsReportTypeEnums.UDSCombined6BH347Id, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable6BQualityOfCareMeasures, ReportDisplayOrderEnums.UDSCombined6BH347DisplayOrder, UDSCombined6BH347ReportRdlId, UDSCombined6BH347ReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined6BI164Id, new CombinedUdsReportDefinition(UDSCombined6BI164ReportId, CombinedUdsReportTypeEnums.UDSCombined6BI164Id, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable6BQualityOfCareMeasures, ReportDisplayOrderEnums.UDSCombined6BI164DisplayOrder, UDSCombined6BI164ReportRdlId, UDSCombined6BI164ReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined6BJ130Id, new CombinedUdsReportDefinition(UDSCombined6BJ130ReportId, CombinedUdsReportTypeEnums.UDSCombined6BJ130Id, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable6BQualityOfCareMeasures, ReportDisplayOrderEnums.UDSCombined6BJ130DisplayOrder, UDSCombined6BJ130ReportRdlId, UDSCombined6BJ130ReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },                
                { CombinedUdsReportTypeEnums.UDSCombined6KHIVId, new CombinedUdsReportDefinition(UDSCombined6KHIVReportId, CombinedUdsReportTypeEnums.UDSCombined6KHIVId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable6BQualityOfCareMeasures, ReportDisplayOrderEnums.UDSCombined6KHIVDisplayOrder, UDSCombined6KHIVReportRdlId, UDSCombined6KHIVReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined6BK349Id, new CombinedUdsReportDefinition(UDSCombined6BK349ReportId, CombinedUdsReportTypeEnums.UDSCombined6BK349Id, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable6BQualityOfCareMeasures, ReportDisplayOrderEnums.UDSCombined6BK349DisplayOrder, UDSCombined6BK349ReportRdlId, UDSCombined6BK349ReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined6BL159Id, new CombinedUdsReportDefinition(UDSCombined6BL159ReportId, CombinedUdsReportTypeEnums.UDSCombined6BL159Id, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable6BQualityOfCareMeasures, ReportDisplayOrderEnums.UDSCombined6BL159DisplayOrder, UDSCombined6BL159ReportRdlId, UDSCombined6BL159ReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined6BL002Id, new CombinedUdsReportDefinition(UDSCombined6BL002ReportId, CombinedUdsReportTypeEnums.UDSCombined6BL002Id, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable6BQualityOfCareMeasures, ReportDisplayOrderEnums.UDSCombined6BL002DisplayOrder, UDSCombined6BL002ReportRdlId, UDSCombined6BL002ReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined6BMDenSealId, new CombinedUdsReportDefinition(UDSCombined6BMDenSealReportId, CombinedUdsReportTypeEnums.UDSCombined6BMDenSealId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable6BQualityOfCareMeasures, ReportDisplayOrderEnums.UDSCombined6BMDenSealDisplayOrder, UDSCombined6BMDenSealReportRdlId, UDSCombined6BMDenSealReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined7HIVId, new CombinedUdsReportDefinition(UDSCombined7HIVReportId, CombinedUdsReportTypeEnums.UDSCombined7HIVId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable7HealthOutcomesAndDisparities, ReportDisplayOrderEnums.UDSCombined7HIVDisplayOrder, UDSCombined7HIVReportRdlId, UDSCombined7HIVReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined7ADelBwId, new CombinedUdsReportDefinition(UDSCombined7ADelBwReportId, CombinedUdsReportTypeEnums.UDSCombined7ADelBwId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable7HealthOutcomesAndDisparities, ReportDisplayOrderEnums.UDSCombined7ADelBwDisplayOrder, UDSCombined7ADelBwReportRdlId, UDSCombined7ADelBwReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined7B165Id, new CombinedUdsReportDefinition(UDSCombined7B165ReportId, CombinedUdsReportTypeEnums.UDSCombined7B165Id, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable7HealthOutcomesAndDisparities, ReportDisplayOrderEnums.UDSCombined7B165DisplayOrder, UDSCombined7B165ReportRdlId, UDSCombined7B165ReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined7C122Id, new CombinedUdsReportDefinition(UDSCombined7C122ReportId, CombinedUdsReportTypeEnums.UDSCombined7C122Id, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable7HealthOutcomesAndDisparities, ReportDisplayOrderEnums.UDSCombined7C122DisplayOrder, UDSCombined7C122ReportRdlId, UDSCombined7C122ReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined8AFinCstId, new CombinedUdsReportDefinition(UDSCombined8AFinCstReportId, CombinedUdsReportTypeEnums.UDSCombined8AFinCstId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable8AFinancialCosts, ReportDisplayOrderEnums.UDSCombined8AFinCstDisplayOrder, UDSCombined8AFinCstReportRdlId, UDSCombined8AFinCstReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined9DId, new CombinedUdsReportDefinition(UDSCombined9DReportId, CombinedUdsReportTypeEnums.UDSCombined9DId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable9DPatientServiceRevenue, ReportDisplayOrderEnums.UDSCombined9DDisplayOrder, UDSCombined9DReportRdlId, UDSCombined9DReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
                { CombinedUdsReportTypeEnums.UDSCombined9EId, new CombinedUdsReportDefinition(UDSCombined9EReportId, CombinedUdsReportTypeEnums.UDSCombined9EId, CombinedUdsReportInstanceEnums.UDSCombinedDefaultReportInstance, ReportTable9EOtherRevenue, ReportDisplayOrderEnums.UDSCombined9EDisplayOrder, UDSCombined9EReportRdlId, UDSCombined9EReportIdFileName, DefaultReportQueryDefaultTimeoutSeconds) },
        }
            .OrderBy(x => x.Value.DisplayOrder)
            .ToDictionary(x => x.Key, x => x.Value);

        /// <summary>
        /// A literal 40, matching the 40 entries in ReportDefinitions and the 40 members of
        /// ReportDisplayOrderEnums as written. It is not computed from either, so adding or
        /// removing a report means updating it too. As a const, its value is copied at compile time
        /// into any assembly that reads it, so those assemblies see a new value only after they are
        /// rebuilt.
        /// </summary>
        public const int UsbCombinedReportCount = 40;
    }
}
