/*
 * Builds a patient's financial aggregate; createNewContext chooses whether a fresh context is used
 * instead of the one passed in.
 */
using System;
using cyviRix.FrameworkBO.Repositories.Models.FinancialAggregates;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.FinancialAggregates {
   public interface IPatientAggregateService {
      PatientAggregateDto GetPatientAggregate(ObjectContext objectContext, Guid patientUid);
      PatientAggregateDto GetPatientAggregate(ObjectContext objectContext, Guid patientUid, bool createNewContext);    
   }
}
