using System;

using System.Xml;
using System.Net;

namespace ConsoleApplication1
{
    class CceRecepcao : AbstractServicoNFe
    {
        public override String chamaServico(String strUrl, String sNFeCabecMsg, String sNFeDadosMsg, bool pTest, ref int pProtocoloSeguranca)
        {
            String UF = sNFeCabecMsg;
            

            ICceRecepcao NFeDist;
            XmlNode resposta = null;

            if (!sNFeCabecMsg.Substring(3).Equals("4.00"))
            {
                NFeDist = new global::CceRecepcao.RecepcaoEvento();
                prepara(strUrl, (System.Web.Services.Protocols.HttpWebClientProtocol)NFeDist);
                global::CceRecepcao.nfeCabecMsg cabec = new global::CceRecepcao.nfeCabecMsg();
                cabec.cUF = UF.Substring(0, 2);
                cabec.versaoDados = UF.Substring(3);
                ((global::CceRecepcao.RecepcaoEvento)NFeDist).nfeCabecMsgValue = cabec;
            }
            else
            {
                NFeDist = new global::CceRecepcao.RecepcaoEvento4();
                prepara(strUrl, (System.Web.Services.Protocols.HttpWebClientProtocol)NFeDist);
            }

            XmlDocument cteDadosMsg = new XmlDocument();
            cteDadosMsg.LoadXml(sNFeDadosMsg);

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
                resposta = NFeDist.nfeRecepcaoEvento(cteDadosMsg);
            }   
            catch (Exception e)
            {
                if (!pTest)
                    pProtocoloSeguranca = 0;
                else
                    pProtocoloSeguranca = pProtocoloSeguranca + 1;

                if (pProtocoloSeguranca > 4)
                    throw new Exception(e.Message);

                return chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, true, ref pProtocoloSeguranca);
            }

            return resposta.OuterXml;
        }
    }
}
