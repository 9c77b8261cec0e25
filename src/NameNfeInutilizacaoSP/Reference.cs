namespace NameNfeInutilizacaoSP {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeInutilizacao2SP : NameNfeInutilizacao.NfeInutilizacao2 { }
}
