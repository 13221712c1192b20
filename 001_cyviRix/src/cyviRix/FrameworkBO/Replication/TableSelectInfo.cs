/*
 * Gathers, per table, a private copy of its computed column names, a map from key value to a
 * limit-content-size flag, and the change values added with those keys. TableSelectInfos keeps at
 * most one entry per table name, and its Dispose disposes every entry before emptying the list.
 * Once an entry is disposed its collections are null, so Add on it fails while ClearSelectInfos
 * and HasComputedColumn still handle it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ApplicationServer.Interfaces;

namespace cyviRix.FrameworkBO.Replication
{
    public class TableSelectInfo : IDisposable
    {
        protected string _tableName;
        protected List<string> _computedColumns;
        protected Dictionary<object, bool> _columnSelectInfos;
        /// <summary>
        /// Null means not yet decided; this class only stores what callers assign.
        /// </summary>
        protected bool? _hasLimitContentSizeColumn;
        protected List<IChangeValues> _ctvs;

        public TableSelectInfo(string tableName, List<string> computedColumns)
        {
            _tableName = tableName;
            // Copies the list so later edits by the caller don't change this entry; a null list
            // throws ArgumentNullException.
            _computedColumns = new List<string>(computedColumns);
            _columnSelectInfos = new Dictionary<object, bool>();
            _ctvs = new List<IChangeValues>();
        }

        public void Dispose() 
        {
            _computedColumns = null;
            if (_columnSelectInfos != null)
            {
                _columnSelectInfos.Clear();
                _columnSelectInfos = null;
            }

            if (_ctvs != null)
            {
                _ctvs.Clear();
                _ctvs = null;
            }
        }

        public string TableName { get { return _tableName; } }
        public List<string> ComputedColumns { get { return _computedColumns; } }
        public Dictionary<object, bool> ColumnSelectInfos { get { return _columnSelectInfos; } }
        public bool HasComputedColumn 
        { 
            get 
            { 
                return _computedColumns != null && _computedColumns.Count() > 0; 
            } 
        }

        public bool? HasLimitContentSizeColumn { 
            get { return _hasLimitContentSizeColumn;  }
            set { _hasLimitContentSizeColumn = value; }
        }

        public List<IChangeValues> ChangeValues { get { return _ctvs; } }

        public void Add(object keyValue, bool hasLimitContentSize, IChangeValues cv)
        {
            // A repeated key overwrites its flag, but cv is appended every time, so adding key 5
            // twice leaves one dictionary entry and two change values.
            if (_columnSelectInfos.ContainsKey(keyValue))
                _columnSelectInfos[keyValue] = hasLimitContentSize;
            else
                _columnSelectInfos.Add(keyValue, hasLimitContentSize);
            _ctvs.Add(cv);
        }

        public void ClearSelectInfos()
        {
            if (_columnSelectInfos != null)
                _columnSelectInfos.Clear();
            if (_ctvs != null)
                _ctvs.Clear();
        }
    }

    public class TableSelectInfos : List<TableSelectInfo>, IDisposable
    {
        public TableSelectInfos()
            : base()
        {

        }

        public void Add(string tableName, List<string> computedColumns)
        {
            // Names match exactly and case-sensitively; a second Add for an existing table is
            // ignored, even with different computed columns.
            if (!this.Exists(delegate(TableSelectInfo s) { return s.TableName.Equals(tableName); }))
            {
                base.Add(new TableSelectInfo(tableName, computedColumns));
            }
        }

        public new void Dispose()
        {
            if (this.Count > 0)
            {
                for (int i = 0; i < this.Count; i++)
                {
                    // Each entry releases its own collections before the list drops the entries.
                    this[i].Dispose();
                }
                this.Clear();
            }
        }
    }
}
