/*
 * Holds process-wide licence state in static members and fills it from one of two remote checks,
 * chosen by Config.AppBranch. The FENROREX path calls a subscription activation service and caches
 * a positive answer keyed by shop name and date, with a 12-hour timer that forces a new remote
 * check. The CalroTix path calls a SOAP licence service on every call. Both paths set licenceOk,
 * which IsLicenceOK reads, along with the fault code, fault text and expiry date.
 */
using System;
using System.ServiceModel;
using EventLogger;
using System.ServiceModel.Description;
using AACE;
using System.Timers;

namespace FENROREX.Fiskalizator.Common
{
    public class LicenceInfo
    {
        /// <summary>
        /// When false, a call with an unchanged shop name and date skips the remote check. It is
        /// set back to true by a failed check, by ResetSubscription or by the timer.
        /// </summary>
        private static bool mustCheckSubscription = true;
        private static string lastPositiveSubscriptionData = string.Empty;
        private static Timer subscriptionExpiredTimer = null;

        public static string LicenceType { get; private set; } = string.Empty;
        public static int OneIntance { get; private set; }
        public static DateTime ExpiriedDate { get; private set; } = DateTime.MinValue;
        public static string Error { get; private set; } = string.Empty;

        public static string FaultString { get; private set; } = string.Empty;
        public static int FaultCode { get; private set; }

        public static string programId = "34";
        /// <summary>
        /// Stored as 1 for a valid licence and 0 otherwise; IsLicenceOK treats only exactly 1 as
        /// valid.
        /// </summary>
        static int licenceOk;
        public static bool IsLicenceOK
        {
            get
            {
                return (licenceOk == 1);
            }
        }
        /// <summary>
        /// Clears only the flag. The subscription cache stays in place, so the next FENROREX check
        /// with the same shop name and date sets it back to 1 without a remote call.
        /// </summary>
        public static void BreakUpLicence()
        {
            licenceOk = 0;
        }

        public static void CheckLicence()
        {
            // Any other branch value leaves all licence state untouched.
            if (Config.AppBranch == ApplicationBranch.FENROREX)
            {
                DoCheckSubscriptionsFENROREX(new AppSubscriptionSetActive());
            }
            else if (Config.AppBranch == ApplicationBranch.CalroTix)
            {
                DoCheckLicenceCalroTix(Config.LicenceKey, Config.UserId);
            }
        }

        private static string GetPrinterInfo()
        {
            string info = "";
            try
            {
                info = "Printer: " + Config.FiscalPrinterModel + " " + Config.FiscalPrinterDriver;
                return info;
            }
            catch (Exception)
            {
                return "Printer: unknown";
            }
        }


        public static void ResetSubscription()
        {
            ResetSubscription(null, null);
        }

        /// <summary>
        /// Matches the Timer.Elapsed handler signature so it can be subscribed directly; both
        /// arguments are ignored.
        /// </summary>
        private static void ResetSubscription(Object state, ElapsedEventArgs e)
        {
            mustCheckSubscription = true;
        }

        public static void DoCheckSubscriptionsFENROREX(AppSubscriptionSetActive appSubscriptionSetActive)
        {
            // The timer is created once and is not started here. It only runs after the first
            // successful check, and its Elapsed event forces the next check to go remote.
            if (subscriptionExpiredTimer == null)
            {
                subscriptionExpiredTimer = new Timer(TimeSpan.FromHours(12).TotalMilliseconds);
                subscriptionExpiredTimer.Elapsed += ResetSubscription;
            }

            var checkData = Config.ShopName + AppSubscriptionHelper.GetDate(true);
            // The fast path reuses the last positive result without updating Error, FaultCode or
            // ExpiriedDate.
            if (!mustCheckSubscription && checkData == lastPositiveSubscriptionData)
            {
                licenceOk = 1;
                return;
            }
            ApiAppSubscriptionSetActive.setActiveResponseType result = appSubscriptionSetActive.SetActive();
            string message = appSubscriptionSetActive.GetErrorMessageBox(result);

            ExpiriedDate = DateTime.MinValue;
            Error = message;

            // A null response is reported as FaultCode 3 with the service's error message.
            if (result == null)
            {
                FaultCode = 3;
                FaultString = message;
                licenceOk = 0;
            }
            else
            {
                FaultCode = result.errors.faultCode;
                FaultString = result.errors.faultString;
                licenceOk = result.errors.faultCode == 0 ? 1 : 0;
            }

            // On success the timer is restarted, so the cached result stays valid for 12 hours
            // from this check rather than from an earlier one.
            if (licenceOk == 1)
            {
                mustCheckSubscription = false;
                lastPositiveSubscriptionData = checkData;
                subscriptionExpiredTimer.Stop();
                subscriptionExpiredTimer.Start();
                return;
            }

            mustCheckSubscription = true;
        }

        public static void DoCheckLicenceCalroTix(string licenceKey, string UserId)
        {
            try
            {
                var bh = new BasicHttpBinding();
                bh.MaxBufferPoolSize = 2147483647;
                bh.MaxBufferSize = 2147483647;
                bh.MaxReceivedMessageSize = 2147483647;
                bh.ReaderQuotas.MaxArrayLength = 2147483647;
                bh.ReaderQuotas.MaxBytesPerRead = 2147483647;
                bh.ReaderQuotas.MaxDepth = 2147483647;
                bh.TransferMode = System.ServiceModel.TransferMode.Buffered;
                bh.CloseTimeout = TimeSpan.FromSeconds(30);
                bh.OpenTimeout = TimeSpan.FromSeconds(30);
                bh.Security.Mode = BasicHttpSecurityMode.Transport;

                var ea = new EndpointAddress("https://licence.example/edi-partners/partnerApplicationLicenseCheck.php");

                CalroTixCheckLicence.partnerApplicationLicenseCheckPortTypeClient soapClient = new CalroTixCheckLicence.partnerApplicationLicenseCheckPortTypeClient(bh, ea);
                CalroTixCheckLicence.doCheckLicenseRequestType request = new CalroTixCheckLicence.doCheckLicenseRequestType();
                request.customer_id = UserId;
                request.partner_id = 1;
                request.software_key = licenceKey;
                CalroTixCheckLicence.doCheckLicenseResponseType response = soapClient.doCheckLicense(request);

                // LicenceType is only assigned on a valid licence, so an invalid answer leaves any
                // earlier value in place.
                if (response.licenseValid)
                {
                    licenceOk = 1;
                    LicenceType = "full";
                }                
                else
                    licenceOk = 0;

                if(response.licenseExpiresOnSpecified)
                {
                    ExpiriedDate = response.licenseExpiresOn;
                }
                else
                    ExpiriedDate = DateTime.MinValue;
            }
            catch (Exception)
            {
                // Any failure, from binding setup to the SOAP call, yields FaultCode 4 with a
                // translated message and leaves ExpiriedDate unchanged.
                licenceOk = 0;
                OneIntance = 0;
                FaultCode = 4;
                FaultString = AACE.Localization.LocExtensions.TranslateKey("BladSprawdzaniaLicencji");
            }
        }
    }
}
