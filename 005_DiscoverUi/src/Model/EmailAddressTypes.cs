/*
 * Email domains as enum members, each member carrying its full domain name in a Description
 * attribute, readable through reflection or TypeDescriptor.
 */
using System.ComponentModel;

namespace Discover.Ui.Model
{
    public enum EmailAddressTypes
    {
        /// <summary>
        /// ToString gives only the member name, such as gmail; the full domain gmail.com comes from
        /// the Description, so code building a domain must read the attribute.
        /// </summary>
        [Description("yahoo.com")]
        yahoo,
        [Description("gmail.com")]
        gmail,
        [Description("outlook.com")]
        outlook,
        [Description("aol.com")]
        aol,
        [Description("icloud.com")]
        icloud,
        [Description("protonmail.com")]
        protonmail,
        [Description("pm.com")]
        pm,
        [Description("zoho.com")]
        zoho,
        [Description("yandex.com")]
        yandex,
        [Description("titan.com")]
        titan,
        [Description("gmx.com")]
        gmx,
        [Description("mail.com")]
        mail,
        [Description("hotmail.com")]
        hotmail
    }
}
