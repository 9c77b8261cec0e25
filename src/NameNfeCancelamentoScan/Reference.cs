namespace NameNfeCancelamentoScan {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeCancelamentoScan : NameNfeCancelamento.NfeCancelamento2 { }
}
