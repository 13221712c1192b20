/*
 * User payload linked to several practices through VendorPracticeIdList.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveUserDto : VendorIdBase
    {
        /// <summary>
        /// Not initialized, so it is null unless set.
        /// </summary>
        public string[] VendorPracticeIdList { get; set; }
        public string VendorUserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
