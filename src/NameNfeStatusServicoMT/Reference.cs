namespace NameNfeStatusServicoMT {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeStatusServico2MT : NameNfeStatusServico.NfeStatusServico2 { }
}
