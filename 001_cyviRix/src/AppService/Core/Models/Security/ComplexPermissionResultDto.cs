namespace AppService.Core.Models.Security
{
    /// <summary>A permission that rests on several checks: whether it is granted, and why not.</summary>
    public class ComplexPermissionResultDto
    {
        public ComplexPermissionResultDto(string permissionName, bool isAllowed, string[] messages)
        {
            PermissionName = permissionName;
            IsAllowed = isAllowed;
            Messages = messages;
        }

        public string PermissionName { get; set; }
        public bool IsAllowed { get; set; }
        public string[] Messages { get; set; }
    }
}
