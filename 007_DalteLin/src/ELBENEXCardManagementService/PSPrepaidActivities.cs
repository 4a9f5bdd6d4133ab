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
    public class PSPrepaidActivities : PSResponse
    {

        private System.Nullable<decimal> discountTotalField;

        private bool discountTotalFieldSpecified;

        private PSPrepaidActivity[] prepaidActivitiesField;

        private System.Nullable<decimal> purchaseTotalField;

        private bool purchaseTotalFieldSpecified;

        private System.Nullable<decimal> replenishTotalField;

        private bool replenishTotalFieldSpecified;

        [XmlElementAttribute(IsNullable = true, Order = 0)]
        public System.Nullable<decimal> discountTotal
        {
            get
            {
                return this.discountTotalField;
            }
            set
            {
                this.discountTotalField = value;
                this.RaisePropertyChanged("discountTotal");
            }
        }

        [XmlIgnoreAttribute()]
        public bool discountTotalSpecified
        {
            get
            {
                return this.discountTotalFieldSpecified;
            }
            set
            {
                this.discountTotalFieldSpecified = value;
                this.RaisePropertyChanged("discountTotalSpecified");
            }
        }

        [XmlElementAttribute("prepaidActivities", IsNullable = true, Order = 1)]
        public PSPrepaidActivity[] prepaidActivities
        {
            get
            {
                return this.prepaidActivitiesField;
            }
            set
            {
                this.prepaidActivitiesField = value;
                this.RaisePropertyChanged("prepaidActivities");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 2)]
        public System.Nullable<decimal> purchaseTotal
        {
            get
            {
                return this.purchaseTotalField;
            }
            set
            {
                this.purchaseTotalField = value;
                this.RaisePropertyChanged("purchaseTotal");
            }
        }

        [XmlIgnoreAttribute()]
        public bool purchaseTotalSpecified
        {
            get
            {
                return this.purchaseTotalFieldSpecified;
            }
            set
            {
                this.purchaseTotalFieldSpecified = value;
                this.RaisePropertyChanged("purchaseTotalSpecified");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 3)]
        public System.Nullable<decimal> replenishTotal
        {
            get
            {
                return this.replenishTotalField;
            }
            set
            {
                this.replenishTotalField = value;
                this.RaisePropertyChanged("replenishTotal");
            }
        }

        [XmlIgnoreAttribute()]
        public bool replenishTotalSpecified
        {
            get
            {
                return this.replenishTotalFieldSpecified;
            }
            set
            {
                this.replenishTotalFieldSpecified = value;
                this.RaisePropertyChanged("replenishTotalSpecified");
            }
        }
    }
}
