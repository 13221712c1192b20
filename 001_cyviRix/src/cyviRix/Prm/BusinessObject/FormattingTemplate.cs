/*
 * Holds a formatting template's key and the flag saying whether it qualifies as a clinical
 * summary.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class FormattingTemplate : EntityObject
    {
        public bool QualifiesAsClinicalSummary { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid FormattingTemplateUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
