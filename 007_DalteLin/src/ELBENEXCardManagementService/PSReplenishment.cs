using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
namespace DalteLin.ELBENEXCardManagementService
{
    [GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://ps.alvaza.com/xsd")]
    public class PSReplenishment : PSResponse
    {

        private System.Nullable<decimal> amountField;

        private bool amountFieldSpecified;

        private string chargedCardField;

        private string currencyCdField;

        private System.Nullable<System.DateTime> dateField;

        private bool dateFieldSpecified;

        private long idField;

        private bool idFieldSpecified;

        private string replenishedCardField;

        private string typeField;

        [XmlElementAttribute(IsNullable = true, Order = 0)]
        public System.Nullable<decimal> amount
        {
            get
            {
                return this.amountField;
            }
            set
            {
                this.amountField = value;
                this.RaisePropertyChanged("amount");
            }
        }

        [XmlIgnoreAttribute()]
        public bool amountSpecified
        {
            get
            {
                return this.amountFieldSpecified;
            }
            set
            {
                this.amountFieldSpecified = value;
                this.RaisePropertyChanged("amountSpecified");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 1)]
        public string chargedCard
        {
            get
            {
                return this.chargedCardField;
            }
            set
            {
                this.chargedCardField = value;
                this.RaisePropertyChanged("chargedCard");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 2)]
        public string currencyCd
        {
            get
            {
                return this.currencyCdField;
            }
            set
            {
                this.currencyCdField = value;
                this.RaisePropertyChanged("currencyCd");
            }
        }

        [XmlElementAttribute(DataType = "date", IsNullable = true, Order = 3)]
        public System.Nullable<System.DateTime> date
        {
            get
            {
                return this.dateField;
            }
            set
            {
                this.dateField = value;
                this.RaisePropertyChanged("date");
            }
        }

        [XmlIgnoreAttribute()]
        public bool dateSpecified
        {
            get
            {
                return this.dateFieldSpecified;
            }
            set
            {
                this.dateFieldSpecified = value;
                this.RaisePropertyChanged("dateSpecified");
            }
        }

        [XmlElementAttribute(Order = 4)]
        public long id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
                this.RaisePropertyChanged("id");
            }
        }

        [XmlIgnoreAttribute()]
        public bool idSpecified
        {
            get
            {
                return this.idFieldSpecified;
            }
            set
            {
                this.idFieldSpecified = value;
                this.RaisePropertyChanged("idSpecified");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 5)]
        public string replenishedCard
        {
            get
            {
                return this.replenishedCardField;
            }
            set
            {
                this.replenishedCardField = value;
                this.RaisePropertyChanged("replenishedCard");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 6)]
        public string type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
                this.RaisePropertyChanged("type");
            }
        }
    }
}
