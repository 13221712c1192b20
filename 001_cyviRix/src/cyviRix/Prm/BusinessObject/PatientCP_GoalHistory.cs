/*
 * A concrete goal history entity whose members all come from PatientCP_GoalHistoryBase, together
 * with its factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientCP_GoalHistory : PatientCP_GoalHistoryBase { }

    public class PatientCP_GoalHistoryFactory : ObjectFactory<PatientCP_GoalHistory>
    {
        public PatientCP_GoalHistoryFactory(ObjectContext context) : base(context) { }
    }
}
