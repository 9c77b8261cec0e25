namespace NameNfeRecepcaoDF {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeAutorizacaoDF4 : NameNfeRecepcao.NfeAutorizacao4 { }
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeAutorizacaoDF : NameNfeRecepcao.NfeAutorizacao { }
}
