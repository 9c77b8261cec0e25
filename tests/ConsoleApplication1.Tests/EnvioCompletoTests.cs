/*
 * Runs the full NF-e send command and the Redução Z commands through Programa against the Sefaz
 * fixture. It then checks the files they leave: the status file retorno_a3.txt, the intermediate
 * XML files named after the note number, and the replies. One fixture instance serves every test
 * of the class.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Xunit;

namespace ConsoleApplication1.Tests
{
    /// <summary>enviocompleto and the Bloco X commands, against the SEFAZ stand-in.</summary>
    public class EnvioCompletoTests : IClassFixture<Sefaz>
    {
        private readonly Sefaz sefaz;

        public EnvioCompletoTests(Sefaz sefaz)
        {
            this.sefaz = sefaz;
        }

        Programa programaEnvio(string pastaNFE)
        {
            // Points status, sending and result at the fixture. Each Programa gets a new XSD
            // folder, so the NF-e from Dados validates under the schema name NFe.
            return new Programa(new Dictionary<string, string> {
                { "pastaNFE", pastaNFE }, { "pastaXSD", Dados.pastaXsd() }, { "arquivosXSD.NFe", "nfe.xsd" },
                { "StatusURL", sefaz.Url }, { "EnviaURL", sefaz.Url }, { "ResultadoURL", sefaz.Url },
                { "StatusVersaoXML", "4.00" }, { "EnviaVersaoXML", "4.00" }, { "ResultadoVersaoXML", "4.00" } });
        }

        [Fact]
        public void EnvioCompletoAssinaValidaEnviaELeORetorno()
        {
            string pasta = Ambiente.novaPasta();
            // The input file name carries the same number, 12, that is passed after the UF code,
            // and every file the command writes uses that suffix.
            File.WriteAllText(Path.Combine(pasta, "XML_NFE12.xml"), Dados.nfe(Dados.novaChave()));
            string console = programaEnvio(pasta).Executa("enviocompleto", "31", "12");

            Assert.Equal(new[] { "0: OK", "Nenhum erro encontrado." }, File.ReadAllLines(Path.Combine(pasta, "retorno_a3.txt")));
            // The console output is attached to the failure message, so a missing file shows what
            // the command printed.
            foreach (string arquivo in new[] { "NFE_ASSINADA12.xml", "XML_LOTE12.xml", "ConsSitWs12.xml", "RetSitWs12.xml", "RetEnvio12.xml", "ConsLote12.xml", "soap_log.txt" })
                Assert.True(File.Exists(Path.Combine(pasta, arquivo)), arquivo + "\n" + console);
            var retorno = new XmlDocument();
            retorno.Load(Path.Combine(pasta, "RetStatus12.xml"));
            // Index 1 takes the second cStat element of the reply, in document order.
            Assert.Equal("100", retorno.GetElementsByTagName("cStat")[1].InnerText);
        }

        [Fact]
        public void EnvioCompletoParaNaValidacaoComAMensagemDoXsd()
        {
            string pasta = Ambiente.novaPasta();
            // The non-numeric nNF breaks the XSD's xs:int type, so the command must stop at
            // validation. The expected result is status 2, the XSD message naming nNF, and no lote
            // file written.
            File.WriteAllText(Path.Combine(pasta, "XML_NFE13.xml"), Dados.nfe(Dados.novaChave(), "treze"));
            programaEnvio(pasta).Executa("enviocompleto", "31", "13");

            string[] retorno = File.ReadAllLines(Path.Combine(pasta, "retorno_a3.txt"));
            Assert.Equal("2: VALIDACAO", retorno[0]);
            Assert.Contains("Foram detectados erros na estrutura do XML", retorno[1]);
            Assert.Contains("nNF", retorno[1]);
            Assert.False(File.Exists(Path.Combine(pasta, "XML_LOTE13.xml")));
        }

        [Fact]
        public void ValidaEEnviaAReducaoZAssinada()
        {
            var programa = new Programa();
            File.WriteAllText(programa.Arquivo("rz.xml"), Dados.ReducaoZ);
            programa.Executa("assinaecf", "Mensagem", "rz.xml", "rz-assinada.xml");
            // A signed value is changed after signing, so validarz must report the signature as
            // invalid.
            File.WriteAllText(programa.Arquivo("rz-alterada.xml"), File.ReadAllText(programa.Arquivo("rz-assinada.xml")).Replace("1500.00", "15.00"));

            // The arguments are the URL, an empty header, the input file and the output file.
            programa.Executa("validarz", sefaz.Url, "", "rz-assinada.xml", "valida.xml");
            Assert.Contains("<situacao>valido</situacao>", File.ReadAllText(programa.Arquivo("valida.xml")));
            programa.Executa("validarz", sefaz.Url, "", "rz-alterada.xml", "alterada.xml");
            Assert.Contains("<situacao>rejeitado</situacao><mensagem>Assinatura inválida</mensagem>", File.ReadAllText(programa.Arquivo("alterada.xml")));

            programa.Executa("enviarz", sefaz.Url, "", "rz-assinada.xml", "envio.xml");
            var envio = new XmlDocument();
            envio.Load(programa.Arquivo("envio.xml"));
            Assert.Equal("recebido", envio.GetElementsByTagName("situacao")[0].InnerText);
            Assert.NotEmpty(envio.GetElementsByTagName("recibo")[0].InnerText);
        }
    }
}
