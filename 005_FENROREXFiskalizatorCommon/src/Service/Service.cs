/*
 * Reports which of the configured ports already have an active TCP listener on this machine.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace FENROREX.Fiskalizator.Common.Service
{
    public abstract class Service
    {
        protected IEnumerable<int> _ports;

        protected Service(IEnumerable<int> ports)
        {
            _ports = ports;
        }

        public IEnumerable<int> GetUnvailablePorts()
        {
            var ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            var endPoints = ipGlobalProperties.GetActiveTcpListeners();
            return endPoints.Join( _ports, endPoint => endPoint.Port, port => port, ( endPoint, port ) => endPoint.Port );
        }
    }
}
