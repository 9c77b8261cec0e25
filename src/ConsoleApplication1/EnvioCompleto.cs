/*
 * Runs the full submission of one NF-e as a fixed sequence: sign the note file, validate it
 * against the XSD, check that the service is up, send the batch, then poll for its processing
 * result. All file names come from NomeArquivoNFEUtil for the given note and the configured batch
 * number, and each step reads files written by the step before, so the order matters. Every step
 * wraps its failure through trataExcecao, and envia records the stage reached, as an Etapa value,
 * in a status file before rethrowing. The batch receipt number is the only result handed directly
 * from one step to the next.
 */
namespace ConsoleApplication1
{
    using System;
    using System.Text.RegularExpressions;
    using System.IO;
    using System.Threading;

    class EnvioCompleto
    {

        /// <summary>
        /// Executa a sequência de chamadas necessárias para fazer 
        /// um envio com sucesso.
        /// </summary>
        /// <param name="ufIBGE"></param>
        /// <param name="numeroNF"></param>
        public void envia(int ufIBGE, string numeroNF)
        {
            // int.Parse throws FormatException if the configured environment type is not numeric;
            // this and the file-name lookups run before the try block, so no status file is
            // written for such failures.
            int ambiente = int.Parse(Configuracao.instance().getTipoAmbiente());

            string numeroLote = Configuracao.instance().getNumeroLote();

            string arquivoNF =
                NomeArquivoNFEUtil.instance().getNFE(numeroNF, numeroLote);

            string arquivoNFAssinado =
                NomeArquivoNFEUtil.instance().getNFEAssinada(numeroNF, numeroLote);

            string arquivoLote =
                NomeArquivoNFEUtil.instance().getNFELote(numeroNF, numeroLote);

            string arquivoRetornoLote =
                NomeArquivoNFEUtil.instance().getRetornoNFELote(numeroNF, numeroLote);

            string arquivoConsultaStatusServico =
                NomeArquivoNFEUtil.instance().getConsultaSituacaoServico(numeroNF, numeroLote);

            string arquivoRetornoStatusServico =
                NomeArquivoNFEUtil.instance().getRetornoSituacaoServico(numeroNF, numeroLote);

            string arquivoConsultaLote =
                NomeArquivoNFEUtil.instance().getConsultaNFELote(numeroNF, numeroLote);

            string arquivoRetornoConsultaLote =
                NomeArquivoNFEUtil.instance().getRetornoConsultaNFELote(numeroNF, numeroLote);

            // etapa is updated just before each step so the catch knows which stage threw; stages
            // after the failing one are never set.
            Etapa etapa = Etapa.ASSINATURA;
            try
            {
                etapa = Etapa.ASSINATURA;
                this.assina(arquivoNF, arquivoNFAssinado);

                etapa = Etapa.VALIDACAO;
                this.valida(arquivoNFAssinado);

                etapa = Etapa.STATUS_SERVICO;
                this.verificaServico(ufIBGE, ambiente,
                    arquivoConsultaStatusServico, arquivoRetornoStatusServico);

                etapa = Etapa.ENVIO_LOTE;
                string numeroRecibo = this.enviaLote(ufIBGE, ambiente, numeroLote,
                    arquivoNFAssinado, arquivoLote, arquivoRetornoLote);

                etapa = Etapa.RETORNO_LOTE;
                this.retornoLote(ufIBGE, ambiente, arquivoConsultaLote,
                    arquivoRetornoConsultaLote, numeroRecibo);

                // Reached only when every step returned, so the status file then starts with "0:
                // OK".
                this.salvaArquivoRetorno(Etapa.OK, "Nenhum erro encontrado.");
            }
            catch (Exception e)
            {
                // The status file is written first, then the bare throw rethrows the wrapped
                // exception with its stack intact. Example: a rejected batch writes "4:
                // ENVIO_LOTE" followed by "Falha na etapa de ENVIO LOTE: ...".
                this.salvaArquivoRetorno(etapa, e.Message);
                throw;
            }

        }

        /// <summary>
        /// Salva o arquivo com o status de execução do processo
        /// </summary>
        /// <param name="etapa"></param>
        /// <param name="msg"></param>
        private void salvaArquivoRetorno(Etapa etapa, string msg)
        {
            // A StreamWriter opened on a path replaces the existing file, so the status file
            // reflects only the latest call.
            TextWriter writer = new StreamWriter(NomeArquivoNFEUtil.instance().getStatusExecucaoPrograma());
            // First line is the numeric stage and its name, e.g. "3: STATUS_SERVICO"; second line
            // is the message.
            writer.WriteLine("{0}: {1}", (int)etapa, etapa);
            writer.WriteLine(msg);
            writer.Flush();
            writer.Close();
        }

        /// <summary>
        /// Verifica o retorno do sistema de processamento do lote da NF-e
        /// </summary>
        /// <param name="arquivoRetornoConsultaLote"></param>
        /// <param name="numeroRecibo"></param>
        private void retornoLote(int ufIBGE, int ambiente,
            string arquivoConsultaLote, string arquivoRetornoConsultaLote,
            string numeroRecibo)
        {
            try
            {
                // The query file for this receipt is built once and re-sent on each polling round.
                FachadaServicoNFe.instance().montaConsultaRetornoLote(numeroRecibo, arquivoConsultaLote);

                TipoRetorno tipoRetorno = null;
                // At most three rounds with a 15-second wait before each, so a pending batch adds
                // up to 45 seconds.
                int count = 3;
                while (tipoRetorno == null && count > 0)
                {
                    //delay de 15 segundos
                    Thread.Sleep(15000);

                    //faz a chamada do serviço para ver se o processamento do lote já foi feito
                    FachadaServicoNFe.instance().consultaEnvioLote(ufIBGE, ambiente, arquivoConsultaLote, arquivoRetornoConsultaLote);
                    tipoRetorno = TipoRetorno.fromXML(arquivoRetornoConsultaLote);
                    Console.WriteLine(
                        "Retorno da consulta de envio do lote: " + tipoRetorno);

                    count--;
                    //verifica se deu TIMEOUT_PROCESSAMENTO 105
                    if (tipoRetorno.numero == 105 && count > 0)
                    {
                        tipoRetorno = null;
                    }

                    //verifica se NÃO deu PROCESSAMENTO_FINALIZADO 104
                    if (tipoRetorno != null && tipoRetorno.numero != 104)
                    {
                        break;
                    }
                }

                // tipoRetorno holds the last answer here; anything but 104 raises its message,
                // which trataExcecao then prefixes.
                if (tipoRetorno.numero != 104)
                {
                    throw new Exception(tipoRetorno.mensagem);
                }

                Console.WriteLine("RETORNO PROCESSAMENTO: OK.");
            }
            catch (Exception e)
            {
                // Any failure in this method, including the 104 check, becomes "Falha na etapa de
                // RETORNO PROCESSAMENTO: ..." with the original as inner exception.
                this.trataExcecao("RETORNO PROCESSAMENTO", e);
            }
        }

        /// <summary>
        /// Envia o arquivo de lote para a SEFAZ
        /// </summary>
        /// <param name="numeroLote"></param>
        /// <param name="arquivoAssinado"></param>
        /// <param name="arquivoLote"></param>
        /// <param name="arquivoRetornoLote"></param>
        /// <returns></returns>
        private string enviaLote(int ufIBGE, int ambiente,
            string numeroLote, string arquivoAssinado, string arquivoLote, 
            string arquivoRetornoLote)
        {
            // The empty initial value is never returned: on failure trataExcecao throws, so the
            // return below runs only after a 103 answer.
            string numeroRecibo = "";

            try
            {
                // The batch file is built from the signed note before sending; the answer is then
                // read back from arquivoRetornoLote.
                FachadaServicoNFe.instance().montaEnvioLote(numeroLote,
                    arquivoAssinado, arquivoLote);

                FachadaServicoNFe.instance().enviaLote(ufIBGE, ambiente,
                    arquivoLote, arquivoRetornoLote);
                TipoRetorno tipoRetorno = TipoRetorno.fromXML(arquivoRetornoLote);
                Console.WriteLine(
                    "Retorno do envio do lote: " + tipoRetorno);
                Console.WriteLine("Número do recibo: " + tipoRetorno.numeroRecibo);
                // 103 - Lote recebido com sucesso
                if (tipoRetorno.numero != 103)
                {
                    throw new Exception(tipoRetorno.mensagem);
                }
                // This receipt is what retornoLote uses to query the processing result.
                numeroRecibo = tipoRetorno.numeroRecibo;

                Console.WriteLine("ENVIO LOTE: OK.");
            }
            catch (Exception e)
            {
                this.trataExcecao("ENVIO LOTE", e);
            }
            return numeroRecibo;

        }

        /// <summary>
        /// Testa o serviço e verifica se pode prosseguir
        /// </summary>
        /// <param name="arquivoConsultaStatusServico"></param>
        /// <param name="arquivoRetornoStatusServico"></param>
        private void verificaServico(int ufIBGE, int ambiente,
            string arquivoConsultaStatusServico,
            string arquivoRetornoStatusServico)
        {
            try
            {
                // The request file is generated first and then sent; the answer is read back from
                // arquivoRetornoStatusServico.
                FachadaServicoNFe.instance().geraDadosStatusServico(ufIBGE, ambiente, arquivoConsultaStatusServico);

                FachadaServicoNFe.instance().statusServico(ufIBGE, ambiente,
                    arquivoConsultaStatusServico, arquivoRetornoStatusServico);
                TipoRetorno tipoRetorno = TipoRetorno.fromXML(arquivoRetornoStatusServico);
                Console.WriteLine(
                    "Retorno do status do serviço: " + tipoRetorno);
                // 107 - Serviço em Operação, 
                // 113 - Em Contingência, 
                if (tipoRetorno.numero != 107 && tipoRetorno.numero != 113)
                {
                    // Any other code stops the run before a batch is built or sent, with the
                    // service message as the reason.
                    throw new Exception(tipoRetorno.mensagem);
                }

                Console.WriteLine("STATUS SERVICO: OK.");
            }
            catch (Exception e)
            {
                this.trataExcecao("STATUS SERVICO", e);
            }
        }

        /// <summary>
        /// Valida o arquivo da NF-e assinado
        /// </summary>
        /// <param name="arquivoAssinado"></param>
        /// <returns></returns>
        private void valida(string arquivoAssinado)
        {
            try
            {
                // Checks the signed file, not the original, under the schema key "NFe".
                FachadaServicoNFe.instance().validaXSD("NFe", arquivoAssinado);
            }
            catch (Exception e)
            {
                this.trataExcecao("VALIDACAO XSD", e);
            }
        }

        /// <summary>
        /// Assinatura do arquivo da NF-e
        /// </summary>
        /// <param name="arquivoNaoAssinado"></param>
        /// <param name="arquivoAssinado"></param>
        private void assina(string arquivoNaoAssinado, string arquivoAssinado)
        {
            try
            {
                // Signs the element named infNFe and writes the result to arquivoAssinado, the
                // file that valida and enviaLote then read.
                Assinatura.instance().assinaXML("infNFe", arquivoNaoAssinado, arquivoAssinado);
            }
            catch (Exception e)
            {
                this.trataExcecao("ASSINATURA", e);
            }
        }

        /// <summary>
        /// Encapsula a exceção da melhor maneira.
        /// </summary>
        /// <param name="etapa"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private void trataExcecao(string etapa, Exception e)
        {
            // Always throws, so no caller continues after it; the message gets the stage prefix,
            // e.g. "Falha na etapa de ASSINATURA: <message>", and the original is kept as
            // InnerException.
            throw new Exception("Falha na etapa de " + etapa + ": " + e.Message, e);
        }

        private string insereInfixo(string nomeArquivo, string infixo)
        {
            // Matches the last dot plus the word characters up to the end: "nota.xml" with infixo
            // "ass" becomes "nota.ass.xml", while a name without such an ending comes back
            // unchanged.
            Regex expr = new Regex(@"(?<sufixo>\.\w+$)");
            return expr.Replace(nomeArquivo, "." + infixo + "${sufixo}");
        }

        /// <summary>
        /// The numeric values (OK is 0, then 1 to 5 in step order) are what the first line of the
        /// status file carries.
        /// </summary>
        private enum Etapa
        {
            OK=0,
            ASSINATURA,
            VALIDACAO,
            STATUS_SERVICO,
            ENVIO_LOTE,
            RETORNO_LOTE
        }
    }
}
