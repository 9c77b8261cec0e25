namespace NameNfeRetRecepcaoDF {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeRetAutorizacaoDF : NameNfeRetRecepcao.NfeRetAutorizacao { }
}
