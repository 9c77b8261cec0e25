namespace NameNfeCancelamentoES {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeCancelamento2ES : NameNfeCancelamento.NfeCancelamento2 { }
}
