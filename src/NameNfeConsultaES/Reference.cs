namespace NameNfeConsultaES {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeConsulta2ES : NameNfeConsulta.NfeConsulta2 { }
}
