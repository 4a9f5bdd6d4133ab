/*
 * Holds one replenishment record sent to and from the card management service as XML. Each element
 * is a public property backed by a private field, and each setter stores the value and then passes
 * the property's name to RaisePropertyChanged, inherited from PSResponse. Every non-string element
 * has a paired bool Specified property. XmlSerializer reads that flag to decide whether to write
 * the element at all, and sets it to true when the element appears in incoming XML.
 */
namespace DalteLin.ELBENEXCardManagementService
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ps.alvaza.com/xsd")]
    public class PSReplenishInfo : PSResponse
    {
        private string currencyCdField;

        private int priorityField;

        /// <summary>
        /// Starts false. Assigning priority does not change it, so a new instance sends no priority
        /// element until the caller also sets prioritySpecified.
        /// </summary>
        private bool priorityFieldSpecified;

        private System.Nullable<decimal> replenishAmountField;

        private bool replenishAmountFieldSpecified;

        private string replenishCardKeyField;

        private string replenishCardNumField;

        private System.Nullable<System.DateTime> replenishDateField;

        private bool replenishDateFieldSpecified;

        private long replenishIdField;

        private bool replenishIdFieldSpecified;

        private System.Nullable<decimal> replenishThreshholdField;

        private bool replenishThreshholdFieldSpecified;

        private int replenishTypeField;

        private bool replenishTypeFieldSpecified;

        /// <summary>
        /// XmlSerializer uses the member name as the element name, and Order fixes its position in
        /// the sequence, so renaming or reordering changes the XML. IsNullable means a null string
        /// is written as an xsi:nil element rather than left out.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(IsNullable = true, Order = 0)]
        public string currencyCd
        {
            get
            {
                return this.currencyCdField;
            }
            set
            {
                this.currencyCdField = value;
                // The notification is raised on every assignment, even when the new value equals
                // the old one.
                RaisePropertyChanged("currencyCd");
            }
        }

        /// <summary>
        /// This is a plain int with no nullable form. If prioritySpecified is false, the element is
        /// skipped, and on read the property keeps 0.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order = 1)]
        public int priority
        {
            get
            {
                return this.priorityField;
            }
            set
            {
                this.priorityField = value;
                RaisePropertyChanged("priority");
            }
        }

        /// <summary>
        /// XmlIgnore keeps this flag out of the XML itself. It only controls whether priority is
        /// written, e.g. priority = 2 with the flag false sends nothing.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool prioritySpecified
        {
            get
            {
                return this.priorityFieldSpecified;
            }
            set
            {
                this.priorityFieldSpecified = value;
                RaisePropertyChanged("prioritySpecified");
            }
        }

        /// <summary>
        /// The element is written only when replenishAmountSpecified is true. A null value is then
        /// written as an xsi:nil element, and a value such as 25.50 is written as its decimal text.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(IsNullable = true, Order = 2)]
        public System.Nullable<decimal> replenishAmount
        {
            get
            {
                return this.replenishAmountField;
            }
            set
            {
                this.replenishAmountField = value;
                RaisePropertyChanged("replenishAmount");
            }
        }

        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool replenishAmountSpecified
        {
            get
            {
                return this.replenishAmountFieldSpecified;
            }
            set
            {
                this.replenishAmountFieldSpecified = value;
                RaisePropertyChanged("replenishAmountSpecified");
            }
        }

        [global::System.Xml.Serialization.XmlElementAttribute(IsNullable = true, Order = 3)]
        public string replenishCardKey
        {
            get
            {
                return this.replenishCardKeyField;
            }
            set
            {
                this.replenishCardKeyField = value;
                RaisePropertyChanged("replenishCardKey");
            }
        }

        [global::System.Xml.Serialization.XmlElementAttribute(IsNullable = true, Order = 4)]
        public string replenishCardNum
        {
            get
            {
                return this.replenishCardNumField;
            }
            set
            {
                this.replenishCardNumField = value;
                RaisePropertyChanged("replenishCardNum");
            }
        }

        /// <summary>
        /// DataType date writes only the calendar day, so any time of day is dropped on
        /// serialization and reads back as midnight.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(DataType = "date", IsNullable = true, Order = 5)]
        public System.Nullable<System.DateTime> replenishDate
        {
            get
            {
                return this.replenishDateField;
            }
            set
            {
                this.replenishDateField = value;
                RaisePropertyChanged("replenishDate");
            }
        }

        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool replenishDateSpecified
        {
            get
            {
                return this.replenishDateFieldSpecified;
            }
            set
            {
                this.replenishDateFieldSpecified = value;
                RaisePropertyChanged("replenishDateSpecified");
            }
        }

        /// <summary>
        /// This is not nullable. When the element is absent, a read leaves replenishId at 0, and
        /// that cannot be told apart from a real id of 0 without checking replenishIdSpecified.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order = 6)]
        public long replenishId
        {
            get
            {
                return this.replenishIdField;
            }
            set
            {
                this.replenishIdField = value;
                RaisePropertyChanged("replenishId");
            }
        }

        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool replenishIdSpecified
        {
            get
            {
                return this.replenishIdFieldSpecified;
            }
            set
            {
                this.replenishIdFieldSpecified = value;
                RaisePropertyChanged("replenishIdSpecified");
            }
        }

        /// <summary>
        /// The element name comes from this property name exactly as spelled, so any rename changes
        /// which element is read and written.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(IsNullable = true, Order = 7)]
        public System.Nullable<decimal> replenishThreshhold
        {
            get
            {
                return this.replenishThreshholdField;
            }
            set
            {
                this.replenishThreshholdField = value;
                RaisePropertyChanged("replenishThreshhold");
            }
        }

        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool replenishThreshholdSpecified
        {
            get
            {
                return this.replenishThreshholdFieldSpecified;
            }
            set
            {
                this.replenishThreshholdFieldSpecified = value;
                RaisePropertyChanged("replenishThreshholdSpecified");
            }
        }

        /// <summary>
        /// Order 8 makes this the last element of the record. Like priority, it is an int that
        /// falls back to 0 when replenishTypeSpecified is false.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order = 8)]
        public int replenishType
        {
            get
            {
                return this.replenishTypeField;
            }
            set
            {
                this.replenishTypeField = value;
                RaisePropertyChanged("replenishType");
            }
        }

        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool replenishTypeSpecified
        {
            get
            {
                return this.replenishTypeFieldSpecified;
            }
            set
            {
                this.replenishTypeFieldSpecified = value;
                RaisePropertyChanged("replenishTypeSpecified");
            }
        }
    }
}
