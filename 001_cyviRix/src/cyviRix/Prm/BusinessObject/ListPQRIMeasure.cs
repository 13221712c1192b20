/*
 * Maps a PQRI measure row and ties it to the rows around it. It points at a disease group and a
 * time type through key columns, and it lists the numerator and denominator rows that point back
 * at it through PQRIMeasureUid. Each related-object property shares its key column with the Guid
 * property beside it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListPQRIMeasure : EntityObject
    {
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public IEntityObjectList<PQRIDenominator> PQRIDenominatorPQRIMeasure { get { return GetRelatedObjects<PQRIDenominator>("PQRIMeasureUid"); } }
        public ListPQRIDiseaseGroup PQRIDiseaseGroup { get { return GetRelatedObject<ListPQRIDiseaseGroup>("PQRIDiseaseGroupUid"); } set { SetRelatedObject("PQRIDiseaseGroupUid", value); } }
        public Guid PQRIDiseaseGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PQRIMeasureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public IEntityObjectList<PQRINumerator> PQRINumeratorPQRIMeasure { get { return GetRelatedObjects<PQRINumerator>("PQRIMeasureUid"); } }
        /// <summary>
        /// RecurTimeType and RecurrenceInterval are stored separately; this class does not combine
        /// them into a single period.
        /// </summary>
        public ListTimeType RecurTimeType { get { return GetRelatedObject<ListTimeType>("RecurTimeTypeUid"); } set { SetRelatedObject("RecurTimeTypeUid", value); } }
        public Guid RecurTimeTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int RecurrenceInterval { get { return GetValue<int>(); } set { SetValue(value); } }
    }
}
