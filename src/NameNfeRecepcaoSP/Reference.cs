namespace NameNfeRecepcaoSP {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeAutorizacaoSP : NameNfeRecepcao.NfeAutorizacao { }
}
