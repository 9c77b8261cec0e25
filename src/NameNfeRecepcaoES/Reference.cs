namespace NameNfeRecepcaoES {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeAutorizacaoES4 : NameNfeRecepcao.NfeAutorizacao4 { }
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeAutorizacaoES : NameNfeRecepcao.NfeAutorizacao { }
}
