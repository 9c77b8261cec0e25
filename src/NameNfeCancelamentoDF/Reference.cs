namespace NameNfeCancelamentoDF {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeCancelamento2DF : NameNfeCancelamento.NfeCancelamento2 { }
}
