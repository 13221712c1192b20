namespace AppService.Core.Models.FND
{
    public enum RequestMode
    {
        CleanUp
    }
}
