/*
 * A Windows Forms dialog that loads certificate stores and cryptographic service providers from
 * Assinatura, preselects the values held by Configuracao, and writes the edited values back when
 * OK is pressed. Choosing a certificate that TokenUtil.IsA3 accepts enables the password fields
 * and narrows the provider list to type 1. Other choices clear and disable those fields. OK runs
 * validaDados first. For such certificates it then checks the password against the token, allowing
 * three attempts per dialog instance, and only then calls gravaDados. InitializeComponent creates
 * the controls, so the constructor must call it before touching any of them.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using ConsoleApplication1.model;

namespace ConsoleApplication1
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using ConsoleApplication1.util;

    /// <summary>
    /// Summary description for DialogoConfiguracao.
    /// </summary>
    public class DialogoConfiguracao : Form
    {
        ComboBox comboCertificados;
        private Label label1;
        private Label lblCopy;
        private Button btnCancelar;
        private Button btnOK;
        /// <summary>
        /// Providers read once in the constructor. The populate helpers and getTipoDeCSP search
        /// this list, so it must be filled before any of them runs.
        /// </summary>
        private List<ProviderNameType> listaDeCsp = null;
        /// <summary>
        /// Attempts left for the token password. It is only decremented, on each failed check in
        /// btnOK_Click, so a new dialog instance starts again at 3.
        /// </summary>
        private int tentativas = 3;
        
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label label4;
        private ComboBox comboCSP;
        private TextBox textProxyURL;
        private Label label5;
        private TextBox textProxyUsuario;
        private Label label6;
        private TextBox textProxySenha;
        private Label label7;
        private Label label3;
        private TextBox txtSenhaCertificado;
        private GroupBox groupBox1;
        private CheckBox cbxLembrarSenha;
        private GroupBox gbxProxy;
        private Label label8;
        private TextBox txtSenhaCertificadoConfirmacao;
        private ErrorProvider erros;

        public DialogoConfiguracao()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
                
            // Loaded before any combo is filled, because the selection below can trigger code that
            // iterates this list.
            listaDeCsp = Assinatura.instance().obterListaCSPs();

            comboCertificados.Items.Clear();
            foreach (string nome in Assinatura.instance().obterListaRepositorios())
            {
                comboCertificados.Items.Add(nome);
            }
            // Setting the index raises comboCertificados_SelectedIndexChanged, which may enable
            // the password fields and filter comboCSP. The full refill below then replaces that
            // filtered list.
            selecionaItemCombo(comboCertificados, Configuracao.instance().getNomeCertificado());



            comboCSP.Items.Clear();
            // The blank first entry lets the provider be left unselected. getTipoDeCSP returns -1
            // for it unless some provider has an empty name.
            comboCSP.Items.Add("");
            foreach (ProviderNameType provedor in listaDeCsp)
            {
                comboCSP.Items.Add(provedor.Name);
            }
        

            selecionaItemCombo(comboCSP, Configuracao.instance().getNomeCSP());


            textProxyURL.Text = Configuracao.instance().getProxyURL();
            textProxyUsuario.Text = Configuracao.instance().getProxyUsuario();
            textProxySenha.Text = Configuracao.instance().getProxySenha();
            // Both fields get the stored password, so a remembered password passes the match check
            // in validaDados without retyping.
            txtSenhaCertificado.Text = Configuracao.instance().getSenhaCertificado();
            txtSenhaCertificadoConfirmacao.Text = Configuracao.instance().getSenhaCertificado();

            //lembrar da senha.
            if (txtSenhaCertificado.Text != string.Empty)
            {
                // A non-empty stored password means it was remembered, so the box is ticked and
                // gravaDados keeps it on the next save.
                cbxLembrarSenha.Checked = true;
            }

        }

        private void populaComboCSP()
        {
            //popula comboCSP
            comboCSP.Items.Clear();
            foreach (ProviderNameType provedor in listaDeCsp)
            {
                comboCSP.Items.Add(provedor.Name);
            }

        }


        /// <summary>
        /// Lists only providers whose Type equals tipoDeProvedor. Unlike the constructor, it adds
        /// no blank entry.
        /// </summary>
        private void populaComboCSP(int tipoDeProvedor)
        {
            //popula comboCSP
            comboCSP.Items.Clear();
            foreach (ProviderNameType provedor in listaDeCsp)
            {
                if (provedor.Type == tipoDeProvedor)
                {
                    comboCSP.Items.Add(provedor.Name);
                }
            }

        }


        private static void selecionaItemCombo(ComboBox combo, string texto)
        {
            // IndexOf matches items exactly through Equals. No match yields -1, which clears the
            // selection instead of throwing.
            combo.SelectedIndex = combo.Items.IndexOf(texto);
        }



        private void DialogoConfiguracao_Shown(object sender, EventArgs e)
        {
            this.BringToFront();
            // The year comes from the local clock each time the form is shown.
            lblCopy.Text = "©" + DateTime.Now.ToString("yyyy") + " - GALVEFEN Informática.";
        }

        private void btnCancelar_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (!validaDados())
            { //encerra a validação e retorna para tela
                return;
            }

            //esta bloco valida se esta é a ultima tentativa
            try
            {
                // Attempt counting applies only to certificates TokenUtil.IsA3 accepts. Other
                // certificates go straight to gravaDados.
                if (TokenUtil.IsA3(comboCertificados.Text))
                {
                    // At 0 nothing is checked or saved.
                    if (tentativas < 1)
                    {
                        MessageBox.Show("Não há mais tentativas disponíveis. \nSeu token está bloqueado e inutilizado. \nNão há como utilizá-lo para assinaturas digitais.", "Atenção:", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }

                    // Trace: with tentativas at 3 or 2, podeAssinar is false and the password is
                    // checked at once. With 1, the user is asked first, and answering Yes sets
                    // podeAssinar to false so the check still runs.
                    bool podeAssinar = (tentativas == 1);

                    if (podeAssinar)
                    {
                        DialogResult result = MessageBox.Show("Esta é a sua ultima tentativa de verificação de senha. \nCaso a senha esteja incorreta seu token será bloqueado e o certificado inutilizado. \nDeseja continuar?", "Atenção:", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (result == DialogResult.No)
                        {
                            return;
                        }
                        else
                        {
                            podeAssinar = false;
                        }
                    }

                    if (!podeAssinar)
                    {
                        // The provider type comes from getTipoDeCSP on the current comboCSP text,
                        // which validaDados may have just changed.
                        if (!TokenUtil.ValidaSenhaDoToken(comboCertificados.Text, txtSenhaCertificado.Text, getTipoDeCSP(comboCSP.Text), comboCSP.Text))
                        {
                            // Example: a third wrong password takes the count from 1 to 0, so the
                            // message reports 0 and the next OK stops at the check above.
                            tentativas--;
                            MessageBox.Show("Não foi possível validar o certificado com a senha informada. \nVocê ainda tem " + tentativas + " tentativas. \nCaso digite errado em todas a tentativas, seu certificado será bloqueado e inutilizado.", "Atenção:", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                    }

                }
                
                //grava configurações no sistema
                gravaDados();
                MessageBox.Show("Configurações salvas com sucesso!", "Atenção:", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            }
            catch (Exception ex)
            {
                // Exceptions from gravaDados, including those raised while reading the
                // certificate, land here and leave the dialog open.
                MessageBox.Show("Não foi possível salvar as configurações.\n" + ex.Message, "Atenção:", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// A password is kept only for a token certificate with the remember box ticked. In every
        /// other case the stored password is blanked. Exceptions reach btnOK_Click, which shows
        /// them.
        /// </summary>
        private void gravaDados()
        {
            try
            {
                Configuracao.instance().setNomeCertificado(comboCertificados.Text);

                if (TokenUtil.IsA3(comboCertificados.Text))
                {
                    if (cbxLembrarSenha.Checked)
                    {
                        Configuracao.instance().setSenhaCertificado(txtSenhaCertificado.Text);
                        Configuracao.instance().setLembrarSenha(true);
                    }
                    else
                    {
                        Configuracao.instance().setSenhaCertificado("");
                        Configuracao.instance().setLembrarSenha(false);
                    }
                }
                else
                {
                    //apaga senha armazenada
                    Configuracao.instance().setSenhaCertificado("");
                    Configuracao.instance().setLembrarSenha(false);
                }

                // Name and type are stored together. A name not found in listaDeCsp stores type
                // -1.
                Configuracao.instance().setNomeCSP(comboCSP.Text);
                Configuracao.instance().setTipoCSP(getTipoDeCSP(comboCSP.Text));

                Configuracao.instance().setProxyURL(textProxyURL.Text);
                Configuracao.instance().setProxyUsuario(textProxyUsuario.Text);
                Configuracao.instance().setProxySenha(textProxySenha.Text);

                //obtem os dados do certificado para armazenar informações importantes

                X509Certificate2 certificado = Assinatura.instance().getCertificado();
                // Every other setting has already been passed to Configuracao, so an exception
                // from here on leaves those values set while btnOK_Click reports an error.
                Configuracao.instance().setSerieCertificado(certificado.SerialNumber);
                Configuracao.instance().setValidadeCertificado(certificado.NotAfter); //somente para exibir com alertas

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Stops at the first failing check, after marking that field in erros and focusing it.
        /// Certificates rejected by IsA3 pass with no checks. A missing valid provider only adds a
        /// warning and still returns true.
        /// </summary>
        private bool validaDados()
        {
            //Começando as validações.
            Console.WriteLine("Limpa Erros");
            erros.Clear();

            Console.WriteLine("Verifica se é A3.");
            if (TokenUtil.IsA3(comboCertificados.Text))
            {
                Console.WriteLine("Verifica Senha em branco");
                if (txtSenhaCertificado.Text == string.Empty)
                {
                    erros.SetError(txtSenhaCertificado, "Informe a senha do certificado");
                    txtSenhaCertificado.Focus();
                    return false;
                }

                Console.WriteLine("Valida senha digitada (tamanho)");
                // This overload returns an empty string for an acceptable password, otherwise the
                // message to show.
                string msg = TokenUtil.ValidaSenhaDoToken(txtSenhaCertificado.Text);
                if (msg != string.Empty)
                {
                    erros.SetError(txtSenhaCertificado, msg);
                    txtSenhaCertificado.Focus();
                    return false;
                }

                Console.WriteLine("Valida senha confirmacao informada");
                msg = TokenUtil.ValidaSenhaDoToken(txtSenhaCertificadoConfirmacao.Text);
                if (msg != string.Empty)
                {
                    erros.SetError(txtSenhaCertificadoConfirmacao, msg);
                    txtSenhaCertificadoConfirmacao.Focus();
                    return false;
                }

                Console.WriteLine("Compara senhas");
                // ComparaSenha shows its own warning box and error mark. On a mismatch the user
                // sees that box, then the text set below replaces its error.
                if (!ComparaSenha(txtSenhaCertificado.Text, txtSenhaCertificadoConfirmacao.Text))
                {
                    erros.SetError(txtSenhaCertificadoConfirmacao, "A senha informada não confere.");
                    txtSenhaCertificadoConfirmacao.Focus();
                    return false;
                }

                Console.WriteLine("Busca CSP Valido");
                // A found provider is selected in comboCSP, which changes the type that
                // btnOK_Click uses for the token check and gravaDados stores.
                ProviderNameType cspValido = TokenUtil.getCspValido(txtSenhaCertificado.Text);
                if (cspValido != null)
                {
                    selecionaItemCombo(comboCSP, cspValido.Name);
                }
                else
                {
                    // Only a warning: validation still succeeds with whatever provider is
                    // selected.
                    erros.SetError(comboCSP, "Nenhum CSP disponível é valido para o certificado selecionado. Não será possível armazenar a senha.");
                }
            }

            return true;
        }

        /// <summary>
        /// Also runs when the constructor preselects the saved certificate.
        /// </summary>
        private void comboCertificados_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (TokenUtil.IsA3(comboCertificados.Text))
            {
                habilitaCamposDeSenhaA3(true);
                populaComboCSP(1);
                
            }
            else
            {
                habilitaCamposDeSenhaA3(false);
                // Clearing both fields and the box leaves no password for gravaDados to store for
                // this certificate.
                txtSenhaCertificado.Clear();
                txtSenhaCertificadoConfirmacao.Clear();
                cbxLembrarSenha.Checked = false;
            }
        }

        /// <summary>
        /// Habilitar ou não a edição dos campos de senha do certificado
        /// </summary>
        /// <param name="opcao"></param>
        private void habilitaCamposDeSenhaA3(bool opcao)
        {
            this.txtSenhaCertificado.Enabled = opcao;
            this.txtSenhaCertificadoConfirmacao.Enabled = opcao;
            this.cbxLembrarSenha.Enabled = opcao;
        }

        private int getTipoDeCSP(string nomeDoCsp)
        {
            // Stays -1 when no name equals nomeDoCsp. If names repeat, the first match wins.
            int tipoDeCSP = -1;
            foreach (ProviderNameType provedor in listaDeCsp)
            {
                if (provedor.Name.Equals(nomeDoCsp))
                {
                    tipoDeCSP = provedor.Type;
                    break;
                }
            }
            return tipoDeCSP;
        }

        private void txtSenhaCertificadoConfirmacao_Leave(object sender, EventArgs e)
        {
            // The result is ignored. The call runs for its effects: a mismatch on leaving the box
            // shows a warning, marks the field and pulls focus back to it.
            ComparaSenha(txtSenhaCertificado.Text, txtSenhaCertificadoConfirmacao.Text);
        }

        private bool ComparaSenha(string original, string confirmacao)
        {
            if (!original.Equals(confirmacao))
            {
                erros.SetError(txtSenhaCertificadoConfirmacao, "A senha não confere! Digite-a novamente.");
                MessageBox.Show("A senha está divergente.", "Atenção:", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                txtSenhaCertificadoConfirmacao.Focus();
                return false;
            }

            // Clears every mark in erros, not just this field's, so a match also removes marks
            // that validaDados set on other controls.
            erros.Clear();
            return true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.comboCertificados = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblCopy = new System.Windows.Forms.Label();
            this.btnCancelar = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.comboCSP = new System.Windows.Forms.ComboBox();
            this.textProxyURL = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textProxyUsuario = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.textProxySenha = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtSenhaCertificado = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtSenhaCertificadoConfirmacao = new System.Windows.Forms.TextBox();
            this.cbxLembrarSenha = new System.Windows.Forms.CheckBox();
            this.gbxProxy = new System.Windows.Forms.GroupBox();
            this.erros = new System.Windows.Forms.ErrorProvider(this.components);
            this.groupBox1.SuspendLayout();
            this.gbxProxy.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.erros)).BeginInit();
            this.SuspendLayout();
            // 
            // comboCertificados
            // 
            this.comboCertificados.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboCertificados.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboCertificados.FormattingEnabled = true;
            this.comboCertificados.Location = new System.Drawing.Point(15, 40);
            this.comboCertificados.Name = "comboCertificados";
            this.comboCertificados.Size = new System.Drawing.Size(438, 21);
            this.comboCertificados.TabIndex = 0;
            this.comboCertificados.SelectedIndexChanged += new System.EventHandler(this.comboCertificados_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(126, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Selecione um certificado:";
            // 
            // lblCopy
            // 
            this.lblCopy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblCopy.AutoSize = true;
            this.lblCopy.Location = new System.Drawing.Point(12, 297);
            this.lblCopy.Name = "lblCopy";
            this.lblCopy.Size = new System.Drawing.Size(41, 13);
            this.lblCopy.TabIndex = 2;
            this.lblCopy.Text = "lblCopy";
            // 
            // btnCancelar
            // 
            this.btnCancelar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancelar.Location = new System.Drawing.Point(421, 292);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new System.Drawing.Size(75, 23);
            this.btnCancelar.TabIndex = 8;
            this.btnCancelar.Text = "&Cancelar";
            this.btnCancelar.UseVisualStyleBackColor = true;
            this.btnCancelar.Click += new System.EventHandler(this.btnCancelar_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(340, 292);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 68);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(291, 13);
            this.label4.TabIndex = 23;
            this.label4.Text = "Provedor de Serviço de Criptografia do certificado (CSP) A3:";
            // 
            // comboCSP
            // 
            this.comboCSP.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboCSP.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboCSP.FormattingEnabled = true;
            this.comboCSP.Location = new System.Drawing.Point(15, 84);
            this.comboCSP.Name = "comboCSP";
            this.comboCSP.Size = new System.Drawing.Size(438, 21);
            this.comboCSP.TabIndex = 1;
            // 
            // textProxyURL
            // 
            this.textProxyURL.Location = new System.Drawing.Point(139, 19);
            this.textProxyURL.Name = "textProxyURL";
            this.textProxyURL.Size = new System.Drawing.Size(326, 20);
            this.textProxyURL.TabIndex = 4;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(11, 22);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(81, 13);
            this.label5.TabIndex = 25;
            this.label5.Text = "Endereço proxy";
            // 
            // textProxyUsuario
            // 
            this.textProxyUsuario.Location = new System.Drawing.Point(139, 45);
            this.textProxyUsuario.Name = "textProxyUsuario";
            this.textProxyUsuario.Size = new System.Drawing.Size(122, 20);
            this.textProxyUsuario.TabIndex = 5;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(11, 48);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(71, 13);
            this.label6.TabIndex = 27;
            this.label6.Text = "Usuário proxy";
            // 
            // textProxySenha
            // 
            this.textProxySenha.Location = new System.Drawing.Point(343, 45);
            this.textProxySenha.Name = "textProxySenha";
            this.textProxySenha.PasswordChar = '*';
            this.textProxySenha.Size = new System.Drawing.Size(122, 20);
            this.textProxySenha.TabIndex = 6;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(266, 48);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(66, 13);
            this.label7.TabIndex = 29;
            this.label7.Text = "Senha proxy";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 113);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(122, 13);
            this.label3.TabIndex = 31;
            this.label3.Text = "Senha do Certificado A3";
            // 
            // txtSenhaCertificado
            // 
            this.txtSenhaCertificado.Enabled = false;
            this.txtSenhaCertificado.Location = new System.Drawing.Point(15, 129);
            this.txtSenhaCertificado.MaxLength = 15;
            this.txtSenhaCertificado.Name = "txtSenhaCertificado";
            this.txtSenhaCertificado.PasswordChar = '*';
            this.txtSenhaCertificado.Size = new System.Drawing.Size(122, 20);
            this.txtSenhaCertificado.TabIndex = 2;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.txtSenhaCertificadoConfirmacao);
            this.groupBox1.Controls.Add(this.cbxLembrarSenha);
            this.groupBox1.Controls.Add(this.comboCSP);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.comboCertificados);
            this.groupBox1.Controls.Add(this.txtSenhaCertificado);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Location = new System.Drawing.Point(15, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(480, 182);
            this.groupBox1.TabIndex = 32;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Informações do Certificado";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(181, 113);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(129, 13);
            this.label8.TabIndex = 34;
            this.label8.Text = "Confirmação da senha A3";
            // 
            // txtSenhaCertificadoConfirmacao
            // 
            this.txtSenhaCertificadoConfirmacao.Enabled = false;
            this.txtSenhaCertificadoConfirmacao.Location = new System.Drawing.Point(184, 129);
            this.txtSenhaCertificadoConfirmacao.MaxLength = 15;
            this.txtSenhaCertificadoConfirmacao.Name = "txtSenhaCertificadoConfirmacao";
            this.txtSenhaCertificadoConfirmacao.PasswordChar = '*';
            this.txtSenhaCertificadoConfirmacao.Size = new System.Drawing.Size(122, 20);
            this.txtSenhaCertificadoConfirmacao.TabIndex = 3;
            this.txtSenhaCertificadoConfirmacao.Leave += new System.EventHandler(this.txtSenhaCertificadoConfirmacao_Leave);
            // 
            // cbxLembrarSenha
            // 
            this.cbxLembrarSenha.AutoSize = true;
            this.cbxLembrarSenha.Enabled = false;
            this.cbxLembrarSenha.Location = new System.Drawing.Point(16, 157);
            this.cbxLembrarSenha.Name = "cbxLembrarSenha";
            this.cbxLembrarSenha.Size = new System.Drawing.Size(264, 17);
            this.cbxLembrarSenha.TabIndex = 4;
            this.cbxLembrarSenha.Text = "Desejo memorizar a senha para transações futuras";
            this.cbxLembrarSenha.UseVisualStyleBackColor = true;
            // 
            // gbxProxy
            // 
            this.gbxProxy.Controls.Add(this.textProxyURL);
            this.gbxProxy.Controls.Add(this.label5);
            this.gbxProxy.Controls.Add(this.label7);
            this.gbxProxy.Controls.Add(this.textProxySenha);
            this.gbxProxy.Controls.Add(this.label6);
            this.gbxProxy.Controls.Add(this.textProxyUsuario);
            this.gbxProxy.Location = new System.Drawing.Point(15, 205);
            this.gbxProxy.Name = "gbxProxy";
            this.gbxProxy.Size = new System.Drawing.Size(479, 73);
            this.gbxProxy.TabIndex = 33;
            this.gbxProxy.TabStop = false;
            this.gbxProxy.Text = "Configurações do proxy";
            // 
            // erros
            // 
            this.erros.ContainerControl = this;
            // 
            // DialogoConfiguracao
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(508, 322);
            this.Controls.Add(this.gbxProxy);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancelar);
            this.Controls.Add(this.lblCopy);
            this.KeyPreview = true;
            this.Name = "DialogoConfiguracao";
            this.Text = "Configuração Assinatura NF-e";
            this.Shown += new System.EventHandler(this.DialogoConfiguracao_Shown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.gbxProxy.ResumeLayout(false);
            this.gbxProxy.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.erros)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }


}
