namespace NameNFeCancelamentoCE {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeCancelamento2CE : NameNfeCancelamento.NfeCancelamento2 { }
}
