namespace NameNfeInutilizacaoMT {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeInutilizacao2MT : NameNfeInutilizacao.NfeInutilizacao2 { }
}
