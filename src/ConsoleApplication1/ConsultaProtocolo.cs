/*
 * Sends a query for a given state. State code 41 is handed unchanged to ConsultaProtocoloPR, and
 * every other code gets its client from buscaServico. Versions other than 4.00 attach a header and
 * call nfeConsultaNF2, while 4.00 calls nfeConsultaNF without one. Failures retry recursively over
 * the TLS settings in the ref counter, which is first reset to 0 when pTest is false.
 */
using System;

using System.Xml;
using System.Net;

namespace ConsoleApplication1
{
    class ConsultaProtocolo : AbstractServicoNFe
    {
        public override String chamaServico(String strUrl, String sNFeCabecMsg, String sNFeDadosMsg, bool pTest, ref int pProtocoloSeguranca)
        {
            String UF = sNFeCabecMsg.Substring(0, 2);

            // This branch returns before prepara and the TLS setup here; the delegate receives the
            // same arguments and the same ref counter.
            if (UF == "41")
            { //PARANA
                return new ConsultaProtocoloPR().chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, pTest, ref pProtocoloSeguranca);
            }
            else
            {
                InfeConsulta NFeConsulta = buscaServico(UF);
                prepara(strUrl, (System.Web.Services.Protocols.HttpWebClientProtocol)NFeConsulta);
                XmlNode resposta = null;

                XmlDocument nfeDadosMsg = new XmlDocument();
                nfeDadosMsg.LoadXml(sNFeDadosMsg);
                // The header type comes from NameNfeConsulta for every state and is assigned to
                // whichever client buscaServico returned.
                NameNfeConsulta.nfeCabecMsg cabec = new NameNfeConsulta.nfeCabecMsg();
                cabec.cUF = UF;
                cabec.versaoDados = sNFeCabecMsg.Substring(3);
                if (!cabec.versaoDados.Equals("4.00"))
                {
                    NFeConsulta.nfeCabecMsgValue = cabec;
                }

                // 0 enables TLS 1.0, 1.1 and 1.2 together; the switch narrows the setting to a
                // single version for the retries.
                if (pProtocoloSeguranca == 0)
                {
                    System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12; // DEFAULT (independente da versão do framework)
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
                    // Exactly "4.00" calls nfeConsultaNF; any other version string calls
                    // nfeConsultaNF2.
                    if (cabec.versaoDados.Equals("4.00"))
                    {
                        resposta = NFeConsulta.nfeConsultaNF(nfeDadosMsg);
                    }
                    else
                    {
                        resposta = NFeConsulta.nfeConsultaNF2(nfeDadosMsg);
                    }
                    return resposta.OuterXml;
                }
                catch (Exception e)
                {
                    // With pTest false the counter resets to 0 and the next attempt runs as a
                    // test. A failing call that starts at 0 therefore makes six attempts (0, 0, 1,
                    // 2, 3, 4) before it throws a new Exception with only the last message.
                    if (!pTest)
                        pProtocoloSeguranca = 0;
                    else
                        pProtocoloSeguranca = pProtocoloSeguranca + 1;

                    if (pProtocoloSeguranca > 4)
                    {
                        throw new Exception(e.Message);
                    }
                    return chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, true, ref pProtocoloSeguranca);
                }

            }
        }

        protected InfeConsulta buscaServico(String StrUF)
        {
            // Scan mode is checked before the state code. Codes 21, 15 and 22 share one client
            // type, and any code not listed gets the final client.
            if (Configuracao.instance().getModoScan() == "S")
                return new NameNfeConsultaScan.NfeConsultaScan();
            if (StrUF == "31")
                return new NameNfeConsulta.NfeConsulta2();

            else if (StrUF == "35")
                return new NameNfeConsultaSP.NfeConsulta2SP();

            else if (StrUF == "52")
                return new NameNfeConsultaGO.NfeConsulta2GO();

            else if (StrUF == "51")
            {
                // This value is replaced soon after, because chamaServico sets SecurityProtocol
                // from the counter once this lookup returns.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; // SSL 3.0 não é mais usado
                return new NameNfeConsultaMT.NfeConsulta2MT();
            }

            else if (StrUF == "23")
                return new NameNFeConsultaCE.NfeConsulta2CE();

            else if (StrUF == "21" || StrUF == "15" || StrUF == "22") //MA, PA e PI
                return new NameNfeConsultaES.NfeConsulta2ES();

            else
                return new NameNFeConsultaDF.NfeConsulta2DF();
        }
    }
}
