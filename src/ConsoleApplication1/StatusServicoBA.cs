/*
 * Sends a service status query to the Bahia endpoint for headers whose version is not 4.00, the
 * case that StatusServico hands off. It checks the URL, builds the client and its SOAP header from
 * the header string, and parses the data string as XML. It then sets the process-wide TLS protocol
 * from pProtocoloSeguranca and calls nfeStatusServicoNF. If the call fails, it calls itself again
 * with the next setting.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Net;

namespace ConsoleApplication1
{
    class StatusServicoBA : AbstractServicoNFe
    {
        /// <summary>
        /// Chama o serviço de status do Estado da Bahia
        /// </summary>
        /// <param name="sNFeCabecMsg">String do XML da mensagem do cabeçalho no layout da SEFAZ.</param>
        /// <param name="sNFeDadosMsg">string do objeto XML da mensagem no layout da SEFAZ.</param>
        /// <returns>System.Xml.XmlNode. Retorna exceção caso tenha ocorrido erro formal durante o processamento.</returns>
        public override string chamaServico(string strUrl, string sNFeCabecMsg, string sNFeDadosMsg, bool pTest, ref int pProtocoloSeguranca)
        {
            if (strUrl == string.Empty)
            {
                throw new Exception("URL não informada.");
            }
            
            NameNfeStatusServicoBA.NfeStatusServico2BA objConsulta = new NameNfeStatusServicoBA.NfeStatusServico2BA();
            prepara(strUrl, objConsulta);

            XmlNode retorno = null;
            
            NameNfeStatusServicoBA.nfeCabecMsg cabec = new NameNfeStatusServicoBA.nfeCabecMsg();
            // Characters 0-1 are the UF code; index 2 is skipped and the rest is the version,
            // which this method always puts into the header.
            cabec.cUF = sNFeCabecMsg.Substring(0, 2);
            cabec.versaoDados = sNFeCabecMsg.Substring(3);
            objConsulta.nfeCabecMsgValue = cabec;

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(sNFeDadosMsg);


            // Setting 0 enables TLS 1.0, 1.1 and 1.2 together, and 1 to 4 each pick a single
            // version. Any other value leaves the current process-wide setting unchanged.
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
                retorno =  objConsulta.nfeStatusServicoNF(xmlDoc);
            }
            catch (Exception ex)
            {
                // Starting from 0 with pTest false, the attempts use 0, 0, 1, 2, 3 and 4. The next
                // failure makes the counter 5 and throws an Exception with only the original
                // message, and the ref value shows the caller where the retries stopped.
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
            return retorno.OuterXml;
        }
    }
}
