using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class UserPRM : UserPRMBase
    {
    }

    public class UserPRMFactory : ObjectFactory<UserPRM>
    {
        public UserPRMFactory(ObjectContext context) : base(context) { }
    }
}
