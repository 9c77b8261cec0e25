using ConsoleApplication1.model;
using ConsoleApplication1.util;
using ConsoleApplication1.view;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace ConsoleApplication1
{
    class Assinatura
    {
        private static Assinatura _instance;

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool CryptEnumProviders(
            [MarshalAs(UnmanagedType.U4)] int dwIndex,
            [MarshalAs(UnmanagedType.U4)] int pdwReserved,
            [MarshalAs(UnmanagedType.U4)] int dwFlags,
            [MarshalAs(UnmanagedType.U4)] ref int pdwProvType,
            StringBuilder pszProvName,
            [MarshalAs(UnmanagedType.U4)] ref int pcbProvName);

        /// <summary>
        /// Lazy singleton. The null check is not synchronized, so it assumes it is called from a
        /// single thread, which is the normal case in a Windows Forms app.
        /// </summary>
        public static Assinatura instance()
        {
            if (_instance == null)
            {
                _instance = new Assinatura();
            }
            return _instance;
        }

        public string getNomeCertificado()
        {
            // The certificate settings live in the shared Configuracao instance, so values set
            // here are seen by every later signing call.
            return getConfiguracao().getNomeCertificado();
        }

        public void setNomeCertificado(string nome)
        {
            getConfiguracao().setNomeCertificado(nome);
        }

        public string getSenhaCertificado()
        {
            return getConfiguracao().getSenhaCertificado();
        }

        public void setSenhaCertificado(string senha)
        {
            getConfiguracao().setSenhaCertificado(senha);
        }

        public string getProvedorCSP()
        {
            return getConfiguracao().getNomeCSP();
        }

        public int getTipoProvedorCSP()
        {
            return getConfiguracao().getTipoCSP();
        }

        /// <summary>
        /// Abre o repositório de certificados do sistema e carrega o nome
        /// dos certificados existentes
        /// </summary>
        /// <returns>Array de nomes</returns>
        public List<string> obterListaRepositorios()
        {
            Console.WriteLine("Entrando em obterListaRepositorios()");
            List<string> lista = new List<string>();

            // Abre o repositório de certificados do Sistema
            X509Store store = new X509Store("My", StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.OpenExistingOnly);

                X509Certificate2Collection certCollection = store.Certificates;
                // Percorre a coleção de certificados digitais carregando o 
                // Nome para a lista de retorno
                foreach (X509Certificate2 x509 in certCollection)
                {
                    // The full Subject string is listed, because the same string is what
                    // obterCertificadoRepositorio compares against.
                    lista.Add(x509.Subject);
                }
            }
            finally
            {
                // The store is closed even if opening or enumerating throws. The exception still
                // reaches the caller.
                store.Close();
            }
            Console.WriteLine("Saindo de obterListaRepositorios()");
            return lista;
        }


        public List<ProviderNameType> obterListaCSPs()
        {
            var retorno = new List<ProviderNameType>();
            try
            {
                int len = 0;
                int dwProvType = 0;
                int index = 0;
                StringBuilder pszProvName = new StringBuilder();
                // Two-call pattern. The first call passes a null buffer to get the name length
                // into len. The loop ends when the API returns false, which is how it reports
                // there are no more providers. Because index++ is a post-increment, the second
                // call has to use index - 1 to ask for the same provider.
                while (CryptEnumProviders(index++, 0, 0, ref dwProvType, null, ref len) == true)
                {
                    // len is reported in bytes, so reserving len + 1 characters always leaves room
                    // for the name and its terminator, whether the ANSI or the Unicode entry point
                    // is bound.
                    pszProvName.Capacity = len + 1;
                    // This repeats the same index with a real buffer. dwProvType is filled here
                    // and stored with the name.
                    if (CryptEnumProviders(index - 1, 0, 0, ref dwProvType, pszProvName, ref len))
                    {
                        retorno.Add(new ProviderNameType(dwProvType, pszProvName.ToString()));
                    }
                    else
                    {
                        throw new Exception("Erro ao listar os CSP's");
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Erro ao obter a lista de CSP's: " + e.Message + "\n" + e.StackTrace);
            }
            return retorno;
        }

        /// <summary>
        /// The given document is changed in place and the same instance is returned.
        /// </summary>
        public System.Xml.XmlDocument assinaXML(System.Xml.XmlDocument docXML, string nomeTag , string nomeCertificado, string pinA3, int tipoCSP, string nomeCSP)
        {

            Console.WriteLine("Iniciando teste de assinatura.");
            // Passo 1: Obter os objetos principais: Documento xml e Certificado digital
            Console.WriteLine("Obtendo certificado.");
            X509Certificate2 certificado = getCertificado(nomeCertificado);
            if (certificado == null)
            {
                throw new Exception("Certificado Digital não encontrado");
            }
            if (!certificado.HasPrivateKey)
            {
                throw new Exception("Certificado Digital deve possuir chave privada.");
            }

            // Passo 2: Identificar e referenciar o "bloco" dentro do documento a ser assinado
            //          Na NFe, o bloco na tag infNFe do documento de Nota Fiscal.
            //          No arquivo de distribuição DFe, como também no envio de NF Eletronica, o bloco na tag NFe.
            Console.WriteLine("Definindo elemento para assinatura.");
            // Every element with this tag name anywhere in the document is signed separately, each
            // with its own Signature element.
            XmlNodeList lista = docXML.GetElementsByTagName(nomeTag);
            foreach (XmlNode eTag in lista)
            {
                // "Id" is tried first, then "id". The first element with neither aborts the whole
                // call. Nothing is written in that case, even for elements already signed in
                // memory.
                XmlAttribute att = eTag.Attributes["Id"];
                if (att == null)
                {
                    att = eTag.Attributes["id"];
                    if (att == null)
                    {
                        throw new Exception("Não foi encontrado o atributo 'Id' da tag " + nomeTag);
                    }
                }
                string id = att.Value;

                Reference reference = new Reference();
                // The "#" prefix makes the URI a same-document reference to the element whose Id
                // attribute equals id.
                reference.Uri = "#" + id;

                // Passo 3: Aplicar os algoritmos de transformação 
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                reference.AddTransform(new XmlDsigC14NTransform());

                // Passo 4: Definir a chave de criptografia do alogoritmo de assinatura assimétrica
                SignedXml signedXml = new SignedXml(docXML);
                try
                {
                    // This overload takes the PIN and CSP from its arguments rather than the
                    // configuration, and never shows the password dialog.
                    if (TokenUtil.IsA3(certificado.Subject) == true && Configuracao.instance().getLembrarSenha() == true)
                    {
                        TokenUtil.LogarToken(pinA3, tipoCSP, nomeCSP);
                    }

                    signedXml.SigningKey = certificado.PrivateKey;
                }
                catch (CryptographicException)
                {
                    throw;
                }
                signedXml.AddReference(reference);
                Console.WriteLine("Passo 5: Calcular a assinatura digital");
                signedXml.ComputeSignature();
                KeyInfo keyInfo = new KeyInfo();
                keyInfo.AddClause(new KeyInfoX509Data(certificado));
                signedXml.KeyInfo = keyInfo;
                eTag.ParentNode.AppendChild(docXML.ImportNode(signedXml.GetXml(), true));
            }

            return docXML;
        }

        /// <summary>
        /// Processa um arquivo XML e assina um nó do XML especificado entrada informado.
        /// </summary>
        /// <param name="nomeTag">Nome do nó a ser assinado</param>
        /// <param name="arquivoEntrada">Arquivo XML de entrada</param>
        /// <param name="arquivoSaida">Arquivo XML assinado de saida</param>
        public void assinaXML(string nomeTag, string arquivoEntrada, string arquivoSaida)
        {
            Console.WriteLine("Entrando em assinaXML(" + nomeTag + ", " + arquivoEntrada + ", " + arquivoSaida + ")");

            // Passo 1: Obter os objetos principais: Documento xml e Certificado digital
            Console.WriteLine("Passo 1: Obter os objetos principais: Documento XML e Certificado digital");
            // Carregar o XML.
            XmlDocument docXML = new XmlDocument();
            // Para NFe o arquivo de entrada é o arquivo LoteNFe_ID_Envi.xml ou Erro_EnvelopePFPJ.xml, que é montado no nosso servidor e ainda não assinado
            docXML.Load(arquivoEntrada);

            // Escolher o certificado digital no Windows Certificate Store (aquele que está sendo usado na sefaz)
            // Para obter um certificado você deverá informar o repositório, o nome do Subject e se o 
            // certificado é válido
            X509Certificate2 certificado = getCertificado();
            if (certificado == null)
            {
                throw new Exception("Certificado Digital não encontrado");
            }
            // Signing needs the private key. A certificate imported without one is rejected here
            // rather than failing later in ComputeSignature.
            if (!certificado.HasPrivateKey)
            {
                throw new Exception("Certificado Digital deve possuir chave privada.");
            }

            // Passo 2: Identificar e referenciar o "bloco" dentro do documento a ser assinado
            //          Na NFe, o bloco na tag infNFe do documento de Nota Fiscal.
            //          No arquivo de distribuição DFe, como também no envio de NF Eletronica, o bloco na tag NFe.
            XmlNodeList lista = docXML.GetElementsByTagName(nomeTag);
            foreach (XmlNode eTag in lista)
            {
                // obtém o atributo Id
                XmlAttribute att = eTag.Attributes["Id"];
                if (att == null)
                {
                    att = eTag.Attributes["id"];
                    if (att == null)
                    {
                        throw new Exception("Não foi encontrado o atributo 'Id' da tag " + nomeTag);
                    }
                }
                string id = att.Value;

                Console.WriteLine("Encontrado elemento de Id=" + id);

                // Cria a lista de "Referências" com a informação do bloco
                Console.WriteLine("Passo 2: Identificar e referenciar o \"bloco\" dentro do documento XML");
                Reference reference = new Reference();
                // Esta Uri deve ser um ID igual do XML a ser assinado sefaz ou "" para assinar o XML inteiro.
                // O Uri da referência define aquilo que será assinado quando buscarmos por Xpath o id, sendo necessário ficar com o # na frente da id,
                // pois referencia a um elemento dentro do documento xml. Ex: Uri = "#ID_NFE_1519089". Ou passamos a referencia nula para quando for
                // possivel assinar todo o documento. 
                reference.Uri = "#" + id;


                // Passo 3: Aplicar os algoritmos de transformação 
                Console.WriteLine("Passo 3: Aplicar os algoritmos de transformação");
                //A assinatura da NFe requer 2 transformações:
                //Para maior compatibilidade com diversos certificados precisamos aplicar as transformações na seguinte ordem:
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                // Order matters. The enveloped transform removes the Signature element before
                // canonicalization, so the digest does not depend on the signature being added.
                reference.AddTransform(new XmlDsigC14NTransform());

                // Passo 4: Definir a chave de criptografia do alogoritmo de assinatura assimétrica
                Console.WriteLine("Passo 4: Definir a chave de criptografia do algoritmo de assinatura assimétrica");
                // Cria o objeto SignedXml para assinar o Node
                SignedXml signedXml = new SignedXml(docXML);
                try
                {
                    // Verifica se é um certificado A3
                    if (TokenUtil.IsA3(certificado.Subject))
                    {
                        // The PIN dialog is shown only when no automatic password is configured.
                        // Cancelling it ends the operation before any key is touched.
                        if (Configuracao.instance().ExisteConfiguracaoDeSenhaAutomatica() == false)
                        {
                            TokenUtil.MensagemSenhaA3();
                            Form janela = new SolicitaSenha();
                            DialogResult retorno = janela.ShowDialog();
                            if (retorno != DialogResult.OK)
                                throw new Exception("Operação cancelada pelo usuário.");
                        }
                        
                        //Faz um login com a senha digitada na tela alem de ser mais rápido e exibir 
                        //as mensagens de diálogo corretamente
                        if (Configuracao.instance().getLembrarSenha() == true)
                        {
                            // The PIN, provider type and provider name all come from the saved
                            // configuration, which is filled in by the dialog or by
                            // automatic-password settings.
                            TokenUtil.LogarToken(getSenhaCertificado(), getTipoProvedorCSP(), getProvedorCSP());
                        }
                    }

                    signedXml.SigningKey = certificado.PrivateKey;
                }
                catch (CryptographicException ce)
                {
                    // The wrong-PIN case is recognised only by this localized message text,
                    // upper-cased before the search. Any other CryptographicException falls
                    // through to the configured-CSP path instead of being reported.
                    if (ce.Message.ToUpper().IndexOf("O PIN APRESENTADO ESTÁ INCORRETO") >= 0)
                    {
                        // The wrong-PIN error is rethrown, not retried, so the alternative
                        // provider is never tried with a PIN that was rejected.
                        throw new Exception(ce.Message + "\nVerifique as configurações do certificado. \nApós 3 tentativas seu certificado será inutilizado.");
                    }
                    else //Usar o método de chave privada alternativo. 
                    {
                        try
                        {
                            Console.WriteLine("Erro ao ler a chave privada: " + ce.Message + " Será usado o método de encriptação alternativo.");
                            ProviderNameType csp = getCSP();
                            if (csp == null)
                            {
                                throw new Exception("Não foi configurado nenhum CSP. Não será possível usar o método alternativo.");
                            }
                            //método tirado do link: https://msdn.microsoft.com/pt-br/library/system.security.cryptography.csp.cspparameters.providertype(v=vs.110).aspx
                            var parameters = new CspParameters();
                            parameters.ProviderName = csp.Name;
                            parameters.ProviderType = csp.Type;
                            parameters.Flags = CspProviderFlags.UseDefaultKeyContainer | CspProviderFlags.UseExistingKey;
                            // The key is the one already in the configured provider's default
                            // container; no new key is made. It is not taken from the certificate,
                            // so that provider must hold the matching private key or the signature
                            // will not verify against the certificate added in step 6.
                            var rsaKey = new RSACryptoServiceProvider(parameters);
                            signedXml.SigningKey = rsaKey;
                        }
                        catch (CryptographicException e1)
                        {
                            throw new Exception(e1.Message + "\nVerifique o provedor CSP escolhido");
                        }
                    }
                }
                catch (Exception re)
                {
                    // Every failure in this block, including the cancelled dialog, reaches the
                    // caller as a plain Exception. Only the message is kept; the original type and
                    // stack trace are not.
                    throw new Exception(re.Message);
                }


                // Adiciona na assinatura a lista de referências a serem assinadas
                signedXml.AddReference(reference);

                // Passo 5: Calcular a assinatura digital
                // Comando para que a classe calcule a assinatura com as informações passadas
                Console.WriteLine("Passo 5: Calcular a assinatura digital");
                signedXml.ComputeSignature();

                // Passo 6: Adicionar o certificado ao documento a ser assinado
                Console.WriteLine("Passo 6: Adicionar o certificado ao documento NF-e assinado,");
                KeyInfo keyInfo = new KeyInfo();
                // KeyInfo is attached after ComputeSignature. This works because KeyInfo is not
                // part of the signed SignedInfo, so it still appears in GetXml and is not covered
                // by the digest.
                keyInfo.AddClause(new KeyInfoX509Data(certificado));
                signedXml.KeyInfo = keyInfo;

                // Passo 7: Obter o "bloco" que representa o XML da assinatura
                //          O elemento da assinatura é acrescentado apenas na raiz da NFe: nfeProc ou raiz final do arquivo(no caso do elemento de assinatura ser irmão do elemento a ser assinado e de mesmo pai) 
                Console.WriteLine("Passo 7: Obter o \"bloco\" que representa o XML da assinatura");
                XmlElement assinaturaXML = signedXml.GetXml();

                // Passo 8: Adicionar o Elemento de assinatura ao documento
                //Acrescenta a tag com a assinatura a raiz do arquivo xml atual.
                Console.WriteLine("Passo 8: Adicionar o Elemento de assinatura ao documento NF-e");
                // The signature is appended as the last child of the signed element's parent, so
                // it ends up as a sibling placed after the element it references.
                eTag.ParentNode.AppendChild(docXML.ImportNode(assinaturaXML, true));

            }

            // Passo 9: Gravar o docmento
            Console.WriteLine("Passo 9: Gravar o docmento NF-e assinado");
            // UTF8Encoding(false) writes UTF-8 without a byte order mark. The file is written only
            // once every matching tag has been signed. If the tag is absent, the input is written
            // back unchanged.
            XmlTextWriter xmltw = new XmlTextWriter(arquivoSaida, new UTF8Encoding(false));
            // Caso o arquivo de entrada seja o arquivo original de saida do LoteNFe esta operação irá regravar o arquivo como arquivo de saida final.
            docXML.WriteTo(xmltw);
            xmltw.Close();

            Console.WriteLine("Saindo de assinaXML(" + nomeTag + ", " + arquivoEntrada + ", " + arquivoSaida + ")");
        }
        /// <summary>
        /// Processa a assinatura para o document(quando é aberto manualmente), para uso da NFC-e.
        /// Obs: Quando um document NFC-e tambem será gravado como arquivo.
        /// </summary>
        /// <param name="nomeTag">Nome do nó a ser assinado, o atributo Id é omitido.</param>
        /// <param name="arquivoEntrada">Arquivo XML de entrada</param>
        /// <param name="arquivoSaida">Arquivo XML assinado de saida</param>
        public void assinaECF(string nomeTag, string arquivoEntrada, string arquivoSaida)
        {
            Console.WriteLine("Entrando em assinaECF(" + arquivoEntrada + ", " + arquivoSaida + ")");

            // Passo 1: Obter os objetos principais: Documento xml e Certificado digital
            Console.WriteLine("Passo 1: Obter os objetos principais: Documento XML e Certificado digital");
            // Carregar o XML.
            XmlDocument docXML = new XmlDocument();
            // Para NFe o arquivo de entrada é o arquivo LoteNFe_ID_Envi.xml ou Erro_EnvelopePFPJ.xml, que é montado no nosso servidor e ainda não assinado
            docXML.Load(arquivoEntrada);

            // Escolher o certificado digital no Windows Certificate Store (aquele que está sendo usado na sefaz)
            // Para obter um certificado você deverá informar o repositório, o nome do Subject e se o 
            // certificado é válido
            X509Certificate2 certificado = getCertificado();
            if (certificado == null)
            {
                throw new Exception("Certificado Digital não encontrado");
            }
            if (!certificado.HasPrivateKey)
            {
                throw new Exception("Certificado Digital deve possuir chave privada.");
            }

            // Passo 2: Identificar e referenciar o "bloco" dentro do documento a ser assinado
            //          Na NFe, o bloco na tag infNFe do documento de Nota Fiscal.
            //          No arquivo de distribuição DFe, como também no envio de NF Eletronica, o bloco na tag NFe.
            XmlNodeList lista = docXML.GetElementsByTagName(nomeTag);
            foreach (XmlNode eTag in lista)
            {

                // Cria a lista de "Referências" com a informação do bloco
                Console.WriteLine("Passo 1: Identificar e referenciar o \"bloco\" dentro do documento XML");
                Reference reference = new Reference();
                // Esta Uri deve ser um ID igual do XML a ser assinado sefaz ou "" para assinar o XML inteiro.
                // O Uri da referência define aquilo que será assinado quando buscarmos por Xpath o id, sendo necessário ficar com o # na frente da id,
                // pois referencia a um elemento dentro do documento xml. Ex: Uri = "#ID_NFE_1519089". Ou passamos a referencia nula para quando for
                // possivel assinar todo o documento. 
                reference.Uri = "";


                // Passo 3: Aplicar os algoritmos de transformação 
                Console.WriteLine("Passo 2: Aplicar os algoritmos de transformação");
                //A assinatura da NFe requer 2 transformações:
                //Para maior compatibilidade com diversos certificados precisamos aplicar as transformações na seguinte ordem:
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                // Because the whole document is referenced, the enveloped transform is what keeps
                // the signature being added out of its own digest.
                reference.AddTransform(new XmlDsigC14NTransform());

                // Passo 4: Definir a chave de criptografia do alogoritmo de assinatura assimétrica
                Console.WriteLine("Passo 3: Definir a chave de criptografia do algoritmo de assinatura assimétrica");
                // Cria o objeto SignedXml para assinar o Node
                SignedXml signedXml = new SignedXml(docXML);
                try
                {
                    // Verifica se é um certificado A3
                    if (TokenUtil.IsA3(certificado.Subject))
                    {
                        if (Configuracao.instance().ExisteConfiguracaoDeSenhaAutomatica() == false)
                        {
                            TokenUtil.MensagemSenhaA3();
                            Form janela = new SolicitaSenha();
                            DialogResult retorno = janela.ShowDialog();
                            if (retorno != DialogResult.OK)
                                throw new Exception("Operação cancelada pelo usuário.");
                        }

                        //Faz um login com a senha digitada na tela alem de ser mais rápido e exibir 
                        //as mensagens de diálogo corretamente
                        if (Configuracao.instance().getLembrarSenha() == true)
                        {
                            TokenUtil.LogarToken(getSenhaCertificado(), getTipoProvedorCSP(), getProvedorCSP());
                        }
                    }

                    signedXml.SigningKey = certificado.PrivateKey;
                }
                catch (CryptographicException ce)
                {
                    if (ce.Message.ToUpper().IndexOf("O PIN APRESENTADO ESTÁ INCORRETO") >= 0)
                    {
                        throw new Exception(ce.Message + "\nVerifique as configurações do certificado. \nApós 3 tentativas seu certificado será inutilizado.");
                    }
                    else //Usar o método de chave privada alternativo. 
                    {
                        try
                        {
                            Console.WriteLine("Erro ao ler a chave privada: " + ce.Message + " Será usado o método de encriptação alternativo.");
                            ProviderNameType csp = getCSP();
                            if (csp == null)
                            {
                                throw new Exception("Não foi configurado nenhum CSP. Não será possível usar o método alternativo.");
                            }
                            //método tirado do link: https://msdn.microsoft.com/pt-br/library/system.security.cryptography.csp.cspparameters.providertype(v=vs.110).aspx
                            var parameters = new CspParameters();
                            // The name and type come from the enumerated provider list, so they
                            // match a provider actually installed on this machine.
                            parameters.ProviderName = csp.Name;
                            parameters.ProviderType = csp.Type;
                            parameters.Flags = CspProviderFlags.UseDefaultKeyContainer | CspProviderFlags.UseExistingKey;
                            var rsaKey = new RSACryptoServiceProvider(parameters);
                            signedXml.SigningKey = rsaKey;
                        }
                        catch (CryptographicException e1)
                        {
                            throw new Exception(e1.Message + "\nVerifique o provedor CSP escolhido");
                        }
                    }
                }
                catch (Exception re)
                {
                    throw new Exception(re.Message);
                }


                // Adiciona na assinatura a lista de referências a serem assinadas
                signedXml.AddReference(reference);

                // Passo 5: Calcular a assinatura digital
                // Comando para que a classe calcule a assinatura com as informações passadas
                Console.WriteLine("Passo 5: Calcular a assinatura digital");
                signedXml.ComputeSignature();

                // Passo 6: Adicionar o certificado ao documento a ser assinado
                Console.WriteLine("Passo 6: Adicionar o certificado ao documento NF-e assinado,");
                KeyInfo keyInfo = new KeyInfo();
                keyInfo.AddClause(new KeyInfoX509Data(certificado));
                signedXml.KeyInfo = keyInfo;

                // Passo 7: Obter o "bloco" que representa o XML da assinatura
                //          O elemento da assinatura é acrescentado apenas na raiz da NFe: nfeProc ou raiz final do arquivo(no caso do elemento de assinatura ser irmão do elemento a ser assinado e de mesmo pai) 
                Console.WriteLine("Passo 7: Obter o \"bloco\" que representa o XML da assinatura");
                XmlElement assinaturaXML = signedXml.GetXml();

                // Passo 8: Adicionar o Elemento de assinatura ao documento
                //Acrescenta a tag com a assinatura a raiz do arquivo xml atual.
                Console.WriteLine("Passo 8: Adicionar o Elemento de assinatura ao documento NF-e");
                // The signature is appended beside the tag. With the empty URI it still covers the
                // whole document except itself.
                eTag.ParentNode.AppendChild(docXML.ImportNode(assinaturaXML, true));

            }

            // Passo 9: Gravar o docmento
            Console.WriteLine("Passo 9: Gravar o docmento NF-e assinado");
            XmlTextWriter xmltw = new XmlTextWriter(arquivoSaida, new UTF8Encoding(false));
            // Caso o arquivo de entrada seja o arquivo original de saida do LoteNFe esta operação irá regravar o arquivo como arquivo de saida final.
            docXML.WriteTo(xmltw);
            xmltw.Close();

            Console.WriteLine("Saindo de assinaECF(" + arquivoEntrada + ", " + arquivoSaida + ")");
        }

        public X509Certificate2 getCertificado()
        {
            return obterCertificadoRepositorio(Configuracao.instance().getNomeCertificado());
        }

        public X509Certificate2 getCertificado(string nomeCertificado)
        {
            return obterCertificadoRepositorio(nomeCertificado);
        }

        public ProviderNameType getCSP()
        {
            var lista = obterListaCSPs();
            string testeCSP = Configuracao.instance().getNomeCSP();
            foreach (var provider in lista)
            {
                // The match is exact and case-sensitive on the provider name, and the first match
                // wins. Null means the configured name is not installed on this machine.
                if(testeCSP == provider.Name)
                {
                    return provider;
                }
            }
            return null;
        }

        /// <summary>
        /// This performs the same A3 checks and token login as signing, but signs nothing, so the
        /// PIN and provider settings can be tested ahead of time. For a certificate that is not A3,
        /// only its presence and private key are checked.
        /// </summary>
        public void ValidaConfigA3()
        {
            X509Certificate2 certificado = getCertificado();
            if (certificado == null)
            {
                throw new Exception("Certificado Digital não encontrado");
            }
            if (!certificado.HasPrivateKey)
            {
                throw new Exception("Certificado Digital deve possuir chave privada.");
            }
            try
            {
                // Verifica se é um certificado A3
                if (TokenUtil.IsA3(certificado.Subject))
                {
                    if (Configuracao.instance().ExisteConfiguracaoDeSenhaAutomatica() == false)
                    {
                        TokenUtil.MensagemSenhaA3();
                        Form janela = new SolicitaSenha();
                        DialogResult retorno = janela.ShowDialog();
                        if (retorno != DialogResult.OK)
                            throw new Exception("Operação cancelada pelo usuário.");
                    }

                    //Faz um login com a senha digitada na tela alem de ser mais rápido e exibir 
                    //as mensagens de diálogo corretamente
                    if (Configuracao.instance().getLembrarSenha() == true)
                    {
                        TokenUtil.LogarToken(getSenhaCertificado(), getTipoProvedorCSP(), getProvedorCSP());
                    }
                }
            }
            catch (CryptographicException ce)
            {
                if (ce.Message.ToUpper().IndexOf("O PIN APRESENTADO ESTÁ INCORRETO") >= 0)
                {
                    throw new Exception(ce.Message + "\nVerifique as configurações do certificado. \nApós 3 tentativas seu certificado será inutilizado.");
                }
                
                // Any other cryptographic error is rethrown with only its message. Unlike signing,
                // there is no fallback to the configured CSP here.
                throw new Exception(ce.Message);
                
            }
            catch (Exception re)
            {
                throw new Exception(re.Message);
            }
        }

        /// <summary>
        /// Obtém o subject do certificado e faz a pesquisa no repositório
        /// do sistema (Personal).
        /// </summary>
        /// <param name="sCertificadoSubject">Subject do certificado.</param>
        /// <returns>Objeto X509Certificate2 do Framework</returns>
        protected X509Certificate2 obterCertificadoRepositorio(string sCertificadoSubject)
        {
            Console.WriteLine("Entrando em obterCertificadoRepositorio(" + sCertificadoSubject + ")");

            X509Certificate2 x509Cert = null;

            // Abre o repositório de certificados do Sistema
            X509Store store = new X509Store("My", StoreLocation.CurrentUser);
            try
            {
                // OpenExistingOnly makes the call fail if the store does not exist, rather than
                // creating an empty one.
                store.Open(OpenFlags.OpenExistingOnly);

                X509Certificate2Collection certCollection = store.Certificates;
                // Percorre a coleção de certificados do repositório procurando pelo
                // Subject do certificado
                foreach (X509Certificate2 x509 in certCollection)
                {
                    // The Subject must match exactly, as the full distinguished-name string listed
                    // by obterListaRepositorios. If several certificates share a Subject, the
                    // first one enumerated is used, whatever its validity.
                    if (x509.Subject == sCertificadoSubject)
                    {
                        x509Cert = x509;
                        break;
                    }

                }
            }
            finally
            {
                store.Close();
            }

            Console.WriteLine("Saindo de obterCertificadoRepositorio(" + sCertificadoSubject + "); Retorno: " + x509Cert);
            return x509Cert;
        }

        protected Configuracao getConfiguracao()
        {
            return Configuracao.instance();
        }
    }
}
