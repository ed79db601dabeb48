/*
 * Holds the event type names as public static strings, one per severity or audit outcome, plus
 * Unknown.
 */
namespace EventLogger
{
	public class EventTypeDescription
	{
		public EventTypeDescription()
		{
			
		}
		public static string Error = "Error";
        public static string Warning = "Warning";
        public static string Information = "Information";
        public static string SuccessAudit = "SuccessAudit";
        public static string FailureAudit = "FailureAudit";
        public static string Unknown = "Unknown";

	}
}
