/*
 * Stores a visit with its title view row, two users and two title settings, then asks the form
 * title service for the visit's title as each user. One setting is tied to a user setting uid and
 * the other has none. A user whose setting uid matches a row gets that row's prefix and columns,
 * and any other user falls back to the row without a setting uid.
 */
using System;
using System.IO;
using cyviRix.FrameworkBO.Services.Visits;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.ClientScreens
{
    [Collection("Start")]
    public class FormTitleTests
    {
        [Fact]
        public void VisitTitleUsesTheUsersColumnsElseTheSharedDefaultSkippingEmptyValues()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                var context = new ObjectContext();
                Guid visitUid = Guid.NewGuid(), ownSetting = Guid.NewGuid(), withOwn = Guid.NewGuid(), withDefault = Guid.NewGuid();
                context.CreateObject<Visit>(visitUid).VisitUid = visitUid;
                var view = context.CreateObject<ViewFormTitleVisit>(visitUid);
                view.Uid = visitUid;
                view.VisitDate = "03/09/2026";
                view.FullName = "Smith, Joan";
                view.ExternalID = "P100";
                view.Gender = "F";
                User(context, withOwn, ownSetting);
                User(context, withDefault, Guid.NewGuid());
                // The prefix names the VisitDate column in brackets and is replaced by its value.
                // Each column is written with its own prefix, and MedicalRecordNumber, never set
                // on the view, is left out together with its MRN prefix.
                Setting(context, ownSetting, "[VisitDate]",
                    "<root><user><column name=\"FullName\" prefix=\"\"/><column name=\"MedicalRecordNumber\" prefix=\"/MRN:\"/><column name=\"ExternalID\" prefix=\"/\"/><column name=\"Gender\" prefix=\"/\"/></user></root>");
                // A null user setting uid makes this the shared default that users without a
                // matching row fall back to.
                Setting(context, null, "FNC", "<root><default profile=\"practice\"><column name=\"FullName\" prefix=\"\"/></default></root>");
                context.SaveChanges();

                var service = new FormTitleService();
                // The titles are read through a sibling context of the context that saved the
                // rows.
                var reader = context.CreateSiblingContext();
                // The expected text is the visit date, a dash, and then the full name, external id
                // and gender joined by their slash prefixes.
                Assert.Equal("03/09/2026 - Smith, Joan/P100/F", service.GetFormTitleForVisitAsync(reader, withOwn, visitUid, false).Result.Result);
                Assert.Equal("FND - Smith, Joan", service.GetFormTitleForVisitAsync(reader, withDefault, visitUid, false).Result.Result);
                // A visit uid with no view row yields a failed result.
                Assert.True(service.GetFormTitleForVisitAsync(reader, withOwn, Guid.NewGuid(), false).Result.IsFailure);
            }
        }

        [Fact]
        public void PatientTitleForAPatientThatIsNotFoundIsAFailure()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                Assert.True(new FormTitleService().GetFormTitleForPatientAsync(new ObjectContext(), Guid.NewGuid()).Result.IsFailure);
            }
        }

        /// <summary>
        /// The user's object key and its PersonUid are the same guid, and the service is called
        /// with that guid.
        /// </summary>
        static void User(ObjectContext context, Guid userUid, Guid userSettingUid)
        {
            var user = context.CreateObject<UserPRM>(userUid);
            user.PersonUid = userUid;
            user.UserSettingUid = userSettingUid;
        }

        static void Setting(ObjectContext context, Guid? userSettingUid, string prefix, string columns)
        {
            var setting = context.CreateObject<RelFormTitleUserSetting>(Guid.NewGuid());
            setting.UserSettingUid = userSettingUid;
            setting.Prefix = prefix;
            setting.Columns = columns;
        }
    }
}
