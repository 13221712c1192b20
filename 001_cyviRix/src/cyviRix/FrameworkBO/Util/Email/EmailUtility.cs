/*
 * Decides whether email or patient-portal messages may be sent to a person, by checking syntax and
 * the practice and provider email configuration read through an ObjectContext. Syntax checks
 * (email, URL, direct address) use an address validator and two regular expressions.
 * CanSendInternetEmail loads the provider's settings for the patient, falls back to the practice
 * settings when told to, picks a template uid, and hands the result to CanSendEmail. CanSendEmail
 * checks checked flags in a PatientInternetEmails attribute list. CanSendPrmMessageToPatientPortal
 * runs three practice-level checks and an optional per-person check, each appending text to a
 * shared StringBuilder, and returns the combined message through a ref string.
 */
using AppService.Core.Models.Notifications;
using AppService.Frameworks.Validation;
using Neo.Core;
using Neo.Framework;
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Text.RegularExpressions;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Util.Email
{
    /// <summary>
    /// Abstract base that holds no per-send state: each check reads what it needs from the
    /// ObjectContext or the arguments, and the only instance fields are the validator and the label
    /// dictionary.
    /// </summary>
    public abstract class EmailUtility
    {
        /// <summary>
        /// Carries the sender, recipient, subject, body and key of one outgoing message, plus
        /// whether the body is HTML.
        /// </summary>
        protected class EmailMessage
        {
            public string FromEmailAddress { get; set; }
            public string ToEmailAddress { get; set; }
            public string EmailSubjectLine { get; set; }
            public string EmailBodyContent { get; set; }
            public bool IsBodyHtmlContent { get; set; }
            public string NameOfEmail { get; set; }
            public Guid ToPersonUid { get; set; }
            public string ToPersonFullName { get; set; }
            public string EmailKeyName { get; set; }
        }

        /// <summary>
        /// Pairs a title with message text.
        /// </summary>
        protected class Alert
        {
            public string Title { get; set; }
            public string Message { get; set; }
        }

        #region Email Attribute dictionary
        /// <summary>
        /// Key names compared, case-sensitively, against PatientEmail.Name by GetEmailAttribute to
        /// find the checked flag for each email type.
        /// </summary>
        public const string PatientEmailNameAttribute_ENABLE_PATIENT_EMAIL = "ENABLE_PATIENT_EMAIL";
        public const string PatientEmailNameAttribute_SEND_EMAILS_TO_PATIENTS_WITHOUT_PROVIDER = "SEND_EMAILS_TO_PATIENTS_WITHOUT_PROVIDER";
        public const string PatientEmailNameAttribute_NEW_PATIENT_WELCOME_EMAIL = "NEW_PATIENT_WELCOME_EMAIL";
        public const string PatientEmailNameAttribute_NEW_PORTAL_WELCOME_EMAIL = "NEW_PORTAL_WELCOME_EMAIL";
        public const string PatientEmailNameAttribute_PORTAL_NOTIFICATION_EMAIL = "PORTAL_NOTIFICATION_EMAIL";
        public const string PatientEmailNameAttribute_PORTAL_ACCOUNT_CHANGED = "PORTAL_ACCOUNT_CHANGED";
        public const string PatientEmailNameAttribute_NEW_MESSAGE_SENT_TO_PORTAL_EMAIL = "NEW_MESSAGE_SENT_TO_PORTAL_EMAIL";
        public const string PatientEmailNameAttribute_PORTAL_PASSWORD_RESET_CONFIRMATION_EMAIL = "PORTAL_PASSWORD_RESET_CONFIRMATION_EMAIL";

        /// <summary>
        /// Maps three of the key names to display labels used by GetAttributeName; any other key's
        /// raw Name is shown as is.
        /// </summary>
        public readonly ReadOnlyDictionary<string, string> PatientEmailAttributeNames =
            new ReadOnlyDictionary<string, string>(new Dictionary<string, string>
            {
                { PatientEmailNameAttribute_NEW_PATIENT_WELCOME_EMAIL,   "Send New Patient Welcome Email"},
                { PatientEmailNameAttribute_NEW_PORTAL_WELCOME_EMAIL, "Send New Patient Portal Welcome Email"},
                { PatientEmailNameAttribute_PORTAL_NOTIFICATION_EMAIL, "Send Patient Portal New Content Notification Email"},
            });

        #endregion
        
        /// <summary>
        /// Created once in the constructor and reused by every email syntax check.
        /// </summary>
        private readonly EmailAddressValidator _emailAddressValidator;

        /// <summary>
        /// Requires an http or https scheme and "://", then a host that begins and ends with a
        /// letter or digit, then an optional path of the listed characters.
        /// </summary>
        protected const string MatchUrlPattern02 = @"^(https?)\:\/\/[0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*(:(0-9)*)*(\/?)([a-zA-Z0-9\-\.\?\=\,\'\/\\\+&amp;%\$#_]*)?$";
        /// <summary>
        /// Same pattern as MatchUrlPattern02 with the scheme prefix removed, so a bare host and
        /// path can pass.
        /// </summary>
        protected const string MatchUrlPattern02NoScheme = @"^[0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*(:(0-9)*)*(\/?)([a-zA-Z0-9\-\.\?\=\,\'\/\\\+&amp;%\$#_]*)?$";

        protected EmailUtility()
        {
            _emailAddressValidator = new EmailAddressValidator();
        }
        /// <summary>
        /// Treats a missing address as acceptable, for optional fields; only a non-empty value is
        /// passed to the validator.
        /// </summary>
        public bool IsValidEmailSyntaxOrNullOrEmpty(string emailAddress)
        {
            return string.IsNullOrEmpty(emailAddress) || _emailAddressValidator.IsValid(emailAddress);
        }
        /// <summary>
        /// Adds the non-empty requirement, so null or "" yields false here although the called
        /// method would accept it.
        /// </summary>
        public bool IsValidEmail(string emailAddress)
        {
            return !string.IsNullOrEmpty(emailAddress) && IsValidEmailSyntaxOrNullOrEmpty(emailAddress);
        }

        /// <summary>
        /// Empty counts as valid; otherwise the schemed pattern is tried first and the schemeless
        /// pattern only if that fails, so a value passes if either pattern matches.
        /// </summary>
        public bool IsValidURLSyntax(string urlAddress)
        {
            if (string.IsNullOrEmpty(urlAddress))
                return true;

            var IsValidSyntax = false;
       
            IsValidSyntax = this.URLSyntaxValidationIncludeSchemes(urlAddress);

            if (!IsValidSyntax)
                IsValidSyntax = this.URLSyntaxValidationNoSchemes(urlAddress);

            return IsValidSyntax;
        }

        /// <summary>
        /// Unlike IsValidURLSyntax, an empty value fails here, and anything over 255 characters is
        /// rejected before the email syntax check runs.
        /// </summary>
        public bool ValidateDirectAddressSyntax(string directAddress)
        {
            if (string.IsNullOrEmpty(directAddress) || directAddress.Length > 255)
                return false;

            var bIsValidDirectAddress = this.IsValidEmailSyntaxOrNullOrEmpty(directAddress);

            return bIsValidDirectAddress;
        }

        /// <summary>
        /// Returns the first of Email1 and Email2 that is non-empty after trimming and passes
        /// IsValidEmail; for example Email1 of spaces trims to "" and is skipped, so a valid Email2
        /// is returned trimmed.
        /// </summary>
        public CommandResult<string> GetValidEmail(Person person)
        {
            // Fails early when the person is null or both addresses are null; with one address
            // null the later checks handle it through the null-conditional trim.
            if ((person == null || person.Email1 == null) && (person == null || person.Email2 == null))
                return CommandResult.Failure<string>("Invalid Emails");

            // Validate Email1
            var email = person.Email1?.Trim();
            if (!string.IsNullOrEmpty(email) && IsValidEmail(email))
                return CommandResult.Success(email);

            // Validate Email2
            email = person.Email2?.Trim();
            if (!string.IsNullOrEmpty(email) && IsValidEmail(email))
                return CommandResult.Success(email);

            return CommandResult.Failure<string>("Invalid Emails");
        }

        /// <summary>
        /// Empty input counts as valid, matching IsValidURLSyntax.
        /// </summary>
        protected bool URLSyntaxValidationIncludeSchemes(string urlAddress)
        {
            if (string.IsNullOrEmpty(urlAddress))
                return true;

            bool isValidSyntax = false;
            // The result is simply whether the schemed pattern matches the whole string.
            if (Regex.Match(urlAddress, MatchUrlPattern02).Success)
                isValidSyntax = true;
            else
                isValidSyntax = false;

            return isValidSyntax;
        }

        /// <summary>
        /// Empty input counts as valid; otherwise the result is whether the schemeless pattern
        /// matches.
        /// </summary>
        protected bool URLSyntaxValidationNoSchemes(string urlAddress)
        {
            if (string.IsNullOrEmpty(urlAddress))
                return true;

            bool isValidSyntax = false;
            if (Regex.Match(urlAddress, MatchUrlPattern02NoScheme).Success)
                isValidSyntax = true;
            else
                isValidSyntax = false;

            return isValidSyntax;
        }

        /// <summary>
        /// Returns false with an explanation in ValidationMessage when the practice is not set up
        /// for patient messaging or, when ToPersonUid is not Guid.Empty, when that person cannot
        /// receive messages.
        /// </summary>
        protected bool CanSendPrmMessageToPatientPortal(ObjectContext oc, Guid ToPersonUid, ref string ValidationMessage)
        {
            var bCanSend = true;
            var sbMsgNotConfigured = new StringBuilder();
            var sbMsgCanNotSend = new StringBuilder();
            // Cleared first so a caller's earlier text never leaks into the result.
            ValidationMessage = string.Empty;

            // retrieve practice settings
            var practiceSettingsFactory = new PracticeSettingsFactory(oc);
            // Every practice settings row is loaded; the validators read only the first one.
            var practiceSettingsList = practiceSettingsFactory.FindAllObjects();
            // retrieve patient messaging and internet email product parameters
            var whereClause = "ProductParameterUid in ('EFBB66F7-AFBB-421D-8A99-697D36FF5625','5B780E05-5DCC-44DE-A617-52D7F4A118D8','BA5D6DF9-8124-4A90-94C3-2FE739597F1C')";
            var listproductParameterFactory = new ListProductParameterFactory(oc);
            var listProductParameterList = listproductParameterFactory.Find(whereClause);

            // The three configuration checks share sbMsgNotConfigured and each inserts a blank
            // line only when the builder already has text, so their order fixes the order of
            // sections in the message.
            ValidatePatientPortalKioskConfiguration(practiceSettingsList, listProductParameterList, sbMsgNotConfigured);

            ValidatePatientMessageRoutingConfiguration(practiceSettingsList, listProductParameterList, sbMsgNotConfigured);

            ValidatePatientInternetEmailConfiguration(practiceSettingsList, listProductParameterList, sbMsgNotConfigured);

            // The per-person check is skipped for Guid.Empty, so only configuration problems can
            // be reported then.
            if (ToPersonUid != Guid.Empty)
            {
                var personFactory = new PersonFactory(oc);
                var personList = personFactory.Find("PersonUid={0}", ToPersonUid);

                var personWebFactory = new PersonWebFactory(oc);
                var personWebList = personWebFactory.Find("PersonUid={0}", ToPersonUid);

                ValidatePatientEmailAndPortalAccounts(personList, personWebList, sbMsgCanNotSend);
            }

            // Configuration problems take precedence: when both builders have text, only the
            // not-configured text is returned.
            if (!string.IsNullOrEmpty(sbMsgNotConfigured.ToString()))
            {
                var sbMessage = new StringBuilder();
                sbMessage.AppendFormat("Patient messaging is not enabled.  Please configure the following Practice Settings items located on the Portal Configuration tab.");
                sbMessage.AppendFormat("{0}{1}", Environment.NewLine, Environment.NewLine);
                ValidationMessage = sbMessage + sbMsgNotConfigured.ToString();
                bCanSend = false;
            }
            else if (!string.IsNullOrEmpty(sbMsgCanNotSend.ToString()))
            {
                // ValidationMessage is empty at this point, so the result is the heading, two line
                // breaks and the per-person text.
                ValidationMessage = ValidationMessage + "The respective patient is not able to receive messages.  Please configure the following items.";
                ValidationMessage = ValidationMessage + Environment.NewLine;
                ValidationMessage = ValidationMessage + Environment.NewLine;
                ValidationMessage = ValidationMessage + sbMsgCanNotSend.ToString();
                bCanSend = false;
            }

            return bCanSend;
        }

        /// <summary>
        /// Appends to _sbMsg the steps still needed for the first person in _pl to receive
        /// messages: a valid email address and an active portal account.
        /// </summary>
        protected void ValidatePatientEmailAndPortalAccounts(
            IEntityObjectList<Person> _pl,
            IEntityObjectList<PersonWeb> _pwl,
            StringBuilder _sbMsg)
        {
            var sbMsg = new StringBuilder();

            // With no person row both sections are written and the method returns without looking
            // at _pwl.
            if (_pl == null || _pl.Count <= 0)
            {
                sbMsg.AppendFormat("  Patient Demographics :{0}", Environment.NewLine);
                sbMsg.AppendFormat("    Enter patient email address{0}{1}", Environment.NewLine, Environment.NewLine);
                sbMsg.AppendFormat("  Patient Portal :{0}", Environment.NewLine);
                sbMsg.AppendFormat("    Create Patient Portal account");
                _sbMsg.AppendFormat("{0}", sbMsg.ToString());

                return;
            }

            // Only the first row of each list is consulted.
            var validEmail = GetValidEmail(_pl[0]);
            if (!validEmail.IsSuccess)
            {
                sbMsg.AppendFormat("  Patient Demographics :{0}", Environment.NewLine);
                sbMsg.AppendFormat("    Enter valid patient email address");
            }


            // A missing web account gives the create-account hint; a blank line separates it from
            // the email section when that section was written.
            if (_pwl == null || _pwl.Count <= 0)
            {
                if (sbMsg.Length > 0)
                    sbMsg.AppendFormat("{0}{1}", Environment.NewLine, Environment.NewLine);

                sbMsg.AppendFormat("  Patient Portal :{0}", Environment.NewLine);
                sbMsg.AppendFormat("    Create Patient Portal account");
            }
            else
            {
                // The query passes the person's uid for both placeholders, so it matches a row
                // whose PersonUid and PatientUid both equal it.
                var factory = new RelPatientPersonWebFactory(_pl[0].Context);
                var rppw = factory.FindFirst("PersonUid = {0} and PatientUid = {0}", _pl[0].PersonUid);

                // Any Inactive value other than N counts as inactive; when no relation row is
                // found, no portal message is added.
                if (rppw != null && rppw.Inactive != RelPatientPersonWeb.Inactives.N)
                {
                    if (sbMsg.Length > 0)
                        sbMsg.AppendFormat("{0}{1}", Environment.NewLine, Environment.NewLine);

                    sbMsg.AppendFormat("  Patient Portal :{0}", Environment.NewLine);
                    sbMsg.AppendFormat("    Patient web account is not active");
                }
            }

            // _sbMsg is touched only when something is missing.
            if (sbMsg.Length > 0)
                _sbMsg.AppendFormat("{0}", sbMsg.ToString());
        }

        /// <summary>
        /// Adds the "Allow Patients to Send/Receive Messages" section unless some loaded product
        /// parameter with one of the three queried GUIDs has BoolValue true.
        /// </summary>
        protected void ValidatePatientPortalKioskConfiguration(
            IEntityObjectList<PracticeSettings> _psl,
            IEntityObjectList<ListProductParameter> _lppl,
            StringBuilder _sbMsg)
        {
            // Starts false, so an empty parameter list counts as not configured.
            bool bAllConfigured = false;
            var sbMsg = new StringBuilder();

            // A blank line is put in front only when earlier sections exist in the shared builder.
            if (_sbMsg.ToString().Length > 0)
                sbMsg.AppendFormat("{0}{1}", Environment.NewLine, Environment.NewLine);

            sbMsg.AppendFormat("  Patient Portal/Kiosk Configuration :{0}", Environment.NewLine);
            sbMsg.AppendFormat("    Allow Patients to Send/Receive Messages");

            foreach (ListProductParameter lpp in _lppl)
            {
                // One match with BoolValue true is enough; the Inactive flag is not consulted
                // here.
                if (lpp.ProductParameterUid == new Guid("5B780E05-5DCC-44DE-A617-52D7F4A118D8") && lpp.BoolValue)
                {
                    bAllConfigured = true;
                }
            }

            if (!bAllConfigured)
                _sbMsg.AppendFormat("{0}", sbMsg.ToString());
        }

        /// <summary>
        /// Adds the message-routing section unless routing by service site is on or all five
        /// question sub-message types are routed.
        /// </summary>
        protected void ValidatePatientMessageRoutingConfiguration(
            IEntityObjectList<PracticeSettings> _psl,
            IEntityObjectList<ListProductParameter> _lppl,
            StringBuilder _sbMsg)
        {
            // Retrieve the list product parameter for Patient Portal Route Messages By Service Site
            var hasServiceSite = _lppl
                .Cast<ListProductParameter>()
                .Where(lpp => lpp.ProductParameterUid == SystemGuid.ProductParameter_PatientPortalRouteMessagesByServiceSite)
                .Any(lpp => lpp.BoolValue && !lpp.Inactive);

            // An enabled, active route-by-service-site parameter makes per-type routing
            // irrelevant, so nothing is reported.
            if (hasServiceSite)
            {
                return;
            }

            // Guid strings searched for inside the practice's RoutePatientMessages text.
            var patientRoutedMessages = new List<string>
            {
                SystemGuid.PatientGeneralQuestionSubMessageType.ToString(),
                SystemGuid.PatientAppointmentQuestionSubMessageType.ToString(),
                SystemGuid.PatientBillingQuestionSubMessageType.ToString(),
                SystemGuid.PatientDemographicsQuestionSubMessageType.ToString(),
                SystemGuid.PatientRxQuestionSubMessageType.ToString()
            };



            // Starts true, so when the settings list or its RoutePatientMessages is null nothing
            // is reported.
            var bAllConfigured = true;
            var sbMsg = new StringBuilder();

            if (_sbMsg.ToString().Length > 0)
                sbMsg.AppendFormat("{0}{1}", Environment.NewLine, Environment.NewLine);

            sbMsg.AppendFormat("  Patient Message Routing :{0}", Environment.NewLine);

            sbMsg.AppendFormat("    Question - General{0}", Environment.NewLine);
            sbMsg.AppendFormat("    Question - Appointments{0}", Environment.NewLine);
            sbMsg.AppendFormat("    Question - Billing{0}", Environment.NewLine);
            sbMsg.AppendFormat("    Question - Demographics{0}", Environment.NewLine);
            sbMsg.AppendFormat("    Question - Prescription Drugs");

            // Only the first practice settings row is examined.
            if (_psl !=null && _psl[0].RoutePatientMessages != null)
            {
                foreach (var message in patientRoutedMessages)
                {
                    // A plain substring test: the type counts as routed if its Guid text appears
                    // anywhere in the stored value.
                    var isRouteSelected = _psl[0].RoutePatientMessages.ToString().IndexOf(message) >= 0;

                    if (bAllConfigured && !isRouteSelected)
                    {
                        bAllConfigured = false;
                    }
                }
            }

            // One missing type is enough to append the whole section listing all five types.
            if (!bAllConfigured)
                _sbMsg.AppendFormat("{0}", sbMsg.ToString());
        }

        /// <summary>
        /// Adds the internet-email section when the practice from-email parameter is blank or the
        /// practice's ENABLE_PATIENT_EMAIL attribute is not checked.
        /// </summary>
        protected void ValidatePatientInternetEmailConfiguration(
            IEntityObjectList<PracticeSettings> _psl,
            IEntityObjectList<ListProductParameter> _lppl,
            StringBuilder _sbMsg)
        {
            // Starts true, so a list with no from-email parameter row passes the first test.
            bool bAllConfigured = true;
            var sbMsg = new StringBuilder();

            if (_sbMsg.ToString().Length > 0)
                sbMsg.AppendFormat("{0}{1}", Environment.NewLine, Environment.NewLine);

            sbMsg.AppendFormat("  Patient Internet Email :{0}", Environment.NewLine);
            sbMsg.AppendFormat("    Enable Sending Internet Emails to patients{0}", Environment.NewLine);
            sbMsg.AppendFormat("    Practice from email{0}", Environment.NewLine);

            // The first from-email row with an empty StringValue fails the check and ends the
            // loop.
            foreach (ListProductParameter lpp in _lppl)
            {
                if (lpp.ProductParameterUid == SystemGuid.ProductParameter_Practice_From_Email)
                {
                    if (string.IsNullOrEmpty(lpp.StringValue))
                    {
                        bAllConfigured = false;
                        break;
                    }
                }
            }

            // The enable flag is read from the first practice settings row and checked only if the
            // from-email test passed.
            if (bAllConfigured && !IsAttributeEnabled(_psl[0].PatientEmails, EmailUtility.PatientEmailNameAttribute_ENABLE_PATIENT_EMAIL))
                bAllConfigured = false;

            if (!bAllConfigured)
                _sbMsg.AppendFormat("{0}", sbMsg.ToString());
        }

        /// <summary>
        /// Convenience overload that discards the explanation text.
        /// </summary>
        protected bool CanSendInternetEmail(ObjectContext oc, Guid ToPersonUid, Guid ProviderUid)
        {
            string OutMessage = null;
            return CanSendInternetEmail(oc, ToPersonUid, ProviderUid, ref OutMessage);
        }
        
        /// <summary>
        /// Returns whether internet email may go to ToPersonUid, with the reason in OutMessage when
        /// it may not; ProviderUid is not read, the provider is found through the patient record.
        /// </summary>
        protected bool CanSendInternetEmail(ObjectContext oc, Guid ToPersonUid, Guid ProviderUid, ref string OutMessage, Guid? formattingModelId = null, PatientPortalEmailNotificationEnum? notificationEnum = null)
        {
            string sPracticeName = string.Empty;
            PatientInternetEmails patientInternetEmails = null;
            bool bHasProvider = false;
            bool bUsePracticeSettings = false;
            string healthcareSiteName = string.Empty;
            
            // retrieve provider email settings
            if (!RetrieveProviderSettingsByPatientId(oc, ToPersonUid, ref bHasProvider, ref patientInternetEmails, ref bUsePracticeSettings, ref OutMessage))
                return false;

            // The practice email settings replace the provider's when the patient has no provider
            // or the provider opts into practice settings; the practice call also resets
            // OutMessage, so an earlier "not a patient" note is cleared.
            if (bUsePracticeSettings)
            {
                // retrieve practice email settings and email from address
                if (!RetrievePracticeSettings(oc, ref sPracticeName, ref healthcareSiteName, ref patientInternetEmails, ref OutMessage))
                    return false;
            }

            // An explicit formattingModelId wins; otherwise the new-patient-welcome attribute's
            // template is used, or the default welcome template when none is set.
            var templateUid = formattingModelId ?? RetrieveTemplateUidOverrideFromPatientInternetEmails(
                                  patientInternetEmails,
                                  EmailUtility.PatientEmailNameAttribute_NEW_PATIENT_WELCOME_EMAIL,
                                  SystemGuid.DefaultPatientWelcomeEmailTemplate);

            // The template uid only matters in CanSendEmail when no handled notificationEnum
            // decides the result first.
            return CanSendEmail(templateUid, patientInternetEmails, bHasProvider, bUsePracticeSettings, ref OutMessage, notificationEnum);
        }
        
        /// <summary>
        /// Returns the template of the attribute named by the key when one exists and differs from
        /// the default, and the default otherwise, so a missing attribute or missing
        /// PatientInternetEmails both give the default.
        /// </summary>
        protected Guid RetrieveTemplateUidOverrideFromPatientInternetEmails(PatientInternetEmails inPatientInterneetEmails, string inPatientEmailKeyName, Guid inDefaultTemplateUid)
        {
            //Email Templates are overrided if PatientEmail Guid exists.
            var PatientTemplateEmail = GetEmailAttribute(inPatientInterneetEmails, inPatientEmailKeyName);

            // Equal or absent both fall to inInDefaultTemplateUid, so the result is never
            // Guid.Empty unless the default is.
            Guid templateUid = PatientTemplateEmail != null && !PatientTemplateEmail.FormattingTemplateUid.Equals(inDefaultTemplateUid)
                ? PatientTemplateEmail.FormattingTemplateUid
                : inDefaultTemplateUid;

            return templateUid;
        }

        /// <summary>
        /// Loads the first practice settings row's name and email attributes and the practice
        /// from-email address; true only when a from address that passes syntax checking was found.
        /// </summary>
        protected bool RetrievePracticeSettings(ObjectContext oc, ref string sPracticeName, ref string sPracticeFromEmailAddress, ref PatientInternetEmails PracticeEmails, ref string sOutMessage)
        {
            try
            {
                // All out values are reset first so a failure never returns stale text.
                sOutMessage = string.Empty;
                sPracticeName = string.Empty;
                sPracticeFromEmailAddress = string.Empty;

                // retrieve practice name and from email settings
                var practiceSettingsFactory = new PracticeSettingsFactory(oc);
                var practiceSettingsList = practiceSettingsFactory.FindAllObjects();
                // An empty settings list throws here and is reported through the catch block as a
                // retrieval error.
                sPracticeName = practiceSettingsList[0].Name;
                PracticeEmails = practiceSettingsList[0].PatientEmails;

                var listproductParameterFactory = new ListProductParameterFactory(oc);
                var listProductParameterList = listproductParameterFactory.Find("ProductParameterUid={0}", SystemGuid.ProductParameter_Practice_From_Email);
                // Only the first from-email parameter row is used; a missing row leaves the
                // address empty and leads to the failure below.
                if (listProductParameterList != null && listProductParameterList.Count > 0)
                {
                    if (!string.IsNullOrEmpty(listProductParameterList[0].StringValue))
                        sPracticeFromEmailAddress = listProductParameterList[0].StringValue;
                    // A value that fails syntax is blanked so it is reported as not defined.
                    if (!IsValidEmailSyntaxOrNullOrEmpty(sPracticeFromEmailAddress))
                        sPracticeFromEmailAddress = string.Empty;
                }

                if (string.IsNullOrEmpty(sPracticeFromEmailAddress))
                {
                    sOutMessage = "Practice From email address is not defined.";
                    return false;
                }

                return true;
            }
            catch
            {
                // Any exception becomes a false result with a generic message; the exception
                // itself is not kept.
                sOutMessage = "An error occurred while attempting to retrieve practice email settings.";
                return false;
            }
        }

        /// <summary>
        /// Finds the patient's provider and its email settings; returns false only on an exception,
        /// so "not a patient" and "no provider" are still true results with bUsePracticeSettings
        /// left true.
        /// </summary>
        protected bool RetrieveProviderSettingsByPatientId(ObjectContext oc, Guid PatientUid, ref bool bHasProvider, ref PatientInternetEmails ProviderEmails, ref bool bUsePracticeSettings, ref string sOutMessage)
        {
            try
            {
                bHasProvider = false;
                ProviderEmails = null;
                // Defaults describe the no-provider case, which each early return below keeps.
                bUsePracticeSettings = true;
                sOutMessage = string.Empty;

                // retrieve patient record and associated provider email settings
                var patientFactory = new PatientFactory(oc);
                var patientList = patientFactory.Find("PersonUid={0}", PatientUid);
                // A person with no patient row gets a note in sOutMessage but still a true result.
                if (patientList == null || patientList.Count <= 0)
                {
                    sOutMessage = "Person is not a patient.";
                    return true;
                }
                // A DB-null ProviderUid means no provider, so the practice settings are used.
                if (patientList[0].IsDBNullValue("ProviderUid"))
                    return true;
                var providerFactory = new ProviderFactory(oc);
                var providerList = providerFactory.Find("PersonUid={0}", patientList[0].ProviderUid);
                if (providerList == null || providerList.Count <= 0)
                    return true;
                bHasProvider = true;
                // The provider's own flag decides whether its attributes or the practice's are
                // used; ProviderEmails is set either way.
                bUsePracticeSettings = providerList[0].UsePracticeSettingsPatientEmails;
                ProviderEmails = providerList[0].PatientEmails;

                return true;
            }
            catch
            {
                sOutMessage = "An error occurred while attempting to retrieve provider email settings.";
                return false;
            }
        }

        /// <summary>
        /// The four helpers below check one fixed attribute key each through IsAttributeEnabled.
        /// </summary>
        protected bool IsPatientEmailEnabled(PatientInternetEmails pie)
        {
            return IsAttributeEnabled(pie, EmailUtility.PatientEmailNameAttribute_ENABLE_PATIENT_EMAIL);
        }
        protected bool IsSendEmailWithoutProviderEnabled(PatientInternetEmails pie)
        {
            return IsAttributeEnabled(pie, EmailUtility.PatientEmailNameAttribute_SEND_EMAILS_TO_PATIENTS_WITHOUT_PROVIDER);
        }

        protected bool IsNewPortalWelcomeEmailEnabled(PatientInternetEmails pie)
        {
            return IsAttributeEnabled(pie, EmailUtility.PatientEmailNameAttribute_NEW_PORTAL_WELCOME_EMAIL);

        }

        protected bool IsPortalPasswordResetEmailEnabled(PatientInternetEmails pie)
        {
            return IsAttributeEnabled(pie, EmailUtility.PatientEmailNameAttribute_PORTAL_PASSWORD_RESET_CONFIRMATION_EMAIL);
        }

        /// <summary>
        /// Applies the checks in order: patient email enabled, then sending without a provider,
        /// then the notification type, then the template's own attribute; the first failure sets
        /// sOutMessage with the setting's source.
        /// </summary>
        protected bool CanSendEmail(Guid FormattingTemplateUid, PatientInternetEmails pie, bool HasProvider, bool UsePracticeSettings, ref string sOutMessage, PatientPortalEmailNotificationEnum? notificationEnum = null)
        {
            sOutMessage = string.Empty;
            // Names which settings the failure came from in the user-facing message.
            string FromSetting = UsePracticeSettings ? "Practice setting" : "Provider setting";

            if (!IsPatientEmailEnabled(pie))
            {
                sOutMessage = FromSetting + " 'Enable Patient Email' is turned off.";
                return false;
            }

            if (!HasProvider && !IsSendEmailWithoutProviderEnabled(pie))
            {
                sOutMessage = FromSetting + " 'Send Emails to Patients without Provider' is turned off.";
                return false;
            }

            // Welcome and password-reset notifications are decided by their own attribute alone;
            // message and account-changed notifications always pass; any other value falls through
            // to the template checks.
            if (notificationEnum != null)
            {
                switch (notificationEnum)
                {
                    case PatientPortalEmailNotificationEnum.NewPortalWelcomeEmail:
                        bool bIsNewPortalWelcomeEmailEnabled = IsNewPortalWelcomeEmailEnabled(pie);
                        sOutMessage = bIsNewPortalWelcomeEmailEnabled ? sOutMessage : FromSetting + " 'Send Welcome Email when Portal account is created' is turned off.";
                        return bIsNewPortalWelcomeEmailEnabled;
                    case PatientPortalEmailNotificationEnum.PortalPasswordResetEmail:
                        bool bIsPortalPasswordResetEmailEnabled = IsPortalPasswordResetEmailEnabled(pie);
                        sOutMessage = bIsPortalPasswordResetEmailEnabled ? sOutMessage : FromSetting + " 'Send Email when Portal password is reset by Practice' is turned off.";
                        return bIsPortalPasswordResetEmailEnabled;
                    case PatientPortalEmailNotificationEnum.PortalMessageNotificationEmail:
                    case PatientPortalEmailNotificationEnum.PortalAccountChangedEmail:
                        return true;
                    default:
                        break;
                }
            }

            // The default portal message notification template needs no attribute of its own.
            if (FormattingTemplateUid == SystemGuid.DefaultPortalMessageNotificationEmailTemplate)
                return true;

            // The default change-password template is swapped for the portal welcome template (or
            // its override), so the welcome attribute's checked flag decides it.
            if (FormattingTemplateUid == SystemGuid.DefaultPortalChangePasswordEmailTemplate)
            {
                FormattingTemplateUid = RetrieveTemplateUidOverrideFromPatientInternetEmails(pie, EmailUtility.PatientEmailNameAttribute_NEW_PORTAL_WELCOME_EMAIL,
                    SystemGuid.DefaultPortalWelcomeEmailTemplate);
            }
            
            // Looks the template up by its uid among the attributes; a template with no matching
            // attribute counts as turned off.
            if (IsAttributeEnabled(pie, FormattingTemplateUid))
                return true;

            // GetAttributeName supplies a display label, or a fixed notice when the template has
            // no attribute.
            sOutMessage = FromSetting + " '" + GetAttributeName(pie, FormattingTemplateUid) + "' is turned off.";
            return false;
        }

        /// <summary>
        /// Returns null when the settings or their list are null, or when no entry's Name equals
        /// sName; DefaultIfEmpty yields a single null for an empty list, which the filter skips.
        /// </summary>
        private PatientInternetEmails.PatientEmail GetEmailAttribute(PatientInternetEmails patientInternetEmails, string sName)
        {
            return patientInternetEmails?.PatientEmails?.DefaultIfEmpty(null)
                .FirstOrDefault(p => p != null && p.Name.Equals(sName));
        }

        /// <summary>
        /// Same lookup as the name overload but matching FormattingTemplateUid, returning the first
        /// match.
        /// </summary>
        private PatientInternetEmails.PatientEmail GetEmailAttribute(PatientInternetEmails patientInternetEmails, Guid FormattingTemplateUid)
        {
            return patientInternetEmails?.PatientEmails?.DefaultIfEmpty(null)
                    .FirstOrDefault(p => p != null && p.FormattingTemplateUid.Equals(FormattingTemplateUid));
        }

        /// <summary>
        /// True only when the named attribute exists, its Checked column is not DB null, and
        /// Checked is true.
        /// </summary>
        protected bool IsAttributeEnabled(PatientInternetEmails patientInternetEmails, string sName)
        {
            var patientEmail = GetEmailAttribute(patientInternetEmails, sName);
            bool bIsEnabled = patientEmail != null && !patientEmail.IsDBNullValue("Checked") && patientEmail.Checked == true;
            return bIsEnabled;
        }

        /// <summary>
        /// Same rule as the name overload, with the attribute found by template uid.
        /// </summary>
        protected bool IsAttributeEnabled(PatientInternetEmails patientInternetEmails, Guid FormattingTemplateUid)
        {
            var patientEmail = GetEmailAttribute(patientInternetEmails, FormattingTemplateUid);
            bool bIsEnabled = patientEmail != null && !patientEmail.IsDBNullValue("Checked") && patientEmail.Checked == true;
            return bIsEnabled;
        }

        /// <summary>
        /// Gives the label used in "turned off" messages for a template uid.
        /// </summary>
        protected string GetAttributeName(PatientInternetEmails patientInternetEmails, Guid FormattingTemplateUid)
        {
            var patientEmail = GetEmailAttribute(patientInternetEmails, FormattingTemplateUid);
            // A found attribute shows its dictionary label if its Name is one of the three keys
            // there, otherwise the raw Name; with no attribute a fixed notice is returned.
            var sName = patientEmail == null ? "Patient Email name is not defined." :
                        PatientEmailAttributeNames.ContainsKey(patientEmail.Name) ? PatientEmailAttributeNames[patientEmail.Name] : patientEmail.Name;
            return sName;
        }
    }
}
