using System;
using System.Xml.Serialization;
using System.Web.Services;
using System.Diagnostics;

namespace dpecRecepcao {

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
