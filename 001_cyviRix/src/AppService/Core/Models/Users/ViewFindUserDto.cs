/*
 * A flat row from a user search. Every field is a string except IsActive, including Id, so ids
 * arrive unparsed.
 */
namespace AppService.Core.Models.Users
{
    public class ViewFindUserDto
    {
        public string ExternalId { get; set; }
        public string FirstName { get; set; }
        public string FormattedInternalName { get; set; }
        public string Id { get; set; }
        public bool IsActive { get; set; }
        public string LastName { get; set; }
        public string Login { get; set; }
        public string Notes { get; set; }
        public string Type { get; set; }
    }
}
