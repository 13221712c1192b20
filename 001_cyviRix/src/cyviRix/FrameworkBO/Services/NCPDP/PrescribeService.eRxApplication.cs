using System.Reflection;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    /// <summary>
    /// The software the e-prescribing directory registers prescribers under: vendor, application and version,
    /// as the assembly that runs them describes itself (company, product, version).
    /// </summary>
    public partial class PrescribeService
    {
        private static readonly Assembly eRxApplicationAssembly = typeof(PrescribeService).Assembly;

        public static readonly string eRxVendorName = eRxApplicationAssembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? "";
        public static readonly string eRxApplicationName = eRxApplicationAssembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? eRxApplicationAssembly.GetName().Name;
        public static readonly string eRxAppVersion = eRxApplicationAssembly.GetName().Version.ToString();
    }
}
