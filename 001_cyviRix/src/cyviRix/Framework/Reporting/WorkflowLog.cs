/*
 * Records a workflow's progress as a tree of logs. Each log keeps timed text steps and child logs
 * in one list, in the order they were added, so the XML keeps steps and sections interleaved as
 * they happened. A section is joined to its parent only through the Create overload that takes
 * one. ToXML walks the tree recursively into one unformatted string. Load rebuilds the tree and
 * falls back to defaults where attributes are missing or unreadable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using cyviRix.Framework.Util;

namespace cyviRix.Framework.Reporting
{
    /// <summary>
    /// A tree of the steps a workflow went through: each log has a description, timed steps and child logs
    /// (sections). It is saved as XML with the workflow audit.
    /// </summary>
    public class WorkflowLog
    {
        public enum RecordTypeEnum
        {
            Feature
        }

        /// <summary>
        /// Holds only WorkflowLog children and KeyValuePair&lt;DateTime, string&gt; steps;
        /// ToXElement relies on these being the only two kinds.
        /// </summary>
        private readonly List<object> _entries = new List<object>();

        private WorkflowLog(string description)
        {
            Description = description;
            Created = DateTime.Now;
        }

        public string Description { get; private set; }

        public DateTime Created { get; private set; }

        /// <summary>
        /// Defaults to Info; only the level overloads of Create change it.
        /// </summary>
        public LogEventLevel Level { get; private set; } = LogEventLevel.Info;

        public RecordTypeEnum? RecordType { get; private set; }

        /// <summary>
        /// A new log; with a parent it is a section (child) of the parent.
        /// </summary>
        public static WorkflowLog Create(string description, WorkflowLog parent = null)
        {
            var log = new WorkflowLog(description);
            parent?._entries.Add(log);
            return log;
        }

        /// <summary>
        /// Returns a root log that is not attached to any parent.
        /// </summary>
        public static WorkflowLog Create(string description, LogEventLevel level)
        {
            return new WorkflowLog(description) { Level = level };
        }

        public static WorkflowLog Create(string description, int level)
        {
            // The cast does not check the number, so a value outside the enum's names is kept and
            // later written out as that number.
            return Create(description, (LogEventLevel)level);
        }

        public static WorkflowLog Create(string description, RecordTypeEnum recordType)
        {
            return new WorkflowLog(description) { RecordType = recordType };
        }

        /// <summary>
        /// Records a step; writeToLog also writes it to the application log.
        /// </summary>
        public void Add(string step, bool writeToLog = false)
        {
            _entries.Add(new KeyValuePair<DateTime, string>(DateTime.Now, step));
            if (writeToLog)
            {
                Logging.LogMessage(Logging.MyLogger, Description + ": " + step);
            }
        }

        public string ToXML()
        {
            // DisableFormatting yields a single line with no indentation.
            return ToXElement().ToString(SaveOptions.DisableFormatting);
        }

        public static WorkflowLog Load(string xml)
        {
            return FromXElement(XElement.Parse(xml));
        }

        private XElement ToXElement()
        {
            var element = new XElement("WorkflowLog",
                new XAttribute("Description", Description ?? string.Empty),
                new XAttribute("Created", Created.ToString("o")),
                new XAttribute("Level", Level));
            if (RecordType.HasValue)
            {
                element.Add(new XAttribute("RecordType", RecordType.Value));
            }
            foreach (object entry in _entries)
            {
                if (entry is WorkflowLog child)
                {
                    element.Add(child.ToXElement());
                }
                else
                {
                    // Anything that is not a child log is a step, because Add and FromXElement add
                    // only these two kinds.
                    var step = (KeyValuePair<DateTime, string>)entry;
                    element.Add(new XElement("Step", new XAttribute("Time", step.Key.ToString("o")), step.Value));
                }
            }
            return element;
        }

        private static WorkflowLog FromXElement(XElement element)
        {
            var log = new WorkflowLog((string)element.Attribute("Description"));
            // A missing Created attribute keeps the load time set by the constructor; the "o"
            // format written by ToXElement parses back exactly.
            log.Created = (DateTime?)element.Attribute("Created") ?? log.Created;
            // When Level is absent, TryParse gets null and returns false, so the Info default
            // stays; an unknown name does the same.
            if (Enum.TryParse((string)element.Attribute("Level"), out LogEventLevel level))
            {
                log.Level = level;
            }
            if (Enum.TryParse((string)element.Attribute("RecordType"), out RecordTypeEnum recordType))
            {
                log.RecordType = recordType;
            }
            foreach (XElement child in element.Elements())
            {
                if (child.Name == "WorkflowLog")
                {
                    log._entries.Add(FromXElement(child));
                }
                else
                {
                    // Any element not named WorkflowLog is read as a step; without a Time
                    // attribute it takes the log's Created time.
                    log._entries.Add(new KeyValuePair<DateTime, string>((DateTime?)child.Attribute("Time") ?? log.Created, child.Value));
                }
            }
            return log;
        }

        public override string ToString()
        {
            // Counts direct steps only: a log with 3 steps and one section of 2 steps shows "(3
            // steps)".
            return Description + " (" + _entries.Count(e => !(e is WorkflowLog)) + " steps)";
        }
    }
}
