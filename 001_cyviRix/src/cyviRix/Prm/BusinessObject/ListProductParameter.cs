/*
 * Stores named configuration values in ListProductParameter rows, with each typed value in the
 * column that ColumnFor picks for its type. Readers locate a row by ParameterName or by key, and
 * ValueOf then converts the matching column or falls back to a default. Writers find or create the
 * row, and Store sets that column, committing only when asked. Reads and writes both go through
 * ColumnFor, so a value written as one type must be read as a type that maps to the same column.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListProductParameter : ListProductParameterBase
    {
        /// <summary>
        /// With no row of that name, or with a null in the mapped column, the result is default(T):
        /// 0 for int, false for bool and null for string.
        /// </summary>
        public static T GetParameterValue<T>(ObjectContext context, string parameterName) { return ValueOf(Find(context, parameterName), default(T)); }
        public DateTime? LastModifiedDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public static T GetParameterValue<T>(ObjectContext context, Guid productParameterUid) { return ValueOf(new ListProductParameterFactory(context).FindObject(productParameterUid), default(T)); }
        public static string GetParameterValueString(ObjectContext context, string parameterName) { return GetParameterValue<string>(context, parameterName); }
        public static bool GetBoolValueWithDefault(ObjectContext context, string parameterName, bool defaultValue = false) { return ValueOf(Find(context, parameterName), defaultValue); }
        public static int GetIntegerValueWithDefault(ObjectContext context, string parameterName, int defaultValue) { return ValueOf(Find(context, parameterName), defaultValue); }

        public static void SetParameterValue<T>(ObjectContext context, string parameterName, T value, bool saveChanges = false)
        {
            // A missing name makes a new row under a fresh Guid and sets its ParameterName before
            // the value is stored.
            var parameter = Find(context, parameterName);
            if (parameter == null)
            {
                parameter = new ListProductParameterFactory(context).CreateObject(Guid.NewGuid());
                parameter.ParameterName = parameterName;
            }
            Store(parameter, value, saveChanges);
        }

        public static void SetParameterValue<T>(ObjectContext context, Guid productParameterUid, T value, bool saveChanges = false)
        {
            // Unlike the name overload, a missing row is created under the caller's key, and its
            // ParameterName is left unset.
            Store(new ListProductParameterFactory(context).FindObject(productParameterUid) ?? new ListProductParameterFactory(context).CreateObject(productParameterUid), value, saveChanges);
        }

        /// <summary>
        /// FindFirst returns one match when several rows share a name, and null when none does.
        /// </summary>
        static ListProductParameter Find(ObjectContext context, string parameterName) { return new ListProductParameterFactory(context).FindFirst("ParameterName = {0}", parameterName); }

        /// <summary>The value column that holds a parameter of type <paramref name="type"/>.</summary>
        static string ColumnFor(Type type)
        {
            // Nullable types map like their underlying type, so int? and int both use
            // IntegerValue.
            type = Nullable.GetUnderlyingType(type) ?? type;
            // For example, bool maps to BoolValue, DateTime? maps to DateTimeValue, and string or
            // any type not listed maps to StringValue.
            return type == typeof(bool) ? "BoolValue" : type == typeof(int) ? "IntegerValue" : type == typeof(Guid) ? "GuidValue" : type == typeof(DateTime) ? "DateTimeValue" : "StringValue";
        }

        static T ValueOf<T>(ListProductParameter parameter, T defaultValue)
        {
            var column = ColumnFor(typeof(T));
            return parameter == null || parameter.IsNull(column) ? defaultValue : (T)ObjectContext.ConvertTo(parameter.GetProperty(column), typeof(T));
        }

        static void Store<T>(ListProductParameter parameter, T value, bool saveChanges)
        {
            parameter.SetProperty(ColumnFor(typeof(T)), value);
            // Without saveChanges, the new value stays pending in the context until the caller
            // saves it.
            if (saveChanges)
                parameter.Context.SaveChanges();
        }
    }

    public class ListProductParameterFactory : ObjectFactory<ListProductParameter>
    {
        public ListProductParameterFactory(ObjectContext context) : base(context) { }
    }
}
