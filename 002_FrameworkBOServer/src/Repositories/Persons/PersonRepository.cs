/*
 * Loads a single person by uid inside a short-lived object context and maps the name fields,
 * inactive flag and full name into a PersonDto. A uid with no matching person returns null.
 * Mapping runs inside the using block, before the context is disposed, so the caller receives a
 * DTO rather than the business object.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace FrameworkBO.Server.Repositories.Persons
{
    public class PersonRepository : RepositoryBase, IPersonRepository
    {
        public PersonRepository(IAppServerDbContext appServerDbContext) : base(appServerDbContext)
        {
        }

        public PersonDto Read(Guid personUid)
        {
            using (ObjectContext objectContext = AppServerDbContext.GetDefaultObjectContext(nameof(PersonRepository) + "." + nameof(Read)))
            {
                PersonFactory factory = new PersonFactory(objectContext);
                Person person = factory.FindObject(personUid);

                if (person is null)
                    return null;

                return Map(person);
            }
        }

        private static PersonDto Map(Person person)
        {
            return new PersonDto() {
                PersonUid = person.PersonUid,
                FirstName = person.FirstName,
                MiddleName = person.MiddleName,
                LastName = person.LastName,
                Inactive = person.Inactive,
                FullName = person.FullName,
            };
        }
    }
}
