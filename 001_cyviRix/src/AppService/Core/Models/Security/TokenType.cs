namespace AppService.Core.Models.Security
{
    public enum TokenType
    {
    }
}
