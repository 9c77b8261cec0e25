using System;
using System.Xml;
using ConsoleApplication1;

namespace ConsoleApplication1
{
    /// <summary>
    /// Queries a DPEC record. Unlike the NF-e services, it ignores sNFeCabecMsg and sends a fixed
    /// header version.
    /// </summary>
    class DPECConsulta : AbstractServicoNFe
    {
        /**
       * Método para requisições via SOAP
       */
        public override string chamaServico(string strUrl, string sNFeCabecMsg, string sNFeDadosMsg, bool pTest, ref int pProtocoloSeguranca) {
            XmlNode retorno = null;
            /* Declara a classe do serviço a ser chamada, no caso, o serviço de consulta do DPEC */
            ISCEConsultaRFB oSCEConsulta = new dpecConsulta.SCEConsultaRFB();

            /* Prepara a comunicação */
            prepara(strUrl, (System.Web.Services.Protocols.HttpWebClientProtocol)oSCEConsulta);

            /* Lê o XML a ser enviado com os dados para realizar a consulta */
            XmlDocument oDoc = new XmlDocument();
            oDoc.LoadXml(sNFeDadosMsg);

            /* Cria o objeto com o cabeçalho da comunicação SOAP (classes auxiliares) */
            dpecConsulta.sceCabecMsg oSceCabeçalho = new dpecConsulta.sceCabecMsg();

            // Fixed data version for the DPEC header. sNFeCabecMsg is never read here, so the
            // header the caller passes has no effect.
            oSceCabeçalho.versaoDados = "1.01";
            ((dpecConsulta.SCEConsultaRFB)oSCEConsulta).sceCabecMsgValue = oSceCabeçalho;

            // Same process-wide TLS selection as the other services. 0 allows all three TLS
            // versions, and the retries 1 to 4 try 1.2, 1.0, 1.1 and 1.2 in turn.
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

            /* Chama o método para consultar o DPEC */
            try
            {
                retorno = oSCEConsulta.sceConsultaDPEC(oDoc);
            }
            catch (Exception e)
            {
                // A non-test failure restarts at 0 in test mode, and each further failure adds
                // one. Past 4, only the last message is rethrown as a plain Exception.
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
            /* Retorna o resultado da mensagem */
            return retorno.OuterXml;

        }
    }
}
