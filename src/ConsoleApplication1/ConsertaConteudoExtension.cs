/*
 * A SOAP client extension that rewrites a text/plain response content type to text/xml just before
 * deserialization and prints a console warning, so a reply labelled as plain text is still parsed
 * as SOAP XML. The attribute class binds the extension to a web method through ExtensionType.
 */
using System;
using System.Web.Services.Protocols;

namespace ConsoleApplication1 {

    class ConsertaConteudoExtension : SoapExtension {

        public override Object GetInitializer(Type serviceType) {
            return null;
        }

        public override Object GetInitializer(LogicalMethodInfo methodInfo, SoapExtensionAttribute attribute) {
            return null;
        }

        public override void Initialize(Object initializer) { }

        public override void ProcessMessage(SoapMessage message) {
            switch (message.Stage) {
                case SoapMessageStage.BeforeDeserialize:
                    // Checked only at BeforeDeserialize, so outgoing requests and the other stages
                    // pass through unchanged.
                    if (message.ContentType.StartsWith("text/plain")) {
                        System.Console.WriteLine("ALERTA: A resposta retornou " + message.ContentType);
                        message.ContentType = "text/xml";
                    }
                    break;
                case SoapMessageStage.AfterDeserialize:
                    break;
                case SoapMessageStage.BeforeSerialize:
                    break;
                case SoapMessageStage.AfterSerialize:
                    break;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ConsertaConteudoExtensionAttribute : SoapExtensionAttribute {
        /// <summary>
        /// Ordering value that the SOAP runtime reads through Priority; it stays 0 unless set where
        /// the attribute is applied.
        /// </summary>
        private int priority;

        public override Type ExtensionType {
            get { return typeof(ConsertaConteudoExtension); }
        }

        public override int Priority {
            get { return priority; }
            set { priority = value; }
        }
    }
}
