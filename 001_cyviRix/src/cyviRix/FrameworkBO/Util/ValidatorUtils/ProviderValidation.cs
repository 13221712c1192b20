using System.Linq;
using FrameworkBO.Util.NCPDP;

namespace cyviRix.FrameworkBO.Util.ValidatorUtils
{
    /// <summary>
    /// Checks on provider identifiers.
    /// </summary>
    public static class ProviderValidation
    {
        /// <summary>Whether the NPI is ten digits whose last one is its Luhn check digit.</summary>
        public static bool IsProviderNpiValid(string providerNpi)
        {
            return providerNpi != null && providerNpi.Length == 10 && providerNpi.All(char.IsDigit)
                && providerNpi == ePrescribeUtil.LunhCheckDigits(providerNpi);
        }
    }
}
