/*
 * Reads and writes named ListProductParameter rows through ListProductParameterFactory on the
 * caller's ObjectContext. Each call creates a new factory and looks up the first row whose
 * ParameterName matches. The string getters share FindListProductStringParameter: one overload
 * throws when the value is missing and the other returns a default. The integer getter reads
 * IntegerValue instead, and the setter creates the row when it is absent before saving.
 */
using System.Runtime.CompilerServices;
using Neo.Core;
using cyviRix.Framework.Exceptions;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.InteliChart.ClientServices;

internal static class InteliChartListProductParameterRepository
{
    /// <summary>
    /// The caller-info attributes fill in the calling member, source file and line at compile time.
    /// A call from GetListProductStringParameter therefore yields
    /// "InteliChartConfigurationService.GetListProductStringParameter @ path:line".
    /// </summary>
    public static string TraceLocation([CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
    {
        return string.Format("InteliChartConfigurationService.{0} @ {1}:{2}", memberName, sourceFilePath, sourceLineNumber);
    }
    public static string GetListProductStringParameter(ObjectContext objectContext, string parameterName)
    {
        string cachedValue = FindListProductStringParameter(objectContext, parameterName);
        if (cachedValue == null)
        {
            // A row whose StringValue is null is treated the same as a missing row. The message
            // embeds a query the developer can run to check for the parameter.
            throw new DeveloperException(TraceLocation() + " -- Check the database for missing parameter: SELECT StringValue from ListProductParameter where ParameterName = '" + parameterName + "'");
        }

        return cachedValue;
    }

    /// <summary>
    /// The same lookup as above, but a missing row or a null StringValue returns defaultValue
    /// instead of throwing.
    /// </summary>
    public static string GetListProductStringParameter(ObjectContext objectContext, string parameterName, string defaultValue)
    {
        string cachedValue = FindListProductStringParameter(objectContext, parameterName);
        if (cachedValue == null)
        {
            return defaultValue;
        }

        return cachedValue;
    }

    public static int GetListProductIntegerParameter(ObjectContext objectContext, string parameterName, int defaultValue)
    {
        // A missing row and a null IntegerValue both fall back to the default; for example, a
        // matching row with no IntegerValue and defaultValue 5 returns 5.
        int? cachedValue = new ListProductParameterFactory(objectContext)?.FindFirst("ParameterName = {0}", parameterName)?.IntegerValue;
        if (!cachedValue.HasValue)
        {
            return defaultValue;
        }

        return cachedValue.Value;
    }

    public static void SetListProductStringParameter(ObjectContext objectContext, string parameterName, string stringValue)
    {
        ListProductParameterFactory factory = new ListProductParameterFactory(objectContext);
        ListProductParameter cachedValue = factory?.FindFirst("ParameterName = {0}", parameterName);
        // When no row exists, a new one is created through the same factory and named, so later
        // lookups by ParameterName find it.
        if (cachedValue == null)
        {
            cachedValue = factory.CreateObject();
            cachedValue.ParameterName = parameterName;
        }

        cachedValue.StringValue = stringValue;
        // Only StringValue is written; saving goes through the caller's context.
        objectContext.SaveChanges();
    }

    private static string FindListProductStringParameter(ObjectContext objectContext, string parameterName)
    {
        // The null-conditional access returns null when no row matches, which the callers treat as
        // "not found".
        string cachedValue = new ListProductParameterFactory(objectContext)?.FindFirst("ParameterName = {0}", parameterName)?.StringValue;
        return cachedValue;
    }
}
