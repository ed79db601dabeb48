namespace FENROREX.Fiskalizator.Common.ApiOrdersDocumentsService {
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="ApiOrdersDocuments")]
    public enum allowedDocumentType {
        
        /// <remarks/>
        vat_invoice,
        
        /// <remarks/>
        corrective_vat_invoice,
        
        /// <remarks/>
        fiscal_receipt,
        
        /// <remarks/>
        sales_confirmation,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="ApiOrdersDocuments")]
    public enum docType {
        
        /// <remarks/>
        sales_confirmation,
        
        /// <remarks/>
        vat_invoice,
        
        /// <remarks/>
        corrective_vat_invoice,
        
        /// <remarks/>
        advance_vat_invoice,
        
        /// <remarks/>
        final_advance_vat_invoice,
        
        /// <remarks/>
        pro_forma_invoice,
        
        /// <remarks/>
        advance_pro_forma_invoice,
        
        /// <remarks/>
        final_advance_pro_forma_invoice,
        
        /// <remarks/>
        delivery_note,
        
        /// <remarks/>
        fiscal_receipt,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="ApiOrdersDocuments")]
    public enum docCopyType {
        
        /// <remarks/>
        original,
        
        /// <remarks/>
        copy,
        
        /// <remarks/>
        original_copy,
        
        /// <remarks/>
        empty_field,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="ApiOrdersDocuments", ConfigurationName="ApiOrdersDocumentsService.ApiOrdersDocumentsPortType")]
    public interface ApiOrdersDocumentsPortType {
        
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, Use=System.ServiceModel.OperationFormatUse.Encoded, SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="#getDocuments", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(orderDocumentType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(orderDocumentDataType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(documentDataType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(createDocumentParamType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PDFDocumentType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(invoiceType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(acreatedDocumentErrorType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(createdDocumentType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(productType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(createDocumentParamsType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(documentType))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="getDocumentsResponse")]
        getDocumentsResponseType getDocuments(getDocumentsRequestType getDocumentsRequest);
        
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, Use=System.ServiceModel.OperationFormatUse.Encoded, SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="#POSInvoiceCreate", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(orderDocumentType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(orderDocumentDataType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(documentDataType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(createDocumentParamType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PDFDocumentType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(invoiceType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(acreatedDocumentErrorType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(createdDocumentType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(productType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(createDocumentParamsType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(documentType))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="POSInvoiceCreateResponse")]
        POSInvoiceCreateResponseType POSInvoiceCreate(POSInvoiceCreateRequestType POSInvoiceCreateRequest);
        
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, Use=System.ServiceModel.OperationFormatUse.Encoded, SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="#POSInvoiceGetPDF", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(orderDocumentType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(orderDocumentDataType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(documentDataType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(createDocumentParamType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PDFDocumentType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(invoiceType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(acreatedDocumentErrorType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(createdDocumentType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(productType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(createDocumentParamsType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(documentType))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="POSInvoiceGetPDFResponse")]
        POSInvoiceGetPDFResponseType POSInvoiceGetPDF(POSInvoiceGetPDFRequestType POSInvoiceGetPDFRequest);
        
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, Use=System.ServiceModel.OperationFormatUse.Encoded, SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="#createDocuments", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(orderDocumentType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(orderDocumentDataType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(documentDataType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(createDocumentParamType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PDFDocumentType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(invoiceType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(acreatedDocumentErrorType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(createdDocumentType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(productType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(createDocumentParamsType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(documentType))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="createDocumentsResponse")]
        createDocumentsResponseType createDocuments(createDocumentsRequestType createDocumentsRequest);
        
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, Use=System.ServiceModel.OperationFormatUse.Encoded, SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="#getOrdersDocuments", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(orderDocumentType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(orderDocumentDataType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(documentDataType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(createDocumentParamType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PDFDocumentType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(invoiceType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(acreatedDocumentErrorType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(createdDocumentType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(productType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(createDocumentParamsType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(documentType))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="getOrdersDocumentsResponse")]
        getOrdersDocumentsResponseType getOrdersDocuments(getOrdersDocumentsRequestType getOrdersDocumentsRequest);
    }
}
