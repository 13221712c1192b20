/*
 * Wraps a registry search result: its count, the list of matching results and any errors.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.NPPES.JsonResponseObjects
{
    public class Response
    {
        #region private fields

        private readonly object value;

        #endregion

        #region constructors

        /// <summary>
        /// The count, results and errors start at zero and null and are set only through their
        /// setters.
        /// </summary>
        public Response(object value)
        {
            this.value = value;
        }
        #endregion


        #region public  properties

        public int result_count { get; set; }
        public List<Result> results { get; set; }
        public Errors Errors { get; set; }

        #endregion
    }
}
