/*
 * Identifies one clinical entity to delete by vendor id, parent id and modifying user, on top of
 * the VendorIdBase members.
 */
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class DeleteClinicalDataDto : VendorIdBase
    {
         
        public string VendorEntityId { get; set; }
     
        public string VendorParentEntityId { get; set; }

          
        public string VendorModifyUserId { get; set; }

          
        /// <summary>
        /// Selects which kind of entity VendorEntityId refers to.
        /// </summary>
        public DeletableRegistryEntityEnum EntityType { get; set; }
         
    }
}
