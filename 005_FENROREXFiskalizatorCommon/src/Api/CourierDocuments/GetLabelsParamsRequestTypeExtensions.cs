/*
 * Chainable helpers for building a getLabelsParamsRequestType. Init ignores its receiver and
 * returns a fresh instance, while AssignOrder sets order_sn on the receiver and returns it.
 */
using FENROREX.Fiskalizator.Common.ApiPackages;

namespace FENROREX.Fiskalizator.Common.Api.CourierDocuments
{
    public static class GetLabelsParamsRequestTypeExtensions
    {
        #region Methods

        public static getLabelsParamsRequestType Init(this getLabelsParamsRequestType param)
        {
            return new getLabelsParamsRequestType();
        }

        public static getLabelsParamsRequestType AssignOrder(this getLabelsParamsRequestType param, int orderId)
        {
            param.order_sn = orderId;
            return param;
        }

        #endregion
    }
}
