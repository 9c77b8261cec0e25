namespace NameNfeRetRecepcaoGO {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeRetAutorizacaoGO : NameNfeRetRecepcao.NfeRetAutorizacao { }
}
