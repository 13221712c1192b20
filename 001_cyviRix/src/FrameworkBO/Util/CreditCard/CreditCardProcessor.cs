/*
 * Gets credit-card consent data and processes consent payments through a CreditCardRepository,
 * which is opened and disposed once per call. Each call opens the repository with the user or
 * batch owner it is given. Annual consents come back as flat records. AnnualConsentResponse groups
 * them first by account responsible party, then by merchant id, into lists of
 * AccountResponsiblePartyConsentDetail. Each level sums totals and lists ids from the level below.
 * Consents on file go into a flat AccountResponsiblePartyConsentDetailList instead. Both lists can
 * render their details as XML.
 */
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Reporting;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace FrameworkBO.Util.CreditCard
{
    /// <summary>
    /// Wraps each repository call so that a CreditCardException is caught and stored, not thrown.
    /// After the first stored error, every public method on this instance returns an empty result
    /// without calling the repository. In this class, only the constructor clears the error.
    /// </summary>
    public class EZPayProcessor : ICreditCardProcessor
    {
        /// <summary>
        /// Passed to every CreditCardRepository this class creates; the repository instances
        /// themselves are never kept between calls.
        /// </summary>
        IDBContext _dbContext = null;

        public EZPayProcessor(IDBContext dbContext)
        {
            _dbContext = dbContext;
            _error = null;
        }

        /// <summary>
        /// Holds the first caught CreditCardException. Callers should read Error after a call,
        /// because an empty Guid or empty list can mean either "nothing found" or "failed".
        /// </summary>
        CreditCardException _error = null;
        public CreditCardException Error { get { return _error; } }

        /// <summary>
        /// Returns the deposit id from the repository, or Guid.Empty if an error is already stored
        /// or this call stores one. Exceptions other than CreditCardException are not caught and
        /// reach the caller.
        /// </summary>
        public Guid ProcessConsentPayment(Guid accountResponsiblePartyUid, int consentId, int processAsMerchantId, decimal payAmount, Guid batchUid, Guid userUid, string cardType)
        {
            if (_error != null) // Only throw exception in this method once unless explicit action is taken, reset to null
            {
                return Guid.Empty;
            }
            try
            {
                // The using block disposes the repository even when the call throws.
                using (var repositoryArpDetail = new CreditCardRepository(_dbContext, userUid))
                {
                    var depositUid = repositoryArpDetail.ConsentAnnualProcessPaymentReturnDepositId(accountResponsiblePartyUid, consentId, processAsMerchantId, payAmount, 0, batchUid, cardType);
                    return depositUid;
                }
            }
            catch (CreditCardException creditCardException)
            {
                _error = creditCardException;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Gets the annual consents that match the optional filters and keeps only the enabled
        /// ones, grouped by party and merchant. On a stored error, or when nothing matches, it
        /// returns an empty AnnualConsentResponse rather than null.
        /// </summary>
        public AnnualConsentResponse GetAnnualConsentsCustom(int? merchantId, int? consentId, Guid? accountResponsiblePartyId, Guid batchOwner, WorkflowLog workflowLog)
        {
            var myWorkflowLog = WorkflowLog.Create("EZPayProcessor.GetAnnualConsentsCustom", workflowLog);
            var response = new AnnualConsentResponse();
            if (_error != null) // Only throw exception in this method once unless explicit action is taken, reset to null
            {
                return response;
            }
            try
            {
                using (var repositoryArpDetail = new CreditCardRepository(_dbContext, batchOwner))
                {
                    var annualConsentsFromService = repositoryArpDetail.GetAnnualConsentsCustom(merchantId, consentId, accountResponsiblePartyId, myWorkflowLog);
                    // The logged count is taken before the IsEnabled filter, so it can be higher
                    // than the number of consents in the response.
                    myWorkflowLog.Add($"annualConsentsFromService.Length: {annualConsentsFromService.Length}", true);

                    if (annualConsentsFromService.Length == 0)
                    {
                        return response;
                    }

                    foreach (var cl in annualConsentsFromService)
                    {
                        if (cl.IsEnabled)
                        {
                            // Grouping happens inside Add. A record whose party uid is not a valid
                            // Guid makes Guid.Parse throw FormatException, which this method does
                            // not catch.
                            response.Add(cl);
                        }
                    }
                    return response;
                }
            }
            catch (CreditCardException creditCardException)
            {
                _error = creditCardException;
                myWorkflowLog.Add($"CreditCardException: {creditCardException.Message}", true);
            }
            return response;
        }

        /// <summary>
        /// Builds one detail per consent on file for the party. The merchantId argument is not used
        /// in this method.
        /// </summary>
        public AccountResponsiblePartyConsentDetailList GetAnnualConsentsOnFile(int merchantId, Guid batchOwner, Guid accountResponsiblePartyUid)
        {
            var accountResponsiblePartyConsentDetailList = new AccountResponsiblePartyConsentDetailList();

            if (_error != null) // Only throw exception in this method once unless explicit action is taken, reset to null
            {
                return accountResponsiblePartyConsentDetailList;
            }
            try
            {
                using (var repositoryArpDetail = new CreditCardRepository(_dbContext, batchOwner))
                {
                    var response = repositoryArpDetail.AreConsentAnnualsOnFile(accountResponsiblePartyUid);

                    // A null or empty repository result leaves the returned list empty. It never
                    // returns null.
                    if (response != null && response.Any())
                    {
                        foreach (var r in response)
                        {
                            // The value read here is PerChargeLimit, whatever the local's name
                            // says.
                            decimal lifeTimeLimit = r.PerChargeLimit;
                            decimal remainingInConsent = r.RemainingInConsent;
                            // Takes the smaller of the two amounts. For example, with a per-charge
                            // limit of 500 and 320 left in the consent, the amount is 320. With
                            // 200 left and a limit of 150, it is 150.
                            decimal useableAmount = remainingInConsent < lifeTimeLimit ? remainingInConsent : lifeTimeLimit; // Lesser of
                            var accountResponsiblePartyConsentDetail = new AccountResponsiblePartyConsentDetail
                            {
                                ConsentId = r.ConsentId,
                                Amount = useableAmount,
                                ExpirationDate = r.ExpDate,
                                CardType = r.CardTypeClearingHouse
                            };
                            accountResponsiblePartyConsentDetailList.Push(accountResponsiblePartyConsentDetail);
                        }
                    }
                }
            }
            catch (CreditCardException creditCardException)
            {
                _error = creditCardException;
            }
            return accountResponsiblePartyConsentDetailList;
        }
    }
    /// <summary>
    /// The constructor is internal, so only code in this assembly can create this exception.
    /// </summary>
    public class CreditCardProcessorException : ApplicationException
    {
        internal CreditCardProcessorException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The fields and the constructor are internal, so outside code can only read these details
    /// through ToXElement and IsConsentExpired. It obtains them from the list and aggregate classes
    /// here.
    /// </summary>
    public class AccountResponsiblePartyConsentDetail
    {
        internal int MerchantId;
        internal int ConsentId;
        internal decimal Amount;
        internal string ExpirationDate;
        internal string CreatedOn;
        internal decimal LimitLifeTime;
        internal decimal LimitPerCharge;
        internal decimal Remaining;
        internal string AcctMask;
        internal string CardExpDate;
        internal string CardType;

        internal AccountResponsiblePartyConsentDetail()
        {
        }

        public XElement ToXElement()
        {
            // The element's text content is the consent id. The same id is also written as the
            // ConsentId attribute.
            var xmlElement = new XElement("AccountResponsiblePartyConsentDetail", ConsentId.ToString());

            var merchantId = new XAttribute("MerchantId", MerchantId);
            var consentId = new XAttribute("ConsentId", ConsentId);
            // Decimal values are formatted with the current culture. The decimal separator in the
            // XML therefore depends on the thread's culture.
            var amount = new XAttribute("Amount", Amount.ToString());
            // A null string value here makes the XAttribute constructor throw. A detail created
            // without CreatedOn, AcctMask or CardExpDate writes those attributes as empty strings.
            var expirationDate = new XAttribute("ExpirationDate", ExpirationDate);
            var createdOn = new XAttribute("CreatedOn", CreatedOn ?? string.Empty);
            var limitLifeTime = new XAttribute("LimitLifeTime", LimitLifeTime.ToString());
            var limitPerCharge = new XAttribute("LimitPerCharge", LimitPerCharge.ToString());
            var remaining = new XAttribute("Remaining", Remaining.ToString());
            var acctMask = new XAttribute("AcctMask", AcctMask ?? string.Empty);
            var cardExpDate = new XAttribute("CardExpDate", CardExpDate ?? string.Empty);
            var cardType = new XAttribute("CardType", CardType);

            xmlElement.Add(merchantId);
            xmlElement.Add(consentId);
            xmlElement.Add(amount);
            xmlElement.Add(expirationDate);
            xmlElement.Add(createdOn);
            xmlElement.Add(limitLifeTime);
            xmlElement.Add(limitPerCharge);
            xmlElement.Add(remaining);
            xmlElement.Add(acctMask);
            xmlElement.Add(cardExpDate);
            xmlElement.Add(cardType);

            return xmlElement;
        }

        /// <summary>
        /// Returns true only when ExpirationDate parses as a date at or before the current local
        /// time. A null, empty or unparseable date counts as not expired.
        /// </summary>
        public bool IsConsentExpired()
        {
            var expirationDate = ExpirationDate;

            if (string.IsNullOrEmpty(expirationDate))
            {
                return false;
            }

            // TryParse uses the current culture's date formats.
            var isParsed = DateTime.TryParse(expirationDate, out var actualDate);

            if (!isParsed)
            {
                return false;
            }

            return actualDate <= DateTime.Now;
        }
    }

    /// <summary>
    /// Top-level grouping of annual consents, keyed by account responsible party uid. Every total
    /// and list is recomputed from the nested aggregates each time the property is read.
    /// </summary>
    public class AnnualConsentResponse
    {
        /// <summary>
        /// Adding the first record for a party creates that party's aggregate. Later records go to
        /// the existing one. Because records are routed by the same uid they carry, the
        /// party-mismatch check in the aggregate does not fire on this path.
        /// </summary>
        public void Add(ConsentAnnualQueryCustomResultResponseType consentAnnualQueryCustomResultResponseType)
        {
            Guid accountResponsiblePartyUid = Guid.Parse(consentAnnualQueryCustomResultResponseType.AccountResponsiblePartyUid);
            string accountResponsiblePartyExternalId = consentAnnualQueryCustomResultResponseType.CustomerRefID;

            if (!AnnualConsentAggregatesByArp.ContainsKey(accountResponsiblePartyUid))
            {
                // The external id comes from the first record seen for this party. CustomerRefID
                // values on later records for the same party are ignored.
                AnnualConsentAggregatesByArp[accountResponsiblePartyUid] = new AnnualConsentAggregateByAccountResponsibleParty(accountResponsiblePartyUid, accountResponsiblePartyExternalId);
            }

            var agArp = AnnualConsentAggregatesByArp[accountResponsiblePartyUid];
            agArp.Add(consentAnnualQueryCustomResultResponseType);
        }

        public Dictionary<Guid, AnnualConsentAggregateByAccountResponsibleParty> AnnualConsentAggregatesByArp { get; } = new Dictionary<Guid, AnnualConsentAggregateByAccountResponsibleParty>();

        public decimal TotalAmount
        {
            get
            {
                // Adds up each party's total, which in turn is the sum of Remaining over all its
                // consents.
                return AnnualConsentAggregatesByArp.Values.Sum(agArp => agArp.TotalAmount);
            }
        }

        public List<int> ConsentList
        {
            get
            {
                // Not made distinct, so a consent id added twice appears twice, in ascending
                // order.
                return AnnualConsentAggregatesByArp.Values.SelectMany(agArp => agArp.ConsentList).OrderBy(consent => consent).ToList();
            }
        }

        public List<int> MerchantIdList
        {
            get
            {
                // Distinct and ascending. For example, parties with merchants {3, 7} and {7, 2}
                // give [2, 3, 7].
                return AnnualConsentAggregatesByArp.Values.SelectMany(agArp => agArp.MerchantIdList).Distinct().OrderBy(merchantId => merchantId).ToList();
            }
        }

        public List<Guid> AccountResponsiblePartyUidList
        {
            get
            {
                // Distinct, but in dictionary enumeration order rather than sorted.
                return AnnualConsentAggregatesByArp.Values.SelectMany(agArp => agArp.AccountResponsiblePartyUidList).Distinct().ToList();
            }
        }
    }

    /// <summary>
    /// Second level of grouping. It holds the consents of one party, keyed by merchant id.
    /// </summary>
    public class AnnualConsentAggregateByAccountResponsibleParty
    {
        public Dictionary<int, AnnualConsentAggregateByMerchantId> AnnualConsentAggregatesByMerchantId { get; } = new Dictionary<int, AnnualConsentAggregateByMerchantId>();
 
        public AnnualConsentAggregateByAccountResponsibleParty(Guid accountResponsiblePartyUid, string accountResponsiblePartyExternalId)
        {
            AccountResponsiblePartyUid = accountResponsiblePartyUid;
            AccountResponsiblePartyExternalId = accountResponsiblePartyExternalId;
        }
        public Guid AccountResponsiblePartyUid { get; }
        public string AccountResponsiblePartyExternalId { get; }

        public void Add(ConsentAnnualQueryCustomResultResponseType consentAnnualQueryCustomResultResponseType)
        {
            var accountResponsiblePartyUid = Guid.Parse(consentAnnualQueryCustomResultResponseType.AccountResponsiblePartyUid);

            // Guards against adding a record to the wrong party's aggregate when Add is called
            // directly.
            if (accountResponsiblePartyUid != AccountResponsiblePartyUid)
            {
                throw new DeveloperException($"Attempting to add Response with ARP: {accountResponsiblePartyUid} into Aggregate with ARP: {AccountResponsiblePartyUid}");
            }
            int merchantId = consentAnnualQueryCustomResultResponseType.MerchId;

            if (!AnnualConsentAggregatesByMerchantId.ContainsKey(merchantId))
            {
                // The int merchant id is converted to short through a string. A merchant id
                // outside −32768..32767 makes short.Parse throw OverflowException.
                AnnualConsentAggregatesByMerchantId[merchantId] = new AnnualConsentAggregateByMerchantId(short.Parse(merchantId.ToString()));
            }

            var agMerchant = AnnualConsentAggregatesByMerchantId[merchantId];
            agMerchant.Add(consentAnnualQueryCustomResultResponseType);
        }

        public decimal TotalAmount
        {
            get
            {
                return AnnualConsentAggregatesByMerchantId.Values.Sum(abm => abm.TotalAmount);
            }
        }

        /// <summary>
        /// Number of consents for all merchants
        /// </summary>
        public int TotalNumberOfConsents
        {
            get
            {
                return AnnualConsentAggregatesByMerchantId.Values.Sum(abm => abm.TotalNumberOfConsents);
            }
        }

        /// <summary>
        /// List of consentIds aggregated for all merchants
        /// </summary>
        public List<int> ConsentList
        {
            get
            {
                return AnnualConsentAggregatesByMerchantId.Values.SelectMany(agMerchant => agMerchant.ConsentList).OrderBy(consent => consent).ToList();
            }
        }

        public List<int> MerchantIdList
        {
            get
            {
                return AnnualConsentAggregatesByMerchantId.Values.SelectMany(agMerchant => agMerchant.MerchantIdList).Distinct().OrderBy(merchantId => merchantId).ToList();
            }
        }

        public List<Guid> AccountResponsiblePartyUidList
        {
            get
            {
                // This aggregate covers only one party, so its list always has exactly that one
                // uid.
                return new List<Guid>() { AccountResponsiblePartyUid };
            }
        }
    }

    /// <summary>
    /// Lowest level of grouping. It turns each record for one merchant into an
    /// AccountResponsiblePartyConsentDetail and keeps them in the order they were added.
    /// </summary>
    public class AnnualConsentAggregateByMerchantId
    {
        List<AccountResponsiblePartyConsentDetail> _consentDetailList = new List<AccountResponsiblePartyConsentDetail>();
        public AnnualConsentAggregateByMerchantId(short merchantId)
        {
            MerchantId = merchantId;
        }
        public short MerchantId { get; }

        public void Add(ConsentAnnualQueryCustomResultResponseType consentAnnualQueryCustomResultResponseType)
        {
            int merchantId = consentAnnualQueryCustomResultResponseType.MerchId;

            // The short MerchantId is widened to int for this comparison. A record routed by its
            // own MerchId always passes.
            if (merchantId != MerchantId)
            {
                throw new DeveloperException($"Attempting to add Response with MerchantId: {merchantId} into Aggregate with MerchantId: {MerchantId}");
            }

            // Amount and LimitPerCharge both take the record's per-charge limit. Dates are stored
            // as invariant-culture strings, which IsConsentExpired later parses back with the
            // current culture.
            var accountResponsiblePartyConsentDetail = new AccountResponsiblePartyConsentDetail
            {
                MerchantId = consentAnnualQueryCustomResultResponseType.MerchId,
                ConsentId = consentAnnualQueryCustomResultResponseType.ConsentId,
                Amount = consentAnnualQueryCustomResultResponseType.LimitPerCharge,
                ExpirationDate = consentAnnualQueryCustomResultResponseType.EndDate.ToString(CultureInfo.InvariantCulture),
                CreatedOn = consentAnnualQueryCustomResultResponseType.CreatedOn.ToString(CultureInfo.InvariantCulture),
                LimitLifeTime = consentAnnualQueryCustomResultResponseType.LimitLifeTime,
                LimitPerCharge = consentAnnualQueryCustomResultResponseType.LimitPerCharge,
                Remaining = consentAnnualQueryCustomResultResponseType.Remaining,
                AcctMask = consentAnnualQueryCustomResultResponseType.AcctMask,
                CardExpDate = consentAnnualQueryCustomResultResponseType.CardExpDate,
                CardType = consentAnnualQueryCustomResultResponseType.CardType
            };

            _consentDetailList.Add(accountResponsiblePartyConsentDetail);
        }

        /// <summary>
        /// Builds the same XML layout as AccountResponsiblePartyConsentDetailList.ToXml. A detail
        /// with a null ExpirationDate or CardType makes ToXElement throw.
        /// </summary>
        public string ToXml()
        {
            var xElement = new XElement("AccountResponsiblePartyConsentDetails");
            foreach (var acp in _consentDetailList)
            {
                xElement.Add(acp.ToXElement());
            }
            var xDocument = new XDocument(xElement);
            return xDocument.ToString();
        }

        public decimal TotalAmount
        {
            get
            {
                // Sums Remaining, not Amount. Two consents with 80 and 45 remaining give 125. An
                // empty aggregate gives 0.
                return _consentDetailList.Sum(rt => rt.Remaining);
            }
        }

        public List<int> ConsentList
        {
            get
            {
                return _consentDetailList.Select(rt => rt.ConsentId).OrderBy(ag => ag).ToList();
            }
        }

        public List<int> MerchantIdList
        {
            get
            {
                return _consentDetailList.Select(rt => rt.MerchantId).Distinct().OrderBy(mi => mi).ToList();
            }
        }

        private static Guid ConvertToGuid(string accountResponsiblePartyUidAsString)
        {
            bool isValid = Guid.TryParse(accountResponsiblePartyUidAsString, out var guid);
            if (!isValid)
            {
                return Guid.Empty;
            }
            return guid;
        }

        /// <summary>
        /// Returns the internal list itself, not a copy. Adding to it or removing from it changes
        /// the totals above.
        /// </summary>
        public List<AccountResponsiblePartyConsentDetail> AccountResponsiblePartyConsentDetailList
        {
            get { return _consentDetailList; }
        }

        public int TotalNumberOfConsents
        {
            get => _consentDetailList.Count;
        }
    }

    /// <summary>
    /// Flat, stack-like collection filled by GetAnnualConsentsOnFile. Push adds to the end, and Pop
    /// takes from the end.
    /// </summary>
    public class AccountResponsiblePartyConsentDetailList
    {
        List<AccountResponsiblePartyConsentDetail> _consentDetailList = new List<AccountResponsiblePartyConsentDetail>();
        internal AccountResponsiblePartyConsentDetailList()
        {
        }

        public Guid AccountResponsiblePartyId { get; set; }
        public string ExternalId { get; set; }

        public void Push(AccountResponsiblePartyConsentDetail accountResponsiblePartyConsentDetail)
        {
            _consentDetailList.Add(accountResponsiblePartyConsentDetail);
        }

        /// <summary>
        /// Removes and returns the most recently pushed detail. It returns null, not an exception,
        /// when the list is empty.
        /// </summary>
        public AccountResponsiblePartyConsentDetail Pop()
        {
            int numberOfItems = _consentDetailList.Count;
            if (numberOfItems == 0)
            {
                return null;
            }
            var acp = _consentDetailList[numberOfItems - 1];
            _consentDetailList.Remove(acp);
            return acp;
        }

        public string ToXml()
        {
            var xElement = new XElement("AccountResponsiblePartyConsentDetails");
            foreach (var acp in _consentDetailList)
            {
                xElement.Add(acp.ToXElement());
            }
            var xDocument = new XDocument(xElement);
            return xDocument.ToString();
        }

        /// <summary>
        /// Returns null for an empty list, so that callers can tell "no consents" from a zero
        /// total. Otherwise it sums Amount. For example, 320 and 150 give 470.
        /// </summary>
        public decimal? TotalAmount
        {
            get
            {
                decimal? total = null;
                if (_consentDetailList.Count > 0)
                {
                    const decimal initValue = 0M;
                    total = initValue;
                    foreach (var acp in _consentDetailList)
                    {
                        total = total + acp.Amount;
                    }
                }
                return total;
            }
        }

        public int TotalNumberOfConsents
        {
            get => _consentDetailList.Count;
        }

        /// <summary>
        /// Joins the consent ids in push order with ", ". For example, ids 12 and 15 give "12, 15".
        /// An empty list gives an empty string.
        /// </summary>
        public string ConsentIds
        {
            get
            {
                var consentIds = string.Empty;
                if (_consentDetailList.Count > 0)
                {
                    foreach (var acp in _consentDetailList)
                    {
                        // The separator goes in before every id except the first. This check
                        // relies on every id appended making the string non-empty.
                        if (!string.IsNullOrEmpty(consentIds))
                        {
                            consentIds += ", ";
                        }
                        consentIds += acp.ConsentId;
                    }
                }
                return consentIds;
            }
        }
    }
}
