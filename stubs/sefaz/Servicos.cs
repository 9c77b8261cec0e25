// Mensagens da NF-e (lidas pelo nome local, valem para 2.00/3.10/4.00) e do Bloco X de SC.
// O estado (lotes, notas autorizadas, inutilizações, DPEC) fica em memória durante a execução.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace SefazSimulado
{
    class Servicos
    {
        const string NS = "http://www.portalfiscal.inf.br/nfe";
        const string VER_APLIC = "SefazSimulado";

        static readonly Dictionary<int, string> motivos = new Dictionary<int, string>
        {
            { 100, "Autorizado o uso da NF-e" }, { 101, "Cancelamento de NF-e homologado" },
            { 102, "Inutilização de número homologado" }, { 103, "Lote recebido com sucesso" },
            { 104, "Lote processado" }, { 106, "Lote não localizado" }, { 107, "Serviço em Operação" },
            { 124, "DPEC recebido pelo Sistema de Contingência Eletrônica" }, { 125, "DPEC localizado" },
            { 127, "Inexiste DPEC para a chave de acesso informada" }, { 128, "Lote de evento processado" },
            { 135, "Evento registrado e vinculado a NF-e" }, { 139, "Pedido de Download processado" },
            { 140, "Download disponibilizado" }, { 217, "Rejeição: NF-e não consta na base de dados da SEFAZ" },
            { 297, "Rejeição: Assinatura difere do calculado" }, { 494, "Rejeição: Chave de Acesso inexistente" },
            { 563, "Rejeição: Já existe pedido de Inutilização com a mesma faixa de inutilização" },
        };

        class Nota { public string nfe, protNFe, versao, cUF; public bool cancelada; public List<string> cces = new List<string>(); }
        // protocolos: preenchido na primeira consulta do recibo
        class Lote { public List<string> nfes = new List<string>(), protocolos; public string cUF; }
        class Faixa { public string chave; public long ini, fin; }

        readonly object trava = new object();
        readonly Dictionary<string, Lote> lotes = new Dictionary<string, Lote>();
        readonly Dictionary<string, Nota> notas = new Dictionary<string, Nota>();
        readonly List<Faixa> inutilizadas = new List<Faixa>();
        readonly Dictionary<string, string> dpecs = new Dictionary<string, string>();
        long sequencia = (long)(DateTime.Now.TimeOfDay.TotalSeconds * 100);

        // Trata o filho do Body e devolve o conteúdo do Body da resposta.
        public string trataMensagem(XmlElement pedido, string cUFCabec)
        {
            lock (trava)
            {
                if (pedido.LocalName == "Validar" || pedido.LocalName == "Enviar")
                    return blocoX(pedido);
                XmlElement msg = filho(pedido, null);
                if (msg == null) throw new FalhaCliente("Mensagem não reconhecida: " + pedido.LocalName);
                string resposta = trataNFe(msg, cUFCabec);
                // nfeDadosMsg -> nfeResultMsg (sceDadosMsg -> sceResultMsg), mesmo namespace
                string nome = pedido.LocalName.Contains("DadosMsg") ? pedido.LocalName.Replace("DadosMsg", "ResultMsg") : pedido.LocalName + "Result";
                return "<" + nome + " xmlns=\"" + escapa(pedido.NamespaceURI) + "\">" + resposta + "</" + nome + ">";
            }
        }

        string trataNFe(XmlElement m, string cUFCabec)
        {
            string v = m.GetAttribute("versao");
            switch (m.LocalName)
            {
                case "consStatServ": return respostaStatus(m, v, cUFCabec);
                case "enviNFe": return respostaEnvio(m, v, cUFCabec);
                case "consReciNFe": return respostaRecibo(m, v, cUFCabec);
                case "consSitNFe": return respostaSituacao(m, v, cUFCabec);
                case "inutNFe": return respostaInutilizacao(m, v);
                case "envEvento": return respostaEvento(m, v);
                case "cancNFe": return respostaCancelamento(m, v);
                case "envDPEC": return respostaDPEC(m, v);
                case "consDPEC": return respostaConsultaDPEC(m, v);
                case "downloadNFe": return respostaDownload(m, v);
            }
            throw new FalhaCliente("Mensagem não reconhecida: " + m.LocalName);
        }

        string respostaStatus(XmlElement m, string v, string cUFCabec)
            => raiz("retConsStatServ", v, inicio(texto(m, "tpAmb"), 107)
                + el("cUF", texto(m, "cUF") ?? cUFCabec) + el("dhRecbto", agora()));

        string respostaEnvio(XmlElement m, string v, string cUFCabec)
        {
            Lote lote = new Lote();
            foreach (XmlElement nfe in todos(m, "NFe")) lote.nfes.Add(nfe.OuterXml);
            lote.cUF = cUFCabec ?? texto(m, "cUF");
            string nRec = novoNumero();
            lotes[nRec] = lote;
            return raiz("retEnviNFe", v, inicio(texto(m, "tpAmb"), 103) + el("cUF", lote.cUF) + el("dhRecbto", agora())
                + "<infRec>" + el("nRec", nRec) + el("tMed", "1") + "</infRec>");
        }

        string respostaRecibo(XmlElement m, string v, string cUFCabec)
        {
            string tpAmb = texto(m, "tpAmb"), nRec = texto(m, "nRec");
            Lote lote = null;
            bool achou = nRec != null && lotes.TryGetValue(nRec, out lote);
            string corpo = el("tpAmb", tpAmb) + el("verAplic", VER_APLIC) + el("nRec", nRec) + status(achou ? 104 : 106)
                + el("cUF", cUFCabec ?? (lote == null ? null : lote.cUF)) + el("dhRecbto", agora());
            if (lote != null)
            {
                if (lote.protocolos == null)
                {
                    lote.protocolos = new List<string>();
                    foreach (string nfe in lote.nfes) lote.protocolos.Add(autoriza(nfe, tpAmb, v));
                }
                corpo += string.Concat(lote.protocolos);
            }
            return raiz("retConsReciNFe", v, corpo);
        }

        // Confere a assinatura da NF-e: 100 (guarda a nota) ou 297; devolve o protNFe.
        string autoriza(string nfeXml, string tpAmb, string v)
        {
            XmlDocument d = novoDocumento();
            d.LoadXml(nfeXml);
            XmlElement inf = filho(d.DocumentElement, "infNFe");
            string chave = inf == null ? "" : inf.GetAttribute("Id");
            if (chave.StartsWith("NFe")) chave = chave.Substring(3);
            string falha;
            bool valida = assinaturaValida(d, out falha);
            int cStat = valida ? 100 : 297;
            string nProt = valida ? novoNumero() : null;
            string prot = "<protNFe versao=\"" + escapa(v) + "\"><infProt>" + el("tpAmb", tpAmb ?? texto(d.DocumentElement, "tpAmb"))
                + el("verAplic", VER_APLIC) + el("chNFe", chave) + el("dhRecbto", agora()) + el("nProt", nProt)
                + el("digVal", texto(d.DocumentElement, "DigestValue")) + status(cStat) + "</infProt></protNFe>";
            if (valida)
                notas[chave] = new Nota { nfe = nfeXml, protNFe = prot, versao = inf == null ? null : inf.GetAttribute("versao"), cUF = texto(inf, "cUF") };
            return prot;
        }

        string respostaSituacao(XmlElement m, string v, string cUFCabec)
        {
            string chave = texto(m, "chNFe") ?? "";
            Nota n = nota(chave);
            int cStat = n == null ? 217 : n.cancelada ? 101 : 100;
            string cUF = cUFCabec ?? (n != null ? n.cUF : null) ?? (chave.Length >= 2 ? chave.Substring(0, 2) : null);
            return raiz("retConsSitNFe", v, inicio(texto(m, "tpAmb"), cStat) + el("cUF", cUF) + el("dhRecbto", agora())
                + el("chNFe", chave) + (n == null ? "" : n.protNFe));
        }

        string respostaInutilizacao(XmlElement m, string v)
        {
            string ano = texto(m, "ano"), mod = texto(m, "mod"), serie = texto(m, "serie");
            string campoDoc = texto(m, "CNPJ") != null ? "CNPJ" : "CPF", doc = texto(m, campoDoc);
            string ini = texto(m, "nNFIni"), fin = texto(m, "nNFFin");
            Faixa nova = new Faixa
            {
                chave = doc + "|" + numero(mod) + "|" + numero(serie) + "|" + numero(ano),
                ini = long.Parse(ini ?? "0"), fin = long.Parse(fin ?? "0")
            };
            bool sobrepoe = inutilizadas.Exists(f => f.chave == nova.chave && nova.ini <= f.fin && nova.fin >= f.ini);
            if (!sobrepoe) inutilizadas.Add(nova);
            return raiz("retInutNFe", v, "<infInut>" + inicio(texto(m, "tpAmb"), sobrepoe ? 563 : 102) + el("cUF", texto(m, "cUF"))
                + el("ano", ano) + el(campoDoc, doc) + el("mod", mod) + el("serie", serie) + el("nNFIni", ini) + el("nNFFin", fin)
                + el("dhRecbto", agora()) + el("nProt", sobrepoe ? null : novoNumero()) + "</infInut>");
        }

        string respostaEvento(XmlElement m, string v)
        {
            List<XmlElement> eventos = todos(m, "infEvento");
            string tpAmb = texto(m, "tpAmb"), cOrgao = texto(m, "cOrgao"), retornos = "";
            foreach (XmlElement ev in eventos)
            {
                string chave = texto(ev, "chNFe") ?? "", tpEvento = texto(ev, "tpEvento");
                Nota n = nota(chave);
                if (n != null && tpEvento == "110111") n.cancelada = true;
                if (n != null && tpEvento == "110110") n.cces.Add(ev.OuterXml);
                string versaoEv = ((XmlElement)ev.ParentNode).GetAttribute("versao");
                retornos += "<retEvento versao=\"" + escapa(versaoEv.Length > 0 ? versaoEv : v) + "\"><infEvento>"
                    + inicio(texto(ev, "tpAmb"), n != null ? 135 : 494, el("cOrgao", texto(ev, "cOrgao"))) + el("chNFe", chave)
                    + el("tpEvento", tpEvento) + el("nSeqEvento", texto(ev, "nSeqEvento")) + el("dhRegEvento", agora())
                    + el("nProt", n != null ? novoNumero() : null) + "</infEvento></retEvento>";
            }
            return raiz("retEnvEvento", v, el("idLote", texto(m, "idLote")) + inicio(tpAmb, 128, el("cOrgao", cOrgao)) + retornos);
        }

        string respostaCancelamento(XmlElement m, string v)
        {
            string chave = texto(m, "chNFe") ?? "";
            Nota n = nota(chave);
            if (n != null) n.cancelada = true;
            return raiz("retCancNFe", v, "<infCanc>" + inicio(texto(m, "tpAmb"), n != null ? 101 : 217)
                + el("cUF", chave.Length >= 2 ? chave.Substring(0, 2) : null) + el("chNFe", chave) + el("dhRecbto", agora())
                + el("nProt", n != null ? novoNumero() : null) + "</infCanc>");
        }

        string respostaDPEC(XmlElement m, string v)
        {
            string nReg = novoNumero(), chaves = "";
            foreach (XmlElement c in todos(m, "chNFe"))
            {
                dpecs[c.InnerText.Trim()] = nReg;
                chaves += el("chNFe", c.InnerText.Trim());
            }
            return raiz("retDPEC", v, inicio(texto(m, "tpAmb"), 124) + el("dhRegDPEC", agora()) + el("nRegDPEC", nReg) + chaves);
        }

        string respostaConsultaDPEC(XmlElement m, string v)
        {
            string chave = texto(m, "chNFe") ?? "", nReg;
            bool achou = dpecs.TryGetValue(chave, out nReg);
            return raiz("retConsDPEC", v, inicio(texto(m, "tpAmb"), achou ? 125 : 127) + el("nRegDPEC", achou ? nReg : null) + el("chNFe", chave));
        }

        string respostaDownload(XmlElement m, string v)
        {
            string retornos = "";
            foreach (XmlElement c in todos(m, "chNFe"))
            {
                string chave = c.InnerText.Trim();
                Nota n = nota(chave);
                retornos += "<retNFe>" + el("chNFe", chave) + status(n != null ? 140 : 217)
                    + (n == null ? "" : "<procNFe><nfeProc versao=\"" + escapa(n.versao) + "\" xmlns=\"" + NS + "\">" + n.nfe + n.protNFe + "</nfeProc></procNFe>")
                    + "</retNFe>";
            }
            return raiz("retDownloadNFe", v, inicio(texto(m, "tpAmb"), 139) + el("dhResp", agora()) + retornos);
        }

        // Bloco X (http://tempuri.org/): Validar(bool, bool conferirAssinatura, string xml) e Enviar(string xml).
        // O resultado (string, escapada dentro de ValidarResult/EnviarResult) é um documento XML:
        //   <retorno><situacao>valido|rejeitado|recebido</situacao><mensagem>motivo</mensagem>[<recibo>n</recibo>]</retorno>
        // (recibo só no Enviar aceito).
        string blocoX(XmlElement op)
        {
            List<XmlElement> args = new List<XmlElement>();
            foreach (XmlNode a in op.ChildNodes) if (a is XmlElement) args.Add((XmlElement)a);
            bool enviar = op.LocalName == "Enviar";
            string xml = args.Count > 0 ? args[args.Count - 1].InnerText : "";
            string flag = args.Count > 1 ? args[1].InnerText.Trim().ToLowerInvariant() : "";
            bool conferir = enviar || flag == "true" || flag == "1";
            string situacao = "rejeitado", mensagem, recibo = null;
            XmlDocument d = novoDocumento();
            try
            {
                d.LoadXml(xml);
                if (!conferir)
                {
                    situacao = "valido";
                    mensagem = "Documento bem formado (assinatura não conferida)";
                }
                else if (assinaturaValida(d, out mensagem))
                {
                    situacao = enviar ? "recebido" : "valido";
                    mensagem = enviar ? "Documento recebido" : "Documento válido, assinatura conferida";
                    if (enviar) recibo = novoNumero();
                }
            }
            catch (XmlException ex) { mensagem = "XML mal formado: " + ex.Message; }
            string texto = "<retorno>" + el("situacao", situacao) + el("mensagem", mensagem) + el("recibo", recibo) + "</retorno>";
            return "<" + op.LocalName + "Response xmlns=\"http://tempuri.org/\"><" + op.LocalName + "Result>" + escapa(texto)
                + "</" + op.LocalName + "Result></" + op.LocalName + "Response>";
        }

        // Confere a primeira assinatura XMLDSig do documento com o certificado do KeyInfo.
        static bool assinaturaValida(XmlDocument d, out string falha)
        {
            XmlNodeList assinaturas = d.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            falha = "Documento sem assinatura";
            if (assinaturas.Count == 0) return false;
            try
            {
                SignedXml sx = new SignedXml(d);
                sx.Resolver = null; // referências externas não são buscadas
                sx.LoadXml((XmlElement)assinaturas[0]);
                X509Certificate2 cert = null;
                foreach (KeyInfoClause c in sx.KeyInfo)
                {
                    KeyInfoX509Data x = c as KeyInfoX509Data;
                    if (cert == null && x != null && x.Certificates != null && x.Certificates.Count > 0)
                        cert = (X509Certificate2)x.Certificates[0];
                }
                falha = "Assinatura inválida";
                if (cert == null) falha = "Assinatura inválida: sem certificado no KeyInfo";
                else if (sx.CheckSignature(cert, true)) return true;
            }
            catch (Exception ex) { falha = "Assinatura inválida: " + ex.Message; }
            return false;
        }

        // --- apoio ---

        // Documento que preserva espaços (para as assinaturas) e não resolve nada externo.
        public static XmlDocument novoDocumento()
        {
            XmlDocument d = new XmlDocument();
            d.PreserveWhitespace = true;
            d.XmlResolver = null;
            return d;
        }

        Nota nota(string chave)
        {
            Nota n;
            return notas.TryGetValue(chave, out n) ? n : null;
        }

        // Número novo de 15 dígitos (recibo, protocolo, registro DPEC).
        string novoNumero()
            => "1" + DateTime.Now.ToString("yyMMdd", CultureInfo.InvariantCulture) + (++sequencia % 100000000).ToString("D8");

        static string agora()
            => DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture);

        static string numero(string s)
        {
            long n;
            return long.TryParse(s, out n) ? n.ToString() : s;
        }

        static string raiz(string nome, string versao, string conteudo)
            => "<" + nome + " versao=\"" + escapa(versao) + "\" xmlns=\"" + NS + "\">" + conteudo + "</" + nome + ">";

        // tpAmb, verAplic, [extra,] cStat e xMotivo: o começo comum das respostas.
        static string inicio(string tpAmb, int cStat, string extra = "")
            => el("tpAmb", tpAmb) + el("verAplic", VER_APLIC) + extra + status(cStat);

        static string status(int cStat)
            => el("cStat", cStat.ToString()) + el("xMotivo", motivos[cStat]);

        static string el(string nome, string valor)
            => valor == null ? "" : "<" + nome + ">" + escapa(valor) + "</" + nome + ">";

        public static string escapa(string s)
            => s == null ? "" : SecurityElement.Escape(s);

        // Texto do primeiro descendente com o nome local dado (null se não houver).
        static string texto(XmlElement e, string nome)
        {
            List<XmlElement> l = todos(e, nome);
            return l.Count > 0 ? l[0].InnerText.Trim() : null;
        }

        static List<XmlElement> todos(XmlElement e, string nome)
        {
            List<XmlElement> l = new List<XmlElement>();
            foreach (XmlNode n in e.GetElementsByTagName("*"))
                if (n.LocalName == nome) l.Add((XmlElement)n);
            return l;
        }

        // Primeiro filho elemento com o nome local dado (qualquer um se nome for null).
        public static XmlElement filho(XmlElement e, string nome)
        {
            foreach (XmlNode n in e.ChildNodes)
                if (n is XmlElement && (nome == null || n.LocalName == nome)) return (XmlElement)n;
            return null;
        }
    }
}
