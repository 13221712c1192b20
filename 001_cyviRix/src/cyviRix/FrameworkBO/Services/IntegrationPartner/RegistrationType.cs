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
    }
}
