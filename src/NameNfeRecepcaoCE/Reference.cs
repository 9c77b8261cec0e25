namespace NameNfeRecepcaoCE {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NfeAutorizacaoCE : NameNfeRecepcao.NfeAutorizacao { }
}
