using System;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.GenericBusinessObject
{
    /// <summary>
    /// A business object named by its type and key, handed to the template interpreter and its content sources
    /// (e.g. the statement batch detail a statement is generated for).
    /// </summary>
    public class GenericBusinessObject
    {
        public Type BusinessObjectType { get; set; }
        public Guid Uid { get; set; }
    }
}
