namespace NameNfeRetRecepcaoScan {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeRetAutorizacaoScan : NameNfeRetRecepcao.NfeRetAutorizacao { }
}
