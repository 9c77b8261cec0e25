/*
 * SOAP 1.2 proxy class for the lot-result query with a single call, nfeRetAutorizacao, which posts
 * the given node under the older NfeRetAutorizacao action and namespace. The call sends the
 * nfeCabecMsg in nfeCabecMsgValue as a header and, being InOut, replaces it with the header from
 * the reply. The result is the nfeResultMsg node. Unlike the class in NameNfeRetRecepcao, this
 * class derives straight from SoapHttpClientProtocol, has its own nfeCabecMsg type and implements
 * no other interface.
 */
namespace NameNfeRetRecepcaoPR {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="NfeRetAutorizacaoSoap12", Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")]
    public partial class NfeRetAutorizacaoPR : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Read before the call to build the request header and overwritten afterwards with the
        /// header from the response.
        /// </summary>
        private nfeCabecMsg nfeCabecMsgValueField;
        
        /// <remarks/>
        public NfeRetAutorizacaoPR() {
            // SOAP 1.2 envelope, matching the Soap12 binding declared on the class.
            this.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
        }
        
        /// <remarks/>
        public nfeCabecMsg nfeCabecMsgValue {
            get {
                return this.nfeCabecMsgValueField;
            }
            set {
                this.nfeCabecMsgValueField = value;
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao/nfeRetAutorizacaoLote", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("nfeCabecMsgValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        [global::TraceExtension.TraceExtensionAttribute()]
        [ConsoleApplication1.ConsertaConteudoExtensionAttribute()]
        [return: System.Xml.Serialization.XmlElementAttribute("nfeResultMsg", Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao", IsNullable=true)]
        public System.Xml.XmlNode nfeRetAutorizacao([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")] System.Xml.XmlNode nfeDadosMsg) {
            // The name given to Invoke must equal the C# method name, nfeRetAutorizacao, not the
            // nfeRetAutorizacaoLote that ends the SOAP action.
            object[] results = this.Invoke("nfeRetAutorizacao", new object[] {
                        nfeDadosMsg});
            // results[0] is the deserialized nfeResultMsg element, or null when the server sends
            // it as nil.
            return ((System.Xml.XmlNode)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao", IsNullable=false)]
    public partial class nfeCabecMsg : System.Web.Services.Protocols.SoapHeader {
        
        private string cUFField;
        
        private string versaoDadosField;
        
        /// <summary>
        /// Keeps unknown attributes of the header element across deserialization and serialization.
        /// </summary>
        private System.Xml.XmlAttribute[] anyAttrField;
        
        /// <remarks/>
        public string cUF {
            get {
                return this.cUFField;
            }
            set {
                this.cUFField = value;
            }
        }
        
        /// <remarks/>
        public string versaoDados {
            get {
                return this.versaoDadosField;
            }
            set {
                this.versaoDadosField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr {
            get {
                return this.anyAttrField;
            }
            set {
                this.anyAttrField = value;
            }
        }
    }
}
