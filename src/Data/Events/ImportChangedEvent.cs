/*
 * Event arguments that carry one string, which is set through the constructor.
 */
using System;

namespace Audit.Data.Events
{
    public class ImportChangedEvent : EventArgs
    {
        public string EventString { get; set; }

        public ImportChangedEvent(string eventstring)
        {
            this.EventString = eventstring;
        }
    }
}
