namespace NameNfeStatusServicoSP {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeStatusServico2SP : NameNfeStatusServico.NfeStatusServico2 { }
}
