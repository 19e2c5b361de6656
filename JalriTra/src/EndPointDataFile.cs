/*
 * Loads the endpoint identity and private certificate from an XML key/value file and decodes each
 * value through SensitiveString. SensitiveString accepts three forms: blank text, a 'plain:'
 * cleartext prefix, or base64 of DPAPI-protected bytes. The constructor loads once; Load can be
 * called again, and it replaces both properties only when it finds both values. SensitiveString
 * also encodes strings back into protected base64 for XML or string output.
 */
using System.Diagnostics;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Xml.Linq;
using System.Linq;
using System;

namespace JalriTra
{
    public class EndPointDataFile : IEndPointDataFile {
        private readonly IFileSystem _fileSystem;

        public EndPointDataFile(IFileSystem fileSystem) {
            _fileSystem = fileSystem;

            // The result of Load is ignored here, so a missing file or key leaves both properties
            // null after construction.
            Load();
        }

        public bool Load() {
            var epCfgContent = _fileSystem.ReadAllText("config/galtanor_endpoint_data.xml", System.Text.Encoding.UTF8);
            // A null read ends the load without touching either property; XDocument.Parse below
            // throws on malformed XML.
            if(epCfgContent == null) return false;

            var xEndPointConfigContent = XDocument.Parse(epCfgContent);

            var epid = ExtractValueFromKey("EndPointId", xEndPointConfigContent);
            if(epid == null) return false;

            var epCert = ExtractValueFromKey("EndPointPrivateCertificate", xEndPointConfigContent);
            if(epCert == null) return false; 
            
            // Both assignments happen only after both values are found, so a failed reload keeps
            // the previous pair.
            EndPointId = epid;
            EndPointPrivateCertificate = epCert;

            return true;
        }

        /// <summary>
        /// Takes the first Key element whose text equals keyName, then the first Value under that
        /// Key's parent. For example,
        /// &lt;Entry&gt;&lt;Key&gt;EndPointId&lt;/Key&gt;&lt;Value&gt;plain:abc&lt;/Value&gt;&lt;/Entry&gt;
        /// yields "abc". A missing key or value yields null through the implicit string conversion.
        /// </summary>
        public static string ExtractValueFromKey(string keyName, XDocument xEndPointConfigContent) {
            var value = xEndPointConfigContent.Descendants("Key")
                .Where(k => k.Value == keyName).FirstOrDefault()?.Parent?.Descendants("Value").FirstOrDefault()?.Value;

            return new SensitiveString().ReadString(value);
        }

        public string EndPointId { get; private set; }
        public string EndPointPrivateCertificate { get; private set; }
    }

    public class SensitiveString : IXmlSerializable
    {
        /// <summary>
        /// Passed as the entropy to both Protect and Unprotect, so stored values decode only with
        /// the same bytes they were protected with.
        /// </summary>
        static byte[] _entropy = { 0, 0, 0, 0, 0, 0 };

        public SensitiveString() : base() { }
        public SensitiveString(string data) : base()
        {
            _data = data;
        }

        string _data;

        public override string ToString() { return _data; }
        public static implicit operator SensitiveString(string data) { return new SensitiveString(data); }
        public static implicit operator string(SensitiveString ss) { return (ss == null) ? null : ss.ToString(); }

        #region IXmlSerializable Members

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the current element's text and decodes it by the same three rules as ReadString;
        /// the two methods must stay in step.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            var rawData = reader.ReadElementContentAsString(reader.Name, "");

            if (string.IsNullOrWhiteSpace(rawData))
            {
                _data = rawData;
                return;
            }

            // We'll use this slightly unorthodox prefix if we ever want to have some cleartext in our config
            string inSecurePrefix = "plain:";

            if (rawData.StartsWith(inSecurePrefix))
            {
                _data = rawData.Replace(inSecurePrefix, "");
                return;
            }



            // A value that is neither blank nor prefixed is treated as base64 of
            // LocalMachine-protected bytes and turned back into text with Encoding.Default.
            _data = System.Text.Encoding.Default.GetString(Unprotect(Convert.FromBase64String(rawData)));
        }
              

        public SensitiveString ReadString(string encryptedData)
        {
            if (string.IsNullOrWhiteSpace(encryptedData))
            {
                _data = encryptedData;
            }
            else
            {
                // We'll use this slightly unorthodox prefix if we ever want to have some cleartext in our config
                string inSecurePrefix = "plain:";

                if (encryptedData.StartsWith(inSecurePrefix))
                {
                    _data = encryptedData.Replace(inSecurePrefix, "");
                }
                else
                {
                    _data = System.Text.Encoding.Default.GetString(Unprotect(Convert.FromBase64String(encryptedData)));
                }
            }

            return this;                 
        }

        /// <summary>
        /// Writes only the protected base64 form, never the plain: form; a null value writes no
        /// text.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            if (_data != null)
            {
                var protectedData = Convert.ToBase64String(Protect(System.Text.Encoding.Default.GetBytes(_data)));
                writer.WriteString(protectedData);
            }
        }

        public string WriteString() {
            if (_data != null) {
                return Convert.ToBase64String(Protect(System.Text.Encoding.Default.GetBytes(_data)));
            } else {
                return string.Empty;
            }
        }

        /// <summary>
        /// LocalMachine scope lets any account on the same machine unprotect the result, but not
        /// another machine. A CryptographicException is traced and turned into null.
        /// </summary>
        static byte[] Protect(byte[] data)
        {
            try
            {
                return ProtectedData.Protect(data, _entropy, DataProtectionScope.LocalMachine);
            }
            catch (CryptographicException e)
            {
                Trace.TraceError(e.Message);
                return null;
            }
        }

        static byte[] Unprotect(byte[] data)
        {
            try
            {
                return ProtectedData.Unprotect(data, _entropy, DataProtectionScope.LocalMachine);
            }
            catch (CryptographicException e)
            {
                Trace.TraceError(e.Message);
                return null;
            }
        }
        #endregion
    }
}
