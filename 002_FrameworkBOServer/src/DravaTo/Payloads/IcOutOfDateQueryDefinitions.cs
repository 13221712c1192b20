/*
 * Builds the SQL text that selects rows still waiting to be sent for a named payload, capped by a
 * send limit taken from product parameters. A static table, built once, maps each payload name to
 * a view name, or for one entry to a column list with FROM and GROUP BY already written. The query
 * methods look the name up, fetch the limit and format a SELECT TOP statement. The same parameter
 * cache also supplies a query timeout in seconds. A name missing from the table raises
 * DeveloperException.
 */
using System.Collections.Generic;
using FrameworkBO.Server.Caching;
using FrameworkBO.Server.Interfaces.Caching;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using cyviRix.Framework.Exceptions;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    /// <summary>
    /// The only instance state is the parameter cache. The name-to-view table is static and shared
    /// by every instance.
    /// </summary>
    public class IcOutOfDateQueryDefinitions : IIcOutOfDateQueryDefinitions
    {

        /// <summary>
        /// Source of both the send limit and the timeout. Each is read from the cache on every call
        /// rather than kept in a field here.
        /// </summary>
        private readonly IProductParameterCache _productParameterCache;

        /// <summary>
        /// Records which of the three source groups an entry was declared in. None is the zero
        /// default, and no entry in the table sets it.
        /// </summary>
        private enum PayloadType
        {
            None = 0,
            BootstrapClinicalData,
            BootstrapReferenceData,
            BillPay,
        }

        /// <summary>
        /// One table entry. View is normally a view name placed after "from", but for the group-by
        /// builder it is the whole text that follows "select Top N ".
        /// </summary>
        private class PayloadViewData
        {
            public string View { get; set; }
            public PayloadType PayloadType { get; set; }
        }

        /// <summary>
        /// Stores the cache without checks. Both getters and all three query builders go through
        /// it.
        /// </summary>
        public IcOutOfDateQueryDefinitions(IProductParameterCache productParameterCache)
        {
            _productParameterCache = productParameterCache;
        }

        /// <summary>
        /// The maximum number of rows one out-of-date query may return. Every query builder in this
        /// class calls this for its TOP value.
        /// </summary>
        public int GetMaxPayloadSendLimit()
        {
            // The key is looked up together with the IcDefaultProductParameterValues.Values table.
            // The integer goes straight into TOP, so 500 gives "select Top 500 ..." and 0 gives a
            // query that returns no rows.
            var limit = _productParameterCache.GetIntValue("DravaTo.Payloads.MaxSendLimit", IcDefaultProductParameterValues.Values);
            return limit;
        }

        /// <summary>
        /// No query builder in this class uses this value. It only exposes the timeout parameter as
        /// an integer number of seconds, read with the same default table as the send limit.
        /// </summary>
        public int GetQueryTimeoutInSeconds()
        {
            var timeout = _productParameterCache.GetIntValue("DravaTo.Payloads.QueryTimeoutInSeconds", IcDefaultProductParameterValues.Values);
            return timeout;
        }

        /// <summary>
        /// Looks up the payload name and wraps its view in a capped SELECT *. Example: with a limit
        /// of 500, "SaveAppointment" gives "select Top 500 * from
        /// IcTransmitted_Appointment_OutOfDate_View". Only entries whose View is a plain view name
        /// fit here. SaveVitalSignsByType holds a column list and is meant for
        /// GetOutOfDateQueryFromViewGroupBy.
        /// </summary>
        public string GetOutOfDateQuery(string payloadName)
        {

            // The match is exact and case-sensitive because the dictionary uses the default string
            // comparer, so "saveappointment" would throw. A null payloadName makes TryGetValue
            // throw ArgumentNullException before this check is reached.
            if (!SavePayLoadViewNames.TryGetValue(payloadName, out var viewData))
            {
                // Both table-based builders throw this same text, including the GetOutOfDateQuery
                // prefix, so the message alone does not tell which builder failed.
                throw new DeveloperException($"GetOutOfDateQuery View for {payloadName} not Found");
            }

            // The limit is fetched only after a successful lookup, so an unknown name throws
            // without touching the parameter cache.
            var limit = GetMaxPayloadSendLimit();
            return $@"select Top {limit} * from {viewData.View}";
        }

        /// <summary>
        /// Skips the table and places the caller's view name into the SQL text unchanged, so any
        /// view can be queried with the same row cap. There is no lookup and no DeveloperException
        /// on this path.
        /// </summary>
        public string GetOutOfDateQueryForView(string viewName)
        {
            // Uses the same limit source as the table-based builders, so all three cap rows
            // identically.
            var limit = GetMaxPayloadSendLimit();
            return $@"select Top {limit} * from {viewName}";
        }

        /// <summary>
        /// Builds "select Top N" followed directly by the entry's View text, for entries that carry
        /// their own columns, FROM and GROUP BY. With a limit of 500, "SaveVitalSignsByType" gives
        /// a query starting "select Top 500 VendorVitalSignsId," and ending with a GROUP BY over
        /// the same eight columns. Rows that repeat in the view therefore come back once.
        /// </summary>
        public string GetOutOfDateQueryFromViewGroupBy(string payloadName)
        {

            // Same lookup, case-sensitive match and failure as GetOutOfDateQuery.
            if (!SavePayLoadViewNames.TryGetValue(payloadName, out var viewData))
            {
                throw new DeveloperException($"GetOutOfDateQuery View for {payloadName} not Found");
            }

            var limit = GetMaxPayloadSendLimit();
            // A space follows the limit, so the View value needs no leading whitespace. A plain
            // view name here would have no column list and give invalid SQL, so
            // this method only suits column-list entries.
            return $@"select Top {limit} {viewData.View}";
        }

        /// <summary>
        /// Built once during type initialization and only read afterwards. A duplicate key in
        /// Create makes that initialization fail, so the first use of the class throws
        /// TypeInitializationException.
        /// </summary>
        private static readonly Dictionary<string, PayloadViewData> SavePayLoadViewNames = Create();

        /// <summary>
        /// Builds three groups separately, each tagged with its own PayloadType, then copies them
        /// into one dictionary keyed by payload name. Both table-based query builders search the
        /// result, and a name in no group counts as unknown.
        /// </summary>
        private static Dictionary<string, PayloadViewData> Create()
        {
            // Clinical entries, all tagged BootstrapClinicalData, and apart from
            // SaveVitalSignsByType each View is a view name used after "from".
            // SaveVitalSignsByType instead holds a column list, a FROM clause and a GROUP BY
            // repeating the same columns, written to follow "select Top N " directly. Its verbatim
            // string keeps line breaks and indentation, which SQL reads as whitespace.
            var clinicalPayloadViewNames = new Dictionary<string, PayloadViewData>
            {
                {
                    "SaveAppointment",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Appointment_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveAllergy",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Allergy_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveAllergyNoKnown",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Allergy_NoKnown_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveAssessment",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Visit_Patient_Instruction_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveCarePlan",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_CarePlan_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveCognitiveStatus",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Cognitive_Status_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveDocumentMetaData",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_AttachmentMetaData_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveEncounter",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Visit_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveEncounterCareTeamMember",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Visit_Provider_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveEncounterDiagnoses",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Visit_Diagnosis_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveEncounterInstructionsClinical",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Visit_Comment_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveEncounterProcedures",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Visit_Procedures_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveEncounterReason",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Visit_Reason_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveEncounterReferralReason",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Visit_PatientReferral_Reason_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData

                    }
                },
                {
                    "SaveFamilyHistory",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Patient_FamilyHistory_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveFunctionalStatus",
                    new PayloadViewData
                    {
                        PayloadType = PayloadType.BootstrapClinicalData,
                        View = "IcTransmitted_Functional_Status_OutOfDate_View"
                    }
                },
                {
                    "SaveGoal",
                    new PayloadViewData
                    {
                        PayloadType = PayloadType.BootstrapClinicalData,
                        View = "IcTransmitted_Goal_OutOfDate_View"
                    }
                },
                {
                    "SaveHealthConcern",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_HealthConcern_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveImagingResult",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Attachment_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveImmunization",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_ImmunizationHistory_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveInsurancePolicy",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_PersonInsurancePlan_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveLab",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_ObservationValue_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveLabOrderComplete",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_ObservationOrder_Approved_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveLabOrderPending",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_ObservationOrder_Pending_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveLabOrderScheduled",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_ObservationOrder_Scheduled_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SavlanleRialHistory",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Patient_MedicalHistory_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SavlanleRiation",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Medication_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SavlanleRiationNoKnown",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Medication_No_Known_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SavePathologyResult",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_PathologyResult_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SavePlanOfTreatment",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_VisitPlanDiagnosis_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveProblem",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Problem_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveProblemNoKnown",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Problem_NoKnown_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveStatementMetaData",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Statement_MetaData_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveSocialHistory",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Patient_SocialHistory_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveUniqueDeviceIdentifier",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_PatientMedicalDeviceHistory_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                },
                {
                    "SaveVitalSignsByType",
                    new PayloadViewData
                    {
                        View = @"VendorVitalSignsId,
                                PatientFirstName,
                                PatientLastName,
                                PatientExternalId,
                                VendorPersonId,
                                VendorEncounterId,
                                ReportedDate,
                                VendorModifyDate
                           FROM IcTransmitted_Observation_Order_Vital_Item_OutOfDate_View
                           GROUP BY VendorVitalSignsId,
                                PatientFirstName,
                                PatientLastName,
                                PatientExternalId,
                                VendorPersonId,
                                VendorEncounterId,
                                ReportedDate,
                                VendorModifyDate",
                        PayloadType = PayloadType.BootstrapClinicalData
                    }
                }
            };

            // Reference-data entries, all tagged BootstrapReferenceData, each with a plain view
            // name. SavePerson reads a view whose name ends in _LimitPatients rather than
            // _OutOfDate_View, but its query is built the same way as the others.
            var referenceDataPayloadNames = new Dictionary<string, PayloadViewData>
            {
                {
                    "DeletePerson",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Patient_Delete_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapReferenceData
                    }
                },
                {
                    "SaveAppointmentReason",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_ListAppointmentType_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapReferenceData
                    }
                },
                {
                    "SaveAppointmentResource",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_ListCalendar_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapReferenceData
                    }
                },
                {
                    "SaveAppointmentStatus",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_AppointmentStatus_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapReferenceData
                    }
                },
                {
                    "SaveContactPreference",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Patient_NotificationMethod_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapReferenceData
                    }
                },
                {
                    "SaveDocumentType",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_ListAttachmentType_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapReferenceData
                    }
                },
                {
                    "SaveEthnicity",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_ListEthnicity_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapReferenceData
                    }
                },
                {
                    "SaveLaboratory",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_ListLaboratory_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapReferenceData
                    }
                },
                {
                    "SaveLocation",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_ListServiceSite_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapReferenceData
                    }
                },
                {
                    "SavePatientCommunicationGlobalOptOut",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Patient_CommunicationGlobalOptOut_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapReferenceData
                    }
                },
                {
                    "SavePayer",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_InsurancePlan_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapReferenceData
                    }
                },
                {
                    "SavePerson",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Patient_OutOfDate_View_LimitPatients",
                        PayloadType =PayloadType.BootstrapReferenceData
                    }
                },
                {
                    "SavePractice",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_PracticeSettings_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapReferenceData
                    }
                },
                {
                    "SavePracticePerson",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Patient_PracticeSettings_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapReferenceData
                    }
                },
                {
                    "SavePracticeProvider",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Provider_PracticeSettings_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapReferenceData
                    }
                },
                {
                    "SaveProvider",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Provider_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapReferenceData
                    }
                },
                {
                    "SaveProviderLocation",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Provider_ListServiceSite_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapReferenceData
                    }
                },
                {
                    "SaveRace",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_ListRace_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapReferenceData
                    }
                },
                {
                    "SaveUser",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_UserPRM_OutOfDate_View",
                        PayloadType = PayloadType.BootstrapReferenceData
                    }
                },
            };

            // Bill-pay entries, all tagged BillPay. Delete payloads such as
            // DeletePatientBillingBalance are looked up and queried exactly like Save payloads,
            // since only the name selects the view.
            var billPayPayloadNames = new Dictionary<string, PayloadViewData>
            {
                {
                    "DeletePatientBillingBalance",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Delete_Patient_BillingBalance_OutOfDate_View",
                        PayloadType = PayloadType.BillPay
                    }
                },
                {
                    "SaveAppointmentPaymentDue",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_SaveAppointmentPaymentDue_OutOfDate_View",
                        PayloadType = PayloadType.BillPay
                    }
                },
                {
                    "SavePatientPaymentAccountNumber",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Patient_AccountNumber_OutOfDate_View",
                        PayloadType = PayloadType.BillPay
                    }
                },
                {
                    "SavePatientBillingBalance",
                    new PayloadViewData
                    {
                        View = "IcTransmitted_Patient_BillingBalance_OutOfDate_View",
                        PayloadType = PayloadType.BillPay
                    }
                }
            };
            
            // Add throws ArgumentException on a repeated key rather than overwriting. Each payload
            // name must therefore be unique across all three groups, not only within its own.
            var halfFullPayloadNames = new Dictionary<string, PayloadViewData>();
            // Groups are copied in a fixed order: clinical, then reference data, then bill pay.
            // The order only decides which group's Add reports a clash.
            foreach (var pair in clinicalPayloadViewNames)
            {
                halfFullPayloadNames.Add(pair.Key, pair.Value);
            }

            // A reference-data name equal to a clinical one throws here.
            foreach (var pair in referenceDataPayloadNames)
            {
                halfFullPayloadNames.Add(pair.Key, pair.Value);
            }

            // Each bill-pay name is checked against both earlier groups.
            foreach (var pair in billPayPayloadNames)
            {
                halfFullPayloadNames.Add(pair.Key, pair.Value);
            }

            // Only this merged dictionary survives in the static field, holding the same
            // PayloadViewData instances created above. The three group dictionaries go out of
            // scope.
            return halfFullPayloadNames;
        }
    }
}
