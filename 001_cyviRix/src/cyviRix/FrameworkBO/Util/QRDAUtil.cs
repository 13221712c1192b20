/*
 * Builds one patient's document as an XML string for a date range, a list of measure IDs and a
 * list of providers, driven by the mapping file QRDAFieldMapping.xml. GenerateDocument first calls
 * LoadObjects, which fills one ObjectContext with the patient's records. The mapping's section
 * elements are then walked by GenerateSection and FillValue, and leaf elements become output
 * through assignValues, ApplyFormatting and the lookup helpers. All output is appended to the
 * shared xmlCCD string, while missing required values and unparsable dates collect in shared
 * strings; if either is non-empty at the end, GenerateDocument throws instead of returning. Fields
 * are set per call and read by every helper, so calls on one instance must not overlap.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Neo.Core;
using Neo.Database;


using System.Xml;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Context;
using System.Text;

namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// Holds all per-run state in fields. GenerateDocument sets the dates, measures, providers and
    /// contexts, and the helpers read those fields rather than taking them as parameters.
    /// </summary>
    public class QRDAUtil
    {
        /// <summary>
        /// Reloaded on each GenerateDocument call. Load is given a relative path, so the file is
        /// found relative to the process's current directory.
        /// </summary>
        private  XmlDocument _fieldMapping = new XmlDocument();
        /// <summary>
        /// Counts missing required values found by FillValue and assignValues.
        /// </summary>
        int missingValueCount = 0;
        /// <summary>
        /// Running number for unparsable dates; validateDate uses it to number each row it adds to
        /// errors.
        /// </summary>
        int errorCount = 0;
        IDBContext dbContext;
        ObjectContext objectContext;
        /// <summary>
        /// The output under construction. GenerateDocument resets it to "&lt;CCD&gt;" and the
        /// helpers append to it in document order, so element nesting depends on each
        /// OpenParentNode being followed by its matching CloseParentNode.
        /// </summary>
        string xmlCCD;
        private const string STANDARD_DATE_FORMAT = "yyyyMMddHHmmss";
        private const string STANDARD_DATE_ONLY_FORMAT = "yyyyMMdd";
        /// <summary>
        /// Each missing field is appended with a trailing ", ". Nothing in the class clears this or
        /// errors, so they keep text from earlier GenerateDocument calls on the same instance, and
        /// any non-empty value makes GenerateDocument throw.
        /// </summary>
        string missingRequiredfields = "";
        /// <summary>
        /// Holds one HTML table row per unparsable date, built by validateDate.
        /// </summary>
        string errors = "";
        /// <summary>
        /// Set from the Filter attribute each time FillValue handles a node that has both Filter
        /// and Field, and read by getCodeSystemValue. A coded leaf therefore uses the filter of the
        /// last such node processed before it, not necessarily its own ancestor's.
        /// </summary>
        string NodeFilter;
        DateTime measureStartDate;
        DateTime measureEndDate;
        /// <summary>
        /// Comma-separated measure IDs. LoadObjects splits them to fetch ListUserDefinedData by
        /// DisplayOrder, and FillValue splits them to match InterfaceDataMapping.QRDAMeasure.
        /// </summary>
        string measureIDs;
        /// <summary>
        /// Comma-separated provider uids. LoadObjects splits them to fetch Provider rows; for
        /// ProviderFilter nodes each part goes through Guid.Parse, which throws FormatException on
        /// text that is not a Guid.
        /// </summary>
        string providerUid;
        
        /// <summary>
        /// Returns the finished XML text or throws. LoadObjects must run before the section walk
        /// because the later reads go through objectContext. The error check runs after the whole
        /// walk so that every problem is listed in one exception.
        /// </summary>
        public string GenerateDocument(Guid patientUid, DateTime startDate, DateTime endDate, string MeasureID, string provider)
        {
            this.measureStartDate = startDate;
            this.measureEndDate = endDate;
            measureIDs = MeasureID;
            providerUid = provider;
            // The object context created here is kept in the field, and every later lookup uses
            // it; Dispose releases it.
            dbContext = PRMServerContext.CurrentMaster.PrmDatabase;
            objectContext = dbContext.GetObjectContext("QRDA", true);
            // The patient is looked up by PersonUid in the new context; both LoadObjects and the
            // error message dereference it.
            Patient patient = new PatientFactory(objectContext).FindUnique("PersonUid = {0}", patientUid);

            _fieldMapping.Load("QRDAFieldMapping.xml");
            LoadObjects(objectContext,patient,startDate,endDate);  
            XmlNode rootNode = _fieldMapping.DocumentElement;
            // The XPath "//section" selects section elements at any depth, in document order; each
            // is written as one top-level component.
            XmlNodeList sectionNodeList = rootNode.SelectNodes("//section");

           
            // The fixed header elements come before any section, each as a CDATA element; the
            // message uid is newly generated on every call.
            xmlCCD = "<CCD>";
            xmlCCD += CreateNode("purpose", "Element", "string", "");
            xmlCCD += CreateNode("messageuid", "Element", "string", Guid.NewGuid().ToString());
            xmlCCD += CreateNode("messagename", "Element", "string", "HITSP C32 document using CCD R2");
            // This DocumentDateTime carries the full timestamp, while the Header section below
            // adds a second, date-only DocumentDateTime.
            xmlCCD += CreateNode("DocumentDateTime", "Element", "string", DateTime.Now.ToString(STANDARD_DATE_FORMAT));
            // The requested range is written date only, without time of day.
            xmlCCD += CreateNode("messageStartDate", "Element", "string", startDate.ToString(STANDARD_DATE_ONLY_FORMAT));
                        xmlCCD += CreateNode("messageEndDate", "Element", "string", endDate.ToString(STANDARD_DATE_ONLY_FORMAT));
            for (int i = 0; i < sectionNodeList.Count; i++)
            {
                // Each section becomes an element named by its type attribute, so every section in
                // the mapping needs that attribute.
                xmlCCD += OpenParentNode(sectionNodeList[i].Attributes["type"].Value, "Component");
                // Only a section whose type equals Header gets the extra DocumentDateTime as its
                // first child.
                if (sectionNodeList[i].Attributes["type"].Value.CompareTo("Header") == 0)
                {
                    xmlCCD += CreateNode("DocumentDateTime", "Element", "string", DateTime.Now.ToString(STANDARD_DATE_ONLY_FORMAT));
                }
                GenerateSection(sectionNodeList[i]);
                xmlCCD += CloseParentNode(sectionNodeList[i].Attributes["type"].Value);
            }
            xmlCCD += "</CCD>";

            string result = null;
            // The check runs only after the whole document is built, so one exception lists every
            // missing required field and every invalid date; in that case the built XML is
            // discarded.
            if (!string.IsNullOrEmpty(missingRequiredfields) || !string.IsNullOrEmpty(errors))
            {
                // The message starts with the patient's full name and adds one clause per
                // non-empty list; the errors clause holds the HTML rows made by validateDate.
                StringBuilder errorBuilder = new StringBuilder(string.Format("Error while creating QRDA for the Patient {0} ", patient.Person.FullName));
                if (!string.IsNullOrEmpty(missingRequiredfields))
                {
                    errorBuilder.Append(string.Format("Value for the below required fields are missing. Field name: {0} ", missingRequiredfields));
                }
                if (!string.IsNullOrEmpty(errors))
                {
                    errorBuilder.Append(string.Format("Invalid data found for the below fields. Field name: {0} ", errors));
                }
                throw new Exception(errorBuilder.ToString());
            }
            
            result = xmlCCD;
            return result;
        }

         /// <summary>
         /// Fills objectContext with the patient's data before any output is written. Most types
         /// follow the same pattern: UnMarkAsLoaded, fetch with ReplaceObjects or factory lookups,
         /// then MarkAsLoaded. FillValue later reads these types through GetLocalObjects and
         /// ObjectTable, so the output draws on what these fetches put into the context. Several
         /// fetches apply the date range. VisitCC, VisitHpi, VisitPE and the problem rows are
         /// limited only to completed visits.
         /// </summary>
         private void LoadObjects(ObjectContext objectContext, Patient patient,DateTime startDate,DateTime endDate)
        {
            FetchSpecification fs = null;
            // Each type unmarked here is marked as loaded again after the fetches below.
            objectContext.UnMarkAsLoaded(typeof(Provider));
            objectContext.UnMarkAsLoaded(typeof(Patient));
            objectContext.UnMarkAsLoaded(typeof(VisitProcedure));
            objectContext.UnMarkAsLoaded(typeof(VisitCC));
            objectContext.UnMarkAsLoaded(typeof(PatientHistory));
            objectContext.UnMarkAsLoaded(typeof(PracticeSettings));
            objectContext.UnMarkAsLoaded(typeof(AccountInsurance));
            objectContext.UnMarkAsLoaded(typeof(SIGDetail));
            objectContext.UnMarkAsLoaded(typeof(eRxOutbound));
            objectContext.UnMarkAsLoaded(typeof(ObservationValue));
            objectContext.UnMarkAsLoaded(typeof(PatientCaseModuleData));
            objectContext.UnMarkAsLoaded(typeof(ImmunizationHistory));
            objectContext.UnMarkAsLoaded(typeof(ClaimFormatValue));
            objectContext.UnMarkAsLoaded(typeof(Visit));
            objectContext.UnMarkAsLoaded(typeof(VisitDiagnosis));
            objectContext.UnMarkAsLoaded(typeof(RelAttachmentGroup));
            objectContext.UnMarkAsLoaded(typeof(ListUserDefinedData));
            objectContext.UnMarkAsLoaded(typeof(VisitHpi));
            objectContext.UnMarkAsLoaded(typeof(VisitPE));
            objectContext.UnMarkAsLoaded(typeof(PatientProblemDiagnosisHistory));
            // The lookup runs through objectContext while PracticeSettings is unmarked, before
            // that type is marked as loaded again.
            PracticeSettings practiceSetting = new PracticeSettingsFactory(objectContext).FindFirst("Name != {0}", null);
            
            
            // Selects values of four fixed observation items on any of the patient's visits, with
            // no date limit. The same four item ids appear again in the ObservationValue fetch
            // below.
            IEntityObjectList<ObservationValue> observationValues = new ObservationValueFactory(objectContext).Find("Visit.Patient.PersonUid={0} AND (ObservationItemUid={1} OR ObservationItemUid={2} OR ObservationItemUid={3}  OR ObservationItemUid={4})", patient.PersonUid, "00000000-0000-0000-7777-100000000070", "00000000-0000-0000-7777-100000000071", "00000000-0000-0000-7777-100000000073", "00000000-0000-0000-7777-100000000007");
            
            // Medications entered from a visit in the range. Two discontinue reasons are excluded,
            // and rows with no discontinue reason are kept by the separate null test.
            IEntityObjectList<RelPatientMedication> patientMedications = new RelPatientMedicationFactory(objectContext).Find("PatientUid = {0} AND ((MedicationSIG.DiscontinueReasonUid != {1} AND MedicationSIG.DiscontinueReasonUid != {2}) OR MedicationSIG.DiscontinueReasonUid=null) AND EnteredFromVisit.VisitDate >= {3} AND EnteredFromVisit.VisitDate <= {4}", 
                patient.PersonUid, "8F132A93-E4A7-4B45-BDBE-AC68E63B1ED4", "E322D823-F96D-4070-AF3B-AAB21B21E6A9",startDate,endDate);

            // For each medication, the SIG detail, the visit medication and the outbound
            // prescription are looked up through objectContext while SIGDetail and eRxOutbound are
            // still unmarked.
            foreach (RelPatientMedication relPatientMedication in patientMedications)
            {
                SIGDetail sigDetail = new SIGDetailFactory(objectContext).FindFirst("MedicationSIGUid = {0}",relPatientMedication.MedicationSIGUid);
                RelVisitMedication relVisitMedication = new RelVisitMedicationFactory(objectContext).FindFirst("RelVisitMedicationUid={0}", relPatientMedication.RelVisitMedicationUid);
                if (relVisitMedication != null)
                {
                    eRxOutbound erxOutbond = new eRxOutboundFactory(objectContext).FindFirst("RelVisitMedicationUid = {0}", relVisitMedication.RelVisitMedicationUid);
                }
            }
            
           
            fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap("Provider"));
            string providerCondition = "";
            List<object> providerParameters = new List<object>();
            // Builds an OR chain with one numbered placeholder per provider. For "a,b" the text
            // becomes " PersonUid = {0} OR  PersonUid = {1} OR " with parameters [a, b]. The
            // Substring below cuts the final "OR " so the chain ends in a term. An empty
            // providerUid still yields one term, compared with empty text.
            foreach (string provider in providerUid.Split(','))
            {
                providerCondition += string.Format(" {0} = {{{1}}} OR ", "PersonUid", providerParameters.Count);
                providerParameters.Add(provider);
            }
            providerCondition = providerCondition.Substring(0, providerCondition.Length - 3);
            // Qualifier.Format binds the placeholders to the parameter array, so provider values
            // travel as parameters rather than as text in the condition.
            fs.Qualifier = Neo.Core.Qualifier.Format(providerCondition, providerParameters.ToArray());
            objectContext.ReplaceObjects(fs);
            

            // The patient row is refetched, and the patient's history rows with no inactive date
            // are fetched next.
            fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap("Patient"));
            fs.Qualifier =Neo.Core.Qualifier.Format("PersonUid = {0}", patient.PersonUid);
            objectContext.ReplaceObjects(fs);
            fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap("PatientHistory"));
            fs.Qualifier = Neo.Core.Qualifier.Format("PatientUid = {0} AND InactiveDate=null", patient.PersonUid);
            objectContext.ReplaceObjects(fs);


            // ObservationOrder is unmarked and marked around its own fetch only. It takes the
            // patient's orders that have an observation, a result status of at least the Int16
            // passed as {4}, are neither deleted nor inactive, and belong to visits in the range,
            // sorted by result time.
            objectContext.UnMarkAsLoaded(typeof(ObservationOrder));
            fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap("ObservationOrder"));
            fs.Qualifier = Neo.Core.Qualifier.Format("PatientUid ={0} AND ObservationUid != {1} and ResultStatusID >= {4} and IsDelete = 0 and Inactive = 0 AND Visit.VisitDate >= {2} AND Visit.VisitDate <= {3}", patient.PersonUid, null, startDate,endDate, (Int16)7);
            fs.SortOrderings = new Neo.Core.PropertyComparer[] { new Neo.Core.PropertyComparer("ResultDateTime", Neo.Core.SortDirection.Ascending) };
            objectContext.ReplaceObjects(fs);
            objectContext.MarkAsLoaded(typeof(ObservationOrder));
            // Takes values either of qualifying orders for the patient or of the four fixed
            // observation items on the patient's visits, combined with the visit date terms, and
            // sorts them by the order's result date.
            fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap("ObservationValue"));
            fs.Qualifier = Neo.Core.Qualifier.Format("(ObservationOrder.ObservationUid != {0} and ObservationOrder.PatientUid ={1} and ObservationOrder.ResultStatusID >= {4} and ObservationOrder.IsDelete = 0 and ObservationOrder.Inactive = 0) Or ((ObservationItemUid='00000000-0000-0000-7777-100000000070' OR ObservationItemUid='00000000-0000-0000-7777-100000000071' OR ObservationItemUid='00000000-0000-0000-7777-100000000073' OR ObservationItemUid='00000000-0000-0000-7777-100000000007') And Visit.PatientUid = {1}) AND Visit.VisitDate >= {2} AND Visit.VisitDate <= {3}", null, patient.PersonUid, startDate, endDate, (Int16)7);
            fs.SortOrderings = new Neo.Core.PropertyComparer[] { new Neo.Core.PropertyComparer("ObservationOrder.ResultDate", Neo.Core.SortDirection.Ascending) };
            
            objectContext.ReplaceObjects(fs);
            
             // Takes the account period with no expiration date. If none exists, accountPeriod is
             // null and no insurance is loaded.
             AccountPeriod accountPeriod = patient.Person.MainAccount.AccountPeriodAccount.FindFirst("ExpirationDate = {0}", null);
            if (accountPeriod != null)
            {
            // Insurances of the open account period are fetched in DisplayOrder.
            fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap("AccountInsurance"));
            fs.Qualifier =Neo.Core.Qualifier.Format("AccountPeriodUid = {0}", accountPeriod.AccountPeriodUid);
            fs.SortOrderings = new Neo.Core.PropertyComparer[] { new Neo.Core.PropertyComparer("DisplayOrder", Neo.Core.SortDirection.Ascending) };
            objectContext.ReplaceObjects(fs);
            }
           

             // VisitCC, VisitHpi, VisitPE and patient-problem rows (IsPatientProblem = 1) come
             // from all of the patient's completed visits, with no date range.
             fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap("VisitCC"));
             fs.Qualifier = Neo.Core.Qualifier.Format("Visit.PatientUid = {0} And Visit.IsCompleted={1}", patient.PersonUid, true);
            objectContext.ReplaceObjects(fs);

            fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap("VisitHpi"));
            fs.Qualifier = Neo.Core.Qualifier.Format("Visit.PatientUid = {0} And Visit.IsCompleted={1}", patient.PersonUid,true);
            objectContext.ReplaceObjects(fs);
            fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap("VisitPE"));
            fs.Qualifier = Neo.Core.Qualifier.Format("Visit.PatientUid = {0} And Visit.IsCompleted={1}", patient.PersonUid,true);
            objectContext.ReplaceObjects(fs);
            fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap("PatientProblemDiagnosisHistory"));
            fs.Qualifier = Neo.Core.Qualifier.Format("Visit.PatientUid = {0} And Visit.IsCompleted={1} And IsPatientProblem = 1", patient.PersonUid,true);
            objectContext.ReplaceObjects(fs);
            
             fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap("PatientCaseModuleData"));
            // Only case-module rows named Estimated Delivery Date are fetched, for any of the
            // patient's cases.
            fs.Qualifier = Neo.Core.Qualifier.Format("PatientCase.PatientUid = {0} AND Name={1}", patient.PersonUid,"Estimated Delivery Date");
            objectContext.ReplaceObjects(fs);
                
            fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap("VisitProcedure"));
            // Only performed, not-deleted procedures on visits within the range.
            fs.Qualifier = Neo.Core.Qualifier.Format("Visit.PatientUid = {0} AND IsDelete=0 AND IsPerformed=1 AND Visit.VisitDate >= {1} AND Visit.VisitDate <= {2}", patient.PersonUid,startDate, endDate);
            objectContext.ReplaceObjects(fs);
            
            fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap("ImmunizationHistory"));
            fs.Qualifier = Neo.Core.Qualifier.Format("PatientUid = {0} And IsDelete = 0", patient.PersonUid);
            objectContext.ReplaceObjects(fs);


            
            // No qualifier is set, so every ClaimFormatValue row is fetched, not only the
            // patient's.
            fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap("ClaimFormatValue"));
            objectContext.ReplaceObjects(fs);

            fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap("Visit"));
            // Visits in the range, excluding one fixed visit type; the separate null test keeps
            // visits that have no type.
            fs.Qualifier = Neo.Core.Qualifier.Format("PatientUid = {0} AND VisitDate >= {1} AND VisitDate <= {2} AND (VisitTypeUid != {3} OR VisitTypeUid= null)", patient.PersonUid, startDate, endDate, new Guid("ADA7EB5D-FD9A-4E9F-88E5-84EDDA9EFC42"));
            objectContext.ReplaceObjects(fs);
            
            
            fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap("VisitDiagnosis"));
            fs.Qualifier = Neo.Core.Qualifier.Format("Visit.PatientUid = {0} AND IsDelete=0 AND Visit.VisitDate >= {1} AND Visit.VisitDate <= {2}", patient.PersonUid,startDate, endDate);
            objectContext.ReplaceObjects(fs);
            
            fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap("RelAttachmentGroup"));
            // The placeholders are numbered out of order: {1} is the fixed attachment type Guid
            // and {0} is the patient.
            fs.Qualifier = Neo.Core.Qualifier.Format("AttachmentGroup.AttachmentTypeUid={1} And PersonUid = {0}", patient.PersonUid, new Guid("10101011-0000-0000-0000-000000000101"));
            objectContext.ReplaceObjects(fs);
            string condition = "";
            // Uses the same OR-chain pattern as for providers, matching ListUserDefinedData by
            // DisplayOrder. For "1,5" it gives " DisplayOrder = {0} OR  DisplayOrder = {1} " with
            // the string parameters "1" and "5".
            string[] measureArray = measureIDs.Split(',');
            List<object> measureParameters = new List<object>();
            foreach (string measure in measureArray)
            {
                condition += string.Format(" {0} = {{{1}}} OR ", "DisplayOrder", measureParameters.Count);
                measureParameters.Add(measure);
            }
            if (condition.Length > 3)
            {
                condition = condition.Substring(0, condition.Length - 3);
                fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap("ListUserDefinedData"));
                fs.Qualifier = Neo.Core.Qualifier.Format(condition, measureParameters.ToArray());
                objectContext.ReplaceObjects(fs);
            }
            // Mark all the required data as loaded.
            objectContext.MarkAsLoaded(typeof(Patient));
            objectContext.MarkAsLoaded(typeof(VisitProcedure));
            objectContext.MarkAsLoaded(typeof(PatientHistory));
            objectContext.MarkAsLoaded(typeof(VisitCC));
            objectContext.MarkAsLoaded(typeof(PracticeSettings));
            objectContext.MarkAsLoaded(typeof(AccountInsurance));
            objectContext.MarkAsLoaded(typeof(SIGDetail));
            objectContext.MarkAsLoaded(typeof(eRxOutbound));
            objectContext.MarkAsLoaded(typeof(ObservationValue));
            objectContext.MarkAsLoaded(typeof(PatientCaseModuleData));
            objectContext.MarkAsLoaded(typeof(ImmunizationHistory));
            objectContext.MarkAsLoaded(typeof(ClaimFormatValue));
            objectContext.MarkAsLoaded(typeof(Visit));
            objectContext.MarkAsLoaded(typeof(VisitDiagnosis));
            objectContext.MarkAsLoaded(typeof(RelAttachmentGroup));
            objectContext.MarkAsLoaded(typeof(ListUserDefinedData));
            objectContext.MarkAsLoaded(typeof(VisitHpi));
            objectContext.MarkAsLoaded(typeof(VisitPE));
            objectContext.MarkAsLoaded(typeof(VisitPE));
            objectContext.MarkAsLoaded(typeof(PatientProblemDiagnosisHistory));


            //Getting the non Disease diagnosis data along with the answers, if any, from the history forms
            ObjectContext diagnosisContext = dbContext.GetObjectContext("tempContext", true);
            // The separate diagnosisContext keeps these rows out of objectContext; only their
            // Code9 values are kept. The query takes non-problem diagnoses that are active today
            // (no inactive date, or one after today) on visits in the range.
            IEntityObjectList<PatientProblemDiagnosisHistory> NonDiseaseDiagnosis = new PatientProblemDiagnosisHistoryFactory(diagnosisContext).Find("IsPatientProblem = 0 AND PatientUid = {0}  And (InactiveDate = null or InactiveDate > {1}) AND Visit.VisitDate >= {2} AND Visit.VisitDate <= {3}", patient.PersonUid, NeoDate.Today,startDate, endDate);
            ArrayList code9 = new ArrayList();
            foreach (var code in NonDiseaseDiagnosis)
            {
                // Sort runs before every BinarySearch because Add appends at the end and
                // BinarySearch needs a sorted list. A negative result means the code is not yet
                // present, so code9 ends up holding each distinct Code9 once.
                code9.Sort();
                if (code9.BinarySearch(code.Code9) < 0)
                {
                    code9.Add(code.Code9);
                }
            }
            // The temporary context is disposed before the lookups go back to the live context.
            diagnosisContext.Dispose();
            // While the type is unmarked, one FindFirst per distinct code queries objectContext
            // for a row whose Code equals the collected text and that is active today, without the
            // visit date range. Each code therefore adds at most one row alongside the problem
            // rows fetched above.
            objectContext.UnMarkAsLoaded(typeof(PatientProblemDiagnosisHistory));
            foreach (var code in code9)
            {
                PatientProblemDiagnosisHistory prob = new PatientProblemDiagnosisHistoryFactory(objectContext).FindFirst("IsPatientProblem = 0 AND PatientUid = {0}  And Code = {1} And (InactiveDate = null or InactiveDate > {2})", patient.PersonUid, code.ToString(), NeoDate.Today);
            }
            objectContext.MarkAsLoaded(typeof(PatientProblemDiagnosisHistory));
            // A second temporary context collects question uids without filling objectContext.
            ObjectContext tempContext = dbContext.GetObjectContext("temporaryContext", true);

            // Getting the questions from the forms which are answered.
            IEntityObjectList<PatientHistoryDetail> unAnsweredData = new PatientHistoryDetailFactory(tempContext).Find("PatientHistory.PatientUid = {0}  And PatientHistory.InactiveDate = null And AnswerUid != null", patient.PersonUid);
            // Distinct uids of questions that have at least one answered detail, deduplicated with
            // the same sort-then-search pattern.
            ArrayList answeredQuestions = new ArrayList();
            foreach (var data in unAnsweredData)
            {
                answeredQuestions.Sort();
                if (answeredQuestions.BinarySearch(data.QuestionUid) < 0)
                {
                    answeredQuestions.Add(data.QuestionUid);
                }
            }


            // Getting the questions from the forms which are not answered.
            ArrayList unansweredQuestions = new ArrayList();
            // The variable is reused for detail rows that have no answer. A question goes to
            // unansweredQuestions only when it has no answered detail at all. That list is not
            // searched before Add, so a question appears once for each of its unanswered details.
            unAnsweredData = new PatientHistoryDetailFactory(tempContext).Find("PatientHistory.PatientUid = {0}  And PatientHistory.InactiveDate = null And AnswerUid = null", patient.PersonUid);
            foreach (var data in unAnsweredData)
            {
                // answeredQuestions does not change in this loop; Sort keeps the BinarySearch
                // precondition.
                answeredQuestions.Sort();
                if (answeredQuestions.BinarySearch(data.QuestionUid) < 0)
                {
                    unansweredQuestions.Add(data.QuestionUid);
                }
            }
            tempContext.Dispose();
            
            // PatientHistoryDetail is unmarked so the lookups below run against objectContext, and
            // it is marked as loaded at the end. Answered details are looked up first, then
            // unanswered ones.
            objectContext.UnMarkAsLoaded(typeof(PatientHistoryDetail));
            // reloading all the answered questions in the live context.
            
            foreach (var data in answeredQuestions)
            {
                // Each stored question uid is turned into text and back into a Guid for the query;
                // each detail found is then looked up again by its own uid.
                unAnsweredData = new PatientHistoryDetailFactory(objectContext).Find("PatientHistory.PatientUid = {0}  And PatientHistory.InactiveDate = null And QuestionUid = {1} And AnswerUid != null", patient.PersonUid, new Guid(data.ToString()));
                foreach (PatientHistoryDetail phd in unAnsweredData)
                {
                    PatientHistoryDetail details = new PatientHistoryDetailFactory(objectContext).FindFirst("PatientHistoryDetailUid = {0}", phd.PatientHistoryDetailUid);
                }
            }
            // reloading the rest of the questions which dont have response to it.
            foreach (var data in unansweredQuestions)
            {
                unAnsweredData = new PatientHistoryDetailFactory(objectContext).Find("PatientHistory.PatientUid = {0} And PatientHistory.InactiveDate = null And QuestionUid = {1} And AnswerUid = null", patient.PersonUid, new Guid(data.ToString()));
                foreach (PatientHistoryDetail phd in unAnsweredData)
                {
                    PatientHistoryDetail details = new PatientHistoryDetailFactory(objectContext).FindFirst("PatientHistoryDetailUid = {0}", phd.PatientHistoryDetailUid);
                }
            }


            objectContext.MarkAsLoaded(typeof(PatientHistoryDetail));
            
        }


        
        /// <summary>
        /// Walks the direct children of one section and skips XML comments by the case-insensitive
        /// name #comment. Each child starts with no current business object, so its leaves fall
        /// back to the first object of their type in getObjectValue.
        /// </summary>
        private void GenerateSection(XmlNode sectionNode)
        {
            foreach (XmlNode childNode in sectionNode.ChildNodes)
            {
                if (string.Compare(childNode.Name, "#comment", true) ==0)
                {
                    continue;
                }
                FillValue(childNode, null);
            }
        }

        /// <summary>
        /// Recursive worker for the mapping tree. A node with no child nodes is a leaf and is
        /// written by assignValues; because element text counts as a child node, leaves must carry
        /// their data in attributes. A node with RepeatBusinessObject writes one copy of itself per
        /// matching object and passes that object down as the current entity. Any other node wraps
        /// its children and passes its own entityObject through unchanged.
        /// </summary>
        private void FillValue(XmlNode childNode, IEntityObject entityObject)
        {
            if (childNode.ChildNodes.Count == 0)
            {
                assignValues(childNode, entityObject);
            }
            else
            {
                if (childNode.Attributes["RepeatBusinessObject"] != null)
                {
                    // objects is chosen in one of three ways: by a built condition when Filter is
                    // present; by Condition alone when only that is present; otherwise every
                    // object of the named type in objectContext's ObjectTable.
                    IList objects = null;
                    if (childNode.Attributes["Filter"] != null)
                    {
                        FetchSpecification fs = null;
                        fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap(childNode.Attributes["RepeatBusinessObject"].Value));
                        string condition = "";
                        if (childNode.Attributes["Field"] != null)
                        {
                            // With a Field attribute, the allowed codes come from
                            // InterfaceDataMapping rows whose Name equals the Filter value and
                            // whose QRDAMeasure is one of the measures. Parameter {0} is the
                            // filter, so measure placeholders start at {1}. For filter F and
                            // measures "2,9" the query is Name = {0} AND ( QRDAMeasure = {1} OR
                            // QRDAMeasure = {2} ) with [F, "2", "9"].
                            string measures = "";
                            string[] measureArray = measureIDs.Split(',');
                            List<object> filterParameters = new List<object>();
                            filterParameters.Add(childNode.Attributes["Filter"].Value);
                            foreach (string measure in measureArray)
                            {
                                measures += string.Format(" {0} = {{{1}}} OR ", "QRDAMeasure", filterParameters.Count);
                                filterParameters.Add(measure);
                            }

                            if (measures.Length > 3)
                            {
                                measures = measures.Substring(0, measures.Length - 3);
                            }

                            // The doubled braces survive string.Format as a literal {0}, which
                            // Find later binds to the Filter value.
                            string filter = string.Format("Name = {{0}} AND ( {0} ) ", measures);

                            IEntityObjectList<InterfaceDataMapping> dataMappings = new InterfaceDataMappingFactory(this.objectContext).Find(filter, filterParameters.ToArray());
                            // NodeFilter stays set for every later coded leaf, including leaves
                            // outside this node.
                            NodeFilter = childNode.Attributes["Filter"].Value;
                            foreach (InterfaceDataMapping dataMapping in dataMappings)
                            {
                                // Each mapped PRMCode becomes a quoted term on the node's Field,
                                // for example Code = 'A' OR Code = 'B' OR ; here the codes go into
                                // the condition text itself, not into a parameter list.
                                condition += string.Format("{0} = '{1}' OR ", childNode.Attributes["Field"].Value, dataMapping.PRMCode);
                            }
                            if (condition.Length <= 3)
                            {
                                condition = string.Format("QRDA Empty OR "); // if the condition does'nt apply for a provider then we do not want any value for that node from the business object so adding a value which is never equal to blank value 'QRDA Empty'
                            }
                        }
                        // Drops the trailing "OR " left by the loops; the no-mapping marker
                        // becomes "QRDA Empty ".
                        if (condition.Length > 3)
                        {
                            condition = condition.Substring(0, condition.Length - 3);
                        }

                        // Adds one quoted term per provider on the named column, with each uid
                        // normalized by Guid.Parse. The provider group is ANDed with any condition
                        // already built.
                        if (childNode.Attributes["ProviderFilter"] != null)
                        {
                            
                            string filterProviders = "";
                            string[] providers = providerUid.Split(',');
                            if (providers.Length > 0)
                            {
                                foreach (string provider in providers)
                                {
                                    filterProviders += string.Format(" {0} = '{1}' OR ", childNode.Attributes["ProviderFilter"].Value, Guid.Parse(provider).ToString());
                                }
                                if (filterProviders.Length > 3)
                                {
                                    filterProviders = filterProviders.Substring(0, filterProviders.Length - 3);
                                }
                            }

                            if (condition.Length > 0)
                            {
                                condition = "(" + condition + ") AND (" + filterProviders + ")";
                            }
                            else
                            {
                                condition = filterProviders;
                            }
                        }
                        // The Condition attribute is ANDed last, outside the parentheses, so it
                        // applies to the whole combined filter. It may hold {0} for the BaseColumn
                        // value that is substituted below.
                        if (childNode.Attributes["Condition"] != null)
                        {
                            if (condition.Length > 0)
                            {
                                condition = "(" + condition + ") AND " + childNode.Attributes["Condition"].Value;  // QRDA data mapping filter condition could be then be applicable only on the part of child node that has the condition
                            }
                            else
                            {
                                condition = childNode.Attributes["Condition"].Value;
                            }
                        }
                        // The marker survives the trimming and AND-joins above. A node whose
                        // mapping lookup found nothing therefore gets no objects and is treated
                        // like an empty result by the Required check below.
                        if (condition.Contains("QRDA Empty"))
                        {
                            objects = null; // no mapping applies, so no objects are taken for this node
                        }
                        else
                        {
                            if (condition.Length > 0)
                            {
                                // BaseColumn reads a property path from the current entityObject
                                // and places it into the condition's {0}. This needs a non-null
                                // entityObject, which only a node nested inside a repeat receives.
                                if (childNode.Attributes["BaseColumn"] != null)
                                {
                                    condition = string.Format(condition, entityObject.GetPropertyPath(childNode.Attributes["BaseColumn"].Value));
                                }
                                // Qualifier.Format gets no parameters here, so the condition must
                                // already hold its literal values. With an empty condition no
                                // qualifier is set, and every object of the type is a candidate.
                                fs.Qualifier = Neo.Core.Qualifier.Format(condition);
                            }

                            try
                            {
                                objects = (IList)objectContext.GetLocalObjects(fs);
                            }
                            catch (System.Exception err)
                            {
                                throw;
                            }
                        }
                    }
                    else if (childNode.Attributes["Condition"] != null)
                    {
                        // Condition without Filter: the same BaseColumn substitution and qualifier
                        // are applied, with no mapping or provider terms.
                        FetchSpecification fs = null;
                        fs = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap(childNode.Attributes["RepeatBusinessObject"].Value));
                        string condition = "";
                        if (childNode.Attributes["BaseColumn"] != null)
                        {
                            condition = string.Format(childNode.Attributes["Condition"].Value, entityObject.GetPropertyPath(childNode.Attributes["BaseColumn"].Value));
                        }
                        else
                        {
                            condition = childNode.Attributes["Condition"].Value;
                        }
                        if (condition.Length > 0)
                        {
                            fs.Qualifier = Neo.Core.Qualifier.Format(condition);
                        }

                        objects = this.objectContext.GetLocalObjects(fs);
                    }
                    else
                    {
                        // With neither Filter nor Condition, every object of the named type
                        // currently in objectContext's ObjectTable is repeated, in table order.
                        objects = this.objectContext.ObjectTable.GetObjects(childNode.Attributes["RepeatBusinessObject"].Value);
                    }
                    if (objects != null && objects.Count > 0)
                    {
                        // Each object yields a sibling element with the node's name, and its
                        // children are filled with that object as the current entity; for example,
                        // three visits give three sibling elements.
                        foreach (IEntityObject repeatObject in objects)
                        {
                            xmlCCD += OpenParentNode(childNode.Name, "Component");
                            foreach (XmlNode child in childNode)
                            {
                                if (string.Compare(child.Name, "#comment", true) == 0)
                                {
                                    continue;
                                }
                                FillValue(child, repeatObject);
                            }
                            xmlCCD += CloseParentNode(childNode.Name);
                        }
                    }
                    else
                    {
                        // For an empty repeat, the presence of Required is enough, whatever its
                        // value, unlike leaves, which test Convert.ToBoolean. errMessage is read
                        // without a null check, so Required repeat nodes need it.
                        if (childNode.Attributes["Required"] != null)
                        {
                            missingValueCount++;
                            string field = childNode.Attributes["errMessage"].Value;
                            missingRequiredfields += string.Format("{0}, ", field);
                        }
                    }
                }
                else // normal business object
                {
                    // A grouping node is written once and hands its own entityObject to its
                    // children, so nested leaves keep the object of the enclosing repeat.
                    xmlCCD += OpenParentNode(childNode.Name, "Component");
                    foreach (XmlNode child in childNode)
                    {
                        if (string.Compare(child.Name, "#comment", true) == 0)
                        {
                            continue;
                        }
                        FillValue(child, entityObject);
                    }
                    xmlCCD += CloseParentNode(childNode.Name);
                }
            }

        }

        /// <summary>
        /// Writes one leaf, checking in order: PHI set to true writes an empty element; otherwise
        /// Constant writes its text; otherwise BusinessObject and Field read a value from the
        /// current object. A leaf with none of these writes nothing. For a value that is read,
        /// Format, codeSystem and the Required check are applied in that order.
        /// </summary>
        private void assignValues(XmlNode childNode, IEntityObject entityObject)
        {

            // Convert.ToBoolean accepts only true/false text, ignoring case, so PHI must hold one
            // of those. A true value blanks the element instead of reading data.
            if (childNode.Attributes["PHI"] != null && Convert.ToBoolean(childNode.Attributes["PHI"].Value)) // For Patient Related Information
            {
                xmlCCD += CreateNode(childNode.Name, "Element", "string", "");
                return;
            }

            if (childNode.Attributes["Constant"] != null) // For Constants that never change
            {
                xmlCCD += CreateNode(childNode.Name, "Element", "string", childNode.Attributes["Constant"].Value);
                return;
            }

            // The test passes if either attribute is present, but both are read below, so a
            // business-object leaf needs BusinessObject and Field together.
            if (childNode.Attributes["BusinessObject"] != null || childNode.Attributes["Field"] != null) // For business objects
            {
                string businessObject = childNode.Attributes["BusinessObject"].Value;
                string field = childNode.Attributes["Field"].Value;
                string value = null;
                string value1 = null;
                string value2 = null;
                string valueText = null;
                // getObjectValue returns "" rather than null when there is no object or no value.
                value = getObjectValue(businessObject, field, entityObject);

                // For cases where we need to send the time span between 2 dates
                if (childNode.Attributes["Field1"] != null)
                {
                    
                    // Field1 and Field2 are read from the same object. They are joined to value
                    // only inside the Format block; without Format, Field1 serves only as the
                    // initial display name and Field2 goes unused.
                    value1 = getObjectValue(businessObject, childNode.Attributes["Field1"].Value, entityObject);
                }
                if (childNode.Attributes["Field2"] != null)
                {
                    
                    value2 = getObjectValue(businessObject, childNode.Attributes["Field2"].Value, entityObject);
                }

                string errMsg = "";
                if (childNode.Attributes["errMessage"] != null)
                {
                    errMsg = childNode.Attributes["errMessage"].Value;
                }
                // Date formats are validated first: an unparsable date is logged in errors and
                // replaced by "", which ApplyFormatting turns into "". ##DATEBETWEEN## also
                // validates the Field1 value.
                if (childNode.Attributes["Format"] != null)
                {
                    switch (childNode.Attributes["Format"].Value)// Applying the required format of the object
                    {
                            case "##DATEBETWEEN##":
                            {
                                value = validateDate(value, businessObject, field, errMsg);
                                value1 = validateDate(value1, businessObject, field, errMsg);
                                 break;
                            }
                            case "##DATE_ONLY##":
                            case "##DATETIME##":
                            {
                                value = validateDate(value, businessObject, field, errMsg);
                                break;
                            }
                    }
                    // sending the formatted date with the value of the other columns from the business object all the columns are seperated by '|' for time spans and for getting the right value
                    if (childNode.Attributes["Field1"] != null)// This column will be the end date
                    {
                        // Each joined part keeps its position: with Field1 and Field2 the value
                        // becomes value|value1|value2, which ##PREGNANCY## and ##DATEBETWEEN##
                        // split by index. A joined value always contains '|', so it is never empty
                        // and ApplyFormatting always runs its case.
                        value = string.Format("{0}|{1}", value, value1);
                    }
                    if (childNode.Attributes["Field2"] != null) //the value of the DateCompleted column
                    {
                        value = string.Format("{0}|{1}", value,value2);
                    }
                    valueText = value; // this is represents the raw data and will be used to match the display name of any coded value of CCDA
                    value = ApplyFormatting(value, childNode.Attributes["Format"].Value);
                }
                // Coded leaves map the formatted value through InterfaceDataMapping, scoped by
                // NodeFilter. An extra element named with a DisplayName suffix (routeDisplayName
                // for a node named route) is written just before the coded element. With no
                // mapping found, the code stays as the value and the display name stays as the
                // Field1 value.
                if (childNode.Attributes["codeSystem"] != null)
                {
                    string displayName = value1;
                    value = getCodeSystemValue(value, childNode.Attributes["codeSystem"].Value, ref displayName);
                    xmlCCD += CreateNode(string.Format("{0}{1}", childNode.Name, "DisplayName"), "Element", "string", displayName);
                }


                xmlCCD += CreateNode(childNode.Name, "Element", "string", value);

                // The check runs after the element is written, so the empty element stays in the
                // output and the field is only listed. An errMessage may contain [0], which is
                // replaced by the raw joined value; with no Format, valueText is null and the
                // marker is removed. Without errMessage the entry reads BusinessObject.Field.
                if (childNode.Attributes["Required"] != null && Convert.ToBoolean(childNode.Attributes["Required"].Value) && string.IsNullOrEmpty(value))
                {
                    missingValueCount++;
                    string field1 = childNode.Attributes["errMessage"] != null ? childNode.Attributes["errMessage"].Value : "";
                    // For the Alert message, using the actual message of the error
                    field1 = field1.Replace("[0]", valueText);
                    if (string.IsNullOrEmpty(field1))
                    {
                        field1 = string.Format("{0}.{1}", businessObject, field);
                    }
                    missingRequiredfields += string.Format("{0}, ", field1);
                }
            }
        }

        /// <summary>
        /// Runs the database command with the patient uid and the measure range taken from the
        /// fields. Only a string scalar is returned; any other result gives "".
        /// </summary>
        private string getSmokingCessation(string PatientUid)
        {
            string result = "";
            DbObjectContextCommand dbCommand = new DbObjectContextCommand("[IsSmokingCessationPrinted]");
            dbCommand.AddParameter("@PatientUid", PatientUid);
            dbCommand.AddParameter("@StartDate", measureStartDate);
            dbCommand.AddParameter("@EndDate", measureEndDate);
            object results = this.objectContext.ExecuteScalar(dbCommand);
            if (results is string)
            {
                result = results.ToString();
            }
            return result;
        }

        /// <summary>
        /// Runs GetSNOMEDValue with the icd9 text; a non-string result gives "".
        /// </summary>
        private string getSNOMEDCode(string icd9)
        {
            string result = "";
            DbObjectContextCommand dbCommand = new DbObjectContextCommand("GetSNOMEDValue");
            dbCommand.AddParameter("@icd9", icd9);
            object results = this.objectContext.ExecuteScalar(dbCommand);
            if (results is string)
            {
                result = results.ToString();
            }
            return result;
        }
        private string getDiseaseCode(string AnserUid)
        {
            string result = "";
            DbObjectContextCommand dbCommand = new DbObjectContextCommand("GetDiseaseDiagnosisCode");
            dbCommand.AddParameter("@AnswerUid", AnserUid);
            object results = this.objectContext.ExecuteScalar(dbCommand);
            if (results is string)
            {
                result = results.ToString();
            }
            return result;
        }
        private string getDiseaseName(string AnserUid)
        {
            string result = "";
            DbObjectContextCommand dbCommand = new DbObjectContextCommand("GetDiseaseDiagnosisDesc");
            dbCommand.AddParameter("@AnswerUid", AnserUid);
            object results = this.objectContext.ExecuteScalar(dbCommand);
            if (results is string)
            {
                result = results.ToString();
            }
            return result;
        }

        
        private string getRxNormCode(string mnid)
        {
            string result = "";
            DbObjectContextCommand dbCommand = new DbObjectContextCommand("GetRxNormValue");
            dbCommand.AddParameter("@mnid", mnid);
            object results = this.objectContext.ExecuteScalar(dbCommand);
            if (results is string)
            {
                result = results.ToString();
            }
            return result;
        }
        /// <summary>
        /// Reads the route answer from the procedure-note XML. That answer must be a
        /// ListUserDefinedData Guid. Its name is then mapped to a code through InterfaceDataMapping
        /// under the fixed root id. A note with no Route control throws; an unknown name in the
        /// mapping gives no code.
        /// </summary>
        private string getRoute(string strUserDefinedProcedureNoteXML)
        {
            string result = "";
            string routeUid = "";
            XmlDocument userDefinedProcedureNoteDocument = new XmlDocument();
            userDefinedProcedureNoteDocument.LoadXml(strUserDefinedProcedureNoteXML);

            // Here Name is matched as child element text, not as an attribute. The first Control
            // in document order whose Name starts with Route is used.
            XmlNode xmlNodeControl = userDefinedProcedureNoteDocument.DocumentElement.SelectSingleNode("//Control[starts-with(Name, 'Route')]");
            routeUid = xmlNodeControl.SelectSingleNode("./Answer").InnerText;

            // An empty answer skips both lookups and returns "".
            if (!string.IsNullOrEmpty(routeUid))
            {
                ListUserDefinedData route = new ListUserDefinedDataFactory(objectContext).FindObject(new Guid(routeUid));
                result = route.Name;
            }
            if (!string.IsNullOrEmpty(result))
            {
                InterfaceDataMapping mapping = new InterfaceDataMappingFactory(objectContext).FindFirst("Rootid={0} and PRMCode={1}", "2.16.840.1.113883.5.112", result);
                result = mapping != null ? mapping.CCDCode : "";
            }
            return result;
        }

        /// <summary>
        /// Only checks that the text parses. DateTime.Parse uses the current culture, and the
        /// parsed result is discarded, so a valid input is returned unchanged. On failure,
        /// errorCount rises and a numbered HTML row with errMsg and the bad text is added to
        /// errors; the first bad value in a run gives row 1.
        /// </summary>
        private string validateDate(string value, string bo, string field,string errMsg)
        {
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    DateTime datetimevalue = DateTime.Parse(value);
                }
                catch (Exception e) // Trapping the all the wrong values that wont fit into the date format when send to the dateformat for conversion
                {
                    errorCount++;
                    errors += string.Format("<tr bgcolor='#FFFFFF'><td halign='center'>{0}</td><td> {1} </td><td>{2}</td></tr>", errorCount.ToString(), errMsg, value);
                    value = "";
                }
            }
            return value;
        }
        /// <summary>
        /// Returns the integer result of GetSIGCount for the patient within the measure range, as
        /// text; a non-int result gives "". GetVisitSIGCount below does the same for one visit,
        /// without dates.
        /// </summary>
        private string GetSIGCount(string patientuid)
        {
            string result = "";
            DbObjectContextCommand dbCommand = new DbObjectContextCommand("GetSIGCount");
            dbCommand.AddParameter("@patientuid", patientuid);
            dbCommand.AddParameter("@StartDate", measureStartDate);
            dbCommand.AddParameter("@EndDate", measureEndDate);
            object results = this.objectContext.ExecuteScalar(dbCommand);
            if (results is int)
            {
                result = results.ToString();
            }
            return result;
        }
        private string GetVisitSIGCount(string visituid)
        {
            string result = "";
            DbObjectContextCommand dbCommand = new DbObjectContextCommand("GetVisitSIGCount");
            dbCommand.AddParameter("@visituid", visituid);
            object results = this.objectContext.ExecuteScalar(dbCommand);
            if (results is int)
            {
                result = results.ToString();
            }
            return result;
        }

        /// <summary>
        /// Turns a raw value into output text according to the Format tag; matching ignores case
        /// because the tag is upper-cased. An empty value always gives "", so missing values stay
        /// empty for the Required check. An unknown tag returns the value unchanged.
        /// </summary>
        private string ApplyFormatting(string value, string type)
        {
            string result = "";
            if (!string.IsNullOrEmpty(value)) // applying the formatting only if the value is not null, so as to maintain the missing required values log
            {
                switch (type.ToUpper())
                {
                    case "##RESULTLOW##":
                        {
                            // Splits a range on '-': "3.5-7.0" gives 3.5 here and 7.0 for
                            // ##RESULTHIGH##. Without a dash, the low part is the whole value and
                            // the high part is "".
                            string[] arryQuantity = value.Split(new char[] { '-' });
                            result = arryQuantity[0];
                            break;
                        }
                    case "##RESULTHIGH##":
                        {
                            string[] arryQuantity = value.Split(new char[] { '-' });
                            if (arryQuantity.Length > 1)
                            {
                                result = arryQuantity[1];
                            }
                            break;
                        }
                    case "##REMOVESPACE##":
                        {
                            result = value.Replace(" ", "");
                            break;
                        }
                    case "##PREGNANCY##":
                        {
                            // Expects value|Field1|Field2. Part 1 is read in every case and part 2
                            // when the first two are empty, so the leaf needs Field1 and Field2.
                            // The date used is a delivery date in part 1; otherwise the
                            // prmTextBoxFinalEDD value from the case XML in part 0; otherwise part
                            // 2 plus 10 months. The result is Active when that date is today or
                            // later, and "" otherwise.
                            result = "";
                            string[] arryDate = value.Split(new char[] { '|' });
                            if (!string.IsNullOrEmpty(arryDate[1]))  // checking if there is an intended delivery date present
                            {
                                DateTime enddate = DateTime.Parse(arryDate[1]);
                                if (enddate.CompareTo(DateTime.Today) < 0)
                                {
                                    break;
                                }
                                result = "Active";

                            }
                            else if (!string.IsNullOrEmpty(arryDate[0]))
                            {
                                XmlDocument userDefinedProcedureNoteDocument = new XmlDocument();
                                userDefinedProcedureNoteDocument.LoadXml(arryDate[0]);
                                // Here the control is matched by its Name attribute under
                                // CaseTypeModule; the text Undetermined, in any case, gives "".
                                XmlNode xmlNodeControl = userDefinedProcedureNoteDocument.DocumentElement.SelectSingleNode("//CaseTypeModule/Control[@Name='prmTextBoxFinalEDD']");
                                string date = xmlNodeControl.Attributes["Value"].Value;
                                if (string.Compare(date,"Undetermined", true) == 0)
                                {
                                    break;
                                }
                                DateTime enddate = DateTime.Parse(date);
                                if (enddate.CompareTo(DateTime.Today) < 0)
                                {
                                    break;
                                }
                                result = "Active";
                            }
                            else if (!string.IsNullOrEmpty(arryDate[2]))  //if there is no intended date then the pregnancy is determined by adding months to the start date
                            {
                                // For a part-2 date eleven months before today, adding 10 months
                                // lands a month in the past, so the result is ""; a date eight
                                // months before today gives Active.
                                DateTime enddate = DateTime.Parse(arryDate[2]);
                                enddate = enddate.AddMonths(10);
                                if (enddate.CompareTo(DateTime.Today) < 0)
                                {
                                    break;
                                }
                                result = "Active";
                            }
                            break;
                        }
                    case "##DATEBETWEEN##":
                        {
                            // Expects start|end, so Field1 is required for part 1 to exist. A
                            // missing part stays DateTime.MinValue and counts as open. The result
                            // is No longer Active if the start is after today or the end is before
                            // today, and Active otherwise. For example, a start last year with no
                            // end gives Active, and an end yesterday gives No longer Active.
                            result = "";
                            string[] arryDate = value.Split(new char[] { '|' });
                            DateTime startdate = DateTime.MinValue;
                            DateTime enddate = DateTime.MinValue;
                            if (!string.IsNullOrEmpty(arryDate[0]))
                            {
                                startdate = DateTime.Parse(arryDate[0]);
                            }

                            if (!string.IsNullOrEmpty(arryDate[1]))
                            {
                                enddate = DateTime.Parse(arryDate[1]);
                            }

                            if (startdate.CompareTo(DateTime.Today) > 0 && enddate == DateTime.MinValue)
                            {
                                result = "No longer Active";
                                break;
                            }

                            if (startdate == DateTime.MinValue && enddate != DateTime.MinValue && enddate.CompareTo(DateTime.Today) < 0)
                            {
                                result = "No longer Active";
                                break;
                            }
                            if (((startdate != DateTime.MinValue) && (startdate.CompareTo(DateTime.Today) > 0)) || ((enddate != DateTime.MinValue) && (enddate.CompareTo(DateTime.Today) < 0)))
                            {
                                result = "No longer Active";
                                break;
                            }
                            result = "Active";
                            break;
                        }
                    case "##DATE_ONLY##":
                        {
                            // Re-formats to yyyyMMdd, or yyyyMMddHHmmss for ##DATETIME##; the text
                            // reaching here has already passed validateDate.
                            result = DateTime.Parse(value).ToString(STANDARD_DATE_ONLY_FORMAT);
                            break;
                        }
                    case "##DATETIME##":
                        {
                            result = DateTime.Parse(value).ToString(STANDARD_DATE_FORMAT);
                            break;
                        }
                    case "##RXNORM##":
                        {
                            result = getRxNormCode(value);
                            break;
                        }
                    case "##ROUTE##":
                        {
                            result = getRoute(value);
                            break;
                        }
                    case "##SNOMED##":
                        {
                            result = getSNOMEDCode(value);
                            break;
                        }
                    case "##CVXCODE##":
                        {
                            // Looks up the vaccine by exact name; a missing vaccine or a vaccine
                            // with no CVX code both give "".
                            ListTypeofVaccine vaccine = new ListTypeofVaccineFactory(objectContext).FindFirst("Name={0}", value);
                            if (vaccine != null)
                            {
                                result = vaccine.CVXCode == null ? "" : vaccine.CVXCode.Name;
                            }
                            break;
                        }
                    case "##PHONE##":
                        {
                            // Expects number or number|type. A type of fax, in any case, gives
                            // fax:number; any other type, or no type, gives tel:+1 followed by the
                            // number. An empty number gives "".
                            result = "";
                            string[] phone = value.Split(new char[] { '|' });
                            if (string.IsNullOrEmpty(phone[0])) // phone number has to have some value otherwsie the format wont be correct
                            {
                                break;
                            }
                            if (phone.Length > 1) // format= value|phoneType(phone, fax etc)
                            {
                                if (string.Compare(phone[1], "fax", true) == 0)  // phone type = fax
                                {
                                    result = string.Format("fax:{0}", phone[0]); // fax format is different
                                }
                                else
                                {
                                    result = string.Format("tel:+1{0}", phone[0]);
                                }

                            }
                            else // format= value
                            {
                                result = string.Format("tel:+1{0}", phone[0]);
                            }
                            break;
                        }
                    case "##UPPER##":
                        {
                            result = value.ToUpper();
                            break;
                        }
                    case "##SSN##":
                        {
                            // Strips dashes only; spaces and other separators remain.
                            result = value.Replace("-", "");
                            break;
                        }
                    case "##NPI##":
                        result = value;
                        break;
                    case "##ETIN##":
                        result = value;
                        break;
                    case "##DISEASE_NAME##":
                        {
                            result = getDiseaseCode(value);
                            break;
                        }
                    case "##DISEASE_DIAG_CODE9##":
                        {
                            result = getDiseaseName(value);
                            break;
                        }
                    // The value is passed as the patient uid; the measure range comes from the
                    // fields.
                    case "##SMOKINGCESSATION##":
                        {
                            result = getSmokingCessation(value.ToString());
                            break;
                        }  
                    case "##SIG_COUNT##":
                        {
                            result = GetSIGCount(value);
                            break;
                        }
                    case "##SIG_COUNT1##":
                        {
                            result = GetVisitSIGCount(value);
                            break;
                        }
                    default:
                        result = value;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads fieldName as a property path from the current object. With no current object
        /// (top-level leaves), the first object of businessObject's type in objectContext's
        /// ObjectTable is used; businessObject is ignored when an object is given. With no object
        /// at all the result is "", and Convert.ToString also turns a null property into "".
        /// </summary>
        private string getObjectValue(string businessObject, string fieldName, IEntityObject entityObject)
        {
            object result;
            if (entityObject == null)
            {
                IList objects = (IList)this.objectContext.ObjectTable.GetObjects(businessObject);
                if (objects.Count > 0)
                {
                    entityObject = (IEntityObject)objects[0];
                }
            }
            if (entityObject != null)
            {
                result = entityObject.GetPropertyPath(fieldName);
            }
            else
            {
                result = "";
            }
            return Convert.ToString(result);
        }
        /// <summary>
        /// Maps a value to a code within one code system, using NodeFilter as the mapping Name. An
        /// exact PRMCode match wins; otherwise the code system's default row for that Name is used.
        /// When either row is found, displayName becomes CCDPrintName and CCDCode is returned;
        /// otherwise displayName is left as passed in and value is returned unchanged.
        /// </summary>
        private string getCodeSystemValue(string value, string codeSystem, ref string displayName)
        {
            InterfaceDataMapping dataMapping = new InterfaceDataMappingFactory(objectContext).FindFirst("Rootid={0} AND PRMCode={1} AND Name={2}", codeSystem, value, NodeFilter);
            if (dataMapping == null)
            {
                // if the value was not found then use the default
                dataMapping = new InterfaceDataMappingFactory(objectContext).FindUnique("Rootid={0} AND IsDefault={1} AND Name={2}", codeSystem, true, NodeFilter);
            }

            if (dataMapping != null)
            {
                displayName = dataMapping.CCDPrintName;
                return dataMapping.CCDCode;
            }
            else
            {
                return value;   
            }
        }

        /// <summary>
        /// Every caller in this class passes "string", so values are written inside CDATA rather
        /// than escaped. For example, CreateNode("purpose", "Element", "string", "") gives
        /// &lt;purpose Type="Element"&gt;&lt;![CDATA[]]&gt;&lt;/purpose&gt;.
        /// </summary>
        private  string CreateNode(string NodeName, string NodeType, string ValueType, string Value)
        {
            return CreateNode(NodeName, NodeType, ValueType, Value, false);
        }



        /// <summary>
        /// The node name and type are inserted as given, so NodeName must be a valid XML element
        /// name. A ValueType other than string, in any case, appends Value as raw text.
        /// </summary>
        private string CreateNode(string NodeName, string NodeType, string ValueType, string Value, bool formatDateOnly)
        {
            string newNode = "<" + NodeName + " Type=\"" + NodeType + "\">";

            switch (ValueType.ToLower())
            {
                case "string":
                    newNode = newNode + "<![CDATA[" + Value + "]]>";
                    break;
                default:
                    newNode += Value;
                    break;

            }

            newNode += "</" + NodeName + ">";
            return newNode;
        }

        protected string CloseParentNode(string NodeName)
        {
            return "</" + NodeName + ">";
        }
        /// <summary>
        /// Open and close calls must pair up around every nested write, because xmlCCD is plain
        /// text and nothing checks the nesting.
        /// </summary>
        protected string OpenParentNode(string NodeName, string NodeType)
        {
            return "<" + NodeName + " Type=\"" + NodeType + "\">";
        }
        /// <summary>
        /// Disposes only the context held in objectContext, the one created by the most recent
        /// GenerateDocument call; LoadObjects disposes its temporary contexts itself.
        /// </summary>
        public void Dispose()
        {
            if (objectContext != null)
            {
                objectContext.Dispose();
            }
        }
    }
}
