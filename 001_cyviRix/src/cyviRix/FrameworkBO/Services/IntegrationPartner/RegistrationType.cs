namespace cyviRix.FrameworkBO.Services.IntegrationPartner
{
    /// <summary>
    /// NotSelected is zero, so an unset type means no registration type has been chosen.
    /// </summary>
    public enum RegistrationType
    {
        NotSelected = 0,

        Courier = 1,

        Direct = 2,

        /// <summary>
        /// Development registrations: an internal one generates its courier configuration, a test
        /// one skips it.
        /// </summary>
        InternalDev = 3,

        TestDev = 4,

        NotSet = NotSelected,
    }
}
