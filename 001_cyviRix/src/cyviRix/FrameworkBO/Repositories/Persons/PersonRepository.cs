/*
 * Reads one person by Uid and returns a PersonDto with the key, the first, middle and last names
 * and the inactive flag, or null when no person has that Uid. The lookup runs in its own object
 * context, which is disposed after mapping. This class is also the base of
 * PersonPatientMarketingRepository.
 */
using System;
using FrameworkBO.MobileNeo;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.Persons
{
    public class PersonRepository : RepositoryBase, IPersonRepository
    {
        public PersonRepository(IDBContextProvider dbContextProvider) : base(dbContextProvider)
        {
        }

        public PersonDto Read(Guid personUid)
        {
            using (ObjectContext objectContext = DBContextProvider.GetDefaultObjectContext("PersonRepository.Read"))
            {
                PersonFactory personFactory = new PersonFactory(objectContext);
                Person person = personFactory.FindObject(personUid);
                return person == null ? null : Map(person);
            }
        }

        static PersonDto Map(Person person)
        {
            return new PersonDto
                {
                    PersonUid = person.PersonUid,
                    FirstName = person.FirstName,
                    MiddleName = person.MiddleName,
                    LastName = person.LastName,
                    Inactive = person.Inactive
                };
        }
    }
}
