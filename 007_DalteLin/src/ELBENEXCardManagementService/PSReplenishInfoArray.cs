/*
 * Carries a list of replenishment records as a PSResponse. The list is held in one array property
 * whose setter notifies through RaisePropertyChanged, as the record type does.
 */
namespace DalteLin.ELBENEXCardManagementService
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ps.alvaza.com/xsd")]
    public class PSReplenishInfoArray : PSResponse
    {
        private PSReplenishInfo[] replenishInfoArrayField;

        /// <summary>
        /// With XmlElement instead of XmlArray, each item becomes a repeated replenishInfoArray
        /// element with no wrapper element. A null array writes nothing, and null items become
        /// xsi:nil elements.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute("replenishInfoArray", IsNullable = true, Order = 0)]
        public PSReplenishInfo[] replenishInfoArray
        {
            get
            {
                return this.replenishInfoArrayField;
            }
            set
            {
                this.replenishInfoArrayField = value;
                RaisePropertyChanged("replenishInfoArray");
            }
        }
    }
}
