/*
 * Reads and maintains links between a person and a patient program. Each link is one
 * RelPatientProgramPersonWeb row, and its Inactive value is 0 while the link is active, or
 * otherwise the reason it was switched off. The list Get returns only active rows, while the pair
 * Get and both change methods find the row for a person/program pair whatever its state. All edits
 * stay in the ObjectContext passed to the constructor, and nothing here saves it.
 */
using cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Core;

namespace FrameworkBO.Util.FacilityPortal {
    public class RelPatientProgramPersonWebRepository {

        private readonly RelPatientProgramPersonWebFactory _relPatientProgramPersonWebFactory;
        private readonly ObjectContext _objectContext;

        public RelPatientProgramPersonWebRepository(ObjectContext objectContext) {
            _objectContext = objectContext;
            this._relPatientProgramPersonWebFactory = new RelPatientProgramPersonWebFactory(_objectContext);
        }

        public IEnumerable<RelPatientProgramPersonWeb> Get(Guid personId) {
            var q = Qualifier.Format("PersonUid = {0} and Inactive = 0", personId);
            // Spans asks for each row's Person and PatientProgram to be loaded in the same fetch,
            // so callers can use them without further lookups.
            var fs = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(RelPatientProgramPersonWeb), true)) {
                Qualifier = q,
                NoLock = true,
                Spans = new string[] { "Person", "PatientProgram" }
            };

            return _objectContext.GetObjects(fs).Cast<RelPatientProgramPersonWeb>();
        }

        /// <summary>
        /// Matches regardless of Inactive, so it can return a disabled link. Returns null when no
        /// row exists for the pair.
        /// </summary>
        public RelPatientProgramPersonWeb Get(Guid personUid, Guid patientProgramUid) {
            return this._relPatientProgramPersonWebFactory.FindFirst("PersonUid={0} and PatientProgramUid = {1}",
                personUid, patientProgramUid);
        }

        /// <summary>
        /// Keeps one row per pair. An existing row, even a disabled one, is switched back on
        /// instead of being duplicated: after DisableRelationship(p, g), calling this with the same
        /// p and g sets Inactive to 0 on that same row.
        /// </summary>
        public RelPatientProgramPersonWeb CreateActivateRelationship(Guid personUid, Guid patientProgramUid) {
            var rel = this._relPatientProgramPersonWebFactory.FindFirst("PersonUid={0} and PatientProgramUid={1}", personUid, patientProgramUid);
            if (rel == null) {
                rel = this._relPatientProgramPersonWebFactory.CreateObject();
                rel.PersonUid = personUid;
                rel.PatientProgramUid = patientProgramUid;
                rel.LastModifiedDate = DateTime.UtcNow;
            } else {
                rel.Inactive = 0;
            }

            rel.LastModifiedDate = DateTime.UtcNow;
            return rel;
        }

        /// <summary>
        /// Returns null and changes nothing when the pair has no row. Otherwise the given reason
        /// becomes the Inactive value, so the list Get stops returning the row.
        /// </summary>
        public RelPatientProgramPersonWeb DisableRelationship(Guid personUid, Guid patientProgramUid, 
            RelPatientProgramPersonWebBase.Inactives reason = RelPatientProgramPersonWebBase.Inactives.Inactive) {
            var rel = this._relPatientProgramPersonWebFactory.FindFirst("PersonUid={0} and PatientProgramUid={1}", 
                personUid, patientProgramUid);
            if (rel != null) {
                rel.Inactive = reason;
                rel.LastModifiedDate = DateTime.UtcNow;
            }
            return rel;
        }
    }
}
