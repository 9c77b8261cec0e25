/*
 * Queries a SEFAZ service status web service and returns the reply as an XML string, and also
 * writes the consStatServ request that this query sends. chamaServico sends Paraná headers, and
 * Bahia headers with a version other than 4.00, to their own classes. Every other UF gets a client
 * from BuscaServico, which receives the URL through prepara and, below version 4.00, the SOAP
 * header. ServicePointManager holds the TLS setting for the whole process, so each attempt sets it
 * just before the call, and the retry path steps through the settings by recursion.
 * geraDadosMensagem reads the version from Configuracao and writes the request built by
 * geraStringDadosMensagem to a file.
 */
using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.IO;
using System.Net;

namespace ConsoleApplication1
{
    class StatusServico : AbstractServicoNFe
    {
        /// <summary>
        /// Chama o servicao de status da SEFAZ
        /// </summary>
        /// <param name="sNFeCabecMsg">String do XML da mensagem do cabecalho no layout da SEFAZ.</param>
        /// <param name="sNFeDadosMsg">string do objeto XML da mensagem no layout da SEFAZ.</param>
        /// <returns>System.Xml.XmlNode. Retorna excecao caso tenha ocorrido erro formal durante o processamento.</returns>
        public override string chamaServico(string strUrl, string sNFeCabecMsg, string sNFeDadosMsg, bool pTest, ref int pProtocoloSeguranca)
        {
            // Only an empty string is rejected; a null URL passes this check.
            if (strUrl == string.Empty){
                throw new Exception("URL não informada.");
            }

            string strUF = sNFeCabecMsg.Substring(0, 2);

            if (strUF == "41") // SEFAZ do Paraná possui um serviço para cada modelo de NF
			{
				return (new StatusServicoPR()).chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, pTest, ref pProtocoloSeguranca);
			}
			else if (strUF == "29" && !sNFeCabecMsg.Substring(3).Equals("4.00")) // BA
			{
				// Bahia with version 4.00 goes on to BuscaServico, which has no branch for "29"
				// and so returns the default client.
				return (new StatusServicoBA()).chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, pTest, ref pProtocoloSeguranca);
			}
			else
			{
				// BuscaServico runs before the TLS block below, so that block decides which
				// protocol is in force for the call.
				InfeStatusServico objConsulta = BuscaServico(strUF, sNFeCabecMsg.Substring(3));
                prepara(strUrl, (System.Web.Services.Protocols.HttpWebClientProtocol)objConsulta);

                XmlNode retorno = null;
             
                NameNfeStatusServico.nfeCabecMsg cabec = new NameNfeStatusServico.nfeCabecMsg();
                cabec.cUF = strUF;
                cabec.versaoDados = sNFeCabecMsg.Substring(3);
            
                // Version 4.00 requests go out without the SOAP header and use nfeStatusServicoNF.
                // Other versions carry cUF and versaoDados in the header and use
                // nfeStatusServicoNF2.
                if (!cabec.versaoDados.Equals("4.00")){
                    objConsulta.nfeCabecMsgValue = cabec;
                }

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(sNFeDadosMsg);


                if (pProtocoloSeguranca == 0)
                {
                    // TLS 1.0, TLS 1.1, TLS 1.2
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                }
                else
                {
                    switch (pProtocoloSeguranca)
                    {
                        case 1:
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; // SSL 3.0 não é mais usado
                            break;
                        case 2:
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
                            break;
                        case 3:
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11;
                            break;
                        case 4:
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                            break;
                    }
                }
                try
                {
                    if (cabec.versaoDados.Equals("4.00")){
                        retorno = objConsulta.nfeStatusServicoNF(xmlDoc);
                    } else {
                        retorno = objConsulta.nfeStatusServicoNF2(xmlDoc);
                    }
                }
                catch (Exception ex)
                {
                    // A failure with pTest false resets the counter to 0 and retries with pTest
                    // true. Later failures step through 1 to 4 (TLS 1.2, 1.0, 1.1, 1.2), and a
                    // failure at 4 raises the counter to 5, which throws with only the message.
                    // Starting from 0, that is at most six attempts.
                    if (!pTest)
                    {
                        pProtocoloSeguranca = 0;
                    }
                    else
                    {
                        pProtocoloSeguranca = pProtocoloSeguranca + 1;
                    }

                    if (pProtocoloSeguranca > 4)
                    {
                        throw new Exception(ex.Message);
                    }
                    else
                    {
                        return chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, true, ref pProtocoloSeguranca);
                    }
                }
                // Reached only when the call did not throw; a null reply would throw here, outside
                // the retry.
                return retorno.OuterXml;
            }

        }

        /// <summary>
        /// Gera o arquivo do XML informando o codigo da UF desejada para consulta.
        /// </summary>
        /// <param name="ufIBGE">codigo do IBGE</param>
        /// <param name="ambiente">Homologacao ou Producao</param>
        /// <param name="nomeArquivo">Nome do arquivo onde sera gravado o XML.</param>
        public void geraDadosMensagem(int ufIBGE, int ambiente, string nomeArquivo)
        {
            string versao = Configuracao.instance().getStatusServicoVersao();

            // An empty configured version stops the method before any file is created; a null one
            // passes this check.
            if (versao == string.Empty)
            {
                throw new Exception("Versão do status de serviço não consta das configurações.");
            }
            string conteudo = geraStringDadosMensagem(ufIBGE, versao, ambiente);

            // CreateText creates or overwrites the file and writes UTF-8; the writer is flushed
            // and closed only on this path.
            StreamWriter write = new FileInfo(nomeArquivo).CreateText();

            write.Write(conteudo);
            write.Flush();
            write.Close();
        }

        /// <summary>
        /// Gera a string contendo o XML informando o codigo da UF desejada para consulta.
        /// </summary>
        /// <param name="ufIBGE">Codigo do IBGE do status</param>
        /// <param name="versao">Versao do servico</param>
        /// <param name="ambiente">Ambiente</param>
        /// <returns></returns>
        protected string geraStringDadosMensagem(int ufIBGE, string versao, int ambiente)
        {
            StringBuilder xmlConsulta = new StringBuilder();

            // MUTF8 comes from the base class and is written ahead of the root element.
            xmlConsulta.Append(MUTF8);

            // Values are appended as given, without XML escaping. For ufIBGE 35, ambiente 2 and
            // versao "4.00", the text after the namespace reads
            // versao="4.00"><tpAmb>2</tpAmb><cUF>35</cUF><xServ>STATUS</xServ></consStatServ>.
            xmlConsulta.Append("<consStatServ ")
                .Append(" xmlns=\"")
                .Append(Configuracao.instance().getNamespacePortal())
                .Append("\" ")
                .Append(" versao=\"")
                .Append(versao)
                .Append("\">");

            xmlConsulta.Append("<tpAmb>")
                .Append(ambiente)
                .Append("</tpAmb>");
            xmlConsulta.Append("<cUF>")
                .Append(ufIBGE)
                .Append("</cUF>");
            xmlConsulta.Append("<xServ>STATUS</xServ>");

            xmlConsulta.Append("</consStatServ>");
             
            return xmlConsulta.ToString();
            
        }
        protected InfeStatusServico BuscaServico(string StrUF, string StrVersao)
        {
            // Scan mode "S" in the configuration overrides the UF and returns the same client for
            // every state.
            if (Configuracao.instance().getModoScan() == "S") return new NameNfeStatusServicoScan.NfeStatusServicoScan();
            if (StrUF == "35") return new NameNfeStatusServicoSP.NfeStatusServico2SP();
            // UF "52" is the only code here whose client depends on the version: 4.00 gets one
            // class and any other version gets another.
            if (StrUF == "52") {
                if (StrVersao.Equals("4.00")) {
                    return new NameNfeStatusServicoGO.NFeStatusServicoGO4();
                } else {
                    return new NameNfeStatusServicoGO.NfeStatusServico2GO();
                }
            }
            if (StrUF == "51") {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; // SSL 3.0 não é mais usado
                return new NameNfeStatusServicoMT.NfeStatusServico2MT();
            }
            if (StrUF == "23") return new NameNfeStatusServicoCE.NfeStatusServico2CE();
            // These three UF codes share one client class; any code not matched above, "29" and
            // "31" included, gets the default client.
            if (StrUF == "21" || StrUF == "15" || StrUF == "22") return new NameNfeStatusServicoES.NfeStatusServico2ES();
           

            return new NameNfeStatusServicoDF.NfeStatusServico2DF();
        }
    }
}
