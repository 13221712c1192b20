/*
 * Serializable holder for a report parameter's name, prompt and data type, exposed through
 * IReportParameter with plain get and set accessors.
 */
using System;
using ApplicationServer.Interfaces;

namespace FrameworkBO.Util
{
    [Serializable]
    public class PrmReportParameter : IReportParameter
    {
        protected string name;
        protected string prompt;
        protected string dataType;

        /// <summary>
        /// All three values stay null until set.
        /// </summary>
        public PrmReportParameter()
        {
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string Prompt
        {
            get { return this.prompt; }
            set { this.prompt = value; }
        }

        public string DataType
        {
            get { return this.dataType; }
            set { this.dataType = value; }
        }
    }
}
