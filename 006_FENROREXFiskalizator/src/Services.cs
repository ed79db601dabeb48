using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using EventLogger;
using FENROREX.Fiskalizator.Common;
using FENROREX.Fiskalizator.Common.Service;

namespace FENROREX.Fiskalizator
{
    /// <summary>
    /// The services the panel calls: the HTTP listener on every listening fiscal printer's port and
    /// one SOAP host of the single FiskalizatorService on every listening document printer's port.
    /// </summary>
    public static class Services
    {
        private static readonly FiskalizatorService service = new FiskalizatorService();
        private static readonly List<ServiceHost> hosts = new List<ServiceHost>();
        private static HttpService http;

        public static void Start()
        {
            var fiscalPorts = Config.PrintersSettings.GetActivePorts().ToList();
            if (fiscalPorts.Any())
            {
                http = new HttpService(fiscalPorts, Config.SSL ? "https" : "http");
                Run(() => http.Listen());
            }

            var documentPorts = Config.DocumentPrintersSettings.GetActivePorts().ToList();
            if (Config.PortPrinter > 0)
                documentPorts.Add(Config.PortPrinter);
            foreach (int port in documentPorts.Distinct())
            {
                var host = new ServiceHost(service, new Uri(string.Format("http://{0}:{1}/", Config.HTTPServiceIP, port)));
                host.AddServiceEndpoint(typeof(IFiskalizatorService), Binding(), "");
                if (Run(host.Open))
                    hosts.Add(host);
            }
        }

        public static void Stop()
        {
            if (http != null && http.IsListening)
                http.Stop();
            http = null;
            foreach (var host in hosts)
                host.Abort();
            hosts.Clear();
        }

        public static void Restart()
        {
            Stop();
            Start();
        }

        /// <summary>
        /// SOAP over plain HTTP, with the panel binding's quotas, large enough for PDFs in the body.
        /// </summary>
        public static BasicHttpBinding Binding()
        {
            var binding = new AACE.Session.HttpsBinding();
            binding.Security.Mode = BasicHttpSecurityMode.None;
            return binding;
        }

        private static bool Run(Action open)
        {
            try
            {
                open();
                return true;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.FullMessage(), Log.PanelEventCodes.AppError);
                return false;
            }
        }
    }
}
