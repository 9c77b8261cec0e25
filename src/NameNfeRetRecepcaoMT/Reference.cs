namespace NameNfeRetRecepcaoMT {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeRetAutorizacaoMT : NameNfeRetRecepcao.NfeRetAutorizacao { }
}
