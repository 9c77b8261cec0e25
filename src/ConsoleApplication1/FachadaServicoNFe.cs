/*
 * Gives one entry point to the NFe web services. Each public method either builds input files
 * through a service object or hands a service object to processa, which reads the request XML from
 * a file, calls the service and writes the reply XML to another file. The overloads that take a UF
 * code build the header string from the UF code, a semicolon and the version read from
 * Configuracao, then forward to the string-based overload; the service classes later split that
 * string apart again. processa also reads the configured security protocol, passes it as a number
 * the service may change while it retries, and saves the final number back to Configuracao, so the
 * next call starts from the protocol that last worked.
 */
using System;
using System.IO;
using System.Linq;
using ConsoleApplication1;
using ConsoleApplication1.util;

/**
 * Classe de simplificacao dos acessos aos servicos Web de NFe
 */

namespace ConsoleApplication1
{
    /// <summary>
    /// Shared through instance(); the private constructor keeps callers from creating other
    /// instances.
    /// </summary>
    class FachadaServicoNFe
    {
        private static FachadaServicoNFe _instance = null;

        private FachadaServicoNFe()
        {
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static FachadaServicoNFe instance()
        {
            if (_instance == null)
            {
                _instance = new FachadaServicoNFe();
            }

            return _instance;
        }
        /**
         * Envia para o servico de Envio de Lote de NFe
         * @param strUrl: endereco do WS
         * @param arqCabecalho: arquivo que contem o XML de informacoes de cabecalho da mensagem
         * @param arqLote: arquivo que contem o Lote de NFe para ser enviado
         * @param arqSaida: arquivo que vai retornar a resposta da solicitacao
         */
        public void enviaLote(string strUrl, string arqCabecalho, string arqLote, string arqSaida)
        {
            processa(new EnvioLote(), strUrl, arqCabecalho, arqLote, arqSaida);
        }

        /**
     * Sobrecarga da função enviaLote ...
    */
        public void enviaLote(int ufIBGE, int ambiente, string arqLote, string arqSaida)
        {
            string url = Configuracao.instance().getEnvioLoteURL();
            // Header format read by the services: UF 41 with version 4.00 gives "41;4.00". The
            // service takes characters 0-1 as the UF and everything after index 2 as the version,
            // so the UF code must have exactly two digits.
            string cabecalho = "" + ufIBGE + ";" + Configuracao.instance().getEnvioLoteVersao();

            enviaLote(url, cabecalho, arqLote, arqSaida);
        }
        /**
         * envia para o servico de consulta de resultado do processamento
         */
        public void consultaEnvioLote(string strUrl, string arqCabecalho, string arqConsulta, string arqSaida)
        {
            processa(new RetornoLote(), strUrl, arqCabecalho, arqConsulta, arqSaida);
        }

        /**
     * Sobrecarga para o metodo consultaEnvioLote
    */
        public void consultaEnvioLote(int ufIBGE, int ambiente, string arqConsulta, string arqSaida)
        {
            string url = Configuracao.instance().getResultadoLoteURL();
            // Same header format as enviaLote, using the version configured for result queries.
            string cabecalho = "" + ufIBGE + ";" + Configuracao.instance().getResultadoLoteVersao();

            consultaEnvioLote(url, cabecalho, arqConsulta, arqSaida);
        }

        /**
     * envia para o servico de Cancelamento de NFe
     */
        public void cancelaNota(string strUrl, string arqCabecalho, string arqCancelamento, string arqSaida)
        {
            processa(new CancelamentoNota(), strUrl, arqCabecalho, arqCancelamento, arqSaida);
        }

        public void inutilizaNumeros(string strUrl, string arqCabecalho, string arqDados, string arqSaida)
        {
            processa(new InutilizacaoNumeros(), strUrl, arqCabecalho, arqDados, arqSaida);
        }

        public void consultaProtocolo(string strUrl, string arqCabecalho, string arqDados, string arqSaida)
        {
            processa(new ConsultaProtocolo(), strUrl, arqCabecalho, arqDados, arqSaida);
        }

        public void statusServico(string strUrl, string arqCabecalho, string arqDados, string arqSaida)
        {
            processa(new StatusServico(), strUrl, arqCabecalho, arqDados, arqSaida);
        }

        public void dpecRecepcao(string strUrl, string arqCabecalho, string arqDados, string arqSaida)
        {
            processa(new DPECRecepcao(), strUrl, arqCabecalho, arqDados, arqSaida);
        }

        public void dpecConsulta(string strUrl, string arqCabecalho, string arqDados, string arqSaida)
        {
            processa(new DPECConsulta(), strUrl, arqCabecalho, arqDados, arqSaida);
        }

        public void EnvioCce(string strUrl, string arqCabecalho, string arqRecepcao, string arqSaida)
        {
            processa(new CceRecepcao(), strUrl, arqCabecalho, arqRecepcao, arqSaida);
        }


        /**
     * gera os dados de entrada do Status de Servico
    */
        public void geraDadosStatusServico(int ufIBGE, int ambiente, string nomeArquivo)
        {
            new StatusServico().geraDadosMensagem(ufIBGE, ambiente, nomeArquivo);
        }

        /**
     * servico de consulta de status de servico
    */
        public void statusServico(int ufIBGE, int ambiente, string arqConsulta, string arqSaida)
        {
            string url = Configuracao.instance().getStatusServicoURL();
            // Same "UF;version" header, with the version taken from the status-service setting.
            string cabecalho = "" + ufIBGE + ";" + Configuracao.instance().getStatusServicoVersao();

            statusServico(url, cabecalho, arqConsulta, arqSaida);
        }

        /**
     * monta o arquivo de envio de nota fiscal em lote
    */
        public void montaEnvioLote(string numeroLote, string arquivoNF, string arquivoLote)
        {
            new EnvioLote().montaEnvioLote(numeroLote, arquivoNF, arquivoLote);
        }

        /**
     * monta o arquivo de consulta de retorno de indicação de lote recebido
    */
        public void montaConsultaRetornoLote(string numeroRecibo, string nomeArquivo)
        {
            new RetornoLote().montaConsultaLote(numeroRecibo, nomeArquivo);
        }

        /// <summary>
        /// Throws when the validator returns any message, joining all of them with a semicolon and
        /// a tab; a null or empty result passes.
        /// </summary>
        public void validaXSD(string tipo, string nomeArquivo)
        {
            string[] msgs = new ValidaXSD().validaArquivo(tipo, nomeArquivo);
            if (msgs != null && msgs.Length > 0)
            {
                throw new Exception("Foram detectados erros na estrutura do XML: " + String.Join(";\t", msgs));
            }
        }

        /**
     * processa o envio completo
    */
        public void envioCompleto(String ufVersao, String numeroNF)
        {
            // ufVersao must be a decimal integer string; otherwise Int32.Parse throws
            // FormatException before anything is sent.
            new EnvioCompleto().envia(Int32.Parse(ufVersao), numeroNF);
        }

        public void downloadnfe(string strUrl, string arqCabecalho, string arqConsulta, string arqSaida)
        {
            processa(new nfeDownloadNfConsulta(), strUrl, arqCabecalho, arqConsulta, arqSaida);
        }

        // ----------------------------------------------------------------
        // Metodos auxiliares
        // ----------------------------------------------------------------		
        protected void processa(AbstractServicoNFe servico, string strUrl, string sNFeCabecMsg, string arqDados, string arqSaida)
        {
            // A null file name gives null request data instead of an exception.
            string sNFeDadosMsg = leArquivo(arqDados);
            TokenUtil.inicializaToken();
            // Maps the configured protocol name to the number the services use: 1 to 4 for the
            // four names below, and 0 for any other value. The services treat 0 as allowing TLS
            // 1.0, 1.1 and 1.2 together.
            int TmpProtSeg = 0;
            string StrProtSeg = Configuracao.instance().getProtocoloSeguranca();
            if (StrProtSeg.Equals("SSL (Secure Socket Layer) 3.0"))
            {
                TmpProtSeg = 1;
            }
            else if (StrProtSeg.Equals("TSL 1.0"))
            {
                TmpProtSeg = 2;
            }
            else if (StrProtSeg.Equals("TSL 1.1"))
            {
                TmpProtSeg = 3;
            }
            else if (StrProtSeg.Equals("TSL 1.2"))
            {
                TmpProtSeg = 4;
            }

            // The service may change TmpProtSeg through ref while it retries failed calls. If
            // every retry fails it throws, and then neither the configuration nor the output file
            // is written.
            string Result = servico.chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, false, ref TmpProtSeg);
            switch (TmpProtSeg)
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
            escreveArquivo(arqSaida, Result);
        }

        /// <summary>
        /// Returns the whole file as text, or null for a null name.
        /// </summary>
        protected string leArquivo(string nome)
        {
            if (nome == null)
            {
                return null;
            }

            using (TextReader reader = new StreamReader(nome))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Creates the file, or overwrites it, with the reply text.
        /// </summary>
        protected void escreveArquivo(string nome, string texto)
        {
            TextWriter writer = new StreamWriter(nome);
            writer.Write(texto);
            writer.Flush();
            writer.Close();
        }
    }

}
