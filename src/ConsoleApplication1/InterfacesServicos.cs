using System.Xml;

namespace ConsoleApplication1
{
    /// <summary>Autorização (envio de lote): NameNfeRecepcao.NfeAutorizacao e NfeAutorizacao4.</summary>
    public interface InfeRecepcao
    {
        NameNfeRecepcao.nfeCabecMsg nfeCabecMsgValue { get; set; }
        XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg);
    }

    /// <summary>Retorno da autorização: NameNfeRetRecepcao.NfeRetAutorizacao.</summary>
    public interface InfeRetRecepcao
    {
        NameNfeRetRecepcao.nfeCabecMsg nfeCabecMsgValue { get; set; }
        /// <summary>Layouts anteriores ao 4.00 (com cabeçalho).</summary>
        XmlNode nfeRetAutorizacaoLote(XmlNode nfeDadosMsg);
        /// <summary>Layout 4.00.</summary>
        XmlNode nfeRetAutorizacaoLote4(XmlNode nfeDadosMsg);
    }

    /// <summary>Status do serviço: NameNfeStatusServico.NfeStatusServico2.</summary>
    public interface InfeStatusServico
    {
        NameNfeStatusServico.nfeCabecMsg nfeCabecMsgValue { get; set; }
        /// <summary>Layout 4.00.</summary>
        XmlNode nfeStatusServicoNF(XmlNode nfeDadosMsg);
        /// <summary>Layouts anteriores ao 4.00 (com cabeçalho).</summary>
        XmlNode nfeStatusServicoNF2(XmlNode nfeDadosMsg);
    }

    /// <summary>Consulta protocolo: NameNfeConsulta.NfeConsulta2.</summary>
    public interface InfeConsulta
    {
        NameNfeConsulta.nfeCabecMsg nfeCabecMsgValue { get; set; }
        /// <summary>Layout 4.00.</summary>
        XmlNode nfeConsultaNF(XmlNode nfeDadosMsg);
        /// <summary>Layouts anteriores ao 4.00 (com cabeçalho).</summary>
        XmlNode nfeConsultaNF2(XmlNode nfeDadosMsg);
    }

    /// <summary>Inutilização: NameNfeInutilizacao.NfeInutilizacao2.</summary>
    public interface InfeInutilizacao
    {
        NameNfeInutilizacao.nfeCabecMsg nfeCabecMsgValue { get; set; }
        /// <summary>Layout 4.00.</summary>
        XmlNode nfeInutilizacaoNF(XmlNode nfeDadosMsg);
        /// <summary>Layouts anteriores ao 4.00 (com cabeçalho).</summary>
        XmlNode nfeInutilizacaoNF2(XmlNode nfeDadosMsg);
    }

    /// <summary>Cancelamento: NameNfeCancelamento.NfeCancelamento2.</summary>
    public interface InfeCancelamento
    {
        NameNfeCancelamento.nfeCabecMsg nfeCabecMsgValue { get; set; }
        /// <summary>Layouts anteriores ao 4.00: cancNFe (com cabeçalho).</summary>
        XmlNode nfeCancelamentoNF2(XmlNode nfeDadosMsg);
        /// <summary>Layout 4.00: evento de cancelamento.</summary>
        XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg);
    }

    /// <summary>Recepção de evento (CC-e): CceRecepcao.RecepcaoEvento e RecepcaoEvento4.</summary>
    public interface ICceRecepcao
    {
        XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg);
    }

    /// <summary>Recepção de DPEC: dpecRecepcao.SCERecepcaoRFB.</summary>
    public interface ISCERecepcaoRFB
    {
        XmlNode sceRecepcaoDPEC(XmlNode nfeDadosMsg);
    }

    /// <summary>Consulta de DPEC: dpecConsulta.SCEConsultaRFB.</summary>
    public interface ISCEConsultaRFB
    {
        XmlNode sceConsultaDPEC(XmlNode nfeDadosMsg);
    }
}
