namespace NameNfeConsultaScan {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeConsultaScan : NameNfeConsulta.NfeConsulta2 { }
}
