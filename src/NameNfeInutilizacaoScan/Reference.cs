namespace NameNfeInutilizacaoScan {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeInutilizacaoScan : NameNfeInutilizacao.NfeInutilizacao2 { }
}
