/*
 * The current user's note settings: a text plus its dynamic procedure note XML.
 */
namespace AppService.Core.Models.FND.DST
{
    public class CurrentUserDPNSettingsDto
    {
        public string DynamicProcedureNoteXml { get; set; }
        public string Text { get; set; }
    }
}
