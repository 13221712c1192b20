namespace cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script
{
    /// <summary>An identification of a person, prescriber or pharmacy in a SCRIPT message: its type and value.</summary>
    public class RxIdentification
    {
        public enum RxIdentificationType
        {
            NPI,
            DEANumber,
            SocialSecurityNumber,
            SP,
            HPI,
            DEA
        }

        public RxIdentificationType Type { get; set; }
        public string Identifier { get; set; }

        /// <summary>One identification item.</summary>
        public class RxIdentificationItem : RxIdentification
        {
        }
    }
}
