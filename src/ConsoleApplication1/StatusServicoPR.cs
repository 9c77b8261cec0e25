/*
 * Queries the NF-e service status through a generated SOAP client and returns the reply as XML
 * text, retrying with different TLS settings when the call fails. The header string carries the
 * state code in its first two characters and the version from the fourth character on. Version
 * "4.00" selects NfeStatusServicoPR4 and anything else selects NfeStatusServicoPR; both branches
 * then run the same steps. The protocol code passed by reference chooses the process-wide
 * ServicePointManager.SecurityProtocol before each attempt, and the caller sees the code of the
 * attempt that succeeded.
 */
using System;
using NameNfeStatusServicoPR;
using System.Xml;
using Ionic.Zip;

namespace ConsoleApplication1
{
    class StatusServicoPR : AbstractServicoNFe
    {
        public override string chamaServico(string strUrl, string sNFeCabecMsg, string sNFeDadosMsg, bool pTest, ref int pProtocoloSeguranca)
        {
            System.Xml.XmlNode xmlRetorno;
            if (strUrl == string.Empty)
            {
                throw new Exception("URL não informada.");
            }

            xmlRetorno = null;
            // Example: a header "35|4.00" gives cUF "35" and version "4.00". A header shorter than
            // three characters makes Substring throw, and one of exactly three characters gives an
            // empty version and takes the other branch.
            if (sNFeCabecMsg.Substring(3).Equals("4.00"))
            {
                NameNfeStatusServicoPR.NfeStatusServicoPR4 svc = new NameNfeStatusServicoPR.NfeStatusServicoPR4();

                prepara(strUrl, svc);

                NameNfeStatusServicoPR.nfeCabecMsg CabecMsg = new NameNfeStatusServicoPR.nfeCabecMsg();

                CabecMsg.cUF = sNFeCabecMsg.Substring(0, 2);
                CabecMsg.versaoDados = sNFeCabecMsg.Substring(3);
                svc.nfeCabecMsgValue = CabecMsg;
                System.Xml.XmlDocument DadosMsg = new XmlDocument();
                // Invalid XML throws here, before the try, so it is not retried.
                DadosMsg.LoadXml(sNFeDadosMsg);

                //Força o TSL 1.2 para ser utilizado na conexão SSL. Erro ocorria em alguns Windowns 7 quando o
                //TSL inicial era SSL 3.
                if (pProtocoloSeguranca == 0)
                {
                    // Setting SecurityProtocol affects every later connection in the process, not
                    // just this client.
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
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

                try
                {
                    xmlRetorno = svc.nfeStatusServicoNF(DadosMsg);
                }
                catch (Exception ex)
                {
                    // Retry rule: a first failure (pTest false) resets the code to 0, and each
                    // failure after that adds 1. Starting from code 2: fail → 0 (all TLS
                    // versions), then fail → 1, 2, 3, 4, and fail → 5, so at most six calls are
                    // made before giving up.
                    if (!pTest)
                        pProtocoloSeguranca = 0;
                    else
                        pProtocoloSeguranca += 1;

                    // Past code 4 only the last error's message is kept, rethrown as a plain
                    // Exception.
                    if (pProtocoloSeguranca > 4)
                        throw new Exception(ex.Message);

                    // The recursive call returns directly, so its reply or exception becomes this
                    // call's result.
                    return chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, true, ref pProtocoloSeguranca);
                }
            }
            else
            {
                NameNfeStatusServicoPR.NfeStatusServicoPR svc = new NameNfeStatusServicoPR.NfeStatusServicoPR();

                prepara(strUrl, svc);

                NameNfeStatusServicoPR.nfeCabecMsg CabecMsg = new NameNfeStatusServicoPR.nfeCabecMsg();

                CabecMsg.cUF = sNFeCabecMsg.Substring(0, 2);
                CabecMsg.versaoDados = sNFeCabecMsg.Substring(3);
                svc.nfeCabecMsgValue = CabecMsg;
                System.Xml.XmlDocument DadosMsg = new XmlDocument();
                DadosMsg.LoadXml(sNFeDadosMsg);
                
                //Força o TSL 1.2 para ser utilizado na conexão SSL. Erro ocorria em alguns Windowns 7 quando o
                //TSL inicial era SSL 3.
                if (pProtocoloSeguranca == 0)
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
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

                try
                {
                    xmlRetorno = svc.nfeStatusServicoNF(DadosMsg);
                }
                catch (Exception ex)
                {
					// Same retry rule as the version 4.00 branch.
					if (!pTest)
                        pProtocoloSeguranca = 0;
                    else
                        pProtocoloSeguranca += 1;

                    if (pProtocoloSeguranca > 4)
                        throw new Exception(ex.Message);

                    return chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, true, ref pProtocoloSeguranca);
                }
            }
            // Reached only when an attempt in this frame succeeded; retries return earlier.
            return xmlRetorno.OuterXml;
        }
    }
}
