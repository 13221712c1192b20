/*
 * Link entity whose one exposed member navigates to a UIConfiguration through the
 * UIConfigurationUid column.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelAppointmentTypeProviderChecklist : EntityObject
    {
        public UIConfiguration UIConfiguration { get { return GetRelatedObject<UIConfiguration>("UIConfigurationUid"); } set { SetRelatedObject("UIConfigurationUid", value); } }
    }
}
