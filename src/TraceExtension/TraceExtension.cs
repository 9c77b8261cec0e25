/*
 * SOAP extension that logs each request and response of the annotated proxy calls by placing a
 * memory buffer between the serializer and the network stream. ChainStream hands the serializer
 * the buffer. After serialization the buffer is logged and copied to the network stream. Before
 * deserialization the network data is copied into the buffer, logged and rewound so the reader
 * gets it whole.
 */
using System;
using System.IO;
using System.Text;
using System.Web.Services.Protocols;
using ConsoleApplication1;

namespace TraceExtension
{
	/// <summary>
	/// Grava cada requisição e resposta SOAP no log indicado por NomeArquivoNFEUtil.getLogSOAP()
	/// (nada é gravado quando a pasta de NFe não está configurada).
	/// </summary>
	public class TraceExtension : SoapExtension
	{
		private Stream streamOriginal;
		private Stream streamNovo;
		private string arquivoLog;

		public override Stream ChainStream(Stream stream)
		{
			streamOriginal = stream;
			streamNovo = new MemoryStream();
			return streamNovo;
		}

		public override object GetInitializer(LogicalMethodInfo methodInfo, SoapExtensionAttribute attribute)
		{
			return null;
		}

		public override object GetInitializer(Type serviceType)
		{
			return null;
		}

		public override void Initialize(object initializer)
		{
			arquivoLog = NomeArquivoNFEUtil.instance().getLogSOAP();
		}

		public override void ProcessMessage(SoapMessage message)
		{
			switch (message.Stage)
			{
				case SoapMessageStage.AfterSerialize:
					// Each rewind is needed because logging reads to the end; without the second,
					// nothing would reach the network or the deserializer.
					streamNovo.Position = 0;
					gravaLog("Requisição " + message.Action, streamNovo);
					streamNovo.Position = 0;
					copia(streamNovo, streamOriginal);
					break;
				case SoapMessageStage.BeforeDeserialize:
					copia(streamOriginal, streamNovo);
					streamNovo.Position = 0;
					gravaLog("Resposta " + message.Action, streamNovo);
					streamNovo.Position = 0;
					break;
			}
		}

		private void gravaLog(string titulo, Stream conteudo)
		{
			if (arquivoLog == string.Empty)
			{
				return;
			}
			// The reader is not disposed, since disposing it would close the buffer still needed
			// for the copy or deserialization.
			string texto = new StreamReader(conteudo, Encoding.UTF8).ReadToEnd();
			File.AppendAllText(arquivoLog, "----- " + titulo + " em " + DateTime.Now + Environment.NewLine + texto + Environment.NewLine);
		}

		private static void copia(Stream origem, Stream destino)
		{
			origem.CopyTo(destino);
			destino.Flush();
		}
	}
}
