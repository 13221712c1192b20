/*
 * Points a text editor at a property path within one of two data sources, which is stored as an
 * enum, with a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListTextEditor : EntityObject
    {
        public Guid ListTextEditorUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DataSources DataSource { get { return GetValue<DataSources>(); } set { SetValue(value); } }
        public string PropertyPath { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Members carry explicit numbers, so reordering them keeps LocalVisit at 0 and
        /// PatientVisit at 1.
        /// </summary>
        public enum DataSources { LocalVisit = 0, PatientVisit = 1 }
    }

    public class ListTextEditorFactory : ObjectFactory<ListTextEditor>
    {
        public ListTextEditorFactory(ObjectContext context) : base(context) { }
    }
}
