namespace NameNfeInutilizacaoES {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeInutilizacao2ES : NameNfeInutilizacao.NfeInutilizacao2 { }
}
