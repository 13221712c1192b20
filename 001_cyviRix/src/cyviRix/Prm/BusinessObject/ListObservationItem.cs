/*
 * Maps an observation item row and lists the observation values that refer to it by
 * ObservationItemUid. It also offers a static lookup of the item's unit of measure by key.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListObservationItem : EntityObject
    {
        public IEntityObjectList<ObservationValue> ObservationValueObservationItem { get { return GetRelatedObjects<ObservationValue>("ObservationItemUid"); } }
        public Guid ObservationItemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ControlTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsVitals { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string UnitOfMeasure { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// UserDefined is an int here, whereas ListPatientCondition stores a short column of the
        /// same name.
        /// </summary>
        public int UserDefined { get { return GetValue<int>(); } set { SetValue(value); } }

        /// <summary>The unit of measure of the observation item <paramref name="observationItemUid"/>, read from its row; null when it has no row.</summary>
        public static string GetUnitOfMeasure(Guid observationItemUid)
        {
            // The lookup opens and disposes its own ObjectContext, so it needs no context from the
            // caller and does not see changes pending in one.
            using (var context = new ObjectContext())
            {
                return new ListObservationItemFactory(context).FindObject(observationItemUid)?.UnitOfMeasure;
            }
        }
    }

    public class ListObservationItemFactory : ObjectFactory<ListObservationItem>
    {
        public ListObservationItemFactory(ObjectContext context) : base(context) { }
    }
}
