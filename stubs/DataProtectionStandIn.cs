// Stand-in for Windows' DPAPI settings protection ("DataProtectionConfigurationProvider"), which
// Mono lacks. App.config registers it under that name, so LocalConfigDao protects and reads the
// user settings section unchanged. It wraps ProtectedData, which Mono implements.
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace PANRServ.Stubs
{
    public class DataProtectionStandIn : ProtectedConfigurationProvider
    {
        public override XmlNode Encrypt(XmlNode node)
        {
            var cipher = ProtectedData.Protect(Encoding.UTF8.GetBytes(node.OuterXml), null, DataProtectionScope.CurrentUser);
            return LoadNode("<EncryptedData><CipherData><CipherValue>" + Convert.ToBase64String(cipher) + "</CipherValue></CipherData></EncryptedData>");
        }

        public override XmlNode Decrypt(XmlNode encryptedNode)
        {
            var cipher = Convert.FromBase64String(encryptedNode.SelectSingleNode("descendant-or-self::CipherValue").InnerText);
            return LoadNode(Encoding.UTF8.GetString(ProtectedData.Unprotect(cipher, null, DataProtectionScope.CurrentUser)));
        }

        private static XmlNode LoadNode(string xml)
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(xml);
            return document.DocumentElement;
        }
    }
}
