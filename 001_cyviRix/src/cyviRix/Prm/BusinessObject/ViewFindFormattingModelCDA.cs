/*
 * Entity object for a listed template, either a formatting model or a CDA section, and a nested
 * DTO built from it. CreateFromFormattingTemplateUids looks each uid up through a factory and
 * copies PKUid, Name and IsCDASection into the DTO. The two filters then split that list by IsCDA.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindFormattingModelCDA : EntityObject
    {
        public bool IsCDASection { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PKUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool QualifiesAsClinicalSummary { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string RootObjectType { get { return GetValue<string>(); } set { SetValue(value); } }

        /// <summary>A template chosen for generation: a formatting model or a CDA section, as the view lists them.</summary>
        public class FormattingModelCDA
        {
            public Guid Uid { get; set; }
            public string Name { get; set; }
            public bool IsCDA { get; set; }

            /// <summary>The templates of the uids (formatting models and CDA sections alike), in their order; a uid the view doesn't list is left out.</summary>
            public static List<FormattingModelCDA> CreateFromFormattingTemplateUids(ObjectContext objectContext, IEnumerable<Guid> uids)
            {
                // One factory serves every lookup in this call.
                var factory = new ViewFindFormattingModelCDAFactory(objectContext);
                // Makes one FindFirst per uid, in input order; misses are dropped and duplicates
                // kept, so [A, B, A] with B unlisted gives [A, A]. ToList runs the lookups
                // immediately, and a null uids throws from Select.
                return uids.Select(uid => factory.FindFirst("PKUid = {0}", uid)).Where(view => view != null)
                    .Select(view => new FormattingModelCDA { Uid = view.PKUid, Name = view.Name, IsCDA = view.IsCDASection })
                    .ToList();
            }

            public static List<FormattingModelCDA> FormattingModelsOnly(IEnumerable<FormattingModelCDA> templates)
            {
                // Keeps the input order, and together with CdaTemplatesOnly it places every
                // template in exactly one list.
                return templates.Where(t => !t.IsCDA).ToList();
            }

            public static List<FormattingModelCDA> CdaTemplatesOnly(IEnumerable<FormattingModelCDA> templates)
            {
                return templates.Where(t => t.IsCDA).ToList();
            }
        }
    }

    public class ViewFindFormattingModelCDAFactory : ObjectFactory<ViewFindFormattingModelCDA>
    {
        public ViewFindFormattingModelCDAFactory(ObjectContext context) : base(context) { }
    }
}
