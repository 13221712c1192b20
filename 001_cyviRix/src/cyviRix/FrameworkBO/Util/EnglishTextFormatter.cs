/*
 * Builds an XML document about a visit, a message thread, a patient, an account responsible party,
 * a provider or an appointment, and returns it as a string. Start reads a style and positional
 * arguments into instance fields, then calls one of the GetXMLFormattedDataServer overloads. Each
 * overload opens an object context from the passed database context, loads what its record needs,
 * and disposes the context in a finally block. They hand off to a GetXMLFormattedData overload
 * bracketed by InitializeOutput and TerminateOutput, which create the in-memory writer and then
 * turn its bytes into the returned string. Style, flags, option codes and uids live in fields, and
 * many are not reset between calls, so one instance carries state from one request into the next.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Xml;

using Neo.Core;
using Neo.Core.Qualifiers;

using cyviRix.Framework;
using cyviRix.Framework.Interfaces;

using cyviRix.Prm.BusinessObject;

using cyviRix.Framework.Service;
using cyviRix.Framework.Utility;
using Newtonsoft.Json;
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Services.NCPDP;
using Msg = cyviRix.Prm.BusinessObject.Message;

namespace cyviRix.FrameworkBO.Util
{
    [WcfDependencyInjection]
    public partial class EnglishTextFormatter : SecuredSyncTask
    {
        #region Fields (51)

        /// <summary>
        /// When set and no visit applies, GetXMLFormattedData picks the AccountResponsibleData root
        /// for it.
        /// </summary>
        private Guid accountResponsibleUid;
        private Guid appointmentUid;
        private Guid caseUid;
        private Guid calledWithProviderUid;
        /// <summary>
        /// Assigned at the start of each GetXMLFormattedDataServer overload and disposed in its
        /// finally block; the Init methods and the factories built here depend on it, so they only
        /// work inside one of those calls.
        /// </summary>
        private ObjectContext objectContext;
        /// <summary>
        /// Filled by InitVisit from the stored referral query for the visit, or by
        /// GetXMLFormattedDataServer6 with the patient's active referring providers; the other
        /// paths leave it as it was.
        /// </summary>
        private IEntityObjectList<Provider> referrals;
        private Provider requestedProvider;
        /// <summary>
        /// Start replaces this with a fresh RPNOptions on every call; positional arguments then
        /// adjust single flags, or GetGenerationOptions swaps the whole object.
        /// </summary>
        private RPNOptions rpnOptions = null;
        /// <summary>
        /// Start sets this to false in every style branch except Visit and the single-argument
        /// form, which leave it at its current value.
        /// </summary>
        private bool useEncoding = true;
        private bool visitForRPN = false;
        private bool visitNeedsHistory = false;
        private bool formatEncodedSignatures = false;
        /// <summary>
        /// Option code string from the Patient and PatientWithMessages styles; the Need predicates
        /// search it by substring, and the empty default makes most of them return true.
        /// </summary>
        private string optionsSelected = "";
        /// <summary>
        /// Uids InitProvider has already fetched, so each provider is queried at most once per
        /// instance; lastProviderRead holds only the most recent result.
        /// </summary>
        private List<Guid> providersLoaded = new List<Guid>();
        private Provider lastProviderRead;

        /// <summary>
        /// Chosen by Start from its first argument; the server overloads fill it in only while it
        /// still equals Style.Unknown.
        /// </summary>
        private Style invocation;

        private bool removeDeletedText = true;
        /// <summary>
        /// True only while the multi-visit GetXMLFormattedDataServer overload is building its
        /// document.
        /// </summary>
        private bool ensureRequestingUserUidHasAccessToVisit = false;
        private bool saveFiles = false;
        private Guid requestingUserUid = Guid.Empty;
        /// <summary>
        /// Supplied only by the Patient style, and replaced with empty lists once that call
        /// finishes.
        /// </summary>
        private List<Guid> accessGrantedVisitUids = new List<Guid>();
        private List<Guid> accessGrantedPatientUids = new List<Guid>();
        /// <summary>
        /// Keeps the database context of the latest server call after that call returns.
        /// </summary>
        private IDBContext holddbCtx;

        private Guid patientUid;
        /// <summary>
        /// Set only by the long Patient form, to the patient uid it was given.
        /// </summary>
        private Guid submittedPatientUid = Guid.Empty;

        private Guid visitUid;
        private Guid providerUid;

        /// <summary>
        /// Both are created by InitializeOutput and closed by TerminateOutput, so only one document
        /// can be built at a time on an instance.
        /// </summary>
        private XmlTextWriter writer;
        private MemoryStream stream;
        private int ccCount = 0;
        private bool hasARP;

        private string privateBanner = "(Information from Private Visit).  ";
        private string dateFormatMdy = "MMMM dd, yyyy";
        private string dateFormatNumbersTime = "MM/dd/yyyy hh:mm tt";
        private string dateFormatNumbers = "MM/dd/yyyy";
        /// <summary>
        /// Line-break marker searched for as literal text inside node text by
        /// FormatElementCollectionFromList.
        /// </summary>
        private string newlineInXml = @"<newline/>";
        private string[] returnUnits = { "days", "weeks", "months", "years" };
        private string[] exerciseStyle = { "recommended", "restricted to" };
        private string[] exerciseRecommendation = { "light", "moderate", "aerobic", "isometric" };
        private string[] stripTests = { "The symptom ", "It ", "The " };
        private bool skipCollections = false;
        private bool includeMessages = false;
        private bool basicPatientInfoOnly = false;
        private bool limitVisitSearch = false;
        /// <summary>
        /// Upper bound on accepted visits when limitVisitSearch is true; because the count test
        /// follows the add, a limit of 0 still lets one visit through.
        /// </summary>
        private int visitSearchLimit = 0;

        /// <summary>
        /// Time zone of the server process at the moment the instance is created.
        /// </summary>
        private TimeZone localTimeZone = TimeZone.CurrentTimeZone;
        private int normalHoursOffset = 0;
        private int daylightSavingsHoursOffset = 0;
        private string requestedFields = "";

        private readonly IPrescribeService _prescribeService;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Stores the injected prescribing service; every other field starts from its initializer.
        /// </summary>
        public EnglishTextFormatter(IPrescribeService prescribeService) => _prescribeService = prescribeService;

        #endregion Constructors

        #region Methods

        #region Preparing data

        void InitPatient(Guid inPatientGuid)
        {
            patientUid = inPatientGuid;
        }

        /// <summary>
        /// Records the visit and, only when no patient is known yet, loads the visit to take its
        /// patient, appointment and case uids. If the patient was already set, appointmentUid and
        /// caseUid keep their earlier values. Referrals are reloaded in either case.
        /// </summary>
        void InitVisit(Guid inVisitGuid)
        {
            visitUid = inVisitGuid;

            if (patientUid == Guid.Empty)
            {
                VisitFactory vf = new VisitFactory(objectContext);
                Visit visit = vf.FindObject(inVisitGuid);
                if (visit != null)
                {
                    patientUid = visit.PatientUid;
                    appointmentUid = visit.AppointmentUid;
                    caseUid = visit.PatientCaseUid;
                }
            }

            referrals = new ProviderFactory(objectContext).FetchEntityList("LoadReferralsSortedForOPS", new object[] { "@guid", inVisitGuid });

        }

        void InitAccountResponsible(Guid inAccountResponsibleUid)
        {
            accountResponsibleUid = inAccountResponsibleUid;
        }

        /// <summary>
        /// An empty uid is ignored, and a uid already in providersLoaded returns at once without
        /// touching lastProviderRead, so lastProviderRead then still holds whichever provider was
        /// fetched last.
        /// </summary>
        void InitProvider(Guid inProviderUid)
        {
            if (inProviderUid == Guid.Empty)
            {
                return;
            }

            if (providersLoaded.Contains(inProviderUid))
            {
                return;
            }

            providersLoaded.Add(inProviderUid);
            ProviderFactory factory = new ProviderFactory(objectContext);

            IEntityObjectList<Provider> str = factory.FetchEntityList("LoadProvider", new object[] { "@uid", inProviderUid.ToString() });
            // An empty or null result leaves lastProviderRead unchanged even though the uid is
            // already recorded as loaded.
            if (str != null && str.Count > 0)
            {
                lastProviderRead = str[0];
            }
        }

        /// <summary>
        /// An empty uid returns before anything is set, so an earlier appointmentUid survives.
        /// Patient and case come from the appointment only when no patient is known yet.
        /// </summary>
        void InitAppointment(Guid inAppointmentUid)
        {
            if (inAppointmentUid == Guid.Empty)
            {
                return;
            }
            appointmentUid = inAppointmentUid;
            if (patientUid == Guid.Empty)
            {
                Appointment appointment = new AppointmentFactory(objectContext).FindObject(appointmentUid);
                if (appointment != null)
                {
                    patientUid = appointment.PatientUid;
                    caseUid = appointment.PatientCaseUid;
                }
            }
        }

        #endregion Preparing data

        #region Miscellaneous

        InsurancePlan GetInsurancePlanThisVisit()
        {
            InsurancePlan insurancePlan = null;

            return insurancePlan;
        }

        #endregion Miscellaneous

        #region Mainline

        #region Station

        /// <summary>
        /// Dispatches on the arguments and returns the XML string, or null when nothing matched. A
        /// single argument is taken as a visit uid. Otherwise the first argument is a Style, or a
        /// style name for Enum.Parse; any other type returns null. Each branch reads its further
        /// arguments by position, checking the count before each read, and calls one server
        /// overload. A style that matches no case, or too few arguments for its branch, also
        /// returns null.
        /// </summary>
        public override object Start(IDBContext dbContext, params object[] parameters)
        {
            object returnData = null;
            // Reset here so options from an earlier request on the same instance do not leak into
            // this one.
            rpnOptions = new RPNOptions();

            // This form leaves invocation untouched, so GetXMLFormattedDataServer picks Visit or
            // VisitRPN only when invocation still equals Style.Unknown.
            if (parameters.Length == 1)
            {
                visitUid = (Guid)parameters[0];
                returnData = GetXMLFormattedDataServer(dbContext, visitUid);
            }
            else
            {
                limitVisitSearch = false;
                if (parameters[0] is Style)
                {
                    invocation = (Style)parameters[0];
                }
                else if (parameters[0] is string)
                {
                    // Enum.Parse throws when the string names no Style member.
                    invocation = (Style)Enum.Parse(typeof(Style), (string)parameters[0]);
                }
                else
                {
                    return returnData;
                }

                switch (invocation)
                {
                    case Style.Visit:
                        if (parameters.Length > 1)
                        {
                            visitUid = (Guid)parameters[1];

                            if (parameters.Length > 2)
                            {
                                requestingUserUid = (Guid)parameters[2];
                            }

                            // Visit keeps useEncoding at its current value, unlike the other
                            // styles, and turns on encoded-signature formatting and history.
                            formatEncodedSignatures = true;
                            visitNeedsHistory = true;
                            returnData = GetXMLFormattedDataServer(dbContext, visitUid);
                        }
                        break;
                    case Style.VisitRPN:
                        if (parameters.Length > 1)
                        {
                            visitNeedsHistory = true;
                            visitForRPN = true;
                            useEncoding = false;
                            visitUid = (Guid)parameters[1];

                            if (parameters.Length > 2)
                            {
                                rpnOptions.VitalsAsMetrics = (bool)parameters[2];
                            }

                            // When parameters[3] holds a lone RPNOptions, GetGenerationOptions
                            // replaces rpnOptions whole, discarding the VitalsAsMetrics value just
                            // read from parameters[2].
                            if (parameters.Length > 3 && parameters[3] is object[])
                            {
                                object[] passedOptions = (object[])parameters[3];
                                GetGenerationOptions(passedOptions);
                            }

                            if (parameters.Length > 4)
                            {
                                requestingUserUid = (Guid)parameters[4];
                            }
                            if (parameters.Length > 5)
                            {
                                requestedFields = ((string)parameters[5]);
                            }

                            returnData = GetXMLFormattedDataServer(dbContext, visitUid);
                        }
                        break;
                    case Style.Message:
                        // Needs at least the style, a message uid and a patient uid; the
                        // requesting user is optional at index 3.
                        if (parameters.Length >= 3)
                        {
                            visitForRPN = true;
                            useEncoding = false;
                            Guid messageUid = (Guid)parameters[1];
                            patientUid = (Guid)parameters[2];
                            
                            if (parameters.Length > 3)
                            {
                                requestingUserUid = (Guid)parameters[3];
                            }
                            returnData = GetXMLFormattedDataServer2(dbContext, messageUid, patientUid);
                        }
                        break;
                    case Style.Patient:
                        // The long form needs the style, patient, provider and option string.
                        // Indexes 4 to 8 then carry, in order, a visit limit, generation options,
                        // requesting user and the two access-grant lists.
                        if (parameters.Length > 3)
                        {
                            patientUid = (Guid)parameters[1];
                            submittedPatientUid = patientUid;
                            providerUid = (Guid)parameters[2];
                            optionsSelected = (string)parameters[3];
                            // Matched by substring anywhere in the option string, like the codes
                            // in the Need predicates.
                            rpnOptions.VitalsAsMetrics = optionsSelected.Contains("52");
                            useEncoding = false;

                            if (parameters.Length > 4)
                            {
                                limitVisitSearch = true;
                                // The cast needs a boxed int; any other type at this position
                                // throws InvalidCastException.
                                visitSearchLimit = (int)parameters[4];
                            }

                            if (parameters.Length > 5 && parameters[5] is object[])
                            {
                                object[] passedOptions = (object[])parameters[5];
                                GetGenerationOptions(passedOptions);
                            }

                            if (parameters.Length > 6)
                            {
                                requestingUserUid = (Guid)parameters[6];
                            }

                            if (parameters.Length > 7 && parameters[7] != null)
                            {
                                accessGrantedVisitUids = (List<Guid>)parameters[7];
                            }

                            if (parameters.Length > 8 && parameters[8] != null)
                            {
                                accessGrantedPatientUids = (List<Guid>)parameters[8];
                            }

                            try
                            {
                                returnData = GetXMLFormattedDataServer(dbContext, patientUid, providerUid, Guid.Empty);
                            }
                            finally
                            {
                                // The granted lists and requesting user are reset after the call so
                                // that grants passed for this request are not kept on the instance.
                                accessGrantedVisitUids = new List<Guid>();
                                accessGrantedPatientUids = new List<Guid>();
                                requestingUserUid = Guid.Empty;
                            }
                        }
                        else if (parameters.Length > 1)
                        {
                            patientUid = (Guid)parameters[1];

                            if (parameters.Length > 2)
                            {
                                requestingUserUid = (Guid)parameters[2];
                            }
                            visitForRPN = false;
                            useEncoding = false;
                            returnData = GetXMLFormattedDataServer6(dbContext, patientUid);
                        }
                        break;
                    case Style.PatientWithMessages:
                        // These two flags are set before the argument count is checked, so they
                        // stay set on the instance even when the branch then does nothing.
                        skipCollections = true;
                        includeMessages = true;
                        if (parameters.Length >= 4)
                        {
                            patientUid = (Guid)parameters[1];
                            providerUid = (Guid)parameters[2];
                            optionsSelected = (string)parameters[3];
                            rpnOptions.VitalsAsMetrics = optionsSelected.Contains("52");
                            // The visit uid is optional; Guid.Empty makes the multi-visit overload
                            // gather all of the patient's visits.
                            if (parameters.Length >= 5)
                            {
                                visitUid = (Guid)parameters[4];
                            }
                            else
                            {
                                visitUid = Guid.Empty;
                            }
                            if (parameters.Length > 5 && parameters[5] is object[])
                            {
                                object[] passedOptions = (object[])parameters[5];
                                GetGenerationOptions(passedOptions);
                            }
                            if (parameters.Length > 6)
                            {
                                requestingUserUid = (Guid)parameters[6];
                            }
                            useEncoding = false;
                            formatEncodedSignatures = true;

                            returnData = GetXMLFormattedDataServer(dbContext, patientUid, providerUid, visitUid);
                        }
                        break;
                    case Style.AccountResponsible:
                        if (parameters.Length > 1)
                        {
                            // AccountResponsible, Provider and Appointment all clear visitForRPN
                            // and useEncoding before calling their own server overload.
                            visitForRPN = false;
                            useEncoding = false;
                            accountResponsibleUid = (Guid)parameters[1];
                            if (parameters.Length > 2)
                            {
                                requestingUserUid = (Guid)parameters[2];
                            }
                            returnData = GetXMLFormattedDataServer3(dbContext, accountResponsibleUid);
                        }
                        break;
                    case Style.Provider:
                        if (parameters.Length > 1)
                        {
                            visitForRPN = false;
                            useEncoding = false;
                            providerUid = (Guid)parameters[1];
                            if (parameters.Length > 2)
                            {
                                requestingUserUid = (Guid)parameters[2];
                            }
                            returnData = GetXMLFormattedDataServer4(dbContext, providerUid);
                        }
                        break;
                    case Style.Appointment:
                        if (parameters.Length > 1)
                        {
                            visitForRPN = false;
                            useEncoding = false;
                            // The appointment path asks for history, as the visit paths do.
                            visitNeedsHistory = true;
                            appointmentUid = (Guid)parameters[1];
                            if (parameters.Length > 2)
                            {
                                requestingUserUid = (Guid)parameters[2];
                            }
                            returnData = GetXMLFormattedDataServer5(dbContext, appointmentUid);
                        }
                        break;
                }
            }
            return returnData;
        }

        #region Server Paths

        /// <summary>
        /// Builds the document for one visit. When invocation is still Unknown, visitForRPN set
        /// earlier on this instance decides between VisitRPN and Visit.
        /// </summary>
        public string GetXMLFormattedDataServer(IDBContext dbCtx, Guid inVisitGuid)
        {
            if (invocation == Style.Unknown)
            {
                if (visitForRPN)
                {
                    // VisitRPN
                    invocation = Style.VisitRPN;
                }
                else
                {
                    // Visit
                    invocation = Style.Visit;
                }
            }

            try
            {
                holddbCtx = dbCtx;
                objectContext = dbCtx.GetObjectContext("EnglishTextFormatter");

                // InitVisit must run after objectContext is assigned, because it queries through
                // it.
                InitVisit(inVisitGuid);
                String newXmlData = GetXMLFormattedData();

                return newXmlData;
            }
            finally
            {
                // Runs even when formatting throws, so the context never outlives this call.
                objectContext.Dispose();
            }
        }

        /// <summary>
        /// Builds the document for a message thread of one patient. Which messages form the thread
        /// depends on the type of the parent message.
        /// </summary>
        public string GetXMLFormattedDataServer2(IDBContext dbCtx, Guid inMessageUid, Guid inPatientUid)
        {
            if (invocation == Style.Unknown)
            {
                invocation = Style.Message;
            }

            try
            {
                holddbCtx = dbCtx;
                objectContext = dbCtx.GetObjectContext("EnglishTextFormatter");
                patientUid = inPatientUid;
                Msg thisIsParentMessage = objectContext.GetObjectFromTable<Msg>(inMessageUid);
                // The null-conditional chain makes a missing message or missing type name count as
                // not Premium Portal.
                bool isPremiumPortalMessageType = thisIsParentMessage?.MessageType?.Name?.Contains("Premium Portal") == true;
                objectContext.UnMarkAsLoaded(typeof(Msg));

                // send/reply thread data comes from the related table, not the parent
                MessageFactory msgFactory = new MessageFactory(objectContext);
                FetchSpecification fetchSpec = new FetchSpecification();
                fetchSpec.Qualifier = Qualifier.Format("PersonUid = {0}", inPatientUid);

                IEntityObjectList<Msg> messages = null;
                // Premium Portal threads use only the message itself; other types also take every
                // message whose ParentMessageUid is the given uid.
                if (isPremiumPortalMessageType)
                {
                    messages = msgFactory.Find("MessageUid = {0}", inMessageUid);
                }
                else
                {
                    messages = msgFactory.Find("MessageUid = {0} OR ParentMessageUid = {0}", inMessageUid);
                }


                // When the first message found is a survey, the list is replaced by the patient
                // input messages for the parent, sorted oldest first by CreatedDateTime. A null or
                // empty list skips this check.
                if (messages?.Count > 0 && messages[0].MessageTypeUid == SystemGuid.SurveyMessageType)
                {
                    messages = msgFactory.FetchEntityList("LoadPatientInputMessagesForParentMessage", new object[] { "@parentMessageUid", inMessageUid.ToString() });
                    messages.Sort("CreatedDateTime", SortDirection.Ascending);
                }

                var newXmlData = GetXMLFormattedData(messages, inMessageUid);

                return newXmlData;
            }
            finally
            {
                objectContext.Dispose();
            }
        }

        /// <summary>
        /// Builds the document for an account responsible party.
        /// </summary>
        public string GetXMLFormattedDataServer3(IDBContext dbCtx, Guid inAccountResponsibleUid)
        {
            if (invocation == Style.Unknown)
            {
                invocation = Style.AccountResponsible;
            }

            try
            {
                holddbCtx = dbCtx;
                objectContext = dbCtx.GetObjectContext("EnglishTextFormatter");

                InitAccountResponsible(inAccountResponsibleUid);
                if (accountResponsibleUid == Guid.Empty)
                {
                    // An empty uid returns a bare root element; the finally block still disposes
                    // the context.
                    return ("<AccountResponsibleData/>"); // return something to avoid null pointer exception
                }
                String newXmlData = GetXMLFormattedData();

                return newXmlData;
            }
            finally
            {
                objectContext.Dispose();
            }
        }

        /// <summary>
        /// Builds the provider document from lastProviderRead. This method does not call
        /// InitProvider, so requestedProvider holds whatever an earlier call on this instance
        /// loaded, or null.
        /// </summary>
        public string GetXMLFormattedDataServer4(IDBContext dbCtx, Guid inProviderUid)
        {
            if (invocation == Style.Unknown)
            {
                invocation = Style.Provider;
            }

            try
            {
                holddbCtx = dbCtx;
                objectContext = dbCtx.GetObjectContext("EnglishTextFormatter");

                providerUid = inProviderUid;
                requestedProvider = lastProviderRead;
                string newXmlData = GetXMLFormattedData();

                return newXmlData;
            }
            finally
            {
                objectContext.Dispose();
            }
        }

        /// <summary>
        /// Builds the appointment document. InitAppointment fills in the patient and case only when
        /// no patient is known yet.
        /// </summary>
        public string GetXMLFormattedDataServer5(IDBContext dbCtx, Guid inAppointmentUid)
        {
            if (invocation == Style.Unknown)
            {
                invocation = Style.Appointment;
            }

            try
            {
                holddbCtx = dbCtx;
                objectContext = dbCtx.GetObjectContext("EnglishTextFormatter");

                InitAppointment(inAppointmentUid);
                String newXmlData = GetXMLFormattedData();

                return newXmlData;
            }
            finally
            {
                objectContext.Dispose();
            }
        }

        /// <summary>
        /// Builds the short patient document. Referrals are set to the patient's referring
        /// providers whose care type has no end date.
        /// </summary>
        public string GetXMLFormattedDataServer6(IDBContext dbCtx, Guid inPatientUid)
        {
            if (invocation == Style.Unknown)
            {
                invocation = Style.Patient;
            }

            try
            {
                holddbCtx = dbCtx;
                objectContext = dbCtx.GetObjectContext("EnglishTextFormatter");

                patientUid = inPatientUid;
                // Get the referring providers

                PatientProviderRelationshipFactory pprFactory = new PatientProviderRelationshipFactory(objectContext);

                // CareTypeActiveUntil = null keeps only relationships that are still open.
                IEntityObjectList<PatientProviderRelationship> pprs = pprFactory.Find("ProviderCareTypeUid={0} AND PatientUid={1} AND CareTypeActiveUntil = null", new object[] { SystemGuid.ProviderCareTypeReferring, patientUid });

                // Each referring provider adds one PersonUid condition to a single OR group, so
                // any match among them is returned.
                DynamicQualifier q = new DynamicQualifier();
                q.BeginGroupCondition(DynamicQualifier.ConjunctorType.OR);
                foreach (PatientProviderRelationship ppr in pprs)
                {
                    q.AppendCondition("PersonUid", ppr.ProviderUid);
                }
                q.EndGroupCondition();

                ProviderFactory providerFactory = new ProviderFactory(objectContext);
                FetchSpecification<Provider> fs = new FetchSpecification<Provider>();
                fs.Qualifier = q.Qualifer;


                referrals = providerFactory.Find(fs);

                string newXmlData;
                // The empty-patient check comes after the referral query, so that query still runs
                // for an empty uid.
                if (patientUid == Guid.Empty)
                {
                    return ("<PatientData/>"); // return something to avoid null pointer exception
                }
                newXmlData = GetXMLFormattedData();

                return newXmlData;
            }
            finally
            {
                objectContext.Dispose();
            }
        }

        #endregion Server Paths

        /// <summary>
        /// Builds one document covering several visits of a patient, or one given visit.
        /// GetXMLFormattedData(List) loops over the chosen visits in order.
        /// </summary>
        public string GetXMLFormattedDataServer(IDBContext dbCtx, Guid inPatientUid, Guid inProviderUid, Guid inVisitUid)
        {
            if (invocation == Style.Unknown)
            {
                invocation = Style.Patient;
            }

            try
            {
                holddbCtx = dbCtx;
                objectContext = dbCtx.GetObjectContext("EnglishTextFormatter");

                calledWithProviderUid = inProviderUid;
                patientUid = inPatientUid;

                VisitFactory vfactory;
                IEntityObjectList<Visit> listVisits;

                List<Guid> visits = new List<Guid>();
                // Guid.Empty means collect the patient's visits from the stored query, in the
                // order that query returns them.
                if (inVisitUid.Equals(Guid.Empty))
                {
                    vfactory = new VisitFactory(objectContext);

                    listVisits = vfactory.FetchEntityList("LoadVisitUidsForPatient", new Object[] { "@PatientUid", inPatientUid });
                    if (listVisits.Count > 0)
                    {
                        foreach (Visit dr in listVisits)
                        {
                            // Visits with an empty type are always kept; typed visits are dropped
                            // when their type is lab, private, refill or struck out and the
                            // matching Show option is false.
                            if (dr.VisitTypeUid != Guid.Empty)
                            {
                                if ((dr.VisitTypeUid == SystemGuid.VisitType_Lab && !rpnOptions.ShowLabVisits) ||
                                    (dr.VisitTypeUid == SystemGuid.VisitType_Private && !rpnOptions.ShowPrivateVisits) ||
                                    (dr.VisitTypeUid == SystemGuid.VisitType_Refill && !rpnOptions.ShowRefillVisits) ||
                                    (dr.VisitTypeUid == SystemGuid.VisitType_StrikeOut && !rpnOptions.ShowStruckOutVisits))
                                {
                                    continue;
                                }
                            }
                            visits.Add(dr.VisitUid);
                            // Skipped visits do not count toward the limit. With a limit of 3, the
                            // loop stops right after the third accepted visit.
                            if (limitVisitSearch)
                            {
                                if (visits.Count >= visitSearchLimit)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    visits.Add(inVisitUid);
                }

                // Set just before and cleared just after the build, so the access check applies
                // only to this multi-visit path.
                ensureRequestingUserUidHasAccessToVisit = true;
                if (optionsSelected != null && optionsSelected.Length > 0)
                {
                    // With a non-empty option string, messages are included only when it contains
                    // "04"; with an empty one, includeMessages keeps its current value.
                    includeMessages = optionsSelected.Contains("04");
                }


                string newXmlData = GetXMLFormattedData(visits);
                ensureRequestingUserUidHasAccessToVisit = false;

                return newXmlData;
            }
            finally
            {
                objectContext.Dispose();
            }
        }

        #region Boilerplates

        /// <summary>
        /// Picks one root element by checking fields in a fixed order: visit (unless the style is
        /// Appointment), account responsible, appointment, provider, patient, and finally
        /// UnknownData. Because these fields persist on the instance, a uid left over from an
        /// earlier call can win over a later one. Every branch opens exactly one element, which
        /// TerminateOutput closes.
        /// </summary>
        private string GetXMLFormattedData()
        {
            InitializeOutput();
            if (visitUid != Guid.Empty && invocation != Style.Appointment)
            {
                writer.WriteStartElement("VisitData");
                // DateLetterCreated uses the full month name, two-digit day and four-digit year of
                // the server's current local time.
                FormatElement(Enum.GetName(typeof(FieldNames), FieldNames.DateLetterCreated), DateTime.Now.ToString(dateFormatMdy));

                // Only VisitRPN restricts the patient section to basic information on this path.
                basicPatientInfoOnly = (invocation == Style.VisitRPN);
                GetPatientInfo(false, false);

                GetVisitInfo(visitUid);

                // Appointment details follow the visit only outside RPN generation and only when
                // the visit had an appointment uid.
                if (!visitForRPN && appointmentUid != Guid.Empty)
                {
                    GetAppointmentInfo();
                }
            }
            else if (accountResponsibleUid != Guid.Empty)
            {
                writer.WriteStartElement("AccountResponsibleData");
                FormatElement(Enum.GetName(typeof(FieldNames), FieldNames.DateLetterCreated), DateTime.Now.ToString(dateFormatMdy));

                GetCollectionsInfo();
            }
            else if (appointmentUid != Guid.Empty)
            {
                writer.WriteStartElement("VisitData");
                FormatElement(Enum.GetName(typeof(FieldNames), FieldNames.DateLetterCreated), DateTime.Now.ToString(dateFormatMdy));
                GetPatientInfo(true, true);
                GetAppointmentInfo();
            }
            else if (providerUid != Guid.Empty)
            {
                writer.WriteStartElement("ProviderData");
                FormatElement(Enum.GetName(typeof(FieldNames), FieldNames.DateLetterCreated), DateTime.Now.ToString(dateFormatMdy));
                GetRequestedProviderInfo();
            }
            else if (patientUid != Guid.Empty)
            {
                writer.WriteStartElement("VisitData");
                FormatElement(Enum.GetName(typeof(FieldNames), FieldNames.DateLetterCreated), DateTime.Now.ToString(dateFormatMdy));

                // The patient-only document always includes messages, whatever the option string
                // says.
                includeMessages = true;
                GetPatientInfo(true, true);
            }
            else
            {
                writer.WriteStartElement("UnknownData");
            }
            return TerminateOutput();
        }

        /// <summary>
        /// Builds the message-thread document: a basic patient section without messages, followed
        /// by the given thread.
        /// </summary>
        private string GetXMLFormattedData(IEntityObjectList<Msg> messages, Guid parentMessageUid)
        {
            InitializeOutput();

            writer.WriteStartElement("VisitData");
            FormatElement(Enum.GetName(typeof(FieldNames), FieldNames.DateLetterCreated), DateTime.Now.ToString(dateFormatMdy));

            // Both flags are overwritten here and are not restored afterward, so they stay in
            // effect for later calls on this instance.
            includeMessages = false;
            basicPatientInfoOnly = true;
            GetPatientInfo(true, false);
            FormatMessages(messages, parentMessageUid);

            return TerminateOutput();
        }

        /// <summary>
        /// Writes the patient section once and then one visit section per uid, but only when the
        /// option string asks for visit data.
        /// </summary>
        private string GetXMLFormattedData(List<Guid> guids)
        {
            InitializeOutput();

            writer.WriteStartElement("VisitData");
            FormatElement(Enum.GetName(typeof(FieldNames), FieldNames.DateLetterCreated), DateTime.Now.ToString(dateFormatMdy));
            GetPatientInfo(false, false);

            if (NeedVisitInfo())
            {
                foreach (Guid guid in guids)
                {
                    GetVisitInfo(guid);
                }
            }

            return TerminateOutput();
        }

        /// <summary>
        /// Must be called before any write, since it replaces both the stream and the writer.
        /// </summary>
        private void InitializeOutput()
        {
            stream = new MemoryStream();
            // UTF8Encoding(false, true) writes no byte-order mark and throws on characters that
            // cannot be encoded.
            writer = new XmlTextWriter(stream, new UTF8Encoding(false, true));
            writer.WriteStartDocument();
        }

        /// <summary>
        /// Closes the root element opened by the caller, flushes the writer, copies the stream into
        /// a byte array and decodes it to a string. It then closes the writer and disposes the
        /// stream, so nothing more can be written until InitializeOutput runs again.
        /// </summary>
        private string TerminateOutput()
        {
            int count;

            // Get the value
            UTF8Encoding encoder = new UTF8Encoding();
            // Ends the single root element that each GetXMLFormattedData overload opened.
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();

            stream.Seek(0, SeekOrigin.Begin);

            byte[] byteArrayRetVal = new byte[stream.Length];

            // Read from the stream
            // 0 parameter specifies the start point for
            // reading in the stream
            count = stream.Read(byteArrayRetVal, 0, 20);

            // The first Read fills up to 20 bytes; this loop copies the rest one byte at a time
            // until count equals the stream length.
            while (count < stream.Length)
            {
                byteArrayRetVal[count++] = Convert.ToByte(stream.ReadByte());
            }

            // Decoding uses a default UTF8Encoding, which does not throw on invalid bytes, unlike
            // the writer's encoding.
            char[] charRetVal = new char[encoder.GetCharCount(byteArrayRetVal, 0, count)];
            encoder.GetDecoder().GetChars(byteArrayRetVal, 0, count, charRetVal, 0);
            String stringRetVal = new string(charRetVal);

            writer.Close();
            stream.Dispose();
            return stringRetVal;
        }

        #endregion Boilerplates

        #region UI helpers

        /// <summary>
        /// Reads generation options in two shapes. An array of more than one element is positional:
        /// an optional leading Guid for the medication history filter, then up to five booleans for
        /// lab, private, refill and struck-out visits and confidential comments. A single element
        /// that is an RPNOptions replaces rpnOptions outright.
        /// </summary>
        private void GetGenerationOptions(object[] userOptions)
        {
            int idx = 0;
            if (userOptions.Length > 1)
            {
                if (userOptions[0] is Guid)
                {
                    // Worked case: for a Guid followed by five booleans (length 6), idx becomes 1
                    // here, and the checks below then read indexes 1 through 5, one flag each.
                    rpnOptions.MedicationHxFilterUid = (Guid)userOptions[idx];
                    idx++;
                }

                if (userOptions.Length > idx + 1)
                {
                    // The first three flags need an element after the current one (Length > idx +
                    // 1); the last two only need the current one (Length >= idx + 1). For five
                    // booleans without a Guid, indexes 0 to 4 are read in order.
                    rpnOptions.ShowLabVisits = (bool)userOptions[idx++];
                }

                if (userOptions.Length > idx + 1)
                {
                    rpnOptions.ShowPrivateVisits = (bool)userOptions[idx++];
                }

                if (userOptions.Length > idx + 1)
                {
                    rpnOptions.ShowRefillVisits = (bool)userOptions[idx++];
                }

                if (userOptions.Length >= idx + 1)
                {
                    rpnOptions.ShowStruckOutVisits = (bool)userOptions[idx++];
                }

                if (userOptions.Length >= idx + 1)
                {
                    rpnOptions.IncludeConfidentialComments = (bool)userOptions[idx++];
                }
            }
            else if (userOptions[0] is RPNOptions)
            {
                // A single-element array holding anything other than RPNOptions leaves rpnOptions
                // unchanged.
                rpnOptions = (RPNOptions)userOptions[0];
            }
        }

        #endregion UI helpers

        #region Output rules

        /// <summary>
        /// Each Need predicate returns its default when optionsSelected is empty, and otherwise
        /// tests whether the string contains its code. Matching is by plain substring, so "0209"
        /// satisfies both this method's "02" check and the "20" check below.
        /// </summary>
        bool NeedVisitInfo()
        {
            if (optionsSelected.Length == 0)
            {
                return true;
            }

            return (optionsSelected.Contains("06") || optionsSelected.Contains("07") || optionsSelected.Contains("08") || optionsSelected.Contains("19"));
        }


        bool NeedResultTracking()
        {
            if (optionsSelected.Length == 0)
            {
                return true;
            }
            return (optionsSelected.Contains("02"));
        }

        /// <summary>
        /// Unlike the other predicates, this one returns false for an empty option string, so
        /// messages appear only when "04" is requested.
        /// </summary>
        bool NeedMessageInfo()
        {
            if (optionsSelected.Length == 0)
            {
                return false;
            }
            return (optionsSelected.Contains("04"));
        }

        /// <summary>
        /// Empty options include health maintenance; otherwise only "20" turns it on.
        /// </summary>
        bool NeedHealthMaintenanceInfo()
        {
            if (optionsSelected.Length == 0)
            {
                return (true);
            }
            return (optionsSelected.Contains("20"));
        }

        bool NeedActiveProblems()
        {
            if (optionsSelected.Length == 0)
            {
                return true;
            }
            return (optionsSelected.Contains("09"));
        }

        bool NeedSurgicalHistory()
        {
            if (optionsSelected.Length == 0)
            {
                return true;
            }
            return (optionsSelected.Contains("11"));
        }

        bool NeedAllergiesHistory()
        {
            if (optionsSelected.Length == 0)
            {
                return true;
            }
            return (optionsSelected.Contains("13"));
        }

        bool NeedImmunizationHistory()
        {
            if (optionsSelected.Length == 0)
            {
                return true;
            }
            return (optionsSelected.Contains("14"));
        }

        bool NeedSocialHistory()
        {
            if (optionsSelected.Length == 0)
            {
                return true;
            }
            return (optionsSelected.Contains("15"));
        }

        bool NeedSpecialtyHistory()
        {
            if (optionsSelected.Length == 0)
            {
                return true;
            }
            return (optionsSelected.Contains("16"));
        }

        bool NeedPatientHistoryComment()
        {
            if (optionsSelected.Length == 0)
            {
                return true;
            }
            return (optionsSelected.Contains("17"));
        }


        /// <summary>
        /// The history predicates here and below follow the same rule: every section is included
        /// when no codes are given, and only the listed code enables its section otherwise.
        /// </summary>
        bool NeedMedicalHistory()
        {
            if (optionsSelected.Length == 0)
            {
                return true;
            }
            return (optionsSelected.Contains("21"));
        }

        bool NeedMedicationHistory()
        {
            if (optionsSelected.Length == 0)
            {
                return true;
            }
            return (optionsSelected.Contains("22"));
        }

        bool NeedFamilyHistory()
        {
            if (optionsSelected.Length == 0)
            {
                return true;
            }
            return (optionsSelected.Contains("23"));
        }

        bool NeedInfectionHistory()
        {
            if (optionsSelected.Length == 0)
            {
                return true;
            }
            return (optionsSelected.Contains("24"));
        }

        bool NeedGeneticScreening()
        {
            if (optionsSelected.Length == 0)
            {
                return true;
            }
            return (optionsSelected.Contains("25"));
        }

        bool NeedMenstrualHistory()
        {
            if (optionsSelected.Length == 0)
            {
                return true;
            }
            return (optionsSelected.Contains("28"));
        }

        bool NeedPregnancyHistory()
        {
            if (optionsSelected.Length == 0)
            {
                return true;
            }
            return (optionsSelected.Contains("29"));
        }

        bool NeedStandingOrderHistory()
        {
            if (optionsSelected.Length == 0)
            {
                return true;
            }
            return (optionsSelected.Contains("39"));
        }

        /// <summary>
        /// Case module data is included by default and otherwise needs code "40".
        /// </summary>
        bool NeedPatientCaseModuleData()
        {
            if (optionsSelected.Length == 0)
            {
                return true;
            }
            return (optionsSelected.Contains("40"));
        }

        #endregion Output rules

        #region XML output helpers

        /// <summary>
        /// Same as the full overload, but with no ChangeDate attribute.
        /// </summary>
        private void FormatElementCollectionFromList(XmlNode visitNode, string subNodePath, string collectionName, string entryName)
        {
            FormatElementCollectionFromList(visitNode, subNodePath, collectionName, entryName, "");
        }

        /// <summary>
        /// Splits the text of the node at subNodePath on the newline marker and writes one
        /// entryName element per piece inside a collectionName element. The marker is matched in
        /// InnerText, so it appears there as literal characters rather than as a child element. A
        /// missing node, or text without any marker, writes nothing.
        /// </summary>
        private void FormatElementCollectionFromList(XmlNode visitNode, string subNodePath, string collectionName, string entryName, string includeDate)
        {
            XmlNode node = visitNode.SelectSingleNode(subNodePath);

            if (node != null)
            {
                List<string> items = new List<string>();
                string data = node.InnerText;
                int fromIdx = 0;

                // Only text that ends in a marker becomes an item: "a<newline/>b<newline/>c"
                // yields "a" and "b", and the trailing "c" is dropped. Two markers in a row yield
                // an empty item.
                while ((fromIdx >= 0) && (fromIdx < data.Length))
                {
                    int newIdx = data.IndexOf(newlineInXml, fromIdx);
                    if (newIdx < 0)
                    {
                        break;
                    }
                    else
                    {
                        items.Add(data.Substring(fromIdx, newIdx - fromIdx));
                        fromIdx = newIdx + newlineInXml.Length;
                    }
                }
                // The collection element is written only when at least one item was found, so an
                // empty collection never appears.
                if (items.Count > 0)
                {
                    writer.WriteStartElement(collectionName);
                    // The ChangeDate attribute is added only when a non-empty date string is
                    // passed.
                    if (includeDate.Length > 0)
                    {
                        writer.WriteAttributeString("ChangeDate", includeDate);
                    }
                    foreach (string item in items)
                    {
                        FormatElement(entryName, item);
                    }
                    writer.WriteEndElement();
                }
            }
        }

        #endregion XML output helpers
        #endregion
        #endregion

        #endregion Methods
    }
}
