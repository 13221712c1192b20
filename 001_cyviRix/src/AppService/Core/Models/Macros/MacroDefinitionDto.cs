namespace AppService.Core.Models.Macros
{
    public class MacroDefinitionDto
    {
        public object AddDxs { get; set; }
        public object AddSOs { get; set; }
        public object AddSPs { get; set; }
        public cyviRix.Prm.BusinessObject.ListMacro.DataContexts DataContext { get; set; }
        public cyviRix.Prm.BusinessObject.ListMacro.DataSources DataSource { get; set; }
        public string Goal { get; set; }
        public string Id { get; set; }
        public string PreProcessAQN { get; set; }
    }
}
