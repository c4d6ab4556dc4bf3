using System.Xml;

namespace Wellevia.Windows
{
    /// <summary>
    /// Reads a file of the form
    /// &lt;VersionInfo&gt;&lt;Version&gt;1.0.0&lt;/Version&gt;&lt;CompanyWeb&gt;www.example.com&lt;/CompanyWeb&gt;&lt;/VersionInfo&gt;.
    /// A missing element makes Load throw.
    /// </summary>
    public class VersionInfo
    {
        public string Version { get; private set; }

        /// <summary>
        /// Host name only, without a scheme.
        /// </summary>
        public string CompanyWeb { get; private set; }

        public void Load(string path)
        {
            var document = new XmlDocument();
            document.Load(path);
            Version = document.DocumentElement["Version"].InnerText;
            CompanyWeb = document.DocumentElement["CompanyWeb"].InnerText;
        }
    }
}
