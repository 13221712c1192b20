using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class downloadedFiles : EntityObject
    {
    }

    public class downloadedFilesFactory : ObjectFactory<downloadedFiles>
    {
        public downloadedFilesFactory(ObjectContext context) : base(context) { }
    }
}
