/*
 * Reads the practice settings record through an object context and returns it as a DTO that
 * carries only its uid and name. Read opens a context named after the class and method, loads
 * objects through a factory bound to that context, and maps the first object returned.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.Repositories.PracticeSettings
{
    public class PracticeSettingsRepository : RepositoryBase, IPracticeSettingsRepository
    {
        public PracticeSettingsRepository(IAppServerDbContext appServerDbContext) : base(appServerDbContext)
        { }

        public PracticeSettingsDto Read()
        {
            using var context = AppServerDbContext.GetDefaultObjectContext(nameof(PracticeSettingsRepository) + "." + nameof(Read));
            var practiceSettingsFactory = new PracticeSettingsFactory(context);

            // Only the first object is mapped, and any others are ignored; Map runs before the
            // using declaration disposes the context at the end of Read.
            return Map(practiceSettingsFactory.FindAllObjects()[0]);
        }

        private static PracticeSettingsDto Map(cyviRix.Prm.BusinessObject.PracticeSettings practiceSettings)
            => new PracticeSettingsDto
                {
                    PracticeSettingsUid = practiceSettings.PracticeSettingsUid, 
                    Name = practiceSettings.Name
                };
    }
}
