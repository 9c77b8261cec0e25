namespace NameNfeCancelamentoMT {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeCancelamento2MT : NameNfeCancelamento.NfeCancelamento2 { }
}
