/*
 * Describes one dashboard operation, plus optional SLS session data, as a data contract that
 * travels between processes as XML. Callers build a request, then pick exactly one Store_ method
 * to set DashboardOp and that operation's fields. SerializeToFile writes the XML, with namespaces
 * stripped, to a fixed per-user path, and DeserializeFromFile reads it back. Because the contract
 * namespace is empty, the stripped XML still matches what DataContractSerializer expects on read.
 * ReplaceXmlData edits one element's text in the raw XML string.
 */
using LicensingDashboard.Models.LicenseService;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace LicensingDashboard.Models.LicenseService
{
    [DataContract(Namespace = "")]
    public partial class LicensingDashboardRequest
    {

        /// <summary>
        /// DataContractSerializer does not run constructors when it reads, so a deserialized
        /// request keeps the protocol value found in its XML rather than this constant.
        /// </summary>
        public LicensingDashboardRequest()
        {
            InterProcessProtocol = _currentInterprocessProtocol;
        }

        /// <summary>
        /// Only this constructor marks the user as logged in. The parameterless one leaves
        /// SLSUser_LoggedIn false and the SLS strings null.
        /// </summary>
        public LicensingDashboardRequest(string slsAuthToken, string slsProfileJSON, string slsUserName, 
            string slsSelectedCompanyKey) : this()
        {
            SLSUser_LoggedIn = true;
            SLSUser_AuthToken = slsAuthToken;
            SLSUser_ProfileJSON = slsProfileJSON;
            SLSUser_Username = slsUserName;
            SLSCompany_Key = slsSelectedCompanyKey;
        }

        const string _currentInterprocessProtocol = "1.0.0";

        [DataMember]
        public string InterProcessProtocol { get; private set;}
        [DataMember]
        public eDashboardOp DashboardOp { get; private set;}

        [DataMember]
        public eGoToFunctionID GoToFunction { get; private set; }

        /// <summary>
        /// With EmitDefaultValue = false, a null string is left out of the XML entirely. The enums
        /// and the bool are always written.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string ServerList { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public string ProductName { get; private set; }

        [DataMember]
        public eLicenseType LicenseType1 { get; private set; }
        [DataMember]
        public eLicenseType LicenseType2 { get; private set; }
        [DataMember]
        public eLicenseType LicenseType3 { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public string SLSUser_AuthToken { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string SLSUser_ProfileJSON { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string SLSUser_Username { get; set; }
        [DataMember]
        public bool SLSUser_LoggedIn { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string SLSCompany_Key { get; set; }

        #region Store data methods

        /// <summary>
        /// Each Store_ method overwrites DashboardOp and only its own fields. Values set by an
        /// earlier Store_ call on the same object stay in place and are serialized too.
        /// </summary>
        public void Store_GoToFunctionInfo(eGoToFunctionID gotoFunction)
        {
            DashboardOp = eDashboardOp.GoToFunction;
            GoToFunction = gotoFunction;
        }

        public void Store_UpdateServerListInfo(string serverList)
        {
            DashboardOp = eDashboardOp.UpdServerList;
            ServerList = serverList;
        }


        public void Store_UpdateLicenseTypeInfo(string productName, eLicenseType newLicenseType)
        {
            DashboardOp = eDashboardOp.UpdLicenseType;
            ProductName = productName;
            LicenseType1 = newLicenseType;
        }

        /// <summary>
        /// The three slots are always filled; unused ones are None, as AddRequest pads them.
        /// </summary>
        public void Store_UpdateLicenseTypeListInfo(string productName,
            eLicenseType newLicType1, eLicenseType newLicType2, eLicenseType newLicType3)
        {
            DashboardOp = eDashboardOp.UpdLicenseTypeList;
            ProductName = productName;
            LicenseType1 = newLicType1;
            LicenseType2 = newLicType2;
            LicenseType3 = newLicType3;
        }


        #endregion // Store data methods

        /// <summary>
        /// The folder is created if it is missing. StreamWriter(path) replaces any earlier request
        /// file instead of appending to it.
        /// </summary>
        public void SerializeToFile()
        {
            var xmlStr = SerializeToString();
            Directory.CreateDirectory(Path.GetDirectoryName(SerializationFileName));
            using (StreamWriter outfile = new StreamWriter(SerializationFileName))
            {
                outfile.Write(xmlStr);
            }
        }

        /// <summary>
        /// Serializes with indentation and no XML declaration, then strips namespaces. The result
        /// starts directly with the LicensingDashboardRequest root element.
        /// </summary>
        public string SerializeToString()
        {
            DataContractSerializer ser = new DataContractSerializer(typeof(LicensingDashboardRequest));

            var ws = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
            string xmlStr;
            using (var sww = new StringWriter())
            {
                using (var writer = XmlWriter.Create(sww, ws))
                {
                    ser.WriteObject(writer, this);
                    writer.Flush();
                    xmlStr = sww.ToString();
                }
            }

            // Remove namespaces from the tags
            var xElement = XElement.Parse(xmlStr);
            // Each element is renamed to its local name. Namespace declaration attributes are
            // dropped, and the remaining attributes are rebuilt under their local names.
            foreach (var x in xElement.DescendantsAndSelf())
            {
                x.Name = x.Name.LocalName;
                x.ReplaceAttributes(x.Attributes().Where(xa => !xa.IsNamespaceDeclaration)
                    .Select(xattrib => new XAttribute(xattrib.Name.LocalName, xattrib.Value)));
            }
            var xmlStrNonamespaces = xElement.ToString();
            return xmlStrNonamespaces;
        }

        /// <summary>
        /// Returns the raw file text alongside the parsed object, so a caller can log or rewrite
        /// the XML, for example with ReplaceXmlData. A malformed file makes ReadObject throw.
        /// </summary>
        public static Tuple<string, LicensingDashboardRequest> DeserializeFromFile(string fn)
        {
            using (StreamReader infile = new StreamReader(fn))
            {
                string xmlStr = infile.ReadToEnd();
                var ldr = deserializeFromString(xmlStr);
                return new Tuple<string, LicensingDashboardRequest>(xmlStr, ldr);
            }
        }

        /// <summary>
        /// Only the first "&lt;name&gt;" and the first "&lt;/name&gt;" are used, and tags with
        /// attributes are not matched. For example,
        /// ("&lt;r&gt;&lt;SLSUser_AuthToken&gt;abc&lt;/SLSUser_AuthToken&gt;&lt;/r&gt;",
        /// "SLSUser_AuthToken", "x") returns
        /// "&lt;r&gt;&lt;SLSUser_AuthToken&gt;x&lt;/SLSUser_AuthToken&gt;&lt;/r&gt;". The
        /// replacement text is inserted as given, without XML escaping.
        /// </summary>
        public static string ReplaceXmlData(string inXmlStr, string xElementName, string replacement)
        {
            var openTagStr = $"<{xElementName}>";
            var openIdx = inXmlStr.IndexOf(openTagStr);
            if (openIdx < 0) return inXmlStr;

            var closeTagStr = $"</{xElementName}>";
            var closeIdx = inXmlStr.IndexOf(closeTagStr);
            if(closeIdx < 0) return inXmlStr;

            var head = inXmlStr.Substring(0, openIdx + openTagStr.Length);
            var tail = inXmlStr.Substring(closeIdx);

            return head + replacement + tail;

        }

        static LicensingDashboardRequest deserializeFromString(string xmlStr)
        {
            using (Stream stream = new MemoryStream())
            {
                var data = Encoding.UTF8.GetBytes(xmlStr);
                stream.Write(data, 0, data.Length);
                // The stream is rewound after writing; without this, ReadObject would start at the
                // end and find no data.
                stream.Position = 0;
                var ser = new DataContractSerializer(typeof(LicensingDashboardRequest));
                var obj = (LicensingDashboardRequest)ser.ReadObject(stream);
                return obj;
            }
        }

        /// <summary>
        /// This is recomputed on each access under the current user's LocalApplicationData folder.
        /// Writer and reader must therefore resolve the same user profile.
        /// </summary>
        public static string SerializationFileName => Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "DALDEVAN Licensing Dashboard",
                    "LicensingDashboardRequest.xml");
    }
}
