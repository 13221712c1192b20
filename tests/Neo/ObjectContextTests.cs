/*
 * Checks the object context against an in-memory data store: saving and fetching through sibling
 * or new contexts, following keys and relations, rejecting and deleting changes, NeoDate
 * comparisons and enum columns. Objects made or changed in one context reach another only after
 * SaveChanges. Within one context the tests expect the same row to come back as the same instance.
 */
using System;
using System.Linq;
using Neo.Core;
using Stubs.SqlServer;
using Xunit;

namespace FrameworkBO.Tests.Neo
{
    public class ObjectContextTests
    {
        [Fact]
        public void SavedObjectsAreFetchedBySiblingContext()
        {
            var context = new ObjectContext(new InMemoryDataStore());
            var patient = new TPatientFactory(context).CreateObject();
            patient.Name = "Ann";
            patient.Age = 30;
            patient.BirthDate = new DateTime(1990, 5, 1);
            new TPatientFactory(context).CreateObject().Name = "Bob";
            Assert.True(context.HasChanges);
            context.SaveChanges();
            Assert.False(context.HasChanges);

            var sibling = context.CreateSiblingContext();
            // "ann" finds the saved "Ann", so the text comparison in this qualifier ignores case.
            var found = new TPatientFactory(sibling).FindFirst("Name = {0} AND Age > 20 AND Inactive = {1}", "ann", false);   // an unset flag reads as its default, false
            Assert.NotNull(found);
            // A sibling context holds its own instances, so the row is equal by key but is not the
            // same object.
            Assert.NotSame(patient, found);
            Assert.Equal(patient.TPatientUid, found.TPatientUid);
            Assert.Equal(new DateTime(1990, 5, 1), found.BirthDate);
            // Fetching the same key again returns the instance the sibling context already holds.
            Assert.Same(found, new TPatientFactory(sibling).FindObject(patient.TPatientUid));
            Assert.Equal(2, new TPatientFactory(sibling).FindAllObjects().Count);
        }

        [Fact]
        public void RelationsFollowKeysAndToManyListIsLive()
        {
            var store = new InMemoryDataStore();
            var context = new ObjectContext(store);
            var patient = context.CreateObject<TPatient>();
            var visit = context.CreateObject<TVisit>();
            visit.Patient = patient;
            Assert.Equal(patient.TPatientUid, visit.TPatientUid);
            var visits = patient.TVisitPatient;
            Assert.Single(visits);
            // The to-many list is live: an added visit counts at once, and a deleted one leaves
            // the list before any save.
            visits.Add(context.CreateObject<TVisit>());
            Assert.Equal(2, visits.Count);
            visit.Delete();
            Assert.Single(visits);
            context.SaveChanges();

            var other = new ObjectContext(store);
            var loaded = other.GetObject<TPatient>(patient.TPatientUid);
            // After a load, following the relation back from the visit gives the same patient
            // instance that was loaded.
            Assert.Same(loaded, loaded.TVisitPatient.Single().Patient);
            Assert.Single(new TVisitFactory(other).Find("Patient.TPatientUid = {0}", patient.TPatientUid));
            // The join keeps only visits whose patient matches its qualifier; no patient is named
            // nobody, so nothing comes back.
            var join = new FetchSpecification.FetchSpecificationJoin("TPatient", Qualifier.Format("Name = {0}", "nobody"), false);
            Assert.Empty(new ObjectContext(store).GetObjects(new FetchSpecification(typeof(TVisit)) { Joins = new[] { join } }));
        }

        [Fact]
        public void RejectChangesRestoresAndDropsNewObjects()
        {
            var store = new InMemoryDataStore();
            var context = new ObjectContext(store);
            var patient = context.CreateObject<TPatient>();
            patient.Name = "Ann";
            context.SaveChanges();

            patient.Name = "Changed";
            var added = context.CreateObject<TPatient>();
            // RejectChanges restores saved values and drops the object created since the last
            // save, which leaves one patient.
            context.RejectChanges();
            Assert.Equal("Ann", patient.Name);
            Assert.False(context.HasChanges);
            Assert.Single(context.GetAllLocalObjects<TPatient>());

            patient.Delete();
            Assert.Empty(new TPatientFactory(context).FindAllObjects());   // local deletion counts before the save
            context.SaveChanges();
            Assert.Null(new ObjectContext(store).GetObject<TPatient>(patient.TPatientUid));
        }

        [Fact]
        public void NeoDateComparesWithNullAndDateTime()
        {
            NeoDate none = null;
            // A null NeoDate reference compares equal to NeoDate.Null, and so does a null
            // DateTime? further down.
            Assert.True(none == NeoDate.Null);
            Assert.True(NeoDate.Today > new DateTime(2000, 1, 1));
            Assert.True(new DateTime(2000, 1, 1) < NeoDate.Today);
            Assert.False(NeoDate.Today == null);
            DateTime? noDate = null;
            Assert.False(noDate != NeoDate.Null);
        }

        [Fact]
        public void EnumColumnsAndOtherwiseNamedKeyRoundTrip()
        {
            var store = new InMemoryDataStore();
            var context = new ObjectContext(store);
            var patient = context.CreateObject<TPatient>();
            var log = context.CreateObject<TErrorLog>();
            log.Status = TStatus.Done;
            log.TPatientUid = patient.TPatientUid;
            context.SaveChanges();

            Assert.Equal("LogUid", log.EntityMap.PrimaryKeyColumn);
            var other = new ObjectContext(store);
            var found = other.GetObject<TErrorLog>(log.LogUid);
            Assert.Equal(TStatus.Done, found.Status);
            Assert.Null(found.LastStatus);
            found.LastStatus = TStatus.Waiting;
            // The fetch sees LastStatus as set in this context before any save, and qualifier
            // parameters accept enum values.
            Assert.Same(found, other.GetObjects<TErrorLog>(new FetchSpecification(typeof(TErrorLog)) { Qualifier = Qualifier.Format("Status = {0} AND LastStatus = {1}", TStatus.Done, TStatus.Waiting) }).Single());
            Assert.Same(found, other.GetObject<TPatient>(patient.TPatientUid).GetProperty<TErrorLogRelation>("TErrorLogPatient").Single());
        }
    }
}
