/*
 * Loads every product parameter whose name matches the given group text once, at construction, and
 * copies each setting into a field. Each setting falls back to a built-in default when its row is
 * missing, blank or unreadable, and is exposed as a read-only property. Lookups are
 * case-insensitive linear scans over that one loaded list and take the first row whose full name
 * matches, so any later duplicate is ignored. Four setters write new values back into the same
 * loaded entity rows. No method here commits those rows, so keeping a change depends on whatever
 * owns the entities.
 */
using System;
using System.Globalization;
using Neo.Core;
using Neo.Core.Qualifiers;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.CreditCard
{
    internal class CreditCardListProductParameter
    {
        #region Public Properties
        /// <summary>
        /// These read-only values are fixed at construction; a database change made later is not
        /// seen by this instance.
        /// </summary>
        public string AuthenticateApiCredentialsUri { get { return _authenticateApiCredentialsUri; } }
        public string AuthenticateAccountCode { get { return _authenticateAccountCode; } }
        public string AuthenticateToken { get { return _authenticateToken; } }
        /// <summary>
        /// Setting changes both the cached flag and the BoolValue of the matching row; with no
        /// matching row only the field changes.
        /// </summary>
        public bool IsAuthenticationError
        {
            get
            {
                return _isAuthenticationError;
            }
            set
            {
                _isAuthenticationError = value;
                UpdateListProductParameterEntry(_listProductParameterList, "EasyPay IsAuthenticationError", value);
            }
        }
        public string WebWidgetEncryptionKey { get { return _webWidgetEncryptionKey; } }
        public string WebWidgetEindex { get { return _webWidgetEindex; } }
        public string WebWidgetBaseUri { get { return _webWidgetBaseUri; } }
        public string WebWidgetMerchId { get { return _webWidgetMerchId; } }
        /// <summary>
        /// The setter keeps the field and the row's StringValue in step; if no row matches, the new
        /// key exists only in this instance.
        /// </summary>
        public string WebWidgetSessionKey
        {
            get
            {
                return _webWidgetSessionKey;
            }
            set
            {
                _webWidgetSessionKey = value;
                UpdateListProductParameterEntry(_listProductParameterList, "EasyPay WebWidgetSessionKey", value);
            }
        }
        /// <summary>
        /// Same write-through as WebWidgetSessionKey; the expiry is held and stored as plain text
        /// and is never parsed as a date here.
        /// </summary>
        public string WebWidgetSessionKeyExpires
        {
            get
            {
                return _webWidgetSessionKeyExpires;
            }
            set
            {
                _webWidgetSessionKeyExpires = value;
                UpdateListProductParameterEntry(_listProductParameterList, "EasyPay WebWidgetSessionKeyExpires", value);
            }
        }
        /// <summary>
        /// Write-only, with no backing field: the value goes straight into the matching row's
        /// StringValue and cannot be read back through this class.
        /// </summary>
        public string AuthenticateTokenExpires
        {
            set
            {
                UpdateListProductParameterEntry(_listProductParameterList, "EasyPay AuthenticateTokenExpires", value);
            }
        }
        /// <summary>
        /// Guid.Empty when the row is missing or its GuidValue is null.
        /// </summary>
        public Guid CreditCardDefaultBatchUserUid { get { return _creditCardDefaultBatchUserUid; } }
        public bool LogServiceCalls { get { return _logServiceCalls; } }
        public bool LogServiceCallReturnValue { get { return _logServiceCallReturnValue; } }
        /// <summary>
        /// False unless a matching row exists and its BoolValue reads true, because the default
        /// passed for it is false.
        /// </summary>
        public bool IsCreditCardProcessingEnabled { get { return _isCreditCardProcessingEnabled; } }
        #endregion Public Properties

        #region Internal Class CreditCardAuthenticateParams
        /// <summary>
        /// Plain holder pairing an account code with a token; the parameterless constructor leaves
        /// both as empty strings.
        /// </summary>
        internal class CreditCardAuthenticateParams
        {
            public string AuthenticateAccountCode
            {
                get { return _authenticateAccountCode; }
                set { _authenticateAccountCode = value; }
            }
            public string AuthenticateToken
            {
                get { return _authenticateToken; }
                set { _authenticateToken = value; }
            }

            private string _authenticateAccountCode = string.Empty;
            private string _authenticateToken = string.Empty;

            public CreditCardAuthenticateParams()
            {
            }

            /// <summary>
            /// Stores the arguments as given, so a null passed in stays null rather than becoming
            /// empty.
            /// </summary>
            public CreditCardAuthenticateParams(string authenticateAccountCode, string authenticateToken)
            {
                _authenticateAccountCode = authenticateAccountCode;
                _authenticateToken = authenticateToken;
            }
        }
        #endregion

        #region Private Class Methods
        /// <summary>
        /// The list is loaded first because every following Get call scans it; after this the
        /// properties read only the fields.
        /// </summary>
        public CreditCardListProductParameter(ObjectContext objectContext)
        {
            _listProductParameterList = GetProductParameterListParams("EasyPay", objectContext);
            _authenticateApiCredentialsUri = GetAuthenticateApiCredentialsUri(_listProductParameterList);
            _authenticateAccountCode = GetAuthenticateAccountCode(_listProductParameterList);
            _authenticateToken = GetAuthenticateToken(_listProductParameterList);
            _isAuthenticationError = GetIsAuthenticationError(_listProductParameterList);
            _webWidgetEncryptionKey = GetWebWidgetEncryptionKey(_listProductParameterList);
            _webWidgetEindex = GetWebWidgetEindex(_listProductParameterList);
            _webWidgetBaseUri = GetWebWidgetBaseUri(_listProductParameterList);
            _webWidgetMerchId = GetWebWidgetMerchId(_listProductParameterList);
            _webWidgetSessionKey = GetWebWidgetSessionKey(_listProductParameterList);
            _webWidgetSessionKeyExpires = GetWebWidgetSessionKeyExpires(_listProductParameterList);
            _creditCardDefaultBatchUserUid = GetCreditCardDefaultBatchUserUid(_listProductParameterList);
            _logServiceCalls = GetCreditCardLogServiceCalls(_listProductParameterList);
            _logServiceCallReturnValue = GetCreditCardLogServiceCallReturnValue(_listProductParameterList);
            _isCreditCardProcessingEnabled = GetEnabledCreditCardProcessing(_listProductParameterList);
        }

        /// <summary>
        /// Builds a LIKE condition on ParameterName with the given text and fetches the matching
        /// rows through a factory bound to oc. Each per-key lookup below compares full names, so
        /// any extra rows the LIKE returns are simply skipped.
        /// </summary>
        private IEntityObjectList<ListProductParameter> GetProductParameterListParams(string sParameterName, ObjectContext oc)
        {
            DynamicQualifier qualifier = new DynamicQualifier();
            qualifier.AppendConditionLike("ParameterName", sParameterName, false, true);
            ListProductParameterFactory factory = new ListProductParameterFactory(oc);
            // The map comes from the static EntityMapFactory, not from oc; only the factory uses
            // the passed context.
            IEntityMap iEntityMap = ObjectContext.EntityMapFactory.GetMap(typeof(ListProductParameter), true);
            FetchSpecification fetchSpec = new FetchSpecification(iEntityMap);
            fetchSpec.Qualifier = qualifier.Qualifer;
            return factory.Find(fetchSpec);
        }

        private string GetAuthenticateAccountCode(IEntityObjectList<ListProductParameter> listProductParameterList)
        {
            // A missing or blank row yields the literal placeholder text given here instead of an
            // empty string.
            return GetStringValue(listProductParameterList, "EasyPay AuthenticateAccountCode", "YOUR_ACCOUNT_CODE");
        }

        private string GetAuthenticateApiCredentialsUri(IEntityObjectList<ListProductParameter> listProductParameterList)
        {
            // Falls back to a hard-coded endpoint address when the row is missing or blank.
            return GetStringValue(listProductParameterList, "EasyPay AuthenticateApiCredentialsUri", "https://easypay5.com/apicardprocr106/");
        }

        private string GetAuthenticateToken(IEntityObjectList<ListProductParameter> listProductParameterList)
        {
            return GetStringValue(listProductParameterList, "EasyPay AuthenticateToken", "YOUR_AUTHENTICATE_TOKEN");
        }

        private bool GetIsAuthenticationError(IEntityObjectList<ListProductParameter> listProductParameterList)
        {
            // Defaults to true, so a missing row or an unreadable BoolValue counts as an
            // authentication error rather than as success.
            return GetBoolValue(listProductParameterList, "EasyPay IsAuthenticationError", true);
        }

        private bool GetEnabledCreditCardProcessing(IEntityObjectList<ListProductParameter> listProductParameterList)
        {
            return GetBoolValue(listProductParameterList, "EasyPay EnableCreditCardProcessing", false);
        }

        private string GetWebWidgetEncryptionKey(IEntityObjectList<ListProductParameter> listProductParameterList)
        {
            return GetStringValue(listProductParameterList, "EasyPay WebWidgetEncryptionKey", "YOUR_WEB_WIDGET_ENCRYPTION_KEY");
        }

        private string GetWebWidgetEindex(IEntityObjectList<ListProductParameter> listProductParameterList)
        {
            // Kept as a string; the default is the text "100", not a number.
            return GetStringValue(listProductParameterList, "EasyPay WebWidgetEindex", "100");
        }

        private string GetWebWidgetBaseUri(IEntityObjectList<ListProductParameter> listProductParameterList)
        {
            return GetStringValue(listProductParameterList, "EasyPay WebWidgetBaseUri", "https://easypay5.com/DralanoR1/Default.aspx?");
        }

        private string GetWebWidgetMerchId(IEntityObjectList<ListProductParameter> listProductParameterList)
        {
            // Also text; the default is "1".
            return GetStringValue(listProductParameterList, "EasyPay WebWidgetMerchId", "1");
        }

        private string GetWebWidgetSessionKey(IEntityObjectList<ListProductParameter> listProductParameterList)
        {
            // An absent or blank row gives an empty string, never null, because GetStringValue
            // replaces whitespace with this default.
            return GetStringValue(listProductParameterList, "EasyPay WebWidgetSessionKey", string.Empty);
        }

        private string GetWebWidgetSessionKeyExpires(IEntityObjectList<ListProductParameter> listProductParameterList)
        {
            return GetStringValue(listProductParameterList, "EasyPay WebWidgetSessionKeyExpires", string.Empty);
        }

        private Guid GetCreditCardDefaultBatchUserUid(IEntityObjectList<ListProductParameter> listProductParameterList)
        {
            return GetGuidValue(listProductParameterList, "EasyPay CreditCardDefaultBatchUserUid", Guid.Empty);
        }

        private bool GetCreditCardLogServiceCalls(IEntityObjectList<ListProductParameter> listProductParameterList)
        {
            return GetBoolValue(listProductParameterList, "EasyPay LogServiceCalls", false);
        }

        private bool GetCreditCardLogServiceCallReturnValue(IEntityObjectList<ListProductParameter> listProductParameterList)
        {
            return GetBoolValue(listProductParameterList, "EasyPay LogServiceCallReturnValue", false);
        }

        /// <summary>
        /// Finds the first row whose name equals sParameterName, ignoring case under the invariant
        /// culture, and returns its StringValue. A missing row, a null value or a value of only
        /// whitespace all give sDefaultValue. For example, a row holding "   " returns the default,
        /// while " x " comes back untrimmed.
        /// </summary>
        private string GetStringValue(IEntityObjectList<ListProductParameter> listProductParameterList, string sParameterName, string sDefaultValue)
        {
            string sValue = string.Empty;

            foreach (var listProductParameter in listProductParameterList)
            {
                if (string.Compare(listProductParameter.ParameterName, sParameterName, true, CultureInfo.InvariantCulture) == 0)
                {
                    sValue = listProductParameter.StringValue;
                    break;
                }
            }

            // The default is applied after the loop, so it also covers a row that was found but is
            // empty.
            if (string.IsNullOrWhiteSpace(sValue))
            {
                sValue = sDefaultValue;
            }
            return sValue;
        }

        /// <summary>
        /// Unlike GetStringValue, a found row always wins: if its GuidValue is null,
        /// GetValueOrDefault gives Guid.Empty rather than guidDefaultValue. With the only caller
        /// passing Guid.Empty, both paths give the same result.
        /// </summary>
        private Guid GetGuidValue(IEntityObjectList<ListProductParameter> listProductParameterList, string sParameterName, Guid guidDefaultValue)
        {
            Guid guidValue = guidDefaultValue;

            foreach (var listProductParameter in listProductParameterList)
            {
                if (string.Compare(listProductParameter.ParameterName, sParameterName, true, CultureInfo.InvariantCulture) == 0)
                {
                    guidValue = listProductParameter.GuidValue.GetValueOrDefault();
                    break;
                }
            }

            return guidValue;
        }

        /// <summary>
        /// Returns the first matching row's BoolValue, or boolDefaultValue when no row matches.
        /// </summary>
        private bool GetBoolValue(IEntityObjectList<ListProductParameter> listProductParameterList, string sParameterName, bool boolDefaultValue)
        {
            bool boolValue = boolDefaultValue;

            foreach (var listProductParameter in listProductParameterList)
            {
                if (string.Compare(listProductParameter.ParameterName, sParameterName, true, CultureInfo.InvariantCulture) == 0)
                {
                    try
                    {
                        boolValue = listProductParameter.BoolValue;
                        break;
                    }
                    catch
                    {
                        // If reading BoolValue throws, the default is used and scanning stops, so
                        // a later row with the same name is not tried.
                        boolValue = boolDefaultValue;
                        break;
                    }
                }
            }

            return boolValue;
        }

        /// <summary>
        /// Writes sNewValue to the first row whose name matches case-insensitively. With no match
        /// the call does nothing and no row is created; only the in-memory entity changes.
        /// </summary>
        private void UpdateListProductParameterEntry(IEntityObjectList<ListProductParameter> listProductParameterList, string sParameterName, string sNewValue)
        {
            foreach (var listProductParameter in listProductParameterList)
            {
                if (string.Compare(listProductParameter.ParameterName, sParameterName, true, CultureInfo.InvariantCulture) == 0)
                {
                    listProductParameter.StringValue = sNewValue;
                    break;
                }
            }
        }

        /// <summary>
        /// Boolean counterpart used by IsAuthenticationError; same first-match, no-insert rule,
        /// writing BoolValue instead of StringValue.
        /// </summary>
        private void UpdateListProductParameterEntry(IEntityObjectList<ListProductParameter> listProductParameterList, string sParameterName, bool bNewValue)
        {
            foreach (var listProductParameter in listProductParameterList)
            {
                if (string.Compare(listProductParameter.ParameterName, sParameterName, true, CultureInfo.InvariantCulture) == 0)
                {
                    listProductParameter.BoolValue = bNewValue;
                    break;
                }
            }
        }
        #endregion

        #region Private Class Fields
        /// <summary>
        /// Kept after construction so the property setters can write back into the same entity
        /// instances.
        /// </summary>
        private readonly IEntityObjectList<ListProductParameter> _listProductParameterList;
        private readonly string _authenticateApiCredentialsUri;
        private readonly string _authenticateAccountCode;
        private readonly string _authenticateToken;
        private readonly string _webWidgetEncryptionKey;
        private readonly string _webWidgetEindex;
        private readonly string _webWidgetBaseUri;
        private readonly string _webWidgetMerchId;
        /// <summary>
        /// Not readonly because their property setters replace them after construction.
        /// </summary>
        private string _webWidgetSessionKey;
        private string _webWidgetSessionKeyExpires;
        private readonly Guid _creditCardDefaultBatchUserUid;
        private readonly bool _logServiceCalls;
        private readonly bool _logServiceCallReturnValue;
        private readonly bool _isCreditCardProcessingEnabled;
        /// <summary>
        /// Mutable for the same reason, through the IsAuthenticationError setter.
        /// </summary>
        private bool _isAuthenticationError;
        #endregion Private Class Fields
    }
}
