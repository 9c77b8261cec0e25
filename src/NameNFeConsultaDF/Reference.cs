namespace NameNFeConsultaDF {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeConsulta2DF : NameNfeConsulta.NfeConsulta2 { }
}
