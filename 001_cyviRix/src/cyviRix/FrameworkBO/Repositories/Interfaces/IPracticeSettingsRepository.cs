/*
 * Declares a repository that reads practice settings as a single PracticeSettingsDto.
 */
using Neo.Core;
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    public interface IPracticeSettingsRepository : IRepositoryBase
    {
        PracticeSettingsDto Read();
    }
}
