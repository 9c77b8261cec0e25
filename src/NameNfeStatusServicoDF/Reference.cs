namespace NameNfeStatusServicoDF {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeStatusServico2DF : NameNfeStatusServico.NfeStatusServico2 { }
}
