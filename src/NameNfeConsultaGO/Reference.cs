namespace NameNfeConsultaGO {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeConsulta2GO : NameNfeConsulta.NfeConsulta2 { }
}
