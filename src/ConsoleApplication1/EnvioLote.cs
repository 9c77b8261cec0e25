/*
 * Sends a signed NF-e batch to a state's authorisation SOAP service and builds the batch file that
 * is sent. chamaServico hands UF 41 to EnvioLotePR. For every other UF it picks a generated client
 * in BuscaServico from the UF code and version in sNFeCabecMsg, sets the process-wide TLS
 * protocols from pProtocoloSeguranca, and retries with the next setting on failure. montaEnvioLote
 * is the file-side step: it wraps the NFe element of a signed note in an enviNFe envelope with the
 * configured namespace, version and a zero-padded batch id.
 */
using System;
using System.Xml;

namespace ConsoleApplication1
{
    class EnvioLote : AbstractServicoNFe
    {
        /**
        * Método para requisições via SOAP
        */
        public override string chamaServico(string strUrl, string sNFeCabecMsg, string sNFeDadosMsg, bool pTest, ref int pProtocoloSeguranca) {

            //verifica se o estado é PR e chama o serviço
            string strUF = sNFeCabecMsg.Substring(0, 2);
            // PR is checked before BuscaServico, so for UF 41 neither the scan-mode setting nor
            // the UF table is consulted here; the ref counter is passed through and updated by
            // EnvioLotePR.
            if (strUF == "41")
            {
                return new EnvioLotePR().chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, pTest, ref pProtocoloSeguranca);
            }

            /* Declara a classe do serviço a ser chamada */
            InfeRecepcao oNfeRecepcao;

            // Each recursive retry runs this lookup and prepara again, building a fresh client.
            oNfeRecepcao = BuscaServico(strUF, sNFeCabecMsg.Substring(3));

            prepara(strUrl, (System.Web.Services.Protocols.HttpWebClientProtocol)oNfeRecepcao);

            /* Chama o método para o envio do arquivo assinado para a SEFAZ */
            XmlNode retorno = null;

            /* Definindo os dados a serem enviados no sistema de processamento do lote NF-e */
            NameNfeRecepcao.nfeCabecMsg oNFeCabeçalho = new NameNfeRecepcao.nfeCabecMsg();
            oNFeCabeçalho.cUF = strUF;
            oNFeCabeçalho.versaoDados = sNFeCabecMsg.Substring(3);
            // The header is attached only for versions other than "4.00"; for 4.00 no header value
            // is set here.
            if (!oNFeCabeçalho.versaoDados.Equals("4.00"))
                oNfeRecepcao.nfeCabecMsgValue = oNFeCabeçalho;

            /* Declarando o XmlDocument onde estará salvo o XML a ser enviado */
            XmlDocument docLote = new XmlDocument();
            docLote.LoadXml(sNFeDadosMsg);

            // 0 allows TLS 1.0, 1.1 and 1.2 together; 1 to 4 force one version each; any other
            // value keeps the current global setting.
            if (pProtocoloSeguranca == 0)
            {
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls
                            | System.Net.SecurityProtocolType.Tls11
                            | System.Net.SecurityProtocolType.Tls12;
            }
            else
            {
                switch (pProtocoloSeguranca)
                {
                    case 1:
                        System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12; // SSL 3.0 não é mais usado
                        break;
                    case 2:
                        System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls;
                        break;
                    case 3:
                        System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11;
                        break;
                    case 4:
                        System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                        break;
                }
            }

            try {
                retorno = oNfeRecepcao.nfeAutorizacaoLote(docLote);
            } catch (Exception e) {
                // A first failure with pTest false resets the counter to 0 and retries with pTest
                // true. Later failures step through 1 to 4, and a failure at 4 raises it to 5,
                // which throws with only the message kept. Starting from 0 that is at most six
                // sends of the same batch.
                if (!pTest) {
                    pProtocoloSeguranca = 0;
                } else {
                    pProtocoloSeguranca++;
                }

                if (pProtocoloSeguranca > 4) {
                    throw new Exception(e.Message);
                } else { 
                    return chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, true, ref pProtocoloSeguranca);
                }
            }
            /* Retorna o resultado conforme resposta que vem do Servidor da SEFAZ da UF*/
            return retorno.OuterXml;
        }

        /// <summary>
        /// Método para montar o arquivo de lote e salvar no HD.
        /// 
        /// </summary>
        /// <param name="numeroLote"></param>
        /// <param name="arquivoNF"></param>
        /// <param name="arquivoLote"></param>
        public void montaEnvioLote(string numeroLote, 
            string arquivoNF, string arquivoLote)
        {
            // Both settings are required; an empty value stops the method before any file is read
            // or written.
            string xmlns = Configuracao.instance().getNamespacePortal();
            if (xmlns == string.Empty)
            {
                throw new Exception(
                    "Namespace do portal não configurada.");
            }

            string versao = Configuracao.instance().getEnvioLoteVersao();
            if (versao == string.Empty)
            {
                throw new Exception(
                    "Versão do arquivo de lote não configurada.");
            }

            // The template's xmlns and versao values are overwritten below; idLote is filled in
            // and indSinc stays 0.
            string arquivoXMLLote = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<enviNFe xmlns=""http://www.portalfiscal.inf.br/nfe"" versao="""">
<idLote></idLote>
<indSinc>0</indSinc>
</enviNFe>";

            XmlDocument docNF = new XmlDocument();
            XmlDocument docLote = new XmlDocument();

            docNF.Load(arquivoNF);
            docLote.LoadXml(arquivoXMLLote);

            XmlNode enviNFe = 
                docLote.GetElementsByTagName("enviNFe")[0];
            XmlNode tagXmlns = enviNFe.Attributes.GetNamedItem("xmlns");
            tagXmlns.Value = xmlns;
            XmlNode tagVersao = enviNFe.Attributes.GetNamedItem("versao");
            tagVersao.Value = versao;

            XmlNode idLote =
                docLote.GetElementsByTagName("idLote")[0];
            // Pads to 15 characters: batch "123" becomes "000000000000123"; a longer number is
            // left as it is.
            idLote.InnerText = numeroLote.PadLeft(15, '0');

            // Only the first NFe element of the note file is used; if there is none, the node is
            // null and the import fails before anything is saved.
            XmlNode nodeNFe = docNF.GetElementsByTagName("NFe")[0];
            // A node from another XmlDocument must be imported before it can be appended; the deep
            // import copies it with all its descendants.
            nodeNFe = docLote.ImportNode(nodeNFe, true);

            // Appended after indSinc, so the note is the last child of enviNFe.
            enviNFe.AppendChild(nodeNFe);

            // Save replaces any existing file at arquivoLote.
            docLote.Save(arquivoLote);
        }

        /**
         * Método para buscar dinamicamente o webservice
         * homologado por UF e versão
         */
        protected InfeRecepcao BuscaServico(string StrUF, string StrVersao)
        {
            // Scan mode "S" overrides every UF and version. Otherwise the checks run in order: MG
            // (31), BA (29), GO (52), and MA, PA, PI (21, 15, 22) pick a 4.00 or older client by
            // version; SP (35), MT (51) and CE (23) get one client whatever the version; any other
            // UF falls to the DF clients by version. Version tests are exact matches on "4.00".
            if (Configuracao.instance().getModoScan() == "S")
                return new NameNfeRecepcaoScan.NfeAutorizacaoScan();

            // MG
            if (StrUF == "31")
                if (StrVersao == "4.00")
                    return new NameNfeRecepcaoMG.NfeAutorizacaoMG4();
                else
                    return new NameNfeRecepcao.NfeAutorizacao();
            // BA
            if (StrUF == "29")
                if (StrVersao == "4.00")
                    return new NameNfeRecepcaoBA.NfeAutorizacaoBA4();
                else
                    return new NameNfeRecepcaoBA.NfeAutorizacaoBA();

            // SP
            if (StrUF == "35")
                return new NameNfeRecepcaoSP.NfeAutorizacaoSP();

            // GO
            if (StrUF == "52")
                if (StrVersao == "4.00")
                    return new NameNfeRecepcaoGO.NfeAutorizacaoGO4();
                else
                    return new NameNfeRecepcaoGO.NfeAutorizacaoGO();

            // MT
            if (StrUF == "51")
                return new NameNfeRecepcaoMT.NfeAutorizacaoMT4();

            //CE
            if (StrUF == "23")
                return new NameNfeRecepcaoCE.NfeAutorizacaoCE();

            // MA, PA e PI
            if (StrUF == "21" || StrUF == "15" || StrUF == "22")
                if (StrVersao == "4.00")
                    return new NameNfeRecepcaoES.NfeAutorizacaoES4();
                else
                    return new NameNfeRecepcaoES.NfeAutorizacaoES();

            // Demais Estados
            if (StrVersao == "4.00")
                return new NameNfeRecepcaoDF.NfeAutorizacaoDF4();
            else
                return new NameNfeRecepcaoDF.NfeAutorizacaoDF();
        }
    }
}
