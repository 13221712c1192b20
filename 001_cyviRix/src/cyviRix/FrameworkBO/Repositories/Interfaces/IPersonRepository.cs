/*
 * Declares a person read by Guid on top of the shared base repository members.
 */
using System;
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces {
	public interface IPersonRepository : IRepositoryBase {
		PersonDto Read(Guid personUid);
	}
}
