using System;
using System.Collections.Generic;
using System.ServiceModel;
using AACE;

namespace EventLogger
{
    /// <summary>
    /// Uploads event-log entries to the shop panel's event-log service.
    /// </summary>
    internal static class PanelEventLog
    {
        /// <summary>
        /// True when the panel accepted the batch. The key is bound to the local date, which the
        /// panel accepts next to its own.
        /// </summary>
        public static bool SendPackagesEventsToPanel(string shop, string login, string pass, List<ApiEventLog.eventType> events, List<int> deleteIndexes)
        {
            var client = new ApiEventLog.ApiEventLogPortTypeClient(new Session.HttpsBinding(),
                new EndpointAddress("https://" + shop + "/api/?gate=eventlog/addEvents/1/soap"));
            var request = new ApiEventLog.addEventsRequestType
            {
                authenticate = new ApiEventLog.authenticateType
                {
                    userLogin = login,
                    authenticateKey = Session.GenerateKey(Session.HashPassword(pass), DateTime.Now)
                },
                @params = new ApiEventLog.paramsType { events = events.ToArray(), deleteIndexes = deleteIndexes.ToArray() }
            };
            var response = client.addEvents(request);
            return response != null && response.errors != null && response.errors.faultCode == 0;
        }
    }
}
