using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListFhirLaunchParameterField : EntityObject
    {
        /// <summary>The launch context the field's value comes from: Patient, Provider, User, Practice or Visit.</summary>
        public string ContextType { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid FhirLaunchParameterFieldUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }

        /// <summary>The launch parameter fields, only the active ones when <paramref name="activeOnly"/> is set.</summary>
        public static IEntityObjectList<ListFhirLaunchParameterField> GetListFhirLaunchParameterFields(ObjectContext objectContext, bool activeOnly)
        {
            var factory = new ListFhirLaunchParameterFieldFactory(objectContext);
            return activeOnly ? factory.Find("Inactive = {0}", false) : factory.FindAllObjects();
        }
    }

    public class ListFhirLaunchParameterFieldFactory : ObjectFactory<ListFhirLaunchParameterField>
    {
        public ListFhirLaunchParameterFieldFactory(ObjectContext context) : base(context) { }
    }
}
