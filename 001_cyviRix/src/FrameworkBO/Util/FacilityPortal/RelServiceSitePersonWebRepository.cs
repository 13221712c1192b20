/*
 * Reads and maintains links between a person and a service site, stored as RelServiceSitePersonWeb
 * rows. Inactive is 0 for an active link, or otherwise the reason it was switched off. The list
 * Get filters to active rows, while the pair lookup and the activate/disable methods work on the
 * single row for a person/site pair in any state. Changes are made only in the constructor's
 * ObjectContext, and none are saved here.
 */
using cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Core;

namespace FrameworkBO.Util.FacilityPortal {
    public class RelServiceSitePersonWebRepository {

        private readonly RelServiceSitePersonWebFactory _relServiceSitePersonWebFactory;
        private readonly ObjectContext _objectContext;

        public RelServiceSitePersonWebRepository(ObjectContext objectContext) {
            _objectContext = objectContext;
            this._relServiceSitePersonWebFactory = new RelServiceSitePersonWebFactory(_objectContext);
        }

        public IEnumerable<RelServiceSitePersonWeb> Get(Guid personId) {
            var q = Qualifier.Format("PersonUid = {0} and Inactive = 0", personId);
            // Person and ServiceSite are loaded with each row through Spans, so no separate lookup
            // is needed to read them.
            var fs = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(RelServiceSitePersonWeb), true)) {
                Qualifier = q,
                NoLock = true,
                Spans = new string[] { "Person", "ServiceSite" }
            };

            return _objectContext.GetObjects(fs).Cast<RelServiceSitePersonWeb>();
        }

        /// <summary>
        /// Ignores Inactive, so a disabled link is returned too. Null means the pair has never been
        /// linked.
        /// </summary>
        public RelServiceSitePersonWeb Get(Guid personUid, Guid serviceSiteUid) {
            return this._relServiceSitePersonWebFactory.FindFirst("PersonUid={0} and ServiceSiteUid = {1}",
                personUid, serviceSiteUid);
        }

        public RelServiceSitePersonWeb CreateActivateRelationship(Guid personUid, Guid serviceSiteUid) {
            
            // Looks up the pair in any state, so a link disabled earlier is reused and reactivated
            // instead of gaining a second row for the same person and site.
            var rel = this._relServiceSitePersonWebFactory.FindFirst("PersonUid={0} and ServiceSiteUid={1}", personUid, serviceSiteUid);
            if (rel == null) {
                rel = this._relServiceSitePersonWebFactory.CreateObject();
                rel.PersonUid = personUid;
                rel.ServiceSiteUid = serviceSiteUid;
                rel.LastModifiedDate = DateTime.UtcNow;
            } else {
                rel.Inactive = 0;
            }

            rel.LastModifiedDate = DateTime.UtcNow;
            return rel;
        }

        /// <summary>
        /// The default reason is Inactives.Inactive. A missing pair yields null with no change. A
        /// found row gets the reason as its Inactive value and drops out of the list Get.
        /// </summary>
        public RelServiceSitePersonWeb DisableRelationship(Guid personUid, Guid serviceSiteUid,
            RelServiceSitePersonWebBase.Inactives reason = RelServiceSitePersonWebBase.Inactives.Inactive) {
            var rel = this._relServiceSitePersonWebFactory.FindFirst("PersonUid={0} and ServiceSiteUid={1}",
                personUid, serviceSiteUid);
            if (rel != null) {
                rel.Inactive = reason;
                rel.LastModifiedDate = DateTime.UtcNow;
            }
            return rel;
        }
    }
}
