namespace ConsoleApplication1 {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="RzEnvioSCSoap", Namespace="http://tempuri.org/")]
    public partial class RzEnvioSC : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public RzEnvioSC() {
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Validar", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [global::TraceExtension.TraceExtensionAttribute()]
        [ConsoleApplication1.ConsertaConteudoExtensionAttribute()]
        public string Validar(bool pValidarSchema, bool pValidarAssinatura, string pXml) {
            object[] results = this.Invoke("Validar", new object[] {
                        pValidarSchema,
                        pValidarAssinatura,
                        pXml});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Enviar", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [global::TraceExtension.TraceExtensionAttribute()]
        [ConsoleApplication1.ConsertaConteudoExtensionAttribute()]
        public string Enviar(string pXml) {
            object[] results = this.Invoke("Enviar", new object[] {
                        pXml});
            return ((string)(results[0]));
        }
    }
}
