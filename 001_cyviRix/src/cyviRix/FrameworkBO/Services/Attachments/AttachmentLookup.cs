/*
 * Counts the attachments that reach a person through RelAttachmentGroup and AttachmentGroup rows,
 * running raw SQL through the ObjectContext. One method can also limit the count to a single
 * attachment type.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Attachments;

public static class AttachmentLookup
{
    public static int GetAttachmentCountByAttachmentType(ObjectContext objectContext, System.Guid personUid, System.Guid attachmentTypeUid)
    {
        var objParams = new List<IDataParameter>();
        // The nolock hints read uncommitted rows. The joins count an attachment once for each
        // relationship row that links its group to the person, so a group linked twice is counted
        // twice. Groups linked only by a responsible party are not counted.
        var selectQuery = @"SELECT count(a.AttachmentUid) FROM dbo.RelAttachmentGroup AS rag with(nolock)
                                INNER JOIN  dbo.AttachmentGroup AS ag with(nolock) ON rag.AttachmentGroupUid = ag.AttachmentGroupUid
                                INNER JOIN dbo.Attachment AS a with(nolock) ON ag.AttachmentGroupUid = a.AttachmentGroupUid
                                where rag.personUid=@personUid and a.AttachmentTypeUid=@type";

        objParams.Add(new SqlParameter("@personUid", personUid));
        objParams.Add(new SqlParameter("@type", attachmentTypeUid));

        var attachmentCount = objectContext.ExecuteScalar(selectQuery, objParams);

        // A DBNull result falls back to 0; otherwise the scalar is unboxed as an int.
        if (attachmentCount != System.DBNull.Value)
        {
            return (int)attachmentCount;
        }

        return 0;
    }

    public static int GetAttachmentCountByPatient(ObjectContext objectContext, System.Guid personUid)
    {
        var objParams = new List<IDataParameter>();
        var selectQuery = @"SELECT count(a.AttachmentUid) FROM dbo.RelAttachmentGroup AS rag with(nolock)
                                INNER JOIN  dbo.AttachmentGroup AS ag with(nolock) ON rag.AttachmentGroupUid = ag.AttachmentGroupUid
                                INNER JOIN dbo.Attachment AS a with(nolock) ON ag.AttachmentGroupUid = a.AttachmentGroupUid
                                where rag.personUid=@personUid";

        objParams.Add(new SqlParameter("@personUid", personUid));

        // Runs the same joins as the per-type count, without the type filter.
        var attachmentCount = objectContext.ExecuteScalar(selectQuery, objParams);

        if (attachmentCount != System.DBNull.Value)
        {
            return (int)attachmentCount;
        }

        return 0;
    }
}
