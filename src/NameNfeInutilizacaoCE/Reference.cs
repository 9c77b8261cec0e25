namespace NameNfeInutilizacaoCE {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeInutilizacao2CE : NameNfeInutilizacao.NfeInutilizacao2 { }
}
