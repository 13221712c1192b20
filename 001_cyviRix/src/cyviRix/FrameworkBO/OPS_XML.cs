/*
 * Builds one XML string for a single visit by walking an embedded mapping document and filling its
 * elements with values read from business objects in an object context. GenerateVisitXML loads the
 * mapping and opens the "MobileOPS" context. LoadObjects then refetches the visit's related
 * entities, and each top-level mapping section goes through GenerateSection, FillValue and
 * assignValues, which read values with getObjectValue and may pass them through validateDate and
 * ApplyFormatting. All of these append to the shared xmlCCD field instead of returning fragments,
 * so they only give correct output inside one GenerateVisitXML call, after the context is set.
 * Most failures are logged and turned into empty strings rather than thrown.
 */
using Neo.Core;
using Neo.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
using cyviRix.Framework;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;  // all business objects for the prm package
using log4net;
using FrameworkBO.Util;
using cyviRix.Framework.Interfaces;




namespace cyviRix.FrameworkBO
{
    /// <summary>
    /// Keeps per-run state in fields. xmlCCD is reset at the start of every GenerateVisitXML call,
    /// but the missing-field and error tallies are not, so they keep growing if an instance is
    /// reused.
    /// </summary>
    internal class OPS_XML
    {
        /// <summary>
        /// Shared logger; every catch block in the class reports through it and then carries on.
        /// </summary>
        protected log4net.ILog logger = cyviRix.Framework.Util.Logging.MyLogger;

        /// <summary>
        /// Mapping template. Each child of the root is a section, and element attributes such as
        /// RepeatBusinessObject, Condition, BusinessObject, Field and Format decide how the output
        /// is produced. It is reloaded from the embedded resource on every run.
        /// </summary>
        private XmlDocument _fieldMapping = new XmlDocument();

        /// <summary>
        /// Assigned in GenerateVisitXML and read by every lookup method, so those methods must not
        /// run before it is set.
        /// </summary>
        private Neo.Core.ObjectContext objectContext;

        /// <summary>
        /// Accumulates the output XML as a plain string. Element order in the result is exactly the
        /// order in which the methods append to it.
        /// </summary>
        private string xmlCCD = "";

        /// <summary>
        /// HTML table rows, one per required mapping element that ended up empty, numbered by
        /// missingValueCount.
        /// </summary>
        private string missingRequiredfields = "";

        /// <summary>
        /// HTML table rows, one per value that validateDate could not parse as a date, numbered by
        /// errorCount.
        /// </summary>
        private string errors = "";

        private int missingValueCount = 0;

        private int errorCount = 0;

        /// <summary>
        /// Fourteen digits with no separators: four for the year, then two each for month, day,
        /// 24-hour hour, minute and second.
        /// </summary>
        private const string STANDARD_DATE_FORMAT = "yyyyMMddHHmmss";

        /// <summary>
        /// Eight digits: four for the year, then two each for month and day.
        /// </summary>
        private const string STANDARD_DATE_ONLY_FORMAT = "yyyyMMdd";

        /// <summary>
        /// Sent to the history procedure as 1 when true and 0 when false.
        /// </summary>
        private bool includeStrikeOutVisits = false;

        /// <summary>
        /// Returns the complete Visit XML, or an empty string if loading the objects fails or any
        /// exception escapes. On success the output consists of the mapped sections in mapping
        /// order, then the review-of-history block, all inside a Visit element.
        /// </summary>
        public string GenerateVisitXML(IDBContext dbContext, Guid visitUid)
        {
            Visit visit;
            XmlNode nd;
            XmlNodeList nl;

            try
            {
                // Load replaces whatever the XmlDocument held before, so repeated calls do not
                // pile up mapping content. The using block disposes the resource stream once it
                // has been read.
                using (System.IO.Stream OPSMapping = ResourceLoader.GetEmbeddedResource(typeof(MobileAccess), "OPSMapping.Xml"))
                {
                    //Load the Xml document from the resource
                    _fieldMapping.Load(OPSMapping);
                }

                // Stored in the field so that LoadObjects and the recursive fill methods all work
                // against the same context.
                objectContext = dbContext.GetObjectContext("MobileOPS");

                VisitFactory visitFactory = new VisitFactory(objectContext);


                visit = visitFactory.FindObject(visitUid);
                // If loading fails, nothing is generated at all, and the caller cannot tell that
                // failure apart from an exception, since both return "".
                if (!LoadObjects(objectContext, visit))
                    return "";

                nd = _fieldMapping.DocumentElement;
                nl = nd.ChildNodes;

                xmlCCD = "<Visit>";

                // Each top-level section is handled in mapping order. A section without
                // RepeatBusinessObject gets its wrapper element here. A repeating section gets no
                // wrapper here, because FillValue writes one wrapper per matching object and an
                // extra one here would nest them twice.
                for (int i = 0; i < nl.Count; i++)
                {
                    if (nl[i].Attributes["RepeatBusinessObject"] == null)
                    {
                        xmlCCD += OpenParentNode(nl[i].Name);
                    }

                    GenerateSection(nl[i]);

                    if (nl[i].Attributes["RepeatBusinessObject"] == null)
                    {
                        xmlCCD += CloseParentNode(nl[i].Name);
                    }
                }

                // The review block is appended after every mapped section and just before the
                // closing Visit tag.
                xmlCCD += GetReviewOfHistoryInfo(visit);

                xmlCCD += "</Visit>";

                return xmlCCD;
            }
            catch (Exception ex)
            {
                // Any partial XML already built is dropped, and the caller receives "".
                logger.Error(ex.Message.ToString(), ex);
                return "";
            }
        }

        /// <summary>
        /// Fills the context with the visit's patient, account, history, observation, medication
        /// and visit-detail rows by calling ReplaceObjects with one fetch specification per entity.
        /// The UnMarkAsLoaded calls come before the fetches and the MarkAsLoaded calls after them.
        /// The later lookups find these rows by entity name, so a type that the mapping reads must
        /// be fetched here. Returns false, after logging, as soon as any step throws.
        /// </summary>
        private bool LoadObjects(Neo.Core.ObjectContext objectContext, Visit visit)
        {
            Neo.Core.FetchSpecification fetchSpec = null;
            try
            {
                objectContext.UnMarkAsLoaded(typeof(Patient));
                objectContext.UnMarkAsLoaded(typeof(Visit));
                objectContext.UnMarkAsLoaded(typeof(VisitProcedure));
                objectContext.UnMarkAsLoaded(typeof(VisitComment));
                objectContext.UnMarkAsLoaded(typeof(VisitCC));
                objectContext.UnMarkAsLoaded(typeof(VisitHpi));
                objectContext.UnMarkAsLoaded(typeof(VisitRos));
                objectContext.UnMarkAsLoaded(typeof(VisitPE));
                objectContext.UnMarkAsLoaded(typeof(VisitPlan));
                objectContext.UnMarkAsLoaded(typeof(VisitExercise));
                objectContext.UnMarkAsLoaded(typeof(VisitDiet));
                objectContext.UnMarkAsLoaded(typeof(VisitEduForm));
                objectContext.UnMarkAsLoaded(typeof(VisitDiagnosis));
                objectContext.UnMarkAsLoaded(typeof(PatientHistoryDetail));
                objectContext.UnMarkAsLoaded(typeof(PatientHistory));
                objectContext.UnMarkAsLoaded(typeof(Account));
                objectContext.UnMarkAsLoaded(typeof(PersonContact));
                objectContext.UnMarkAsLoaded(typeof(ObservationOrder));
                objectContext.UnMarkAsLoaded(typeof(AccountInsurance));
                objectContext.UnMarkAsLoaded(typeof(SIGDetail));
                objectContext.UnMarkAsLoaded(typeof(eRxOutbound));
                objectContext.UnMarkAsLoaded(typeof(ObservationValue));
                objectContext.UnMarkAsLoaded(typeof(ListQuestion));
                objectContext.UnMarkAsLoaded(typeof(PatientCaseModuleData));
                objectContext.UnMarkAsLoaded(typeof(RelPatientMedication));
                objectContext.UnMarkAsLoaded(typeof(RelVisitMedication));
                objectContext.UnMarkAsLoaded(typeof(ViewVisitMedication));

                // Each block below follows the same pattern: build a spec for one entity map,
                // restrict it with a qualifier and optionally a sort, then replace that entity's
                // objects in the context with the fetch result.
                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(RelVisitMedication.CurrentEntityName));
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("VisitUid = {0}", visit.VisitUid);
                objectContext.ReplaceObjects(fetchSpec);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(Patient.CurrentEntityName));
                // Patient rows are keyed by the person's uid, which is why visit.Patient.PersonUid
                // is used here and in the later patient-level fetches.
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("PersonUid = {0}", visit.Patient.PersonUid);
                objectContext.ReplaceObjects(fetchSpec);

                // The account period with no expiration date is taken as the current one. If there
                // is none, no account insurance is loaded.
                AccountPeriod accountPeriod = visit.Patient.Person.MainAccount.AccountPeriodAccount.FindFirst("ExpirationDate = {0}", null);
                if (accountPeriod != null)
                {
                    fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(AccountInsurance.CurrentEntityName));
                    fetchSpec.Qualifier = Neo.Core.Qualifier.Format("AccountPeriodUid = {0}", accountPeriod.AccountPeriodUid);
                    fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("DisplayOrder") };
                    objectContext.ReplaceObjects(fetchSpec);
                }

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(PatientHistoryDetail.CurrentEntityName));
                // Loads details from every history of the patient, not just this visit, and leaves
                // out any detail whose AnswerName is null.
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("PatientHistory.PatientUid={0} AND AnswerName != {1}", visit.Patient.PersonUid, null);
                objectContext.ReplaceObjects(fetchSpec);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(Account.CurrentEntityName));
                // Only the patient's account flagged IsMain is loaded.
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("PersonUid={0} AND IsMain = {1}", visit.Patient.PersonUid, true);
                objectContext.ReplaceObjects(fetchSpec);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(PersonContact.CurrentEntityName));
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("PersonUid={0}", visit.Patient.PersonUid);
                fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("DisplayOrder") };
                objectContext.ReplaceObjects(fetchSpec);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(ObservationOrder.CurrentEntityName));
                // Keeps only orders that have an observation and a visit procedure and whose
                // procedure has IsPerformed equal to 0, with the most recently modified first.
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("ObservationUid != {0} AND VisitUid ={1} AND VisitProcedureUid !={2} And VisitProcedure.IsPerformed = {3}", null, visit.VisitUid, null, 0);
                fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("LastModifiedDate", Neo.Core.SortDirection.Descending) };
                objectContext.ReplaceObjects(fetchSpec);

                ObservationOrderFactory factory = new ObservationOrderFactory(objectContext);
                // The qualifier here requires Inactive to be 0 and VisitProcedureUid to be null,
                // and the resulting local list is then re-sorted newest first.
                IEntityObjectList<ObservationOrder> observationOrders = factory.Find("VisitUid ={0} And Inactive={1} And VisitProcedureUid={2}", new object[] { visit.VisitUid, 0, null, null });
                observationOrders.Sort("LastModifiedDate", Neo.Core.SortDirection.Descending);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(ObservationValue.CurrentEntityName));
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("VisitUid ={0} And IsVitals={1}", visit.VisitUid, 1);
                // Vitals only. Rows are grouped by observation item, and within each item the
                // oldest modification comes first.
                fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("ObservationItemUid"), new PropertyComparer("LastModifiedDate", Neo.Core.SortDirection.Ascending) };
                objectContext.ReplaceObjects(fetchSpec);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(ListQuestion.CurrentEntityName));
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("HistoryGroupUid = {0} AND Inactive=0", "00000000-0000-0000-0000-000000000104"); //HistoryGroup Social History
                objectContext.ReplaceObjects(fetchSpec);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(VisitDiagnosis.CurrentEntityName));
                // Like most visit-detail fetches below, this one leaves out rows flagged IsDelete.
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("VisitUid = {0} and IsDelete = 0", visit.VisitUid);
                fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("DisplayOrder") };
                objectContext.ReplaceObjects(fetchSpec);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(VisitCC.CurrentEntityName));
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("VisitUid = {0} and IsDelete = 0", visit.VisitUid);
                fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("DisplayOrder") };
                objectContext.ReplaceObjects(fetchSpec);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(VisitHpi.CurrentEntityName));
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("VisitUid = {0} and IsDelete = 0", visit.VisitUid);
                // History-of-present-illness rows are ordered by complaint display order, then by
                // category display order, then by item display order.
                fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("CCSymptomDisplayOrder"), new PropertyComparer("HpiCategoryDisplayOrder"), new PropertyComparer("HpiDisplayOrder") };
                objectContext.ReplaceObjects(fetchSpec);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(VisitRos.CurrentEntityName));
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("VisitUid = {0} and IsDelete = 0", visit.VisitUid);
                fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("RosSystemDisplayOrder"), new PropertyComparer("DisplayOrder") };
                objectContext.ReplaceObjects(fetchSpec);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(VisitPE.CurrentEntityName));
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("VisitUid = {0} and IsDelete = 0", visit.VisitUid);
                fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("PESystemDisplayOrder"), new PropertyComparer("PESymptomDisplayOrder"), new PropertyComparer("PEDescriptionDisplayOrder") };
                objectContext.ReplaceObjects(fetchSpec);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(VisitPlan.CurrentEntityName));
                // Unlike most visit-detail fetches, plans are not filtered on IsDelete.
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("VisitUid = {0}", visit.VisitUid);
                objectContext.ReplaceObjects(fetchSpec);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(VisitExercise.CurrentEntityName));
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("VisitUid = {0} and IsDelete = 0", visit.VisitUid);
                fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("ExerciseUid") };
                objectContext.ReplaceObjects(fetchSpec);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(VisitDiet.CurrentEntityName));
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("VisitUid = {0} and IsDelete = 0", visit.VisitUid);
                fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("DietUid") };
                objectContext.ReplaceObjects(fetchSpec);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(PatientOutboundReferral.CurrentEntityName));
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("VisitUid = {0}", visit.VisitUid);
                objectContext.ReplaceObjects(fetchSpec);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(VisitEduForm.CurrentEntityName));
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("VisitUid = {0}", visit.VisitUid);
                fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("Name") };
                objectContext.ReplaceObjects(fetchSpec);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(PatientCaseModuleData.CurrentEntityName));
                // Only case-module data named "Estimated Delivery Date" is loaded, drawn from all
                // of the patient's cases.
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("PatientCase.PatientUid = {0} AND Name={1}", visit.Patient.PersonUid, "Estimated Delivery Date");
                objectContext.ReplaceObjects(fetchSpec);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(VisitProcedure.CurrentEntityName));
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("VisitUid = {0} AND IsDelete=0", visit.VisitUid);
                objectContext.ReplaceObjects(fetchSpec);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(VisitComment.CurrentEntityName));
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("VisitUid = {0}", visit.VisitUid);
                fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("DisplayOrder") };
                objectContext.ReplaceObjects(fetchSpec);

                fetchSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(Visit.CurrentEntityName));
                fetchSpec.Qualifier = Neo.Core.Qualifier.Format("VisitUid = {0}", visit.VisitUid);
                // The visit row itself is refetched last, so its properties reflect the stored
                // values when the mapping reads them.
                objectContext.ReplaceObjects(fetchSpec);

                objectContext.MarkAsLoaded(typeof(Patient));
                objectContext.MarkAsLoaded(typeof(Visit));
                objectContext.MarkAsLoaded(typeof(VisitProcedure));
                objectContext.MarkAsLoaded(typeof(VisitComment));
                objectContext.MarkAsLoaded(typeof(VisitCC));
                objectContext.MarkAsLoaded(typeof(VisitHpi));
                objectContext.MarkAsLoaded(typeof(VisitRos));
                objectContext.MarkAsLoaded(typeof(VisitPE));
                objectContext.MarkAsLoaded(typeof(VisitPlan));
                objectContext.MarkAsLoaded(typeof(VisitExercise));
                objectContext.MarkAsLoaded(typeof(VisitDiet));
                objectContext.MarkAsLoaded(typeof(VisitEduForm));
                objectContext.MarkAsLoaded(typeof(PatientProviderRelationship));
                objectContext.MarkAsLoaded(typeof(VisitDiagnosis));
                objectContext.MarkAsLoaded(typeof(PatientHistoryDetail));
                objectContext.MarkAsLoaded(typeof(PatientHistory));
                objectContext.MarkAsLoaded(typeof(Account));
                objectContext.MarkAsLoaded(typeof(PersonContact));
                objectContext.MarkAsLoaded(typeof(ObservationOrder));
                objectContext.MarkAsLoaded(typeof(AccountInsurance));
                objectContext.MarkAsLoaded(typeof(SIGDetail));
                objectContext.MarkAsLoaded(typeof(eRxOutbound));
                objectContext.MarkAsLoaded(typeof(ObservationValue));
                objectContext.MarkAsLoaded(typeof(ListQuestion));
                objectContext.MarkAsLoaded(typeof(PatientCaseModuleData));
                objectContext.MarkAsLoaded(typeof(RelPatientMedication));
                objectContext.MarkAsLoaded(typeof(RelVisitMedication));
                objectContext.MarkAsLoaded(typeof(ViewVisitMedication));
            }
            catch (Exception ex)
            {
                // The error is logged with a method prefix, and the false result makes
                // GenerateVisitXML return "".
                logger.Error("LoadObjects - " + ex.Message.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the CUS_getCurrentMedication_CC procedure for the visit and turns each row of its
        /// first table into an inner Medications element. All the inner elements sit inside an
        /// outer element with the same name. With no rows the result is an empty string rather than
        /// an empty element.
        /// </summary>
        private string MedicationXML(Visit visit)
        {
            string xmlMedication = string.Empty;
            // The parameter array alternates between a parameter name and its value.
            object[] pararmeters = { "@VisitUid", visit.VisitUid };
            DataSet ds;

            ds = objectContext.DbDataStore.FetchDataSet("CUS_getCurrentMedication_CC", pararmeters);

            if (ds.Tables[0].Rows.Count > 0)
            {
                xmlMedication += "<Medications>";
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    xmlMedication += "<Medications>";
                    // The CDATA element names copy the result-set column names exactly, spellings
                    // included, so renaming either one without the other breaks the lookup or the
                    // output.
                    xmlMedication += "<MedSIG><![CDATA[" + ds.Tables[0].Rows[i]["MedSIG"].ToString() + "]]></MedSIG>";
                    xmlMedication += "<MedSIGDrugName><![CDATA[" + ds.Tables[0].Rows[i]["MedSIGDrugName"].ToString() + "]]></MedSIGDrugName>";
                    xmlMedication += "<MedSIGRoute><![CDATA[" + ds.Tables[0].Rows[i]["MedSIGRoute"].ToString() + "]]></MedSIGRoute>";
                    xmlMedication += "<Sample><![CDATA[" + ds.Tables[0].Rows[i]["Sample"].ToString() + "]]></Sample>";
                    xmlMedication += "<Administerd><![CDATA[" + ds.Tables[0].Rows[i]["Administerd"].ToString() + "]]></Administerd>";
                    xmlMedication += "<MaintainenceDrug><![CDATA[" + ds.Tables[0].Rows[i]["MaintainenceDrug"].ToString() + "]]></MaintainenceDrug>";
                    xmlMedication += "<AuthorCode><![CDATA[" + ds.Tables[0].Rows[i]["AuthorCode"].ToString() + "]]></AuthorCode>";
                    xmlMedication += "<Dispense><![CDATA[" + ds.Tables[0].Rows[i]["Dispense"].ToString() + "]]></Dispense>";
                    xmlMedication += "</Medications>";
                }

                xmlMedication += "</Medications>";
            }
            return xmlMedication;
        }

        /// <summary>
        /// Same shape as MedicationXML, but for CUS_getVisitPE_CC. Each row becomes an inner PE
        /// element inside an outer PE element, and no rows yields "".
        /// </summary>
        private string visitPEXML(Visit visit)
        {
            string xmlVisitPE = string.Empty;
            object[] pararmeters = { "@VisitUid", visit.VisitUid };
            DataSet ds;

            ds = objectContext.DbDataStore.FetchDataSet("CUS_getVisitPE_CC", pararmeters);

            if (ds.Tables[0].Rows.Count > 0)
            {
                xmlVisitPE += "<PE>";
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    xmlVisitPE += "<PE>";
                    // The output names are lower-camel copies of the columns, except that
                    // NormalFlag and Notes get a "pe" prefix.
                    xmlVisitPE += "<peParentSystemName><![CDATA[" + ds.Tables[0].Rows[i]["PEParentSystemName"].ToString() + "]]></peParentSystemName>";
                    xmlVisitPE += "<peSystemName><![CDATA[" + ds.Tables[0].Rows[i]["PESystemName"].ToString() + "]]></peSystemName>";
                    xmlVisitPE += "<peSymptomName><![CDATA[" + ds.Tables[0].Rows[i]["PESymptomName"].ToString() + "]]></peSymptomName>";
                    xmlVisitPE += "<peDescriptionName><![CDATA[" + ds.Tables[0].Rows[i]["PEDescriptionName"].ToString() + "]]></peDescriptionName>";
                    xmlVisitPE += "<peNormalFlag><![CDATA[" + ds.Tables[0].Rows[i]["NormalFlag"].ToString() + "]]></peNormalFlag>";
                    xmlVisitPE += "<peNotes><![CDATA[" + ds.Tables[0].Rows[i]["Notes"].ToString() + "]]></peNotes>";
                    xmlVisitPE += "</PE>";
                }

                xmlVisitPE += "</PE>";
            }

            return xmlVisitPE;
        }


        /// <summary>
        /// Returns "" when the visit has no VisitComplexity. Otherwise it builds a comma-separated
        /// list of labels, one for each flag that is above zero, in a fixed order, and then adds
        /// the names of user-defined history groups. For example, MedicalChecked 1 and
        /// SocialChecked 2 with every other flag 0 gives "Medical History, Social History". The
        /// list is then extended with the procedure's group names.
        /// </summary>
        private string GetReviewOfHistoryInfo(Visit visit)
        {
            StringBuilder xml = new StringBuilder();
            StringBuilder customHistoryList = new StringBuilder();
            if (visit.VisitComplexityVisit == null)
                return string.Empty;
            VisitComplexity vcp = visit.VisitComplexityVisit;

            // Build the default system history
            if (vcp.MedicalChecked > 0)
                customHistoryList.Append("Medical History");
            if (vcp.InfectionChecked > 0)
            {
                // The separator is only added when a label has already been written, so the list
                // never starts with a comma.
                if (customHistoryList.Length > 0)
                    customHistoryList.Append(", ");
                customHistoryList.Append("Infection History");
            }
            if (vcp.SurgeryChecked > 0)
            {
                if (customHistoryList.Length > 0)
                    customHistoryList.Append(", ");
                customHistoryList.Append("Surgical History");
            }
            if (vcp.FamilyChecked > 0)
            {
                if (customHistoryList.Length > 0)
                    customHistoryList.Append(", ");
                customHistoryList.Append("Family History");
            }
            if (vcp.GeneticChecked > 0)
            {
                if (customHistoryList.Length > 0)
                    customHistoryList.Append(", ");
                customHistoryList.Append("Generic Screening History");
            }
            if (vcp.SocialChecked > 0)
            {
                if (customHistoryList.Length > 0)
                    customHistoryList.Append(", ");
                customHistoryList.Append("Social History");
            }
            if (vcp.MedicationChecked > 0)
            {
                if (customHistoryList.Length > 0)
                    customHistoryList.Append(", ");
                customHistoryList.Append("Medication History");
            }
            // Any of the three allergy flags produces a single "Allergy History" label, never
            // three.
            if (vcp.DrugAllergyChecked > 0 || vcp.FoodAllergyChecked > 0 || vcp.EnvtAllergyChecked > 0)
            {
                if (customHistoryList.Length > 0)
                    customHistoryList.Append(", ");
                customHistoryList.Append("Allergy History");
            }
            if (vcp.ImmunizationChecked > 0)
            {
                if (customHistoryList.Length > 0)
                    customHistoryList.Append(", ");
                customHistoryList.Append("Immunization History");
            }
            if (vcp.SpecialtyQAChecked > 0)
            {
                if (customHistoryList.Length > 0)
                    customHistoryList.Append(", ");
                customHistoryList.Append("Specialty History");
            }
            if (vcp.MenstrualChecked > 0)
            {
                if (customHistoryList.Length > 0)
                    customHistoryList.Append(", ");
                customHistoryList.Append("Menstrual History");
            }
            if (vcp.PregnancyChecked > 0)
            {
                if (customHistoryList.Length > 0)
                    customHistoryList.Append(", ");
                customHistoryList.Append("Pregnancy History");
            }

            PatientHistoryFactory phFactory = new PatientHistoryFactory(objectContext);
            // The procedure receives the visit uid and a 1 or 0 derived from
            // includeStrikeOutVisits.
            IEntityObjectList<PatientHistory> allPHs = phFactory.FetchEntityList("LoadPatientHistoryUserDefinedForRPN", new object[] {
                "@VisitUid", visit.VisitUid,
                "@showStrikeOutVisitHistory", includeStrikeOutVisits ? 1 : 0
            });


            foreach (PatientHistory ph in allPHs)
            {
                // Group names that are null are skipped. The duplicate test is a substring check
                // on the whole list, so a group named "Social" is skipped when "Social History" is
                // already present.
                if (ph.HistoryGroupName != null && !customHistoryList.ToString().Contains(ph.HistoryGroupName))
                {
                    if (customHistoryList.Length > 0)
                        customHistoryList.Append(", ");
                    customHistoryList.Append(ph.HistoryGroupName);
                }
            }

            // The list is written as a CDATA historyName inside two nested Reviewed elements, the
            // same outer-and-inner shape used by the other sections.
            xml.Append("<Reviewed><Reviewed><historyName><![CDATA[");
            xml.Append(customHistoryList.ToString());
            xml.Append("]]></historyName></Reviewed></Reviewed>");

            return xml.ToString();
        }

        /// <summary>
        /// For a non-repeating section, each child except comments is filled with no context
        /// object, so values come from the first loaded object of each business object. For a
        /// repeating section, the section node itself is passed to FillValue, which writes one
        /// wrapper per object. Exceptions are logged, and whatever was already appended to xmlCCD
        /// stays there.
        /// </summary>
        private void GenerateSection(XmlNode sectionNode)
        {
            try
            {
                if (sectionNode.Attributes["RepeatBusinessObject"] == null)
                {
                    foreach (XmlNode childNode in sectionNode.ChildNodes)
                    {
                        // XmlComment nodes report their Name as "#comment"; the comparison ignores
                        // case, and such nodes produce no output.
                        if (string.Compare(childNode.Name, "#comment", true) != 0)
                        {
                            FillValue(childNode, null);
                        }
                    }
                }
                else
                {
                    if (string.Compare(sectionNode.Name, "#comment", true) != 0)
                        FillValue(sectionNode, null);
                }
            }
            catch (Exception ex)
            {
                logger.Error("GenerateSection - " + ex.Message.ToString(), ex);
            }
        }
        /// <summary>
        /// Recursive step. A node with no children is a value element handled by assignValues. A
        /// node with RepeatBusinessObject is emitted once per matching object, with that object
        /// passed down as the context. Any other node with children becomes a plain wrapper and
        /// passes down the context it was given.
        /// </summary>
        private void FillValue(XmlNode childNode, Neo.Core.IEntityObject entityObject)
        {
            try
            {

                if (childNode.ChildNodes.Count == 0) //no child
                {
                    assignValues(childNode, entityObject);
                }
                else
                {
                    if (childNode.Attributes["RepeatBusinessObject"] != null) //put <childnode></childnode> start end
                    {
                        IList fObjects;

                        // With a Condition, the objects are filtered from the context by a
                        // qualifier. BaseColumn fills the {0} placeholder with a property of the
                        // parent object. For example, a Condition of "PatientHistoryUid = {0}"
                        // with BaseColumn "PatientHistoryUid" restricts the children to the
                        // parent's history uid. BaseColumn needs a parent object, so at section
                        // level the null entity throws and the error is logged.
                        if (childNode.Attributes["Condition"] != null)
                        {
                            Neo.Core.FetchSpecification fSpec = null;
                            fSpec = new Neo.Core.FetchSpecification(ObjectContext.EntityMapFactory.GetMap(childNode.Attributes["RepeatBusinessObject"].Value));
                            string condition;
                            if (childNode.Attributes["BaseColumn"] != null)
                                condition = string.Format(childNode.Attributes["Condition"].Value, entityObject.GetPropertyPath(childNode.Attributes["BaseColumn"].Value));// "PatientHistoryUid" BaseColumn
                            else
                                condition = childNode.Attributes["Condition"].Value;
                            fSpec.Qualifier = Neo.Core.Qualifier.Format(condition);
                            // The objects are read from the context with GetLocalObjects rather
                            // than refetched, so the type has to have been loaded by LoadObjects.
                            fObjects = objectContext.GetLocalObjects(fSpec);
                        }
                        else
                        {
                            // Without a Condition, every object in the context's table for that
                            // entity name is used.
                            fObjects = objectContext.ObjectTable.GetObjects(childNode.Attributes["RepeatBusinessObject"].Value);
                        }

                        // When there are zero objects, nothing is written at all, not even an
                        // empty wrapper.
                        foreach (Neo.Core.IEntityObject fetchReportObject in fObjects)
                        {
                            xmlCCD += OpenParentNode(childNode.Name);
                            // Enumerating an XmlNode walks its child nodes, just as ChildNodes
                            // does in the other branches.
                            foreach (XmlNode childChildNode in childNode) //recursive within <childnode></childnode> start end
                            {
                                if (string.Compare(childChildNode.Name, "#comment", true) != 0)
                                {
                                    FillValue(childChildNode, fetchReportObject);
                                }
                            }
                            xmlCCD += CloseParentNode(childNode.Name);
                        }
                    }
                    else  //start end block w/o repat
                    {
                        // A non-repeating block inside a repeated one keeps the enclosing object,
                        // so its fields still resolve against the current repetition.
                        xmlCCD += OpenParentNode(childNode.Name);
                        foreach (XmlNode childChildNode in childNode.ChildNodes)
                        {
                            if (string.Compare(childChildNode.Name, "#comment", true) != 0)
                            {
                                FillValue(childChildNode, entityObject);
                            }
                        }
                        xmlCCD += CloseParentNode(childNode.Name);
                    }
                }
            }
            catch (Exception ex)
            {

                // The error is not rethrown, so sibling nodes are still processed, and any tags
                // already appended for this node remain in the output.
                logger.Error("FillValue - " + ex.Message.ToString(), ex);
            }

        }
        /// <summary>
        /// Writes one value element. Checks run in priority order: a true PHI attribute writes an
        /// empty element, then Constant writes its literal text, then a business object field is
        /// looked up, combined, formatted and checked for Required. A node with none of these
        /// attributes writes nothing.
        /// </summary>
        private void assignValues(XmlNode childNode, Neo.Core.IEntityObject entityObject)
        {
            try
            {
                // Convert.ToBoolean accepts "true" or "false" in any letter case. Any other text
                // throws, which is logged, and no element is written for the node.
                if (childNode.Attributes["PHI"] != null && Convert.ToBoolean(childNode.Attributes["PHI"].Value))
                {
                    xmlCCD += CreateNode(childNode.Name, "Element", "string", "");
                }
                else if (childNode.Attributes["Constant"] != null)
                {
                    xmlCCD += CreateNode(childNode.Name, "Element", "string", childNode.Attributes["Constant"].Value);

                }
                else if (childNode.Attributes["BusinessObject"] != null || childNode.Attributes["Field"] != null)
                {
                    string bo = childNode.Attributes["BusinessObject"].Value;
                    string field = childNode.Attributes["Field"].Value;

                    string field1 = null;
                    string field2 = null;

                    string value = null;  //used to store BO value
                    string value1 = null;
                    string value2 = null;

                    // With no context object, getObjectValue falls back to the first loaded object
                    // of the named business object.
                    value = getObjectValue(bo, field, entityObject);
                    if (childNode.Attributes["Field1"] != null)
                    {
                        field1 = childNode.Attributes["Field1"].Value;
                        value1 = getObjectValue(bo, field1, entityObject);
                    }

                    if (childNode.Attributes["Field2"] != null)
                    {
                        field2 = childNode.Attributes["Field2"].Value;
                        value2 = getObjectValue(bo, field2, entityObject);
                    }

                    string errMsg = "";
                    if (childNode.Attributes["errMessage"] != null)
                        errMsg = childNode.Attributes["errMessage"].Value;


                    // Date formats are validated first, which blanks any unparseable value. Field1
                    // and Field2 values are then joined on with commas, and the whole string is
                    // formatted. For example, with ##PHONE##, a Field value of "1234567" and a
                    // Field1 value of "fax" combine to "1234567,fax", which ApplyFormatting turns
                    // into "fax:1234567".
                    if (childNode.Attributes["Format"] != null)
                    {
                        switch (childNode.Attributes["Format"].Value)
                        {
                            case "##DATEBETWEEN##":
                                value = validateDate(value, bo, field, errMsg);
                                value1 = validateDate(value1, bo, field, errMsg);
                                break;
                            case "##DATE_ONLY##":
                            case "##DATETIME##":
                                value = validateDate(value, bo, field, errMsg);
                                break;
                        }

                        // The comma is written even when value1 is empty, so the formatter still
                        // sees a second, empty part.
                        if (childNode.Attributes["Field1"] != null)
                            value = String.Format("{0},{1}", value, value1);
                        if (childNode.Attributes["Field2"] != null)
                            value = String.Format("{0},{1}", value, value2);

                        value = ApplyFormatting(value, childNode.Attributes["Format"].Value);
                    }

                    // Writes an extra element named after the node plus "DisplayName" that carries
                    // the raw Field1 value. For a node named "Problem", that extra element is
                    // "ProblemDisplayName", and it comes before the main element.
                    if (childNode.Attributes["codeSystem"] != null)  //create a mirror node for diagnosis
                    {
                        string code = value1;

                        xmlCCD += CreateNode(String.Format("{0}{1}",childNode.Name,"DisplayName"), "Element", "string", code);
                    }


                    // The main element is always typed "string", so its value is wrapped in CDATA.
                    xmlCCD += CreateNode(childNode.Name, "Element", "string", value);

                    // The Required check runs on the formatted value, so a field that has data but
                    // formats to "" still counts as missing. For example, with no errMessage, bo
                    // "Patient" and field "BirthDate", the third miss adds a row numbered 3 that
                    // reads "Patient.BirthDate".
                    if (childNode.Attributes["Required"] != null && Convert.ToBoolean(childNode.Attributes["Required"].Value) && string.IsNullOrEmpty(value))
                    {
                        string fieldName = string.Empty;

                        missingValueCount++;
                        if (childNode.Attributes["errMessage"] != null)
                        {
                            fieldName = childNode.Attributes["errMessage"].Value;
                        }

                        if (string.IsNullOrEmpty(fieldName)) fieldName = string.Format("{0}.{1}", bo, field);
                        missingRequiredfields += string.Format("<tr bgcolor='#FFFFFF'><td halign='center'>{0}</td><td>{1}</td></tr>", missingValueCount, fieldName);
                    }
                }
            }
            catch (Exception ex)
            {
                // The node's ToString is included in the log message to show which mapping node
                // failed.
                logger.Error("assignValues - (" + childNode.ToString() + ") " + ex.Message.ToString(), ex);
            }
        }

        /// <summary>
        /// Returns the value unchanged if it is empty or parses as a date, using the current
        /// culture. Otherwise it adds a numbered error row containing errMsg and the raw text, and
        /// returns "", so ApplyFormatting later treats that value as absent.
        /// </summary>
        private string validateDate(string value, string bo, string field, string errMsg)
        {
            try
            {
                if (!string.IsNullOrEmpty(value))
                {
                    try
                    {
                        // The parsed result is thrown away; the call only serves as a test of
                        // whether the text parses.
                        DateTime.Parse(value);
                    }
                    catch (Exception)
                    {
                        errorCount++;
                        errors += string.Format("<tr bgcolor='#FFFFFF'><td halign='center'>{0}</td><td> {1} </td><td>{2}</td></tr>", errorCount, errMsg, value);
                        value = "";
                    }
                }

                return value;
            }
            catch (Exception ex)
            {
                logger.Error("validateDate - " + ex.Message.ToString(), ex);
                return "";
            }
        }

        /// <summary>
        /// Reshapes a value according to a ##...## format token, compared without regard to case.
        /// An empty value always gives "", an unknown token returns the value unchanged, and any
        /// exception, such as a missing comma-separated part, is logged and gives "".
        /// </summary>
        private string ApplyFormatting(string value, string type)
        {
            try
            {
                string valueFieldDateTime = "";

                if (!string.IsNullOrEmpty(value))
                {
                    switch (type.ToUpper())
                    {
                        case "##RESULTLOW##":
                            // Returns the text before the first dash: "10-20" gives "10", and a
                            // value with no dash is returned whole.
                            string[] valuesLow = value.Split('-');
                            valueFieldDateTime = valuesLow[0];
                            break;
                        case "##RESULTHIGH##":
                            // Returns the text after the first dash: "10-20" gives "20", "1-2-3"
                            // gives "2", and a value with no dash gives "".
                            string[] valuesHigh = value.Split('-');
                            if (valuesHigh.Length > 1)
                                valueFieldDateTime = valuesHigh[1];
                            break;
                        case "##REMOVESPACE##":
                            valueFieldDateTime = value.Replace(" ", "");
                            break;
                        // Expects at least three comma-separated parts; with fewer, indexing
                        // throws and the result is "". The first non-empty of part 1, part 0 and
                        // part 2 decides the result, and a date on or after today gives "Active",
                        // otherwise "". For example, a part-2 date five months ago plus ten months
                        // lies about five months ahead, so the result is "Active".
                        case "##PREGNANCY##":
                            valueFieldDateTime = "";
                            string[] values = value.Split(',');
                            DateTime EDDDate;

                            //PregnancyHistory EDD selected LNPEDate
                            if (!string.IsNullOrEmpty(values[1]))
                            {
                                if (DateTime.Parse(values[1]).CompareTo(DateTime.Today) >= 0)
                                    valueFieldDateTime = "Active";
                            }  //Estimated Delivery Date CaseTypeModulePregnancy prmTextBoxFinalEDD
                            else if (!string.IsNullOrEmpty(values[0])) // LPMP
                            {
                                // Part 0 is parsed as XML, and the Value attribute of the
                                // prmTextBoxFinalEDD control is read. "Undetermined" in any letter
                                // case gives "", and a missing control throws, which also ends in
                                // "".
                                XmlDocument doc = new XmlDocument();
                                doc.LoadXml(values[0]);

                                XmlNode n = doc.SelectSingleNode("//CaseTypeModule/Control[@Name='prmTextBoxFinalEDD']");
                                String EDD = n.Attributes["Value"].Value;

                                if (String.Compare(EDD, "Undetermined", true) != 0 && DateTime.Parse(EDD).CompareTo(DateTime.Today) >= 0)
                                    valueFieldDateTime = "Active";
                            }
                            else if (!string.IsNullOrEmpty(values[2]))  //add 10 months to pregnancy date, time split "Lmp Date"
                            {
                                EDDDate = DateTime.Parse(values[2]).AddMonths(10);

                                if (EDDDate.CompareTo(DateTime.Today) >= 0)
                                    valueFieldDateTime = "Active";
                            }

                            break;
                        // Part 0 is the start date and part 1 the end date, with an empty part
                        // treated as DateTime.MinValue. The result is "No longer Active" when the
                        // start is after today or the end is before today, and "Active" otherwise,
                        // including when both are empty. A value without a comma throws and gives
                        // "".
                        case "##DATEBETWEEN##":
                            valueFieldDateTime = "";
                            values = value.Split(',');
                            DateTime FromDate;
                            DateTime ToDate;
                            FromDate = DateTime.MinValue;
                            ToDate = DateTime.MinValue;

                            if (!string.IsNullOrEmpty(values[0]))
                            {
                                FromDate = DateTime.Parse(values[0]);
                            }
                            if (!string.IsNullOrEmpty(values[1]))
                            {
                                ToDate = DateTime.Parse(values[1]);
                            }

                            // Dates are compared with DateTime.Today, which is midnight, so a
                            // start date later today that carries a time counts as after today.
                            if (FromDate.CompareTo(DateTime.Today) > 0 && ToDate == DateTime.MinValue)
                                valueFieldDateTime = "No longer Active";
                            else if (FromDate == DateTime.MinValue && ToDate.CompareTo(DateTime.Today) < 0)
                                valueFieldDateTime = "No longer Active";
                            else if ((FromDate != DateTime.MinValue && FromDate.CompareTo(DateTime.Today) > 0) ||
                                (ToDate != DateTime.MinValue && ToDate.CompareTo(DateTime.Today) < 0))
                                valueFieldDateTime = "No longer Active";
                            else
                                valueFieldDateTime = "Active";

                            break;
                        case "##DATE_ONLY##":
                            // The input is parsed in the current culture and rewritten as eight
                            // digits.
                            valueFieldDateTime = DateTime.Parse(value).ToString(STANDARD_DATE_ONLY_FORMAT);
                            break;
                        case "##DATETIME##":
                            valueFieldDateTime = DateTime.Parse(value).ToString(STANDARD_DATE_FORMAT);
                            break;
                        case "##PHONE##": // phone, fax separate by ","
                            valueFieldDateTime = "";
                            // Part 0 is the number and part 1 the kind. "1234567,fax" gives
                            // "fax:1234567", "1234567,home" gives "tel:+11234567", an empty number
                            // gives "", and a missing second part throws and gives "".
                            values = value.Split(',');
                            if (!string.IsNullOrEmpty(values[0]))
                            {
                                if (String.Compare(values[1], "fax", true) == 0)
                                    valueFieldDateTime = string.Format("fax:{0}", values[0]);
                                else
                                    valueFieldDateTime = string.Format("tel:+1{0}", values[0]);
                            }
                            break;
                        case "##UPPER##":
                            // Uses the current culture's upper-casing rules.
                            valueFieldDateTime = value.ToUpper();
                            break;
                        case "##REMOVE_RTF##":
                            // Because ConvertRTFtoText returns its input, this token leaves the
                            // text unchanged.
                            valueFieldDateTime = ConvertRTFtoText(value);
                            break;
                        default:
                            valueFieldDateTime = value;
                            break;
                    }
                }

                return valueFieldDateTime;
            }
            catch (Exception ex)
            {
                logger.Error("ApplyFormatting - " + ex.Message.ToString(), ex);
                return "";
            }
        }

        /// <summary>
        /// Reads fieldName from the given object as a property path. When the object is null, it
        /// uses the first object in the context table for businessObject, and if there is none it
        /// returns "". When an object is given, businessObject is not consulted at all.
        /// </summary>
        private string getObjectValue(string businessObject, string fieldName, Neo.Core.IEntityObject entityObject)
        {
            try
            {
                object getObj;

                if (entityObject == null)
                {
                    IList fObjects = objectContext.ObjectTable.GetObjects(businessObject);
                    if (fObjects.Count > 0)
                    {
                        entityObject = (Neo.Core.IEntityObject)fObjects[0];
                    }
                }


                if (entityObject != null)
                {
                    getObj = entityObject.GetPropertyPath(fieldName);
                }
                else
                {
                    getObj = "";
                }

                // Convert.ToString turns a null property value into "", so callers never receive
                // null from this method.
                return Convert.ToString(getObj);
            }
            catch (Exception ex)
            {
                logger.Error("getObjectValue - " + ex.Message.ToString(), ex);
                return "";
            }
        }
        /// <summary>
        /// Forwards to the five-argument overload with formatDateOnly set to false.
        /// </summary>
        private string CreateNode(string NodeName, string NodeType, string ValueType, string Value)
        {
            try
            {
                return CreateNode(NodeName, NodeType, ValueType, Value, false);
            }
            catch (Exception ex)
            {
                logger.Error("CreateNode - " + ex.Message.ToString(), ex);
                return "";
            }
        }

        /// <summary>
        /// Produces the element as text, for example ("Tag","Element","string","abc") gives
        /// "&lt;Tag&gt;&lt;![CDATA[abc]]&gt;&lt;/Tag&gt;". A value type of "string" in any letter
        /// case is wrapped in CDATA, and any other value type is inserted raw.
        /// </summary>
        private string CreateNode(string NodeName, string NodeType, string ValueType, string Value, bool formatDateOnly)
        {
            try
            {
                //Build Node data
                string s = "<" + NodeName + ">";
                string vt = ValueType.ToLower();

                if (vt == "string")
                {
                    s += "<![CDATA[" + Value + "]]>";
                }
                else
                {
                    s += Value;
                }

                s += "</" + NodeName + ">";
                return s;
            }
            catch (Exception ex)
            {
                logger.Error("CreateNode2 - " + ex.Message.ToString(), ex);
                return "";
            }
        }

        /// <summary>
        /// Returns only a closing tag. Callers must pair it with an OpenParentNode of the same
        /// name, or the accumulated XML is left unbalanced.
        /// </summary>
        protected string CloseParentNode(string NodeName)
        {
            try
            {
                //Close the specified node
                string s = "</" + NodeName + ">";
                return s;
            }
            catch (Exception ex)
            {
                logger.Error("CloseParentNode - " + ex.Message.ToString(), ex);
                return "";
            }
        }
        /// <summary>
        /// Returns only an opening tag; the name comes from parsed mapping elements and is inserted
        /// without escaping.
        /// </summary>
        protected string OpenParentNode(string NodeName)
        {
            //Open the specified node
            try
            {
                string s = "<" + NodeName + ">";
                return s;
            }
            catch (Exception ex)
            {
                logger.Error("CloseParentNode - " + ex.Message.ToString(), ex);
                return "";
            }
        }

        /// <summary>
        /// Returns the specified RTF text unchanged
        /// </summary>
        /// <param name="rtf">RTF text.</param>
        /// <returns>The specified text</returns>
        private string ConvertRTFtoText(string rtf)
        {
            // Any text passed in, RTF or not, comes back exactly as given.
            return rtf;
        }

    }
}
