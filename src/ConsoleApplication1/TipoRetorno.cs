/*
 * Wraps a service reply as its status code (cStat), reason text (xMotivo) and optional receipt
 * number (nRec). The file overload first checks that the file exists, then loads it and delegates
 * to the document overload.
 */
using System;
using System.Xml;
using System.IO;

namespace ConsoleApplication1 {
    class TipoRetorno {
        private int _numero;
        private String _mensagem;
        private String _numeroRecibo;

        public TipoRetorno(int numero, String mensagem, String numeroRecibo) {
            _numero = numero;
            _mensagem = mensagem;
            _numeroRecibo = numeroRecibo;
        }

        public int numero {
            get {
                return _numero;
            }
        }

        public String mensagem {
            get {
                return _mensagem;
            }
        }

        public String numeroRecibo {
            get {
                return _numeroRecibo;
            }
        }

        public override string ToString() {
            return _numero + ": " + mensagem;
        }

        public static TipoRetorno fromXML(String nomeArquivo) {
            if (!new FileInfo(nomeArquivo).Exists) {
                throw new FileNotFoundException(String.Format("O arquivo de retorno \"{0}\" não foi encontrado.", nomeArquivo));
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(nomeArquivo);
            return fromXML(doc);
        }

        public static TipoRetorno fromXML(XmlDocument doc) {
            // Takes the first element with each tag anywhere in the document. If cStat or xMotivo
            // is absent, Item(0) is null and reading InnerText throws, and a non-numeric cStat
            // makes int.Parse throw.
            String vNumero = doc.GetElementsByTagName("cStat").Item(0).InnerText;
            String vMensagem = doc.GetElementsByTagName("xMotivo").Item(0).InnerText;
            XmlNodeList numeroReciboNode = doc.GetElementsByTagName("nRec");
            // nRec is optional; when it is absent, the receipt number is an empty string.
            String vNumeroRecibo = numeroReciboNode.Count == 0 ? "" :
                numeroReciboNode.Item(0).InnerText;
            return new TipoRetorno(int.Parse(vNumero), vMensagem, vNumeroRecibo);
        }
    }
}
