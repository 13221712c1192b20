/*
 * Plain data holder for a product parameter's boolean value, with an inactive flag and last change
 * time.
 */
using System;

namespace FrameworkBO.Server.EventDrivenData.TableModels
{
    public class ListProductParameterTableModel
    {
        public Guid ProductParameterUid { get; set; }

        public bool BoolValue { get; set; }

        public bool Inactive { get; set; }

        public DateTime LastModifiedDate { get; set; }
    }
}
