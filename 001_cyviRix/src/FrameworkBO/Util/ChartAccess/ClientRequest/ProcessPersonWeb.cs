/*
 * Handles client requests that read and update patient portal account records (PersonWeb) and
 * return each result as an XML response string. Every public method runs in the same order: start
 * the shared ResultsDocument writer, open the response and results elements, query or change
 * PersonWeb rows inside one ObjectContext, close the elements, and return the text from
 * CloseOutputDocument. When an exception occurs, the half-written document is closed and
 * BuildPatientPortalErrorResponse supplies the output instead. The password update also writes
 * audit entries and may send a confirmation email. For that email, the private helpers choose a
 * formatting template from the provider's patient email list or the practice's list, and read the
 * sender and recipient addresses.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using System.Xml;
using System.Collections.Generic;
using cyviRix.Framework.Audit;
using cyviRix.FrameworkBO.Util;
using cyviRix.FrameworkBO.Util.ChartAccess;


namespace FrameworkBO.Util.ChartAccess.ClientRequest
{
    /// <summary>
    /// Each public method returns a complete response string. Errors come back as an error response
    /// string rather than as an exception.
    /// </summary>
    public class ProcessPersonWeb : ClientRequestBase
    {
        public ProcessPersonWeb()
        {
        }

        /// <summary>
        /// Reads PersonWeb accounts by person uid or user name. Each match is written as a
        /// PersonWebResult element, and each element includes the first Patient row for that person
        /// when one exists.
        /// </summary>
        public string GetPersonWeb(IDBContext idbContext, XmlDocument xActionAndParams)
        {
            string output = string.Empty;

            try
            {
                // The writer must be started and both wrapper elements opened before any result is
                // written, because the end-element calls near the bottom close them in reverse
                // order.
                InitialOutputDocument();
                ResultsDocument.WriteStartElement(ElementName_Response);
                ResultsDocument.WriteStartElement(ElementName_Response_Results);

                // Only the first Uid and the first UserName node are read, so a request listing
                // several values matches only one of them.
                string sPersonUid = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/PersonUids/Uid");
                string sUserName = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/UserNames/UserName");
                DynamicQualifier dq = new DynamicQualifier();

                // A non-empty person uid takes precedence, and the user name is used only when the
                // uid is missing or empty.
                if (!string.IsNullOrEmpty(sPersonUid))
                {
                    dq.AppendCondition("PersonUid", sPersonUid);
                }
                else
                {
                    dq.AppendCondition("UserName", sUserName);
                }

                // The ObjectContext is disposed when the block ends, so every query for this
                // request must run inside it.
                using (ObjectContext oc = idbContext.GetObjectContext("PatientPortal_GetPersonWeb", true))
                {
                    PersonWebFactory personWebFactory = new PersonWebFactory(oc);
                    IEntityMap entityMap = ObjectContext.EntityMapFactory.GetMap(typeof(PersonWeb), true);
                    FetchSpecification fs = new FetchSpecification(entityMap);
                    fs.Qualifier = dq.Qualifer;
                    // Sorting by user name makes the output order stable when the qualifier
                    // matches several accounts.
                    fs.SortOrderings = new PropertyComparer[] { new PropertyComparer("UserName", SortDirection.Ascending) };
                    IEntityObjectList<PersonWeb> personWebList = personWebFactory.Find(fs);
                    foreach (PersonWeb personWeb in personWebList)
                    {
                        ResultsDocument.WriteStartElement("PersonWebResult");

                        ResultsDocument.WriteElementString("PersonUid", personWeb.PersonUid.ToString());
                        ResultsDocument.WriteElementString("UserName", personWeb.UserName);
                        ResultsDocument.WriteElementString("RequireNew", personWeb.RequireNew.ToString());
                        ResultsDocument.WriteElementString("LimitedTimePassword", personWeb.LimitedTimePassword.ToString());
                        // Nullable dates are checked with IsDBNullValue first and written as empty
                        // elements, so a reader always finds the element but may find it empty.
                        ResultsDocument.WriteElementString("ExpirationDate", personWeb.IsDBNullValue("ExpirationDate") ? string.Empty : personWeb.ExpirationDate.ToString());
                        ResultsDocument.WriteElementString("IncorrectLoginDateTime", personWeb.IsDBNullValue("IncorrectLoginDateTime") ? string.Empty : personWeb.IncorrectLoginDateTime.ToString());
                        ResultsDocument.WriteElementString("IncorrectLoginCount", personWeb.IncorrectLoginCount.ToString());
                        ResultsDocument.WriteElementString("PatientWebAccess", personWeb.PatientWebAccess.ToString());
                        ResultsDocument.WriteElementString("UserPRMWebAccess", personWeb.UserPRMWebAccess.ToString());
                        ResultsDocument.WriteElementString("ProviderWebAccess", personWeb.ProviderWebAccess.ToString());
                         
                        // Unlike the dates, the consent versions are left out entirely when null,
                        // so callers must treat a missing element as having no value.
                        if (!personWeb.IsDBNullValue("ProductConsentVersion")) 
                        {
                            ResultsDocument.WriteElementString("ProductConsentVersion", personWeb.ProductConsentVersion.ToString());
                        }
                        if (!personWeb.IsDBNullValue("PracticeConsentVersion")) 
                        {
                            ResultsDocument.WriteElementString("PracticeConsentVersion", personWeb.PracticeConsentVersion.ToString());
                        }
                        if (!personWeb.IsDBNullValue("ChartConsentVersion")) 
                        {
                            ResultsDocument.WriteElementString("ChartConsentVersion", personWeb.ChartConsentVersion.ToString());
                        }
                        
                        // The answer list is written as its raw inner XML, embedded as the text of
                        // this element.
                        ResultsDocument.WriteElementString("PatientSecurityAnswerList", personWeb.PatientSecurityAnswerList.Document.InnerXml);
                        PatientFactory patientFactory = new PatientFactory(oc);
                        // Only the first patient found is reported, so Inactive and ProviderUid
                        // come from patientList[0] even if several patients share the person uid.
                        IEntityObjectList<Patient> patientList = patientFactory.Find("PersonUid={0}", personWeb.PersonUid);
                        if (patientList != null && patientList.Count > 0)
                        {
                            ResultsDocument.WriteStartElement("Patient");
                            ResultsDocument.WriteElementString("Inactive", patientList[0].Inactive.ToString());
                            ResultsDocument.WriteElementString("ProviderUid", patientList[0].ProviderUid.ToString());
                            ResultsDocument.WriteEndElement();
                        }

                        // This closes PersonWebResult, and it must come after the optional Patient
                        // child so that the child stays nested inside it.
                        ResultsDocument.WriteEndElement();  //personweb
                    }
                }
            
                ResultsDocument.WriteEndElement();   //results
                ResultsDocument.WriteEndElement();   //response

                // The closing text is taken only after results and response are closed. With no
                // matches, the output holds just the two empty wrappers.
                output = CloseOutputDocument();
            }
            catch (Exception e)
            {
                // The writer is closed so it is not left open, but the text it returns is not
                // used, and the error response replaces it.
                CloseOutputDocument();
                output = BuildPatientPortalErrorResponse("ProcessPersonWeb.GetPersonWeb", new List<string>() { e.Message });
            }
            return output;
        }

        /// <summary>
        /// Creates or updates the PersonWeb row for one person uid. Only the fields present in the
        /// request are copied, and everything is saved in a single SaveChanges call, with an empty
        /// results element on success.
        /// </summary>
        public string PutPersonWeb(IDBContext idbContext, XmlDocument xActionAndParams)
        {
            string output = string.Empty;

            try
            {
                InitialOutputDocument();
                ResultsDocument.WriteStartElement(ElementName_Response);
                ResultsDocument.WriteStartElement(ElementName_Response_Results);
                // This path reads a single PersonUid node, unlike the PersonUids/Uid list that the
                // get and password methods read.
                string sPersonUid = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/PersonUid");
                DynamicQualifier dq = new DynamicQualifier();
                dq.AppendCondition("PersonUid", sPersonUid);

                // The create-or-update decision and the final save use the same context, so a new
                // row is inserted and an existing row is updated by the same SaveChanges.
                using (ObjectContext oc = idbContext.GetObjectContext("PatientPortal_PutPersonWeb", true))
                {
                    PersonWeb personWeb = null;
                    PersonWebFactory personWebFactory = new PersonWebFactory(oc);
                    IEntityMap entityMap = ObjectContext.EntityMapFactory.GetMap(typeof(PersonWeb), true);
                    FetchSpecification fs = new FetchSpecification(entityMap);
                    fs.Qualifier = dq.Qualifer;
                    IEntityObjectList<PersonWeb> personWebList = personWebFactory.Find(fs);
                    // With no existing row, a new one is created and keyed by the request uid. A
                    // missing or malformed uid makes the Guid constructor throw, which leads to
                    // the error response without saving.
                    if (personWebList == null || personWebList.Count <= 0)
                    {
                        personWeb = personWebFactory.CreateObject();
                        personWeb.PersonUid = new Guid(sPersonUid);
                    }
                    else
                    {
                        personWeb = personWebList[0];
                    }

                    // The modification time is set on both the insert and the update path.
                    personWeb.LastModifiedDate = System.DateTime.Now;
                    // When no modifier is given, the person is recorded as modifying their own
                    // account.
                    string sLastModifiedByUid = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/LastModifiedByUid");
                    if (!string.IsNullOrEmpty(sLastModifiedByUid))
                    {
                        personWeb.LastModifiedByUid = new Guid(sLastModifiedByUid);
                    }
                    else
                    {
                        personWeb.LastModifiedByUid = new Guid(sPersonUid);
                    }

                    // Each optional field below is changed only when its node has text. A value
                    // that fails conversion, for example "yes" for the boolean or "abc" for a
                    // version, is swallowed and leaves the stored value unchanged.
                    string sPatientWebAccess = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/PatientWebAccess");
                    if (!string.IsNullOrEmpty(sPatientWebAccess))
                    {
                        try
                        {
                            // Convert.ToBoolean accepts only "true" or "false" in any letter case,
                            // so "1" falls into the empty catch and the access flag stays
                            // unchanged.
                            personWeb.PatientWebAccess = Convert.ToBoolean(sPatientWebAccess);
                        }
                        catch { }
                    }
                    // The same local is reused for all three consent versions, and each version is
                    // parsed independently of the others.
                    string sProductConsentVersion = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/ProductConsentVersion");
                    if (!string.IsNullOrEmpty(sProductConsentVersion))
                    {
                        try
                        {
                            personWeb.ProductConsentVersion = Convert.ToInt32(sProductConsentVersion);
                        }
                        catch { }
                    }
                    // This reads the practice consent version into the reused local.
                    sProductConsentVersion = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/PracticeConsentVersion");
                    if (!string.IsNullOrEmpty(sProductConsentVersion))
                    {
                        try
                        {
                            personWeb.PracticeConsentVersion = Convert.ToInt32(sProductConsentVersion);
                        }
                        catch { }
                    }
                    sProductConsentVersion = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/ChartConsentVersion");
                    if (!string.IsNullOrEmpty(sProductConsentVersion))
                    {
                        try
                        {
                            personWeb.ChartConsentVersion = Convert.ToInt32(sProductConsentVersion);
                        }
                        catch { }
                    }
                    // The presence of the SecurityAnswers element, even an empty one, means the
                    // stored answers are replaced. When the element is absent, the existing
                    // answers are kept.
                    XmlNode node = xActionAndParams.SelectSingleNode("//ClientRequest/InputArguments/SecurityAnswers");
                    if (node != null)
                    {
                        // The stored answers are deleted first, so the list afterwards holds only
                        // the answers from this request and never a mix of old and new.
                        if (personWeb.PatientSecurityAnswerList != null)
                        {
                            personWeb.PatientSecurityAnswerList.Delete();
                        }
                        XmlNodeList nodelist = node.SelectNodes("//Answer");
                        foreach (XmlNode answerNode in nodelist)
                        {
                            // A new answer entry is added for each Answer node, and its fields are
                            // filled from that node's children.
                            PatientPortalSecurityAnswers.Answer xEntitiyList = personWeb.PatientSecurityAnswerList.AddAnswer();
                            string sQuestionUid = GetNodeValue(answerNode, "QuestionUid");
                            if (!string.IsNullOrEmpty(sQuestionUid))
                            {
                                xEntitiyList.QuestionUid = new Guid(sQuestionUid);
                            }
                            else
                            {
                                xEntitiyList.QuestionUid = Guid.Empty;
                            }
                            xEntitiyList.QuestionText = GetNodeValue(answerNode, "QuestionText");
                            xEntitiyList.AnswerText = GetNodeValue(answerNode, "AnswerText");
                            // A missing DisplayOrder becomes 0. A non-numeric one is not caught
                            // here, so it makes the whole put fail before anything is saved.
                            string sDisplayOrder = GetNodeValue(answerNode, "DisplayOrder");
                            if (!string.IsNullOrEmpty(sDisplayOrder))
                            {
                                xEntitiyList.DisplayOrder = Convert.ToInt32(sDisplayOrder);
                            }
                            else
                            {
                                xEntitiyList.DisplayOrder = 0;
                            }
                        }
                    }

                    // Nothing reaches the database before this call, so any exception above leaves
                    // the stored row as it was.
                    oc.SaveChanges(true, 30);
                }    
                ResultsDocument.WriteEndElement();   //results
                ResultsDocument.WriteEndElement();   //response
                output = CloseOutputDocument();
            }
            catch (Exception e)
            {
                CloseOutputDocument();
                output = BuildPatientPortalErrorResponse("ProcessPersonWeb.PutPersonWeb", new List<string>() { e.Message });
            }
            return output;
        }

        /// <summary>
        /// Sets a new password on an existing portal account after several checks, audits the
        /// outcome, and may send a confirmation email. The response is a PersonWebResult holding
        /// the uid and user name.
        /// </summary>
        public string PutPersonWeb_UpdatePassword(IDBContext idbContext, XmlDocument xActionAndParams)
        {
            string output = string.Empty;

            try
            {
                InitialOutputDocument();
                ResultsDocument.WriteStartElement(ElementName_Response);
                ResultsDocument.WriteStartElement(ElementName_Response_Results);

                // The account is found exactly as in GetPersonWeb, by uid when one is present and
                // otherwise by user name.
                string sPersonUid = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/PersonUids/Uid");
                string sUserName = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/UserNames/UserName");
                DynamicQualifier dq = new DynamicQualifier();

                if (!string.IsNullOrEmpty(sPersonUid))
                {
                    dq.AppendCondition("PersonUid", sPersonUid);
                }
                else
                {
                    dq.AppendCondition("UserName", sUserName);
                }

                // Each early return below leaves through this using block, so the context is still
                // disposed on every rejection.
                using (ObjectContext oc = idbContext.GetObjectContext("PutPersonWeb_UpdatePassword", true))
                {
                    PersonWeb personWeb = null;
                    PersonWebFactory personWebFactory = new PersonWebFactory(oc);
                    IEntityMap entityMap = ObjectContext.EntityMapFactory.GetMap(typeof(PersonWeb), true);
                    FetchSpecification fs = new FetchSpecification(entityMap);
                    fs.Qualifier = dq.Qualifer;
                    IEntityObjectList<PersonWeb> personWebList = personWebFactory.Find(fs);
                    // Unlike PutPersonWeb, no account is created here. The message names the user
                    // name when one was given, and otherwise the uid.
                    if (personWebList == null || personWebList.Count <= 0)
                    {
                        CloseOutputDocument();
                        output = BuildPatientPortalErrorResponse("ProcessPersonWeb.PutPersonWeb_UpdatePassword", new List<string>() { "Portal account does not exist for Person " + (!string.IsNullOrEmpty(sUserName) ? sUserName : sPersonUid) + "." });
                        return output;
                    }
                    personWeb = personWebList[0];

                    // The checks run in a fixed order: the account must exist, portal access must
                    // be granted, and the password must not be limited-time. Only the first
                    // failing check produces the error.
                    if (!personWeb.PatientWebAccess)
                    {
                        CloseOutputDocument();
                        output = BuildPatientPortalErrorResponse("ProcessPersonWeb.PutPersonWeb_UpdatePassword", new List<string>() { "Password cannot be updated.  Access to the Patient Portal has not been granted." });
                        return output;
                    }
                    // A limited-time password account is rejected even when portal access is
                    // granted.
                    if (personWeb.LimitedTimePassword)
                    {
                        CloseOutputDocument();
                        output = BuildPatientPortalErrorResponse("ProcessPersonWeb.PutPersonWeb_UpdatePassword", new List<string>() { "Password cannot be updated.  Access to the Patient Portal has a limited expiration period." });
                        return output;
                    }
                    string sEncryptedNewPassword = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/EncryptedNewPassword");  //No need to encrypt because /PortalUpdatePassword will have already been encrypted before request is sent over
                    // The comparison is a plain string match against the stored value, so the new
                    // value must arrive in the same form as the stored one for a repeat to be
                    // detected.
                    if (personWeb.Password == sEncryptedNewPassword)
                    {
                        CloseOutputDocument();
                        output = BuildPatientPortalErrorResponse("ProcessPersonWeb.PutPersonWeb_UpdatePassword", new List<string>() { "New password cannot match Current password." });
                        // This rejection still records an audit entry and saves it. It is the only
                        // early return that writes to the database.
                        Auditing.WriteAudit(oc, string.Empty, personWeb.PersonUid, personWeb.PersonUid, "security", "Patient Portal password could not be reset by patient.  PersonUid '" + personWeb.PersonUid.ToString() + "' entered a new password that was the same as their current password", "Patient Portal") ;
                        oc.SaveChanges(true, 30);
                        return output;
                    }

                    // Clearing RequireNew marks the account as no longer needing a password change
                    // once this save succeeds.
                    personWeb.Password = sEncryptedNewPassword;
                    personWeb.RequireNew = false;
                    personWeb.LastModifiedDate = System.DateTime.Now;
                    // Unlike PutPersonWeb, a missing modifier leaves the existing
                    // LastModifiedByUid as it was.
                    string sLastModifiedByUid = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/LastModifiedByUid");
                    if (!string.IsNullOrEmpty(sLastModifiedByUid))
                    {
                        personWeb.LastModifiedByUid = new Guid(sLastModifiedByUid);
                    }

                    Auditing.WriteAudit(oc, string.Empty, personWeb.PersonUid, personWeb.PersonUid, "security", "Patient Portal password was successfully reset by patient.  PersonUid is '" + personWeb.PersonUid.ToString() + ".", "Patient Portal");

                    // The password and its audit entry are saved before the email step, so a
                    // failure while emailing never undoes the change.
                    oc.SaveChanges(true, 30);

                    //Send confirmation email that password has been reset
                    try
                    {
                        string isSendConfirmationEmail = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/SendPatientConfirmationEmail");
                        // The flag is compared with case ignored, so "true" or "True" sends the
                        // email, and any other value or a missing node skips it.
                        if (!string.IsNullOrEmpty(isSendConfirmationEmail) && string.Compare(isSendConfirmationEmail, "TRUE", true) == 0)
                        {
                            Guid formattingTemplateUid = Guid.Empty;
                            string sPracticeName = string.Empty;
                            string sPracticeEmailAccount = string.Empty;

                            //Get Practice settings: practice name; get Formatting Template to use for formatting body of email
                            RetrievePracticeSettingsAndFormattingTemplateUid(oc, personWeb.PersonUid, "PORTAL_PASSWORD_RESET_CONFIRMATION_EMAIL", ref sPracticeName, ref sPracticeEmailAccount, ref formattingTemplateUid);

                            // An empty template uid means email is disabled or no template is
                            // configured, and in that case nothing is sent or audited.
                            if (formattingTemplateUid != Guid.Empty)
                            { 
                                string sEmailSubject = "Your " + sPracticeName + " Patient Portal account has been updated";

                                string sToEmailAddress = RetrievePatientEmailAddress(oc, personWeb.PersonUid);

                                // Sending needs both the practice sender account and a patient
                                // address. When either is missing, an audit warning is saved
                                // instead.
                                if (!string.IsNullOrEmpty(sPracticeEmailAccount) && !string.IsNullOrEmpty(sToEmailAddress))
                                {
                                    string sMessageBody = GenerateResetPatientPortalPasswordMessageBody(idbContext, formattingTemplateUid, personWeb.PersonUid, "Patient");
                                    ChartAccessUtilities chartAccessUtilities = new ChartAccessUtilities();
                                    chartAccessUtilities.SendEmailMessage(idbContext, sPracticeEmailAccount, sToEmailAddress, sEmailSubject, sMessageBody, true);
                                }
                                else
                                {
                                    string sWarningMessage = "Unable to send Patient Portal password reset by patient confirmation email.";
                                    // When both addresses are missing, only the practice account
                                    // reason is added, because this is an if and else-if chain.
                                    if (string.IsNullOrEmpty(sPracticeEmailAccount))
                                    {
                                        sWarningMessage += "  Practice email account has not been entered in Practice Settings.";
                                    }
                                    else if (string.IsNullOrEmpty(sToEmailAddress))
                                    {
                                        sWarningMessage += "  Patient email address has not been entered in patient demographics.";
                                    }
                                    Auditing.WriteAudit(oc, string.Empty, personWeb.PersonUid, personWeb.PersonUid, "patientportal", sWarningMessage, "Patient Portal");

                                    // The warning audit needs its own save, because the earlier
                                    // save has already run.
                                    oc.SaveChanges(true, 30);
                                }
                            }
                        }
                    }
                    catch { }

                    //Write Results Document: //PersonWebResult/PersonUid 
                    //                        //PersonWebResult/UserName 
                    ResultsDocument.WriteStartElement("PersonWebResult");
                    // These values are written only after a successful update, since every
                    // rejection returned before reaching this point.
                    ResultsDocument.WriteElementString("PersonUid", personWeb.PersonUid.ToString());
                    ResultsDocument.WriteElementString("UserName", personWeb.UserName);
                    ResultsDocument.WriteEndElement();
                }
                ResultsDocument.WriteEndElement();  //results
                ResultsDocument.WriteEndElement();   //response

                output = CloseOutputDocument();
            }
            catch (Exception e)
            {
                CloseOutputDocument();
                output = BuildPatientPortalErrorResponse("ProcessPersonWeb.PutPersonWeb_UpdatePassword", new List<string>() { e.Message });
            }
            return output;
        }

        /// <summary>
        /// Renders the confirmation body as HTML for the person from the given template. Any
        /// exception gives an empty string, and the caller still sends that as the body.
        /// </summary>
        private string GenerateResetPatientPortalPasswordMessageBody(IDBContext idbContext, Guid FormattingTemplateUid, Guid PersonUid, string sRootObjectTypeName)
        {
            string sMessageBodyPlainText = string.Empty;

            try
            {
                ServerTemplateInterpreter templateInterpreter = new ServerTemplateInterpreter();

                // The person uid is passed as the data source for the template.
                sMessageBodyPlainText = templateInterpreter.InterpretToHTML(idbContext, PersonUid, FormattingTemplateUid);
            }
            catch (Exception)
            {
            }
            return sMessageBodyPlainText;
        }

        /// <summary>
        /// Picks the patient's address from the first Person row for the uid. Email1 is used first,
        /// and Email2 only when Email1 is null or empty; no row gives an empty string.
        /// </summary>
        private string RetrievePatientEmailAddress(ObjectContext oc, Guid personUid)
        {
            string sToEmailAddress = string.Empty;

            // Person: use Email1, or Email2 if Email1 is empty
            PersonFactory personFactory = new PersonFactory(oc);
            IEntityObjectList<Person> personList = personFactory.Find("PersonUid={0}", personUid);
            if (personList != null && personList.Count > 0)
            {
                // Checking for DB null first avoids reading a null column through the typed
                // property.
                if (!personList[0].IsDBNullValue("Email1"))
                {
                    sToEmailAddress = personList[0].Email1;
                }

                // For example, with Email1 empty and Email2 set, this branch returns Email2.
                if (string.IsNullOrEmpty(sToEmailAddress))
                {
                    if (!personList[0].IsDBNullValue("Email2"))
                    {
                        sToEmailAddress = personList[0].Email2;
                    }
                }
            }
            return sToEmailAddress;
        }

        /// <summary>
        /// Fills the practice name, the practice sender account and the template uid through ref
        /// parameters. All three are reset first, so a caller never sees leftover values.
        /// </summary>
        private void RetrievePracticeSettingsAndFormattingTemplateUid(ObjectContext oc, Guid personUid, string sPatientEmailName, ref string sPracticeName, ref string sPracticeEmailAccount, ref Guid formattingTemplateUid)
        {
            // Resetting the outputs here guarantees empty results when no settings row or
            // parameter is found.
            sPracticeName = string.Empty;
            sPracticeEmailAccount = string.Empty;
            formattingTemplateUid = Guid.Empty;

            // PracticeSettings Name
            PracticeSettingsFactory practiceSettingsFactory = new PracticeSettingsFactory(oc);
            // Only the first PracticeSettings row is used, for both its name and its patient email
            // list.
            IEntityObjectList<PracticeSettings> practiceSettingsList = practiceSettingsFactory.FindAllObjects();
            if (practiceSettingsList != null && practiceSettingsList.Count > 0)
            {
                sPracticeName = practiceSettingsList[0].Name;
                formattingTemplateUid = GetPatientPortalEmailFormattingTemplateUid(oc, personUid, sPatientEmailName, practiceSettingsList[0].PatientEmails);
            }
            else
            {
                // With no settings row, a null practice list is passed, so only the provider's
                // list can supply a template.
                PatientInternetEmails practicePatientInternetEmails = null;
                formattingTemplateUid = GetPatientPortalEmailFormattingTemplateUid(oc, personUid, sPatientEmailName, practicePatientInternetEmails);
            }

            //Practice email account
            ListProductParameterFactory listProductParameterFactory = new ListProductParameterFactory(oc);
            // The sender account comes from a product parameter and stays empty when the row is
            // missing or its value is empty.
            ListProductParameter listProductParameterObject = listProductParameterFactory.FindFirst("ProductParameterUid={0} ", SystemGuid.ProductParameter_Practice_Email);
            if (listProductParameterObject != null && !string.IsNullOrEmpty(listProductParameterObject.StringValue))
            {
                sPracticeEmailAccount = listProductParameterObject.StringValue;
            }
        }


        /// <summary>
        /// Chooses the template uid from the patient's provider email list first and falls back to
        /// the practice list. Empty is returned when neither list has entries or when the person
        /// has no patient row.
        /// </summary>
        private Guid GetPatientPortalEmailFormattingTemplateUid(ObjectContext oc, Guid personUid, string sPatientEmailName, PatientInternetEmails practicePatientInternetEmails)
        {
            Guid formattingTemplateUid = Guid.Empty;
            PatientInternetEmails providerPatientInternetEmails = null;

            //Get Provider's Patient   
            PatientFactory patientFactory = new PatientFactory(oc);
            IEntityObjectList<Patient> patientList = patientFactory.Find("PersonUid={0}", personUid);
            // Without a patient row there is no provider to check, so the practice list is not
            // consulted either.
            if (patientList == null || patientList.Count <= 0)
            {
                return Guid.Empty;
            }

            // The provider is looked up by PersonUid equal to the patient's ProviderUid.
            if (!patientList[0].IsDBNullValue("providerUid"))
            {
                //Get Provider's Patient Emails
                ProviderFactory providerFactory = new ProviderFactory(oc);
                IEntityObjectList<Provider> providerList = providerFactory.Find("PersonUid={0}", patientList[0].ProviderUid);
                if (providerList != null && providerList.Count > 0)
                {
                    providerPatientInternetEmails = providerList[0].PatientEmails;
                }
            }

            // Get Template Uid of 'Patient Portal Password Reset Confirmation' email to send to patient
            if (providerPatientInternetEmails != null && providerPatientInternetEmails.PatientEmails.Count > 0)
            {
                // If the provider list has entries but none with the requested name, the result is
                // empty and the practice list is not tried.
                formattingTemplateUid = GetPatientPortalEmailFormattingTemplateUid(sPatientEmailName, providerPatientInternetEmails);
            }
            else if (practicePatientInternetEmails != null && practicePatientInternetEmails.PatientEmails.Count > 0)
            {
                formattingTemplateUid = GetPatientPortalEmailFormattingTemplateUid(sPatientEmailName, practicePatientInternetEmails);
            }
            else
            {
                formattingTemplateUid = Guid.Empty;
            }

            return formattingTemplateUid;
        }

        /// <summary>
        /// Scans one email list for the entry whose Name matches the requested email name and
        /// returns its template uid. A disabled ENABLE_PATIENT_EMAIL entry forces an empty result.
        /// </summary>
        private Guid GetPatientPortalEmailFormattingTemplateUid(string sPatientEmailName, PatientInternetEmails patientInternetEmails)
        {
            Guid formattingTemplateUid = Guid.Empty;

            if (patientInternetEmails != null && patientInternetEmails.PatientEmails.Count > 0)
            {
                foreach (PatientInternetEmails.PatientEmail patientEmail in patientInternetEmails.PatientEmails)
                {
                    // A checked enable entry is skipped. An unchecked one empties the result and
                    // stops the scan, even when a matching entry came earlier: for example, a list
                    // of the requested entry followed by an unchecked enable entry returns empty.
                    if (patientEmail.Name == "ENABLE_PATIENT_EMAIL")
                    {
                        //Must be enabled, otherwise return 0
                        if (patientEmail.Checked.Value)
                        {
                            continue;
                        }
                        else
                        {
                            formattingTemplateUid = Guid.Empty;
                            break;
                        }
                    }

                    // No break follows a match, so when several entries share the name, the last
                    // one scanned before any stop decides the result.
                    if (patientEmail.Name == sPatientEmailName)
                    {
                        formattingTemplateUid = patientEmail.FormattingTemplateUid;
                    }
                }
            }
            return formattingTemplateUid;

        }
    }   //class
}   //namespace
