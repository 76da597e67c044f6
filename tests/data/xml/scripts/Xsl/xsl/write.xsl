<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:msxsl="urn:schemas-microsoft-com:xslt" xmlns:f="urn:test">
	<msxsl:script language="C#" implements-prefix="f"><![CDATA[
		public string write(string path, string text) { System.IO.File.WriteAllText(path, text); return path; }
		public string save(string path, System.Xml.XPath.XPathNodeIterator nodes) { nodes.MoveNext(); System.IO.File.WriteAllText(path, nodes.Current.OuterXml); return path; }
	]]></msxsl:script>
</xsl:stylesheet>
