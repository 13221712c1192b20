/*
 * Entity for a category of external material sources, with a name, an additional data string and
 * an IsTrackable flag; the factory binds it to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ExternalMaterialSourceCategory : EntityObject
    {
        public string AdditionalData { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CategoryName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Lists the sources whose ExternalMaterialSourceCategoryUid points at this category, the
        /// reverse of ExternalMaterialSource.ExternalMaterialSourceCategory.
        /// </summary>
        public IEntityObjectList<ExternalMaterialSource> ExternalMaterialSourceExternalMaterialSourceCategory { get { return GetRelatedObjects<ExternalMaterialSource>("ExternalMaterialSourceCategoryUid"); } }
        public Guid ExternalMaterialSourceCategoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsTrackable { get { return GetValue<bool>(); } set { SetValue(value); } }
    }

    public class ExternalMaterialSourceCategoryFactory : ObjectFactory<ExternalMaterialSourceCategory>
    {
        public ExternalMaterialSourceCategoryFactory(ObjectContext context) : base(context) { }
    }
}
