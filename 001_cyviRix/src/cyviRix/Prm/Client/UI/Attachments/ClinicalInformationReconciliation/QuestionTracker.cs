/*
 * Finds and creates ListQuestion records during reconciliation, and remembers the uid of each
 * question it creates. DeleteUnusedQuestions later deletes any of those that still have no
 * PatientHistoryDetailQuestion entries, then forgets the uids. Create calls must therefore come
 * before the cleanup, on the same tracker instance.
 */
using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.Client.UI.Attachments.ClinicalInformationReconciliation
{
    public class QuestionTracker
    {
        public class QuestionCreationParameters
        {
            public string QuestionName { get; set; }
            public Guid HistoryGroupUid { get; set; }
            public Guid AnswerGroupUid { get; set; }
            /// <summary>
            /// Nullable, and copied unchanged into FDB_HIC_SEQNNull.
            /// </summary>
            public int? FdbHicSeqn { get; set; }
            public string FdbIdType { get; set; }
            public int DisplayOrder { get; set; }
        }

        private readonly HashSet<Guid> trackedQuestions = new HashSet<Guid>();

        public ListQuestion Find(ObjectContext objectContext, Guid questionUid)
        {
            if (questionUid == Guid.Empty)
            {
                // An empty uid returns null without querying.
                return null;
            }
            return new ListQuestionFactory(objectContext).FindObject(questionUid);
        }

        public  ListQuestion Find(ObjectContext objectContext, string questionName, Guid historyGroupUid)
        {
            if (string.IsNullOrEmpty(questionName))
            {
                return null;
            }
            // The match needs both the exact name and the history group, and only the first result
            // is returned.
            return new ListQuestionFactory(objectContext).FindFirst("Name = {0} AND HistoryGroupUid = {1}", questionName, historyGroupUid);
        }

        public ListQuestion Create(ObjectContext objectContext, QuestionCreationParameters qcp)
        {
            var qf = new ListQuestionFactory(objectContext);
            var question = qf.CreateObject();
            question.Name = qcp.QuestionName;
            question.FDBIDType = qcp.FdbIdType;
            question.FDB_HIC_SEQNNull = qcp.FdbHicSeqn;
            question.HistoryGroupUid = qcp.HistoryGroupUid;
            question.AnswerGroupUid = qcp.AnswerGroupUid;
            question.DisplayOrder = qcp.DisplayOrder;
            // Every question created here allows multiple answers, whatever the parameters say.
            question.AllowMultiple = true;

            // Tracking lets DeleteUnusedQuestions remove this question if nothing ends up
            // referring to it.
            TrackNewQuestion(question);

            return question;
        }

        public void DeleteUnusedQuestions(ObjectContext objectContext)
        {
            foreach (var questionUid in trackedQuestions)
            {
                var question = Find(objectContext, questionUid);
                //not a new unmodified object and do not currently used
                if (question != null && question.IsCreated && !question.IsDeleted && question.PatientHistoryDetailQuestion.Count <= 0)
                {
                    question.Delete();
                }
            }
            // Clearing means later calls delete nothing until Create runs again.
            trackedQuestions.Clear();
        }

        private void TrackNewQuestion(ListQuestion question)
        {
            trackedQuestions.Add(question.QuestionUid);
        }
    }
}
