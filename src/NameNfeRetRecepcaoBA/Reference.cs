namespace NameNfeRetRecepcaoBA {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeRetAutorizacaoBA : NameNfeRetRecepcao.NfeRetAutorizacao { }
}
