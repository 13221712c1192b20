/*
 * Declares an entity whose three values, descdisplay, medid and pmid, are read and written through
 * the inherited GetValue and SetValue, and a factory that passes its ObjectContext on to
 * ObjectFactory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class fdb_packageddrug : EntityObject
    {
        public string descdisplay { get { return GetValue<string>(); } set { SetValue(value); } }
        public int medid { get { return GetValue<int>(); } set { SetValue(value); } }
        public string pmid { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class fdb_packageddrugFactory : ObjectFactory<fdb_packageddrug>
    {
        public fdb_packageddrugFactory(ObjectContext context) : base(context) { }
    }
}
