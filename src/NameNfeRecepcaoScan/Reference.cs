namespace NameNfeRecepcaoScan {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeAutorizacaoScan : NameNfeRecepcao.NfeAutorizacao { }
}
