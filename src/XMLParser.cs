using System.Security;

public class XMLParser {
    /// <summary>
    /// 解析xml文本，返回根节点
    /// </summary>
    public static SecurityElement LoadXML(string xml) {
        return SecurityElement.FromString(xml);
    }
}
