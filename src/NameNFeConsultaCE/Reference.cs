namespace NameNFeConsultaCE {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeConsulta2CE : NameNfeConsulta.NfeConsulta2 { }
}
