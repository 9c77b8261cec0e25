namespace NameNfeStatusServicoCE {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeStatusServico2CE : NameNfeStatusServico.NfeStatusServico2 { }
}
