/*
 * Holds the filter settings for the automated validation superbill search.
 * PullAutomatedValidationFilterCriteria loads a criteria XML fragment from a ListFilter, found by
 * Guid or by name, along with its row limit. Each pair of Get methods then wraps the fragment in a
 * <root> element and selects the Control element with a given Name. It splits that element's Guid,
 * Value or Uid attribute on delimiterChars and converts the parts to Guids or numbers. Most
 * readers cache the split strings in the matching property, and a property set directly is
 * returned without parsing. Cached values are not cleared when new criteria are pulled.
 */
using System;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Extensions;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using cyviRix.FrameworkBO.AutomatedValidation.Interfaces;

namespace cyviRix.FrameworkBO.AutomatedValidation.Repository
{
    /// <summary>
    /// The attribute only silences a code-analysis coupling warning; it has no runtime effect.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class AutomatedValidationServiceFilterData : IAutomatedValidationServiceFilterData
    {

        /** Maximum number of superbills to be requested from the service. */
        #region Private Fields

        private const int absoluteMaxItems = 2000;

        /// <summary>
        /// Type value a ListFilter must carry when it is looked up by name rather than by Guid.
        /// </summary>
        private const string _listFilterType = "ControlSuperbillFilter";

        /// <summary>
        /// Separators for multi-value attributes. For example, "a;b,c" splits into three entries.
        /// Empty entries are kept, so "a;;b" yields an empty string, which the Guid conversions
        /// reject with FormatException.
        /// </summary>
        private char[] delimiterChars = { ',', ';', ':', '\t' };

        /// <summary>
        /// This and the array fields below act as caches: null means "not yet parsed", and any
        /// non-null value is returned as is by the matching reader.
        /// </summary>
        private string[] _superbillStatus;

        private string _SuperbillID;

        /// <summary>
        /// Holds the numeric insurance orders produced by TransformClaimInsurances, not the raw
        /// names.
        /// </summary>
        private int[] _claimInsurance;

        private string[] _serviceSites;

        private string[] _financialCenters;

        private string[] _billingProviders;

        private string[] _renderingProviders;

        private string[] _patients;

        private string[] _responsibleParty;

        private string[] _batches;

        private string[] _lastFollowUpModifiedBy;


        /// <summary>
        /// Stays at 200 until a pulled ListFilter supplies MaxRows through the clamping setter.
        /// </summary>
        private int _maxItems = 200;

        /// <summary>
        /// Starts as false rather than null, and nothing in this class reads it from the XML. So
        /// GetPosted yields false whenever criteria are loaded, unless a caller sets Posted.
        /// </summary>
        private bool? _Posted = false;

        /// <summary>
        /// Null here means the reader falls back to the _checkBox_CurrentCCOnly control in the XML.
        /// </summary>
        private bool? _currentCCConsentOnly = null;

        private string[] _serviceDateTimespan;

        private string[] _postingDateTimespan;

        /// <summary>
        /// Raw criteria fragment, made of sibling Control elements without a single root. That is
        /// why every reader wraps it in &lt;root&gt;…&lt;/root&gt; before LoadXml.
        /// </summary>
        private string _automatedValidationFilterCriteria;
        #endregion

        #region Public Properties
        /// <summary>
        /// The number of superbills returned by the FindSuperBills-service
        /// can be 0 (all), or positive integer values 
        /// less or equal to the current fixed maximum, absoluteMaxItems.
        /// A negative value or a number higher than absoluteMaxItems
        /// is changed to absoluteMaxItems.
        /// </summary>
        public int maxItems
        {
            // Returns the clamped value stored by the setter, never the raw input.
            get { return _maxItems; }
            // Values from 0 to 1999 are kept as given, and everything else becomes 2000. For
            // example, 500 stays 500, 0 stays 0, -1 becomes 2000 and 5000 becomes 2000. An input
            // of exactly 2000 takes the else branch but ends with the same value.
            set
            {
                if (value >= 0 && value < absoluteMaxItems)
                    _maxItems = value;
                else
                    _maxItems = absoluteMaxItems;
            }
        }

        /// <summary>
        /// Setting any of these list properties directly pre-empts the XML, because each reader
        /// returns a non-null property without parsing.
        /// </summary>
        public string[] SuperbillStatus
        {
            get { return this._superbillStatus; }
            set { this._superbillStatus = value; }
        }

        public string SuperbillID
        {
            get { return this._SuperbillID; }
            set { this._SuperbillID = value; }
        }

        public int[] ClaimInsurance
        {
            get { return this._claimInsurance; }
            set { this._claimInsurance = value; }
        }
        /// <summary>
        /// Names are matched case-insensitively against the insurance control's text; each name
        /// maps to its order number, 1 through 7.
        /// </summary>
        private enum insuranceOrder { primary=1, secondary=2, tertiary=3, quaternary=4, quinary=5, senary=6, septary=7 };

        public string[] ServiceSites
        {
            get { return this._serviceSites; }
            set { this._serviceSites = value; }
        }

        public string[] FinancialCenters
        {
            get { return this._financialCenters; }
            set { this._financialCenters = value; }
        }

        public string[] BillingProviders
        {
            get { return this._billingProviders; }
            set { this._billingProviders = value; }
        }

        public string[] RenderingProviders
        {
            get { return this._renderingProviders; }
            set { this._renderingProviders = value; }
        }

        public string[] Patients
        {
            get { return this._patients; }
            set { this._patients = value; }
        }

        public string[] ResponsibleParty
        {
            get { return this._responsibleParty; }
            set { this._responsibleParty = value; }
        }

        public string[] Batches
        {
            get { return this._batches; }
            set { this._batches = value; }
        }

        public string[] LastFollowUpModifiedByUids
        {
            get { return this._lastFollowUpModifiedBy; }
            set { this._lastFollowUpModifiedBy = value; }
        }

        public bool? Posted
        {
            get { return this._Posted; }
            set { this._Posted = value; }
        }

        public bool? CurrentCCConsentOnly
        {
            get { return this._currentCCConsentOnly; }
            set { this._currentCCConsentOnly = value; }
        }

        public string[] ServiceDateTimespan
        {
            get { return this._serviceDateTimespan; }
            set { this._serviceDateTimespan = value; }
        }

        public string[] PostingDateTimespan
        {
            get { return this._postingDateTimespan; }
            set { this._postingDateTimespan = value; }
        }

        public string automatedValidationFilterCriteria
        {
            get { return this._automatedValidationFilterCriteria; }
            set { this._automatedValidationFilterCriteria = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Clears the criteria first, so if no filter is found the criteria stay null and every
        /// Get…Uids method returns null. MaxItems and any cached lists keep their earlier values in
        /// that case.
        /// </summary>
        public void PullAutomatedValidationFilterCriteria(ObjectContext oc, string filterId)
        {
            this.automatedValidationFilterCriteria = null;
            // Lookups run in a sibling context that is disposed at the end of the block; only the
            // plain Criteria string and MaxRows are copied out.
            using (var fwdOc = oc.CreateSiblingContext())
            {
                ListFilterFactory lff = new ListFilterFactory(fwdOc);
                ListFilter lf;
                Guid guid;
                // The filterId may be either a Guid or a filter name. Only the name path restricts
                // the match to active filters of type _listFilterType.
                if (Guid.TryParse(filterId, out guid))
                    lf = lff.FindObject(guid);
                else
                    lf = lff.FindFirst("Type = {0} AND Inactive = 0 AND Name = {1}", _listFilterType, filterId);
                if (lf != null)
                {
                    automatedValidationFilterCriteria = lf.Criteria;
                    // The value goes through the maxItems setter, so a MaxRows of 0 stays 0 and
                    // 3000 becomes 2000.
                    this.maxItems = lf.MaxRows;
                }
            }
        }



        /// <summary>
        /// This reader does not check the criteria itself. With null criteria the wrapped text is
        /// "&lt;root&gt;&lt;/root&gt;", no Control node is found, and it returns null. A malformed
        /// fragment makes LoadXml throw XmlException.
        /// </summary>
        public string[] GetSuperbillStatusFromFilterCriteriaValues()
        {
            if (this.SuperbillStatus != null)
                return this.SuperbillStatus;
            else
            {
                XmlDocument xdoc = new XmlDocument();
                string filterCriteriaStringStart = "<root>";
                string filterCriteriaStringEnd = "</root>";
                var filterCriteriaString = filterCriteriaStringStart + automatedValidationFilterCriteria + filterCriteriaStringEnd;
                xdoc.LoadXml(filterCriteriaString);
                XmlNode nodeSuperBillStatusGuids = xdoc.SelectSingleNode("/root/Control[@Name='_findStatus']");
                if (nodeSuperBillStatusGuids != null)
                {
                    // A Control element without a Guid attribute makes this indexer return null,
                    // and the following .Value throws NullReferenceException.
                    string SuperBillStatusGuids = nodeSuperBillStatusGuids.Attributes["Guid"].Value.ToString();
                    if (!string.IsNullOrEmpty(SuperBillStatusGuids))
                    {
                        // The split result is cached, so later calls skip the XML even if the
                        // criteria change.
                        this.SuperbillStatus = SuperBillStatusGuids.Split(delimiterChars);
                        return this.SuperbillStatus;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The criteria check comes first, so this returns null when no criteria are loaded, even
        /// if SuperbillStatus was set directly.
        /// </summary>
        public Guid[] GetSuperbillStatusUids()
        {
            if (string.IsNullOrEmpty(this.automatedValidationFilterCriteria))
                return null;
            else
            {
                var SuperbillStatusAsStrings = this.GetSuperbillStatusFromFilterCriteriaValues();
                if (SuperbillStatusAsStrings == null)
                    return null;
                else
                {
                    // new Guid(s) throws FormatException for any entry that is not a Guid,
                    // including empty entries left by adjacent delimiters.
                    var guids = Array.ConvertAll(SuperbillStatusAsStrings, delegate (string s)
                    {
                        Guid guid = new Guid(s);
                        return guid;
                    });
                    return guids;
                }
            }
        }

        /// <summary>
        /// Unlike the list readers, this takes the Value attribute and returns it whole, without
        /// splitting. It never assigns SuperbillID, so the XML is parsed again on every call. An
        /// empty Value comes back as an empty string, not null.
        /// </summary>
        public string GetSuperbillIDFromFilterCriteriaValues()
        {
            if (this.SuperbillID != null)
                return this.SuperbillID;
            else
            {
                XmlDocument xdoc = new XmlDocument();
                string filterCriteriaStringStart = "<root>";
                string filterCriteriaStringEnd = "</root>";
                var filterCriteriaString = filterCriteriaStringStart + automatedValidationFilterCriteria + filterCriteriaStringEnd;
                xdoc.LoadXml(filterCriteriaString);
                XmlNode nodeSuperBillID = xdoc.SelectSingleNode("/root/Control[@Name='_txtExternalID']");
                if (nodeSuperBillID != null)
                {
                    string SuperBill = nodeSuperBillID.Attributes["Value"].Value.ToString();
                    return SuperBill;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when no criteria are loaded, even if SuperbillID was set directly.
        /// </summary>
        public string GetSuperbillID()
        {
            if (string.IsNullOrEmpty(this.automatedValidationFilterCriteria))
                return null;
            else
            {
                var SuperbillIdAsString = this.GetSuperbillIDFromFilterCriteriaValues();
              return SuperbillIdAsString;
            }
        }

        /// <summary>
        /// This reader checks the criteria itself and neither consults nor fills ClaimInsurance. It
        /// returns the raw order names, for GetClaimInsurance to convert.
        /// </summary>
        public string[] GetClaimInsuranceFromFilterCriteriaValues()
        {
            if (string.IsNullOrEmpty(this.automatedValidationFilterCriteria))
                return null;

            XmlDocument xdoc = new XmlDocument();
            string filterCriteriaStringStart = "<root>";
            string filterCriteriaStringEnd = "</root>";
            var filterCriteriaString = filterCriteriaStringStart + automatedValidationFilterCriteria + filterCriteriaStringEnd;
            xdoc.LoadXml(filterCriteriaString);
            XmlNode nodeInsurance = xdoc.SelectSingleNode("/root/Control[@Name='_findTextInsuranceOrder']");
            if (nodeInsurance != null)
            {
                string insuranceString = nodeInsurance.Attributes["Value"].Value.ToString();
                if (!string.IsNullOrEmpty(insuranceString))
                {
                    var insurances = insuranceString.Split(delimiterChars);
                    return insurances;
                }
            }

            return null;
        }

        /// <summary>
        /// Compares the text with each enum name, ignoring case. For example, "Secondary" gives 2
        /// and "TERTIARY" gives 3. Any unmatched text, including an empty entry, falls back to 1.
        /// </summary>
        private int TransformClaimInsurance(string insurance)
        {
            // The foreach casts each boxed enum value to int, which works because insuranceOrder
            // uses the default int underlying type.
            foreach (int i in Enum.GetValues(typeof(insuranceOrder))) 
            {
                if (Enum.GetName(typeof(insuranceOrder), i).Equals(insurance, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return 1;
        }

        /// <summary>
        /// The output keeps the input's order and length, one number per name.
        /// </summary>
        private int[] TransformClaimInsurances(string[] insuranceValues)
        {
            var insurances = Array.ConvertAll(insuranceValues, delegate (string s)
            {
                int insurance = TransformClaimInsurance(s);
                return insurance;
            });
            return insurances;
        }

        /// <summary>
        /// Order: no criteria gives null, then the cached ClaimInsurance, then parse and cache. For
        /// example, a Value of "primary;tertiary" yields [1, 3] and stores it.
        /// </summary>
        public int[] GetClaimInsurance()
        {
            if (string.IsNullOrEmpty(this.automatedValidationFilterCriteria))
                return null;
            if (this.ClaimInsurance != null)
                return ClaimInsurance;
            var claimInsurances = this.GetClaimInsuranceFromFilterCriteriaValues();
            if (claimInsurances == null)
                return null;
            this.ClaimInsurance = this.TransformClaimInsurances(claimInsurances);
            return ClaimInsurance;
        }

        /// <summary>
        /// Same pattern as the superbill status reader, applied to the _findServiceSite control's
        /// Guid attribute. An empty attribute falls through to null without caching.
        /// </summary>
        public string[] GetGetServiceSitesFromFilterCriteriaValues()
        {
            if (this.ServiceSites != null)
                return this.ServiceSites;
            else
            {
                XmlDocument xdoc = new XmlDocument();
                string filterCriteriaStringStart = "<root>";
                string filterCriteriaStringEnd = "</root>";
                var filterCriteriaString = filterCriteriaStringStart + automatedValidationFilterCriteria + filterCriteriaStringEnd;
                xdoc.LoadXml(filterCriteriaString);
                XmlNode nodeServiceSiteGuids = xdoc.SelectSingleNode("/root/Control[@Name='_findServiceSite']");
                if (nodeServiceSiteGuids != null)
                {
                    string ServiceSitesGuids = nodeServiceSiteGuids.Attributes["Guid"].Value.ToString();
                    if (!string.IsNullOrEmpty(ServiceSitesGuids))
                    {
                        this.ServiceSites = ServiceSitesGuids.Split(delimiterChars);
                        return this.ServiceSites;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when no criteria are loaded or no service-site control is present;
        /// otherwise it returns one Guid per split entry.
        /// </summary>
        public Guid[] GetServiceSiteUids()
        {
            if (string.IsNullOrEmpty(this.automatedValidationFilterCriteria))
                return null;
            else
            {
                var ServiceSiteIdsAsStrings = this.GetGetServiceSitesFromFilterCriteriaValues();
                if (ServiceSiteIdsAsStrings == null)
                    return null;
                else
                {
                    var guids = Array.ConvertAll(ServiceSiteIdsAsStrings, delegate (string s)
                    {
                        Guid guid = new Guid(s);
                        return guid;
                    });
                    return guids;
                }
            }

        }

        /// <summary>
        /// Reads the _findFinancialCenter control. An empty Guid attribute skips the split and
        /// reaches the final return null.
        /// </summary>
        public string[] GetGetFinancialCentersFromFilterCriteriaValues()
        {
            if (this.FinancialCenters != null)
                return this.FinancialCenters;
            else
            {
                XmlDocument xdoc = new XmlDocument();
                string filterCriteriaStringStart = "<root>";
                string filterCriteriaStringEnd = "</root>";
                var filterCriteriaString = filterCriteriaStringStart + automatedValidationFilterCriteria + filterCriteriaStringEnd;
                xdoc.LoadXml(filterCriteriaString);
                XmlNode nodeFinancialCenterGuids = xdoc.SelectSingleNode("/root/Control[@Name='_findFinancialCenter']");
                if (nodeFinancialCenterGuids != null)
                {
                    string FinancialCentersGuids = nodeFinancialCenterGuids.Attributes["Guid"].Value.ToString();
                    if (FinancialCentersGuids == null)
                        return null;
                    if (!string.IsNullOrEmpty(FinancialCentersGuids))
                    {
                        this.FinancialCenters = FinancialCentersGuids.Split(delimiterChars);
                        return this.FinancialCenters;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Converts the financial-center strings to Guids; a non-Guid entry throws FormatException
        /// out of this method.
        /// </summary>
        public Guid[] GetFinancialCenterUids()
        {
            if (string.IsNullOrEmpty(this.automatedValidationFilterCriteria))
                return null;
            else
            {
                var FinancialCentersAsStrings = this.GetGetFinancialCentersFromFilterCriteriaValues();
                if (FinancialCentersAsStrings == null)
                    return null;
                else
                {
                    var guids = Array.ConvertAll(FinancialCentersAsStrings, delegate (string s)
                    {
                        Guid guid = new Guid(s);
                        return guid;
                    });
                    return guids;
                }
            }

        }

        /// <summary>
        /// Reads the _findTextBillingProvider control. An empty Guid attribute returns null at once
        /// and leaves BillingProviders unset, so the next call parses again.
        /// </summary>
        public string[] GetBillingProvidersFromFilterCriteriaValues()
        {
            if (this.BillingProviders != null)
                return this.BillingProviders;
            else
            {
                XmlDocument xdoc = new XmlDocument();
                string filterCriteriaStringStart = "<root>";
                string filterCriteriaStringEnd = "</root>";
                var filterCriteriaString = filterCriteriaStringStart + automatedValidationFilterCriteria + filterCriteriaStringEnd;
                xdoc.LoadXml(filterCriteriaString);
                XmlNode nodeBillingProviderGuids = xdoc.SelectSingleNode("/root/Control[@Name='_findTextBillingProvider']");
                if (nodeBillingProviderGuids != null)
                {
                    string BillingProvidersGuids = nodeBillingProviderGuids.Attributes["Guid"].Value.ToString();
                    if (string.IsNullOrEmpty(BillingProvidersGuids))
                        return null;
                    if (!string.IsNullOrEmpty(BillingProvidersGuids))
                    {
                        this.BillingProviders = BillingProvidersGuids.Split(delimiterChars);
                        return this.BillingProviders;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Billing-provider Guids, or null when criteria or the control are missing.
        /// </summary>
        public Guid[] GetBillingProviderUids()
        {
            if (string.IsNullOrEmpty(this.automatedValidationFilterCriteria))
                return null;
            else
            {
                var BillingProvidersAsStrings = this.GetBillingProvidersFromFilterCriteriaValues();
                if (BillingProvidersAsStrings == null)
                    return null;
                else
                {
                    var guids = Array.ConvertAll(BillingProvidersAsStrings, delegate (string s)
                    {
                        Guid guid = new Guid(s);
                        return guid;
                    });
                    return guids;
                }
            }

        }

        /// <summary>
        /// Reads the _findProvider control into RenderingProviders, with the same empty and missing
        /// handling as the billing-provider reader.
        /// </summary>
        public string[] GetRenderingProvidersFromFilterCriteriaValues()
        {
            if (this.RenderingProviders != null)
                return this.RenderingProviders;
            else
            {
                XmlDocument xdoc = new XmlDocument();
                string filterCriteriaStringStart = "<root>";
                string filterCriteriaStringEnd = "</root>";
                var filterCriteriaString = filterCriteriaStringStart + automatedValidationFilterCriteria + filterCriteriaStringEnd;
                xdoc.LoadXml(filterCriteriaString);
                XmlNode nodeRenderedProviderGuids = xdoc.SelectSingleNode("/root/Control[@Name='_findProvider']");
                if (nodeRenderedProviderGuids != null)
                {
                    string RenderedProvidersGuids = nodeRenderedProviderGuids.Attributes["Guid"].Value.ToString();
                    if (string.IsNullOrEmpty(RenderedProvidersGuids))
                        return null;
                    if (!string.IsNullOrEmpty(RenderedProvidersGuids))
                    {
                        this.RenderingProviders = RenderedProvidersGuids.Split(delimiterChars);
                        return this.RenderingProviders;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Rendering-provider Guids, or null when criteria or the control are missing.
        /// </summary>
        public Guid[] GetRenderingProviderUids()
        {
            if (string.IsNullOrEmpty(this.automatedValidationFilterCriteria))
                return null;
            else
            {
                var RenderingProvidersAsStrings = this.GetRenderingProvidersFromFilterCriteriaValues();
                if (RenderingProvidersAsStrings == null)
                    return null;
                else
                {
                    var guids = Array.ConvertAll(RenderingProvidersAsStrings, delegate (string s)
                    {
                        Guid guid = new Guid(s);
                        return guid;
                    });
                    return guids;
                }
            }

        }

        /// <summary>
        /// Reads the _findPatient control's Guid attribute and caches the split entries in
        /// Patients.
        /// </summary>
        public string[] GetPatientsFromFilterCriteriaValues()
        {
            if (this.Patients != null)
                return this.Patients;
            else
            {
                XmlDocument xdoc = new XmlDocument();
                string filterCriteriaStringStart = "<root>";
                string filterCriteriaStringEnd = "</root>";
                var filterCriteriaString = filterCriteriaStringStart + automatedValidationFilterCriteria + filterCriteriaStringEnd;
                xdoc.LoadXml(filterCriteriaString);
                XmlNode nodePatientGuids = xdoc.SelectSingleNode("/root/Control[@Name='_findPatient']");
                if (nodePatientGuids != null)
                {
                    string PatientsGuids = nodePatientGuids.Attributes["Guid"].Value.ToString();
                    if (string.IsNullOrEmpty(PatientsGuids))
                        return null;
                    if (!string.IsNullOrEmpty(PatientsGuids))
                    {
                        this.Patients = PatientsGuids.Split(delimiterChars);
                        return this.Patients;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Patient Guids, or null when no criteria are loaded or no patient control is present.
        /// </summary>
        public Guid[] GetPatientUids()
        {
            if (string.IsNullOrEmpty(this.automatedValidationFilterCriteria))
                return null;
            else
            {
                var PatientIdsAsStrings = this.GetPatientsFromFilterCriteriaValues();
                if (PatientIdsAsStrings == null)
                    return null;
                else
                {
                    var guids = Array.ConvertAll(PatientIdsAsStrings, delegate (string s)
                    {
                        Guid guid = new Guid(s);
                        return guid;
                    });
                    return guids;
                }
            }

        }

        /// <summary>
        /// Reads the _findAccountResponsibleParty control and caches the result in
        /// ResponsibleParty.
        /// </summary>
        public string[] GetResponsiblePartiesFromFilterCriteriaValues()
        {
            if (this.ResponsibleParty != null)
                return this.ResponsibleParty;
            else
            {
                XmlDocument xdoc = new XmlDocument();
                string filterCriteriaStringStart = "<root>";
                string filterCriteriaStringEnd = "</root>";
                var filterCriteriaString = filterCriteriaStringStart + automatedValidationFilterCriteria + filterCriteriaStringEnd;
                xdoc.LoadXml(filterCriteriaString);
                XmlNode nodeResponsiblePartyGuids = xdoc.SelectSingleNode("/root/Control[@Name='_findAccountResponsibleParty']");
                if (nodeResponsiblePartyGuids != null)
                {
                    string ResponsiblePartiesGuids = nodeResponsiblePartyGuids.Attributes["Guid"].Value.ToString();
                    if (string.IsNullOrEmpty(ResponsiblePartiesGuids))
                        return null;
                    if (!string.IsNullOrEmpty(ResponsiblePartiesGuids))
                    {
                        this.ResponsibleParty = ResponsiblePartiesGuids.Split(delimiterChars);
                        return this.ResponsibleParty;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Responsible-party Guids; a non-Guid entry throws FormatException.
        /// </summary>
        public Guid[] GetResponsiblePartyUids()
        {
            if (string.IsNullOrEmpty(this.automatedValidationFilterCriteria))
                return null;
            else
            {
                var ResponsibleIdsAsStrings = this.GetResponsiblePartiesFromFilterCriteriaValues();
                if (ResponsibleIdsAsStrings == null)
                    return null;
                else
                {
                    var guids = Array.ConvertAll(ResponsibleIdsAsStrings, delegate (string s)
                    {
                        Guid guid = new Guid(s);
                        return guid;
                    });
                    return guids;
                }
            }

        }

        /// <summary>
        /// Reads the _findBatch control's Guid attribute and caches the split entries in Batches.
        /// </summary>
        public string[] GetBatchesFromFilterCriteriaValues()
        {
            if (this.Batches != null)
                return this.Batches;
            else
            {
                XmlDocument xdoc = new XmlDocument();
                string filterCriteriaStringStart = "<root>";
                string filterCriteriaStringEnd = "</root>";
                var filterCriteriaString = filterCriteriaStringStart + automatedValidationFilterCriteria + filterCriteriaStringEnd;
                xdoc.LoadXml(filterCriteriaString);
                XmlNode nodeBatchGuids = xdoc.SelectSingleNode("/root/Control[@Name='_findBatch']");
                if (nodeBatchGuids != null)
                {
                    string BatchesGuids = nodeBatchGuids.Attributes["Guid"].Value.ToString();
                    if (string.IsNullOrEmpty(BatchesGuids))
                        return null;
                    if (!string.IsNullOrEmpty(BatchesGuids))
                    {
                        this.Batches = BatchesGuids.Split(delimiterChars);
                        return this.Batches;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Batch Guids, or null when criteria or the control are missing.
        /// </summary>
        public Guid[] GetBatchUids()
        {
            if (string.IsNullOrEmpty(this.automatedValidationFilterCriteria))
                return null;
            else
            {
                var BatchIdsAsStrings = this.GetBatchesFromFilterCriteriaValues();
                if (BatchIdsAsStrings == null)
                    return null;
                else
                {
                    var guids = Array.ConvertAll(BatchIdsAsStrings, delegate (string s)
                    {
                        Guid guid = new Guid(s);
                        return guid;
                    });
                    return guids;
                }
            }

        }

        /// <summary>
        /// Reads the _findLastModifiedByUser control and caches the result in
        /// LastFollowUpModifiedByUids.
        /// </summary>
        public string[] GetLastFollowUpModifiedByFilterCriteriaValues()
        {
            if (this.LastFollowUpModifiedByUids != null)
                return this.LastFollowUpModifiedByUids;
            else
            {
                XmlDocument xdoc = new XmlDocument();
                string filterCriteriaStringStart = "<root>";
                string filterCriteriaStringEnd = "</root>";
                var filterCriteriaString = filterCriteriaStringStart + automatedValidationFilterCriteria + filterCriteriaStringEnd;
                xdoc.LoadXml(filterCriteriaString);
                XmlNode nodeLastFollowUpModifiedByGuids = xdoc.SelectSingleNode("/root/Control[@Name='_findLastModifiedByUser']");
                if (nodeLastFollowUpModifiedByGuids != null)
                {
                    string LastFollowUpModifiedByGuids = nodeLastFollowUpModifiedByGuids.Attributes["Guid"].Value.ToString();
                    if (string.IsNullOrEmpty(LastFollowUpModifiedByGuids))
                        return null;
                    if (!string.IsNullOrEmpty(LastFollowUpModifiedByGuids))
                    {
                        this.LastFollowUpModifiedByUids = LastFollowUpModifiedByGuids.Split(delimiterChars);
                        return this.LastFollowUpModifiedByUids;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Follow-up user Guids, or null when criteria or the control are missing.
        /// </summary>
        public Guid[] GetLastFollowUpModifiedByUids()
        {
            if (string.IsNullOrEmpty(this.automatedValidationFilterCriteria))
                return null;
            else
            {
                var LastFollowUpModifiedByIdsAsStrings = this.GetLastFollowUpModifiedByFilterCriteriaValues();
                if (LastFollowUpModifiedByIdsAsStrings == null)
                    return null;
                else
                {
                    var guids = Array.ConvertAll(LastFollowUpModifiedByIdsAsStrings, delegate (string s)
                    {
                        Guid guid = new Guid(s);
                        return guid;
                    });
                    return guids;
                }
            }

        }

        /// <summary>
        /// No XML is read here; it simply returns Posted, which is false unless a caller changed
        /// it.
        /// </summary>
        public bool? GetLastPostedFilterCriteriaValues()
        {
            if (this.Posted != null)
                return this.Posted;
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Null when no criteria are loaded; otherwise the Posted property as it stands.
        /// </summary>
        public bool? GetPosted()
        {
            if (string.IsNullOrEmpty(this.automatedValidationFilterCriteria))
                return null;
            else
            {
                var postedStatusAsBool = this.GetLastPostedFilterCriteriaValues();
                return postedStatusAsBool;
            }

        }

        /// <summary>
        /// When the property is null, this parses the Value attribute of _checkBox_CurrentCCOnly.
        /// "true" and "false" match in any letter case, and any other text gives null. The result
        /// is not cached, so each call parses again.
        /// </summary>
        public bool? GetCurrentCCConsentOnlyFilterCriteriaValues()
        {
            if (this.CurrentCCConsentOnly != null)
                return this.CurrentCCConsentOnly;
            else
            {
                XmlDocument xdoc = new XmlDocument();
                string filterCriteriaStringStart = "<root>";
                string filterCriteriaStringEnd = "</root>";
                var filterCriteriaString = filterCriteriaStringStart + automatedValidationFilterCriteria + filterCriteriaStringEnd;
                xdoc.LoadXml(filterCriteriaString);
                XmlNode nodeCCConsentOnlyStatus = xdoc.SelectSingleNode("/root/Control[@Name='_checkBox_CurrentCCOnly']");
                if (nodeCCConsentOnlyStatus != null)
                {
                    string CCConsentOnlyStatus = nodeCCConsentOnlyStatus.Attributes["Value"].Value.ToString();
                    if (string.IsNullOrEmpty(CCConsentOnlyStatus))
                        return null;
                    if (!string.IsNullOrEmpty(CCConsentOnlyStatus))
                    {
                        if (CCConsentOnlyStatus.ToLower() == "false")
                            return false;
                        else if (CCConsentOnlyStatus.ToLower() == "true")
                            return true;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Null when no criteria are loaded, even if CurrentCCConsentOnly was set directly.
        /// </summary>
        public bool? GetCCConsentOnly()
        {
            if (string.IsNullOrEmpty(this.automatedValidationFilterCriteria))
                return null;
            else
            {
                var CCConsentOnly = this.GetCurrentCCConsentOnlyFilterCriteriaValues();
                return CCConsentOnly;
            }
        }

        /// <summary>
        /// Unlike the Guid-based readers, this one reads a Uid attribute and checks that it exists.
        /// A control without Uid therefore gives null instead of an exception.
        /// </summary>
        public string[] GetServiceDateTimespanFromFilterCriteriaValues()
        {
            if (this.ServiceDateTimespan != null)
                return this.ServiceDateTimespan;
            else
            {
                XmlDocument xdoc = new XmlDocument();
                string filterCriteriaStringStart = "<root>";
                string filterCriteriaStringEnd = "</root>";
                var filterCriteriaString = filterCriteriaStringStart + automatedValidationFilterCriteria + filterCriteriaStringEnd;
                xdoc.LoadXml(filterCriteriaString);
                XmlNode nodeServiceDateTimespanGuids = xdoc.SelectSingleNode("/root/Control[@Name='_timespanServiceDate']");
                if (nodeServiceDateTimespanGuids != null)
                {
                    var uidAttribute = nodeServiceDateTimespanGuids.Attributes["Uid"];
                    if (uidAttribute != null)
                    {
                        var ServiceDateTimespanGuids = uidAttribute.Value.ToString();
                        if (!string.IsNullOrEmpty(ServiceDateTimespanGuids))
                        {
                            this.ServiceDateTimespan = ServiceDateTimespanGuids.Split(delimiterChars);
                            return this.ServiceDateTimespan;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Service-date timespan Guids; entries must parse as Guids or new Guid throws
        /// FormatException.
        /// </summary>
        public Guid[] GetServiceDateTimespanUids()
        {
            if (string.IsNullOrEmpty(this.automatedValidationFilterCriteria))
                return null;
            else
            {
                var ServiceDateTimespanIdsAsStrings = this.GetServiceDateTimespanFromFilterCriteriaValues();
                if (ServiceDateTimespanIdsAsStrings == null)
                    return null;
                else
                {
                    var guids = Array.ConvertAll(ServiceDateTimespanIdsAsStrings, delegate (string s)
                    {
                        Guid guid = new Guid(s);
                        return guid;
                    });
                    return guids;
                }
            }

        }

        /// <summary>
        /// Reads the Uid attribute of _timespanPostingDate and returns null early when that
        /// attribute is absent.
        /// </summary>
        public string[] GetPostingDateTimespanFromFilterCriteriaValues()
        {
            if (this.PostingDateTimespan != null)
                return this.PostingDateTimespan;
            else
            {
                XmlDocument xdoc = new XmlDocument();
                string filterCriteriaStringStart = "<root>";
                string filterCriteriaStringEnd = "</root>";
                var filterCriteriaString = filterCriteriaStringStart + automatedValidationFilterCriteria + filterCriteriaStringEnd;
                xdoc.LoadXml(filterCriteriaString);
                XmlNode nodePostingDateTimespanGuids = xdoc.SelectSingleNode("/root/Control[@Name='_timespanPostingDate']");
                if (nodePostingDateTimespanGuids != null)
                {
                    var uidAttribute = nodePostingDateTimespanGuids.Attributes["Uid"];
                    if (uidAttribute == null)
                        return null;
                    var PostingDateTimespanGuids = uidAttribute.Value.ToString();
                    if (!string.IsNullOrEmpty(PostingDateTimespanGuids))
                    {
                        this.PostingDateTimespan = PostingDateTimespanGuids.Split(delimiterChars);
                        return this.PostingDateTimespan;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Posting-date timespan Guids, or null when criteria, the control or its Uid attribute are
        /// missing.
        /// </summary>
        public Guid[] GetPostingDateTimespanUids()
        {
            if (string.IsNullOrEmpty(this.automatedValidationFilterCriteria))
                return null;
            else
            {
                var PostingDateTimespanIdsAsStrings = this.GetPostingDateTimespanFromFilterCriteriaValues();
                if (PostingDateTimespanIdsAsStrings == null)
                    return null;
                else
                {
                    var guids = Array.ConvertAll(PostingDateTimespanIdsAsStrings, delegate (string s)
                    {
                        Guid guid = new Guid(s);
                        return guid;
                    });
                    return guids;
                }
            }

        }
        #endregion
    }
}
