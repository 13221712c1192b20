namespace AppService.Core.Models.Users.CurrentUser
{
    public enum SendDocumentSentTypePreferences
    {
    }
}
