/*
 * Reads the practice settings and returns their Uid and name as a PracticeSettingsDto, using an
 * object context that is opened and disposed within the call.
 */
using FrameworkBO.MobileNeo;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.ProductParameters
{
    public class PracticeSettingsRepository : RepositoryBase, IPracticeSettingsRepository
    {
        public PracticeSettingsRepository(IDBContextProvider dbContextProvider) : base(dbContextProvider)
        {
        }

        public PracticeSettingsDto Read()
        {
            using (ObjectContext objectContext = DBContextProvider.GetDefaultObjectContext("PracticeSettingsRepository.Read"))
            {
                PracticeSettingsFactory practiceSettingsFactory = new PracticeSettingsFactory(objectContext);
                // Takes the first of all practice settings rows, so at least one row must exist;
                // any rows after the first are ignored.
                PracticeSettings practiceSettings = practiceSettingsFactory.FindAllObjects()[0];
                return Map(practiceSettings);
            }
        }

        private static PracticeSettingsDto Map(PracticeSettings practiceSettings)
        {
            return new PracticeSettingsDto
                {
                    PracticeSettingsUid = practiceSettings.PracticeSettingsUid,
                    Name = practiceSettings.Name
                };
        }
    }
}
