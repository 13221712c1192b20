/*
 * Wraps one named parameter as values fixed at construction: a name, a required flag, a flag
 * saying whether a value was supplied, the value itself and a string fallback. EffectiveValue
 * turns these into the one string a caller should use.
 */
namespace cyviRix.FrameworkBO.Util.Surescripts.PMBC
{
    public class PMBCParameters
    {
        private string _parameterName;
        private bool _isRequired;
        private bool _hasValue;
        private object _value;
        private string _defaultValue;
        
        /// <summary>
        /// Nothing is checked here: hasValue is taken as given even if it disagrees with value
        /// being null, and isRequired is only stored for callers to act on.
        /// </summary>
        public PMBCParameters(string parameterName, bool isRequired, bool hasValue, object value, string defaultValue)
        {
            _parameterName = parameterName;
            _isRequired = isRequired;
            _hasValue = hasValue;
            _value = value;
            _defaultValue = defaultValue;
        }
        public string ParameterName
        {
            get
            {
                return _parameterName;
            }
        }

        public bool IsRequired
        {
            get
            {
                return _isRequired;
            }
        }
        public bool HasValue
        {
            get
            {
                return _hasValue;
            }
        }
        public object Value
        {
            get
            {
                return _value;
            }
        }
        public string DefaultValue
        {
            get
            {
                return _defaultValue;
            }
        }
        public string EffectiveValue
        {
            get
            {
                // The supplied flag decides, not Value, so hasValue false with value 5 and default
                // "1" yields "1".
                if (!HasValue)
                {
                    return DefaultValue;
                }
                else
                {
                    // A supplied null becomes an empty string, not the default.
                    if (Value == null)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return Value.ToString();
                    }
                }
            }
        }
    }
}
