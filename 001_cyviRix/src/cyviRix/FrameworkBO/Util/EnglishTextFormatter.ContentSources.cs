using System;

namespace cyviRix.FrameworkBO.Util
{
    public partial class EnglishTextFormatter
    {
        /// <summary>
        /// Calls a content source for one record with no filter data and no pass-through parameters.
        /// </summary>
        private string CallContentSource(string contentSourceAQN, string fieldsDesired, Guid uid)
        {
            return CallContentSource(contentSourceAQN, fieldsDesired, uid, null, null);
        }
    }
}
