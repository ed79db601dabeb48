namespace FENROREX.Fiskalizator.Common.GetShopsData {
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="getShopsData")]
    public enum mainStockSystemType {
        
        /// <remarks/>
        other,
        
        /// <remarks/>
        fenrorex,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="getShopsData")]
    public enum stockStateConfigType {
        
        /// <remarks/>
        uncontrolled,
        
        /// <remarks/>
        bridge,
        
        /// <remarks/>
        outside,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="getShopsData", ConfigurationName="GetShopsData.getShopsDataPortType")]
    public interface getShopsDataPortType {
        
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, Use=System.ServiceModel.OperationFormatUse.Encoded, SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="#getShopsData", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(printerType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(priceComparerType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(rebateProfileType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(availabilityProfileType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(auctionSystemType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(vatRateType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(productDelivererType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(delivererType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(warrantyType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(langType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(unitType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(shopPriceComparerType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(shopType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(stockType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(languageType))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="shopData")]
        responseType getShopsData([System.ServiceModel.MessageParameterAttribute(Name="getShopsData")] requestType getShopsData1);
    }
}
