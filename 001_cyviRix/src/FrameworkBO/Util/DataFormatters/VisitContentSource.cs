/*
 * Writes XML about one visit for a document generator and finds visit uids for a patient or an
 * appointment. Both Load overloads record the field parameters, keep an existing object context in
 * preference to the one passed in, and call LoadData; only when it returns true do they build a
 * VisitFormatter on the current Prefix and writer and call FormatElements. The second overload
 * also calls InitializeOutput and wraps that output in a Visit element, which Save then returns
 * through TerminateOutput. Navigate parses space-delimited flags and values from a query string,
 * fetches matching visits and leaves out restricted ones.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using Neo.Core;
using cyviRix.FrameworkBO.Services.Plan;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Plan.Models;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters;

namespace FrameworkBO.Util.DataFormatters
{  
    public partial class VisitContentSource : ContentSourceBase
    {
        #region member variables
        private const string Not_Otherwise_Specified = "Not Otherwise Specified:";
        /// <summary>
        /// Navigate finds each flag with Contains, so a flag is only recognised when the query spec
        /// has a space on both sides of it.
        /// </summary>
        private const string eAndMQuery = " EAndMOnly ";
        private const string includePrivateQuery = " IncludePrivate ";
        private const string includeRefillQuery = " IncludeRefill ";
        private const string includeResultsQuery = " IncludeResults ";
        /// <summary>
        /// Tokens ending in '=' are followed by a value that Navigate reads from just after the '='
        /// up to the next space.
        /// </summary>
        private const string maxAllowedQuery = " MaxAllowed=";
        /// <summary>
        /// Unlike the other value tokens, DateRange is not read up to the next space; Navigate
        /// looks for a description= attribute after it and reads the text from there.
        /// </summary>
        private const string dateRangeQuery = " DateRange=";
        private const string currentProviderOnly = " CurrentProviderOnly ";
        private const string providerList = " Providers=";
        private const string currentRenderProviderOnly = " CurrentRenderProviderOnly ";
        private const string renderProviderList = " RenderProviders=";
        private const string clinicalNoteTypeList = " ClinicalNoteTypes=";
        /// <summary>
        /// Each DEFAULT_ name is paired with a DESIRED_ name holding the same words with spaces
        /// between them.
        /// </summary>
        private const string DEFAULT_VITAL_NAME_FOR_HEART_RATE = "SittingHeartRate";
        private const string DESIRED_VITAL_NAME_FOR_HEART_RATE = "Sitting Heart Rate";
        private const string DEFAULT_VITAL_NAME_FOR_BLOOD_PRESSURE = "BloodPressure";
        private const string DESIRED_VITAL_NAME_FOR_BLOOD_PRESSURE = "Blood Pressure";
        private const string DEFAULT_VITAL_NAME_FOR_BLOOD_PRESSURE2 = "BloodPressure2";
        private const string DESIRED_VITAL_NAME_FOR_BLOOD_PRESSURE2 = "Blood Pressure 2";
        private const string DEFAULT_VITAL_NAME_FOR_RESPIRATION_RATE = "RespirationRate";
        private const string DESIRED_VITAL_NAME_FOR_RESPIRATION_RATE = "Respiration Rate";
        private const string DEFAULT_VITAL_NAME_FOR_HEAD_CIR = "HeadCircumference";
        private const string DESIRED_VITAL_NAME_FOR_HEAD_CIR = "Head Circumference";
        private const string DEFAULT_VITAL_NAME_FOR_WAIST_MEASURE = "WaistMeasure";
        private const string DESIRED_VITAL_NAME_FOR_WAIST_MEASURE = "Waist Measure";

        /// <summary>
        /// Created once in the constructor and never reassigned.
        /// </summary>
        private readonly cyviRix.FrameworkBO.Interfaces.IPlanService planService;
        private Visit visit;
        private Patient patient;
        private IEntityObjectList<VisitCoSign> cosigners;
        private IEntityObjectList<VisitProcedureDiagnosis> vpDxes;
        private IEntityObjectList<ObservationOrder> orderList;
        private IEntityObjectList<ObservationOrder> associatedOrderList = null;

        /// <summary>
        /// Practice settings for current practice.
        /// </summary>
        private PracticeSettings practiceSettings;
        private IEntityObjectList<Provider> referrals;

        /// <summary>
        /// Desired fieldset for this run of the sinc GENERATOR
        /// </summary>
        private string fieldParameters;

        /// <summary>
        /// Cache field parameters for the duration of the generate.
        /// </summary>
        private string extendedFieldParameters;

        /// <summary>
        /// Used to order display of assessments based on window positions
        /// </summary>
        private IEntityObjectList<VisitAssessmentForm> assessments;

        /// <summary>
        /// used to support multiple appointments
        /// </summary>
        private IEntityObjectList<Appointment> appointments;

        /// <summary>
        /// Patient Medications.
        /// </summary>
        private IEntityObjectList<RelPatientMedication> medsNotThisVisit;

        /// <summary>
        /// Patient Medication List.
        /// </summary>
        private IEntityObjectList<RelPatientMedication> currentMeds;

        private DateTime activeDateNoMeds;

        /// <summary>
        /// Patient's service ordered history.
        /// </summary>
        private IEntityObjectList<ViewResultTracking> serviceOrderedHistoryList;

        /// <summary>
        /// Patient's service performed history.
        /// </summary>
        private IEntityObjectList<ViewResultTracking> servicePerformedHistoryList;

        /// <summary>
        /// Patient history list.
        /// </summary>
        private IEntityObjectList<PatientHistory> patientHistoryList;

        /// <summary>
        /// Rx Tracking List.
        /// </summary>
        private IEntityObjectList<ViewVisitMedication> rxTrackingList;

        /// <summary>
        /// Discontinued Medications
        /// </summary>
        private IEntityObjectList<MedicationSIG> medsDiscontinuedThisVisit;

        /// <summary>
        /// Custom Item definition list. These are the custom items this user has defined.
        /// </summary>
        private IEntityObjectList<RelObservationCustomUser> customDefinitions;

        private IEntityObjectList<PatientProviderRelationship> relations;

        /// <summary>
        /// List of all diagnoses displayed in CP
        /// </summary>
        private List<VisitPlanDiagnosisListItem> visitPlanDXs;

        /// <summary>
        /// Flag to indicate list of all diagnoses has been populated.
        /// </summary>
        private bool visitPlanDXpopulated;

        /// <summary>
        /// Built afresh in each Load from the Prefix and writer current at that moment, so it
        /// writes to the same writer as this instance.
        /// </summary>
        private FrameworkBO.Util.DataFormatters.ContentSourceFormatters.VisitFormatter _visitFormatter;

        private string requestedFields = "";
        private string[] stripTests = new string[] { "The symptom ", "It ", "The " };
        private string[] returnUnits = new string[] { "days", "weeks", "months", "years" };
        private string[] exerciseStyle = new string[] { "recommended", "restricted to" };
        private string[] exerciseRecommendation = new string[] { "light", "moderate", "aerobic", "isometric" };
        private bool removeDeletedText = true;
        private Guid calledWithProviderUid = Guid.Empty;
        private PETreeNode root = new PETreeNode();
        private Dictionary<Guid, int> offsets = new Dictionary<Guid, int>();
        private string[] defaultTitles = new string[] { "Collected", "Weight", "Height", "BMI", "Temp", "RR", "HR", "BP" };
        private Dictionary<Guid, string> standaloneVitals = new Dictionary<Guid, string>();
        #endregion member variables



        /// <summary>
        /// Constructor. 
        /// </summary>
        public VisitContentSource()
        {
            // Each instance gets its own PlanService.
            planService = new cyviRix.FrameworkBO.Services.Plan.PlanService();
        }
        private int ccCount = 0;

        private string subjectPronoun;

        private string possessive;

        private bool ICD10Payer = false;

        /// <summary>
        /// Writes into the caller's writer without adding a surrounding Visit element. The writer
        /// and Prefix are assigned before the formatter is built because the formatter copies both.
        /// </summary>
        public override void Load(XmlTextWriter inWriter, string prefix, ObjectContext context, string fieldsRequestedDocument, Guid visitUid, string data, string fieldParameters)
        {
            this.writer = inWriter;
            this.Prefix = prefix;
            this.fieldParameters = fieldParameters;
            _visitFormatter = new ContentSourceFormatters.VisitFormatter(new ContentSourceFormatters.FormatterDtos.FormatterInfoDto()
            {
                prefix = this.Prefix,
                writer = this.writer
            });
            // An object context already held by this instance takes precedence over the argument,
            // so a later Load or Navigate call keeps using the first context.
            if (this.objectContext == null)
            {
                this.objectContext = context;
            }

            // If LoadData returns false, nothing is written to the writer.
            if (LoadData(this.objectContext, visitUid, fieldsRequestedDocument))
            {
                this.FormatElements();
            }
        }

        /// <summary>
        /// Unlike the other overload, this one starts its own output with InitializeOutput and
        /// encloses the formatted elements in a Visit element that Save later returns.
        /// </summary>
        public override void Load(ObjectContext context, string fieldsRequestedDocument, Guid visitUid, string data, string inFieldParameters)
        {
            this.fieldParameters = inFieldParameters;
            if (this.objectContext == null)
            {
                this.objectContext = context;
            }

            if (LoadData(this.objectContext, visitUid, fieldsRequestedDocument))
            {                
                this.InitializeOutput();
                // Adds AsOfDate and WithinVisit elements holding the visit's date and uid to the
                // caller's field parameters. The date comes from ToShortDateString, so its format
                // follows the current culture.
                this.extendedFieldParameters = this.fieldParameters + "<AsOfDate Value=\"" + this.visit.VisitDate.ToShortDateString() + "\" />" +
                    "<WithinVisit Value=\"" + this.visit.VisitUid.ToString() + "\" />";
                // The attributes below must be written before FormatElements adds child content,
                // because an XmlWriter accepts attributes only while the start tag is still open.
                this.writer.WriteStartElement("Visit");
                this.writer.WriteAttributeString("VisitUid", this.visit.VisitUid.ToString());

                this.FormatDateTimeAttributeString("ChangeDate", this.visit.LastModifiedDate);
                this.writer.WriteAttributeString("Complete", this.visit.IsCompleted.ToString());

                // A VisitType attribute is written only for the four listed cases, and Refill and
                // RxChange both appear as "Refill". An empty type uid or any other type adds no
                // attribute.
                if (this.visit.VisitTypeUid != Guid.Empty)
                {
                    if (this.visit.VisitTypeUid == SystemGuid.VisitType_Private)
                    {
                        this.writer.WriteAttributeString("VisitType", "Private");
                    }
                    else if (this.visit.VisitTypeUid == SystemGuid.VisitType_Lab)
                    {
                        this.writer.WriteAttributeString("VisitType", "Lab");
                    }
                    else if (this.visit.VisitTypeUid == SystemGuid.VisitType_Refill || this.visit.VisitTypeUid == SystemGuid.VisitType_RxChange)
                    {
                        this.writer.WriteAttributeString("VisitType", "Refill");
                    }
                    else if (this.visit.VisitTypeUid == SystemGuid.VisitType_StrikeOut)
                    {
                        this.writer.WriteAttributeString("VisitType", "StrikeOut");
                    }
                }
                // Built after the Visit start tag so that its output goes to the same writer and
                // ends up inside the Visit element.
                _visitFormatter = new ContentSourceFormatters.VisitFormatter(new ContentSourceFormatters.FormatterDtos.FormatterInfoDto()
                {
                    prefix = this.Prefix,
                    writer = this.writer
                });
                this.FormatElements();

                // Closes the Visit element opened above, after FormatElements has written the
                // children.
                this.writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Terminate output, returning the generated text.
        /// </summary>
        public override string Save()
        {
            // If no writer was ever set, for example when Save is called before either Load, the
            // result is an empty string rather than a call to TerminateOutput.
            if (this.writer == null)
            {
                return "";
            }
            return this.TerminateOutput();
        }

        /// <summary>
        /// Find a set of visit uids that match the query
        /// </summary>
        /// <param name="context">database context</param>
        /// <param name="fromRootObject">root as specified in SINC document, valid options are "Patient" and "Appointment"</param>
        /// <param name="fromUid">UID for root object</param>
        /// <param name="querySpecification">specification for selection as provided in SINC document</param>
        /// <returns></returns>
        public override List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid,
            string querySpecification, cyviRix.FrameworkBO.Util.ChartAccess.RestrictedPatient restrictedPatientInfo)
        {
            // Starts empty. A root other than "Patient" or "Appointment" returns it unchanged.
            List<Guid> matches = new List<Guid>();
            if (this.objectContext == null)
            {
                this.objectContext = context;
            }

            if (fromRootObject == "Patient")
            {
                // break out the query
                VisitFactory factory = new VisitFactory(this.objectContext);
                bool includePrivateData = querySpecification.Contains(VisitContentSource.includePrivateQuery);
                bool includeRefillData = querySpecification.Contains(VisitContentSource.includeRefillQuery);
                bool includeResults = querySpecification.Contains(VisitContentSource.includeResultsQuery);
                bool eAndMOnly = querySpecification.Contains(VisitContentSource.eAndMQuery);
                // int.MaxValue means no cap unless a MaxAllowed value is parsed below.
                int maximum = int.MaxValue;
                if (querySpecification.Contains(VisitContentSource.maxAllowedQuery))
                {
                    // Trace for "x MaxAllowed=25 y": IndexOf gives 1, pos becomes 1 + 12 = 13, end
                    // is the space at 15, and Substring(13, 2) gives 25. When the token starts at
                    // index 0, or when no space follows the number, end stays -1 and the cap is
                    // not applied. A value that is not a number makes int.Parse throw.
                    int pos = querySpecification.IndexOf(VisitContentSource.maxAllowedQuery);
                    int end = -1;
                    if (pos > 0)
                    {
                        pos = pos + VisitContentSource.maxAllowedQuery.Length;
                        end = querySpecification.IndexOf(' ', pos);
                    }

                    if (end > 0)
                    {
                        maximum = int.Parse(querySpecification.Substring(pos, end - pos));
                    }
                }

                // The defaults cover the full range of dates, so visits are not filtered by date
                // unless a DateRange bound is parsed.
                DateTime start = new DateTime(1901, 1, 1);
                DateTime end2 = new DateTime(9999, 12, 31);
                if (querySpecification.Contains(VisitContentSource.dateRangeQuery))
                {
                    // Steps past the token and one more character, then finds "description=" and
                    // skips its 12 characters. The description runs from there up to the next
                    // literal double-quote character.
                    int pos = querySpecification.IndexOf(VisitContentSource.dateRangeQuery) + VisitContentSource.dateRangeQuery.Length + 1;
                    pos = querySpecification.IndexOf("description=", pos);
                    pos = pos + 12;
                    int pos2 = querySpecification.IndexOf('"', pos);
                    string dateDescription = querySpecification.Substring(pos, pos2 - pos).Trim();
                    // The description may arrive wrapped in escaped quotes. Six characters is the
                    // length of "&quot;".
                    if (dateDescription.StartsWith("&quot;"))
                    {
                        dateDescription = dateDescription.Substring(6);
                    }

                    if (dateDescription.EndsWith("&quot;"))
                    {
                        dateDescription = dateDescription.Substring(0, dateDescription.Length - 6);
                    }

                    // Unescaping twice handles a description that was escaped twice when embedded.
                    // For example, "&amp;lt;" becomes "&lt;" and then "<".
                    dateDescription = XmlLib.Unescape(dateDescription);
                    dateDescription = XmlLib.Unescape(dateDescription);
                    // Each bound is replaced only when the calculator supplies it, so a
                    // description with only a start date keeps the default end date.
                    TimespanCalculator calc = new TimespanCalculator(dateDescription);
                    if (calc.StartDate.HasValue)
                    {
                        start = calc.StartDate.Value;
                    }

                    if (calc.EndDate.HasValue)
                    {
                        end2 = calc.EndDate.Value;
                    }
                }

                string queryOfReferringProviders = null;
                // A CurrentProviderOnly flag suppresses the Providers list. The value runs to the
                // next space or to the end of the string; for example, " Providers=a,b x" gives
                // "a,b". When the list is absent, null is passed.
                if (!querySpecification.Contains(VisitContentSource.currentProviderOnly) && querySpecification.Contains(VisitContentSource.providerList))
                {
                    int selExist = querySpecification.IndexOf(VisitContentSource.providerList) + VisitContentSource.providerList.Length;
                    int selEnd = querySpecification.IndexOf(" ", selExist);
                    queryOfReferringProviders = querySpecification.Substring(selExist, (selEnd < 0 ? querySpecification.Length : selEnd) - selExist);
                }

                string queryOfAuthoringProviders = null;
                // Same parsing as the Providers list above, and RenderProviders is likewise
                // ignored when CurrentRenderProviderOnly is present.
                if (!querySpecification.Contains(VisitContentSource.currentRenderProviderOnly) && querySpecification.Contains(VisitContentSource.renderProviderList))
                {
                    int rpList = querySpecification.IndexOf(VisitContentSource.renderProviderList) + VisitContentSource.renderProviderList.Length;
                    int rpEnd = querySpecification.IndexOf(" ", rpList);
                    queryOfAuthoringProviders = querySpecification.Substring(rpList, (rpEnd < 0 ? querySpecification.Length : rpEnd) - rpList);
                }

                string queryOfNoteTypes = null;
                // The note type list is taken whenever it appears; no other flag turns it off.
                if (querySpecification.Contains(VisitContentSource.clinicalNoteTypeList))
                {
                    int dtList = querySpecification.IndexOf(VisitContentSource.clinicalNoteTypeList) + VisitContentSource.clinicalNoteTypeList.Length;
                    int dtEnd = querySpecification.IndexOf(" ", dtList);
                    queryOfNoteTypes = querySpecification.Substring(dtList, (dtEnd < 0 ? querySpecification.Length : dtEnd) - dtList);
                }

                // locate the referring visits
                IEntityObjectList<Visit> visits = factory.FetchEntityList("LoadVisitUidsDesired",
                    new object[]{"@PatientUid", fromUid,
                                "@IncludePrivate", includePrivateData,
								"@IncludeRefill", includeRefillData,
								"@IncludeResult", includeResults,
                    "@EandMOnly", eAndMOnly,
                    "@StartDate", start, 
                    "@EndDate", end2,
                                "@ProviderUids", queryOfReferringProviders,
                                "@RenderProviderUids", queryOfAuthoringProviders,
                                "@ClinicalNoteTypeUids", queryOfNoteTypes});
                // The cap is applied before restricted visits are removed, so those visits count
                // toward it. For example, with MaxAllowed 3, five visits, and one of the first
                // three restricted, two uids are returned.
                int max = (visits.Count > maximum) ? maximum : visits.Count;
                for (int i = 0; i < max; i++)
                {
                    // A null restrictedPatientInfo means no visit is filtered. Each restricted
                    // visit is left out and sets _anyItemsRestricted, so that other code can tell
                    // that something was withheld.
                    if (restrictedPatientInfo != null && restrictedPatientInfo.IsRestrictedVisitUid(visits[i].VisitUid))
                    {
                        this._anyItemsRestricted = true;
                    }
                    else
                    {
                        matches.Add(visits[i].VisitUid);
                    }
                }
            }
            else if (fromRootObject == "Appointment")
            {
                // The Appointment root ignores every flag in the query spec and applies no cap; it
                // returns each visit whose AppointmentUid matches and that is not restricted.
                VisitFactory factory = new VisitFactory(this.objectContext);
                IEntityObjectList<Visit> visits = factory.Find("AppointmentUid = {0}", fromUid);
                foreach (Visit visit in visits)
                {
                    if (restrictedPatientInfo != null && restrictedPatientInfo.IsRestrictedVisitUid(visit.VisitUid))
                    {
                        this._anyItemsRestricted = true;
                    }
                    else
                    {
                        matches.Add(visit.VisitUid);
                    }
                }
            }

            return matches;
        }
    }
}
