namespace NameNfeRecepcaoMT {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeAutorizacaoMT4 : NameNfeRecepcao.NfeAutorizacao4 { }
}
