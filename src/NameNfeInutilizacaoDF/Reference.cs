namespace NameNfeInutilizacaoDF {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeInutilizacao2DF : NameNfeInutilizacao.NfeInutilizacao2 { }
}
