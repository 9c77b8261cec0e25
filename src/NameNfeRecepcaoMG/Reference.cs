namespace NameNfeRecepcaoMG {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeAutorizacaoMG4 : NameNfeRecepcao.NfeAutorizacao4 { }
}
