/*
 * Builds a patient quality-report document as one XML string, driven by an XML field-mapping file
 * whose section elements and nested child elements decide which entity data is written and how.
 * GenerateDocument first loads the patient's related entities into a shared Neo object context
 * through LoadObjects. It then walks each mapping section with GenerateSection and the recursive
 * FillValue, which writes wrapper elements, repeats child elements once per matching entity, and
 * hands leaf elements to assignValues. Leaf values are read by property path, checked and reshaped
 * by validateDate and ApplyFormatting, and mapped to target codes through MU2_InterfaceDataMapping
 * rows or stored procedures. Missing required values and unparseable dates are gathered in
 * instance fields during the walk, and GenerateDocument throws one exception listing them instead
 * of returning the XML.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Neo.Core;
using Neo.Database;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;
using System.Collections;
using System.Xml;

namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// Keeps all per-document state in instance fields, so one instance builds one document at a
    /// time. GenerateDocument must run before any other member, because it sets the object context,
    /// the measure and provider lists and the mapping that the rest of the class reads.
    /// </summary>
    public class MUIIQRDAUtil
    {
        /// <summary>
        /// Incremented once per missing required value in FillValue and assignValues, alongside the
        /// entry added to missingRequiredfields.
        /// </summary>
        private int missingValueCount = 0;
        /// <summary>
        /// Running number for each date that fails to parse in validateDate; it becomes the first
        /// cell of that failure's row in errors.
        /// </summary>
        private int errorCount = 0;
        /// <summary>
        /// Comma-separated messages for required values that came out empty; any entry makes
        /// GenerateDocument throw. Nothing in the class clears it, so entries stay for the life of
        /// the instance.
        /// </summary>
        string missingRequiredfields = "";
        /// <summary>
        /// HTML table rows, one per unparseable date, appended by validateDate; a non-empty value
        /// also makes GenerateDocument throw and is copied into the exception message.
        /// </summary>
        string errors = "";
        /// <summary>
        /// Mapping document that drives the section walk; GenerateDocument loads it again from file
        /// on each call.
        /// </summary>
        XmlDocument _fieldMapping = new XmlDocument();
        /// <summary>
        /// Taken from the current master server's PrmDatabase; besides the main context,
        /// LoadObjects opens its two temporary contexts from it.
        /// </summary>
        private cyviRix.Framework.Interfaces.IDBContext dbContext;

        /// <summary>
        /// Main context named "QRDA": LoadObjects fills it, and every lookup during generation,
        /// including the stored-procedure calls, runs on it.
        /// </summary>
        private Neo.Core.ObjectContext objectContext;

        /// <summary>
        /// The output under construction: GenerateDocument resets it to the opening CCD tag and
        /// every writer method appends markup text, so the order of calls is the order of elements
        /// in the result.
        /// </summary>
        private string xmlCCD;

        /// <summary>
        /// Fourteen-digit layout with four-digit year, month, day, 24-hour hour, minutes and
        /// seconds, and no separators.
        /// </summary>
        private const string STANDARD_DATE_FORMAT = "yyyyMMddHHmmss";
        /// <summary>
        /// Eight-digit layout of year, month and day, used for date-only values.
        /// </summary>
        private const string STANDARD_DATE_ONLY_FORMAT = "yyyyMMdd";

        /// <summary>
        /// Filter attribute of the most recent repeat node that had both Filter and Field;
        /// getCodeSystemValue matches it against Name, so code lookups in leaves depend on which
        /// repeat node was processed last.
        /// </summary>
        private string NodeFilter;
        private DateTime measureStartDate;
        private DateTime measureEndDate;
        /// <summary>
        /// Comma-separated measure identifiers; each trimmed item is matched against DisplayOrder
        /// in LoadObjects and in FillValue.
        /// </summary>
        private string measureIDs;
        /// <summary>
        /// Comma-separated provider identifiers, split by LoadObjects and by repeat nodes that
        /// carry ProviderFilter; items are not trimmed.
        /// </summary>
        private string providerUid;

        /// <summary>
        /// Returns the whole document, or throws one Exception naming the patient and listing both
        /// kinds of problem; for example one missing field with errMessage "Birth date" adds "Value
        /// for the below required fields are missing. Field name: Birth date, ".
        /// </summary>
        public string GenerateDocument(Guid patientUid, DateTime startDate, DateTime endDate, string MeasureID, string provider)
        {
            this.measureStartDate = startDate;
            this.measureEndDate = endDate;
            this.measureIDs = MeasureID;
            this.providerUid = provider;
            // Must be set before LoadObjects, which opens temporary contexts from it.
            this.dbContext = Framework.Context.PRMServerContext.CurrentMaster.PrmDatabase;
            objectContext = dbContext.GetObjectContext("QRDA", true);

            // The patient's Person is used later for the account lookup in LoadObjects and for the
            // name in the error message.
            Patient patient = new PatientFactory(objectContext).FindUnique("PersonUid = {0}", patientUid);

            // Relative file name; loading replaces whatever the document held from an earlier
            // call.
            _fieldMapping.Load("MUIIQRDAFieldMapping.xml");
            // Loading must finish before sections are walked, because leaves and repeat nodes read
            // the entities this step places in objectContext.
            LoadObjects(objectContext, patient, startDate, endDate);

            XmlNode rootNode = _fieldMapping.DocumentElement;
            // The "//section" path picks section elements at any depth, in document order, and
            // each becomes one wrapper element named by its type attribute.
            XmlNodeList sectionNodes = rootNode.SelectNodes("//section");

            // Resetting here discards output from any earlier call on this instance.
            xmlCCD = "<CCD>";
            //Create Purpose element

            xmlCCD += CreateNode("purpose", "Element", "string", "");
            // A new random identifier per call, so two documents for the same inputs differ here
            // as well as in the timestamps.
            xmlCCD += CreateNode("messageuid", "Element", "string", System.Guid.NewGuid().ToString());
            xmlCCD += CreateNode("messagename", "Element", "string", "HITSP C32 document using CCD R2");
            // Full timestamp at the root; the Header section also gets a DocumentDateTime, but in
            // date-only form.
            xmlCCD += CreateNode("DocumentDateTime", "Element", "string", System.DateTime.Now.ToString(STANDARD_DATE_FORMAT));
            xmlCCD += CreateNode("messageStartDate", "Element", "string", startDate.ToString(STANDARD_DATE_ONLY_FORMAT));
            xmlCCD += CreateNode("messageEndDate", "Element", "string", endDate.ToString(STANDARD_DATE_ONLY_FORMAT));
            for (int i = 0; i < sectionNodes.Count; i++)
            {
                // Every section needs a type attribute, whose value is used directly as the
                // element name for both the opening and closing tag.
                xmlCCD += this.OpenParentNode(sectionNodes[i].Attributes["type"].Value, "Component");
                // Only the section whose type is Header gets the extra date-only DocumentDateTime,
                // written before its mapped children.
                if (sectionNodes[i].Attributes["type"].Value.CompareTo("Header") == 0)
                {
                    xmlCCD += CreateNode("DocumentDateTime", "Element", "string", System.DateTime.Now.ToString(STANDARD_DATE_ONLY_FORMAT));
                }
                // Appends the section's content between its opening and closing tags through
                // xmlCCD.
                GenerateSection(sectionNodes[i]);
                xmlCCD += this.CloseParentNode(sectionNodes[i].Attributes["type"].Value);
            }

            xmlCCD += "</CCD>";

            string retval = null;
            // Output is returned only when both problem lists are empty; on failure the XML
            // already built is discarded.
            if (!string.IsNullOrEmpty(missingRequiredfields) || !string.IsNullOrEmpty(errors))
            {
                StringBuilder errorMessage = new StringBuilder(string.Format("Error while creating QRDA for the Patient {0} ", patient.Person.FullName));
                if (!string.IsNullOrEmpty(missingRequiredfields))
                    errorMessage.Append(string.Format("Value for the below required fields are missing. Field name: {0} ", missingRequiredfields));
                if (!string.IsNullOrEmpty(errors))
                    errorMessage.Append(string.Format("Invalid data found for the below fields. Field name: {0} ", errors));

                throw new Exception(errorMessage.ToString());
            }
            else
                retval = xmlCCD;

            return retval;

        }

        /// <summary>
        /// Fills objectContext with every entity set the mapping reads. The common pattern is to
        /// unmark a type as loaded, run ReplaceObjects with a qualifier limited to this patient,
        /// and mark the type as loaded again. For PatientProblemDiagnosisHistory and
        /// PatientHistoryDetail, a temporary context first collects distinct keys, then per-key
        /// lookups run on objectContext while the type is unmarked.
        /// </summary>
        private void LoadObjects(Neo.Core.ObjectContext objectContext, Patient patient, DateTime startDate, DateTime endDate)
        {

            FetchSpecification fetchSpec = null;

            //Ready the objectContext
            objectContext.UnMarkAsLoaded(typeof(Provider));
            // Unmarking happens before any of the fetches below, so each of these types can be
            // read from the database during this method.
            objectContext.UnMarkAsLoaded(typeof(Patient));
            objectContext.UnMarkAsLoaded(typeof(VisitProcedure));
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
            objectContext.UnMarkAsLoaded(typeof(PatientProblemDiagnosisHistory));

            // Looks up the first PracticeSettings row with a non-null Name while that type is
            // still unmarked as loaded.
            PracticeSettings prac = new PracticeSettingsFactory(objectContext).FindFirst("Name != {0}", null);

            // Finds the patient's ObservationValue rows for four fixed ObservationItemUid values,
            // the same four that reappear in the ObservationValue fetch below.
            Neo.Core.IEntityObjectList<ObservationValue> BPObservation = new ObservationValueFactory(objectContext).Find("Visit.Patient.PersonUid={0} AND (ObservationItemUid={1} OR ObservationItemUid={2} OR ObservationItemUid={3}  OR ObservationItemUid={4})", patient.PersonUid, "00000000-0000-0000-7777-100000000070", "00000000-0000-0000-7777-100000000071", "00000000-0000-0000-7777-100000000073", "00000000-0000-0000-7777-100000000007");
            SIGDetail sigdetails = null;
            eRxOutbound eprescription = null;
            // Medications whose SIG has neither of two listed discontinue reasons, or no
            // discontinue reason at all; for each, its SIGDetail and any eRxOutbound row are
            // looked up while both types are unmarked.
            foreach (RelPatientMedication medication in new RelPatientMedicationFactory(objectContext).Find("PatientUid = {0} AND ((MedicationSIG.DiscontinueReasonUid != {1} AND MedicationSIG.DiscontinueReasonUid != {2}) OR MedicationSIG.DiscontinueReasonUid=null)", patient.PersonUid, "8F132A93-E4A7-4B45-BDBE-AC68E63B1ED4", "E322D823-F96D-4070-AF3B-AAB21B21E6A9"))
            {
                sigdetails = new SIGDetailFactory(objectContext).FindFirst("MedicationSIGUid = {0}", medication.MedicationSIGUid);
                RelVisitMedication visitmedication = new RelVisitMedicationFactory(objectContext).FindFirst("RelVisitMedicationUid={0}", medication.RelVisitMedicationUid);
                // The eRxOutbound lookup runs only when the medication has a visit-medication row.
                if (visitmedication != null)
                {
                    eprescription = new eRxOutboundFactory(objectContext).FindFirst("RelVisitMedicationUid = {0}", visitmedication.RelVisitMedicationUid);
                }
            }

            //Build the Fetchspecification
            fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap("Provider"));
            // Builds an OR list with one numbered placeholder per provider; for example "p1,p2"
            // gives " PersonUid = {0} OR  PersonUid = {1} OR ", and the Substring below removes
            // the final "OR ". Split on an empty string still yields one item, so there is always
            // at least one term.
            string providerCondition = "";
            List<object> providerParameters = new List<object>();
            foreach (string provider in providerUid.Split(','))
            {
                providerCondition += string.Format(" {0} = {{{1}}} OR ", "PersonUid", providerParameters.Count);
                providerParameters.Add(provider);
            }
            providerCondition = providerCondition.Substring(0, providerCondition.Length - 3);
            // Provider values go in as arguments rather than as text inside the qualifier.
            fetchSpec.Qualifier = Qualifier.Format(providerCondition, providerParameters.ToArray());
            // Runs the fetch and loads the resulting providers into objectContext.
            objectContext.ReplaceObjects(fetchSpec);

            fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap("Patient"));
            fetchSpec.Qualifier = Qualifier.Format("PersonUid = {0}", patient.PersonUid);
            objectContext.ReplaceObjects(fetchSpec);

            // Only history rows with no InactiveDate are loaded.
            fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap("PatientHistory"));
            fetchSpec.Qualifier = Qualifier.Format("PatientUid = {0} AND InactiveDate=null", patient.PersonUid);
            objectContext.ReplaceObjects(fetchSpec);


            // ObservationOrder gets its own unmark and mark around this one fetch, outside the
            // bulk lists at the start and end.
            objectContext.UnMarkAsLoaded(typeof(ObservationOrder));
            fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap("ObservationOrder"));
            // Excludes orders without an ObservationUid and deleted or inactive ones, and keeps
            // only those whose ResultStatusID is at least the short value passed.
            fetchSpec.Qualifier = Qualifier.Format("PatientUid ={0} AND ObservationUid != {1} and ResultStatusID >= {2} and IsDelete = 0 and Inactive = 0", patient.PersonUid, null, (short)7);
            // Rows are requested in ascending ResultDateTime order.
            fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("ResultDateTime", SortDirection.Ascending) };
            objectContext.ReplaceObjects(fetchSpec);
            objectContext.MarkAsLoaded(typeof(ObservationOrder));

            fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap("ObservationValue"));
            // Two alternatives joined by Or: values under an ObservationOrder passing the same
            // tests as the fetch above, or values with one of four fixed item identifiers on any
            // of the patient's visits. Argument {1}, the patient, is used in both halves.
            fetchSpec.Qualifier = Qualifier.Format("(ObservationOrder.ObservationUid != {0} and ObservationOrder.PatientUid ={1} and ObservationOrder.ResultStatusID >= {2} and ObservationOrder.IsDelete = 0 and ObservationOrder.Inactive = 0) Or ((ObservationItemUid='00000000-0000-0000-7777-100000000070' OR ObservationItemUid='00000000-0000-0000-7777-100000000071' OR ObservationItemUid='00000000-0000-0000-7777-100000000073' OR ObservationItemUid='00000000-0000-0000-7777-100000000007') And Visit.PatientUid = {1})", null, patient.PersonUid, (short)7);
            fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("ObservationOrder.ResultDate", SortDirection.Ascending) };
            objectContext.ReplaceObjects(fetchSpec);

            // This is the account period with no expiration date. If none exists, no insurance is
            // loaded.
            AccountPeriod accountPeriod = patient.Person.MainAccount.AccountPeriodAccount.FindFirst("ExpirationDate = {0}", null);
            if (accountPeriod != null)
            {
            // Insurances of that account period are requested in ascending DisplayOrder.
            fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap("AccountInsurance"));
            fetchSpec.Qualifier = Qualifier.Format("AccountPeriodUid = {0}", accountPeriod.AccountPeriodUid);
            fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("DisplayOrder", SortDirection.Ascending) };
            objectContext.ReplaceObjects(fetchSpec);
            }

            fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap("PatientProblemDiagnosisHistory"));
            // Only entries flagged IsPatientProblem that belong to completed visits of this
            // patient.
            fetchSpec.Qualifier = Qualifier.Format("Visit.PatientUid = {0} And Visit.IsCompleted={1} AND IsPatientProblem = 1", patient.PersonUid, true);
            objectContext.ReplaceObjects(fetchSpec);

            fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap("PatientCaseModuleData"));
            // Only module data named "Estimated Delivery Date" from this patient's cases.
            fetchSpec.Qualifier = Qualifier.Format("PatientCase.PatientUid = {0} AND Name={1}", patient.PersonUid, "Estimated Delivery Date");
            objectContext.ReplaceObjects(fetchSpec);

            fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap("VisitProcedure"));
            // Only procedures that are not deleted and are marked as performed.
            fetchSpec.Qualifier = Qualifier.Format("Visit.PatientUid = {0} AND IsDelete=0 AND IsPerformed=1", patient.PersonUid);
            objectContext.ReplaceObjects(fetchSpec);

            fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap("ImmunizationHistory"));
            fetchSpec.Qualifier = Qualifier.Format("PatientUid = {0} And IsDelete = 0", patient.PersonUid);
            objectContext.ReplaceObjects(fetchSpec);

            // No qualifier is set, so every ClaimFormatValue row is fetched, not only this
            // patient's.
            fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap("ClaimFormatValue"));
            objectContext.ReplaceObjects(fetchSpec);

            fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap("Visit"));
            // Keeps visits of every type but one, plus visits with no type; this identifier is
            // passed as a Guid, unlike the string identifiers used elsewhere.
            fetchSpec.Qualifier = Qualifier.Format("PatientUid = {0}  AND (VisitTypeUid != {1} OR VisitTypeUid= null)", patient.PersonUid, new Guid("ADA7EB5D-FD9A-4E9F-88E5-84EDDA9EFC42"));
            objectContext.ReplaceObjects(fetchSpec);

            fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap("VisitDiagnosis"));
            fetchSpec.Qualifier = Qualifier.Format("Visit.PatientUid = {0} AND IsDelete=0", patient.PersonUid);
            objectContext.ReplaceObjects(fetchSpec);

            fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap("RelAttachmentGroup"));
            // Placeholders are matched by index, so {1} takes the Guid and {0} the patient
            // regardless of their order in the text.
            fetchSpec.Qualifier = Qualifier.Format("AttachmentGroup.AttachmentTypeUid={1} And PersonUid = {0}", patient.PersonUid, new Guid("10101011-0000-0000-0000-000000000101"));
            objectContext.ReplaceObjects(fetchSpec);

            // Same OR-list technique as for providers, on DisplayOrder with trimmed measure IDs;
            // for example "1, 2" gives " DisplayOrder = {0} OR  DisplayOrder = {1} " with
            // arguments "1" and "2".
            string filter = "";
            List<object> measureArgs = new List<object>();
            string[] measureList = measureIDs.Split(',');
            foreach (string measureSel in measureList)
            {
                filter += " " + "DisplayOrder" + " = {" + measureArgs.Count + "} OR ";
                measureArgs.Add(measureSel.Trim());
            }
            // Split always yields at least one item, so this holds for every input; an empty
            // measureIDs gives one term whose argument is an empty string.
            if (filter.Length > 3)
            {
                filter = filter.Substring(0, (filter.Length - 3));

                fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap("ListUserDefinedData"));
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format(filter, measureArgs.ToArray());
                objectContext.ReplaceObjects(fetchSpec);
            }

            //Set the Objectcontext back to load them only once
            objectContext.MarkAsLoaded(typeof(Patient));
            objectContext.MarkAsLoaded(typeof(VisitProcedure));
            objectContext.MarkAsLoaded(typeof(PatientHistory));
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
            objectContext.MarkAsLoaded(typeof(PatientProblemDiagnosisHistory));


            //Finding PatientProblemDiagnosisHistory
            Neo.Core.ObjectContext objtempContext1 = dbContext.GetObjectContext("tempContext", true);

            // A separate context runs this broad query, so its rows do not go into objectContext.
            // It selects non-problem entries of the patient that have no InactiveDate or one after
            // today.
            IEntityObjectList<PatientProblemDiagnosisHistory> patientdiaghistorycollection1 = new PatientProblemDiagnosisHistoryFactory(objtempContext1).Find("IsPatientProblem = 0 AND PatientUid = {0}  And (InactiveDate = null or InactiveDate > {1})", patient.PersonUid, Neo.Core.NeoDate.Today);
            ArrayList alcollection1 = new System.Collections.ArrayList();
            foreach (PatientProblemDiagnosisHistory diagnosishistory in patientdiaghistorycollection1)
            {
                // Sorting before each BinarySearch keeps the search valid; a negative result means
                // the Code9 value is not present yet, so alcollection1 ends up holding each
                // distinct value once.
                alcollection1.Sort();
                if (alcollection1.BinarySearch(diagnosishistory.Code9) < 0)
                {
                    alcollection1.Add(diagnosishistory.Code9);
                }
            }

            // Disposed once the distinct codes have been copied into alcollection1.
            objtempContext1.Dispose();

            // Unmarked so the per-code lookups below can read from the database through
            // objectContext.
            objectContext.UnMarkAsLoaded(typeof(PatientProblemDiagnosisHistory));

            foreach (Object obj in alcollection1)
            {
                // Looks up at most one entry per collected Code9 value, matched against the Code
                // property, with the same activity test as the temporary query.
                PatientProblemDiagnosisHistory objDiagHistory1 = new PatientProblemDiagnosisHistoryFactory(objectContext).FindFirst("IsPatientProblem = 0 AND PatientUid = {0}  And Code = {1} And (InactiveDate = null or InactiveDate > {2})", patient.PersonUid, obj.ToString(), Neo.Core.NeoDate.Today);
            }

            objectContext.MarkAsLoaded(typeof(PatientProblemDiagnosisHistory));


            //Finding PatientHistory

            Neo.Core.ObjectContext objtempContext = dbContext.GetObjectContext("temporaryContext", true);

            // Answered details of the patient's active history, read in the second temporary
            // context.
            IEntityObjectList<PatientHistoryDetail> detailcollection = new PatientHistoryDetailFactory(objtempContext).Find("PatientHistory.PatientUid = {0}  And PatientHistory.InactiveDate= null And AnswerUid != null", patient.PersonUid);
            ArrayList alcollection = new System.Collections.ArrayList();
            foreach (PatientHistoryDetail phd in detailcollection)
            {
                // Same sort-then-search technique, keeping each distinct answered QuestionUid
                // once.
                alcollection.Sort();
                if (alcollection.BinarySearch(phd.QuestionUid) < 0)
                {
                    alcollection.Add(phd.QuestionUid);
                }
            }
            // Collects questions that have unanswered details; the BinarySearch checks
            // alcollection, the answered questions, so a question with any answered detail is left
            // out, while repeats within alcollection2 are not filtered.
            ArrayList alcollection2 = new System.Collections.ArrayList();
            detailcollection = new PatientHistoryDetailFactory(objtempContext).Find("PatientHistory.PatientUid = {0}  And PatientHistory.InactiveDate = null And AnswerUid = null", patient.PersonUid);
            foreach (PatientHistoryDetail phd in detailcollection)
            {
                alcollection.Sort();
                if (alcollection.BinarySearch(phd.QuestionUid) < 0)
                {
                    alcollection2.Add(phd.QuestionUid);
                }
            }
            objtempContext.Dispose();
            // PatientHistoryDetail is not in the bulk lists; it is unmarked only for the
            // per-question lookups that follow.
            objectContext.UnMarkAsLoaded(typeof(PatientHistoryDetail));
            foreach (Object obj in alcollection)
            {
                // Fetches each answered question's details on objectContext, turning the stored
                // QuestionUid back into a Guid through its string form.
                IEntityObjectList<PatientHistoryDetail> detailcollection1 = new PatientHistoryDetailFactory(objectContext).Find("PatientHistory.PatientUid = {0}  And PatientHistory.InactiveDate = null And QuestionUid = {1} And AnswerUid != null", patient.PersonUid, new Guid(obj.ToString()));
                foreach (PatientHistoryDetail phd in detailcollection1)
                {
                    // Each detail is then looked up again on objectContext by its own key.
                    PatientHistoryDetail detail1 = new PatientHistoryDetailFactory(objectContext).FindFirst("PatientHistoryDetailUid = {0}", phd.PatientHistoryDetailUid);
                }
            }
            // Same two-step lookup for questions that only have unanswered details.
            foreach (Object obj in alcollection2)
            {
                IEntityObjectList<PatientHistoryDetail> detailcollection1 = new PatientHistoryDetailFactory(objectContext).Find("PatientHistory.PatientUid = {0} And PatientHistory.InactiveDate = null And QuestionUid = {1} And AnswerUid = null", patient.PersonUid, new Guid(obj.ToString()));
                foreach (PatientHistoryDetail phd in detailcollection1)
                {
                    PatientHistoryDetail detail1 = new PatientHistoryDetailFactory(objectContext).FindFirst("PatientHistoryDetailUid = {0}", phd.PatientHistoryDetailUid);
                }
            }
            objectContext.MarkAsLoaded(typeof(PatientHistoryDetail));

            
        }
        /// <summary>
        /// Walks a section's direct children in order, skipping comment nodes. Each child starts
        /// with no current entity, so its leaves read from the first object of their BusinessObject
        /// type unless a repeat node supplies one.
        /// </summary>
        private void GenerateSection(XmlNode sectionNode)
        {

            foreach (XmlNode childNode in sectionNode.ChildNodes)
            {
                if (string.Compare(childNode.Name, "#comment", true) != 0)
                    FillValue(childNode, null);

            }
        }

        /// <summary>
        /// Recursive writer for one mapping node, where entityObject is the row from the nearest
        /// enclosing repeat node, or null. A node with no children is a leaf; a node with
        /// RepeatBusinessObject is written once per matching object, each time with that object as
        /// current entity; any other node becomes a wrapper around its children with the same
        /// entity.
        /// </summary>
        private void FillValue(XmlNode childNode, IEntityObject entityObject)
        {
            if (childNode.ChildNodes.Count == 0)
            {
                assignValues(childNode, entityObject);
            }
            else if (childNode.Attributes["RepeatBusinessObject"] != null)
            {
                IList collection = null;
            
                //Since iterator nodes repeat for each item in the resultset, the SQL or ResultSet which satisfy
                //the filter criteria needs to be loaded so that it can be mapped
                if (childNode.Attributes["Filter"] != null)
                {
                    // The qualifier is built from up to three parts joined by AND: codes mapped
                    // for this section and the selected measures (Field), the provider list
                    // (ProviderFilter) and the Condition text.
                    FetchSpecification fetchSpec = null;
                    fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(childNode.Attributes["RepeatBusinessObject"].Value));
                    string qualifier = "";
                    List<object> qualifierArgs = new List<object>();

                    if (childNode.Attributes["Field"] != null)
                    {
                        string filter = "";
                        List<object> measureArgs = new List<object>();
                        // Argument {0} is reserved for the section Filter value, so measure
                        // placeholders start at {1}. As in LoadObjects, the measure IDs are trimmed.
                        measureArgs.Add(childNode.Attributes["Filter"].Value);
                        string[] measureList = measureIDs.Split(',');
                        foreach (string measureSel in measureList)
                        {
                            filter += " " + "DisplayOrder" + " = {" + measureArgs.Count + "} OR ";
                            measureArgs.Add(measureSel.Trim());
                        }
                        if (filter.Length > 3)
                            filter = filter.Substring(0, (filter.Length - 3));

                        string InterfaceFilter = "QRDASection = {0} AND ( " + filter + " ) ";

                        // For example Filter "S" and measures "1,2" query "QRDASection = {0} AND (
                        // DisplayOrder = {1} OR  DisplayOrder = {2}  ) " with arguments S, 1 and
                        // 2.
                        IEntityObjectList<MU2_InterfaceDataMapping> collectMapping = new MU2_InterfaceDataMappingFactory(objectContext).Find(InterfaceFilter, measureArgs.ToArray());
                        // Set before the children are written, so leaves below that use codeSystem
                        // match mappings under this section's Filter.
                        NodeFilter = childNode.Attributes["Filter"].Value;
                        foreach (MU2_InterfaceDataMapping mapping in collectMapping)
                        {
                            // PRMCode values are written into the text in single quotes rather
                            // than passed as arguments, so qualifierArgs stays empty and provider
                            // placeholders start at {0}; for example Field "Code" with codes A and
                            // B gives "Code = 'A' OR Code = 'B' OR ".
                            qualifier = qualifier + string.Format("{0} = '{1}' OR ", childNode.Attributes["Field"].Value, mapping.PRMCode);                            
                        }

                        if (qualifier.Length <= 3)
                        {
                            // With no mapping rows the qualifier becomes the marker "QRDA Empty",
                            // which later skips the query and leaves collection null, so the node
                            // writes nothing and a Required node is reported missing.
                            qualifier = string.Format("QRDA Empty OR "); //default QRDA Code
                        }
                    }

                    // Removes the final "OR "; the marker becomes "QRDA Empty" followed by a
                    // space, and a node without Field keeps an empty qualifier.
                    if (qualifier.Length > 3)
                        qualifier = qualifier.Substring(0, (qualifier.Length - 3));

                    //if no filter provider is found then evaluate for all providers
                    if (childNode.Attributes["ProviderFilter"] != null)
                    {
                        string providerFilter = "";
                        // Split always yields at least one item, so the Length test always passes.
                        string[] providerArr = providerUid.Split(',');
                        if (providerArr.Length > 0)
                        {
                            foreach (string provider in providerArr)
                            {
                                // Placeholders are numbered from qualifierArgs.Count; for example
                                // ProviderFilter "ProviderUid" with "p1,p2" gives " ProviderUid =
                                // {0} OR  ProviderUid = {1} " after trimming.
                                providerFilter = providerFilter + string.Format(" {0} = {{{1}}} OR ", childNode.Attributes["ProviderFilter"].Value, qualifierArgs.Count);
                                qualifierArgs.Add(provider);
                            }
                            if (providerFilter.Length > 3)
                                providerFilter = providerFilter.Substring(0, (providerFilter.Length - 3));
                        }

                        // For example "(Code = 'A' OR Code = 'B') AND ( ProviderUid = {0} OR
                        // ProviderUid = {1} )"; a marker in qualifier is wrapped the same way and
                        // is still found by the Contains test below.
                        if (qualifier.Length > 0)
                            qualifier = "(" + qualifier + ") AND (" + providerFilter + ")";
                        else
                            qualifier = providerFilter;
                    }

                    if (childNode.Attributes["Condition"] != null)
                    {
                        string condition = childNode.Attributes["Condition"].Value;
                        // The Condition text is a format string whose {0} becomes the parent
                        // entity's BaseColumn value as plain text, so such a node must sit inside
                        // a repeat node; with the marker present the query does not run, and the
                        // substitution is skipped.
                        if (childNode.Attributes["BaseColumn"] != null && !qualifier.Contains("QRDA Empty"))
                            condition = string.Format(condition, entityObject.GetPropertyPath(childNode.Attributes["BaseColumn"].Value, false));

                        if (qualifier.Length > 0)
                            qualifier = "(" + qualifier + ") AND " + condition;
                        else
                            qualifier = condition;
                    }

                    // Contains rather than equality, so the marker still takes effect after being
                    // wrapped with provider or condition parts.
                    if (qualifier.Contains("QRDA Empty"))
                        collection = null;
                    else
                    {
                        // With an empty qualifier (Filter present but none of Field,
                        // ProviderFilter or Condition) the fetch has no qualifier and returns
                        // every object of the type.
                        if (qualifier.Length > 0)
                        {
                            fetchSpec.Qualifier = Qualifier.Format(qualifier, qualifierArgs.ToArray());
                        }
                        // The catch only rethrows, so any failure from GetLocalObjects leaves
                        // GenerateDocument with that exception.
                        try
                        {
                            collection = objectContext.GetLocalObjects(fetchSpec);
                        }
                        catch
                        {
                            throw;
                        }
                    }
                }
                else if (childNode.Attributes["Condition"] != null)
                {
                    // Condition-only repeat: the Condition is formatted with BaseColumn as above
                    // and passed to Qualifier.Format with no arguments.
                    FetchSpecification fetchSpec = null;
                    fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(childNode.Attributes["RepeatBusinessObject"].Value));

                    string filter;
                    if (childNode.Attributes["BaseColumn"] != null)
                        filter = string.Format(childNode.Attributes["Condition"].Value, entityObject.GetPropertyPath(childNode.Attributes["BaseColumn"].Value, false));
                    else
                        filter = childNode.Attributes["Condition"].Value;

                    // An empty Condition leaves the fetch unqualified, returning every object of
                    // the type.
                    if (filter.Length > 0)
                        fetchSpec.Qualifier = Qualifier.Format(filter);

                    collection = objectContext.GetLocalObjects(fetchSpec);
                }
                else
                {
                    // With neither Filter nor Condition, every object of the type in
                    // objectContext's object table is used, the same table getObjectValue reads.
                    collection = ((IObjectStore)objectContext).ObjectTable.GetObjects(childNode.Attributes["RepeatBusinessObject"].Value);
                }

                // Each object yields one wrapper named after the repeat node, filled recursively
                // with that object as the current entity; an empty or null result writes nothing.
                if (collection != null && collection.Count > 0)
                {
                    //run through each item
                    foreach (IEntityObject eachObj in collection)
                    {
                        xmlCCD += OpenParentNode(childNode.Name, "Component");
                        foreach (XmlNode childChildNode in childNode)
                        {
                            if (string.Compare(childChildNode.Name, "#comment", true) != 0)
                                FillValue(childChildNode, eachObj);
                        }
                        xmlCCD += CloseParentNode(childNode.Name);
                    }
                }
                else
                {
                    // Here the presence of Required alone marks the node as required, and the
                    // errMessage attribute must also be present, since its value is read directly.
                    if (childNode.Attributes["Required"] != null)
                    {
                        missingValueCount += 1;
                        string ErrMessage = childNode.Attributes["errMessage"].Value;
                        missingRequiredfields += string.Format("{0}, ", ErrMessage);
                        return;
                    }
                }

            }
            else
            {
                // Plain wrapper: no query is made, and its children read from the same current
                // entity.
                xmlCCD += OpenParentNode(childNode.Name, "Component");
                foreach (XmlNode childChildNode in childNode)
                {
                    if (string.Compare(childChildNode.Name, "#comment", true) != 0)
                        FillValue(childChildNode, entityObject);
                }
                xmlCCD += CloseParentNode(childNode.Name);
            }

        }
        /// <summary>
        /// Writes one leaf element. PHI set to true writes an empty element; otherwise Constant
        /// writes its literal text; otherwise the value is read from BusinessObject and Field on
        /// the current entity. A leaf with none of these attributes writes nothing.
        /// </summary>
        private void assignValues(XmlNode childNode, IEntityObject entityObject)
        {
            //Check if any constant value present
            if (childNode.Attributes["PHI"] != null && Convert.ToBoolean(childNode.Attributes["PHI"].Value))
            {
                // Convert.ToBoolean accepts "true" or "false" in any case and throws
                // FormatException for other text, so PHI must hold one of those.
                xmlCCD += CreateNode(childNode.Name, "Element", "string", "");
            }
            else if (childNode.Attributes["Constant"] != null)
                xmlCCD += CreateNode(childNode.Name, "Element", "string", childNode.Attributes["Constant"].Value);
            else if (childNode.Attributes["BusinessObject"] != null || childNode.Attributes["Field"] != null)
            {

                // Both attributes are read here, so a leaf reaching this branch needs both
                // BusinessObject and Field.
                string businessObject = childNode.Attributes["BusinessObject"].Value;
                string field = childNode.Attributes["Field"].Value;
                string field1 = null;
                string field2 = null;
                string value = null;
                string rawValue = null;
                // Field1 and Field2 are read from the same business object and current entity as
                // Field.
                value = getObjectValue(businessObject, field, entityObject);

                if (childNode.Attributes["Field1"] != null)
                {
                    field1 = getObjectValue(businessObject, childNode.Attributes["Field1"].Value, entityObject);
                }

                if (childNode.Attributes["Field2"] != null)
                {
                    field2 = getObjectValue(businessObject, childNode.Attributes["Field2"].Value, entityObject);
                }

                string errMessage = "";
                if (childNode.Attributes["errMessage"] != null)
                    errMessage = childNode.Attributes["errMessage"].Value;

                // Date formats are validated first, then extra fields are joined with "|", then
                // ApplyFormatting runs; for example ##DATEBETWEEN## with start "S" and no end
                // gives "S|", which ApplyFormatting splits back into begin and end.
                if (childNode.Attributes["Format"] != null)
                {
                    // This switch matches tokens exactly, with case; ApplyFormatting matches them
                    // after upper-casing.
                    switch (childNode.Attributes["Format"].Value)
                    {
                        case "##DATEBETWEEN##":
                            value = validateDate(value, businessObject, field, errMessage);
                            // Both dates are reported under the Field name and the same
                            // errMessage.
                            field1 = validateDate(field1, businessObject, field, errMessage);
                            break;
                        case "##DATE_ONLY##":
                        case "##DATETIME##":
                            value = validateDate(value, businessObject, field, errMessage);
                            break;
                    }

                    //Handle double field mapping
                    if (childNode.Attributes["Field1"] != null)
                        value = string.Format("{0}|{1}", value, field1);

                    if (childNode.Attributes["Field2"] != null)
                        value = string.Format("{0}|{1}", value, field2);

                    // rawValue keeps the joined, validated value before formatting and replaces
                    // "[0]" in the required-field message; without Format it stays null.
                    rawValue = value;
                    value = ApplyFormatting(value, childNode.Attributes["Format"].Value);
                }

                // Code mapping runs after formatting, so it maps the formatted value, and a
                // separate element named after the leaf plus "DisplayName" is written before the
                // value element.
                if (childNode.Attributes["codeSystem"] != null)
                {
                    // Display name starts as the Field1 value and is replaced only when
                    // getCodeSystemValue finds a mapping row.
                    string displayName = field1;
                    value = this.getCodeSystemValue(value, childNode.Attributes["codeSystem"].Value, ref displayName);
                    xmlCCD += CreateNode(childNode.Name + "DisplayName", "Element", "string", displayName);
                }

                // Written even when the value is empty, so a missing required value still appears
                // as an empty element.
                xmlCCD += CreateNode(childNode.Name, "Element", "string", value);

                // Unlike repeat nodes, a leaf counts as required only when Required parses as
                // true.
                if (childNode.Attributes["Required"] != null && Convert.ToBoolean(childNode.Attributes["Required"].Value) && string.IsNullOrEmpty(value))
                {
                    // Unlike a repeat node, the errMessage attribute is optional here.
                    missingValueCount += 1;
                    string ErrMessage = childNode.Attributes["errMessage"] != null ? childNode.Attributes["errMessage"].Value : "";
                    // When rawValue is null, Replace removes every "[0]" from the message.
                    ErrMessage = ErrMessage.Replace("[0]", rawValue);
                    // Falls back to the object and field names; for example BusinessObject
                    // "Patient" with Field "X" gives "Patient.X".
                    if (string.IsNullOrEmpty(ErrMessage))
                        ErrMessage = string.Format("{0}.{1}", businessObject, field);
                    missingRequiredfields += string.Format("{0}, ", ErrMessage);
                }

            }
        }
        /// <summary>
        /// Runs the IsSmokingCessationPrinted procedure with the patient identifier and reporting
        /// period; only a string scalar is returned, so null, DBNull or any other type yields "".
        /// </summary>
        private string getSmokingCessation(string PatientUid)
        {
            string strValue = "";
            DbObjectContextCommand objCommand = new DbObjectContextCommand("[IsSmokingCessationPrinted]");
            objCommand.AddParameter("@PatientUid", PatientUid);
            objCommand.AddParameter("@StartDate", measureStartDate);
            objCommand.AddParameter("@EndDate", measureEndDate);
            object objValue = objectContext.ExecuteScalar(objCommand);
            if (objValue is string)
                strValue = objValue.ToString();
            return strValue;
        }

        /// <summary>
        /// Runs GetSNOMEDValue for the given code and returns the scalar only when it is a string,
        /// otherwise "".
        /// </summary>
        private string getSNOMEDCode(string icd9)
        {
            string strValue = "";
            DbObjectContextCommand objCommand = new DbObjectContextCommand("GetSNOMEDValue");
            objCommand.AddParameter("@icd9", icd9);
            object objValue = objectContext.ExecuteScalar(objCommand);
            if (objValue is string)
                strValue = objValue.ToString();
            return strValue;
        }

        /// <summary>
        /// Runs GetDiseaseDiagnosisCode for the given answer identifier; reached from the
        /// ##DISEASE_NAME## token, and a non-string result gives "".
        /// </summary>
        private string getDiseaseCode(string AnserUid)
        {
            string strValue = "";
            DbObjectContextCommand objCommand = new DbObjectContextCommand("GetDiseaseDiagnosisCode");
            objCommand.AddParameter("@AnswerUid", AnserUid);
            object objValue = objectContext.ExecuteScalar(objCommand);
            if (objValue is string)
                strValue = objValue.ToString();
            return strValue;
        }

        /// <summary>
        /// Runs GetDiseaseDiagnosisDesc for the given answer identifier; reached from the
        /// ##DISEASE_DIAG_CODE9## token, and a non-string result gives "".
        /// </summary>
        private string getDiseaseName(string AnserUid)
        {
            string strValue = "";
            DbObjectContextCommand objCommand = new DbObjectContextCommand("GetDiseaseDiagnosisDesc");
            objCommand.AddParameter("@AnswerUid", AnserUid);
            object objValue = objectContext.ExecuteScalar(objCommand);
            if (objValue is string)
                strValue = objValue.ToString();
            return strValue;
        }

        /// <summary>
        /// Runs GetRxNormValue for the given identifier and returns the scalar only when it is a
        /// string.
        /// </summary>
        private string getRxNormCode(string mnid)
        {
            string strValue = "";
            DbObjectContextCommand objCommand = new DbObjectContextCommand("GetRxNormValue");
            objCommand.AddParameter("@mnid", mnid);
            object objValue = objectContext.ExecuteScalar(objCommand);
            if (objValue is string)
                strValue = objValue.ToString();
            return strValue;
        }

        /// <summary>
        /// Parses procedure-note XML, finds the first Control whose Name starts with "Route", reads
        /// its Answer text as a Guid, takes that ListUserDefinedData row's Name, and maps it
        /// through MU2_InterfaceDataMapping with a fixed Rootid to its CCDCode.
        /// </summary>
        private string getRoute(string strUserDefinedProcedureNoteXML)
        {
            string strValue = "";
            string strUidValue = "";

            XmlDocument mXMLUserDefinedProcedureNote = new XmlDocument();
            mXMLUserDefinedProcedureNote.LoadXml(strUserDefinedProcedureNoteXML);

            XmlNode pnode = mXMLUserDefinedProcedureNote.DocumentElement.SelectSingleNode("//Control[starts-with(Name, 'Route')]");
            strUidValue = pnode.SelectSingleNode("./Answer").InnerText;

            // An empty Answer leaves strValue empty, and the method returns "".
            if (!string.IsNullOrEmpty(strUidValue))
            {
                ListUserDefinedData objListUserDefinedData = new ListUserDefinedDataFactory(objectContext).FindObject(new Guid(strUidValue));
                strValue = objListUserDefinedData.Name;
            }
            if (!string.IsNullOrEmpty(strValue))
            {
                // No mapping row for the route name gives "".
                MU2_InterfaceDataMapping mapping = new MU2_InterfaceDataMappingFactory(objectContext).FindFirst("Rootid={0} and PRMCode={1}", "2.16.840.1.113883.5.112", strValue);
                strValue = mapping != null ? mapping.CCDCode : "";
            }

            return strValue;
        }

        /// <summary>
        /// Checks only that a non-empty value parses as a date and returns it unchanged. On failure
        /// the error is counted, an HTML row with its number, errMsg and the bad value is added to
        /// errors, and "" is returned so later formatting sees an empty value. Null or empty input
        /// passes through.
        /// </summary>
        private string validateDate(string value, string bo, string field, string errMsg)
        {
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    // DateTime.Parse uses the current culture, so which texts count as valid
                    // depends on the server's culture settings.
                    DateTime date = DateTime.Parse(value);
                }
                catch (Exception ex)
                {
                    errorCount += 1;
                    errors += string.Format("<tr bgcolor='#FFFFFF'><td halign='center'>{0}</td><td> {1} </td><td>{2}</td></tr>", errorCount, errMsg, value);
                    value = "";
                }
            }
            return value;
        }

        /// <summary>
        /// Runs GetSIGCount with the patient identifier and reporting period; the count is returned
        /// as text only when the scalar is an Int32, otherwise "".
        /// </summary>
        private string GetSIGCount(string patientuid)
        {
            string strValue = "";
            DbObjectContextCommand objCommand = new DbObjectContextCommand("GetSIGCount");
            
            objCommand.AddParameter("@patientuid", patientuid);
            objCommand.AddParameter("@StartDate", measureStartDate);
            objCommand.AddParameter("@EndDate", measureEndDate);
            object objValue = objectContext.ExecuteScalar(objCommand);
            if (objValue is System.Int32)
                strValue = objValue.ToString();
            return strValue;
        }

        /// <summary>
        /// Runs GetVisitSIGCount for one visit, without the reporting period; only an Int32 scalar
        /// is returned, as text.
        /// </summary>
        private string GetVisitSIGCount(string visituid)
        {
            string strValue = "";
            DbObjectContextCommand objCommand = new DbObjectContextCommand("GetVisitSIGCount");

            objCommand.AddParameter("@visituid", visituid);
            object objValue = objectContext.ExecuteScalar(objCommand);
            if (objValue is System.Int32)
                strValue = objValue.ToString();
            return strValue;
        }

        /// <summary>
        /// Transforms a value by format token; null or empty input gives "" for every token. The
        /// token is upper-cased before matching, and an unknown token returns the value unchanged.
        /// </summary>
        private string ApplyFormatting(string value, string type)
        {
            string newValue = "";


            if (!String.IsNullOrEmpty(value))
            {
                switch (type.ToUpper())
                {
                    case "##RESULTLOW##":
                        // For example "3.5-5.0" gives "3.5"; text without a dash is returned
                        // whole.
                        string[] resultArr1 = value.Split('-');
                        newValue = resultArr1[0];                     
                        break;
                    // For example "3.5-5.0" gives "5.0"; text without a dash gives "".
                    case "##RESULTHIGH##":
                        string[] resultArr2 = value.Split('-');
                        if (resultArr2.Length > 1)
                        {
                            newValue = resultArr2[1];                            
                        }
                        break;
                    case "##REMOVESPACE##":
                        newValue = value.Replace(" ", "");
                        break;
                    // Expects "module XML|discharge date|start date" from Field, Field1 and
                    // Field2, so both extra fields must be mapped. The first non-empty source
                    // decides: discharge date, then the EDD in the XML, then start date plus ten
                    // months. The result is "Active" when that date is today or later and "" when
                    // earlier.
                    case "##PREGNANCY##":
                        {
                            newValue = "";
                            string[] arrValue = value.Split('|');
                            string strDateValue;
                            if (!string.IsNullOrEmpty(arrValue[1]))
                            {
                                DateTime dtDischargedDate;
                                dtDischargedDate = DateTime.Parse(arrValue[1]);
                                if (dtDischargedDate.CompareTo(System.DateTime.Today) < 0)
                                {
                                    return newValue;
                                }
                                else
                                {
                                    newValue = "Active";
                                    return newValue;
                                }
                            }

                            if (!string.IsNullOrEmpty(arrValue[0]))
                            {
                                XmlDocument xmlDO = new XmlDocument();                                
                                xmlDO.LoadXml(arrValue[0]);
                                // Selects the Control named prmTextBoxFinalEDD under
                                // CaseTypeModule; its Value attribute holds the EDD text or
                                // "Undetermined".
                                XmlNode objectXMLNODE = xmlDO.SelectSingleNode("//CaseTypeModule/Control[@Name='prmTextBoxFinalEDD']");
                                strDateValue = objectXMLNODE.Attributes["Value"].Value;

                                // "Undetermined", in any case, yields "" without checking the
                                // start date.
                                if (string.Compare(strDateValue, "Undetermined", true) == 0)
                                {
                                    return newValue;
                                }

                                DateTime dtEDD;
                                dtEDD = DateTime.Parse(strDateValue);
                                if (dtEDD.CompareTo(System.DateTime.Today) < 0)
                                {
                                    return newValue;
                                }
                                else
                                {
                                    newValue = "Active";
                                    return newValue;
                                }
                            }

                            if (string.IsNullOrEmpty(arrValue[2]))
                            {
                                return newValue;
                            }

                            // For example a start date eleven months ago plus ten months is one
                            // month ago, giving ""; a start three months ago gives a date seven
                            // months ahead and "Active".
                            DateTime dtStarted = DateTime.Parse(arrValue[2]).AddMonths(10);
                            if (dtStarted.CompareTo(System.DateTime.Today) < 0)
                            {
                                return newValue;
                            }
                            else
                            {
                                newValue = "Active";
                                return newValue;
                            }
                        }
                    // Expects "begin|end" from Field and Field1; an empty part stays MinValue,
                    // meaning not set. The result is "No longer Active" when begin is after today
                    // or end is before today, and "Active" otherwise, including when both are
                    // empty.
                    case "##DATEBETWEEN##":
                        newValue = "";
                        DateTime dtbegindate = DateTime.MinValue;
                        DateTime dtenddate = DateTime.MinValue;
                        // The second part exists only when Field1 was mapped and joined in
                        // assignValues.
                        string[] strValue = value.Split('|');
                        if (!string.IsNullOrEmpty(strValue[0]))
                        {
                            dtbegindate = DateTime.Parse(strValue[0]);
                        }
                        if (!string.IsNullOrEmpty(strValue[1]))
                        {
                            dtenddate = DateTime.Parse(strValue[1]);
                        }
                        if (dtbegindate.CompareTo(System.DateTime.Today) > 0 && dtenddate == DateTime.MinValue)
                        {
                            newValue = "No longer Active";
                            break;
                        }
                        if (dtbegindate == DateTime.MinValue && dtenddate != DateTime.MinValue && dtenddate.CompareTo(System.DateTime.Today) < 0)
                        {
                            newValue = "No longer Active";
                            break;
                        }
                        if ((dtbegindate != DateTime.MinValue && dtbegindate.CompareTo(System.DateTime.Today) > 0)
                            || (dtenddate != DateTime.MinValue && dtenddate.CompareTo(System.DateTime.Today) < 0))
                        {
                            newValue = "No longer Active";
                            break;
                        }
                        newValue = "Active";
                        break;
                    // Parsed with the current culture and rewritten as eight digits.
                    case "##DATE_ONLY##":
                        newValue = DateTime.Parse(value).ToString(STANDARD_DATE_ONLY_FORMAT);
                        break;
                    case "##DATETIME##":
                        newValue = DateTime.Parse(value).ToString(STANDARD_DATE_FORMAT);
                        break;
                    case "##RXNORM##":
                        newValue = getRxNormCode(value);
                        break;
                    case "##ROUTE##":
                        newValue = getRoute(value);
                        break;
                    case "##SNOMED##":
                        newValue = getSNOMEDCode(value);
                        break;
                    // Finds the vaccine type by exact Name and returns the Name of its CVXCode, ""
                    // when there is no type or no CVX code.
                    case "##CVXCODE##":
                        ListTypeofVaccine objectTypeofVaccine = new ListTypeofVaccineFactory(objectContext).FindFirst("Name={0}", value);
                        if (objectTypeofVaccine != null)
                        {
                            newValue = (objectTypeofVaccine.CVXCode == null) ? "" : objectTypeofVaccine.CVXCode.Name;
                        }
                        break;
                    // For example "D|fax", with fax in any case, gives "fax:D", while "D" or
                    // "D|home" gives "tel:+1D"; an empty first part gives "".
                    case "##PHONE##":
                        newValue = "";
                        string[] phoneArr = value.Split('|');
                        if (!string.IsNullOrEmpty(phoneArr[0]))
                        {
                            if (phoneArr.Length > 1 && string.Compare(phoneArr[1], "fax", true) == 0)
                                newValue = string.Format("fax:{0}", phoneArr[0]);
                            else
                                newValue = string.Format("tel:+1{0}", phoneArr[0]);
                        }
                        break;
                    case "##UPPER##":
                        newValue = value.ToUpper();
                        break;
                    // Removes every hyphen, so "a-b-c" becomes "abc".
                    case "##SSN##":
                        newValue = value.Replace("-", "");
                        break;
                    // Both this token and the next return the value unchanged, the same as the
                    // default case.
                    case "##NPI##":
                        newValue = value;
                        break;
                    case "##ETIN##":
                        newValue = value;
                        break;
                    // Each of these two tokens calls the method named in its case, whichever
                    // stored procedure that method runs.
                    case "##DISEASE_NAME##":
                        newValue = getDiseaseCode(value);
                        break;
                    case "##DISEASE_DIAG_CODE9##":
                        newValue = getDiseaseName(value);
                        break;
                    case "##SMOKINGCESSATION##":
                        newValue = getSmokingCessation(value.ToString());
                        break;                    
                    // ##SIG_COUNT## expects a patient identifier and ##SIG_COUNT1## a visit
                    // identifier.
                    case "##SIG_COUNT##":
                        newValue = GetSIGCount(value);
                        break;
                    case "##SIG_COUNT1##":
                        newValue = GetVisitSIGCount(value);
                        break;
                    default:
                        newValue = value;
                        break;
                }
            }

            return newValue;
        }

        /// <summary>
        /// Reads a property path from the current entity; with no entity, the first object of
        /// businessObject in objectContext's object table is used, and with none at all the result
        /// is "". Convert.ToString turns a null property into "", and dates become
        /// culture-formatted text that validateDate and the date tokens parse back.
        /// </summary>
        private string getObjectValue(string businessObject, string fieldName, IEntityObject entityObject)
        {
            object objValue;
            if (entityObject == null)
            {
                IList objOutList = ((IObjectStore)objectContext).ObjectTable.GetObjects(businessObject);
                if (objOutList.Count > 0)
                {
                    entityObject = (IEntityObject)objOutList[0];
                }
            }

            if (entityObject != null)
            {
                objValue = entityObject.GetPropertyPath(fieldName, false);
            }
            else
            {
                objValue = "";
            }


            return Convert.ToString(objValue);
        }

        private string getCodeSystemValue(string value, string codeSystem, ref string displayName)
        {
            // Tries an exact match on code system, PRMCode and NodeFilter, then the row marked
            // IsDefault for that code system and NodeFilter.
            MU2_InterfaceDataMapping obj = new MU2_InterfaceDataMappingFactory(objectContext).FindFirst("Rootid={0} AND PRMCode={1} AND Name={2}", codeSystem, value, NodeFilter);
            if (obj == null)
                obj = new MU2_InterfaceDataMappingFactory(objectContext).FindUnique("Rootid={0} AND IsDefault={1} AND Name={2}", codeSystem, true, NodeFilter);

            // With no row the value is returned unchanged and displayName keeps its incoming
            // value.
            if (obj == null)
                return value;
            else
            {
                // On a match CCDPrintName becomes the display name and CCDCode replaces the value.
                displayName = obj.CCDPrintName;
                return obj.CCDCode;
            }
        }

        /// <summary>
        /// Same as the full overload with formatDateOnly set to false.
        /// </summary>
        private string CreateNode(string NodeName, string NodeType, string ValueType, string Value)
        {
            return CreateNode(NodeName, NodeType, ValueType, Value, false);
        }

        /// <summary>
        /// For example ("messageuid", "Element", "string", "x") gives &lt;messageuid
        /// Type="Element"&gt;&lt;![CDATA[x]]&gt;&lt;/messageuid&gt;. A value type other than
        /// "string", in any case, puts the value in without CDATA. The node name is used exactly as
        /// given.
        /// </summary>
        private string CreateNode(string NodeName, string NodeType, string ValueType, string Value, bool formatDateOnly)
        {
            string CreateNode = "<" + NodeName + " Type=\"" + NodeType + "\">";
            string lower_ValueType = ValueType.ToLower();
            if (lower_ValueType == "string")
            {
                CreateNode = CreateNode + "<![CDATA[" + Value + "]]>";
            }
            else
            {
                CreateNode += Value;
            }
            CreateNode = CreateNode + "</" + NodeName + ">";
            return CreateNode;
        }

        /// <summary>
        /// Pairs with OpenParentNode; every caller opens and closes around the same name so the
        /// tags balance.
        /// </summary>
        protected string CloseParentNode(string NodeName)
        {
            return "</" + NodeName + ">";
        }

        /// <summary>
        /// Unlike CreateNode, writes only the opening tag with its Type attribute; the content and
        /// closing tag are appended separately.
        /// </summary>
        protected string OpenParentNode(string NodeName, string NodeType)
        {
            return "<" + NodeName + " Type=\"" + NodeType + "\">";
        }

        /// <summary>
        /// Disposes only the main context; the temporary contexts are already disposed inside
        /// LoadObjects, and before GenerateDocument runs there is nothing to release.
        /// </summary>
        public void Dispose()
        {
            if (objectContext != null)
                objectContext.Dispose();
        }


    }
}
