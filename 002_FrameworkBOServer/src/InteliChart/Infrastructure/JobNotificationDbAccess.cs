/*
 * Returns, without running it, a SQL query for the notification recipients of the job identified
 * by SystemGuid.InteliChartJobUid. It yields one row per JobNotification with the job name and
 * notify flags, plus either the member user's name and person Uid or the member group's name and
 * Uid. The left joins leave the unused side null.
 */
using cyviRix.Prm.BusinessObject;
using System.Linq;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
	public static class JobNotificationDbAccess
	{
		public static string GetRecipientsQuery()
		{
			var sqlStatement = string.Format(@"select lj.Name as JobName, 
                          lj.NotifyOnFailure, 
                          lj.NotifyOnSuccess, 
                          up.LastName PersonLastName, 
                          up.FirstName PersonFirstName, 
                          up.PersonUid, 
                          grp.Name as UserGroupName, 
                          grp.UserGroupUid
                     from ListJob lj
                       Join JobNotification jn on jn.JobUid = lj.JobUid
                       Left Join UserPRM usr on usr.PersonUid = jn.MemberUserUid
                       Left Join Person up on up.PersonUid = usr.PersonUid
                       Left Join ListUserGroup grp on grp.UserGroupUid = jn.MemberUserGroupUid
                     where lj.JobUid = '{0}'", SystemGuid.InteliChartJobUid);

			return sqlStatement;
		}
	}
}
