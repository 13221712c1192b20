using cyviRix.FrameworkBO.EventDrivenData.Filters;

namespace FrameworkBO.EventDrivenData.Utils
{
    /// <summary>A client's filter text (JSON) read as an object.</summary>
    public static class EDDJsonExtensions
    {
        public static T ConvertFromJSON<T>(this string json)
        {
            return EDDFilterUtil.ConvertFromJSON<T>(json);
        }
    }
}
