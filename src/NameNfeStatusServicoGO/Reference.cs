namespace NameNfeStatusServicoGO {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NFeStatusServicoGO4 : NameNfeStatusServico.NfeStatusServico2 { }
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeStatusServico2GO : NameNfeStatusServico.NfeStatusServico2 { }
}
