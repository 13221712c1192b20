/*
 * Queries the card service for consent records and maps each returned record into the caller's
 * response type. Both public methods follow the same path: cast the base class's InputArguments
 * and OutputArguments to the method's own request and response types, call CallServiceEndPoint,
 * check the result with IsCreditCardServiceCallSuccessful, and copy each record across. Each
 * copied record also gets responsible-party names from GetResponsiblePartyFirstAndLastName.
 * Exceptions are caught and logged with LogError and LogErrorToDb. Either way the method returns
 * the base class's ResponseMessage.
 */
using System;

using FrameworkBO.CardProc;

namespace FrameworkBO.Util.CreditCard
{
    /// <summary>
    /// Keeps no state of its own; all input, output and logging go through CreditCardBase.
    /// </summary>
    internal class EasyPayQuery : CreditCardBase
    {
        #region Constructors

        public EasyPayQuery()
        { }

        /// <summary>
        /// Hands the call context and request message to the base class, which the query methods
        /// later read back as InputArguments.
        /// </summary>
        public EasyPayQuery(string className, string methodName, string requestMessage, cyviRix.Framework.Interfaces.IDBContext idbContext) :
            base(className, methodName, requestMessage, idbContext)
        {
        }

        #endregion

        #region Public Methods

        //Gets the General Consent
        public string GetConsentGeneralQuery()
        {
            // Any exception in this block is logged and does not propagate. That includes an
            // invalid cast when the arguments are not the expected request and response types. The
            // caller still gets ResponseMessage.
            try
            {
                //Input Parameters
                GetConsentGeneralQueryRequestType inArgs = (GetConsentGeneralQueryRequestType)InputArguments;

                //Output Parameters
                GetConsentGeneralQueryResponseType outArgs = (GetConsentGeneralQueryResponseType)OutputArguments;

                //Start/End Date...
                //start date cannot be greater than the end date.
                DateTime startDate = inArgs.StartDate;
                // Dates on or before 1900-01-01, including an unset DateTime, count as "no value"
                // in every check below.
                DateTime endDate = inArgs.EndDate;
                //adjust the value for end date without error.
                if (DateTime.Compare(endDate, new DateTime(1900, 1, 1)) > 0 && DateTime.Compare(startDate, endDate) > 0)
                    endDate = startDate;

                // The filter starts with a fixed clause, and each optional clause is appended
                // after "&&". Single quotes in string values are doubled before they are inserted.
                string queryString = "(A=-1)";

                if (!string.IsNullOrWhiteSpace(inArgs.RPGUID))
                    queryString += string.Format("&&(J='{0}')", inArgs.RPGUID.Replace("'", "''"));

                // This is a strict greater-than on the start date, formatted as MM/dd/yyyy with no
                // time part.
                if (DateTime.Compare(startDate, new DateTime(1900, 1, 1)) > 0)
                    queryString += string.Format("&&(B>'{0}')", startDate.ToString("MM/dd/yyyy"));

                // The end bound is the day after the end date with a strict less-than, so the
                // whole end day is included. Example: end 03/10 14:30 gives C<'03/11/yyyy'.
                if (DateTime.Compare(endDate, new DateTime(1900, 1, 1)) > 0)
                    queryString += string.Format("&&(C<'{0}')", endDate.Date.AddDays(1).ToString("MM/dd/yyyy"));

                if (DateTime.Compare(inArgs.CreatedOn, new DateTime(1900, 1, 1)) > 0)
                    queryString += string.Format("&&(E>'{0}')", inArgs.CreatedOn.ToString("MM/dd/yyyy"));

                // Names use a LIKE prefix pattern, so "Smi" matches any value starting with Smi.
                if (!string.IsNullOrWhiteSpace(inArgs.AccountHolderLastName))
                    queryString += string.Format("&&(D LIKE '{0}%')", inArgs.AccountHolderLastName.Replace("'", "''"));

                if (!string.IsNullOrWhiteSpace(inArgs.AccountHolderFirstName))
                    queryString += string.Format("&&(K LIKE '{0}%')", inArgs.AccountHolderFirstName.Replace("'", "''"));

                // Cancelled records are hidden by default. The clause is added only when
                // DisplayCancelled is false.
                if (!inArgs.DisplayCancelled)  //so we do NOT display cancelled.. hide those guys
                    queryString += string.Format("&&(H='{0}')", "true");
                
                // When expired records are hidden, C must be later than today's date.
                if (!inArgs.DisplayExpired)  //so we do NOT display expired
                    queryString += string.Format("&&(C>'{0}')", DateTime.Now.ToString("MM/dd/yyyy"));

                // Trimmed, case-insensitive mapping: ALL → -1, ANNUAL → 1, ONE TIME → 2, RECURRING
                // → 3, SUBSCRIPTION → 4. Any other text keeps -1. A null ConsentType throws at
                // Trim and is handled by the catch block.
                int consentType = -1;  //ALL UNASSIGNED CONSENT TYPES
                if (string.Compare(inArgs.ConsentType.Trim(), "ALL", StringComparison.InvariantCultureIgnoreCase) == 0)
                    consentType = -1;
                else if (string.Compare(inArgs.ConsentType.Trim(), "ANNUAL", StringComparison.InvariantCultureIgnoreCase) == 0)
                    consentType = 1;
                else if (string.Compare(inArgs.ConsentType.Trim(), "ONE TIME", StringComparison.InvariantCultureIgnoreCase) == 0)
                    consentType = 2;
                else if (string.Compare(inArgs.ConsentType.Trim(), "RECURRING", StringComparison.InvariantCultureIgnoreCase) == 0)
                    consentType = 3;
                else if (string.Compare(inArgs.ConsentType.Trim(), "SUBSCRIPTION", StringComparison.InvariantCultureIgnoreCase) == 0)
                    consentType = 4;

                // The consent-type clause is always added, even when the value is -1.
                queryString += string.Format("&&(G={0})", consentType.ToString());
                
                if (!string.IsNullOrWhiteSpace(inArgs.CustomerReferenceID))
                    queryString += string.Format("&&(F='{0}')", inArgs.CustomerReferenceID.Replace("'", "''"));

                // The ConsentID filter applies only to positive IDs, so 0 means "any".
                if (inArgs.ConsentID > 0)
                    queryString += string.Format("&&(Z='{0}')", inArgs.ConsentID.ToString());

                const CreditCardServiceCall serviceCall = CreditCardServiceCall.cardClient_ConsentGeneral_Query;
                // The "as" cast yields null if the service returns some other type. The null check
                // below covers that case.
                api_ConsentGeneralQryResponse response = CallServiceEndPoint(serviceCall, queryString) as api_ConsentGeneralQryResponse;

                if (IsCreditCardServiceCallSuccessful(response))
                {
                    if (response != null && response.NumRecords > 0)
                    {
                        outArgs.NumRecords = response.NumRecords;
                        int index = 0;
                        // The array is sized from Consents.Length, and the loop fills it in the
                        // service's order.
                        outArgs.ConsentGeneral = new ConsentGeneralResponseType[response.Consents.Length];
                        foreach (api_ConsentGeneral consent in response.Consents)
                        {
                            outArgs.ConsentGeneral[index] = new ConsentGeneralResponseType
                            {
                                ID = consent.ID,
                                ConsentType = consent.ConsentType,
                                AcctHolderID = consent.AcctHolderID,
                                AcctNo = consent.AcctNo,
                                CustID = consent.CustID,
                                MerchID = consent.MerchID,
                                AcctHolderLastName = consent.AcctHolderLastName,
                                AcctHolderFirstName = consent.AcctHolderFirstName,
                                CustomerRefID = consent.CustomerRefID,
                                RPGUID = consent.RPGUID,
                                ServiceDescrip = consent.ServiceDescrip,
                                IsEnabled = consent.IsEnabled,
                                StartDate = consent.StartDate,
                                EndDate = consent.EndDate,
                                NumDays = consent.NumDays,
                                AuthTxID = consent.AuthTxID,
                                CreatedOn = consent.CreatedOn,
                                CreatedBy = consent.CreatedBy,
                                ModifiedOn = consent.ModifiedOn,
                                ModifiedBy = consent.ModifiedBy
                            };
                            string respPartyLastName, respPartyFirstName;
                            // Makes one lookup per consent, keyed by the record's RPGUID and
                            // CustomerRefID. The names come back through out parameters.
                            GetResponsiblePartyFirstAndLastName(consent.RPGUID, consent.CustomerRefID, out respPartyLastName, out respPartyFirstName);
                            outArgs.ConsentGeneral[index].RespPartyLastName = respPartyLastName;
                            // The post-increment moves index on only after the current slot is
                            // finished.
                            outArgs.ConsentGeneral[index++].RespPartyFirstName = respPartyFirstName;
                        }
                    }
                    else
                    {
                    // With no records, only NumRecords is set. ConsentGeneral keeps whatever it
                    // held before.
                    outArgs.NumRecords = 0;
                }
                }
                // Runs whether or not the service call succeeded, so a card error flagged by the
                // base class is always written to the database.
                if (IsCreditCardError())
                    LogErrorToDb();
            }
            catch (Exception ex)
            {
                LogError(ex);
                LogErrorToDb();
            }
            // Returns the base class's ResponseMessage on success, failure and exception alike.
            return ResponseMessage;
        }

        //Gets the consents whose cards are expiring
        public string GetConsentExpiringQuery()
        {
            try
            {
                //Input Parameters
                GetConsentExpiringQueryRequestType inArgs = (GetConsentExpiringQueryRequestType)InputArguments;

                //Output Parameters
                GetConsentExpiringQueryResponseType outArgs = (GetConsentExpiringQueryResponseType)OutputArguments;
                
                // This query takes no filter string. The day count goes straight to the service
                // call.
                int iNumDaysRemaining = inArgs.NumberOfDaysRemaining;

                const CreditCardServiceCall serviceCall = CreditCardServiceCall.cardClient_ConsentsExpiringCards;
                // As in the general query, a response of an unexpected type becomes null.
                api_ConsentsExpiringCardsQryResponse response = CallServiceEndPoint(serviceCall, iNumDaysRemaining) as api_ConsentsExpiringCardsQryResponse;

                if (IsCreditCardServiceCallSuccessful(response))
                {
                if (response != null && response.NumRecords > 0)
                {
                    outArgs.NumRecords = response.NumRecords;
                        // This array is sized from NumRecords, and records are written in the
                        // order the service returned them in Consents.
                        outArgs.ConsentExpiring = new ConsentExpiringResponseType[response.NumRecords];
                        int index = 0;
                    foreach (api_ConsentsExpiringCards consent in response.Consents)
                    {
                            outArgs.ConsentExpiring[index] = new ConsentExpiringResponseType
                        {
                            AcctHolderFirstName = consent.AcctHolderFirstName,
                            AcctHolderID = consent.AcctHolderID,
                            AcctHolderLastName = consent.AcctHolderLastName,
                            AcctNo = consent.AcctNo,
                            CardExpDate = consent.CardExpDate,
                            CardExpDateMMYY = consent.CardExpDateMMYY,
                            ConsentType = consent.ConsentType,
                            CreatedBy = consent.CreatedBy,
                            CreatedByOrigin = consent.CreatedByOrigin,
                            CreatedOn = consent.CreatedOn,
                            CustID = consent.CustID,
                            CustRefID = consent.CustomerRefID,
                            EndDate = consent.EndDate,
                            ID = consent.ID,
                            IsEnabled = consent.IsEnabled,
                            MerchID = consent.MerchID,
                            ModifiedOn = consent.ModifiedOn,
                            RPGUID = consent.RPGUID,
                            ServiceDescrip = consent.ServiceDescrip,
                            StartDate = consent.StartDate,
                        };
                        string respPartyLastName, respPartyFirstName;
                        // Adds the responsible-party names the same way the general query does,
                        // with one lookup per consent.
                        GetResponsiblePartyFirstAndLastName(consent.RPGUID, consent.CustomerRefID, out respPartyLastName, out respPartyFirstName);
                        outArgs.ConsentExpiring[index].RespPartyLastName = respPartyLastName;
                        outArgs.ConsentExpiring[index++].RespPartyFirstName = respPartyFirstName;
                    }
                }
                else
                {
                    // Zero records leaves ConsentExpiring untouched and sets only the count.
                    outArgs.NumRecords = 0;
                }
                }
                // Logs any card error flagged during the call, even after a failed service
                // response.
                if (IsCreditCardError())
                    LogErrorToDb();
            }
            catch (Exception ex)
            {
                LogError(ex);
                LogErrorToDb();
            }
            return ResponseMessage;
        }
        #endregion
    }
}
