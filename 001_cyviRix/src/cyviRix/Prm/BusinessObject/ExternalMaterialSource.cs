/*
 * Entity for an external material source with a name, URL and published date. It belongs to an
 * ExternalMaterialSourceCategory and has related RelExternalMaterialSourceUserPRM rows; the
 * factory binds it to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ExternalMaterialSource : EntityObject
    {
        /// <summary>
        /// The category object is resolved and assigned through the
        /// ExternalMaterialSourceCategoryUid column, which is also exposed below as a Guid.
        /// </summary>
        public ExternalMaterialSourceCategory ExternalMaterialSourceCategory { get { return GetRelatedObject<ExternalMaterialSourceCategory>("ExternalMaterialSourceCategoryUid"); } set { SetRelatedObject("ExternalMaterialSourceCategoryUid", value); } }
        public Guid ExternalMaterialSourceCategoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ExternalMaterialSourceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime PublishedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Lists the rows whose ExternalMaterialSourceUid matches this source; the property has no
        /// setter.
        /// </summary>
        public IEntityObjectList<RelExternalMaterialSourceUserPRM> RelExternalMaterialSourceUserPRMExternalMaterialSource { get { return GetRelatedObjects<RelExternalMaterialSourceUserPRM>("ExternalMaterialSourceUid"); } }
        public string URL { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ExternalMaterialSourceFactory : ObjectFactory<ExternalMaterialSource>
    {
        public ExternalMaterialSourceFactory(ObjectContext context) : base(context) { }
    }
}
