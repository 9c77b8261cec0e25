/*
 * Sends a signed NF-e batch to the PR authorisation SOAP service, using one generated client for
 * version "4.00" and another for any other version. The header string carries the UF code in its
 * first two characters and the version from index 3, and the body string is parsed as XML. Each
 * attempt sets the process-wide TLS protocols from pProtocoloSeguranca, and a failed send
 * re-enters chamaServico with the next setting until the counter passes 4. EnvioLote hands UF 41
 * requests here, so the counter its caller sees is the value from the last attempt in this class.
 */
using System;
using System.Xml;

namespace ConsoleApplication1
{
    class EnvioLotePR : AbstractServicoNFe
    {

        /**
         * Método para requisições via SOAP
         */
        public override string chamaServico(string strUrl, string sNFeCabecMsg, string sNFeDadosMsg, bool pTest, ref int pProtocoloSeguranca) {
            // Same text as Substring(3); a header shorter than three characters throws here,
            // before anything else runs.
            string sNFeVersion = sNFeCabecMsg.Substring(3, sNFeCabecMsg.Length - 3);

            //Verifica qual método deve ser chamado
            XmlNode retorno = null;

            /* Chama o método para o envio do arquivo assinado para a SEFAZ*/
            if ((sNFeCabecMsg.Substring(3)).Equals("4.00"))
            {
                /* Declara a classe do serviço a ser chamada */
                NameNfeRecepcaoPR.NfeAutorizacaoPR4 oNfeRecepcao = new NameNfeRecepcaoPR.NfeAutorizacaoPR4();
                // This branch runs only when the version text is exactly "4.00".
                prepara(strUrl, oNfeRecepcao);

                /* Definindo os dados a serem enviados no sistema de processamento do lote da NF-e 4.00 */
                NameNfeRecepcaoPR.nfeCabecMsg oNFeCabeçalho = new NameNfeRecepcaoPR.nfeCabecMsg();
                oNFeCabeçalho.cUF = sNFeCabecMsg.Substring(0, 2);
                oNFeCabeçalho.versaoDados = sNFeCabecMsg.Substring(3);
                if (!sNFeVersion.Equals("4.00"))
                {
                    oNfeRecepcao.nfeCabecMsgValue = oNFeCabeçalho;
                }

                /* Declarando o XmlDocument onde estará salvo o XML a ser enviado */
                XmlDocument docLote = new XmlDocument();
                // Parsing runs before the TLS change and outside the try block, so malformed XML
                // throws XmlException at once and is not retried.
                docLote.LoadXml(sNFeDadosMsg);

                // SecurityProtocol is process-wide: 0 allows TLS 1.0, 1.1 and 1.2; 1 to 4 force a
                // single version; other values leave the setting unchanged.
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
                    // Trace from a first call with pTest false: any counter is reset to 0 and the
                    // send is retried with pTest true; further failures try 1 (TLS 1.2), 2 (TLS
                    // 1.0), 3 (TLS 1.1) and 4 (TLS 1.2), and the next failure reaches 5 and
                    // throws.
                    if (!pTest) {
                        pProtocoloSeguranca = 0;
                    } else {
                        pProtocoloSeguranca++;
                    }

                    if (pProtocoloSeguranca > 4) {
                        // Only the last failure's message survives; earlier failures in the chain
                        // are discarded.
                        throw new Exception(e.Message);
                    } else { 
                        // The retry repeats the version test, so it stays on the same client.
                        return chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, true, ref pProtocoloSeguranca);
                    }
                }
            }
            else
            {
                /* Declara a classe do serviço a ser chamada */
                NameNfeRecepcaoPR.NfeAutorizacaoPR oNfeRecepcao = new NameNfeRecepcaoPR.NfeAutorizacaoPR();
                // Any version other than "4.00" uses the older PR client with the same TLS mapping
                // and retry handling.
                prepara(strUrl, oNfeRecepcao);

                /* Definindo os dados a serem enviados no sistema de processamento do lote da NF-e 3.10 */
                NameNfeRecepcaoPR.nfeCabecMsg oNFeCabeçalho = new NameNfeRecepcaoPR.nfeCabecMsg();
                oNFeCabeçalho.cUF = sNFeCabecMsg.Substring(0, 2);
                oNFeCabeçalho.versaoDados = sNFeCabecMsg.Substring(3);
                // In this branch the version is never "4.00", so the header with cUF and
                // versaoDados is always attached.
                if (!sNFeVersion.Equals("4.00"))
                {
                    oNfeRecepcao.nfeCabecMsgValue = oNFeCabeçalho;
                }

                /* Declarando o XmlDocument onde estará salvo o XML a ser enviado */
                XmlDocument docLote = new XmlDocument();
                docLote.LoadXml(sNFeDadosMsg);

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
            }
            /* Retorna o resultado conforme resposta que vem do Servidor da SEFAZ da UF*/
            return retorno.OuterXml;
        }
    }


}
