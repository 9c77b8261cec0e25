/*
 * Validates an XML file against the XSD files configured for a type and collects every schema
 * error rather than stopping at the first. validaArquivo has carregaXSD build a fresh schema set.
 * carregaXSD gets the ';'-separated mask from Configuracao through obtemXSDTipo, and obtemListaXSD
 * matches it against files in the configured folder. The whole file is then read while
 * validationHandler appends each message to the shared erros list. processa wraps this and prints
 * the outcome to the console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace ConsoleApplication1
{
    class ValidaXSD
    {

        private XmlSchemaSet schemas;
        private ValidationEventHandler validationEventHandler;
        /// <summary>
        /// Shared by validationHandler and validaArquivo and cleared at the start of each
        /// validation, so overlapping validations on one instance would mix their messages.
        /// </summary>
        private List<String> erros = new List<string>();

        public ValidaXSD()
        {
         
        }

        public bool processa(string tipo, string nomeArquivo)
        {

            string[] erros = this.validaArquivo(tipo, nomeArquivo);

            // An empty array means no schema errors. A file that is not well-formed makes the
            // reader throw instead.
            if (erros == null || erros.Length == 0)
            {
                Console.WriteLine("Validacao de XSD: OK.");
                return true;
            }
            else
            {
                Console.WriteLine("Validacao de XSD: " + erros.Length + " Erro(s):");
                foreach(String value in erros)
                    Console.WriteLine("\t\t" + value);
                return false;
            }  
         
            
        }
        

        public string[] validaArquivo(string tipo, string nomeArquivo)
        {
            erros.Clear();
            // Schemas are reloaded and recompiled on every call, so configuration changes take
            // effect on the next file.
            carregaXSD(tipo);

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.Schemas.Add(this.schemas);
            settings.ValidationType = ValidationType.Schema;
            settings.ValidationEventHandler += new ValidationEventHandler(validationHandler);

            /* cria um leitor que valida contra os schemas carregados */
            XmlReader validatingReader = XmlReader.Create(nomeArquivo, settings);
            try
            {
                /* read the whole xml file */
                while (validatingReader.Read()) { }
            }
            finally
            {
                validatingReader.Close();
            }
            return erros.ToArray();
        }

        private void carregaXSD(string tipo)
        {

            XmlSchemaSet schemas = new XmlSchemaSet();
            validationEventHandler = new ValidationEventHandler(validationHandler);
            /*obtem lista de arquivos xsd para o tipo descrito */
            FileInfo[] listaXSD = obtemXSDTipo(tipo);

            /* processa cada arquivo encontrado */
            foreach (FileInfo xsd in listaXSD)
            {
                Console.WriteLine("Carregando XSD: " + xsd.FullName);
                XmlTextReader txtSchema = new XmlTextReader(xsd.FullName);
                // A null target namespace lets each XSD use the namespace it declares.
                schemas.Add(null, txtSchema);
                txtSchema.Close();
            }

            /* compila a lista de schemas localizados */
            schemas.Compile();

            this.schemas = schemas;
        }


        private FileInfo[] obtemXSDTipo(string tipo)
        {
            string mascara = Configuracao.instance().getArquivosXSD(tipo);

            // A null or blank mask is treated as a configuration error rather than as "no
            // schemas".
            if (mascara == null || mascara.Trim() == string.Empty)
                throw new Exception("Não foi encontrada a configuração dos XSD's do tipo \"" + tipo + "\"");
            

            return obtemListaXSD(mascara);
        }


        private FileInfo[] obtemListaXSD(String mascara) {

            string pastaXSD = Configuracao.instance().getPastaXSD();
            if (pastaXSD == string.Empty)
                throw new FileNotFoundException("Pasta de XSD's não configurada.");
            

            DirectoryInfo dirInfo = new DirectoryInfo(pastaXSD);


            List<FileInfo> retorno = new List<FileInfo>();


            /* separa por ; */
            foreach (string filtro in mascara.Split(';'))
            {
                // Searches only the folder's top level. Each filter must match at least one file,
                // though the message reports the whole mask. Example: with "a.xsd;b*.xsd", a
                // missing a.xsd throws before b*.xsd is tried.
                FileInfo[] listaFile = dirInfo.GetFiles(filtro);
                if(listaFile.Length==0)
                    throw new FileNotFoundException("Nenhum arquivo encontrado que corresponda à máscara " + mascara);

                foreach (FileInfo fi in listaFile)
                    retorno.Add(fi);
 
            }
            return retorno.ToArray();
        }
        private void validationHandler(object sender, ValidationEventArgs args)
        {
            erros.Add(args.Message);
        }
    }
}
