/*
 * Base for the SOAP callers below. Each subclass builds a generated client and passes it to
 * prepara, which attaches the signing certificate, an optional authenticated proxy, a five-minute
 * timeout and the endpoint URL; the subclass then sends its XML. Certificate, proxy and CSP
 * settings are read on each call from the Configuracao and Assinatura singletons.
 */
using System;
using System.Web.Services.Protocols;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Configuration;

namespace ConsoleApplication1
{
    abstract class AbstractServicoNFe
    {
        public const string MUTF8 = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";

        public abstract string chamaServico(string strUrl, string sNFeCabecMsg, string sNFeDadosMsg, bool pTest, ref int pProtocoloSeguranca);

        /// <summary>
        /// Must run before each SOAP call, because the certificate and the Url are set only here.
        /// </summary>
        protected void prepara(string strUrl, HttpWebClientProtocol soap)
        {
            X509Certificate2 cert = getCertificado();
            soap.ClientCertificates.Add(cert);

            if (usaProxy())
            {
                String url_proxy = getProxyURL();
                String proxy_usuario = getProxyUsuario();
                String proxy_senha = getProxySenha();
                ICredentials credenciais = new NetworkCredential(proxy_usuario, proxy_senha);
                // True bypasses the proxy for local addresses; no bypass list is given.
                WebProxy prox = new WebProxy(url_proxy, true, null, credenciais);
                soap.Proxy = prox;
            }

            // 300000 ms is five minutes.
            soap.Timeout = 300000;
            soap.UseDefaultCredentials = true;
            soap.Url = strUrl;
        }

        protected string getProxySenha()
        {
            return Configuracao.instance().getProxySenha();
        }

        protected string getProxyUsuario()
        {
            return Configuracao.instance().getProxyUsuario();
        }

        protected bool usaProxy()
        {
            // Only an exactly empty proxy URL turns the proxy off.
            return !"".Equals(getProxyURL());
        }

        protected string getProxyURL()
        {
            return Configuracao.instance().getProxyURL();
        }

        protected X509Certificate2 getCertificado()
        {
            return Assinatura.instance().getCertificado();
        }

        protected string getNomeCsp()
        {
            return Assinatura.instance().getProvedorCSP();
        }

        protected string getPIN()
        {
            return Assinatura.instance().getSenhaCertificado();
        }

        protected int getTipoCsp()
        {
            return Assinatura.instance().getTipoProvedorCSP();
        }
    }
}
