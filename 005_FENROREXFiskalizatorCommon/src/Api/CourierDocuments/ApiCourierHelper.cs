/*
 * Fetches courier label documents for an order and retries while the API answers with fault code
 * 1284. The labels are returned wrapped together with the reported label type.
 */
using System.Collections.Generic;
using System.Threading;

using FENROREX.Fiskalizator.Common.ApiPackages;

namespace FENROREX.Fiskalizator.Common.Api.CourierDocuments
{
    public class ApiCourierHelper
    {
        #region Methods

        /// <summary>
        /// Makes at most four calls, because the loop continues only on fault 1284 while counter
        /// &lt;= 3. The waits before the second, third and fourth calls are 2000, 5000 and 3000 ms.
        /// Labels from every attempt accumulate in labelsList, and the returned label type comes
        /// from the last response.
        /// </summary>
        public DocumentsPrinters GetCourierLabels(int orderId)
        {
            getLabelsResponseType getLabelsResponse = null;
            int counter = 0;
            int milisecondsToRetry = 0;
            List<GetOrderDocumentsResult> labelsList = new List<GetOrderDocumentsResult>();
            ApiCouriersDocuments apiCouriersDocuments = new ApiCouriersDocuments();
            do
            {
                if (milisecondsToRetry > 0)
                {
                    Thread.Sleep(milisecondsToRetry);
                }

                getLabelsResponse = apiCouriersDocuments.GetLabelsNumber(orderId);

                if (getLabelsResponse.labels != null)
                {
                    foreach (string label in getLabelsResponse.labels)
                    {
                        labelsList.Add(new GetOrderDocumentsResult(label, Order.DocumentType.Courier));
                    }
                }

                counter++;
                if (counter == 1)
                {
                    milisecondsToRetry = 2000;
                }
                else if (counter == 2)
                {
                    milisecondsToRetry = 5000;
                }
                else
                {
                    milisecondsToRetry = 3000;
                }
            }
            while ((getLabelsResponse?.errors?.faultCode == 1284) && counter <= 3);

            return new DocumentsPrinters(getLabelsResponse.labels_type, labelsList);
        }

        #endregion
    }
}
