using System;
using System.Xml.Serialization;
using System.Web.Services;
using System.Diagnostics;

namespace dpecRecepcao {

	/// <remarks/>
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="SCERecepcaoRFBSoap12", Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/SCERecepcaoRFB")]
	public partial class SCERecepcaoRFB : System.Web.Services.Protocols.SoapHttpClientProtocol, ConsoleApplication1.ISCERecepcaoRFB {
		
		private sceCabecMsg sceCabecMsgValueField;
		
		/// <remarks/>
		public SCERecepcaoRFB() {
			this.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
		}
		
		/// <remarks/>
		public sceCabecMsg sceCabecMsgValue {
			get {
				return this.sceCabecMsgValueField;
			}
			set {
				this.sceCabecMsgValueField = value;
			}
		}
		
		/// <remarks/>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/nfe/wsdl/SCERecepcaoRFB/sceRecepcaoDPEC", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
		[System.Web.Services.Protocols.SoapHeaderAttribute("sceCabecMsgValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
		[global::TraceExtension.TraceExtensionAttribute()]
		[ConsoleApplication1.ConsertaConteudoExtensionAttribute()]
		[return: System.Xml.Serialization.XmlElementAttribute("nfeResultMsg", Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/SCERecepcaoRFB", IsNullable=true)]
		public System.Xml.XmlNode sceRecepcaoDPEC([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/SCERecepcaoRFB")] System.Xml.XmlNode nfeDadosMsg) {
			object[] results = this.Invoke("sceRecepcaoDPEC", new object[] {
						nfeDadosMsg});
			return ((System.Xml.XmlNode)(results[0]));
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/SCERecepcaoRFB")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/SCERecepcaoRFB", IsNullable=false)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class sceCabecMsg : System.Web.Services.Protocols.SoapHeader {
		
		private string versaoDadosField;
		
		private System.Xml.XmlAttribute[] anyAttrField;
		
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
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class sceRecepcaoDPECCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
		private object[] results;
		
		internal sceRecepcaoDPECCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState) {
			this.results = results;
		}
		
		/// <remarks/>
		public System.Xml.XmlNode Result {
			get {
				this.RaiseExceptionIfNecessary();
				return ((System.Xml.XmlNode)(this.results[0]));
			}
		}
	}
}
