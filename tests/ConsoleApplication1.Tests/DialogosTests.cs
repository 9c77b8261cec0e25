/*
 * Opens the configuration dialog and the password dialog modally on a separate STA thread through
 * mostra. Each test fills the dialog's private controls through campo and fires its click handlers
 * through chama. It then checks both the ini file, read back from disk through le, and the
 * in-memory Configuracao. Message boxes raised by the handlers are closed automatically and their
 * texts returned, so each test asserts the exact messages shown. The ini path comes from
 * Ambiente.configuracaoNoProcesso, run for each test instance xUnit creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using ConsoleApplication1.view;
using Xunit;

namespace ConsoleApplication1.Tests
{
    /// <summary>
    /// The configuration dialog and the A3 password dialog, opened in this process (under Xvfb)
    /// and driven through their own handlers, on this process's Configuracao (see
    /// Ambiente.configuracaoNoProcesso).
    /// </summary>
    [Collection("Configuracao")]
    public class DialogosTests
    {
        /// <summary>
        /// Bounds how long a dialog may stay open before the timer closes it. With ten more seconds
        /// added, it also bounds how long the test waits for the dialog thread.
        /// </summary>
        static readonly TimeSpan Limite = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Matches private instance members: the dialogs' controls and click handlers, and the
        /// message box's text field.
        /// </summary>
        const BindingFlags Privado = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Ambiente (the throw-away store and its certificates) is touched here, before any X509Store
        /// is opened.
        /// </summary>
        private readonly string ini = Ambiente.configuracaoNoProcesso();

        [Fact]
        public void ConfiguracaoComA1GravaCertificadoEProxy()
        {
            // These values are set in memory before the dialog is created, so its controls start
            // from them.
            var config = Configuracao.instance();
            config.setNomeCertificado(Ambiente.SujeitoA1);
            config.setProxyURL("http://127.0.0.1:3128");
            config.setProxyUsuario("joao");
            config.setProxySenha("segredo");
            config.setSenhaCertificado("4321");
            config.setLembrarSenha(true);

            List<string> mensagens = mostra(() => new DialogoConfiguracao(), dialogo =>
            {
                // The list holds the A3 certificate too, while the configured A1 one is the
                // selected text.
                var certificados = campo<ComboBox>(dialogo, "comboCertificados");
                Assert.Contains(Ambiente.SujeitoA3, certificados.Items.Cast<string>());
                Assert.Equal(Ambiente.SujeitoA1, certificados.Text);
                Assert.Equal(new[] { "" }, campo<ComboBox>(dialogo, "comboCSP").Items.Cast<string>());
                Assert.Equal("http://127.0.0.1:3128", campo<TextBox>(dialogo, "textProxyURL").Text);
                Assert.Equal("joao", campo<TextBox>(dialogo, "textProxyUsuario").Text);
                Assert.Equal("segredo", campo<TextBox>(dialogo, "textProxySenha").Text);
                Assert.Equal("4321", campo<TextBox>(dialogo, "txtSenhaCertificado").Text);

                // Only the proxy fields change. OK then saves and shows one message box, which
                // mostra's timer closes.
                campo<TextBox>(dialogo, "textProxyURL").Text = "http://proxy.teste:8080";
                campo<TextBox>(dialogo, "textProxyUsuario").Text = "maria";
                campo<TextBox>(dialogo, "textProxySenha").Text = "outra";
                chama(dialogo, "btnOK_Click");
            });

            Assert.Equal(new[] { "Configurações salvas com sucesso!" }, mensagens);
            // The serial and expiry stored in the ini are compared with those of the store's
            // certificate. The expiry is compared as its ToString text in this process's culture.
            X509Certificate2 certificado = doRepositorio(Ambiente.SujeitoA1);
            Assert.Equal(Ambiente.SujeitoA1, le("nomeCertificado"));
            Assert.Equal(certificado.SerialNumber, le("serieCertificado"));
            Assert.Equal(certificado.NotAfter.ToString(), le("prazoCertificado"));
            Assert.Equal("http://proxy.teste:8080", le("proxyURL"));
            Assert.Equal("maria", le("proxyUsuario"));
            // The proxy password is stored in the ini in a form other than the typed text, while
            // Configuracao still returns the typed text.
            Assert.NotEqual("outra", le("proxySenha"));
            Assert.Equal("outra", Configuracao.instance().getProxySenha());
            // Saving with the A1 certificate leaves the certificate password blank and
            // lembrarSenha at N, despite the 4321 and true set before the dialog opened.
            Assert.Equal("", le("senhaCertificado"));
            Assert.Equal("N", le("lembrarSenha"));
        }

        [Fact]
        public void ConfiguracaoComA3RecusaSenhaVazia()
        {
            Configuracao.instance().setNomeCertificado(Ambiente.SujeitoA3);
            // A raw copy of the ini, used to show that the refused OK writes nothing.
            string antes = File.ReadAllText(ini);

            List<string> mensagens = mostra(() => new DialogoConfiguracao(), dialogo =>
            {
                var senha = campo<TextBox>(dialogo, "txtSenhaCertificado");
                Assert.True(senha.Enabled);
                chama(dialogo, "btnOK_Click");
                // The refusal is shown on the password box through the ErrorProvider, not in a
                // message box, and the dialog stays open. So the test cancels it itself; otherwise
                // mostra's timer would close it only after Limite and fail the test.
                Assert.Equal("Informe a senha do certificado", campo<ErrorProvider>(dialogo, "erros").GetError(senha));
                Assert.True(dialogo.Visible);
                chama(dialogo, "btnCancelar_Click");
            });

            Assert.Empty(mensagens);
            Assert.Equal(antes, File.ReadAllText(ini));
        }

        [Fact]
        public void SolicitaSenhaLembraOPinSoComQuatroDigitos()
        {
            // The first OK, with only two digits, must write nothing and must leave the window
            // open with DialogResult None. Its only visible effect is the message box.
            string antes = File.ReadAllText(ini);
            DialogResult resultado = DialogResult.None;
            List<string> mensagens = mostra(() => new SolicitaSenha(), janela =>
            {
                campo<CheckBox>(janela, "cbxLembrarSenha").Checked = true;
                campo<TextBox>(janela, "txtSenha").Text = "12";
                chama(janela, "btnOK_Click");
                Assert.True(janela.Visible);
                Assert.Equal(DialogResult.None, janela.DialogResult);
                Assert.Equal(antes, File.ReadAllText(ini));

                // DialogResult is read inside acao, while the window still exists, because mostra
                // disposes it afterwards.
                campo<TextBox>(janela, "txtSenha").Text = "5678";
                chama(janela, "btnOK_Click");
                resultado = janela.DialogResult;
            });

            Assert.Equal(new[] { "A senha deve ter no mínimo 4 dígitos." }, mensagens);
            Assert.Equal(DialogResult.OK, resultado);
            // As with the proxy password, the ini holds the PIN in another form while Configuracao
            // returns it as typed. lembrarSenha is S because the box was checked.
            Assert.NotEqual("5678", le("senhaCertificado"));
            Assert.Equal("5678", Configuracao.instance().getSenhaCertificado());
            Assert.Equal("S", le("lembrarSenha"));
        }

        /// <summary>
        /// Shows the form modally on a thread of its own and runs acao once it is on screen. A
        /// Windows Forms timer of that thread answers each message box, keeping its text (the
        /// private msgbox_text of Mono's MessageBoxForm), and past the limit closes every form, so
        /// a dialog that does not close by itself fails the test instead of hanging it.
        /// </summary>
        static List<string> mostra<T>(Func<T> cria, Action<T> acao) where T : Form
        {
            // These three are written on the dialog thread and read here only after Join has
            // returned.
            var mensagens = new List<string>();
            Exception erro = null;
            bool esgotado = false;
            var thread = new Thread(() =>
            {
                try
                {
                    DateTime inicio = DateTime.Now;
                    // The timer is created on the dialog thread, so its Tick runs in that thread's
                    // message loop. That includes the nested loop of a message box opened by a
                    // handler inside acao, and closing the box lets that handler return.
                    using (var relogio = new System.Windows.Forms.Timer { Interval = 100 })
                    using (T janela = cria())
                    {
                        relogio.Tick += (s, e) =>
                        {
                            // The open forms are copied first because Close changes
                            // Application.OpenForms during the loop.
                            foreach (Form aberta in Application.OpenForms.Cast<Form>().ToList())
                            {
                                // A form with the private msgbox_text field is taken as a message
                                // box: its text is recorded and it is closed at once. Once any
                                // other form has been open past Limite, esgotado is set, and every
                                // form met from then on is closed, which ends ShowDialog.
                                FieldInfo texto = aberta.GetType().GetField("msgbox_text", Privado);
                                if (texto != null)
                                    mensagens.Add((string)texto.GetValue(aberta));
                                else if (DateTime.Now - inicio > Limite)
                                    esgotado = true;
                                if (texto != null || esgotado)
                                    aberta.Close();
                            }
                        };
                        janela.Shown += (s, e) =>
                        {
                            // An exception in acao is kept and the window closed, so ShowDialog
                            // returns and the error reaches the test thread instead of leaving the
                            // dialog open.
                            try { acao(janela); }
                            catch (Exception ex) { erro = ex; janela.Close(); }
                        };
                        relogio.Start();
                        janela.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    // The exception from acao, if any, takes priority over one raised later, for
                    // example by ShowDialog or Dispose.
                    erro = erro ?? ex;
                }
            });
            thread.IsBackground = true;
            // Windows Forms dialogs need a single-threaded apartment. The background flag keeps a
            // thread that never ends from holding the test process open.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(Limite + TimeSpan.FromSeconds(10)), "a janela não fechou");
            // The error is rethrown with its original stack trace, and before the timeout check,
            // so a failed assertion inside acao is what the test reports.
            if (erro != null)
                ExceptionDispatchInfo.Capture(erro).Throw();
            Assert.False(esgotado, "a janela não fechou");
            return mensagens;
        }

        static T campo<T>(object alvo, string nome)
        {
            // Reads a private instance field of the object's own type by name. An unknown name
            // makes GetField return null, and the call then fails with NullReferenceException.
            return (T)alvo.GetType().GetField(nome, Privado).GetValue(alvo);
        }

        static void chama(object alvo, string metodo)
        {
            try
            {
                // Calls a handler as its control would, with a null sender and empty EventArgs.
                // The TargetInvocationException from reflection is unwrapped, so the handler's own
                // exception, or a failing assertion, surfaces unchanged.
                alvo.GetType().GetMethod(metodo, Privado).Invoke(alvo, new object[] { null, EventArgs.Empty });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        string le(string chave)
        {
            // Reads the file again on each call, so it shows what was written to disk rather than
            // what Configuracao holds in memory.
            return new Ini.IniFile(ini).IniReadValue("NFe", chave);
        }

        static X509Certificate2 doRepositorio(string sujeito)
        {
            var store = new X509Store("My", StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                // First throws when no certificate in the current user's My store has exactly this
                // subject. The store is closed either way.
                return store.Certificates.Cast<X509Certificate2>().First(c => c.Subject == sujeito);
            }
            finally
            {
                store.Close();
            }
        }
    }
}
