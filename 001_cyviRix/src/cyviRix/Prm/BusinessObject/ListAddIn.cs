/*
 * Maps an add-in list row and offers a static check of whether an add-in is usable. IsAddInEnabled
 * looks the row up by Guid in the given ObjectContext. It returns true only when the row exists
 * and Inactive is false. RelAddInTypeAddIn lists the RelAddInType rows that share this row's
 * AddInUid. The factory binds the type to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListAddIn : EntityObject
    {
        public Guid AddInUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string AcquirerAssemblyQualifiedName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ConfigurationData { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public IEntityObjectList<RelAddInType> RelAddInTypeAddIn { get { return GetRelatedObjects<RelAddInType>("AddInUid"); } }

        /// <summary>Whether the add-in's row exists and is active (licence verification inactivates add-ins that have no licence).</summary>
        public static bool IsAddInEnabled(Guid addInUid, ObjectContext objectContext)
        {
            var addIn = objectContext.GetObjectFromTable<ListAddIn>(addInUid);
            // A missing row counts as disabled, just as an inactive one does.
            return addIn != null && !addIn.Inactive;
        }
    }

    public class ListAddInFactory : ObjectFactory<ListAddIn>
    {
        public ListAddInFactory(ObjectContext context) : base(context) { }
    }
}
