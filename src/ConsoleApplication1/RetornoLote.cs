using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.IO;
using System.Net;

namespace ConsoleApplication1
{
    /// <summary>
    /// Queries the result of a submitted batch. The web service proxy is chosen by the state code
    /// at the start of the header string.
    /// </summary>
    class RetornoLote : AbstractServicoNFe
    {
        /// <summary>
        /// Chama o serviço de retorno do lote
        /// </summary>
        /// <param name="sNFeCabecMsg">String do XML da mensagem do cabeçalho no layout da SEFAZ.</param>
        /// <param name="sNFeDadosMsg">string do objeto XML da mensagem no layout da SEFAZ.</param>
        /// <returns>System.Xml.XmlNode. Retorna exceção caso tenha ocorrido erro formal durante o processamento.</returns>
        public override string chamaServico(string strUrl, string sNFeCabecMsg, string sNFeDadosMsg, bool pTest, ref int pProtocoloSeguranca)
        {
            // sNFeCabecMsg holds a two-digit state code, one separator character, then the data
            // version. For example, "35|4.00" gives "35" and "4.00". A shorter string makes
            // Substring throw.
            string strUF = sNFeCabecMsg.Substring(0, 2);

            if (strUF == "41") // SEFAZ do Paraná possui um serviço para cada modelo de NF
			{
				return (new RetornoLotePR()).chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, pTest, ref pProtocoloSeguranca);
			}
			else
			{
				// Every retry repeats this lookup and builds a new proxy.
				InfeRetRecepcao objConsulta = BuscaServico(strUF);
                // The cast throws InvalidCastException for any proxy that does not derive from
                // HttpWebClientProtocol.
                prepara(strUrl, (System.Web.Services.Protocols.HttpWebClientProtocol)objConsulta);

                XmlNode retorno = null;

                NameNfeRetRecepcao.nfeCabecMsg cabec = new NameNfeRetRecepcao.nfeCabecMsg();
                cabec.cUF = strUF;
                cabec.versaoDados = sNFeCabecMsg.Substring(3);

                // Version 4.00 gets no SOAP header. Every other version sends cUF and versaoDados
                // in the header.
                if (!cabec.versaoDados.Equals("4.00"))
                {
                    objConsulta.nfeCabecMsgValue = cabec;
                }

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(sNFeDadosMsg);

                // ServicePointManager.SecurityProtocol is process-wide, so this choice also
                // applies to connections opened later. Values outside 0 to 4 leave the current
                // setting as it is.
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
                    retorno = objConsulta.nfeRetAutorizacaoLote4(xmlDoc);
                } else {
                    retorno = objConsulta.nfeRetAutorizacaoLote(xmlDoc);
                }
                    // OuterXml is read inside the try, so a null reply is treated as a failure and
                    // retried.
                    return retorno.OuterXml;
                }
                catch (Exception ex)
                {
                    // After a normal call fails, it restarts at 0 with pTest set, and each later
                    // failure moves to the next option. The sequence is the caller's value, 0, 1,
                    // 2, 3, 4, then the exception, so there are at most six attempts. The value
                    // that worked stays in pProtocoloSeguranca for the caller.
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
                        // Only the message of the last failure is kept; its type and stack are
                        // dropped.
                        throw new Exception(ex.Message);
                    }
                    else
                    {
                        return chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, true, ref pProtocoloSeguranca);
                    }
                }
            }
        }

        /// <summary>
        /// Monta a string XML de consulta do resultado do lote e grava no arquivo indicado.
        /// </summary>
        /// <param name="numeroRecibo">Número do recibo do lote a ser consultado.</param>
        /// <param name="nomeArquivo">Arquivo onde será gravado a string criada.</param>
        public void montaConsultaLote(string numeroRecibo, string nomeArquivo)
        {
            string versao = Configuracao.instance().getResultadoLoteVersao();

            if (versao == string.Empty)
            {
                throw new Exception("Versão do status de serviço não consta das configurações.");
            }

            // getTipoAmbiente must return digits, or int.Parse throws FormatException.
            int ambiente = int.Parse(Configuracao.instance().getTipoAmbiente());

            string conteudo = geraStringConsultaLote(versao, ambiente, numeroRecibo);
            // CreateText replaces any existing file with that name.
            StreamWriter write = new FileInfo(nomeArquivo).CreateText();

            write.Write(conteudo);
            write.Flush();
            write.Close();
        }

        /// <summary>
        /// Gera a string contendo o XML de consulta do resultado do lote.
        /// </summary>
        /// <param name="versao">Versão do serviço</param>
        /// <param name="ambiente">Ambiente da consulta</param>
        /// <param name="numeroRecibo">Número do recibo do lote</param>
        /// <returns></returns>
        protected string geraStringConsultaLote(string versao, int ambiente, string numeroRecibo)
        {
            StringBuilder xmlConsulta = new StringBuilder();

            xmlConsulta.Append(MUTF8);

            // Values are appended without XML escaping, so versao and numeroRecibo must not
            // contain markup characters.
            xmlConsulta.Append("<consReciNFe ")
                .Append(" xmlns=\"")
                .Append(Configuracao.instance().getNamespacePortal())
                .Append("\" ")
                .Append(" versao=\"")
                .Append(versao)
                .Append("\">");

            xmlConsulta.Append("<tpAmb>")
                .Append(ambiente)
                .Append("</tpAmb>");

            xmlConsulta.Append("<nRec>")
                .Append(numeroRecibo)
                .Append("</nRec>");

            xmlConsulta.Append("</consReciNFe>");

            return xmlConsulta.ToString();

        }
        protected InfeRetRecepcao BuscaServico(string StrUF)
        {
            // Scan mode takes precedence over the state code.
            if (Configuracao.instance().getModoScan() == "S") return new NameNfeRetRecepcaoScan.NfeRetAutorizacaoScan();
            if (StrUF == "31") return new NameNfeRetRecepcao.NfeRetAutorizacao();
            if (StrUF == "29") return new NameNfeRetRecepcaoBA.NfeRetAutorizacaoBA();
            if (StrUF == "35") return new NameNfeRetRecepcaoSP.NfeRetAutorizacaoSP();
            if (StrUF == "52") return new NameNfeRetRecepcaoGO.NfeRetAutorizacaoGO();
            if (StrUF == "51")
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; // SSL 3.0 não é mais usado
                return new NameNfeRetRecepcaoMT.NfeRetAutorizacaoMT();
            }
            if (StrUF == "23") return new NameNfeRetRecepcaoCE.NfeRetAutorizacaoCE();
            // Codes 21, 15 and 22 share the ES proxy.
            if (StrUF == "21" || StrUF == "15" || StrUF == "22") return new NameNfeRetRecepcaoES.NfeRetAutorizacaoES();

            // Any state code not listed above uses the DF proxy.
            return new NameNfeRetRecepcaoDF.NfeRetAutorizacaoDF();
        }
    }
}
