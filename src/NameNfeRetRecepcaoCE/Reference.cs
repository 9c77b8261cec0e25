namespace NameNfeRetRecepcaoCE {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeRetAutorizacaoCE : NameNfeRetRecepcao.NfeRetAutorizacao { }
}
