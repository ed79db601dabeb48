using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.ServiceModel;

namespace FENROREX.Fiskalizator.Common.ApiFiskalizatorService
{
    [SerializableAttribute()]
    [GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [SoapTypeAttribute(Namespace = "ApiFiskalizator")]
    public enum jsonVersionType
    {
        [SoapEnumAttribute("fis-1")]
        fis1,

        [SoapEnumAttribute("fis-2")]
        fis2,
    }
}

namespace FENROREX.Fiskalizator.Common.ApiFiskalizatorGetPanelPrintersService
{
    [SerializableAttribute()]
    [GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [SoapTypeAttribute(Namespace = "ApiFiskalizator")]
    public enum jsonVersionType
    {
        [SoapEnumAttribute("fis-1")]
        fis1,

        [SoapEnumAttribute("fis-2")]
        fis2,
    }

    [SerializableAttribute()]
    [GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [SoapTypeAttribute(Namespace = "ApiFiskalizator")]
    public enum vatFreeRateType
    {
        zero,

        exempt,
    }
}

namespace FENROREX.Fiskalizator.Common.ApiAppSubscriptionSetActive
{
    [SerializableAttribute()]
    [GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [SoapTypeAttribute(Namespace = "appSubscription")]
    public enum programType
    {
        normal,

        professional,
    }

    [SerializableAttribute()]
    [GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [SoapTypeAttribute(Namespace = "appSubscription")]
    public enum subscriptionType
    {
        demo,

        full,

        disable,
    }
}
