/*
 * Drives each web-service command of Programa through servico. The request is written to
 * dados.xml, and the command runs with the URL, an optional UF;version header and the file names.
 * saida.xml is then loaded for assertions on the status codes the Sefaz fixture returns.
 * enviaEProcessa chains signing, envia and resultado, so later calls can consult, cancel, correct
 * or download a note the fixture has accepted. The fixture remembers what it accepted, as the
 * later consultations show, so tests use fresh keys from Dados.novaChave and distinct séries.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using Xunit;

namespace ConsoleApplication1.Tests
{
    /// <summary>Each web-service command run as a user runs it, against the SEFAZ stand-in.</summary>
    [Collection("Configuracao")]
    public class ServicosTests : IClassFixture<Sefaz>
    {
        /// <summary>
        /// The default NF-e namespace, written into every request root.
        /// </summary>
        const string NS = "xmlns=\"http://www.portalfiscal.inf.br/nfe\"";
        private readonly Sefaz sefaz;

        public ServicosTests(Sefaz sefaz)
        {
            this.sefaz = sefaz;
        }

        static string valor(XmlDocument doc, string tag, int i = 0)
        {
            // Returns the i-th element with that name in document order. Past the end, the list
            // returns null and the call fails with NullReferenceException.
            return doc.GetElementsByTagName(tag)[i].InnerText;
        }

        XmlDocument servico(Programa programa, string comando, string cabecalho, string dados, string url = null)
        {
            File.WriteAllText(programa.Arquivo("dados.xml"), dados);
            // Deleting the previous output first stops a saida.xml left by an earlier command of
            // the same Programa from passing the existence check.
            File.Delete(programa.Arquivo("saida.xml"));
            var argumentos = new List<string> { comando, url ?? sefaz.Url };
            // A null header leaves the argument out, as the DPEC commands take none.
            if (cabecalho != null)
                argumentos.Add(cabecalho);
            argumentos.AddRange(new[] { "dados.xml", "saida.xml" });
            string console = programa.Executa(argumentos.ToArray());
            // When no output was written, the console text becomes the failure message.
            Assert.True(File.Exists(programa.Arquivo("saida.xml")), console);
            var doc = new XmlDocument();
            doc.Load(programa.Arquivo("saida.xml"));
            return doc;
        }

        /// <summary>Signs a new NF-e, sends it in a lote and returns the reply of resultado.</summary>
        XmlDocument enviaEProcessa(Programa programa, string chave, bool alteraDepoisDeAssinar = false)
        {
            File.WriteAllText(programa.Arquivo("nfe.xml"), Dados.nfe(chave));
            programa.Executa("assina", "infNFe", "nfe.xml", "assinada.xml");
            // Whitespace is preserved so the note is sent exactly as signed. Changing nNF
            // afterwards leaves the Signature in place but no longer matching.
            var nfe = new XmlDocument { PreserveWhitespace = true };
            nfe.Load(programa.Arquivo("assinada.xml"));
            if (alteraDepoisDeAssinar)
                nfe.GetElementsByTagName("nNF")[0].InnerText = "13";
            // The lote reply must carry cStat 103 and an nRec. That nRec is then passed to
            // resultado to get the processing reply.
            XmlDocument ret = servico(programa, "envia", "31;4.00", "<enviNFe " + NS + " versao=\"4.00\"><idLote>1</idLote><indSinc>0</indSinc>" +
                nfe.DocumentElement.OuterXml + "</enviNFe>");
            Assert.Equal("103", valor(ret, "cStat"));
            return servico(programa, "resultado", "31;4.00", "<consReciNFe " + NS + " versao=\"4.00\"><tpAmb>2</tpAmb><nRec>" + valor(ret, "nRec") + "</nRec></consReciNFe>");
        }

        string consulta(Programa programa, string chave)
        {
            // Returns the first cStat of retConsSitNFe.
            XmlDocument ret = servico(programa, "consultanota", "31;4.00", "<consSitNFe " + NS + " versao=\"4.00\"><tpAmb>2</tpAmb><xServ>CONSULTAR</xServ><chNFe>" + chave + "</chNFe></consSitNFe>");
            Assert.Equal("retConsSitNFe", ret.DocumentElement.LocalName);
            return valor(ret, "cStat");
        }

        static string evento(string chave, string tpEvento, string detalhe)
        {
            // The event Id is ID, then the event type, the key and 01, matching nSeqEvento 1.
            // detalhe goes inside detEvento unchanged.
            return "<envEvento " + NS + " versao=\"1.00\"><idLote>1</idLote><evento versao=\"1.00\"><infEvento Id=\"ID" + tpEvento + chave + "01\">" +
                "<cOrgao>31</cOrgao><tpAmb>2</tpAmb><CNPJ>12345678000195</CNPJ><chNFe>" + chave + "</chNFe><dhEvento>2026-12-13T10:00:00-03:00</dhEvento>" +
                "<tpEvento>" + tpEvento + "</tpEvento><nSeqEvento>1</nSeqEvento><verEvento>1.00</verEvento><detEvento versao=\"1.00\">" + detalhe +
                "</detEvento></infEvento></evento></envEvento>";
        }

        /// <summary>Numbers 100 to 110 of the série; each test takes its own série, as the stand-in keeps every faixa for the run.</summary>
        static string inutilizacao(string serie)
        {
            // The série is inserted both into the Id and into serie, so two calls with the same
            // série build the same request. For 3.10, GravaOLogSoapNaPastaDaNFe replaces "4.00",
            // which in this text appears only in versao.
            return "<inutNFe " + NS + " versao=\"4.00\"><infInut Id=\"ID3126123456780001955500" + serie + "000000100000000110\"><tpAmb>2</tpAmb><xServ>INUTILIZAR</xServ>" +
                "<cUF>31</cUF><ano>26</ano><CNPJ>12345678000195</CNPJ><mod>55</mod><serie>" + serie + "</serie><nNFIni>100</nNFIni><nNFFin>110</nNFFin>" +
                "<xJust>Teste de inutilizacao de faixa</xJust></infInut></inutNFe>";
        }

        /// <summary>
        /// Reused by several tests; the fixture answers it with 107 for any client that sends it.
        /// </summary>
        const string ConsStatServ = "<consStatServ " + NS + " versao=\"4.00\"><tpAmb>2</tpAmb><cUF>31</cUF><xServ>STATUS</xServ></consStatServ>";

        [Fact]
        public void Status()
        {
            XmlDocument ret = servico(new Programa(), "status", "31;4.00", ConsStatServ);
            Assert.Equal("retConsStatServ", ret.DocumentElement.LocalName);
            // The reply echoes the requested cUF.
            Assert.Equal("107", valor(ret, "cStat"));
            Assert.Equal("31", valor(ret, "cUF"));
        }

        [Fact]
        public void EnviaResultadoConsultaECancela()
        {
            var programa = new Programa();
            string chave = Dados.novaChave();
            // The expected sequence is 104 then 100 in resultado's reply, 100 on consulta, 128
            // then 135 for the cancel event, and 101 on consulta afterwards.
            XmlDocument ret = enviaEProcessa(programa, chave);
            Assert.Equal("104", valor(ret, "cStat"));
            Assert.Equal(chave, valor(ret, "chNFe"));
            Assert.Equal("100", valor(ret, "cStat", 1));
            Assert.Equal("100", consulta(programa, chave));

            // The nProt read from resultado's reply is the protocol the cancel event refers to.
            ret = servico(programa, "cancela", "31;4.00", evento(chave, "110111", "<descEvento>Cancelamento</descEvento><nProt>" + valor(ret, "nProt") + "</nProt><xJust>Teste de cancelamento</xJust>"));
            Assert.Equal("retEnvEvento", ret.DocumentElement.LocalName);
            Assert.Equal("128", valor(ret, "cStat"));
            Assert.Equal("135", valor(ret, "cStat", 1));
            Assert.Equal("101", consulta(programa, chave));
        }

        [Fact]
        public void ResultadoRecusaNotaAlteradaDepoisDeAssinadaELoteDesconhecido()
        {
            var programa = new Programa();
            string chave = Dados.novaChave();
            // With nNF altered after signing, the note is refused with 297. consulta then returns
            // 217, the same code other tests get for keys that were never sent.
            XmlDocument ret = enviaEProcessa(programa, chave, true);
            Assert.Equal("297", valor(ret, "cStat", 1));
            Assert.Equal("217", consulta(programa, chave));

            // An nRec the fixture never issued gives 106.
            ret = servico(programa, "resultado", "31;4.00", "<consReciNFe " + NS + " versao=\"4.00\"><tpAmb>2</tpAmb><nRec>999</nRec></consReciNFe>");
            Assert.Equal("106", valor(ret, "cStat"));
        }

        [Fact]
        public void CancelaNoLayout200()
        {
            string chave = Dados.novaChave();
            // The older cancNFe request, under header 31;2.00 and for a key never sent, gets
            // retCancNFe with 217.
            XmlDocument ret = servico(new Programa(), "cancela", "31;2.00", "<cancNFe " + NS + " versao=\"2.00\"><infCanc Id=\"ID" + chave + "\"><tpAmb>2</tpAmb>" +
                "<xServ>CANCELAR</xServ><chNFe>" + chave + "</chNFe><nProt>1</nProt><xJust>Teste de cancelamento</xJust></infCanc></cancNFe>");
            Assert.Equal("retCancNFe", ret.DocumentElement.LocalName);
            Assert.Equal("217", valor(ret, "cStat"));
        }

        [Fact]
        public void CartaCorrecao()
        {
            var programa = new Programa();
            string chave = Dados.novaChave();
            enviaEProcessa(programa, chave);
            string correcao = "<descEvento>Carta de Correcao</descEvento><xCorrecao>Correcao do endereco do destinatario</xCorrecao>";
            XmlDocument ret = servico(programa, "cartacorrecao", "31;4.00", evento(chave, "110110", correcao));
            Assert.Equal("135", valor(ret, "cStat", 1));
            Assert.Equal("110110", valor(ret, "tpEvento"));

            // A key never sent, under header 31;3.10, gets 494 in the event's own cStat.
            ret = servico(programa, "cartacorrecao", "31;3.10", evento(Dados.novaChave(), "110110", correcao));
            Assert.Equal("494", valor(ret, "cStat", 1));
        }

        [Fact]
        public void DownloadNFe()
        {
            var programa = new Programa();
            string chave = Dados.novaChave(), outra = Dados.novaChave();
            enviaEProcessa(programa, chave);
            // Header 91;1.00 and two keys are sent, but only the first note was ever sent. The
            // reply carries 139, then 140 with that note's infNFe and a single protNFe, then the
            // second key as the third chNFe with 217 as the fourth cStat.
            XmlDocument ret = servico(programa, "downloadnfe", "91;1.00", "<downloadNFe " + NS + " versao=\"1.00\"><tpAmb>2</tpAmb><xServ>DOWNLOAD NFE</xServ>" +
                "<CNPJ>12345678000195</CNPJ><chNFe>" + chave + "</chNFe><chNFe>" + outra + "</chNFe></downloadNFe>");
            Assert.Equal("139", valor(ret, "cStat"));
            Assert.Equal("140", valor(ret, "cStat", 1));
            Assert.Equal("NFe" + chave, ((XmlElement)ret.GetElementsByTagName("infNFe")[0]).GetAttribute("Id"));
            Assert.Single(ret.GetElementsByTagName("protNFe"));
            Assert.Equal(outra, valor(ret, "chNFe", 2));
            Assert.Equal("217", valor(ret, "cStat", 3));
        }

        [Fact]
        public void InutilizaUmaFaixaSoUmaVez()
        {
            var programa = new Programa();
            string serie = "001";
            // The same range of the same série is sent twice: the first time gives 102 with a
            // protocol number, the second gives 563. GravaOLogSoapNaPastaDaNFe uses série 002, so
            // the two tests never share a range.
            XmlDocument ret = servico(programa, "inutiliza", "31;4.00", inutilizacao(serie));
            Assert.Equal("102", valor(ret, "cStat"));
            Assert.NotEmpty(valor(ret, "nProt"));
            ret = servico(programa, "inutiliza", "31;4.00", inutilizacao(serie));
            Assert.Equal("563", valor(ret, "cStat"));
        }

        [Fact]
        public void RecepcaoEConsultaDPEC()
        {
            var programa = new Programa();
            string chave = Dados.novaChave();
            // There is no header argument, since servico leaves it out for the DPEC commands.
            XmlDocument ret = servico(programa, "recepcaodpec", null, "<envDPEC " + NS + " versao=\"1.01\"><infDPEC Id=\"DPEC12345678000195\"><ideDec><cUF>31</cUF>" +
                "<tpAmb>2</tpAmb><verProc>1</verProc><CNPJ>12345678000195</CNPJ><IE>1</IE></ideDec><resNFe><chNFe>" + chave + "</chNFe><CNPJ>12345678000195</CNPJ>" +
                "<UF>MG</UF><vNF>10.00</vNF><vICMS>0</vICMS><vST>0</vST></resNFe></infDPEC></envDPEC>");
            Assert.Equal("124", valor(ret, "cStat"));
            // The registration number is kept, and consultadpec must return the same one. A key
            // never registered gives 127.
            string registro = valor(ret, "nRegDPEC");

            ret = servico(programa, "consultadpec", null, "<consDPEC " + NS + " versao=\"1.01\"><tpAmb>2</tpAmb><verAplic>1</verAplic><chNFe>" + chave + "</chNFe></consDPEC>");
            Assert.Equal("125", valor(ret, "cStat"));
            Assert.Equal(registro, valor(ret, "nRegDPEC"));
            ret = servico(programa, "consultadpec", null, "<consDPEC " + NS + " versao=\"1.01\"><tpAmb>2</tpAmb><verAplic>1</verAplic><chNFe>" + Dados.novaChave() + "</chNFe></consDPEC>");
            Assert.Equal("127", valor(ret, "cStat"));
        }

        /// <summary>
        /// Each client, called in this process as processa calls it, in the first step (0) and in the
        /// one that a saved "SSL (Secure Socket Layer) 3.0" and the retries start at (1), leaves SSL 3.0
        /// out of the process-wide protocols. The stand-in answers any client's consStatServ.
        /// </summary>
        [Fact]
        public void ClientesNaoHabilitamSsl3()
        {
            // Only the certificate subject is set in this process's configuration before the
            // clients are called directly.
            Ambiente.configuracaoNoProcesso("nomeCertificado=" + Ambiente.SujeitoA1 + "\n");
            // Each client is paired with headers of several UF codes and layout versions, and the
            // DPEC clients with none. All receive the same consStatServ.
            var chamadas = new List<(AbstractServicoNFe, string)> {
                (new StatusServico(), "31;4.00"), (new StatusServico(), "29;3.10"), (new StatusServico(), "41;4.00"), (new StatusServico(), "41;3.10"),
                (new EnvioLote(), "31;4.00"), (new EnvioLote(), "41;4.00"), (new EnvioLote(), "41;3.10"), (new RetornoLote(), "31;4.00"), (new RetornoLote(), "41;4.00"),
                (new ConsultaProtocolo(), "31;4.00"), (new ConsultaProtocolo(), "41;4.00"), (new ConsultaProtocolo(), "41;3.10"), (new CancelamentoNota(), "31;4.00"),
                (new InutilizacaoNumeros(), "31;4.00"), (new InutilizacaoNumeros(), "29;3.10"), (new InutilizacaoNumeros(), "41;4.00"), (new InutilizacaoNumeros(), "41;3.10"),
                (new CceRecepcao(), "31;4.00"), (new DPECRecepcao(), null), (new DPECConsulta(), null), (new nfeDownloadNfConsulta(), "91;1.00") };
            foreach (var (cliente, cabecalho) in chamadas)
            {
                // Steps 0 and 1 are passed as protocolo by ref, and each call must leave the value
                // unchanged.
                for (int passo = 0; passo < 2; passo++)
                {
                    int protocolo = passo;
                    Assert.Contains("<cStat>107</cStat>", cliente.chamaServico(sefaz.Url, cabecalho, ConsStatServ, false, ref protocolo));
                    Assert.Equal(passo, protocolo);
                    // After each call, the process-wide SecurityProtocol must not include Ssl3.
                    // The message names the client, header and step that enabled it.
                    Assert.False(ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Ssl3), cliente + " " + cabecalho + " passo " + passo);
                }
            }
        }

        [Fact]
        public void UsaOProxyDaConfiguracao()
        {
            // The fixture's URL without its last path segment serves as the proxy.
            string proxy = sefaz.Url.Substring(0, sefaz.Url.LastIndexOf('/'));
            var programa = new Programa(new Dictionary<string, string> { { "proxyURL", proxy }, { "proxyUsuario", "usuario" } });
            // The target host is under .invalid, a reserved name that does not resolve, so the 107
            // can only come through the configured proxy.
            XmlDocument ret = servico(programa, "status", "31;4.00", ConsStatServ, "http://sefaz.invalid/ws/NFeStatusServico4");
            Assert.Equal("107", valor(ret, "cStat"));
        }

        [Fact]
        public void ServidorForaDoArMostraOErroDepoisDasTentativas()
        {
            var programa = new Programa();
            File.WriteAllText(programa.Arquivo("dados.xml"), ConsStatServ);
            // The URL uses the port from Sefaz.portaLivre, where no reply is expected. After the
            // retries, the command prints Erro Fatal and writes no output file.
            string console = programa.Executa("status", "http://127.0.0.1:" + Sefaz.portaLivre() + "/ws", "31;4.00", "dados.xml", "saida.xml");
            Assert.Contains("Erro Fatal:", console);
            Assert.False(File.Exists(programa.Arquivo("saida.xml")));
        }

        [Fact]
        public void GravaOLogSoapNaPastaDaNFe()
        {
            string pasta = Ambiente.novaPasta();
            var programa = new Programa(new Dictionary<string, string> { { "pastaNFE", pasta } });
            // Série 002 keeps this test apart from InutilizaUmaFaixaSoUmaVez, and both the header
            // and versao are 3.10.
            XmlDocument ret = servico(programa, "inutiliza", "31;3.10", inutilizacao("002").Replace("4.00", "3.10"));
            Assert.Equal("102", valor(ret, "cStat"));
            // The log goes to the pastaNFE folder and holds the request's action, header and body,
            // followed by the response.
            string log = File.ReadAllText(Path.Combine(pasta, "soap_log.txt"));
            Assert.Contains("Requisição http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2/nfeInutilizacaoNF2", log);
            Assert.Contains("<nfeCabecMsg", log);
            Assert.Contains("<inutNFe", log);
            Assert.Contains("Resposta", log);
            Assert.Contains("<retInutNFe", log);
        }
    }
}
