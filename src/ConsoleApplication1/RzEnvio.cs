using System;

namespace ConsoleApplication1
{
    class RzEnvio : RzValida
    {
        private static RzEnvio _instance;

        public static new RzEnvio instance()
        {
            if (_instance == null)
            {
                _instance = new RzEnvio();
            }
            return _instance;
        }

        /// <summary>
        /// Envia o arquivo da Redução Z ao serviço do Bloco X e grava a resposta em arqSaida.
        /// </summary>
        public void enviaRz(String strUrl, string arqCabecalho, string arqDados, string arqSaida)
        {
            validaRz(strUrl, arqCabecalho, arqDados, arqSaida);
        }

        public override string chamaServico(string strUrl, string sNFeCabecMsg, string sNFeDadosMsg, bool pTest, ref int pProtocoloSeguranca)
        {
            if (strUrl == string.Empty)
            {
                throw new Exception("URL não informada.");
            }

            RzEnvioSC svc = new RzEnvioSC();
            prepara(strUrl, svc);
            return svc.Enviar(sNFeDadosMsg);
        }
    }
}
