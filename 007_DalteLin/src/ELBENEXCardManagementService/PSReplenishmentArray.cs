using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
namespace DalteLin.ELBENEXCardManagementService {
    [GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://ps.alvaza.com/xsd")]
    public class PSReplenishmentArray : PSResponse
    {

private PSReplenishment[] replenishmentArrayField;

[XmlElementAttribute("replenishmentArray", IsNullable=true, Order=0)]
public PSReplenishment[] replenishmentArray {
    get {
        return this.replenishmentArrayField;
    }
    set {
        this.replenishmentArrayField = value;
        this.RaisePropertyChanged("replenishmentArray");
    }
}
    }
}
