/*
 * XML round trip; FromXml(null) is ambiguous between XDocument and string, so cast the null.
 */
using System.Xml.Linq;

namespace Solmevio.XML
{
    public interface IXmlObject
    {
        void FromXml(XDocument pDocument);

        void FromXml(string sDocument);

        string ToXmlText();

        XDocument ToXmlDocument();
    }
}
