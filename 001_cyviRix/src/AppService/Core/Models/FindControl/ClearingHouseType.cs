namespace AppService.Core.Models.FindControl
{
    /// <summary>Kind of a clearing house, as stored in its ClearingHouseType column.</summary>
    public enum ClearingHouseType
    {
        ProfessionalClearingHouse = 0,
        InstitutionalClearingHouse = 1,
        EnrollmentClearingHouse = 2,
        DemographicsClearingHouse = 3
    }
}
