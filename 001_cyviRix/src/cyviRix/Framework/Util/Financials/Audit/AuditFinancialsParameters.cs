using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Framework.Exceptions;

namespace cyviRix.Framework.Util.Financials.Audit
{
  /// <summary>
  /// Superbill uids are carried as a single-element object array so they can be stored and read
  /// back.
  /// </summary>
  public class AuditFinancialsParameters
  {
    private List<Guid> _superbillUidList = new List<Guid>();
    private List<Guid> _depositUidList = new List<Guid>();

    public AuditFinancialsParameters() { }

    internal AuditFinancialsParameters(object[] parameters)
    {
      fromParameters(parameters);
    }

    public int SuperbillCount { get { return _superbillUidList.Count; } }

    internal System.Collections.ObjectModel.ReadOnlyCollection<Guid> SuperbillUidList
    {
      get { return _superbillUidList.AsReadOnly(); }
    }


    /// <summary>
    /// Adds the superbill uid to the collection of superbillUids if it does not exist 
    /// </summary>
    /// <param name="superbillUid"></param>
    public void AddSuperbill(Guid superbillUid)
    {
      // Keeps the list free of duplicates, so SuperbillCount is the number of distinct superbills.
      if (!_superbillUidList.Contains(superbillUid))
      {
        _superbillUidList.Add(superbillUid);
      }
    }

    /// <summary>
    /// Returns a copy array of the object's parameters
    /// Does not return a reference or copy of the Parameters internally stored
    /// </summary>
    /// <returns>Array of parameter objects</returns>
    public object[] ToParameters()
    {
      // Guids are joined with ';' into one string, e.g. two uids give "uid1;uid2"; fromParameters
      // relies on this exact format.
      string superbillUids = string.Join(";", _superbillUidList);

      object[] parameters = new object[] { superbillUids };
      return parameters;
    }

    private void fromParameters(object[] parameters)
    {
      // An empty list packs to an empty string, so parameters from a list with no superbills are
      // rejected here rather than unpacked.
      if (parameters.Length != 1 || parameters[0] == null || !(parameters[0] is string) || ((string)parameters[0]) == string.Empty)
      {
        throw new DeveloperException("AuditFinancialsParameters contructor arguments insufficient");
      }
      _superbillUidList.Clear();
      // Each part must parse as a Guid or this throws; the join in ToParameters uses the same ';'
      // so a round trip restores the list in order.
      _superbillUidList.AddRange(((string)parameters[0]).Split(';').Select(Guid.Parse).ToArray());
    }
  }
}
