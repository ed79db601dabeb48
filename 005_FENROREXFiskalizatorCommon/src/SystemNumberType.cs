/*
 * Int-based enum of three values, and SystemNumber is 0, the default.
 */
using FENROREX.Fiskalizator.Common.Service;
using System.ServiceModel;

namespace FENROREX.Fiskalizator.Common
{
    public enum SystemNumberType : int
    {
        SystemNumber,

        BarCode,

        QrCode
    }
}
