/*
 * Reads version and feature-flag data from the database that the app server context points at.
 * GetPrmDatabaseVersion runs a Dapper query over a new SqlConnection built from the context's
 * connection string. GetPrmFeatures reads flag objects through the default object context. Both
 * methods return freshly constructed, unfilled objects when the context has no DBContext.
 */
using System.Linq;
using System.Data.SqlClient;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using FrameworkBO.Server.Interfaces.Versions;
using Dapper;
using cyviRix.Prm.BusinessObject.NonEntityObjects.Features;

namespace FrameworkBO.Server.Versions
{
    /// <summary>
    /// Repo for Versions.
    /// </summary>
    public class VersionRepository : IVersionRepository
    {
        /// <summary>
        /// DBContext on this provider is checked on every call, so one repository instance works
        /// whether or not a database is configured at that moment.
        /// </summary>
        private readonly IAppServerDbContext _dbContextProvider;
        public VersionRepository(IAppServerDbContext dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        /// <summary>
        /// Gets the versions of the database.
        /// </summary>
        public PrmVersions GetPrmDatabaseVersion()
        {
            PrmVersions dbVersion;
            if (_dbContextProvider.DBContext != null)
            {
                using (var cn = new SqlConnection(_dbContextProvider.DBContext.ConnectString))
                {
                    // FirstOrDefault yields null when no VersionPRM row has Status = 0.
                    dbVersion = cn.Query<PrmVersions>("SELECT PRMBuild, PRMVersion, PRMSeq FROM VersionPRM WHERE Status = 0 ").FirstOrDefault();
                }
            }
            else
            {
                dbVersion = new PrmVersions();
            }
            return dbVersion;
        }

        /// <summary>
        /// Gets list of features.
        /// </summary>
        public PrmFeatures GetPrmFeatures()
        {
            var features = new PrmFeatures();
            if (_dbContextProvider.DBContext != null)
            {
                // The object context is disposed at the end of the block, after all four flags
                // have been read.
                using (var context = _dbContextProvider.GetDefaultObjectContext("VersionRepository"))
                {
                    //Global
                    var nowFnc = NOW_FNC.Get(context);
                    var surescriptsPatientMedicationBenefitCheck = Surescripts_PatientMedicationBenefitCheck.Get(context);
                    var surescriptsRepresentativeFormularyService = Surescripts_RepresentativeFormularyService.Get(context);
                    var terminologyApiIMOCodeSearch = TerminologyApi_IMOCodeSearch.Get(context);

                    // A flag the database does not return (Get gives null) counts as disabled, the
                    // same as one present with IsEnabled false.
                    features.IsNOWFNCEnabled = nowFnc != null && nowFnc.IsEnabled;
                    features.IsSurescriptsPMBCEnabled = surescriptsPatientMedicationBenefitCheck != null && surescriptsPatientMedicationBenefitCheck.IsEnabled;
                    features.IsSurescriptsRFSEnabled = surescriptsRepresentativeFormularyService != null && surescriptsRepresentativeFormularyService.IsEnabled;
                    features.IsTerminologyIMOSearchEnabled = terminologyApiIMOCodeSearch != null && terminologyApiIMOCodeSearch.IsEnabled;
                }
            }
            // Without a DBContext, every flag keeps the value set by new PrmFeatures().
            return features;
        }
    }
}
