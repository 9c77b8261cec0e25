/*
 * Builds full paths for the XML and text files exchanged during an NF-e run, all inside the folder
 * stored as pastaNFE. Each public getter passes a file-name template to montaNomeArquivo, which
 * formats the template with the note number and throws when no folder is set. getLogSOAP uses the
 * optional variant instead, which returns an empty string in that case.
 */
using System;
using System.IO;

using System.Windows.Forms;

namespace ConsoleApplication1 {
    class NomeArquivoNFEUtil {
        static NomeArquivoNFEUtil _instance;

        public static NomeArquivoNFEUtil instance() {
            if (_instance == null) {
                _instance = new NomeArquivoNFEUtil();
            }
            return _instance;
        }

        private string montaNomeArquivoOpcional(string template, string numeroNF, string numeroLote) {
            string path = Configuracao.instance().getPastaNFE();
            // An unset folder key reads as an empty string. Returning empty here lets each caller
            // decide whether that is an error.
            if (path == string.Empty) {
                return string.Empty;
            }
            if (!path.EndsWith("\\")) {
                path += "\\";
            }
            // The note number fills {0}. For example, folder C:\nfe with numeroNF "123" in getNFE
            // gives C:\nfe\XML_NFE123.xml.
            return path + string.Format(template, numeroNF, numeroLote);
        }

        private string montaNomeArquivo(string template, string numeroNF, string numeroLote) {
            string retorno = montaNomeArquivoOpcional(template, numeroNF, numeroLote);
            if (retorno == string.Empty) {
                throw new FileNotFoundException("Pasta de NFe não configurada.");
            }
            return retorno;
        }

        public string getNFE(string numeroNF, string numeroLote) {
            return montaNomeArquivo("XML_NFE{0}.xml", numeroNF, numeroLote);
        }

        public string getNFEAssinada(string numeroNF, string numeroLote) {
            return montaNomeArquivo("NFE_ASSINADA{0}.xml", numeroNF, numeroLote);
        }

        public string getNFELote(string numeroNF, string numeroLote) {
            return montaNomeArquivo("XML_LOTE{0}.xml", numeroNF, numeroLote);
        }

        public string getConsultaSituacaoServico(string numeroNF, string numeroLote) {
            return montaNomeArquivo("ConsSitWs{0}.xml", numeroNF, numeroLote);
        }

        public string getRetornoSituacaoServico(string numeroNF, string numeroLote) {
            return montaNomeArquivo("RetSitWs{0}.xml", numeroNF, numeroLote);
        }

        public string getRetornoNFELote(string numeroNF, string numeroLote) {
            return montaNomeArquivo("RetEnvio{0}.xml", numeroNF, numeroLote);
        }

        public string getConsultaNFELote(string numeroNF, string numeroLote) {
            return montaNomeArquivo("ConsLote{0}.xml", numeroNF, numeroLote);
        }
        
        public string getRetornoConsultaNFELote(string numeroNF, string numeroLote) {
            return montaNomeArquivo("RetStatus{0}.xml", numeroNF, numeroLote);
        }

        public string getStatusExecucaoPrograma() {
            // The name is fixed and has no placeholder, so the empty arguments do not change the
            // result.
            return montaNomeArquivo("retorno_a3.txt", "", "");
        }

        public string getLogSOAP() {
            // With no folder configured, this returns an empty string instead of throwing.
            return montaNomeArquivoOpcional("soap_log.txt", "", "");
        }
    }
}
