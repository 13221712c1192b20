using AppService.Core.Models.FND.VisitComment;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.FND
{
    /// <summary>
    /// The visit's comment row (VisitComment): the decision-support plans kept beside the plan tile while the visit is
    /// open, and merged into it when the note is completed.
    /// </summary>
    public class FndVisitCommentService : IFndVisitCommentService
    {
        /// <summary>
        /// Fails for a missing visit or one the user may not see.
        /// </summary>
        public CommandResult<FndVisitCommentDto> GetContent(ObjectContext objectContext, Visit visit, List<Guid> restrictedVisitUids, CurrentUserDto user, Guid tileId)
        {
            if (visit == null || (restrictedVisitUids != null && restrictedVisitUids.Contains(visit.VisitUid)))
            {
                return CommandResult.Failure<FndVisitCommentDto>("invalid VisitUid");
            }
            return CommandResult.Success(new FndVisitCommentDto());
        }

        public CommandResult<FndVisitCommentDto> UpdateContent(ObjectContext objectContext, Guid visitId, Guid tileId, FndVisitCommentDto visitCommentDto)
        {
            Visit visit = objectContext.GetObject<Visit>(visitId);
            if (visit == null)
            {
                return CommandResult.Failure<FndVisitCommentDto>("invalid VisitUid");
            }
            GetOrCreateComment(visit).LastModifiedDate = DateTime.Now;
            return CommandResult.Success(visitCommentDto);
        }

        /// <summary>
        /// Appends each comment's decision-support plans to its patient instructions (the plan tile) and clears them;
        /// true when any were merged.
        /// </summary>
        public bool MergeDSTPlansToPlanTile(Visit visit)
        {
            bool merged = false;
            foreach (VisitComment comment in visit.VisitCommentVisit.Where(c => !string.IsNullOrEmpty(c.DSTCommentHTML)))
            {
                comment.PatientInstructionHTML += comment.DSTCommentHTML;
                comment.DSTCommentHTML = null;
                comment.LastModifiedDate = DateTime.Now;
                merged = true;
            }
            return merged;
        }

        /// <summary>
        /// Keeps the plans of the visit's diagnoses, in their order, as the comment's decision-support text.
        /// </summary>
        public void SaveDSTToVisitComment(Visit visit, Guid dstConfigId)
        {
            string plans = string.Concat(visit.VisitDiagnosisVisit.Where(vd => !vd.IsDelete && !string.IsNullOrEmpty(vd.DxPlanHTML))
                .OrderBy(vd => vd.DisplayOrder).Select(vd => vd.DxPlanHTML));
            VisitComment comment = GetOrCreateComment(visit);
            comment.DSTCommentHTML = plans;
            comment.LastModifiedDate = DateTime.Now;
        }

        private static VisitComment GetOrCreateComment(Visit visit)
        {
            VisitComment comment = visit.VisitCommentVisit.OrderBy(c => c.DisplayOrder).FirstOrDefault();
            if (comment == null)
            {
                comment = visit.Context.CreateObject<VisitComment>();
                comment.VisitUid = visit.VisitUid;
            }
            return comment;
        }
    }
}
