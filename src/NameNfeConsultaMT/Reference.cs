namespace NameNfeConsultaMT {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeConsulta2MT : NameNfeConsulta.NfeConsulta2 { }
}
