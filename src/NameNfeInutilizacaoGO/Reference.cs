namespace NameNfeInutilizacaoGO {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeInutilizacao2GO : NameNfeInutilizacao.NfeInutilizacao2 { }
}
