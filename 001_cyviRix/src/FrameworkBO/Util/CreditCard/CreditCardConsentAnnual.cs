/*
 * Serves annual credit-card consent requests: cached consent lookups, card-service queries, detail
 * and receipt retrieval, modification, cancellation and charging a payment against a consent. Each
 * public handler casts the base class's InputArguments and OutputArguments to its own request and
 * response types and fills the response. It then checks IsCreditCardError to write any recorded
 * error to the database and returns ResponseMessage, so callers read the outcome from that message
 * rather than from a return value or exception. The on-file handlers read one cache row per
 * responsible party and deserialize its XML into the nested consent classes without contacting the
 * card service. The query, detail, modify, cancel, receipt and payment handlers go through
 * CallServiceEndPoint and gate their output on IsCreditCardServiceCallSuccessful. Query filters
 * are strings of single-letter field clauses joined by "&&", with text values passed through
 * EscapeFilterValue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using cyviRix.Framework.Interfaces;
using FrameworkBO.CardProc;

namespace FrameworkBO.Util.CreditCard
{
    /// <summary>
    /// Handles annual consents on top of CreditCardBase; the four-argument constructor hands the
    /// class name, method name, request message and database context to the base, and the handlers
    /// below read their typed arguments back through InputArguments and OutputArguments.
    /// </summary>
    public class CreditCardConsentAnnual : CreditCardBase
    {
        public CreditCardConsentAnnual() : base() { }

        public CreditCardConsentAnnual(string className, string methodName, string requestMessage, cyviRix.Framework.Interfaces.IDBContext idbContext)
            : base(className, methodName, requestMessage, idbContext)
        {
        }

        /// <summary>
        /// Reports only the newest cached annual consent for a responsible party, or
        /// IsCreditCardOnFile = false when the cache has none. It reads the cache table and makes
        /// no card-service call. A null or malformed AccountResponsiblePartyUid makes Guid.Parse
        /// throw; the catch logs the error and the partly filled response is still returned.
        /// </summary>
        public string IsConsentAnnualOnFile()
        {
            try
            {
                IsConsentAnnualOnFileRequestType inputArgs = (IsConsentAnnualOnFileRequestType)InputArguments;
                IsConsentAnnualOnFileResponseType outArgs = (IsConsentAnnualOnFileResponseType)OutputArguments;

                Guid accountResponsiblePartyUid = Guid.Parse(inputArgs.AccountResponsiblePartyUid);

                // The cache helper returns an empty list rather than null when there is no row,
                // the stored XML is empty or it cannot be deserialized, so all three cases end in
                // the else branch below.
                AccountResponsiblePartyConsentDetails consentDetailList = GetAnnualConsentsFromCache(accountResponsiblePartyUid);

                if (consentDetailList.ConsentDetail.Any())
                {
                    // Newest first: CreatedOn is stored as text and parsed here with
                    // Convert.ToDateTime under the current culture. A value it cannot parse throws
                    // and lands in the catch, so one bad cached entry fails the whole request.
                    List<AccountResponsiblePartyConsentDetail> consentDetails = consentDetailList.ConsentDetail.OrderByDescending(x => Convert.ToDateTime(x.CreatedOn)).ToList();
                    // Index 0 exists because the Any() check above guarantees at least one entry.
                    AccountResponsiblePartyConsentDetail annualConsentDetail = consentDetails[0];

                    outArgs.AccountResponsiblePartyUid = accountResponsiblePartyUid.ToString();
                    // The cache keeps no external id, so the field is always returned empty.
                    outArgs.ExternalId = string.Empty;

                    outArgs.ConsentId = annualConsentDetail.ConsentId;
                    outArgs.ConsentCreatedOnDate = Convert.ToDateTime(annualConsentDetail.CreatedOn);
                    // The cached entry has no consent-type attribute, so the type is written as a
                    // fixed string.
                    outArgs.ConsentType = "ANNUAL";
                    outArgs.AcctMask = annualConsentDetail.AcctMask;
                    outArgs.ExpDate = annualConsentDetail.CardExpDate;
                    outArgs.IsCreditCardOnFile = true;
                    outArgs.CardTypeClearingHouse = annualConsentDetail.CardType;
                    outArgs.RemainingInConsent = annualConsentDetail.Remaining;
                    outArgs.PerChargeLimit = annualConsentDetail.LimitPerCharge;

                    Guid paymentTypeUid;
                    string cardName;
                    // The base helper turns the cached card type text into a payment type uid and
                    // card name; the uid goes back as a string, so an empty guid is sent as its
                    // all-zero text form.
                    GetDralanoPaymentTypeNameAndUid(annualConsentDetail.CardType, out paymentTypeUid, out cardName);
                    outArgs.PaymentTypeUid = paymentTypeUid.ToString();
                    outArgs.CardNameDralano = cardName;
                }
                else
                {
                    outArgs.IsCreditCardOnFile = false;
                }

                // Error state set by any base helper during this request is written to the
                // database once here; the catch below does the same for exceptions, so a request
                // is not logged twice through both paths.
                if (IsCreditCardError())
                {
                    LogErrorToDb();
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                LogErrorToDb();
            }

            return ResponseMessage;
        }

        /// <summary>
        /// Queries the card service's APR consent list for one merchant, narrowed by responsible
        /// party or consent id, and copies every returned consent into Results.
        /// </summary>
        public string ConsentAnnualQueryCustom()
        {
            try
            {
                ConsentAnnualQueryCustomRequestType inputArgs = (ConsentAnnualQueryCustomRequestType)InputArguments;
                ConsentAnnualQueryCustomResponseType outArgs = (ConsentAnnualQueryCustomResponseType)OutputArguments;

                StringBuilder filterStringBuilder = new StringBuilder();
                // A MerchId of 0 means "use the configured merchant": MerchId 42 gives "(A=42)",
                // while 0 gives "(A=" followed by CreditCardMerchantId and ")".
                filterStringBuilder.AppendFormat("(A={0})", ((inputArgs.MerchId != 0) ? inputArgs.MerchId.ToString() : CreditCardMerchantId));

                // The responsible party takes precedence over the consent id. When the party uid
                // is the empty guid and ConsentId is 0, the filter is the merchant alone and every
                // consent for that merchant is returned. A null or blank party uid is treated like
                // the empty guid.
                if (!string.IsNullOrWhiteSpace(inputArgs.AccountResponsiblePartyUid) && inputArgs.AccountResponsiblePartyUid != Guid.Empty.ToString())
                {
                    // The uid is quoted and has its quotes doubled, giving for example
                    // "(A=42)&&(J='…')".
                    filterStringBuilder.AppendFormat("&&(J='{0}')", EscapeFilterValue(inputArgs.AccountResponsiblePartyUid));
                }
                else if (inputArgs.ConsentId != 0)
                {
                    // ConsentId is an int, so it is appended unquoted and needs no escaping.
                    filterStringBuilder.AppendFormat("&&(Z={0})", inputArgs.ConsentId);
                }

                // Zero is set before the call so a failed call or an empty result leaves
                // NumRecords at 0 and Results unset.
                outArgs.NumRecords = 0;
                api_ConsentAnnualAprQryResponse consentResponse = CallServiceEndPoint(CreditCardServiceCall.cardClient_ConsentAnnual_Query_Apr, filterStringBuilder.ToString()) as api_ConsentAnnualAprQryResponse;
                // The success check runs before the null test; the inner test keeps a null or
                // empty response from being read.
                if (IsCreditCardServiceCallSuccessful(consentResponse))
                {
                    if (consentResponse != null && consentResponse.NumRecords > 0)
                    {
                        int i = 0;
                        outArgs.NumRecords = consentResponse.NumRecords;
                        // The array length comes from the reported NumRecords, and i walks it in
                        // step with the Consents sequence.
                        outArgs.Results = new ConsentAnnualQueryCustomResultResponseType[consentResponse.NumRecords];

                        foreach (api_ConsentAnnual_APR cr in consentResponse.Consents)
                        {
                            // A consent without a responsible party is reported with the
                            // empty-guid text, the same value the filter above treats as "no
                            // party".
                            string rpGuid = !string.IsNullOrEmpty(cr.RPGUID) ? cr.RPGUID : Guid.Empty.ToString();

                            outArgs.Results[i] = new ConsentAnnualQueryCustomResultResponseType
                            {
                                ConsentId = cr.ID,
                                ConsentType = cr.ConsentType,
                                AcctMask = cr.AcctMask,
                                MerchId = cr.MerchID,
                                AcctLastName = cr.AcctLastName,
                                AcctFirstName = cr.AcctFirstName,
                                CustomerRefID = cr.CustomerRefID,
                                AccountResponsiblePartyUid = rpGuid,
                                IsEnabled = cr.IsEnabled,
                                StartDate = cr.StartDate,
                                EndDate = cr.EndDate,
                                CreatedOn = cr.CreatedOn,
                                ModifiedOn = cr.ModifiedOn,
                                LimitLifeTime = cr.LimitLifeTime,
                                LimitPerCharge = cr.LimitPerCharge,
                                Remaining = cr.Remaining,
                                ExpiredConsent = cr.ExpiredConsent,
                                CardExpDate = cr.CardExpDate,
                                CardType = cr.CardType
                            };

                            i++;

                        }
                    }
                }

                if (IsCreditCardError())
                {
                    LogErrorToDb();
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                LogErrorToDb();
            }
            return ResponseMessage;
        }

        /// <summary>
        /// Returns every cached annual consent for a responsible party, newest first, rather than
        /// only the latest as IsConsentAnnualOnFile does; AreCreditCardsOnFile is false when the
        /// cache holds none.
        /// </summary>
        public string AreConsentAnnualsOnFile()
        {
            try
            {
                AreConsentAnnualsOnFileRequestType inputArgs = (AreConsentAnnualsOnFileRequestType)InputArguments;
                AreConsentAnnualsOnFileResponseType outArgs = (AreConsentAnnualsOnFileResponseType)OutputArguments;

                Guid accountResponsiblePartyUid = Guid.Parse(inputArgs.AccountResponsiblePartyUid);

                AccountResponsiblePartyConsentDetails consentDetailList = GetAnnualConsentsFromCache(accountResponsiblePartyUid);

                if (consentDetailList.ConsentDetail.Any())
                {
                    // Same culture-dependent parse of CreatedOn as the single-consent handler; an
                    // unparseable date throws into the catch and no results are returned.
                    List<AccountResponsiblePartyConsentDetail> consentDetails = consentDetailList.ConsentDetail.OrderByDescending(x => Convert.ToDateTime(x.CreatedOn)).ToList();
                    // Results and NumRecords both take the list count, so the two always agree on
                    // this path.
                    outArgs.Results = new AreConsentAnnualsOnFileResultResponseType[consentDetails.Count];
                    outArgs.NumRecords = consentDetails.Count;
                    int i = 0;
                    // Set once before the loop; the list is known to be non-empty here.
                    outArgs.AreCreditCardsOnFile = true;
                    foreach (AccountResponsiblePartyConsentDetail annualConsentDetail in consentDetails)
                    {

                        // Each result is built from its cached entry alone; the responsible party
                        // uid and ExternalId are the same for all of them.
                        outArgs.Results[i] = new AreConsentAnnualsOnFileResultResponseType();
                        outArgs.Results[i].AccountResponsiblePartyUid = accountResponsiblePartyUid.ToString();
                        outArgs.Results[i].ExternalId = string.Empty;

                        outArgs.Results[i].ConsentId = annualConsentDetail.ConsentId;
                        outArgs.Results[i].ConsentCreatedOnDate = Convert.ToDateTime(annualConsentDetail.CreatedOn);
                        outArgs.Results[i].ConsentType = "ANNUAL";
                        outArgs.Results[i].AcctMask = annualConsentDetail.AcctMask;
                        // The cache has no enabled flag, so every returned consent is reported as
                        // enabled.
                        outArgs.Results[i].IsEnabled = true;
                        outArgs.Results[i].ExpDate = annualConsentDetail.CardExpDate;
                        outArgs.Results[i].CardTypeClearingHouse = annualConsentDetail.CardType;
                        outArgs.Results[i].RemainingInConsent = annualConsentDetail.Remaining;
                        outArgs.Results[i].PerChargeLimit = annualConsentDetail.LimitPerCharge;

                        Guid paymentTypeUid;
                        string cardName;
                        // One payment-type lookup per consent, so a list of five consents makes
                        // five lookups.
                        GetDralanoPaymentTypeNameAndUid(annualConsentDetail.CardType, out paymentTypeUid, out cardName);

                        outArgs.Results[i].PaymentTypeUid = paymentTypeUid.ToString();
                        outArgs.Results[i].CardNameDralano = cardName;

                        i++;
                    }
                }
                else
                {
                    outArgs.AreCreditCardsOnFile = false;
                }
                if (IsCreditCardError())
                {
                    LogErrorToDb();
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                LogErrorToDb();
            }

            return ResponseMessage;
        }

        /// <summary>
        /// Searches consents for the configured merchant by any mix of responsible party, date
        /// ranges, names, customer reference, consent id and consent type. Dates at or before the
        /// 1900 cutoff count as not supplied, so default DateTime values add no clause. Each
        /// matching consent is copied out with its responsible party's name added.
        /// </summary>
        public string GetConsentAnnualQuery()
        {
            try
            {
                GetConsentAnnualQueryRequestType inputArgs = (GetConsentAnnualQueryRequestType)InputArguments;
                GetConsentAnnualQueryResponseType outArgs = (GetConsentAnnualQueryResponseType)OutputArguments;

                DateTime StartDate = inputArgs.StartDate;
                DateTime EndDate = inputArgs.EndDate;
                // If an end date is supplied and the start is later, the end is pulled up to the
                // start so the range becomes that single day instead of matching nothing. Example:
                // start on a Friday and end on the Monday before gives B after Friday and C before
                // Saturday.
                if (DateTime.Compare(EndDate, new DateTime(1900, 1, 1)) > 0 && DateTime.Compare(StartDate, EndDate) > 0)
                {
                    EndDate = StartDate;
                }

                DateTime CreatedOn = inputArgs.CreatedOn;
                string AccountHolderLastName = inputArgs.AccountHolderLastName;
                string AccountHolderFirstName = inputArgs.AccountHolderFirstName;
                string CustomerReferenceID = inputArgs.CustomerReferenceID;
                string RPGUID = inputArgs.RPGUID;
                string ConsentType = inputArgs.ConsentType;
                int ConsentID = inputArgs.ConsentID;

                StringBuilder filterStringBuilder = new StringBuilder();
                // Unlike ConsentAnnualQueryCustom, the merchant here always comes from
                // CreditCardMerchantId and cannot be overridden by the request.
                filterStringBuilder.AppendFormat("(A={0})", CreditCardMerchantId);

                if (!string.IsNullOrWhiteSpace(RPGUID))
                {
                    filterStringBuilder.AppendFormat("&&(J='{0}')", EscapeFilterValue(RPGUID));
                }
                if (DateTime.Compare(StartDate, new DateTime(1900, 1, 1)) > 0)
                {
                    filterStringBuilder.AppendFormat("&&(B>'{0}')", StartDate.ToString("MM/dd/yyyy"));
                }
                if (DateTime.Compare(EndDate, new DateTime(1900, 1, 1)) > 0)
                {
                    // Example: an EndDate late in the afternoon keeps only its date, moves to
                    // midnight of the next day, and the strict "<" then takes in the whole end
                    // day.
                    filterStringBuilder.AppendFormat("&&(C<'{0}')", EndDate.Date.AddDays(1).ToString("MM/dd/yyyy"));//+1 day is to deal with the hours/mins/secs
                }
                if (DateTime.Compare(CreatedOn, new DateTime(1900, 1, 1)) > 0)
                {
                    filterStringBuilder.AppendFormat("&&(E>'{0}')", CreatedOn.ToString("MM/dd/yyyy"));
                }

                if (!string.IsNullOrWhiteSpace(AccountHolderLastName))
                {
                    // Name filters are prefix matches: a last name of "Sm" gives "&&(D LIKE
                    // 'Sm%')".
                    filterStringBuilder.AppendFormat("&&(D LIKE '{0}%')", EscapeFilterValue(AccountHolderLastName));
                }
                if (!string.IsNullOrWhiteSpace(AccountHolderFirstName))
                {
                    filterStringBuilder.AppendFormat("&&(K LIKE '{0}%')", EscapeFilterValue(AccountHolderFirstName));
                }
                if (!string.IsNullOrWhiteSpace(CustomerReferenceID))
                {
                    filterStringBuilder.AppendFormat("&&(F='{0}')", EscapeFilterValue(CustomerReferenceID));
                }
                // Only a positive id adds a clause, so 0 or a negative value searches across
                // consents; the value is quoted here, unlike the unquoted form in
                // ConsentAnnualQueryCustom.
                if (ConsentID > 0)
                {
                    filterStringBuilder.AppendFormat("&&(Z='{0}')", ConsentID.ToString());
                }

                // The type text is trimmed and compared without case: " one time " maps to 2 and
                // appends "&&(G=2)". "ALL" and any unrecognized text both stay at -1, and the G
                // clause is always appended. A null ConsentType makes Trim throw and the request
                // ends in the catch.
                int consentType = -1;
                if (string.Compare(ConsentType.Trim(), "ALL", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    consentType = -1;
                }
                else if (string.Compare(ConsentType.Trim(), "ANNUAL", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    consentType = 1;
                }
                else if (string.Compare(ConsentType.Trim(), "ONE TIME", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    consentType = 2;
                }
                else if (string.Compare(ConsentType.Trim(), "RECURRING", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    consentType = 3;
                }
                else if (string.Compare(ConsentType.Trim(), "SUBSCRIPTION", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    consentType = 4;
                }
                filterStringBuilder.AppendFormat("&&(G={0})", consentType.ToString());

                api_ConsentAnnualQryResponse annualQryResult = CallServiceEndPoint(CreditCardServiceCall.cardClient_ConsentAnnual_Query, filterStringBuilder.ToString()) as api_ConsentAnnualQryResponse;
                // NumRecords is set to 0 below only after a successful call; after a failed call
                // the response keeps whatever value it already had.
                if (IsCreditCardServiceCallSuccessful(annualQryResult))
                {
                    if (annualQryResult != null && annualQryResult.NumRecords > 0)
                    {
                        outArgs.NumRecords = annualQryResult.NumRecords;
                        // The array length follows NumRecords, and the loop fills it in Consents
                        // order.
                        outArgs.ConsentAnnual = new ConsentAnnualResponseType[annualQryResult.NumRecords];
                        int i = 0;
                        foreach (api_ConsentAnnual annualConsent in annualQryResult.Consents)
                        {
                            outArgs.ConsentAnnual[i] = new ConsentAnnualResponseType
                            {
                                AcctHolderFirstName = annualConsent.AcctHolderFirstName,
                                AcctHolderID = annualConsent.AcctHolderID,
                                AcctHolderLastName = annualConsent.AcctHolderLastName,
                                AcctNo = annualConsent.AcctNo,
                                AuthTxID = annualConsent.AuthTxID,
                                CreatedBy = annualConsent.CreatedBy,
                                CreatedOn = annualConsent.CreatedOn,
                                CustID = annualConsent.CustID,
                                CustomerRefID = annualConsent.CustomerRefID,
                                EndDate = annualConsent.EndDate,
                                ID = annualConsent.ID,
                                IsEnabled = annualConsent.IsEnabled,
                                LimitLifeTime = annualConsent.LimitLifeTime,
                                LimitPerCharge = annualConsent.LimitPerCharge,
                                MerchID = annualConsent.MerchID,
                                NumDays = annualConsent.NumDays,
                                RPGUID = annualConsent.RPGUID,
                                ServiceDescrip = annualConsent.ServiceDescrip,
                                StartDate = annualConsent.StartDate
                            };

                            string respPartyLastName;
                            string respPartyFirstName;
                            // The responsible party's names are looked up once per returned
                            // consent, from its RPGUID and customer reference, and added to the
                            // copied fields.
                            GetResponsiblePartyFirstAndLastName(annualConsent.RPGUID, annualConsent.CustomerRefID, out respPartyLastName, out respPartyFirstName);
                            outArgs.ConsentAnnual[i].RespPartyLastName = respPartyLastName;
                            outArgs.ConsentAnnual[i].RespPartyFirstName = respPartyFirstName;
                            i++;
                        }
                    }
                    else
                    {
                        outArgs.NumRecords = 0;
                    }
                }
                if (IsCreditCardError())
                {
                    LogErrorToDb();
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                LogErrorToDb();
            }
            return ResponseMessage;
        }

        /// <summary>
        /// Builds a full view of one consent from two card-service calls: the detail call fills the
        /// consent, account holder and end customer, and the stats call fills ConsentAnnualStats.
        /// The stats call is made only when the detail call succeeded. Each section is set only
        /// when its part of the response is non-null, so a caller can receive any subset of them.
        /// </summary>
        public string GetConsentAnnualFullDetail()
        {
            try
            {
                GetConsentAnnualFullDetailRequestType inputArgs = (GetConsentAnnualFullDetailRequestType)InputArguments;
                GetConsentAnnualFullDetailResponseType outArgs = (GetConsentAnnualFullDetailResponseType)OutputArguments;

                int consentID = inputArgs.ConsentID;

                api_ConsentAnnualFullDetailResponse annualResults = CallServiceEndPoint(CreditCardServiceCall.cardClient_ConsentAnnual_FullDetail, consentID) as api_ConsentAnnualFullDetailResponse;
                if (IsCreditCardServiceCallSuccessful(annualResults))
                {
                    // The consent section gets the same field copy and responsible-party name
                    // lookup as each row in GetConsentAnnualQuery.
                    if (annualResults != null && annualResults.ConsentAnnual != null)
                    {
                        outArgs.ConsentAnnual = new ConsentAnnualResponseType
                        {
                            AcctHolderFirstName = annualResults.ConsentAnnual.AcctHolderFirstName,
                            AcctHolderID = annualResults.ConsentAnnual.AcctHolderID,
                            AcctHolderLastName = annualResults.ConsentAnnual.AcctHolderLastName,
                            AcctNo = annualResults.ConsentAnnual.AcctNo,
                            AuthTxID = annualResults.ConsentAnnual.AuthTxID,
                            CreatedBy = annualResults.ConsentAnnual.CreatedBy,
                            CreatedOn = annualResults.ConsentAnnual.CreatedOn,
                            CustID = annualResults.ConsentAnnual.CustID,
                            CustomerRefID = annualResults.ConsentAnnual.CustomerRefID,
                            EndDate = annualResults.ConsentAnnual.EndDate,
                            ID = annualResults.ConsentAnnual.ID,
                            IsEnabled = annualResults.ConsentAnnual.IsEnabled,
                            LimitLifeTime = annualResults.ConsentAnnual.LimitLifeTime,
                            LimitPerCharge = annualResults.ConsentAnnual.LimitPerCharge,
                            MerchID = annualResults.ConsentAnnual.MerchID,
                            NumDays = annualResults.ConsentAnnual.NumDays,
                            RPGUID = annualResults.ConsentAnnual.RPGUID,
                            ServiceDescrip = annualResults.ConsentAnnual.ServiceDescrip,
                            StartDate = annualResults.ConsentAnnual.StartDate
                        };
                        string respPartyLastName;
                        string respPartyFirstName;
                        GetResponsiblePartyFirstAndLastName(annualResults.ConsentAnnual.RPGUID, annualResults.ConsentAnnual.CustomerRefID, out respPartyLastName, out respPartyFirstName);
                        outArgs.ConsentAnnual.RespPartyLastName = respPartyLastName;
                        outArgs.ConsentAnnual.RespPartyFirstName = respPartyFirstName;
                    }

                    // AccounttHolder is the response's own property name; this section is filled
                    // only when the card service returned account holder data.
                    if (annualResults != null && annualResults.AccounttHolder != null)
                    {
                        outArgs.AccountHolder = new AccountHolderDetailResponseType
                        {
                            AccountNum = annualResults.AccounttHolder.AccountNum,
                            AcctMask = annualResults.AccounttHolder.AcctMask,
                            Address1 = annualResults.AccounttHolder.Address1,
                            Address2 = annualResults.AccounttHolder.Address2,
                            CardType = annualResults.AccounttHolder.CardType,
                            City = annualResults.AccounttHolder.City,
                            Company = annualResults.AccounttHolder.Company,
                            CreatedOn = annualResults.AccounttHolder.CreatedOn,
                            Email = annualResults.AccounttHolder.Email,
                            ExpDate = annualResults.AccounttHolder.ExpDate,
                            FirstName = annualResults.AccounttHolder.Firstname,
                            ID = annualResults.AccounttHolder.ID,
                            LastChanged = annualResults.AccounttHolder.LastChanged,
                            LastName = annualResults.AccounttHolder.LastName,
                            MerchID = annualResults.AccounttHolder.MerchID,
                            Phone = annualResults.AccounttHolder.Phone,
                            State = annualResults.AccounttHolder.State,
                            Zip = annualResults.AccounttHolder.Zip
                        };
                        Guid paymentTypeUid;
                        string cardName;
                        // The account holder's card type is turned into a payment type uid and
                        // card name in the same way as in the cached on-file handlers.
                        GetDralanoPaymentTypeNameAndUid(annualResults.AccounttHolder.CardType, out paymentTypeUid, out cardName);
                        outArgs.AccountHolder.CardNameDralano = cardName;
                        outArgs.AccountHolder.PaymentTypeUid = paymentTypeUid.ToString();
                    }

                    if (annualResults != null && annualResults.EndCustomer != null)
                    {
                        outArgs.EndCustomer = new CustomerDetailResponseType
                        {
                            Address1 = annualResults.EndCustomer.Address1,
                            Address2 = annualResults.EndCustomer.Address2,
                            City = annualResults.EndCustomer.City,
                            ClientRefID = annualResults.EndCustomer.ClientRefID,
                            Company = annualResults.EndCustomer.Company,
                            CreatedOn = annualResults.EndCustomer.CreatedOn,
                            Email = annualResults.EndCustomer.Email,
                            FirstName = annualResults.EndCustomer.Firstname,
                            ID = annualResults.EndCustomer.ID,
                            LastChanged = annualResults.EndCustomer.LastChanged,
                            LastName = annualResults.EndCustomer.LastName,
                            MerchID = annualResults.EndCustomer.MerchID,
                            Phone = annualResults.EndCustomer.Phone,
                            Service = annualResults.EndCustomer.Service,
                            State = annualResults.EndCustomer.State,
                            Zip = annualResults.EndCustomer.Zip
                        };
                    }

                    // A second call with the same consent id; it runs inside the first call's
                    // success branch, so a failed detail call also skips the stats.
                    api_ConsentAnnualStatsResponse annualStat = CallServiceEndPoint(CreditCardServiceCall.cardClient_ConsentAnnual_Stats, consentID) as api_ConsentAnnualStatsResponse;
                    if (IsCreditCardServiceCallSuccessful(annualStat))
                    {
                        if (annualStat != null && annualStat.Stats != null)
                        {
                            outArgs.ConsentAnnualStats = new ConsentAnnualStatsResponseType
                            {
                                FirstChargeAttempt = annualStat.Stats.FirstChargeAttempt,
                                ID = annualStat.Stats.ID,
                                IsEnabled = annualStat.Stats.IsEnabled,
                                LastChargedAmount = annualStat.Stats.LastChargeAmount,
                                LastChargeAttempt = annualStat.Stats.LastChargeAttempt,
                                LastSettledAmount = annualStat.Stats.LastSettledAmount,
                                LimitLifeTime = annualStat.Stats.LimitLifeTime,
                                NumChargeAttempts = annualStat.Stats.NumChargeAttempts,
                                NumFailed = annualStat.Stats.NumFailed,
                                NumFailedAttempts = annualStat.Stats.NumFailedAttempts,
                                NumOpen = annualStat.Stats.NumOpen,
                                NumSettled = annualStat.Stats.NumSettled,
                                NumTx = annualStat.Stats.NumTx,
                                RemainingInConsent = annualStat.Stats.RemainingInConsent,
                                TotalDollarsOpen = annualStat.Stats.TotalDollarsOpen,
                                TotalDollarsSettled = annualStat.Stats.TotalDollarsSettled
                            };
                        }
                    }
                }
                if (IsCreditCardError())
                {
                    LogErrorToDb();
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                LogErrorToDb();
            }
            return ResponseMessage;
        }

        /// <summary>
        /// Sends an edit for one consent to the card service and echoes the consent id back in ID
        /// only when the call succeeds. A failed call leaves ID unset, and the error, if recorded,
        /// is logged below.
        /// </summary>
        public string ModifyConsentAnnual()
        {
            try
            {
                ModifyConsentAnnualRequestType inputArgs = (ModifyConsentAnnualRequestType)InputArguments;
                ModifyConsentAnnualResponseType outArgs = (ModifyConsentAnnualResponseType)OutputArguments;

                // Starts the workflow log entry for this change; the modify, cancel and payment
                // handlers open one, the read-only handlers do not.
                InitializeWorkFlowLog(inputArgs, "Modify Annual Consent");

                int consentId = inputArgs.ConsentId;

                // Only the expiry, email, zip, notes, day count and lifetime limit come from the
                // request; CustomerRefID, RPGUID and LimitPerCharge are sent as fixed values
                // rather than taken from it.
                api_ConsentAnnualEditor consentGene = new api_ConsentAnnualEditor
                {
                    ExpMonth = inputArgs.ExpMonth,
                    ExpYear = inputArgs.ExpYear,
                    Email = inputArgs.Email,
                    Zip = inputArgs.ZipCode,
                    CustomerRefID = "-1",
                    ServiceDescrip = inputArgs.Notes,
                    RPGUID = "-1",
                    NumDays = inputArgs.NumDays,
                    LimitPerCharge = -1,
                    LimitLifeTime = inputArgs.LimitLifeTime
                };

                api_ConsentModifyResponse respObj = CallServiceEndPoint(CreditCardServiceCall.cardClient_ConsentAnnual_Modify, consentId, consentGene) as api_ConsentModifyResponse;
                if (IsCreditCardServiceCallSuccessful(respObj))
                {
                    outArgs.ID = consentId;
                }
                if (IsCreditCardError())
                {
                    LogErrorToDb();
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                LogErrorToDb();
            }
            return ResponseMessage;
        }

        /// <summary>
        /// Charges a payment against an annual consent and, when it is approved, posts it to
        /// Dralano and records transaction history. The steps run in order: parse the inputs,
        /// resolve the merchant, resolve the payment type, charge, fill the result fields, post,
        /// and record. Only a successful post leads to a history insert and a DepositUid. A decline
        /// instead maps the vendor code into the error object and posts nothing.
        /// </summary>
        public string ConsentAnnualProcessPayment()
        {
            try
            {
                ConsentAnnualProcessPaymentRequestType inputArgs = (ConsentAnnualProcessPaymentRequestType)InputArguments;
                ConsentAnnualProcessPaymentResponseType outArgs = (ConsentAnnualProcessPaymentResponseType)OutputArguments;

                InitializeWorkFlowLog(inputArgs, "Make a Payment With an Annual Consent");

                // The source is read as a 16-bit number and cast to the enum, so any number that
                // fits in a short converts, whether or not it names an enum member.
                CreditCardTransactionHistoryBase.SourceOfPayments applicationSubmittingPayment = (CreditCardTransactionHistoryBase.SourceOfPayments)Convert.ToInt16(inputArgs.ApplicationSubmittingPayment);
                // The responsible party, appointment, deposit macro and AR batch uids are
                // required: a null or malformed value throws before any charge is attempted. Only
                // the financial center may be blank, and it then becomes the empty guid.
                Guid accountResponsiblePartyUid = new Guid(inputArgs.AccountResponsiblePartyUid);
                int consentId = Convert.ToInt32(inputArgs.ConsentId);
                decimal paymentAmount = inputArgs.PaymentAmount;
                string notes = inputArgs.Notes;
                Guid appointmentUid = Guid.Parse(inputArgs.AppointmentUid);
                Guid depositMacroUid = Guid.Parse(inputArgs.DepositMacroUid);
                Guid arBatchUid = Guid.Parse(inputArgs.ARBatchUid);
                Guid financialCenterUid = string.IsNullOrWhiteSpace(inputArgs.FinancialCenterUid) ? Guid.Empty : Guid.Parse(inputArgs.FinancialCenterUid);
                int merchantId = inputArgs.MerchantId;
                // Merchant choice: a positive MerchantId is used as given; otherwise the financial
                // center decides. Example: MerchantId 0 with a blank FinancialCenterUid uses the
                // default merchant from the product parameter; MerchantId 0 with a center whose
                // MerchantId is "123" charges merchant 123.
                int finalMerchantId = (inputArgs.MerchantId > 0) ? inputArgs.MerchantId : GetMerchantIdFromFinancialCenterUid(financialCenterUid);
                Guid paymentTypeUid;

                // With no usable payment type uid, the uid is derived from the card type name.
                // CardTypeName is then replaced by the resolved card name, and that replaced value
                // is what ApplyPaymentToDralano receives below.
                if (string.IsNullOrWhiteSpace(inputArgs.PaymentTypeUid) || inputArgs.PaymentTypeUid == Guid.Empty.ToString())
                {
                    string cardName;
                    string newCardName;
                    GetDralanoPaymentTypeNameAndUid(newCardName = inputArgs.CardTypeName, out paymentTypeUid, out cardName);
                    inputArgs.CardTypeName = cardName;
                }
                else
                {
                    paymentTypeUid = new Guid(inputArgs.PaymentTypeUid);
                }

                // The consent is charged for the full requested amount against the resolved
                // merchant, not against inputArgs.MerchantId directly.
                api_CCSaleResponse saleResult = CallServiceEndPoint(CreditCardServiceCall.cardClient_ConsentAnnual_ProcPayment_Alt, consentId, paymentAmount, finalMerchantId) as api_CCSaleResponse;
                if (IsCreditCardServiceCallSuccessful(saleResult))
                {
                    if (saleResult != null && saleResult.TxApproved)
                    {
                        outArgs.RequiresVoiceAuth = false;
                        outArgs.ResponseMessage = saleResult.RespMsg;
                        outArgs.TransactionID = saleResult.TxID;
                        outArgs.TransactionCode = saleResult.TxnCode;
                        outArgs.AVSresult = saleResult.AVSresult;
                        outArgs.CVVresult = saleResult.CVVresult;
                        outArgs.IsPartialApproval = saleResult.IsPartialApproval;
                        outArgs.ResponseAuthorizedAmount = saleResult.ResponseAuthorizedAmount;
                        outArgs.ResponseBalanceAmount = saleResult.ResponseBalanceAmount;
                        outArgs.ResponseApprovedAmount = saleResult.ResponseApprovedAmount;

                        // Example: notes "Copay" become "Copay - Payment made with consent on
                        // file."; empty or null notes become the fixed sentence alone.
                        if (string.IsNullOrEmpty(notes))
                        {
                            notes = "Payment made with consent on file.";
                        }
                        else
                        {
                            notes = notes + " - Payment made with consent on file.";
                        }

                        // A partial approval records what was actually authorized: a request for
                        // 100.00 authorized at 60.00 gives 60.00, and that amount is used for the
                        // output, the Dralano posting and the history row.
                        decimal processedPaymentAmount = paymentAmount;
                        if (saleResult.IsPartialApproval)
                        {
                            processedPaymentAmount = saleResult.ResponseAuthorizedAmount;
                        }
                        outArgs.ProcessedPaymentAmount = processedPaymentAmount;

                        // The success step and the filled result arguments are logged before
                        // posting, so the log shows an approved charge even if the posting below
                        // fails.
                        AddWorkFlowLogStep("User successfully made a payment with consent");
                        AddWorkFlowLogSectionWithSteps("Result Arguments", outArgs);
                        

                        // The posting uses the processed amount and the card transaction id as its
                        // reference; when it returns false, no history row is written and
                        // DepositUid stays unset.
                        if (ApplyPaymentToDralano(accountResponsiblePartyUid, financialCenterUid, arBatchUid, processedPaymentAmount, saleResult.TxID.ToString(), appointmentUid, depositMacroUid, notes, paymentTypeUid, inputArgs.CardTypeName))
                        {
                            // The history is recorded against finalMerchantId, the merchant that
                            // was actually charged. The amount stored is processedPaymentAmount, so a
                            // partial approval records the authorized amount.
                            Guid dralanoCreditCardTransactionHistoryUid = InsertDralanoCreditCardTransactionHistory(accountResponsiblePartyUid, consentId, "Annual", finalMerchantId, processedPaymentAmount, applicationSubmittingPayment, saleResult);

                            // DepositUid receives the uid returned by
                            // InsertDralanoCreditCardTransactionHistory.
                            outArgs.DepositUid = dralanoCreditCardTransactionHistoryUid.ToString();
                        }
                    }
                    else if (saleResult != null)
                    {
                        // A response that came back but was not approved is a decline: the
                        // voice-authorization flag is passed through, and the vendor code is
                        // turned into a numeric code and message.
                        if (saleResult.RequiresVoiceAuth)
                        {
                            outArgs.RequiresVoiceAuth = true;
                        }

                        int codeAsNumeric;
                        string errorMessage;
                        string displayErrorMessage;

                        GetTxNotApprovedNumericCodeAndMessage(saleResult.TxnCode, out codeAsNumeric, out errorMessage, out displayErrorMessage);

                        // The error object gets the mapped message, the numeric code and the
                        // vendor's own response text; the display message built by the mapper is
                        // not passed on here.
                        UpdateErrorObject(errorMessage, codeAsNumeric, saleResult.RespMsg);

                    }
                }

                if (IsCreditCardError())
                {
                    LogErrorToDb();
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                LogErrorToDb();
            }
            return ResponseMessage;
        }

        /// <summary>
        /// Maps a vendor transaction code to a numeric code, a message and a display message. A
        /// null or blank code leaves errorCode 0, errorMessage empty and only the generic display
        /// text. Otherwise up to the first three characters are parsed as an int: "215ABC" gives
        /// 215 and "Lost or Stolen Card". Numbers outside the cases, such as 219 or 12 from "12",
        /// get the unknown-code message.
        /// </summary>
        public static void GetTxNotApprovedNumericCodeAndMessage(string txnCode, out int errorCode, out string errorMessage, out string displayErrorMessage)
        {
            errorCode = 0;
            errorMessage = string.Empty;
            displayErrorMessage = "Transaction was not approved by credit card vendor.";
            if (!string.IsNullOrWhiteSpace(txnCode))
            {
                // Math.Min keeps Substring in range for codes shorter than three characters: "20"
                // stays "20".
                string codeStr = txnCode.Substring(0, Math.Min(txnCode.Length, 3));
                // TryParse with the default style also accepts surrounding whitespace and a sign,
                // so "-12" parses as -12 and falls to the default case.
                if (int.TryParse(codeStr, out int code))
                {
                    errorCode = code;

                    switch (code)
                    {
                        case 200:
                            errorMessage = "Authorization Declined";
                            break;
                        case 201:
                            errorMessage = "Voice Authorization is required.";
                            break;
                        case 202:
                            errorMessage = "Hold - Call";
                            break;
                        case 203:
                            errorMessage = "Call Voice Operator";
                            break;
                        case 204:
                            errorMessage = "Invalid Card Number";
                            break;
                        case 205:
                            errorMessage = "Invalid Experation Date";
                            break;
                        case 206:
                            errorMessage = "Invalid ICA Number";
                            break;
                        case 207:
                            errorMessage = "Invalid ABA Number";
                            break;
                        case 208:
                            errorMessage = "Invalid PIN Number";
                            break;
                        case 209:
                            errorMessage = "Invalid Bank MID";
                            break;
                        case 210:
                            errorMessage = "Invalid Term Number";
                            break;
                        case 211:
                            errorMessage = "Invalid Amount";
                            break;
                        case 212:
                            errorMessage = "Invalid State CD";
                            break;
                        case 213:
                            errorMessage = "Invalid Transaction FMT";
                            break;
                        case 214:
                            errorMessage = "Call Voice Operator";
                            break;
                        case 215:
                            errorMessage = "Lost or Stolen Card";
                            break;
                        case 216:
                            errorMessage = "Invalid Pin";
                            break;
                        case 217:
                            errorMessage = "Over Credit Flr";
                            break;
                        case 218:
                            errorMessage = "*Request Denied*";
                            break;
                        case 220:
                            errorMessage = "Not Online to ??";
                            break;
                        case 221:
                            errorMessage = "Down - Please Retry";
                            break;
                        case 222:
                            errorMessage = "Authorization Declined";
                            break;
                        case 223:
                            errorMessage = "Invalid PIN Number";
                            break;
                        case 224:
                            errorMessage = "Authorization Declined";
                            break;
                        case 225:
                            errorMessage = "Card Not Allowed";
                            break;
                        case 298:
                            errorMessage = "Error - Retry";
                            break;
                        case 299:
                            errorMessage = "Error Error - Retry";
                            break;
                        default:
                            errorMessage = "Unknown credit card transaction numeric code '" + code.ToString() + "' encountered.";
                            break;
                    }
                }
                else if (string.Compare(codeStr.Substring(0, Math.Min(codeStr.Length, 2)), "AY", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    errorMessage = "xxxxxx Will always return a Y for the AVS response";
                }
                else
                {
                    // Non-numeric codes other than the one prefix above report the truncated
                    // prefix, so "XYZ123" is reported as 'XYZ'.
                    errorMessage = "Unknown credit card transaction numeric code '" + codeStr + "' encountered.";
                }
                // Two spaces join the generic sentence and the specific message, for example
                // "Transaction was not approved by credit card vendor.  Lost or Stolen Card".
                displayErrorMessage = displayErrorMessage + "  " + errorMessage;
            }
        }

        /// <summary>
        /// Fetches the receipt HTML for a consent in the fixed English language for the chosen
        /// recipient. The recipient text is trimmed and compared without case, and anything other
        /// than CUST or DUAL, including MERCH, goes to the merchant. A null RecipientEnumText makes
        /// Trim throw into the catch.
        /// </summary>
        public string GetConsentAnnualReceipt(string requestMessage, cyviRix.Framework.Interfaces.IDBContext idbContext)
        {
            try
            {
                GetConsentAnnualReceiptRequestType inputArgs = (GetConsentAnnualReceiptRequestType)InputArguments;
                GetConsentAnnualReceiptResponseType outArgs = (GetConsentAnnualReceiptResponseType)OutputArguments;

                int consentId = inputArgs.ConsentID;
                string recipientEnum = inputArgs.RecipientEnumText;

                int lang = (int)api_ReceiptLang.ENG;
                int recipient = (int)api_ReceiptRecipient.MERCH;
                if (string.Compare(inputArgs.RecipientEnumText.Trim(), "MERCH", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    recipient = (int)api_ReceiptRecipient.MERCH;
                }
                else if (string.Compare(inputArgs.RecipientEnumText.Trim(), "CUST", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    recipient = (int)api_ReceiptRecipient.CUST;
                }
                else if (string.Compare(inputArgs.RecipientEnumText.Trim(), "DUAL", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    recipient = (int)api_ReceiptRecipient.DUAL;
                }

                api_ReceiptQryResponse qryResult = CallServiceEndPoint(CreditCardServiceCall.cardClient_ReceiptGenerate_DS, consentId, lang, recipient) as api_ReceiptQryResponse;
                // The null test comes before the success check here, so a missing response is
                // never passed to IsCreditCardServiceCallSuccessful and ReceiptHtml stays unset.
                if (qryResult != null && IsCreditCardServiceCallSuccessful(qryResult))
                {
                    outArgs.ReceiptHtml = qryResult.ReceiptHtml;
                }
                if (IsCreditCardError())
                {
                    LogErrorToDb();
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                LogErrorToDb();
            }
            return ResponseMessage;
        }

        /// <summary>
        /// Sends the same receipt call, with the same language and recipient mapping, as
        /// GetConsentAnnualReceipt; the two return the same result for the same request.
        /// </summary>
        public string GetConsentAnnualReceipt_DS(string requestMessage, cyviRix.Framework.Interfaces.IDBContext idbContext)
        {
            try
            {
                GetConsentAnnualReceiptRequestType inputArgs = (GetConsentAnnualReceiptRequestType)InputArguments;
                GetConsentAnnualReceiptResponseType outArgs = (GetConsentAnnualReceiptResponseType)OutputArguments;

                int consentId = inputArgs.ConsentID;
                int lang = (int)api_ReceiptLang.ENG;
                int recipient = (int)api_ReceiptRecipient.MERCH;
                if (string.Compare(inputArgs.RecipientEnumText.Trim(), "MERCH", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    recipient = (int)api_ReceiptRecipient.MERCH;
                }
                else if (string.Compare(inputArgs.RecipientEnumText.Trim(), "CUST", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    recipient = (int)api_ReceiptRecipient.CUST;
                }
                else if (string.Compare(inputArgs.RecipientEnumText.Trim(), "DUAL", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    recipient = (int)api_ReceiptRecipient.DUAL;
                }

                api_ReceiptQryResponse qryResult = CallServiceEndPoint(CreditCardServiceCall.cardClient_ReceiptGenerate_DS, consentId, lang, recipient) as api_ReceiptQryResponse;
                if (qryResult != null && IsCreditCardServiceCallSuccessful(qryResult))
                {
                    outArgs.ReceiptHtml = qryResult.ReceiptHtml;
                }
                if (IsCreditCardError())
                {
                    LogErrorToDb();
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                LogErrorToDb();
            }
            return ResponseMessage;
        }

        /// <summary>
        /// Cancels one consent through the card service and passes back the service's success flag
        /// and cancelled id. The response fields stay unset when the service returns nothing or the
        /// call fails.
        /// </summary>
        public string CancelConsentAnnual()
        {
            try
            {
                CancelConsentAnnualRequestType inputArgs = (CancelConsentAnnualRequestType)InputArguments;
                CancelConsentAnnualResponseType outArgs = (CancelConsentAnnualResponseType)OutputArguments;

                InitializeWorkFlowLog(inputArgs, "Cancel Annual Consent");

                int consentId = inputArgs.ConsentID;

                api_ConsentAnnualCancelResponse cancelResult = CallServiceEndPoint(CreditCardServiceCall.cardClient_ConsentAnnual_Cancel, consentId) as api_ConsentAnnualCancelResponse;
                if (cancelResult != null && IsCreditCardServiceCallSuccessful(cancelResult))
                {
                    outArgs.CancelSuccess = cancelResult.CancelSuccess;
                    outArgs.CancelledConsentID = cancelResult.CancelledConsentID;
                }
                if (IsCreditCardError())
                {
                    LogErrorToDb();
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                LogErrorToDb();
            }
            return ResponseMessage;
        }

        /// <summary>
        /// Resolves the merchant to charge when the request gives none. An empty uid goes straight
        /// to the default merchant stored as a product parameter. Otherwise the financial center's
        /// MerchantId is used, and a blank value falls back to the default. Non-numeric stored
        /// values make int.Parse throw, which ends the payment request in its catch before any
        /// charge.
        /// </summary>
        private int GetMerchantIdFromFinancialCenterUid(Guid FinancialCenterUid)
        {
            int GetFinancialCenterDto(Guid financialCenterUid)
            {
                FinancialCenterFactory financialCenterFactory = new FinancialCenterFactory(DBObjectContext);
                // Looks up the first financial center whose FinancialCenterUid matches the
                // parameter.
                FinancialCenter financialCenter = financialCenterFactory.FindFirst("FinancialCenterUid = {0}", financialCenterUid);
                if (string.IsNullOrWhiteSpace(financialCenter.MerchantId))
                {
                    return GetDefaultMerchantId();
                }
                else
                {
                    return int.Parse(financialCenter.MerchantId);
                }
            }

            int GetDefaultMerchantId()
            {
                ListProductParameterFactory factory = new ListProductParameterFactory(DBObjectContext);
                // The default merchant is the integer value of a product parameter's StringValue,
                // looked up by its exact name.
                ListProductParameter listProductParameter = factory.FindFirst("ParameterName = {0}", "EasyPay WebWidgetMerchId");
                return int.Parse(listProductParameter.StringValue);
            }


            if (FinancialCenterUid == Guid.Empty)
            {
                return GetDefaultMerchantId();
            }
            else
            {
                return GetFinancialCenterDto(FinancialCenterUid);
            }
        }

        /// <summary>
        /// Doubles single quotes so a value stays inside the quoted filter literal: ab'c becomes
        /// ab''c. Null is returned as null, which AppendFormat writes as an empty string.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Deletes the first cache row for the responsible party and commits at once through
        /// SaveChanges; when there is no row it does nothing and saves nothing.
        /// </summary>
        private void DeleteArpAuthorizationCacheRow(Guid accountResponsiblePartyId)
        {
            AccountResponsiblePartyCreditCardAuthorizationCacheFactory factory = new AccountResponsiblePartyCreditCardAuthorizationCacheFactory(DBObjectContext);
            AccountResponsiblePartyCreditCardAuthorizationCache accountResponsiblePartyCreditCardAuthorizationCache = factory.FindFirst("AccountResponsiblePartyUid={0}", accountResponsiblePartyId);
            if (accountResponsiblePartyCreditCardAuthorizationCache != null)
            {
                accountResponsiblePartyCreditCardAuthorizationCache.Delete();
                this.DBObjectContext.SaveChanges();
            }
        }

        /// <summary>
        /// Reads a responsible party's cached consent list from the XML stored on its authorization
        /// cache row. A missing row, empty XML or XML that fails to deserialize all yield the empty
        /// container created first, so callers can test ConsentDetail.Any() without a null check. A
        /// deserialization failure is written only as a workflow log step and is not raised.
        /// </summary>
        private AccountResponsiblePartyConsentDetails GetAnnualConsentsFromCache(Guid accountResponsiblePartyId)
        {
            AccountResponsiblePartyConsentDetails returnItem = new AccountResponsiblePartyConsentDetails { ConsentDetail = new List<AccountResponsiblePartyConsentDetail>() };

            AccountResponsiblePartyCreditCardAuthorizationCacheFactory factory = new AccountResponsiblePartyCreditCardAuthorizationCacheFactory(DBObjectContext);
            AccountResponsiblePartyCreditCardAuthorizationCache accountResponsiblePartyCreditCardAuthorizationCache = factory.FindFirst("AccountResponsiblePartyUid={0}", accountResponsiblePartyId);
            if (accountResponsiblePartyCreditCardAuthorizationCache == null || string.IsNullOrEmpty(accountResponsiblePartyCreditCardAuthorizationCache.ConsentDetails))
            {
                return returnItem;
            }

            try
            {
                using (StringReader reader = new StringReader(accountResponsiblePartyCreditCardAuthorizationCache.ConsentDetails))
                {
                    // The serializer is built for the container type, whose attributes below
                    // define the expected element and attribute names.
                    XmlSerializer cacheSerializer = new XmlSerializer(typeof(AccountResponsiblePartyConsentDetails));
                    returnItem = cacheSerializer.Deserialize(reader) as AccountResponsiblePartyConsentDetails;
                }
            }
            catch (Exception ex)
            {
                // returnItem still holds the empty container here, because the failed Deserialize
                // never assigned it.
                AddWorkFlowLogStep(string.Format("Error trying to deserialize consent details. {0}", ex.Message));
            }

            return returnItem;
        }

        /// <summary>
        /// Expected XML: a root element of this name holding repeated
        /// AccountResponsiblePartyConsentDetail child elements, with the consent fields as
        /// attributes on each child.
        /// </summary>
        [XmlRoot(ElementName = "AccountResponsiblePartyConsentDetails")]
        public class AccountResponsiblePartyConsentDetails
        {
            /// <summary>
            /// XmlElement on the list makes the entries direct children of the root with no wrapper
            /// element; an XML document with no entries deserializes with this list empty or
            /// missing.
            /// </summary>
            [XmlElement(ElementName = "AccountResponsiblePartyConsentDetail")]
            public List<AccountResponsiblePartyConsentDetail> ConsentDetail { get; set; }
        }

        /// <summary>
        /// One cached consent: the numeric attributes must parse as int or decimal or the whole
        /// document fails to deserialize, while dates and card fields are kept as text.
        /// </summary>
        public class AccountResponsiblePartyConsentDetail
        {
            /// <summary>
            /// Holds any text content of the element; the handlers in this class read only the
            /// attributes.
            /// </summary>
            [XmlText]
            public string Value { get; set; }
            [XmlAttribute]
            public int MerchantId { get; set; }
            [XmlAttribute]
            public int ConsentId { get; set; }
            [XmlAttribute]
            public decimal Amount { get; set; }
            [XmlAttribute]
            public string ExpirationDate { get; set; }
            /// <summary>
            /// Kept as text and parsed by Convert.ToDateTime where the handlers sort by it, so its
            /// format must suit the current culture.
            /// </summary>
            [XmlAttribute]
            public string CreatedOn { get; set; }
            [XmlAttribute]
            public decimal LimitLifeTime { get; set; }
            [XmlAttribute]
            public decimal LimitPerCharge { get; set; }
            /// <summary>
            /// Copied out as RemainingInConsent by both on-file handlers.
            /// </summary>
            [XmlAttribute]
            public decimal Remaining { get; set; }
            [XmlAttribute]
            public string AcctMask { get; set; }
            /// <summary>
            /// Passed through unchanged as ExpDate by both on-file handlers.
            /// </summary>
            [XmlAttribute]
            public string CardExpDate { get; set; }
            /// <summary>
            /// Used both as CardTypeClearingHouse and as the input to the payment-type lookup.
            /// </summary>
            [XmlAttribute]
            public string CardType { get; set; }

        }
    }
}
