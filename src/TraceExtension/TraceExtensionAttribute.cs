using System;
using System.Web.Services.Protocols;

namespace TraceExtension
{
	/// <summary>
	/// SoapExtensionTraceAttribute can be applied to a method to enable tracing of SOAP message contents
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class TraceExtensionAttribute : SoapExtensionAttribute
	{

		//priority of message
		private int priority;
		
		//type of extension
		public override Type ExtensionType
		{
			// Applying this attribute to a web method routes its messages through TraceExtension.
			get { return typeof(TraceExtension); }
		}

		//get/set priority
		public override int Priority
		{
			// Set by whoever applies the attribute. The SOAP framework uses it to order this
			// extension among the others.
			get { return priority; }
			set { priority = value; }
		}
	}
}
