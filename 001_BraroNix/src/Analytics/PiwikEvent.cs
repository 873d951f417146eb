/*
 * Holds the data for one Piwik hit, which PiwikDispatcher.ConvertEvent turns into query
 * parameters. The constructor stamps the local time and a new Guid; the hour, minute and second of
 * Date become the h, m and s fields.
 */
using System;
using System.Collections.Generic;

namespace BraroNix.Analytics
{
    internal class PiwikEvent
    {
        internal PiwikEvent()
        {
            Date = DateTime.Now;
            Uuid = Guid.NewGuid();
        }
        
        public string SiteID { get; set; }

        public Guid Uuid { get; set; }

        public PiwikVisitor Visitor { get; set; }

        public PiwikSession Session { get; set; }

        public DateTime Date { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Joined with spaces into action_name; null sends an empty action name.
        /// </summary>
        public string[] ActionName { get; set; }
        
        public string Language { get; set; }

        public bool IsNewSession { get; set; }

        public string EventCategory { get; set; }

        public string EventAction { get; set; }

        public string EventName { get; set; }
        
        public string EventValue { get; set; }

        public IDictionary<string, string> CustomParameters { get; set; }

        public IDictionary<int, string> CustomDimensions { get; set; }
    }
}
