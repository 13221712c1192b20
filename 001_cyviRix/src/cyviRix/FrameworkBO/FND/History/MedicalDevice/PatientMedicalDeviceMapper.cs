namespace cyviRix.FrameworkBO.FND.History.MedicalDevice
{
    using AppService.Core.Models.FND.History;
    using AppService.Core.Models.History;

    /// <summary>
    /// Medical device data Mapper to FND Models.
    /// </summary>
    public class PatientMedicalDeviceMapper : AutoMapper.Profile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PatientMedicalDeviceMapper"/> class.
        /// </summary>
        public PatientMedicalDeviceMapper()
        {
            // Only members with matching names are copied; no member rules are set, so any
            // differently named member on the target keeps its default.
            this.CreateMap<MedicalDeviceDto, PatientMedicalDeviceDto>();
        }
    }
}
