namespace NameNfeRecepcaoBA {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeAutorizacaoBA4 : NameNfeRecepcao.NfeAutorizacao4 { }
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeAutorizacaoBA : NameNfeRecepcao.NfeAutorizacao { }
}
