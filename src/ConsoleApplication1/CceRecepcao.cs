/*
 * Sends an event XML through a RecepcaoEvento SOAP client. Versions other than 4.00 use
 * RecepcaoEvento with a header built from the state code and version, while 4.00 uses
 * RecepcaoEvento4 with no header. The ref counter picks the TLS setting, and each failure retries
 * recursively with the next setting.
 */
using System;

using System.Xml;
using System.Net;

namespace ConsoleApplication1
{
    class CceRecepcao : AbstractServicoNFe
    {
        public override String chamaServico(String strUrl, String sNFeCabecMsg, String sNFeDadosMsg, bool pTest, ref int pProtocoloSeguranca)
        {
            ICceRecepcao NFeRecepcaoEvento;
            XmlNode resposta = null;

            // The version is the text from index 3 of sNFeCabecMsg; the first two characters are
            // the state code.
            if (!sNFeCabecMsg.Substring(3).Equals("4.00"))
            {
                NFeRecepcaoEvento = new global::CceRecepcao.RecepcaoEvento();
                prepara(strUrl, (System.Web.Services.Protocols.HttpWebClientProtocol)NFeRecepcaoEvento);
                global::CceRecepcao.nfeCabecMsg cabec = new global::CceRecepcao.nfeCabecMsg();
                cabec.cUF = sNFeCabecMsg.Substring(0, 2);
                cabec.versaoDados = sNFeCabecMsg.Substring(3);
                ((global::CceRecepcao.RecepcaoEvento)NFeRecepcaoEvento).nfeCabecMsgValue = cabec;
            }
            else
            {
                NFeRecepcaoEvento = new global::CceRecepcao.RecepcaoEvento4();
                prepara(strUrl, (System.Web.Services.Protocols.HttpWebClientProtocol)NFeRecepcaoEvento);
            }

            XmlDocument nfeDadosMsg = new XmlDocument();
            nfeDadosMsg.LoadXml(sNFeDadosMsg);

            // 0 allows TLS 1.0 to 1.2, counters 1 and 4 select TLS 1.2, 2 selects TLS 1.0 and 3
            // selects TLS 1.1.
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
                resposta = NFeRecepcaoEvento.nfeRecepcaoEvento(nfeDadosMsg);
            }   
            catch (Exception e)
            {
                // A call with pTest false resets the counter to 0 and retries with all versions
                // before stepping from 1 to 4. Starting from 0, the request is therefore tried six
                // times (0, 0, 1, 2, 3, 4) before the last failure is rethrown as a new Exception
                // with only its message.
                if (!pTest)
                    pProtocoloSeguranca = 0;
                else
                    pProtocoloSeguranca = pProtocoloSeguranca + 1;

                if (pProtocoloSeguranca > 4)
                    throw new Exception(e.Message);

                return chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, true, ref pProtocoloSeguranca);
            }

            // This line runs only when the call in this frame succeeds; the ref counter then holds
            // the setting that worked.
            return resposta.OuterXml;
        }
    }
}
