/*
 * Calls the NfeInutilizacao2BA client and always attaches the UF/version SOAP header. It uses the
 * same protocol selection and retry sequence as InutilizacaoNumeros and reports the final level
 * through ref.
 */
using System;
using ConsoleApplication1;
using NameNfeInulitizacaoBA;
using System.Net;

namespace ConsoleApplication1
{
    class InutilizacaoNumerosBA : AbstractServicoNFe
    {
        public override string chamaServico(string strUrl, string sNFeCabecMsg, string sNFeDadosMsg, bool pTest, ref int pProtocoloSeguranca)
        {
            NfeInutilizacao2BA wsInutilizacao = new NfeInutilizacao2BA();
            prepara(strUrl, wsInutilizacao);

            System.Xml.XmlNode ret = null;

            System.Xml.XmlDocument dadosInutiliza = new System.Xml.XmlDocument();
            dadosInutiliza.LoadXml(sNFeDadosMsg);

            nfeCabecMsg soapHeader = new nfeCabecMsg();
            // The "UF;version" header is split at fixed positions, so a header shorter than three
            // characters makes Substring throw.
            soapHeader.cUF = sNFeCabecMsg.Substring(0, 2);
            soapHeader.versaoDados = sNFeCabecMsg.Substring(3);
            wsInutilizacao.nfeCabecMsgValue = soapHeader;

            // Level 0 allows TLS 1.0, 1.1 and 1.2 at once; levels 1 and 4 both select TLS 1.2.
            if (pProtocoloSeguranca == 0)
            {
                System.Net.ServicePointManager.SecurityProtocol =
                       SecurityProtocolType.Tls |
                       SecurityProtocolType.Tls11 |
                       SecurityProtocolType.Tls12;
            }
            else
            {
                switch (pProtocoloSeguranca)
                {
                    case 1:
                        System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; // SSL 3.0 não é mais usado
                        break;
                    case 2:
                        System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
                        break;
                    case 3:
                        System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11;
                        break;
                    case 4:
                        System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                        break;
                }
            }

            try
            {
                ret = wsInutilizacao.nfeInutilizacaoNF(dadosInutiliza);
            }
            catch (Exception e)
            {
                // The first failure drops to level 0 and retries with pTest true, then steps
                // through levels 1 to 4. A failure after level 4 throws a new exception that keeps
                // only the message.
                if (!pTest) pProtocoloSeguranca = 0;
                else pProtocoloSeguranca++;
                if (pProtocoloSeguranca > 4)
                    throw new Exception(e.Message);
                else
                    return chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, true, ref pProtocoloSeguranca);
            }

            // Reached only after a successful call, because every failure path either returns or
            // throws.
            return ret.OuterXml;
        }
    }

}
