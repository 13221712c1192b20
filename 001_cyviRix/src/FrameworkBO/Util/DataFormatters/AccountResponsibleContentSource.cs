/*
 * Turns one account responsible party into XML elements for document generation. LoadData fetches
 * the party, either from the context's loaded objects or through a named query, and fills the
 * private fields with only the payment, collection, list and access-code data the requested-fields
 * document asks for. FormatElements then writes those fields and the party's own data through the
 * base class's writer helpers, so LoadData must succeed before FormatElements runs. One Load
 * overload writes into a caller's writer under a prefix. The other opens its own output wrapped in
 * an AccountResponsibleParty element, which Save later returns as text.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.MobileUtils;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.GenericBusinessObject;
using Neo.Core;
using Neo.Framework;
using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace FrameworkBO.Util.DataFormatters
{
    /// <summary>
    /// Content source for the account responsible party, built on the person formatting helpers
    /// inherited from PersonContentSource.
    /// </summary>
    public class AccountResponsibleContentSource : PersonContentSource
    {
         /// <summary>
         /// Element names this source can emit; each value's ToString() is used both as the field
         /// name passed to NeedsField and as the element name written.
         /// </summary>
         public enum FieldNames
        {
            AccountResponsibleDOB,
            AccountResponsibleSSN,
            AccountResponsiblePrimaryContact,
            AccountResponsibleSecondaryContact,
            TotalBalanceInCollection,
            MinimumPaymentAmount,
            PaymentDueDate,
            LastPaymentReceivedDate,
            LastPaymentAmount,
            PatientsInCollectionList,
            AccountsInCollectionList,
            SuperbillsInCollectionList,
            CurrentCollectionFee,
            AccountSendStatement,
            AccountPaymentPlanMinimum,
            LastStatementDate,
            ExternalID,
            AccessCode,
            PatientPortalURLStatementLogin,
            PatientPortalURLOptOutEmail
        };

        /// <summary>
        /// Set by LoadData and read by every formatting method; it is null until a LoadData call
        /// succeeds.
        /// </summary>
        private AccountResponsibleParty accountResponsible;
        /// <summary>
        /// These figures start at zero and keep that value when their field is not requested,
        /// because the matching query then never runs.
        /// </summary>
        private decimal lastPayment = .0M;
        /// <summary>
        /// Held as object because the scalar query can return DBNull when there is no payment;
        /// FormatElements checks for that before casting.
        /// </summary>
        private object paymentReceivedDate;
        private decimal totalInCollections = .0M;
        private decimal currentFee = .0M;
        private string accessCode;
        /// <summary>
        /// Source of client id and friendly portal URLs; the parameterless constructor supplies a
        /// MobileUtil, and the other constructor lets a caller pass a different IMobileUtil.
        /// </summary>
        private readonly IMobileUtil _mobileUtil;
        /// <summary>
        /// Filled only when the accounts or patients collection list is requested; otherwise it
        /// stays null and the list loop in FormatElements is skipped.
        /// </summary>
        IEntityObjectList<ViewFindAccountsInCollection> accountsList;
        IEntityObjectList<ViewFindSuperbillsInCollection> superbillsList;



        public AccountResponsibleContentSource() : this(new MobileUtil())
        {
        }

        public AccountResponsibleContentSource(IMobileUtil mobileUtil)
        {
            _mobileUtil = mobileUtil;
        }

        /// <summary>
        /// Writes into a writer owned by the caller, with the given prefix, and adds no wrapping
        /// element; nothing is written when the party cannot be loaded.
        /// </summary>
        public override void Load(XmlTextWriter inWriter, string prefix, ObjectContext objectContext, string fieldsRequestedDocument, Guid responsibleUid, string data, string fieldParameters)
        {
            writer = inWriter;
            Prefix = prefix;
            if (LoadData(objectContext, responsibleUid, fieldsRequestedDocument))
            {
                FormatElements(objectContext);
            }
        }

        /// <summary>
        /// Self-contained form: initializes its own output and wraps the fields in an
        /// AccountResponsibleParty element; call Save afterwards to get the text.
        /// </summary>
        public override void Load(ObjectContext context, string fieldsRequestedDocument, Guid responsibleUid, string data, string fieldParameters)
        {
            if (LoadData(context, responsibleUid, fieldsRequestedDocument))
            {
                InitializeOutput();
                writer.WriteStartElement("AccountResponsibleParty");
                FormatElements(context);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Returns an empty string when no writer was ever assigned, so calling Save after a failed
        /// or missing Load does not fail.
        /// </summary>
        public override string Save()
        {
            return (writer == null) ? "" : TerminateOutput();
        }

        /// <summary>
        /// This source has no child objects to navigate to, so the result is always an empty list.
        /// </summary>
        public override System.Collections.Generic.List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid, string querySpecification, cyviRix.FrameworkBO.Util.ChartAccess.RestrictedPatient restrictedPatientInfo)
        {
            return new System.Collections.Generic.List<Guid>();
        }

        /// <summary>
        /// Returns false only when the party itself cannot be found; each optional figure is
        /// fetched only if NeedsField reports that the fields document asks for it.
        /// </summary>
        private bool LoadData(ObjectContext context, Guid responsibleUid, string fields)
        {
            // With UseContextObjects set, the party is taken from objects already held in the
            // context instead of running the named query below.
            if (UseContextObjects)
            {
                accountResponsible = context.GetObjectFromTable<AccountResponsibleParty>(responsibleUid, ObjectContext.LoadRules.All);
                if (accountResponsible == null)
                {
                    return false;
                }
            }
            else
            {
                AccountResponsiblePartyFactory accountResFactory = new AccountResponsiblePartyFactory(context);
                IEntityObjectList<AccountResponsibleParty> responsibleList = accountResFactory.FetchEntityList("LoadAccountResponsibleCSResponsible",
                    new object[] { "@AccountResponsibleGuid", responsibleUid.ToString() });
                if (responsibleList == null || responsibleList.Count < 1)
                {
                    return false;
                }

                // If the query returns several rows, only the first is used.
                accountResponsible = responsibleList[0];

                PersonEmployerFactory empFactory = new PersonEmployerFactory(context);
                empFactory.FetchEntityList("LoadAccountRespEmployerForDocGen", new object[] { "@AccountResponsibleGuid", responsibleUid.ToString() });
            }

            // Each scalar query embeds the party's Guid as a string literal and calls a database
            // function that returns a single value.
            if (NeedsField(fields, FieldNames.LastPaymentAmount.ToString()))
            {
                // The result is cast straight to decimal, so the database function must return a
                // decimal value for this field.
                lastPayment = (decimal)context.ExecuteScalar("SELECT dbo.GetAccountResponsiblePartyMostRecentPaymentAmount('" + responsibleUid + "')");
            }

            if (NeedsField(fields, FieldNames.LastPaymentReceivedDate.ToString()))
            {
                paymentReceivedDate = context.ExecuteScalar("SELECT dbo.GetAccountResponsiblePartyMostRecentPaymentDate('" + responsibleUid + "')");

            }

            if (NeedsField(fields, FieldNames.TotalBalanceInCollection.ToString()))
            {
                totalInCollections = (decimal)context.ExecuteScalar("SELECT dbo.GetAccountRPBalanceInCollections('" + responsibleUid + "')");
            }

            if (NeedsField(fields, FieldNames.CurrentCollectionFee.ToString()))
            {
                currentFee = (decimal)context.ExecuteScalar("SELECT dbo.GetAccountResponsiblePartyMostRecentCollectionChargeAmount('" + responsibleUid + "')");
            }

            // One fetch serves both list fields, because FormatElements builds the accounts list
            // and the patients list from the same rows.
            if (NeedsField(fields, FieldNames.AccountsInCollectionList.ToString()) ||
                NeedsField(fields, FieldNames.PatientsInCollectionList.ToString()))
            {
                ViewFindAccountsInCollectionFactory accountsFactory = new ViewFindAccountsInCollectionFactory(context);
                accountsList = accountsFactory.FetchEntityList("LoadViewFindAccountsInCollection", new object[] { "@AccountResponsiblePartyUid",responsibleUid.ToString() });
            }

            if (NeedsField(fields, FieldNames.SuperbillsInCollectionList.ToString()))
            {
                ViewFindSuperbillsInCollectionFactory billFactory = new ViewFindSuperbillsInCollectionFactory(context);
                superbillsList = billFactory.FetchEntityList("LoadViewFindSuperbillsInCollection", new object[] { "@AccountResponsiblePartyUid", responsibleUid.ToString() });
            }

            NeedsField(fields, FieldNames.LastStatementDate.ToString());
            // The access code comes from a StatementBatchDetail found among the sub-objects, so it
            // is only available when the source runs with such sub-objects attached.
            if(_subObjects!=null)
            {
                if (NeedsField(fields, FieldNames.AccessCode.ToString()))
                {
                    var batchDetail = _subObjects.FirstOrDefault(gbo => gbo.BusinessObjectType == typeof(StatementBatchDetail));
                    if (batchDetail != null)
                    {
                        StatementBatchDetailFactory factory = new StatementBatchDetailFactory(context);
                        // The batch detail is reloaded by its Uid so that its AccessCode property
                        // can be read; when nothing matches, accessCode stays null and no element
                        // is written.
                        var sbdObject = factory.FindUnique("StatementBatchDetailUid={0}", batchDetail.Uid);
                        if (sbdObject != null)
                        {
                            accessCode = sbdObject.AccessCode;
                        }
                    }
                }
            }
            return true;

        }

        /// <summary>
        /// Passes null rather than the requested-fields document that LoadData received whenever it
        /// asks NeedsField which elements to write.
        /// </summary>
        protected void FormatElements(ObjectContext objectContext)
        {
            // Writes name, contact, address, birth date, SSN, employment and external id before
            // the financial fields.
            GetAccountResponsibleInfo();
            if (NeedsField(null, FieldNames.LastPaymentAmount.ToString()))
            {
                FormatElement(FieldNames.LastPaymentAmount.ToString(), lastPayment.ToString("C"));
            }

            if (NeedsField(null, FieldNames.LastPaymentReceivedDate.ToString()))
            {
                // A DBNull result from the payment-date query is written as DateTime.MinValue
                // instead of being cast.
                if (paymentReceivedDate.GetType().Name.Equals("DBNull"))
                {
                    FormatDateNode(FieldNames.LastPaymentReceivedDate.ToString(), DateTime.MinValue);
                }
                else
                {
                    FormatDateNode(FieldNames.LastPaymentReceivedDate.ToString(), (DateTime)paymentReceivedDate);
                }
            }

            // Send-statement flag, payment plan minimum, minimum payment and due date are written
            // on every call, with no NeedsField check.
            FormatElement(FieldNames.AccountSendStatement.ToString(), accountResponsible.SendStatement.ToString());

            // When OverrideSufficient is set, the override amount replaces the calculated amount.
            // The same figure goes out twice, once as "N2" (1234.5 gives "1,234.50") and once as
            // currency through "C", whose symbol depends on the current culture.
            if (accountResponsible.OverrideSufficient)
            {
                FormatElement(FieldNames.AccountPaymentPlanMinimum.ToString(), accountResponsible.OverridePaymentAmount.ToString("N2"));
            }
            else
            {
                FormatElement(FieldNames.AccountPaymentPlanMinimum.ToString(), accountResponsible.CalculatedPaymentAmount.ToString("N2"));
            }

            if (accountResponsible.OverrideSufficient)
            {
                FormatElement(FieldNames.MinimumPaymentAmount.ToString(), accountResponsible.OverridePaymentAmount.ToString("C"));
            }
            else
            {
                FormatElement(FieldNames.MinimumPaymentAmount.ToString(), accountResponsible.CalculatedPaymentAmount.ToString("C"));
            }

            FormatDateNode(FieldNames.PaymentDueDate.ToString(), (DateTime)accountResponsible.CollectionStatusExpirationDate);


            if (NeedsField(null, FieldNames.TotalBalanceInCollection.ToString()))
            {
                FormatElement(FieldNames.TotalBalanceInCollection.ToString(), totalInCollections.ToString("C"));
            }

            if (NeedsField(null, FieldNames.CurrentCollectionFee.ToString()))
            {
                FormatElement(FieldNames.CurrentCollectionFee.ToString(), currentFee.ToString("C"));
            }


            // Each list row ends with newlineInXml, and its cells are split by tableSeparator.
            StringBuilder list = new StringBuilder();
            StringBuilder plist = new StringBuilder();
            // The list must be requested, loaded and non-empty; a null list stays null whenever
            // LoadData skipped the fetch.
            if ((NeedsField(null, FieldNames.AccountsInCollectionList.ToString()) ||
                NeedsField(null, FieldNames.PatientsInCollectionList.ToString())) && accountsList != null &&
                accountsList.Count > 0)
            {
                foreach (ViewFindAccountsInCollection item in accountsList)
                {
                    // Full name is joined from five parts with single spaces, so missing parts
                    // leave extra spaces in the cell.
                    list.Append(item.AccountName + tableSeparator);
                    list.Append(item.Prefix + " " + item.FirstName + " " + item.MiddleName + " " + item.LastName + " " + item.Suffix + tableSeparator);
                    list.Append(item.MedicalRecordNumber + tableSeparator);
                    list.Append(item.PersonBalance.ToString("C") + tableSeparator);
                    list.Append(item.OldestSuperbillDateEnteredCollections.ToString(dateFormatMdy) + newlineInXml);

                    // The patients list repeats the accounts row without its leading account-name
                    // cell.
                    plist.Append(item.Prefix + " " + item.FirstName + " " + item.MiddleName + " " + item.LastName + " " + item.Suffix + tableSeparator);
                    plist.Append(item.MedicalRecordNumber + tableSeparator);
                    plist.Append(item.PersonBalance.ToString("C") + tableSeparator);
                    plist.Append(item.OldestSuperbillDateEnteredCollections.ToString(dateFormatMdy) + newlineInXml);
                }
                if (list.Length > 0)
                {
                    FormatElement(FieldNames.AccountsInCollectionList.ToString(), list.ToString());
                }
                if (plist.Length > 0)
                {
                    FormatElement(FieldNames.PatientsInCollectionList.ToString(), plist.ToString());
                }
            }

            // The builder is emptied so the superbill list can reuse it without carrying over the
            // accounts rows.
            list.Length = 0;
            if (NeedsField(null, FieldNames.SuperbillsInCollectionList.ToString()) && superbillsList != null &&
                superbillsList.Count > 0)
            {
                foreach (ViewFindSuperbillsInCollection item in superbillsList)
                {
                    list.Append(item.ExternalID + tableSeparator);
                    list.Append(item.Prefix + " " + item.FirstName + " " + item.MiddleName + " " + item.LastName + " " + item.Suffix
                                + tableSeparator);

                    list.Append(item.MedicalRecordNumber + tableSeparator);
                    list.Append(item.ServiceDateStart.ToString(dateFormatMdy) + tableSeparator);
                    list.Append(item.ServiceDateEnd.ToString(dateFormatMdy) + tableSeparator);
                    // A row whose SuperbillBalanceNull is null gets an empty balance cell but
                    // still ends with the row separator.
                    list.Append((item.SuperbillBalanceNull != null ? item.SuperbillBalance.ToString("C") : "") + newlineInXml);
                }
                if (list.Length > 0)
                {
                    FormatElement(FieldNames.SuperbillsInCollectionList.ToString(), list.ToString());
                }
            }
            if (NeedsField(null, FieldNames.LastStatementDate.ToString()))
            {
                // LastStatementDate is written only when the column holds a value, so an empty
                // date produces no element at all.
                if (!accountResponsible.IsDBNullValue("LastStatementDate"))
                {
                    FormatDateNode(FieldNames.LastStatementDate.ToString(), (DateTime)accountResponsible.LastStatementDate);
                }
            }
            // An empty or missing access code is skipped even when the field is requested.
            if (NeedsField(null, FieldNames.AccessCode.ToString()) && !string.IsNullOrEmpty(accessCode))
            {
                FormatElement(FieldNames.AccessCode.ToString(), accessCode);
            }

            // Portal links are built only when a StatementBatchDetail is among the sub-objects.
            // The extra list passed to FormatElement pairs hyperLink with the URL itself.
            if (NeedsField(null, FieldNames.PatientPortalURLStatementLogin.ToString()) &&
                _subObjects != null && _subObjects.Any())
            {

                var batchDetail = _subObjects.ToList().FirstOrDefault(o => o.BusinessObjectType == typeof(StatementBatchDetail));
                if (batchDetail != null)
                {
                    // The client id is read from the context through the mobile utility and then
                    // turned into the friendly statement-login URL.
                    var clientId = _mobileUtil.GetClientId(objectContext);
                    var loginUrl = _mobileUtil.GetFriendlyStatementLoginUrl(clientId);
                    FormatElement(FieldNames.PatientPortalURLStatementLogin.ToString(), loginUrl, new System.Collections.Generic.List<string>() { hyperLink, loginUrl });
                }
            }
            if (NeedsField(null, FieldNames.PatientPortalURLOptOutEmail.ToString()) &&
                _subObjects != null && _subObjects.Any())
            {

                var batchDetail = _subObjects.ToList().FirstOrDefault(o => o.BusinessObjectType == typeof(StatementBatchDetail));
                if (batchDetail != null)
                {
                    var clientId = _mobileUtil.GetClientId(objectContext);
                    var optOutEmailUrl = _mobileUtil.GetFriendlyOptOutEmailUrl(clientId);
                    // The opt-out link appends the party's email opt-out access code as a last
                    // path segment; with URL U and code K the value is "U/K".
                    var optOutEmail = $"{optOutEmailUrl}/{GetAccountResponsiblePartyEmailAccessCode()}";
                    FormatElement(FieldNames.PatientPortalURLOptOutEmail.ToString(), optOutEmail, new System.Collections.Generic.List<string>() { hyperLink, optOutEmail });
                }
            }
        }

        /// <summary>
        /// Looks up the opt-out record for the party's email address and returns its access code
        /// for the opt-out link.
        /// </summary>
        private string GetAccountResponsiblePartyEmailAccessCode()
        {
            // A party with a non-empty PersonUid uses the person's emails, otherwise the
            // corporation's; Email1 is preferred, and Email2 is used when Email1 is null or empty.
            var accountResponsibleEmailAddress = accountResponsible.PersonUid != Guid.Empty ? !string.IsNullOrEmpty(accountResponsible.Person.Email1) ? accountResponsible.Person.Email1 : accountResponsible.Person.Email2
                                                 : !string.IsNullOrEmpty(accountResponsible.Corporation.Email1) ? accountResponsible.Corporation.Email1 : accountResponsible.Corporation.Email2;
            var emailOptOutUtility = new cyviRix.FrameworkBO.Util.Email.EmailOptOutUtility();
            var emailOptOutInfo = emailOptOutUtility.GetEmailOptOutFromEmailAddress(accountResponsible.Context, accountResponsibleEmailAddress, true);
            return emailOptOutInfo.AccessCode;
        }

        /// <summary>
        /// Writes identity and contact data for whichever of Person or Corporation is set, checking
        /// Person first; if neither is set, only ExternalID can be written.
        /// </summary>
        private void GetAccountResponsibleInfo()
        {
            if (accountResponsible.Person != null)
            {
                Person person = accountResponsible.Person;

                FormatName("AccountResponsibleParty", person);
                FormatPhoneAndEmail("AccountResponsibleParty", person);
                if (person.Address1 != null)
                {
                    FormatAddress("AccountResponsiblePartyPrimary", person.Address1);
                }

                if (person.Address2 != null)
                {
                    FormatAddress("PatientSecondary", person.Address2);
                }

                // Birth date is written only when the column holds a value, so a missing date
                // leaves the element out.
                if (!person.IsDBNullValue("Birthdate"))
                {
                    FormatDateNode(FieldNames.AccountResponsibleDOB.ToString(), (DateTime)person.Birthdate);
                }
                FormatElement(FieldNames.AccountResponsibleSSN.ToString(), person.SocialSecurityNumber);

                FormatEmploymentInfo(person, "AccountResponsible");
            }
            else if (accountResponsible.Corporation != null)
            {
                Corporation responsibleParty = accountResponsible.Corporation;
                FormatName("AccountResponsibleParty", responsibleParty);

                if (responsibleParty.Address != null)
                {
                    FormatAddress("AccountResponsiblePrimary", responsibleParty.Address);
                }
                FormatPhoneAndEmail("AccountResponsible", responsibleParty);

                FormatElement(FieldNames.AccountResponsiblePrimaryContact.ToString(), responsibleParty.PrimaryContact);
                FormatElement(FieldNames.AccountResponsibleSecondaryContact.ToString(), responsibleParty.SecondaryContact);
            }

            // ExternalID is written for both person and corporation parties, but skipped when it
            // is null.
            if(accountResponsible.ExternalID != null)
            {
                FormatElement(FieldNames.ExternalID.ToString(), accountResponsible.ExternalID);
            }

        }

    }

}
