using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelSurveyPatient : EntityObject
    {
    }

    public class RelSurveyPatientFactory : ObjectFactory<RelSurveyPatient>
    {
        public RelSurveyPatientFactory(ObjectContext context) : base(context) { }
    }
}
