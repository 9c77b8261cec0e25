namespace NameNfeStatusServicoScan {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeStatusServicoScan : NameNfeStatusServico.NfeStatusServico2 { }
}
