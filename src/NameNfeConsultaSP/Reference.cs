namespace NameNfeConsultaSP {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeConsulta2SP : NameNfeConsulta.NfeConsulta2 { }
}
