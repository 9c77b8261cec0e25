/*
 * SOAP 1.2 proxy class for the service-status query using only the older layout. Its
 * nfeStatusServicoNF method posts under the nfeStatusServicoNF2 action in the NfeStatusServico2
 * namespace. The nfeCabecMsg in nfeCabecMsgValue goes out as a header and, because the header is
 * InOut, is replaced with the one from the reply. The method returns the nfeResultMsg node. The
 * class derives straight from SoapHttpClientProtocol and has its own nfeCabecMsg type.
 */
namespace NameNfeStatusServicoBA {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="NfeStatusServico2Soap12", Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
    public partial class NfeStatusServico2BA : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Source of the outgoing header and target of the incoming one on each nfeStatusServicoNF
        /// call.
        /// </summary>
        private nfeCabecMsg nfeCabecMsgValueField;
        
        /// <remarks/>
        public NfeStatusServico2BA() {
            // SOAP 1.2 envelope, matching the Soap12 binding on the class.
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2/nfeStatusServicoNF2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("nfeCabecMsgValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        [global::TraceExtension.TraceExtensionAttribute()]
        [ConsoleApplication1.ConsertaConteudoExtensionAttribute()]
        [return: System.Xml.Serialization.XmlElementAttribute("nfeResultMsg", Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2", IsNullable=true)]
        public System.Xml.XmlNode nfeStatusServicoNF([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")] System.Xml.XmlNode nfeDadosMsg) {
            // The C# method is named nfeStatusServicoNF while the action ends in
            // nfeStatusServicoNF2; Invoke needs the C# name.
            object[] results = this.Invoke("nfeStatusServicoNF", new object[] {
                        nfeDadosMsg});
            // The single result is the nfeResultMsg element, null when it arrives as nil.
            return ((System.Xml.XmlNode)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2", IsNullable=false)]
    public partial class nfeCabecMsg : System.Web.Services.Protocols.SoapHeader {
        
        /// <summary>
        /// Child element cUF of the header, in the NfeStatusServico2 namespace given by XmlRoot.
        /// </summary>
        private string cUFField;
        
        private string versaoDadosField;
        
        /// <summary>
        /// Carries any extra attributes of the header element through deserialization and back out.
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
