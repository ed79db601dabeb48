namespace EventLogger.ApiEventLog {
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="ApiEventLog", ConfigurationName="ApiEventLog.ApiEventLogPortType")]
    public interface ApiEventLogPortType {
        
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, Use=System.ServiceModel.OperationFormatUse.Encoded, SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="#addEvents", ReplyAction="*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="addEventsResponse")]
        addEventsResponseType addEvents(addEventsRequestType addEventsRequest);
    }
    
    /// <remarks/>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="ApiEventLog")]
    public partial class addEventsRequestType {
        
        public authenticateType authenticate;
        
        public paramsType @params;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="ApiEventLog")]
    public partial class authenticateType {
        
        public string userLogin;
        
        public string authenticateKey;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="ApiEventLog")]
    public partial class paramsType {
        
        public eventType[] events;
        
        public int[] deleteIndexes;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="ApiEventLog")]
    public partial class eventType {
        
        public string module;
        
        public string event_code;
        
        public string element_id;
        
        public string details;
        
        public string event_datetime;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="ApiEventLog")]
    public partial class addEventsResponseType {
        
        public errorsType errors;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="ApiEventLog")]
    public partial class errorsType {
        
        public int faultCode;
        
        public string faultString;
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ApiEventLogPortTypeClient : System.ServiceModel.ClientBase<ApiEventLogPortType>, ApiEventLogPortType {
        
        public ApiEventLogPortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public addEventsResponseType addEvents(addEventsRequestType addEventsRequest) {
            return base.Channel.addEvents(addEventsRequest);
        }
    }
}
