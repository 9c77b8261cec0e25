/*
 * Runs Programa's command-line operations and checks their console text and output files. The
 * cases cover usage messages, XSD validation read from the ini's folder and file keys, signing of
 * each infNFe or of a whole Redução Z, and refusals for a missing Id or an unknown certificate.
 * Two tests also call ValidaXSD and Assinatura directly in this process.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;

namespace ConsoleApplication1.Tests
{
    /// <summary>
    /// Sharing the Configuracao collection with the dialog and service tests makes xUnit run them
    /// one at a time, since they all change the same process-wide configuration.
    /// </summary>
    [Collection("Configuracao")]
    public class ProgramaTests
    {
        [Fact]
        public void SemOperacaoOuOperacaoDesconhecidaMostraOModoDeUsar()
        {
            var programa = new Programa();
            string saida = programa.Executa();
            Assert.Contains("Operação não especificada", saida);
            Assert.Contains("Modo de usar:", saida);
            saida = programa.Executa("xyz");
            Assert.Contains("Operação desconhecida: xyz", saida);
        }

        [Fact]
        public void ValidaXSDLeAsPastasDoIni()
        {
            var programa = new Programa(new Dictionary<string, string> { { "pastaXSD", Dados.pastaXsd() }, { "arquivosXSD.NFe", "nfe.xsd" } });
            File.WriteAllText(programa.Arquivo("ok.xml"), Dados.nfe(Dados.novaChave()));
            File.WriteAllText(programa.Arquivo("erro.xml"), Dados.nfe(Dados.novaChave(), "doze"));
            string saida = programa.Executa("validaXSD", "NFe", "ok.xml");
            Assert.Contains("Carregando XSD:", saida);
            Assert.DoesNotContain("Erro Fatal", saida);
            saida = programa.Executa("validaXSD", "NFe", "erro.xml");
            Assert.Contains("Foram detectados erros na estrutura do XML", saida);
            Assert.Contains("nNF", saida);

            // the same ValidaXSD again, in this process: the errors of the first file are not kept
            Ambiente.configuracaoNoProcesso("pastaXSD=" + Dados.pastaXsd() + "\narquivosXSD.NFe=nfe.xsd\n");
            // The failing file is validated first and the valid one second, with the same
            // instance, so errors from the first call must not carry over into the second result.
            var valida = new ValidaXSD();
            Assert.NotEmpty(valida.validaArquivo("NFe", programa.Arquivo("erro.xml")));
            Assert.Empty(valida.validaArquivo("NFe", programa.Arquivo("ok.xml")));
        }

        [Fact]
        public void AssinaCadaInfNFeEAssinaEcfODocumentoInteiro()
        {
            var programa = new Programa();
            string c1 = Dados.novaChave(), c2 = Dados.novaChave();
            // Two notes with different keys sit in one document, to show that every infNFe gets
            // its own signature.
            File.WriteAllText(programa.Arquivo("lote.xml"), "<lote>" + Dados.nfe(c1) + Dados.nfe(c2) + "</lote>");

            programa.Executa("assina", "infNFe", "lote.xml", "assinado.xml");
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(programa.Arquivo("assinado.xml"));
            Assert.Equal(2, Ambiente.assinaturasValidas(doc));
            foreach (XmlElement inf in doc.GetElementsByTagName("infNFe"))
            {
                // Each Signature is inserted right after its infNFe and references it by "#" plus
                // its Id.
                var assinatura = (XmlElement)inf.NextSibling;
                Assert.Equal("Signature", assinatura.LocalName);
                Assert.Equal("#" + inf.GetAttribute("Id"), assinatura.GetElementsByTagName("Reference", SignedXml.XmlDsigNamespaceUrl)[0].Attributes["URI"].Value);
            }

            File.WriteAllText(programa.Arquivo("rz.xml"), Dados.ReducaoZ);
            programa.Executa("assinaecf", "Mensagem", "rz.xml", "ecf.xml");
            doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(programa.Arquivo("ecf.xml"));
            Assert.Equal(1, Ambiente.assinaturasValidas(doc));
            // assinaecf signs the whole document, so its Reference has an empty URI.
            Assert.Equal("", ((XmlElement)doc.GetElementsByTagName("Reference", SignedXml.XmlDsigNamespaceUrl)[0]).GetAttribute("URI"));
            // Any change to signed content after signing must make the check inside
            // assinaturasValidas fail as an xUnit true-assertion.
            doc.GetElementsByTagName("VendaBrutaDiaria")[0].InnerText = "9999.00";
            Assert.Throws<Xunit.Sdk.TrueException>(() => Ambiente.assinaturasValidas(doc));
        }

        /// <summary>The overload that signs a document in memory, as the A3 password check of config does.</summary>
        [Fact]
        public void AssinaXMLEmMemoriaDevolveODocumentoAssinado()
        {
            Ambiente.configuracaoNoProcesso();
            var doc = new XmlDocument();
            doc.LoadXml(Dados.nfe(Dados.novaChave()));
            // The same XmlDocument instance comes back, signed in place.
            Assert.Same(doc, Assinatura.instance().assinaXML(doc, "infNFe", Ambiente.SujeitoA1, "", 1, ""));
            Assert.Equal(1, Ambiente.assinaturasValidas(doc));
            Assert.Equal("Signature", doc.GetElementsByTagName("infNFe")[0].NextSibling.LocalName);
        }

        [Fact]
        public void AssinaRecusaTagSemIdECertificadoDesconhecido()
        {
            var programa = new Programa();
            // Without an Id on infNFe, signing stops with a message and writes no output file.
            File.WriteAllText(programa.Arquivo("semid.xml"), "<NFe><infNFe><nNF>1</nNF></infNFe></NFe>");
            Assert.Contains("Não foi encontrado o atributo 'Id' da tag infNFe", programa.Executa("assina", "infNFe", "semid.xml", "saida.xml"));
            Assert.False(File.Exists(programa.Arquivo("saida.xml")));

            // This subject matches no certificate in the store.
            programa = new Programa(new Dictionary<string, string> { { "nomeCertificado", "CN=Desconhecido" } });
            File.WriteAllText(programa.Arquivo("nfe.xml"), Dados.nfe(Dados.novaChave()));
            Assert.Contains("Certificado Digital não encontrado", programa.Executa("assina", "infNFe", "nfe.xml", "saida.xml"));
        }
    }
}
