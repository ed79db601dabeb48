/*
 * Fetches courier label data for an order from the packages SOAP service on the configured shop
 * host. The constructor builds the HTTPS client, attaches a user-agent behavior and computes the
 * login key once, so every request made through one instance reuses the same authentication.
 * GetLabelsNumber fills a request and passes it to GetLabelsFromPanel, which turns a null reply or
 * a reported fault into an exception.
 */
using System;
using System.Reflection;
using System.ServiceModel;
using AACE;
using FENROREX.Fiskalizator.Common.ApiPackages;
using FENROREX.Fiskalizator.Common.Api.CourierDocuments;

namespace FENROREX.Fiskalizator.Common.Api
{
    public class ApiCouriersDocuments
    {
        /// <summary>
        /// The key comes from the hashed panel password and the server time read at construction,
        /// and it is not recomputed later.
        /// </summary>
        readonly authenticateType _auth;
        readonly ApiPackagesPortTypeClient _client;

        public ApiCouriersDocuments()
        {
            var b = new Session.HttpsBinding();
            var a = new EndpointAddress($"https://{Config.ShopName}/edi/api-packages.php");

            _client = new ApiPackagesPortTypeClient(b, a);

            // If the assembly version is null, the agent string is just the prefix with its
            // trailing space.
            var userAgender = new HttpUserAgentEndpointBehavior(@"FENROREX-App:POS " + Assembly.GetExecutingAssembly().GetName().Version?.ToString());

            _client.Endpoint.Behaviors.Add(userAgender);

            _auth = new authenticateType
            {
                system_login = Config.PanelLogin,
                system_key = Session.GenerateKey(
                    Session.HashPassword(Config.PanelPassword),
                    PanelHelper.GetCurrentServerTime(Config.ShopName))
            };
        }

        /// <summary>
		/// Zwraca numer etykiety.
		/// </summary>
		/// <param name="orderId">Id zamówienia.</param>
		/// <returns>Numer etykiety.</returns>
        public getLabelsResponseType GetLabelsNumber(int orderId)
        {
            var request = new getLabelsRequestType();
            request.authenticate = _auth;
            // The params value comes from chaining Init and AssignOrder on the current one, and
            // the result replaces it.
            request.@params = request.@params.Init().AssignOrder(orderId);

            return GetLabelsFromPanel(request);
        }

        /// <summary>
		/// Pobiera informacje o etykietach.
		/// </summary>
		/// <param name="request">Żądanie wysłania informacji do panelu.</param>
		/// <returns>Informacjie o etykiecie.</returns>
        private getLabelsResponseType GetLabelsFromPanel(getLabelsRequestType request)
        {
            var res = _client.getLabels(request);

            if (res == null)
                throw new Exception("BrakDanych");
            // A reply counts as faulty when its code is positive or it carries fault text, except
            // code 1284, which is returned to the caller like a normal reply.
            if (res.errors != null && (res.errors.faultCode > 0 || !string.IsNullOrEmpty(res.errors.faultString)) && res.errors.faultCode != 1284)
                throw new Exception(res.errors.faultCode + " " + res.errors.faultString);

            return res;
        }
    }
}
