namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
    /// <summary>
    /// A value that represents telephone numeric and/or extensions type.
    /// </summary>
    public enum PhoneType
    {
        /// <summary>
        /// Telephone Number
        /// </summary>
        Telephone = 1,
        /// <summary>
        /// Fax Number
        /// </summary>
        Fax = 2,
        /// <summary>
        /// Work Number
        /// </summary>
        Work = 3,
        /// <summary>
        /// Cell Phone Number
        /// </summary>
        Cellular = 4,
        /// <summary>
        /// Beeper Number
        /// </summary>
        Beeper = 5,
        /// <summary>
        /// Home Number
        /// </summary>
        Home = 6,
        /// <summary>
        /// Night Number
        /// </summary>
        Night = 7,
    }
}
