/*
 * Picks a generated SOAP client from the scan mode and the state code, then prepares it. It
 * attaches a header unless the version is 4.00, and calls nfeRecepcaoEvento for 4.00 or
 * nfeCancelamentoNF2 otherwise. On any failure it calls itself again with the next TLS setting
 * from the ref counter, and gives up once the counter passes 4.
 */
using System;

using System.Xml;
using System.Net;
using System.Web.Services.Protocols;

namespace ConsoleApplication1
{
    class CancelamentoNota : AbstractServicoNFe
    {
        public override String chamaServico(String strUrl, String sNFeCabecMsg, String sNFeDadosMsg, bool pTest, ref int pProtocoloSeguranca)
        {
            // The first two characters of sNFeCabecMsg are the state code. Index 2 is skipped and
            // the text from index 3 is the version, e.g. "35|4.00" gives "35" and "4.00".
            InfeCancelamento NFeCancelamento = BuscaServico(sNFeCabecMsg.Substring(0, 2));

            prepara(strUrl, (HttpWebClientProtocol)NFeCancelamento);
            XmlNode resposta = null;

            XmlDocument nfeDadosMsg = new XmlDocument();
            nfeDadosMsg.LoadXml(sNFeDadosMsg);
            
            NameNfeCancelamento.nfeCabecMsg cabec = new NameNfeCancelamento.nfeCabecMsg();
            cabec.cUF = sNFeCabecMsg.Substring(0, 2);
            cabec.versaoDados = sNFeCabecMsg.Substring(3);
            // Version 4.00 is sent without the header object; any other version string sends it.
            if (!cabec.versaoDados.Equals("4.00"))
            {
                NFeCancelamento.nfeCabecMsgValue = cabec;
            }

            // ServicePointManager.SecurityProtocol is process-wide, so each value set here also
            // applies to every later connection in the process, including other services.
            if (pProtocoloSeguranca == 0)
            {
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12; // DEFAULT (independente da versão do framework)
            }
            else
            {
                // Counters 1 and 4 both select TLS 1.2, 2 selects TLS 1.0 and 3 selects TLS 1.1.
                // Values outside 0–4 leave the current setting as it was.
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
                if(cabec.versaoDados.Equals("4.00"))
                    resposta = NFeCancelamento.nfeRecepcaoEvento(nfeDadosMsg);
                else
                    resposta = NFeCancelamento.nfeCancelamentoNF2(nfeDadosMsg);

                return resposta.OuterXml;
            }
            catch (Exception e)
            {
                // Here pTest is not consulted, so every failure advances the counter. Starting at
                // 0, attempts run at 0, 1, 2, 3 and 4, and the fifth failure throws a new
                // Exception that carries only the original message.
                pProtocoloSeguranca = pProtocoloSeguranca + 1;
                if (pProtocoloSeguranca > 4)
                {
                    throw new Exception(e.Message);
                }
                return chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, true, ref pProtocoloSeguranca);
            }
        }

        /// <summary>
        /// Scan mode "S" takes precedence over any state code; unlisted codes fall through to the
        /// final client type.
        /// </summary>
        protected InfeCancelamento BuscaServico(String StrUF)
        {
            if (Configuracao.instance().getModoScan() == "S")
                return new NameNfeCancelamentoScan.NfeCancelamentoScan();

            else if (StrUF == "31")
                return new NameNfeCancelamento.NfeCancelamento2();

            else if (StrUF == "29")
                return new NameNFeCancelamentoBA.NfeCancelamento2BA();

            else if (StrUF == "35")
                return new NameNfeCancelamentoSP.NfeCancelamento2SP();

            else if (StrUF == "52")
                return new NameNfeCancelamentoSP.NfeCancelamento2GO();

            else if (StrUF == "51")
            {
                // chamaServico reassigns SecurityProtocol right after this lookup, so this TLS 1.2
                // value is replaced before the request is sent.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; // SSL 3.0 não é mais usado
                return new NameNfeCancelamentoMT.NfeCancelamento2MT();
            }

            else if (StrUF == "23")
                return new NameNFeCancelamentoCE.NfeCancelamento2CE();

            else if (StrUF == "21" || StrUF == "15" || StrUF == "22") //MA, PA e PI
                return new NameNfeCancelamentoES.NfeCancelamento2ES();

            else
                return new NameNfeCancelamentoDF.NfeCancelamento2DF();
        }
    }
}
