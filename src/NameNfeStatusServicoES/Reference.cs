namespace NameNfeStatusServicoES {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeStatusServico2ES : NameNfeStatusServico.NfeStatusServico2 { }
}
