namespace NameNfeRetRecepcaoSP {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeRetAutorizacaoSP : NameNfeRetRecepcao.NfeRetAutorizacao { }
}
