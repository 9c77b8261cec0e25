/*
 * Reads the operation name from the first command-line argument and hands the remaining arguments,
 * in order, to a method on one of several singleton services (Assinatura, FachadaServicoNFe,
 * RzEnvio, RzValida), or opens the configuration dialog. Each branch first checks that enough
 * arguments were given, and ten of the branches run Assinatura.instance().ValidaConfigA3() before
 * their service call. A missing operation, an unknown operation or a short argument list raises
 * GalvefenParamException, which prints its message followed by the usage text. Any other exception
 * prints the usage text followed by the full exception. Neither handler rethrows, so Main returns
 * normally after an error.
 */
using System;
using System.Windows.Forms;

namespace ConsoleApplication1
{
    class Program
    {
        /// <summary>
        /// args[0] selects the operation and args[1] onward are its operands; operands beyond the
        /// count a branch checks are ignored.
        /// </summary>
        static void Main(string[] args)
        {
            // Printed before any argument is checked, so the banner appears on every run,
            // including runs that end in the usage text.
            Console.WriteLine("GALVEFEN_Assinatura_NF-e v22.11ea (c)2018 GALVEFEN Informática");
            
            try
            {
                // With no arguments at all the run goes straight to the parameter-error handler:
                // message, blank line, usage.
                if (args.Length < 1)
                {
                    throw new GalvefenParamException("Operação não especificada");
                }
                // Operation names are compared with string.Equals, which is ordinal and
                // case-sensitive, so "Config" or "validaxsd" fall through to the unknown-operation
                // error.
                if ("config".Equals(args[0]))
                {
                    // ShowDialog is modal: the process stays here until the user closes the
                    // configuration window, and then Main ends.
                    Form f1 = new DialogoConfiguracao();
                    f1.ShowDialog();
                }
                else if ("assina".Equals(args[0]))
                {
                    // Length 4 means the operation name plus three operands, args[1] to args[3].
                    if (args.Length < 4)
                    {
                        throw new GalvefenParamException("Argumentos insuficientes");
                    }
                    // For assina the usage text names the three operands as tag, source file and
                    // destination file, and they are passed in that order.
                    Assinatura.instance().assinaXML(args[1], args[2], args[3]);
                }
                else if ("assinaecf".Equals(args[0]))
                {
                    if (args.Length < 4)
                    {
                        throw new GalvefenParamException("Argumentos insuficientes");
                    }
                    Assinatura.instance().assinaECF(args[1], args[2], args[3]);
                }
                else if ("envia".Equals(args[0]))
                {
                    // The send, RZ send, result, cancel, void-range, protocol, status,
                    // correction-letter and download branches each require five arguments, i.e.
                    // four operands passed straight through in order.
                    if (args.Length < 5)
                    {
                        throw new GalvefenParamException("Argumentos insuficientes");
                    }
                    // Runs before the service call, so if it throws the call is never made and the
                    // exception reaches one of the handlers below.
                    Assinatura.instance().ValidaConfigA3();
                    FachadaServicoNFe.instance().enviaLote(args[1], args[2], args[3], args[4]);
                }
                else if ("enviarz".Equals(args[0]))
                {
                    if (args.Length < 5)
                    {
                        throw new GalvefenParamException("Argumentos insuficientes");
                    }
                    Assinatura.instance().ValidaConfigA3();
                    // Same argument checks as envia, but the call goes to the RzEnvio singleton
                    // rather than FachadaServicoNFe.
                    RzEnvio.instance().enviaRz(args[1], args[2], args[3], args[4]);
                }
                else if ("resultado".Equals(args[0]))
                {
                    if (args.Length < 5)
                    {
                        throw new GalvefenParamException("Argumentos insuficientes");
                    }
                    Assinatura.instance().ValidaConfigA3();
                    FachadaServicoNFe.instance().consultaEnvioLote(args[1], args[2], args[3], args[4]);
                }
                else if ("cancela".Equals(args[0]))
                {
                    if (args.Length < 5)
                    {
                        throw new GalvefenParamException("Argumentos insuficientes");
                    }
                    Assinatura.instance().ValidaConfigA3();
                    FachadaServicoNFe.instance().cancelaNota(args[1], args[2], args[3], args[4]);
                }
                else if ("inutiliza".Equals(args[0]))
                {
                    if (args.Length < 5)
                    {
                        throw new GalvefenParamException("Argumentos insuficientes");
                    }
                    Assinatura.instance().ValidaConfigA3();
                    FachadaServicoNFe.instance().inutilizaNumeros(args[1], args[2], args[3], args[4]);
                }
                else if ("consultanota".Equals(args[0]))
                {
                    if (args.Length < 5)
                    {
                        throw new GalvefenParamException("Argumentos insuficientes");
                    }
                    Assinatura.instance().ValidaConfigA3();
                    FachadaServicoNFe.instance().consultaProtocolo(args[1], args[2], args[3], args[4]);
                }
                else if ("status".Equals(args[0]))
                {
                    if (args.Length < 5)
                    {
                        throw new GalvefenParamException("Argumentos insuficientes");
                    }
                    Assinatura.instance().ValidaConfigA3();
                    FachadaServicoNFe.instance().statusServico(args[1], args[2], args[3], args[4]);
                }
                else if ("recepcaodpec".Equals(args[0]))
                {
                    if (args.Length < 4)
                    {
                        throw new GalvefenParamException("Argumentos insuficientes");
                    }
                    // DPEC reception needs only two operands; the service's second parameter
                    // receives null, and args[2] and args[3] shift to its third and fourth
                    // positions. No ValidaConfigA3 check precedes it.
                    FachadaServicoNFe.instance().dpecRecepcao(args[1], null, args[2], args[3]);
                }
                else if ("consultadpec".Equals(args[0]))
                {
                    if (args.Length < 4)
                    {
                        throw new GalvefenParamException("Argumentos insuficientes");
                    }
                    // Same argument shape as recepcaodpec, also without the ValidaConfigA3 check.
                    FachadaServicoNFe.instance().dpecConsulta(args[1], null, args[2], args[3]);
                }
                else if ("validaXSD".Equals(args[0]))
                {
                    if (args.Length < 3)
                    {
                        throw new GalvefenParamException("Argumentos insuficientes");
                    }
                    // Two operands: the type and the XML file, as in the usage text.
                    FachadaServicoNFe.instance().validaXSD(args[1], args[2]);
                }
                else if ("validarz".Equals(args[0]))
                {
                    if (args.Length < 5)
                    {
                        throw new GalvefenParamException("Argumentos insuficientes");
                    }
                    // RzValida.validaRz takes these as URL, header file, request file and output
                    // file; no ValidaConfigA3 check is made here.
                    RzValida.instance().validaRz(args[1], args[2], args[3], args[4]);
                }
                else if ("enviocompleto".Equals(args[0]))
                {
                    if (args.Length < 3)
                    {
                        throw new GalvefenParamException("Argumentos insuficientes");
                    }
                    Assinatura.instance().ValidaConfigA3();
                    // Two operands, which the usage text describes as the state's IBGE code and
                    // the note number.
                    FachadaServicoNFe.instance().envioCompleto(args[1], args[2]);
                }
                else if ("cartacorrecao".Equals(args[0]))
                {
                    if (args.Length < 5)
                    {
                        throw new GalvefenParamException("Argumentos insuficientes");
                    }
                    Assinatura.instance().ValidaConfigA3();
                    FachadaServicoNFe.instance().EnvioCce(args[1], args[2], args[3], args[4]);
                }
                else if ("downloadnfe".Equals(args[0]))
                {
                    if (args.Length < 5)
                    {
                        throw new GalvefenParamException("Argumentos insuficientes");
                    }
                    Assinatura.instance().ValidaConfigA3();
                    FachadaServicoNFe.instance().downloadnfe(args[1], args[2], args[3], args[4]);
                }  
                else
                {
                    // The message includes the unrecognised name so the user sees what was typed.
                    throw new GalvefenParamException("Operação desconhecida: " + args[0]);
                }
            } catch ( GalvefenParamException e ) {
                // Parameter errors show the message first and then the usage text.
                Console.WriteLine(e.Message);
                Console.WriteLine();
                exibeInstrucoes();
            } catch ( Exception e) {
                // Other failures show the usage text first, then "Erro Fatal:" and the exception's
                // ToString, which includes type, message and stack trace.
                exibeInstrucoes();
                Console.WriteLine();
                Console.WriteLine("Erro Fatal:");
                Console.WriteLine(e);
            }

        }

        /// <summary>
        /// Escreve no console as instruções de uso.
        /// </summary>
        private static void exibeInstrucoes()
        {
            // Main has already printed its own banner line, so usage output starts with a second
            // header line.
            Console.WriteLine("GALVEFEN_Assinatura_NF-e v3.0 (c)2010 GALVEFEN Informática");
            Console.WriteLine("Modo de usar:");
            Console.WriteLine();
            Console.WriteLine("     GALVEFEN_Assinatura_NF-e config");
            Console.WriteLine("          Configura o programa");
            Console.WriteLine();
            Console.WriteLine("     GALVEFEN_Assinatura_NF-e assina <tag> <origem.xml> <destino.xml>");
            Console.WriteLine("          Assina uma NF-e");
            Console.WriteLine("          tag: infNFe se for envio de notas, infCanc se for cancelamento, infInut se for inutilização");
            Console.WriteLine();
            Console.WriteLine("     GALVEFEN_Assinatura_NF-e envia <cabecalho.xml> <dados.xml> <saida.xml>");
            Console.WriteLine("          Envia o arquivo de lote da NF-e");
            Console.WriteLine();
            Console.WriteLine("     GALVEFEN_Assinatura_NF-e resultado <cabecalho.xml> <dados.xml> <saida.xml>");
            Console.WriteLine("          Consulta o resultado do processamento do lote da NF-e");
            Console.WriteLine();
            Console.WriteLine("     GALVEFEN_Assinatura_NF-e cancela <cabecalho.xml> <dados.xml> <saida.xml>");
            Console.WriteLine("          Cancela uma NF-e");
            Console.WriteLine();
            Console.WriteLine("     GALVEFEN_Assinatura_NF-e inutiliza <cabecalho.xml> <dados.xml> <saida.xml>");
            Console.WriteLine("          Inutiliza uma faixa de números de nota");
            Console.WriteLine();
            Console.WriteLine("     GALVEFEN_Assinatura_NF-e consultanota <cabecalho.xml> <dados.xml> <saida.xml>");
            Console.WriteLine("          Consulta protocolo da nota");
            Console.WriteLine();
            Console.WriteLine("     GALVEFEN_Assinatura_NF-e status <cabecalho.xml> <dados.xml> <saida.xml>");
            Console.WriteLine("          Consulta status do serviço");
            Console.WriteLine();
            Console.WriteLine("     GALVEFEN_Assinatura_NF-e recepcaodpec <dados.xml> <saida.xml>");
            Console.WriteLine("          Recepção contingência DPEC");
            Console.WriteLine();
            Console.WriteLine("     GALVEFEN_Assinatura_NF-e consultadpec <dados.xml> <saida.xml>");
            Console.WriteLine("          Consulta contingência DPEC");
            Console.WriteLine();
            Console.WriteLine("     GALVEFEN_Assinatura_NF-e validaXSD <tipo> <dados.xml>");
            Console.WriteLine("          Valida o XML contra os XSD's da receita");
            Console.WriteLine();
            Console.WriteLine("     GALVEFEN_Assinatura_NF-e enviocompleto <ufIBGE> <numeroNF>");
            Console.WriteLine("          Assina, valida, verifica status do serviço, envia e consulta retorno.");
        }
    }

    /// <summary>
    /// Signals bad command-line input; Main catches it separately so these errors get a short
    /// message plus usage instead of the fatal-error dump.
    /// </summary>
    class GalvefenParamException : Exception
    {
        public GalvefenParamException(string erro) : base(erro)
        {
        }
    }
}
