/*
 * Base for repositories that read and write named values in ListProductParameter rows, matched by
 * ParameterName. Each getter and setter opens its own context through GetContext, tagged by
 * TraceLocation, and disposes it before returning, so calls share no state beyond the injected
 * provider. String, integer and bool reads fall back to a default when the row or value is absent;
 * only the one-argument string getter throws instead.
 */
using System.Runtime.CompilerServices;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    public abstract class InteliChartRepositoryBase
    {
        protected IAppServerDbContext DbContextProvider;

        protected InteliChartRepositoryBase(IAppServerDbContext dbContextProvider)
        {
            DbContextProvider = dbContextProvider;
        }

        /// <summary>
        /// The compiler fills in the caller information. When called from this class's own methods
        /// it names that method, e.g.
        /// "InteliChartConfigurationService.FindListProductStringParameter @ path:line", and the
        /// prefix stays the same whatever the subclass.
        /// </summary>
        protected static string TraceLocation([CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return "InteliChartConfigurationService." + memberName + " @ " + sourceFilePath + ":" + sourceLineNumber;
        }

        /// <summary>
        /// Makes sure we get the parameter or it throws an exception.
        /// </summary>
        protected string GetListProductStringParameter(string parameterName)
        {
            // A row whose StringValue is null counts as absent; the exception text includes a
            // SELECT a maintainer can run to check the database.
            string stringValue = FindListProductStringParameter(parameterName);
            if (stringValue == null)
            {
                throw new DeveloperException(
                    TraceLocation() + " -- Check the database for missing parameter: " +
                    "SELECT StringValue from ListProductParameter where ParameterName = \'" + parameterName + "\'");
            }

            return stringValue;
        }

        protected string GetListProductStringParameter(string parameterName, string defaultValue)
        {
            string stringValue = FindListProductStringParameter(parameterName);
            if (stringValue == null)
            {
                return defaultValue;
            }
            else
            {
                return stringValue;
            }
        }
        
        /// <summary>
        /// The caller owns the returned context and must dispose it, as every method here does with
        /// using.
        /// </summary>
        protected ObjectContext GetContext(string traceLocation)
        {
            return DbContextProvider.GetDefaultObjectContext(traceLocation);
        }

        protected void SetListProductStringParameter(string parameterName, string stringValue)
        {
            using (var objectContext = GetContext(TraceLocation()))
            {
                var factory = new ListProductParameterFactory(objectContext);
                // Upsert: the first row with this name is updated, otherwise a new row is created.
                // With duplicate names only the first row found changes, and other value columns
                // are left as they are.
                var parameter = factory?.FindFirst("ParameterName = {0}", parameterName);
                if (parameter == null)
                {
                    parameter = factory.CreateObject();
                    parameter.ParameterName = parameterName;
                }

                parameter.StringValue = stringValue;

                objectContext.SaveChanges();
            }
        }

        /// <summary>
        /// Gets the integer parameter; checks for the presence in the DB, and if DNE, returns the default value.
        /// </summary>
        protected int GetListProductIntegerParameter(string parameterName, int defaultValue)
        {
            int? theInteger = null;
            using (var objectContext = GetContext(TraceLocation()))
            {
                var factory = new ListProductParameterFactory(objectContext);
                var parameter = factory?.FindFirst("ParameterName = {0}", parameterName);
                // The value is read before the context is disposed; an absent row or a null
                // IntegerValue gives defaultValue.
                theInteger = parameter?.IntegerValue;
            }

            if (theInteger == null)
                return defaultValue;
            return theInteger.Value;
        }
        /// <summary>
        /// Same lookup as the integer getter; an absent row or a null BoolValue returns
        /// defaultValue, which is false unless given.
        /// </summary>
        protected bool GetListProductBoolParameter(string parameterName, bool defaultValue = false)
        {
            bool? theBoolValue = null;
            using (var objectContext = GetContext(TraceLocation()))
            {
                var factory = new ListProductParameterFactory(objectContext);
                var parameter = factory?.FindFirst("ParameterName = {0}", parameterName);
                theBoolValue = parameter?.BoolValue;
            }

            if (theBoolValue == null)
                return defaultValue;
            return theBoolValue.Value;
        }

        protected void SetListProductIntegerParameter(string parameterName, int integerValue)
        {
            using (var objectContext = GetContext(TraceLocation()))
            {
                var factory = new ListProductParameterFactory(objectContext);
                var parameter = factory?.FindFirst("ParameterName = {0}", parameterName);
                if (parameter == null)
                {
                    parameter = factory.CreateObject();
                    parameter.ParameterName = parameterName;
                }

                // Only IntegerValue is set, so an existing StringValue on the same row is kept.
                parameter.IntegerValue = integerValue;

                objectContext.SaveChanges();
            }
        }

        /// <summary>
        /// Returns null both when no row matches and when the row's StringValue is null; both
        /// public string getters build on this.
        /// </summary>
        private string FindListProductStringParameter(string parameterName)
        {
            string theString = null;
            using (var objectContext = GetContext(TraceLocation()))
            {
                var factory = new ListProductParameterFactory(objectContext);
                var parameter = factory?.FindFirst("ParameterName = {0}", parameterName);
                theString = parameter?.StringValue;
            }

            return theString;
        }
    }
}
