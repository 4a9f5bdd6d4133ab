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
    public class PSConsumerSetting : object, System.ComponentModel.INotifyPropertyChanged
    {

        private string converterField;

        private string editorField;

        private string groupField;

        private string labelField;

        private string settingIdField;

        private object valueField;

        [XmlElementAttribute(IsNullable = true, Order = 0)]
        public string converter
        {
            get
            {
                return this.converterField;
            }
            set
            {
                this.converterField = value;
                this.RaisePropertyChanged("converter");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 1)]
        public string editor
        {
            get
            {
                return this.editorField;
            }
            set
            {
                this.editorField = value;
                this.RaisePropertyChanged("editor");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 2)]
        public string group
        {
            get
            {
                return this.groupField;
            }
            set
            {
                this.groupField = value;
                this.RaisePropertyChanged("group");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 3)]
        public string label
        {
            get
            {
                return this.labelField;
            }
            set
            {
                this.labelField = value;
                this.RaisePropertyChanged("label");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 4)]
        public string settingId
        {
            get
            {
                return this.settingIdField;
            }
            set
            {
                this.settingIdField = value;
                this.RaisePropertyChanged("settingId");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 5)]
        public object value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
                this.RaisePropertyChanged("value");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
