/*
 * A patient condition list entry shaped like the generic item, plus a Color string.
 */
using System;
namespace AppService.Core.Models.FindControl
{
    public class FcPatientConditionListItemDto
    {
        public string Color { get; set; }
        public string ExternalID { get; set; }
        public Guid Id { get; set; }
        public bool Inactive { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public bool UserDefined { get; set; }
    }
}
