/*
 * Provides two SOAP 1.2 clients for the same request at two service versions. NfeInutilizacaoPR
 * posts to the NfeInutilizacao2 contract and sends a nfeCabecMsg header. NfeInutilizacaoPR4 posts
 * to the NFeInutilizacao4 contract and sends no header. Each client places the caller's XML node
 * as the nfeDadosMsg body element in its own version's namespace and returns the nfeResultMsg node
 * from the reply. The single nfeCabecMsg type is declared in the version 2 namespace, and only the
 * version 2 call uses it. A caller chooses the version by choosing the class; both classes expose
 * the same nfeInutilizacaoNF method name.
 */
namespace NameNfeInulitizacaoPR {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="NfeInutilizacao2Soap12", Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
    public partial class NfeInutilizacaoPR : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Holds the header for the version 2 call. Set it before calling, and read it again
        /// afterwards for any header the service returned.
        /// </summary>
        private nfeCabecMsg nfeCabecMsgValueField;
        
        /// <remarks/>
        public NfeInutilizacaoPR() {
            // SOAP 1.2 envelope and content type, as the Soap12 binding name requires.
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2/nfeInutilizacaoNF2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("nfeCabecMsgValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        [global::TraceExtension.TraceExtensionAttribute()]
        [ConsoleApplication1.ConsertaConteudoExtensionAttribute()]
        [return: System.Xml.Serialization.XmlElementAttribute("nfeResultMsg", Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2", IsNullable=true)]
        public System.Xml.XmlNode nfeInutilizacaoNF([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")] System.Xml.XmlNode nfeDadosMsg) {
            // Posts under the NfeInutilizacao2 namespace with action nfeInutilizacaoNF2, attaching
            // the header from nfeCabecMsgValue. The string must equal the method name.
            object[] results = this.Invoke("nfeInutilizacaoNF", new object[] {
                        nfeDadosMsg});
            // The result element is nullable, so a nil reply returns null.
            return ((System.Xml.XmlNode)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="NFeInutilizacao4Soap12", Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NFeInutilizacao4")]
    public partial class NfeInutilizacaoPR4 : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// PR4 exposes the same header property, but its operation has no SoapHeaderAttribute. A
        /// value stored here is therefore neither sent nor updated by nfeInutilizacaoNF.
        /// </summary>
        private nfeCabecMsg nfeCabecMsgValueField;
        
        /// <remarks/>
        public NfeInutilizacaoPR4() {
            // Same SOAP 1.2 setting as the version 2 client. Without it, the
            // NFeInutilizacao4Soap12 binding would be sent a SOAP 1.1 envelope.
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/nfe/wsdl/NFeInutilizacao4/nfeInutilizacaoNF", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [global::TraceExtension.TraceExtensionAttribute()]
        [ConsoleApplication1.ConsertaConteudoExtensionAttribute()]
        [return: System.Xml.Serialization.XmlElementAttribute("nfeResultMsg", Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NFeInutilizacao4", IsNullable=true)]
        public System.Xml.XmlNode nfeInutilizacaoNF([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NFeInutilizacao4")] System.Xml.XmlNode nfeDadosMsg) {
            // Unlike the version 2 client, the action is nfeInutilizacaoNF under NFeInutilizacao4
            // and no header is attached. For example, even with nfeCabecMsgValue filled in, this
            // call sends only the body element.
            object[] results = this.Invoke("nfeInutilizacaoNF", new object[] {
                        nfeDadosMsg});
            // A null return means the reply's nfeResultMsg was nil.
            return ((System.Xml.XmlNode)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2", IsNullable=false)]
    public partial class nfeCabecMsg : System.Web.Services.Protocols.SoapHeader {
        
        /// <summary>
        /// Child element of the header, placed in the NfeInutilizacao2 namespace, which only the
        /// version 2 call sends.
        /// </summary>
        private string cUFField;
        
        private string versaoDadosField;
        
        /// <summary>
        /// Keeps the header element's attributes that map to no property, so they are written back
        /// on the next send.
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
