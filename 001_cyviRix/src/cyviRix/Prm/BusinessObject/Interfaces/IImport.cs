using System.Xml.Linq;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>A row that takes part in reading itself from interface import XML.</summary>
    public interface IImport
    {
        bool ImportRelatedObject(string column, IEntityMap relatedMap, string value, ref IEntityObject relatedObject);
        bool ImportProperty(string column, object value);
        void ImportComplete(XElement element);
    }
}
