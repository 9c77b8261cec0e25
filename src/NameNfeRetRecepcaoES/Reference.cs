namespace NameNfeRetRecepcaoES {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeRetAutorizacaoES : NameNfeRetRecepcao.NfeRetAutorizacao { }
}
