using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
namespace DalteLin.ELBENEXCardManagementService
{

    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://ps.alvaza.com/xsd")]
    public class PSRegions : PSResponse
    {
        private PSRegion[] regionsField;

        [XmlElementAttribute("regions", IsNullable = true, Order = 0)]
        public PSRegion[] regions
        {
            get
            {
                return this.regionsField;
            }
            set
            {
                this.regionsField = value;
                this.RaisePropertyChanged("regions");
            }
        }
    }


    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://ps.alvaza.com/xsd")]
    public class PSRegion : PSResponse
    {

        private int regionIdField;

        private bool regionIdFieldSpecified;

        private string regionNameField;

        [XmlElementAttribute(Order = 0)]
        public int regionId
        {
            get
            {
                return this.regionIdField;
            }
            set
            {
                this.regionIdField = value;
                this.RaisePropertyChanged("regionId");
            }
        }

        [XmlIgnoreAttribute()]
        public bool regionIdSpecified
        {
            get
            {
                return this.regionIdFieldSpecified;
            }
            set
            {
                this.regionIdFieldSpecified = value;
                this.RaisePropertyChanged("regionIdSpecified");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 1)]
        public string regionName
        {
            get
            {
                return this.regionNameField;
            }
            set
            {
                this.regionNameField = value;
                this.RaisePropertyChanged("regionName");
            }
        }
    }
}
