// SefazSimulado: substituto dos web services da SEFAZ (NF-e, DPEC e download do Ambiente Nacional)
// e do serviço Bloco X de Santa Catarina, usado nos testes e em execuções locais.
// Uso: mono SefazSimulado.exe <porta>  -> escuta só em 127.0.0.1:<porta>; o estado fica em memória.
// HTTP/1.1 sobre TcpListener (keep-alive, chunked, 100-continue, URI absoluta de proxy) e SOAP 1.1/1.2.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace SefazSimulado
{
    // Erro causado pela requisição (vira SOAP Fault do tipo Sender/Client).
    class FalhaCliente : Exception
    {
        public FalhaCliente(string mensagem) : base(mensagem) { }
    }

    class Programa
    {
        const string SOAP11 = "http://schemas.xmlsoap.org/soap/envelope/";
        const string SOAP12 = "http://www.w3.org/2003/05/soap-envelope";
        static readonly Encoding utf8 = new UTF8Encoding(false);
        static readonly Servicos servicos = new Servicos();

        static int Main(string[] args)
        {
            int porta;
            if (args.Length < 1 || !int.TryParse(args[0], out porta))
            {
                Console.Error.WriteLine("uso: mono SefazSimulado.exe <porta>");
                return 2;
            }
            // Plain HTTP on the loopback address only, without TLS, whereas the real SEFAZ web
            // services are reached over HTTPS.
            TcpListener ouvinte = new TcpListener(IPAddress.Loopback, porta);
            try { ouvinte.Start(); }
            catch (SocketException ex) { Console.Error.WriteLine("SefazSimulado: porta " + porta + ": " + ex.Message); return 1; }
            Console.WriteLine("SefazSimulado escutando em http://127.0.0.1:" + porta + "/");
            Console.Out.Flush();
            while (true)
            {
                TcpClient cliente = ouvinte.AcceptTcpClient();
                Thread t = new Thread(() => atendeConexao(cliente));
                t.IsBackground = true;
                t.Start();
            }
        }

        // Atende as requisições de uma conexão até o cliente fechá-la.
        static void atendeConexao(TcpClient cliente)
        {
            try
            {
                using (cliente)
                using (NetworkStream rede = cliente.GetStream())
                {
                    cliente.NoDelay = true;
                    Stream entrada = new BufferedStream(rede);
                    while (true)
                    {
                        string linha = leLinha(entrada);
                        if (linha == null) return;
                        if (linha.Length == 0) continue; // CRLF sobrando entre requisições
                        string[] partes = linha.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        Dictionary<string, string> cabecalhos = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        while ((linha = leLinha(entrada)) != null && linha.Length > 0)
                        {
                            int p = linha.IndexOf(':');
                            if (p > 0) cabecalhos[linha.Substring(0, p).Trim()] = linha.Substring(p + 1).Trim();
                        }
                        if (linha == null) return;
                        if (partes.Length < 3)
                        {
                            responde(rede, 400, "Bad Request", "text/plain; charset=utf-8", utf8.GetBytes("Linha de requisição inválida\n"), false);
                            return;
                        }
                        // partes[1] pode ser um caminho ou uma URI absoluta (cliente usando proxy): tanto faz
                        string conexao = valor(cabecalhos, "Connection") ?? valor(cabecalhos, "Proxy-Connection") ?? "";
                        bool mantem = partes[2] == "HTTP/1.0"
                            ? conexao.Equals("keep-alive", StringComparison.OrdinalIgnoreCase)
                            : !conexao.Equals("close", StringComparison.OrdinalIgnoreCase);
                        if ("100-continue".Equals(valor(cabecalhos, "Expect"), StringComparison.OrdinalIgnoreCase))
                        {
                            byte[] continua = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                            rede.Write(continua, 0, continua.Length);
                        }
                        byte[] corpo = leCorpo(entrada, cabecalhos);
                        if (partes[0] == "POST")
                            trataRequisicao(rede, corpo, valor(cabecalhos, "Content-Type") ?? "", mantem);
                        else
                            responde(rede, 200, "OK", "text/plain; charset=utf-8", utf8.GetBytes("SefazSimulado\n"), mantem);
                        if (!mantem) return;
                    }
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (Exception ex) { Console.Error.WriteLine("SefazSimulado: " + ex); }
        }

        // Interpreta o envelope SOAP e responde 200 com o envelope ou 500 com um Fault.
        static void trataRequisicao(Stream saida, byte[] corpo, string tipoConteudo, bool mantem)
        {
            bool soap12 = tipoConteudo.IndexOf("soap+xml", StringComparison.OrdinalIgnoreCase) >= 0;
            string nome = "?";
            int status = 200;
            string envelope;
            try
            {
                XmlDocument doc = Servicos.novoDocumento();
                try { doc.Load(new MemoryStream(corpo)); }
                catch (XmlException ex) { throw new FalhaCliente("Requisição SOAP inválida: " + ex.Message); }
                XmlElement env = doc.DocumentElement;
                if (env.LocalName != "Envelope" || (env.NamespaceURI != SOAP11 && env.NamespaceURI != SOAP12))
                    throw new FalhaCliente("Requisição SOAP inválida: falta o Envelope");
                soap12 = env.NamespaceURI == SOAP12;
                XmlElement corpoSoap = Servicos.filho(env, "Body");
                XmlElement pedido = corpoSoap == null ? null : Servicos.filho(corpoSoap, null);
                if (pedido == null) throw new FalhaCliente("Requisição SOAP inválida: Body vazio");
                XmlElement interno = Servicos.filho(pedido, null);
                nome = interno != null && pedido.LocalName.Contains("DadosMsg") ? interno.LocalName : pedido.LocalName;

                // cabeçalho nfeCabecMsg/sceCabecMsg (layouts anteriores à 4.00): lê cUF e devolve o mesmo
                string cUFCabec = null, cabecResposta = "";
                XmlElement cabecalho = Servicos.filho(env, "Header");
                if (cabecalho != null)
                {
                    foreach (XmlNode h in cabecalho.ChildNodes)
                    {
                        if (h is XmlElement && h.LocalName.EndsWith("CabecMsg"))
                        {
                            cabecResposta += h.OuterXml;
                            XmlElement c = Servicos.filho((XmlElement)h, "cUF");
                            if (c != null) cUFCabec = c.InnerText.Trim();
                        }
                    }
                }
                // The reply is chosen from the body element and the header's cUF alone; the
                // request path in partes[1] is ignored, while the real SEFAZ services each answer
                // at their own URL.
                string resposta = servicos.trataMensagem(pedido, cUFCabec);
                string ns = soap12 ? SOAP12 : SOAP11;
                envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + ns
                    + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">"
                    + (cabecResposta.Length > 0 ? "<soap:Header>" + cabecResposta + "</soap:Header>" : "")
                    + "<soap:Body>" + resposta + "</soap:Body></soap:Envelope>";
            }
            catch (Exception ex)
            {
                status = 500;
                envelope = montaFault(soap12, ex is FalhaCliente, ex is FalhaCliente ? ex.Message : "Erro interno: " + ex.Message);
                if (!(ex is FalhaCliente)) Console.Error.WriteLine("SefazSimulado: " + ex);
            }
            Console.Error.WriteLine("SefazSimulado: " + nome + " (SOAP " + (soap12 ? "1.2" : "1.1") + ") -> " + status);
            responde(saida, status, status == 200 ? "OK" : "Internal Server Error",
                (soap12 ? "application/soap+xml" : "text/xml") + "; charset=utf-8", utf8.GetBytes(envelope), mantem);
        }

        static string montaFault(bool soap12, bool doCliente, string mensagem)
        {
            string texto = Servicos.escapa(mensagem);
            if (soap12)
                return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SOAP12 + "\"><soap:Body><soap:Fault>"
                    + "<soap:Code><soap:Value>" + (doCliente ? "soap:Sender" : "soap:Receiver") + "</soap:Value></soap:Code>"
                    + "<soap:Reason><soap:Text xml:lang=\"pt-BR\">" + texto + "</soap:Text></soap:Reason>"
                    + "</soap:Fault></soap:Body></soap:Envelope>";
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SOAP11 + "\"><soap:Body><soap:Fault>"
                + "<faultcode>" + (doCliente ? "soap:Client" : "soap:Server") + "</faultcode>"
                + "<faultstring>" + texto + "</faultstring></soap:Fault></soap:Body></soap:Envelope>";
        }

        static void responde(Stream saida, int status, string texto, string tipo, byte[] corpo, bool mantem)
        {
            byte[] cab = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " " + texto + "\r\nContent-Type: " + tipo
                + "\r\nContent-Length: " + corpo.Length + "\r\nConnection: " + (mantem ? "keep-alive" : "close")
                + "\r\nServer: SefazSimulado\r\n\r\n");
            byte[] tudo = new byte[cab.Length + corpo.Length];
            Buffer.BlockCopy(cab, 0, tudo, 0, cab.Length);
            Buffer.BlockCopy(corpo, 0, tudo, cab.Length, corpo.Length);
            saida.Write(tudo, 0, tudo.Length);
            saida.Flush();
        }

        static string valor(Dictionary<string, string> cabecalhos, string nome)
        {
            string v;
            return cabecalhos.TryGetValue(nome, out v) ? v : null;
        }

        // Lê uma linha terminada em LF (sem o CR); null no fim do fluxo.
        static string leLinha(Stream s)
        {
            MemoryStream linha = new MemoryStream();
            int b;
            while ((b = s.ReadByte()) != -1 && b != '\n')
                linha.WriteByte((byte)b);
            if (b == -1 && linha.Length == 0) return null;
            string texto = Encoding.GetEncoding("iso-8859-1").GetString(linha.ToArray());
            return texto.EndsWith("\r") ? texto.Substring(0, texto.Length - 1) : texto;
        }

        // Lê o corpo pelo Content-Length ou em pedaços (Transfer-Encoding: chunked).
        static byte[] leCorpo(Stream s, Dictionary<string, string> cabecalhos)
        {
            string te = valor(cabecalhos, "Transfer-Encoding") ?? "";
            if (te.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                MemoryStream corpo = new MemoryStream();
                while (true)
                {
                    string linha = leLinha(s);
                    if (linha == null) throw new EndOfStreamException();
                    int p = linha.IndexOf(';');
                    int tamanho = Convert.ToInt32((p >= 0 ? linha.Substring(0, p) : linha).Trim(), 16);
                    if (tamanho == 0) break;
                    byte[] pedaco = leExato(s, tamanho);
                    corpo.Write(pedaco, 0, pedaco.Length);
                    leLinha(s); // CRLF depois do pedaço
                }
                string trailer;
                while ((trailer = leLinha(s)) != null && trailer.Length > 0) { }
                return corpo.ToArray();
            }
            int n;
            return int.TryParse(valor(cabecalhos, "Content-Length"), out n) && n > 0 ? leExato(s, n) : new byte[0];
        }

        static byte[] leExato(Stream s, int n)
        {
            byte[] buf = new byte[n];
            int lidos = 0;
            while (lidos < n)
            {
                int r = s.Read(buf, lidos, n - lidos);
                if (r <= 0) throw new EndOfStreamException();
                lidos += r;
            }
            return buf;
        }
    }
}
