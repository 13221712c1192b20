/*
 * Serializable holder for a dispensable drug's name, description, integer ID and status code, each
 * stored as a public field set by the constructor.
 */
using System;

namespace cyviRix.FrameworkBO.Util.RxFDB
{
    [Serializable()]
    public class PRMDispensableDrug
    {
        public string Name;
        public string Description;
        public int ID;
        public string StatusCode;

        public PRMDispensableDrug(string name, string description, int id, string statusCode)
        {
            Name = name;
            Description = description;
            ID = id;
            StatusCode = statusCode;
        }
    }
}
