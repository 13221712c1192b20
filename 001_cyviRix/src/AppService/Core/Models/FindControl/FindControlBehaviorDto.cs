/*
 * Describes one find-control behavior: identifiers, its table link, a row limit, a prepopulate
 * mode, a license code and a security group.
 */
using System;

namespace AppService.Core.Models.FindControl
{
    public class FindControlBehaviorDto
    {
        /// <summary>
        /// These nullable Guid links stay null when unset, unlike FindControlBehaviorUid, which
        /// always holds a value.
        /// </summary>
        public Guid? AddInUid { get; set; }
        public string ExternalId { get; set; }
        public Guid FindControlBehaviorUid { get; set; }
        public Guid? FindTableUid { get; set; }
        public string Id { get; set; }
        public bool Inactive { get; set; }
        public string LicenseCode { get; set; }
        /// <summary>
        /// A plain int, so an unset limit reads as 0.
        /// </summary>
        public int MaxRows { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public cyviRix.Prm.BusinessObject.ListFindControlBehaviorBase.Prepopulates Prepopulate { get; set; }
        public Guid? SecurityGroupUid { get; set; }
    }
}
