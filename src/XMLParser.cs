/*
 * Turns XML text into a SecurityElement tree with the same local tag names, giving each leaf its
 * escaped text and each element with children no text, while attributes are not copied.
 */
using System.Security;
using System.Xml.Linq;

public class XMLParser {
    /// <summary>
    /// 解析xml文本，返回根节点
    /// </summary>
    public static SecurityElement LoadXML(string xml) {
        return ToElement(XElement.Parse(xml));
    }

    private static SecurityElement ToElement(XElement node) {
        SecurityElement element = new SecurityElement(node.Name.LocalName, node.HasElements ? null : SecurityElement.Escape(node.Value));
        foreach (XElement child in node.Elements()) {
            element.AddChild(ToElement(child));
        }
        return element;
    }
}
