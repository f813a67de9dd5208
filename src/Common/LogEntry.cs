/*
 * Holds the three parts of one log line and joins them, comma-separated, as category, event type,
 * then title.
 */
namespace ConfiguradorDalriren.Common
{
    public class LogEntry
    {

        public string category
        {
            get;
            set;
        }
        public string traceEventType
        {
            get;
            set;
        }

        public string title
        {
            get;
            set;
        }

        /// <summary>
        /// A null part becomes empty text in the joined line.
        /// </summary>
        public override string ToString()
        {
            return this.category + ", " + this.traceEventType + ", " + this.title;
        }
      
    }
}
