namespace NameNfeRecepcaoGO {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeAutorizacaoGO4 : NameNfeRecepcao.NfeAutorizacao4 { }
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeAutorizacaoGO : NameNfeRecepcao.NfeAutorizacao { }
}
