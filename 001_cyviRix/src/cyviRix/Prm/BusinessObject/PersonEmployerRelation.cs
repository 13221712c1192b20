using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A to-many relation of PersonEmployer objects (Person.PersonEmployerPerson).</summary>
    public class PersonEmployerRelation : RelatedObjectList<PersonEmployer> { }
}
