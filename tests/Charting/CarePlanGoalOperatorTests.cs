/*
 * Runs ServerCarePlanService from a composition root bound to the started server's database
 * connection. The first test seeds miscellaneous list rows of two list types and checks that
 * GetCarePlanGoalOperator returns only the goal-operator rows, sorted by DisplayOrder, with each
 * Val read as the operator Id. The second seeds two people, each with a user and a ViewFindUser
 * row, and checks that SearchPerson with searchUser set finds one of them by a name prefix.
 * AddMisc builds one unsaved list row; its caller saves.
 */
using System.IO;
using System.Linq;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.CarePlan;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Charting
{
    /// <summary>
    /// Care plans: the goal operators a goal can compare with come from the care-plan operator rows of the
    /// miscellaneous list, in display order, each with the operator code its value holds.
    /// </summary>
    [Collection("Start")]
    public class CarePlanGoalOperatorTests
    {
        [Fact]
        public void GoalOperatorsAreTheOperatorRowsInDisplayOrderWithTheirCodes()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                // The scope is initialized with the server's connection before any service is
                // taken from it.
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                AddMisc(context, "CarePlanGoalOperator", "Less than", "1", 2);
                AddMisc(context, "CarePlanGoalOperator", "Between", "0", 1);
                AddMisc(context, "CarePlanGoalOperator", "Unset", "n/a", 3);
                // This row of another list type has DisplayOrder 0, so it would sort first if it
                // got through. Its absence shows the list type is matched.
                AddMisc(context, "CareplanItemStatus", "Active", "1", 0);
                context.SaveChanges();

                var operators = scope.GetService<ServerCarePlanService>().GetCarePlanGoalOperator(new ObjectContext()).ToList();

                // Display orders 1, 2 and 3 give Between, Less than and Unset, although the rows
                // were added in the order 2, 1, 3.
                Assert.Equal(new[] { "Between", "Less than", "Unset" }, operators.Select(o => o.Name));
                // A value that is no number gives operator 0.
                Assert.Equal(new[] { 0, 1, 0 }, operators.Select(o => (int)o.Id));
            }
        }

        [Fact]
        public void APersonSearchForTheStartOfANameFindsOnlyTheUsersWhoseNameStartsWithIt()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                foreach (var (first, last) in new[] { ("Grace", "Hopper"), ("Ada", "Lovelace") })
                {
                    var person = new PersonFactory(context).CreateObject();
                    person.FirstName = first;
                    person.LastName = last;
                    new UserPRMFactory(context).CreateObject(person.PersonUid);
                    // The person, user and ViewFindUser rows share one PersonUid, so each found
                    // entry ties back to one person.
                    var found = context.CreateObject<ViewFindUser>();
                    found.PersonUid = person.PersonUid;
                    found.FirstName = first;
                    found.LastName = last;
                }
                context.SaveChanges();

                // "Hop" starts only one of the four names, so exactly one of the two people is
                // expected back.
                var people = scope.GetService<ServerCarePlanService>().SearchPerson(new ObjectContext(), "Hop", 10, false, searchUser: true).ToList();

                Assert.Single(people);
            }
        }

        private static void AddMisc(ObjectContext context, string listType, string name, string val, int displayOrder)
        {
            var misc = new ListMiscFactory(context).CreateObject();
            misc.ListType = listType;
            misc.Name = name;
            misc.Val = val;
            misc.DisplayOrder = displayOrder;
        }
    }
}
