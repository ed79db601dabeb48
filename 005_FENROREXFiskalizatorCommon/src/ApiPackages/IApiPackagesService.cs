namespace FENROREX.Fiskalizator.Common.ApiPackages {
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="ApiPackages")]
    public enum addPackagesOrderTypeRequestTypes {
        
        /// <remarks/>
        order,
        
        /// <remarks/>
        rma,
        
        /// <remarks/>
        @return,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="ApiPackages")]
    public enum editPackagesOrderTypeRequestTypes {
        
        /// <remarks/>
        order,
        
        /// <remarks/>
        rma,
        
        /// <remarks/>
        @return,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="ApiPackages")]
    public enum getPackagesSystemItemTypes {
        
        /// <remarks/>
        order,
        
        /// <remarks/>
        rma,
        
        /// <remarks/>
        @return,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="ApiPackages", ConfigurationName="ApiPackages.ApiPackagesPortType")]
    public interface ApiPackagesPortType {
        
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, Use=System.ServiceModel.OperationFormatUse.Encoded, SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="#addPackages", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(editPackagesPackagesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(editPackagesOrderPackagesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(editPackagesPackagesRequestType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(editPackagesOrderPackagesRequestType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(addPackagesPackagesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(addPackagesOrderPackagesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getPackagesShippingCostResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getPackagesShippingStoreCostResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getPackagesPackageResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getPackagesSystemItemRequestTypes))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(addPackagesPackagesRequestType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(addPackagesOrderPackagesRequestType))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="addPackagesResponse")]
        addPackagesResponseType addPackages(addPackagesRequestType addPackagesRequest);
        
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, Use=System.ServiceModel.OperationFormatUse.Encoded, SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="#getPackages", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(editPackagesPackagesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(editPackagesOrderPackagesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(editPackagesPackagesRequestType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(editPackagesOrderPackagesRequestType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(addPackagesPackagesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(addPackagesOrderPackagesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getPackagesShippingCostResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getPackagesShippingStoreCostResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getPackagesPackageResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getPackagesSystemItemRequestTypes))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(addPackagesPackagesRequestType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(addPackagesOrderPackagesRequestType))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="getPackagesResponse")]
        getPackagesResponseType getPackages(getPackagesRequestType getPackagesRequest);
        
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, Use=System.ServiceModel.OperationFormatUse.Encoded, SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="#editPackages", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(editPackagesPackagesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(editPackagesOrderPackagesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(editPackagesPackagesRequestType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(editPackagesOrderPackagesRequestType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(addPackagesPackagesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(addPackagesOrderPackagesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getPackagesShippingCostResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getPackagesShippingStoreCostResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getPackagesPackageResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getPackagesSystemItemRequestTypes))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(addPackagesPackagesRequestType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(addPackagesOrderPackagesRequestType))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="editPackagesResponse")]
        editPackagesResponseType editPackages(editPackagesRequestType editPackagesRequest);
        
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, Use=System.ServiceModel.OperationFormatUse.Encoded, SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="#getLabels", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(editPackagesPackagesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(editPackagesOrderPackagesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(editPackagesPackagesRequestType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(editPackagesOrderPackagesRequestType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(addPackagesPackagesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(addPackagesOrderPackagesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getPackagesShippingCostResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getPackagesShippingStoreCostResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getPackagesPackageResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getPackagesSystemItemRequestTypes))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(addPackagesPackagesRequestType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(addPackagesOrderPackagesRequestType))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="getLabelsResponse")]
        getLabelsResponseType getLabels(getLabelsRequestType getLabelsRequest);
    }
}
