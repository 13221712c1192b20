/*
 * Declares adding and deleting assessment procedures inside the caller's ObjectContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.Lists;
using AppService.Core.Models.FND.VisitAssessment;
using Neo.Core;
using AppService.Core.Models.VisitProcedures;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.FNC;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Server.Assessments;

namespace FrameworkBO.Server.Interfaces.Assessments
{
    public interface IAssessmentProceduresService
    {
        /// <summary>
        /// Takes a move-forward result and returns one of the same type.
        /// </summary>
        AssessmentMoveForwardResultDto AddProcedures(ObjectContext objectContext, AddAssessmentProcedureParams addParams, AssessmentMoveForwardResultDto moveForwardResult);
        /// <summary>
        /// Returns void, so any outcome it reports can only be written into the deleteResult passed
        /// in.
        /// </summary>
        void DeleteProcedures(ObjectContext objectContext, DeleteAssessmentProcedureParams deleteParams, AssessmentDeleteResultDto deleteResult);
    }
}
