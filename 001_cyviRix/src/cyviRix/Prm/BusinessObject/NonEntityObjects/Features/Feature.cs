using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.Features
{
    /// <summary>
    /// A switchable feature, kept as the product parameter named after the feature's class: on
    /// when its BoolValue is set, configured by its XMLValue. Get returns null when the database
    /// has no such parameter.
    /// </summary>
    public abstract class Feature<T> where T : Feature<T>, new()
    {
        public bool IsEnabled { get; private set; }
        public string XMLValue { get; private set; }
        /// <summary>The parameter's number, where the feature takes one (null when it is unset).</summary>
        public int? IntegerValue { get; private set; }

        public static T Get(ObjectContext context)
        {
            ListProductParameter parameter = new ListProductParameterFactory(context).FindFirst("ParameterName = {0}", typeof(T).Name);
            return parameter == null ? null : new T { IsEnabled = parameter.BoolValue, XMLValue = parameter.XMLValue, IntegerValue = parameter.IsDBNullValue("IntegerValue") ? (int?)null : parameter.IntegerValue };
        }
    }
}
