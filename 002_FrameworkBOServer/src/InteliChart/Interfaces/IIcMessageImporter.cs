using cyviRix.FrameworkBO.Util.Importing;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IIcMessageImporter
    {
        (int totalImported, int totalFailed) Import(TextFileImportConfig config);
    }
}
