/*
 * Declares a class with no members, so instances carry no data.
 */
namespace AppService.Core.Models.ValvivexAI
{
    public class TranscriptionLanguageType
    {
    }
}
