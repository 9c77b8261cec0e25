namespace NameNFeCancelamentoBA {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeCancelamento2BA : NameNfeCancelamento.NfeCancelamento2 { }
}
