namespace NameNfeCancelamentoSP {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeCancelamento2SP : NameNfeCancelamento.NfeCancelamento2 { }
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeCancelamento2GO : NameNfeCancelamento.NfeCancelamento2 { }
}
