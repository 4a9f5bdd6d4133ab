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
    [XmlIncludeAttribute(typeof(PSReplenishment))]
    [XmlIncludeAttribute(typeof(PSReplenishmentArray))]
    [XmlIncludeAttribute(typeof(PSConsumerSettings))]
    [XmlIncludeAttribute(typeof(PSPrepaidActivities))]
    [XmlIncludeAttribute(typeof(PSConsumerAccount))]
    [XmlIncludeAttribute(typeof(PSPrepaidAccount))]
    [XmlIncludeAttribute(typeof(PSPrepaidAccounts))]
    [XmlIncludeAttribute(typeof(PSPostalInfo))]
    [XmlIncludeAttribute(typeof(PSUser))]
    [XmlIncludeAttribute(typeof(PSRegion))]
    [XmlIncludeAttribute(typeof(PSRegions))]
    [XmlIncludeAttribute(typeof(PSChargedCard))]
    [XmlIncludeAttribute(typeof(PSChargedCardArray))]
    [XmlIncludeAttribute(typeof(PSAuthHold))]
    [XmlIncludeAttribute(typeof(PSAuthHoldArray))]
    [XmlIncludeAttribute(typeof(PSTokenResponse))]
    [XmlIncludeAttribute(typeof(PSReplenishInfo))]
    [XmlIncludeAttribute(typeof(PSReplenishInfoArray))]
    [XmlIncludeAttribute(typeof(PSPromoCampaign))]
    [XmlIncludeAttribute(typeof(PSPromoCampaigns))]
    [XmlTypeAttribute(Namespace = "http://ps.alvaza.com/xsd")]
    public class PSResponse : object, System.ComponentModel.INotifyPropertyChanged
    {

        private int returnCodeField;

        private bool returnCodeFieldSpecified;

        private string returnMessageField;

        [XmlElementAttribute(Order = 0)]
        public int returnCode
        {
            get
            {
                return this.returnCodeField;
            }
            set
            {
                this.returnCodeField = value;
                this.RaisePropertyChanged("returnCode");
            }
        }

        [XmlIgnoreAttribute()]
        public bool returnCodeSpecified
        {
            get
            {
                return this.returnCodeFieldSpecified;
            }
            set
            {
                this.returnCodeFieldSpecified = value;
                this.RaisePropertyChanged("returnCodeSpecified");
            }
        }

        [XmlElementAttribute(IsNullable = true, Order = 1)]
        public string returnMessage
        {
            get
            {
                return this.returnMessageField;
            }
            set
            {
                this.returnMessageField = value;
                this.RaisePropertyChanged("returnMessage");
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
