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
    public class PSConsumerSettings : PSResponse
    {

private PSConsumerSetting[] consumerSettingField;

[XmlElementAttribute("consumerSetting", IsNullable=true, Order=0)]
public PSConsumerSetting[] consumerSetting {
    get {
        return this.consumerSettingField;
    }
    set {
        this.consumerSettingField = value;
        this.RaisePropertyChanged("consumerSetting");
    }
}
    }
}
