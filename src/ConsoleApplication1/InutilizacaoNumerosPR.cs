/*
 * Calls the PR number-disabling service, choosing between two generated clients by the version
 * part of the header: 4.00 uses NfeInutilizacaoPR4, and any other version uses NfeInutilizacaoPR.
 * Both branches attach the UF/version SOAP header and set the process-wide TLS protocol from the
 * numeric level. Both also retry recursively through the same level sequence as the other services
 * and report the final level through ref.
 */
using System;
using ConsoleApplication1;
using NameNfeInulitizacaoBA;

namespace ConsoleApplication1
{
    class InutilizacaoNumerosPR : AbstractServicoNFe
    {
        public override string chamaServico(string strUrl, string sNFeCabecMsg, string sNFeDadosMsg, bool pTest, ref int pProtocoloSeguranca)
        {
            System.Xml.XmlNode ret = null;

            // The version is the text after "UF;", so "41;4.00" gives "4.00". The comparison is
            // exact, so "4.0" takes the other branch.
            if (sNFeCabecMsg.Substring(3).Equals("4.00"))
            {
                NameNfeInulitizacaoPR.NfeInutilizacaoPR4 wsInutilizacao = new NameNfeInulitizacaoPR.NfeInutilizacaoPR4();
                prepara(strUrl, wsInutilizacao);

                System.Xml.XmlDocument dadosInutiliza = new System.Xml.XmlDocument();
                dadosInutiliza.LoadXml(sNFeDadosMsg);

                NameNfeInulitizacaoPR.nfeCabecMsg soapHeader = new NameNfeInulitizacaoPR.nfeCabecMsg();
                // The header types come from the PR client namespace, so they are built separately
                // in each branch.
                soapHeader.cUF = sNFeCabecMsg.Substring(0, 2);
                soapHeader.versaoDados = sNFeCabecMsg.Substring(3);
                wsInutilizacao.nfeCabecMsgValue = soapHeader;

                // Level 0 allows TLS 1.0, 1.1 and 1.2. Levels 1 and 4 both select TLS 1.2, level 2
                // selects TLS 1.0 and level 3 selects TLS 1.1. Any other number leaves the setting
                // as it was.
                if (pProtocoloSeguranca == 0)
                {
                    System.Net.ServicePointManager.SecurityProtocol =
                           System.Net.SecurityProtocolType.Tls |
                           System.Net.SecurityProtocolType.Tls11 |
                           System.Net.SecurityProtocolType.Tls12;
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
                    ret = wsInutilizacao.nfeInutilizacaoNF(dadosInutiliza);
                }
                catch (System.Exception e)
                {
                    // The recursive call re-enters this method, so each retry rebuilds the client
                    // and takes the same version branch.
                    if (!pTest) pProtocoloSeguranca = 0;
                    else pProtocoloSeguranca++;
                    // The level steps 0, 1, 2, 3, 4 across retries; the failure after level 4
                    // throws a new exception that carries only the original message.
                    if (pProtocoloSeguranca > 4)
                        throw new System.Exception(e.Message);
                    else
                        return chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, true, ref pProtocoloSeguranca);
                }
            }
            else
            {
                // Same steps as the 4.00 branch, using the older client class.
                NameNfeInulitizacaoPR.NfeInutilizacaoPR wsInutilizacao = new NameNfeInulitizacaoPR.NfeInutilizacaoPR();
                prepara(strUrl, wsInutilizacao);

                System.Xml.XmlDocument dadosInutiliza = new System.Xml.XmlDocument();
                dadosInutiliza.LoadXml(sNFeDadosMsg);

                NameNfeInulitizacaoPR.nfeCabecMsg soapHeader = new NameNfeInulitizacaoPR.nfeCabecMsg();
                soapHeader.cUF = sNFeCabecMsg.Substring(0, 2);
                soapHeader.versaoDados = sNFeCabecMsg.Substring(3);
                wsInutilizacao.nfeCabecMsgValue = soapHeader;

                if (pProtocoloSeguranca == 0)
                {
                    System.Net.ServicePointManager.SecurityProtocol =
                           System.Net.SecurityProtocolType.Tls |
                           System.Net.SecurityProtocolType.Tls11 |
                           System.Net.SecurityProtocolType.Tls12;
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
                    ret = wsInutilizacao.nfeInutilizacaoNF(dadosInutiliza);
                }
                catch (System.Exception e)
                {
                    // The first failure resets to level 0 and retries with pTest true. Later
                    // failures step the level up to 4, and the failure after that throws a new
                    // exception that keeps only the message.
                    if (!pTest) pProtocoloSeguranca = 0;
                    else pProtocoloSeguranca++;
                    if (pProtocoloSeguranca > 4)
                        throw new System.Exception(e.Message);
                    else
                        return chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, true, ref pProtocoloSeguranca);
                }
            }

            // ret is set only when a call succeeds, because failures have already returned or
            // thrown.
            return ret.OuterXml;
        }
    }

}
