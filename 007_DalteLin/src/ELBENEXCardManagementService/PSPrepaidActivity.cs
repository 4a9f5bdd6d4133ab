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
    public class PSPrepaidActivity : object, System.ComponentModel.INotifyPropertyChanged
    {

        private string address1Field;

        private string address2Field;

        private string cardField;

        private string cityField;

        private string countryField;

        private string currencyCdField;

        private System.Nullable<System.DateTime> dateField;

        private bool dateFieldSpecified;

        private System.Nullable<decimal> discountField;

        private bool discountFieldSpecified;

        private string idField;

        private string locationField;

        private string postalField;

        private System.Nullable<decimal> purchaseField;

        private bool purchaseFieldSpecified;

        private System.Nullable<decimal> replenishField;

        private bool replenishFieldSpecified;

        private string stateField;

        private string typeField;

        [XmlElementAttribute(IsNullable = true, Order = 0)]
        public string address1
        {
            get
            {
                return this.address1Field;
            }
            set
            {
                this.address1Field = value;
                this.RaisePropertyChanged("address1");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 1)]
        public string address2
        {
            get
            {
                return this.address2Field;
            }
            set
            {
                this.address2Field = value;
                this.RaisePropertyChanged("address2");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 2)]
        public string card
        {
            get
            {
                return this.cardField;
            }
            set
            {
                this.cardField = value;
                this.RaisePropertyChanged("card");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 3)]
        public string city
        {
            get
            {
                return this.cityField;
            }
            set
            {
                this.cityField = value;
                this.RaisePropertyChanged("city");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 4)]
        public string country
        {
            get
            {
                return this.countryField;
            }
            set
            {
                this.countryField = value;
                this.RaisePropertyChanged("country");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 5)]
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

        [XmlElementAttribute(DataType = "date", IsNullable = true, Order = 6)]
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

        [XmlElementAttribute(IsNullable = true, Order = 7)]
        public System.Nullable<decimal> discount
        {
            get
            {
                return this.discountField;
            }
            set
            {
                this.discountField = value;
                this.RaisePropertyChanged("discount");
            }
        }

        [XmlIgnoreAttribute()]
        public bool discountSpecified
        {
            get
            {
                return this.discountFieldSpecified;
            }
            set
            {
                this.discountFieldSpecified = value;
                this.RaisePropertyChanged("discountSpecified");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 8)]
        public string id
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

        [XmlElementAttribute(IsNullable = true, Order = 9)]
        public string location
        {
            get
            {
                return this.locationField;
            }
            set
            {
                this.locationField = value;
                this.RaisePropertyChanged("location");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 10)]
        public string postal
        {
            get
            {
                return this.postalField;
            }
            set
            {
                this.postalField = value;
                this.RaisePropertyChanged("postal");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 11)]
        public System.Nullable<decimal> purchase
        {
            get
            {
                return this.purchaseField;
            }
            set
            {
                this.purchaseField = value;
                this.RaisePropertyChanged("purchase");
            }
        }

        [XmlIgnoreAttribute()]
        public bool purchaseSpecified
        {
            get
            {
                return this.purchaseFieldSpecified;
            }
            set
            {
                this.purchaseFieldSpecified = value;
                this.RaisePropertyChanged("purchaseSpecified");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 12)]
        public System.Nullable<decimal> replenish
        {
            get
            {
                return this.replenishField;
            }
            set
            {
                this.replenishField = value;
                this.RaisePropertyChanged("replenish");
            }
        }

        [XmlIgnoreAttribute()]
        public bool replenishSpecified
        {
            get
            {
                return this.replenishFieldSpecified;
            }
            set
            {
                this.replenishFieldSpecified = value;
                this.RaisePropertyChanged("replenishSpecified");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 13)]
        public string state
        {
            get
            {
                return this.stateField;
            }
            set
            {
                this.stateField = value;
                this.RaisePropertyChanged("state");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 14)]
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
