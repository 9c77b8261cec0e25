using System;
using System.IO;
using System.Net.Security;


namespace ConsoleApplication1
{
    class RzValida : AbstractServicoNFe
    {
        private static RzValida _instance;

        /// <summary>
        /// Created on the first call and reused by every later call in the process.
        /// </summary>
        public static RzValida instance()
        {
            if (_instance == null)
            {
                _instance = new RzValida();
            }
            return _instance;
        }

        /// <summary>
        /// Escreve um texto em um arquivo. Caso o arquivo já exista ele será sobrescrito.
        /// </summary>
        /// <param name="nome">Caminho para o arquivo</param>
        /// <param name="texto">Texto a escrever</param>
        protected void escreveArquivo(String nome, String texto)
        {
            TextWriter wr = new StreamWriter(nome);
            wr.Write(texto);
            wr.Flush();
            wr.Close();
        }

        /// <summary>
        /// Lê um arquivo texto e devolve seu conteúdo
        /// </summary>
        /// <param name="nome">Caminho para o arquivo</param>
        /// <returns>Conteúdo do arquivo</returns>
        protected String leArquivo(String nome)
        {
            // A null path yields null content instead of an exception; validaRz passes that
            // content on to the service call.
            if (nome == null)
            {
                return null;
            }
            using (TextReader rd = new StreamReader(nome))
            {
                return rd.ReadToEnd();
            }
        }

        public void validaRz(String strUrl, string arqCabecalho, string arqConsulta, string arqSaida)
        {
            string sConsulta = leArquivo(arqConsulta);

            string TSLUsado = Configuracao.instance().getProtocoloSeguranca();
            int iCodigoTLS = 0;
            if (TSLUsado.Equals("SSL (Secure Socket Layer) 3.0"))
                iCodigoTLS = 1;
            else if (TSLUsado.Equals("TSL 1.0"))
                iCodigoTLS = 2;
            else if (TSLUsado.Equals("TSL 1.1"))
                iCodigoTLS = 3;
            else if (TSLUsado.Equals("TSL 1.2"))
                iCodigoTLS = 4;

            string dResposta = chamaServico(strUrl, arqCabecalho, sConsulta, false, ref iCodigoTLS);

            // Stores the code as it stands after the call; for example, 3 saves "TSL 1.1" again.
            switch (iCodigoTLS)
            {
                case 0:
                    Configuracao.instance().setProtocoloSeguranca("Todos");
                    break;
                case 1:
                    Configuracao.instance().setProtocoloSeguranca("SSL (Secure Socket Layer) 3.0");
                    break;
                case 2:
                    Configuracao.instance().setProtocoloSeguranca("TSL 1.0");
                    break;
                case 3:
                    Configuracao.instance().setProtocoloSeguranca("TSL 1.1");
                    break;
                case 4:
                    Configuracao.instance().setProtocoloSeguranca("TSL 1.2");
                    break;
            }

            escreveArquivo(arqSaida, dResposta);
        }

        public override string chamaServico(string strUrl, string sNFeCabecMsg, string sNFeDadosMsg, bool pTest, ref int pProtocoloSeguranca)
        {
            // Only the empty string is rejected; a null URL is not equal to string.Empty and goes
            // on to prepara.
            if (strUrl == string.Empty)
            {
                throw new Exception("URL não informada.");
            }

            RzEnvioSC svc = new RzEnvioSC();
            prepara(strUrl, svc);
            return svc.Validar(false, true, sNFeDadosMsg);
        }
    }
}
