/*
 * Sends a number-disabling request and chooses the web service client from the UF code in the
 * header. Code 29 with a version other than 4.00, and code 41, go to their own classes; every
 * other case uses a client picked by BuscaServico. The method sets the process-wide
 * ServicePointManager protocol from the numeric level and, on failure, calls itself again through
 * a fixed sequence of levels, reporting the final level to the caller through ref.
 */
using System;
using ConsoleApplication1;
using NameNfeInutilizacao;
using System.Net;

namespace ConsoleApplication1
{
    class InutilizacaoNumeros : AbstractServicoNFe
    {
        public override string chamaServico(string strUrl, string sNFeCabecMsg, string sNFeDadosMsg, bool pTest, ref int pProtocoloSeguranca)
        {
            // Tratamento para os estados que tem metodos diferentes para o inutilizar
            // sendo estes: BA, PR
            string cUF = sNFeCabecMsg.Substring(0, 2);
            // The header is "UF;version", and skipping index 2 drops the semicolon, so "29;4.00"
            // gives cUF "29" and versao "4.00".
            string versao = sNFeCabecMsg.Substring(3);

            // pProtocoloSeguranca is passed by ref so that retries done inside the delegated
            // classes still reach processa.
            if (cUF == "29" && versao != "4.00" )
            { // BA
                return new InutilizacaoNumerosBA().chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, pTest, ref pProtocoloSeguranca);
            }
            else if (cUF == "41")
            {// PR
                return new InutilizacaoNumerosPR().chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, pTest, ref pProtocoloSeguranca);
            }

            InfeInutilizacao wsInutilizacao = BuscaServico(cUF);
            prepara(strUrl, (System.Web.Services.Protocols.HttpWebClientProtocol)wsInutilizacao);

            System.Xml.XmlNode ret = null;

            System.Xml.XmlDocument dadosInutiliza = new System.Xml.XmlDocument();
            dadosInutiliza.LoadXml(sNFeDadosMsg);

            nfeCabecMsg soapHeader = new nfeCabecMsg();
            soapHeader.cUF = cUF;
            soapHeader.versaoDados = versao;
            // Version 4.00 is sent without this SOAP header and goes through nfeInutilizacaoNF
            // below; other versions carry the header and use nfeInutilizacaoNF2.
            if (!versao.Equals("4.00")) wsInutilizacao.nfeCabecMsgValue = soapHeader;

            // SecurityProtocol is static, so this choice applies to every later connection in the
            // process, not only this client.
            if(pProtocoloSeguranca == 0) {
                System.Net.ServicePointManager.SecurityProtocol =
                       SecurityProtocolType.Tls |
                       SecurityProtocolType.Tls11 | 
                       SecurityProtocolType.Tls12;
            }
            else 
            {
                switch (pProtocoloSeguranca)
                {
                    case 1:
                        System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; // SSL 3.0 não é mais usado
                        break;
                    case 2:
                        System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
                        break;
                    case 3:
                        System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11;
                        break;
                    case 4:
                        System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                        break;
                }
            }

            try
            {
                if (!versao.Equals("4.00")) ret = wsInutilizacao.nfeInutilizacaoNF2(dadosInutiliza);
                else ret = wsInutilizacao.nfeInutilizacaoNF(dadosInutiliza);
                return ret.OuterXml;
            }
            catch (Exception e)
            {
                // Retry sequence: the first failure resets the level to 0 (all TLS versions) and
                // retries with pTest true. Each later failure steps the level through 1, 2, 3 and
                // 4. A failure at 4 raises it to 5 and throws a new exception that keeps only the
                // message, so at most six calls are made.
                if (!pTest) pProtocoloSeguranca = 0;
                else pProtocoloSeguranca++;
                if (pProtocoloSeguranca > 4)
                    throw new Exception(e.Message);
                else
                    return chamaServico(strUrl, sNFeCabecMsg, sNFeDadosMsg, true, ref pProtocoloSeguranca);
            }
        }

        protected InfeInutilizacao BuscaServico(string StrUF)
        {
            // Scan mode "S" is checked first and overrides the UF; any UF not listed falls through
            // to the last client.
            if (Configuracao.instance().getModoScan() == "S")  return new NameNfeInutilizacaoScan.NfeInutilizacaoScan();
            else if (StrUF == "31") return new NameNfeInutilizacao.NfeInutilizacao2(); //MG
            else if (StrUF == "35") return new NameNfeInutilizacaoSP.NfeInutilizacao2SP(); //SP
            else if (StrUF == "52") return new NameNfeInutilizacaoGO.NfeInutilizacao2GO(); //GO
            else if (StrUF == "51") return new NameNfeInutilizacaoMT.NfeInutilizacao2MT(); //MT
            else if (StrUF == "23") return new NameNfeInutilizacaoCE.NfeInutilizacao2CE(); //CE
            else if (StrUF == "21" || StrUF == "15" || StrUF == "22") return new NameNfeInutilizacaoES.NfeInutilizacao2ES(); //MA,PA,PI
            else return new NameNfeInutilizacaoDF.NfeInutilizacao2DF();
        }

    }

}
