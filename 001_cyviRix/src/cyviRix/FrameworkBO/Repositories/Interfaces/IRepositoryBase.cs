/*
 * Base members that every repository shares: raw update SQL execution and the underlying database
 * context.
 */
using cyviRix.FrameworkBO.Interfaces;

namespace cyviRix.FrameworkBO.Repositories.Interfaces {
	public  interface IRepositoryBase {
		void ExecuteUpdateQuery(string querySql);
        IAppServerDbContext AppServerDbContext { get; }
    }
}
