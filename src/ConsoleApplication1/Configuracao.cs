/*
 * Reads and writes the program's settings in the single "NFe" section of GALVEFEN_NFe.ini, next to
 * the executable. Each key has a getter, and some keys also have a setter. Every accessor goes
 * through getIniFile, which opens the file wrapper on first use, so callers only need the shared
 * object from instance(). Values come back as the raw strings the INI layer returns, and a missing
 * key reads as an empty string. A few accessors convert values to int, DateTime or bool, and the
 * two password keys are stored through a reversible digit encoding (CriptografiaAscii on write,
 * DescriptografarAscii on read).
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace ConsoleApplication1 {
    class Configuracao {

        /// <summary>
        /// Shared instance, created by instance() on its first call and then returned on every
        /// later call.
        /// </summary>
        static Configuracao _instance;
        private Ini.IniFile iniFile;

        public static Configuracao instance() {
            if (_instance == null) {
                _instance = new Configuracao();
            }
            return _instance;
        }

        /// <summary>
        /// Builds the IniFile wrapper once and reuses it. The path is the running executable's
        /// folder (Application.StartupPath) plus the file name, so the settings stay with the
        /// install folder whatever the working directory is.
        /// </summary>
        protected Ini.IniFile getIniFile() {
            if (iniFile == null) {
                iniFile = new Ini.IniFile(Application.StartupPath + "\\GALVEFEN_NFe.ini");
            }
            return iniFile;
        }

        /// <summary>
        /// Every key below lives under this one section, and each constant names a key inside it.
        /// </summary>
        private static string SECAO = "NFe";
        private static string CHAVE_CERTIFICADO = "nomeCertificado";
        private static string CHAVE_SERIE_CERTIFICADO = "serieCertificado";
        private static string CHAVE_PRAZO_CERTIFICADO = "prazoCertificado";
        private static string CHAVE_NOME_CSP = "nomeCSP";
        private static string CHAVE_TIPO_CSP = "tipoCSP";

        private static string CHAVE_SENHA_CERTIFICADO = "senhaCertificado";

        private static string CHAVE_LEMBRAR_SENHA = "lembrarSenha";
        private static string CHAVE_PROXY_URL = "proxyURL";
        private static string CHAVE_PROXY_USUARIO = "proxyUsuario";
        private static string CHAVE_PROXY_SENHA = "proxySenha";
        private static string CHAVE_PASTA_NFE = "pastaNFE";
        private static string CHAVE_PASTA_XSD = "pastaXSD";
        private static string CHAVE_ARQUIVOS_XSD = "arquivosXSD";

        private static string CHAVE_STATUSSERVICO_VERSAO = "StatusVersaoXML";
        private static string CHAVE_STATUSSERVICO_URL = "StatusURL";
        private static string CHAVE_ENVIOLOTE_VERSAO = "EnviaVersaoXML";
        private static string CHAVE_ENVIOLOTE_URL = "EnviaURL";
        private static string CHAVE_RESULTADOLOTE_VERSAO = "ResultadoVersaoXML";
        private static string CHAVE_RESULTADOLOTE_URL = "ResultadoURL";
        private static string CHAVE_MODOSCAN = "ModoScan";

        private static string CHAVE_NUMEROLOTE = "NumeroLote";
        private static string CHAVE_TIPOAMBIENTE = "TipoAmbiente";
        private static string CHAVE_NAMESPACE_PORTAL = "PortalFiscal";
        private static string PROTOCOLO_SEGURANCA = "ProtocoloSeguranca";
        

        public string getNomeCertificado() {
            return getIniFile().IniReadValue(SECAO, CHAVE_CERTIFICADO);
        }

        public void setNomeCertificado(string nome) {
            getIniFile().IniWriteValue(SECAO, CHAVE_CERTIFICADO, nome);
        }

        public string getNomeCSP() {
            return getIniFile().IniReadValue(SECAO, CHAVE_NOME_CSP);
        }

        /// <summary>
        /// A missing key reads as an empty string, which int.Parse rejects with a FormatException,
        /// so this key must be written before it is read.
        /// </summary>
        public int getTipoCSP() {
            return int.Parse(getIniFile().IniReadValue(SECAO, CHAVE_TIPO_CSP));
        }

        public void setTipoCSP(int tipo) {
            getIniFile().IniWriteValue(SECAO, CHAVE_TIPO_CSP, tipo.ToString());
        }

        public void setNomeCSP(string nome) {
            getIniFile().IniWriteValue(SECAO, CHAVE_NOME_CSP, nome);
        }

        public string getProxyURL() {
            return getIniFile().IniReadValue(SECAO, CHAVE_PROXY_URL);
        }

        public void setProxyURL(string nome) {
            getIniFile().IniWriteValue(SECAO, CHAVE_PROXY_URL, nome);
        }
                
        public string getProxyUsuario() {
            return getIniFile().IniReadValue(SECAO, CHAVE_PROXY_USUARIO);
        }

        public void setProxyUsuario(string nome) {
            getIniFile().IniWriteValue(SECAO, CHAVE_PROXY_USUARIO, nome);
        }

        /// <summary>
        /// The stored value is the digit string written by setProxySenha. An unset key decodes to
        /// an empty string.
        /// </summary>
        public string getProxySenha() {
            return DescriptografarAscii(getIniFile().IniReadValue(SECAO, CHAVE_PROXY_SENHA));
        }

        
        /// <summary>
        /// The password is encoded before it is written, so the INI file holds digit groups rather
        /// than the typed text; getSenhaCertificado reverses this.
        /// </summary>
        public void setSenhaCertificado(string senha)
        {
            senha = CriptografiaAscii(senha);
            getIniFile().IniWriteValue(SECAO, CHAVE_SENHA_CERTIFICADO, senha);
        }

        public string getSenhaCertificado()
        {
            return DescriptografarAscii(getIniFile().IniReadValue(SECAO, CHAVE_SENHA_CERTIFICADO));
        }    
        

        public void setProxySenha(string nome) {
            nome = CriptografiaAscii(nome);
            getIniFile().IniWriteValue(SECAO, CHAVE_PROXY_SENHA, nome);
        }

        public string getSerieCertificado() {
            return getIniFile().IniReadValue(SECAO, CHAVE_SERIE_CERTIFICADO);
        }

        public void setSerieCertificado(string serie) {
            getIniFile().IniWriteValue(SECAO, CHAVE_SERIE_CERTIFICADO, serie);
        }

        public Nullable<DateTime> getValidadeCertificado() {
            string tempo = getIniFile().IniReadValue(SECAO, CHAVE_PRAZO_CERTIFICADO);
            // A blank or whitespace-only value means no date is stored and yields null. Otherwise
            // the key is read again and parsed by DateTime.Parse under the current culture, which
            // throws on text it cannot parse.
            return (tempo == null || "".Equals(tempo.Trim()) ? null : new Nullable<DateTime>(DateTime.Parse(getIniFile().IniReadValue(SECAO, CHAVE_PRAZO_CERTIFICADO))));
        }

        public void setValidadeCertificado(Nullable<DateTime> data) {
            // null is written as an empty string so the getter returns null again. A date is
            // written through its default ToString in the current-culture format, which matches
            // the parse in getValidadeCertificado.
            getIniFile().IniWriteValue(SECAO, CHAVE_PRAZO_CERTIFICADO, data == null ? "" : ""+data);
        }

        public string getPastaXSD() {
            return getIniFile().IniReadValue(SECAO, CHAVE_PASTA_XSD);
        }

        public void setPastaXSD(String s) {
            getIniFile().IniWriteValue(SECAO, CHAVE_PASTA_XSD, s);
        }

        public string getArquivosXSD(string tipo) {
            // The key is built per type; for example, tipo "lote" reads the key
            // "arquivosXSD.lote".
            return getIniFile().IniReadValue(SECAO, CHAVE_ARQUIVOS_XSD + '.' + tipo);
        }

        public string getPastaNFE() {
            return getIniFile().IniReadValue(SECAO, CHAVE_PASTA_NFE);
        }

        public string getStatusServicoVersao() {
            return getIniFile().IniReadValue(SECAO, CHAVE_STATUSSERVICO_VERSAO);
        }

        public string getStatusServicoURL() {
            return getIniFile().IniReadValue(SECAO, CHAVE_STATUSSERVICO_URL);
        }

        public string getEnvioLoteVersao() {
            return getIniFile().IniReadValue(SECAO, CHAVE_ENVIOLOTE_VERSAO);
        }

        public string getEnvioLoteURL() {
            return getIniFile().IniReadValue(SECAO, CHAVE_ENVIOLOTE_URL);
        }

        public string getResultadoLoteVersao() {
            return getIniFile().IniReadValue(SECAO, CHAVE_RESULTADOLOTE_VERSAO);
        }

        public string getResultadoLoteURL() {
            return getIniFile().IniReadValue(SECAO, CHAVE_RESULTADOLOTE_URL);
        }

        public string getNumeroLote() {
            return getIniFile().IniReadValue(SECAO, CHAVE_NUMEROLOTE);
        }

        public string getTipoAmbiente() {
            return getIniFile().IniReadValue(SECAO, CHAVE_TIPOAMBIENTE);
        }

        public string getNamespacePortal()
        {
            return getIniFile().IniReadValue(SECAO, CHAVE_NAMESPACE_PORTAL);
        }

        public string getModoScan()
        {
            return getIniFile().IniReadValue(SECAO, CHAVE_MODOSCAN);
        }

        /// <summary>
        /// Returns true whenever the key holds any value, including "N", that is, once the
        /// remember-password choice has been saved either way. getLembrarSenha tells which choice
        /// was saved.
        /// </summary>
        public bool ExisteConfiguracaoDeSenhaAutomatica() {
            string lembrarSenha = getIniFile().IniReadValue(SECAO, CHAVE_LEMBRAR_SENHA);

            return !lembrarSenha.Equals("");
        }
 
        public bool getLembrarSenha() {
            string lembrarSenha = getIniFile().IniReadValue(SECAO, CHAVE_LEMBRAR_SENHA);
            // Only the exact value "S" counts as yes; an empty value, "N" or any other text gives
            // false.
            return lembrarSenha == "S";
        }

        public string getProtocoloSeguranca()
        {
            return getIniFile().IniReadValue(SECAO, PROTOCOLO_SEGURANCA);
        }

        /// <summary>
        /// Writes "S" or "N", never an empty value, so after any call
        /// ExisteConfiguracaoDeSenhaAutomatica returns true.
        /// </summary>
        public void setLembrarSenha(bool lembrarSenha) {
            string valor = null;
            if (lembrarSenha) {
                valor = "S";
            } else {
                valor = "N";
            }
            getIniFile().IniWriteValue(SECAO, CHAVE_LEMBRAR_SENHA, valor);
        }

        public void setProtocoloSeguranca(string protocolo)
        {
            getIniFile().IniWriteValue(SECAO, PROTOCOLO_SEGURANCA, protocolo);
        }
        #region "CRIPTOGRAFIA"
        /// <summary>
        /// Faz a criptografia por ASCII
        /// </summary>
        /// <param name="Codigo"></param>
        /// <returns></returns>
        private static string CriptografiaAscii(string Codigo) {
            // ASCII encoding turns characters outside that range into the encoder's replacement
            // byte, and decoding does not recover them.
            System.Text.Encoding enco = System.Text.Encoding.ASCII;

            // Inverte o código que vem por parametro (o último é que ficará o 1º na criptografia)
            string CodigoAux = "";
            for (int i = Codigo.Length - 1; i >= 0; i--) {
                CodigoAux += Codigo.Substring(i, 1);
            }

            string stringCriptografia = "";
            byte[] resultado = enco.GetBytes(CodigoAux);
            foreach (byte b in resultado) {
                // Each byte becomes its decimal text, with one leading zero added when it has
                // fewer than three digits. For example, "ab" reverses to "ba", whose bytes 98 and
                // 97 give "098097".
                stringCriptografia += b.ToString().Length < 3 ? "0" + b.ToString() : b.ToString();
            }
                
            return stringCriptografia;
        }
        
        /// <summary>
        /// Descriptografa o codigo por ASCII
        /// </summary>
        /// <param name="Codigo"></param>
        /// <returns></returns>
        private static string DescriptografarAscii(string Codigo) {
            string Insere0 = "";
            // Undoes CriptografiaAscii in two passes. The first regroups the digits into
            // three-character chunks taken from the end, which reverses their order, and the
            // second turns each chunk into a character.
            int aux = Codigo.Length;

            // Faz a contenação de 3 em 3 após o inverso
            for (int i = Codigo.Length / 3; i > 0; i--) {
                aux -= 3;
                // For "098097", aux goes from 6 to 3 and takes "097", then from 3 to 0 and takes
                // "098", so Insere0 becomes "097098". Once aux is below 3, the chunk is read from
                // position 0.
                Insere0 += Codigo.Substring(aux >= 3 ? aux : 0, 3);
            }

            string descriptografando = "";
            aux = 0;
            // Runs length/3 + 1 times, and the aux guard skips the extra pass. Continuing the
            // example, "097" and "098" become 'a' and 'b', returning "ab". An empty input returns
            // an empty string.
            for (int i = Insere0.Length / 3; i >= 0; i--) {
                if (aux < Insere0.Length) {
                    descriptografando +=
                        Convert.ToChar(
                            Convert.ToInt16(Insere0.Substring(aux, 3))
                            );
                }
                aux += 3;
            }

            return descriptografando;
        }
        #endregion

    }

    
}
