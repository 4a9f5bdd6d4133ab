using System.Xml.Serialization;

namespace DalteLin.ELBENEXCardManagementService {
    // The answer types the client names and PSResponse includes; only their return code and message are read.
    [XmlType(Namespace="http://ps.alvaza.com/xsd")] public partial class PSAuthHold : PSResponse { }
    [XmlType(Namespace="http://ps.alvaza.com/xsd")] public partial class PSAuthHoldArray : PSResponse { }
    [XmlType(Namespace="http://ps.alvaza.com/xsd")] public partial class PSChargedCard : PSResponse { }
    [XmlType(Namespace="http://ps.alvaza.com/xsd")] public partial class PSChargedCardArray : PSResponse { }
    [XmlType(Namespace="http://ps.alvaza.com/xsd")] public partial class PSConsumerAccount : PSResponse { }
    [XmlType(Namespace="http://ps.alvaza.com/xsd")] public partial class PSPostalInfo : PSResponse { }
    [XmlType(Namespace="http://ps.alvaza.com/xsd")] public partial class PSPrepaidAccount : PSResponse { }
    [XmlType(Namespace="http://ps.alvaza.com/xsd")] public partial class PSPrepaidAccounts : PSResponse { }
    [XmlType(Namespace="http://ps.alvaza.com/xsd")] public partial class PSPromoCampaign : PSResponse { }
    [XmlType(Namespace="http://ps.alvaza.com/xsd")] public partial class PSPromoCampaigns : PSResponse { }
    [XmlType(Namespace="http://ps.alvaza.com/xsd")] public partial class PSTokenResponse : PSResponse { }
    [XmlType(Namespace="http://ps.alvaza.com/xsd")] public partial class PSUser : PSResponse { }
}
