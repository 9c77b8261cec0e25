/*
 * Sends an NF-e protocol query to a SOAP service. It picks one of two generated client classes by
 * the version carried in the header string. sNFeCabecMsg holds the UF code in its first two
 * characters and the data version from index 3 on, and both go into the SOAP header, while
 * sNFeDadosMsg is parsed as the XML body. Before each call the process-wide
 * ServicePointManager.SecurityProtocol is set from pProtocoloSeguranca. A failed call re-enters
 * chamaServico with the next setting, so the ref value the caller sees afterwards is the one used
 * on the last attempt.
 */
using System;
using System.Xml;

namespace ConsoleApplication1
{
    class ConsultaProtocoloPR : AbstractServicoNFe
    {
        /**
         * Método para requisições via SOAP
         */
        public override string chamaServico(string strUrl, string sNFeCabecMsg, string sNFeDadosMsg, bool pTest, ref int pProtocoloSeguranca) {
            // retorno is only assigned by a call that returned; every failing path either returns
            // from a recursive call or throws, so the final OuterXml read runs only after
            // nfeConsultaNF answered.
            XmlNode retorno = null;

            // Exact text match: with the character at index 2 skipped, a version part of "4.00"
            // selects the 4.00 client and any other text, such as "3.10", falls to the older
            // client. A header shorter than three characters makes Substring throw
            // ArgumentOutOfRangeException.
            if ((sNFeCabecMsg.Substring(3)).Equals("4.00"))
            {
                /* Consulta o protocolo de autorização da NF-e PR 4.00 */
                NameNfeConsultaPR.NfeConsultaPR4 oNfeConsultaProtocolo = new NameNfeConsultaPR.NfeConsultaPR4();
                prepara(strUrl, oNfeConsultaProtocolo);

                XmlDocument oDocNFeConsultaProtocoloDados = new XmlDocument();
                // LoadXml throws XmlException on malformed input before any TLS change or network
                // call, and this happens outside the try block, so it is not retried.
                oDocNFeConsultaProtocoloDados.LoadXml(sNFeDadosMsg);

                /* Cabeçalho SOAP */
                NameNfeConsultaPR.nfeCabecMsg oNFeCabeçalho = new NameNfeConsultaPR.nfeCabecMsg();
                // Characters 0–1 become cUF and everything from index 3 becomes versaoDados, the
                // same text that chose this branch.
                oNFeCabeçalho.cUF = sNFeCabecMsg.Substring(0, 2);
                oNFeCabeçalho.versaoDados = sNFeCabecMsg.Substring(3);
                oNfeConsultaProtocolo.nfeCabecMsgValue = oNFeCabeçalho;

                // SecurityProtocol is static, so this applies to every later connection in the
                // process, not only this client. Value 0 allows TLS 1.0, 1.1 and 1.2 together; 1
                // to 4 each force a single version; any other value leaves the current setting as
                // it is.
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

                /* Chama o método para consultar o protocolo de autorização da NF-e*/
                try {

                    retorno = oNfeConsultaProtocolo.nfeConsultaNF(oDocNFeConsultaProtocoloDados);

                } catch (Exception e) {
                    // Trace for a first call with pTest false and counter 0: the failure resets it
                    // to 0 and retries with pTest true (all three versions again), then each
                    // further failure steps to 1 (TLS 1.2), 2 (TLS 1.0), 3 (TLS 1.1) and 4 (TLS
                    // 1.2). The sixth failure reaches 5 and throws, so recursion depth stays
                    // bounded.
                    if (!pTest) {
                        pProtocoloSeguranca = 0;
                    } else {
                        pProtocoloSeguranca++;
                    }

                    if (pProtocoloSeguranca > 4) {
                        // Only the message of the last failure is kept; the new exception carries
                        // no inner exception.
                        throw new Exception(e.Message);
                    } else { 
                        // The recursive call rebuilds client, header and document from the same
                        // arguments; only the global protocol setting and the ref counter carry
                        // over from the failed attempt.
                        return chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, true, ref pProtocoloSeguranca);
                    }
                }
            }
            else
            {
                /* Consulta o protocolo de autorização da NF-e PR 3.10 */
                NameNfeConsultaPR.NfeConsultaPR oNfeConsultaProtocolo = new NameNfeConsultaPR.NfeConsultaPR();
                // The older client gets the same header, TLS mapping and retry handling as the
                // 4.00 branch; only the generated class differs.
                prepara(strUrl, oNfeConsultaProtocolo);

                XmlDocument oDocNFeConsultaProtocoloDados = new XmlDocument();
                oDocNFeConsultaProtocoloDados.LoadXml(sNFeDadosMsg);

                /* Cabeçalho SOAP */
                NameNfeConsultaPR.nfeCabecMsg oNFeCabeçalho = new NameNfeConsultaPR.nfeCabecMsg();
                oNFeCabeçalho.cUF = sNFeCabecMsg.Substring(0, 2);
                oNFeCabeçalho.versaoDados = sNFeCabecMsg.Substring(3);
                oNfeConsultaProtocolo.nfeCabecMsgValue = oNFeCabeçalho;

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

                /* Chama o método para consultar o protocolo de autorização da NF-e*/
                try
                {

                    retorno = oNfeConsultaProtocolo.nfeConsultaNF(oDocNFeConsultaProtocoloDados);

                }
                catch (Exception e)
                {
                    // A retry re-enters through the top-level version test, so it always stays on
                    // this older client.
                    if (!pTest)
                    {
                        pProtocoloSeguranca = 0;
                    }
                    else
                    {
                        pProtocoloSeguranca++;
                    }

                    if (pProtocoloSeguranca > 4)
                    {
                        throw new Exception(e.Message);
                    }
                    else
                    {
                        return chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, true, ref pProtocoloSeguranca);
                    }
                }
            }

            /* Grava o XML de retorno com o resultado da consulta do protocolo */
            return retorno.OuterXml;

        }
    }


}
