/*
 * Holds the name, .NET type name and nullability of one SQL column. The parameterless constructor
 * leaves an empty name, the type "System.String" and nulls allowed. The two-argument constructor
 * sets the name and type but leaves AllowNull true. ToString returns the column name, so the
 * object displays as its name.
 */
using System;

namespace cyviRix.FrameworkBO.Util
{
  internal class SqlColumn
  {
    string _ColumnName = string.Empty;
    string _TypeName = "System.String";
    bool _AllowNull = true;

    #region Internal Constructors

    internal SqlColumn()
    {
    }

    internal SqlColumn(String columnName, String typeName)
    {
      _ColumnName = columnName;
      _TypeName = typeName;
    }

    #endregion Internal Constructors

    #region Public Methods

    public override String ToString()
    {
      return _ColumnName;
    }

    #endregion Public Methods

    #region Internal Properties

    internal string ColumnName
    {
      get
      {
        return _ColumnName;
      }
      set
      {
        _ColumnName = value;
      }
    }

    internal string TypeName
    {
      get
      {
        return _TypeName;
      }
      set
      {
        _TypeName = value;
      }
    }

    internal bool AllowNull
    {
      get
      {
        return _AllowNull;
      }
      set
      {
        _AllowNull = value;
      }
    }

    #endregion Internal Properties
  }
}
