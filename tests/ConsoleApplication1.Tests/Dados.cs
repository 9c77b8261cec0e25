/*
 * Supplies the test inputs: an XSD text, a Redução Z text, fresh access keys, minimal NF-e
 * documents built around those keys, and a folder holding the XSD. Tests combine them. For
 * example, nfe(novaChave()) is validated against the folder from pastaXsd(), with nfe.xsd given as
 * the file name.
 */
using System;
using System.IO;

namespace ConsoleApplication1.Tests
{
    /// <summary>Input files of the tests: a small NF-e and an XSD that accepts it signed.</summary>
    static class Dados
    {
        /// <summary>
        /// cUF and nNF are typed xs:int, so an nNF such as "treze" fails validation. The optional
        /// xs:any in the XML-DSig namespace is skipped unchecked, which lets a Signature follow
        /// infNFe once the document is signed.
        /// </summary>
        public const string Xsd = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<xs:schema xmlns:xs=""http://www.w3.org/2001/XMLSchema"" targetNamespace=""http://www.portalfiscal.inf.br/nfe"" xmlns=""http://www.portalfiscal.inf.br/nfe"" elementFormDefault=""qualified"">
  <xs:element name=""NFe""><xs:complexType><xs:sequence>
    <xs:element name=""infNFe""><xs:complexType><xs:sequence>
      <xs:element name=""ide""><xs:complexType><xs:sequence>
        <xs:element name=""cUF"" type=""xs:int""/><xs:element name=""nNF"" type=""xs:int""/>
      </xs:sequence></xs:complexType></xs:element>
    </xs:sequence><xs:attribute name=""Id"" type=""xs:ID""/><xs:attribute name=""versao"" type=""xs:string""/></xs:complexType></xs:element>
    <xs:any namespace=""http://www.w3.org/2000/09/xmldsig#"" processContents=""skip"" minOccurs=""0""/>
  </xs:sequence></xs:complexType></xs:element>
</xs:schema>";

        /// <summary>A Redução Z document of the Bloco X, signed by assinaecf on its Mensagem tag.</summary>
        public const string ReducaoZ = "<ReducaoZ Versao=\"1.0\"><Mensagem><Estabelecimento><Ie>123456789</Ie></Estabelecimento>" +
            "<Ecf><NumeroFabricacao>BE0123456789</NumeroFabricacao><DadosReducaoZ><DataReferencia>2026-12-12</DataReferencia>" +
            "<VendaBrutaDiaria>1500.00</VendaBrutaDiaria></DadosReducaoZ></Ecf></Mensagem></ReducaoZ>";

        private static readonly Random aleatorio = new Random();

        /// <summary>A new 44-digit access key of MG (31).</summary>
        public static string novaChave()
        {
            // Random is not thread-safe, so calls from tests running in parallel are serialized on
            // it. The parts always add up to 44 digits: 2+4+14+2+3, then 9 from the first Next
            // (100000000 to 999999998), then 1, then 8 from the second Next (10000000 to
            // 99999998), then 1.
            lock (aleatorio)
                return "31" + "2612" + "12345678000195" + "55" + "001" + aleatorio.Next(100000000, 999999999) + "1" + aleatorio.Next(10000000, 99999999) + "0";
        }

        public static string nfe(string chave, string nNF = "12")
        {
            // The Id is "NFe" followed by the key, and that is the attribute the signing commands
            // look for. nNF is inserted without escaping.
            return "<NFe xmlns=\"http://www.portalfiscal.inf.br/nfe\"><infNFe Id=\"NFe" + chave + "\" versao=\"4.00\">" +
                "<ide><cUF>31</cUF><nNF>" + nNF + "</nNF></ide></infNFe></NFe>";
        }

        public static string pastaXsd()
        {
            string pasta = Ambiente.novaPasta();
            // The file name nfe.xsd is the one tests pass as arquivosXSD.NFe. A new folder on each
            // call keeps tests from sharing schema files.
            File.WriteAllText(Path.Combine(pasta, "nfe.xsd"), Xsd);
            return pasta;
        }
    }
}
