using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

namespace ConsoleApplication1.util {
    public static class TokenUtil {
        /// <summary>
        /// Process-wide flag. Once it is set, LogarToken returns at once, even for a different PIN
        /// or provider.
        /// </summary>
        static bool logado = false;

        /// <summary>
        /// Efetua o Login do Certificado A3.
        /// Só o efetua caso o login ainda não tenha sido feito.
        /// </summary>
        public static void LogarToken(String PIN, int providerType, String provider) {
            try {
                if (logado) {
                    return;
                }
                System.Security.Cryptography.CspParameters param = new System.Security.Cryptography.CspParameters(providerType, provider);
                if (param != null) {
                    param.KeyContainerName = "CSP";
                    // With an empty PIN the CSP is not touched, yet logado is still set to true. A
                    // null PIN throws.
                    if (!PIN.Equals(string.Empty)) {
                        // NoPrompt together with KeyPassword hands the PIN over in code instead of
                        // through the CSP's own dialog.
                        param.Flags = System.Security.Cryptography.CspProviderFlags.NoPrompt;
                        System.Security.SecureString ss = new System.Security.SecureString();
                        foreach (char c in PIN.ToCharArray()) {
                            ss.AppendChar(c);
                        }
                        param.KeyPassword = ss;
                        System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider(param);
                        rsa.PersistKeyInCsp = false;
                        //força o usuario a digitar a senha
                        rsa.ToXmlString(false);
                    }
                    logado = true;
                }
            } catch (Exception) {
                // Clearing the flag on failure makes the next call try the login again.
                logado = false;
                throw;
            }
        }

        /// <summary>
        /// Descobre o provedor CSP soo certificado A3.
        /// </summary>
        public static ConsoleApplication1.model.ProviderNameType getCspValido(String PIN) {
            // Returns the first provider of type 1 that accepts the PIN, or null if none does.
            // Providers of any other type are skipped.
            ConsoleApplication1.model.ProviderNameType retorno = null;
            
            Console.WriteLine("Obtem Lista CSP");
            List<ConsoleApplication1.model.ProviderNameType> listaCSPs = Assinatura.instance().obterListaCSPs();
            Console.WriteLine("Roda Lista CSP em busca de CSP Valido");
            foreach (ConsoleApplication1.model.ProviderNameType cspNameType in listaCSPs) {
                try {
                    if (cspNameType.Type == 1) {
                        Console.WriteLine("Carrega Parametros do CSP: " + cspNameType.Name);
                        System.Security.Cryptography.CspParameters param = new System.Security.Cryptography.CspParameters(cspNameType.Type, cspNameType.Name);
                        param.Flags = System.Security.Cryptography.CspProviderFlags.NoPrompt;
                        Console.WriteLine("Converte senha");
                        System.Security.SecureString ss = new System.Security.SecureString();
                        foreach (char c in PIN.ToCharArray()) {
                            ss.AppendChar(c);
                        }
                        Console.WriteLine("Passa senha para o CSP");
                        param.KeyPassword = ss;
                        Console.WriteLine("Executa validacao do CSP");
                        System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider(param);
                        Console.WriteLine("Verificando arquivo RSA");  
                        rsa.PersistKeyInCsp = false; //força o usuario a digitar a senha
                        rsa.ToXmlString(false);
                        Console.WriteLine("CSP Valido encontrado");
                        retorno = cspNameType;
                        break;
                    }
                } catch (System.Security.Cryptography.CryptographicException e) {
                    Console.WriteLine("Falha na validacao: " + e.Message.ToString());
                    // A wrong PIN is recognised by the text of the CSP message. The search stops
                    // here instead of trying the same PIN on more providers, since each wrong
                    // attempt counts toward the token's lockout. Other cryptographic errors move
                    // on to the next provider.
                    if (e.Message.ToUpper().IndexOf("O PIN APRESENTADO ESTÁ INCORRETO") >= 0) {
                        throw new System.Exception("A senha informada está incorreta. Após 3 tentativas incorretas o token será bloqueado.");
                    }
                    //não faz nada, vai para o próximo CSP
                }
            }
            return retorno;
        }

        /// <summary>
        /// Exibe a mensagem de "senha salva na configuração"
        /// </summary>
        public static DialogResult MensagemSenhaA3() {
            return MessageBox.Show("A partir de agora é possível armazenar a senha do Certificado A3." +
                "\n" + "Desta forma, a mesma não será mais solicitada a cada emissão de" + "\n" +
                "Nota Fiscal. Para isto, na próxima tela, informe a senha do" + "\n" +
                "certificado e marque a caixa: \"Lembrar Senha\"." +
                "\n\n" + "Caso não queira memorizar a senha, a mesma continuará sendo" + "\n" +
                "solicitada a cada emissão de NF.",
                "Informação", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Valida a senha do token através da assinatura de um XML temporário
        /// </summary>
        /// <returns>
        ///    true => Senha OK, 
        ///    false => retorno diferente, necessário validar o "Message" para verificar se o erro esta na senha.
        /// </returns>
        public static bool ValidaSenhaDoToken(String nomeCertificado, String senha, int tipoDeProvedor, String nomeDoProvedor) {
            
            // Tests the PIN by signing a throwaway document. Only the wrong-PIN message gives
            // false. Other cryptographic errors are rethrown with connection and provider hints,
            // and any other exception propagates.
            try { 
               System.Xml.XmlDocument xmlDoc = null;
               System.Xml.XmlDeclaration xmldecl = null;
               System.Xml.XmlElement raiz = null;

               System.Xml.XmlElement elemCab = null;

               System.Xml.XmlElement elemMsg = null;
               System.Xml.XmlElement elemAssinatura = null;

               System.Xml.XmlText textMsg = null;
               System.Xml.XmlText textIdMsg = null;

               System.Xml.XmlAttribute attId = null;
               try {
                   xmlDoc = new System.Xml.XmlDocument();
                   xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                   raiz = xmlDoc.DocumentElement;
                   // DocumentElement is still null in a new document, so the declaration is
                   // appended as the first node.
                   xmlDoc.InsertBefore(xmldecl, raiz);
                   elemCab = xmlDoc.CreateElement("nfe");
                   xmlDoc.AppendChild(elemCab);
                   elemMsg = xmlDoc.CreateElement("conteudo");
                   textMsg = xmlDoc.CreateTextNode("NFE 102034");
                   elemCab.AppendChild(elemMsg);
                   elemAssinatura = xmlDoc.CreateElement("assinatura");
                   attId = xmlDoc.CreateAttribute("id");
                   textIdMsg = xmlDoc.CreateTextNode("nfe101010");
                   attId.AppendChild(textIdMsg);
                   elemAssinatura.Attributes.Append(attId);
                   elemCab.AppendChild(elemAssinatura);
                   //Efetua a assinatura. Ao invéz do XML do NFE, que assina o "infNFe", aqui assina o nó "assinatura".
                   xmlDoc = Assinatura.instance().assinaXML(xmlDoc, "assinatura", nomeCertificado, senha, tipoDeProvedor, nomeDoProvedor);
               } finally {
                   xmlDoc = null;
                   xmldecl = null;
                   raiz = null;
                   elemCab = null;
                   elemMsg = null;
                   textMsg = null;
                   textIdMsg = null;
                   elemAssinatura = null;
                   attId = null;
                }
            } catch (System.Security.Cryptography.CryptographicException e) {
                if (e.Message.ToUpper().IndexOf("O PIN APRESENTADO ESTÁ INCORRETO") >= 0) {
                    return false;
                } else {
                    throw new System.Exception(e.Message + "\n1 - Verifique se o token está conectado ao computador (A3)." + "\n2 - Verifique o provedor CSP selecionado é compatível com o certificado(A3).");
                }
            }
 
            return true;
        }

        public static bool IsA3(String subject) {
            // IndexOf > 0 ignores a match at the very first position. The search is
            // case-sensitive.
            return subject.IndexOf("A3") > 0;
        }

        /// <summary>
        /// Valida se ouve a inicialização ok do token ou levanta uma excessão caso algo esteja errado.
        //  Em caso de sucesso as validações são salvas e para de gerar novamente os interfaceamentos, tonando as assinaturas subsequentes mais rápidas.
        /// </summary>
        public static void inicializaToken() {
            try {
                // validação do certificado, se está vencido, se é 
                X509Certificate2 certificado = Assinatura.instance().getCertificado();
                if (certificado == null) throw new System.Exception("Não foi possível carregar o certificado.");

                // Early login happens only for A3 certificates with a remembered password.
                // Otherwise nothing is done here.
                if (IsA3(certificado.Subject) && Configuracao.instance().getLembrarSenha()) {
                    String senha = Assinatura.instance().getSenhaCertificado();
                    String provedor = Assinatura.instance().getProvedorCSP();
                    int tipoProvedor = Assinatura.instance().getTipoProvedorCSP();
                    LogarToken(senha, tipoProvedor, provedor);
                }
            }
            catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Valida a senha do token, segundo as regras que a senha deve ter no mínimo 4 digitos e no máximo 15
        /// </summary>
        /// <returns>
        ///    Retorna vazio caso OK, e mensagema de erro caso o mesmo esteja inválido.
        /// </returns>
        public static String ValidaSenhaDoToken(String senha) {
            // The trimmed length must be 4 to 15 characters inclusive, and any character counts.
            // Example: "  12345 " has length 5 after trimming and passes. A null password throws.
            String senhaSemEspacos = senha.Trim(); // elimina os spaces em branco antes e depois do texto

            if (senhaSemEspacos.Length < 4) {
                return "A senha deve ter no mínimo 4 dígitos.";
            } if (senhaSemEspacos.Length > 15) {
                return "A senha deve ter no máximo 15 dígitos.";
            }

            return "";
        }
    }
}
