<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:msxsl="urn:schemas-microsoft-com:xslt" xmlns:f="urn:test">
	<xsl:include href="wwxmladapter:scripts/Xsl/xsl/write.xsl" />
	<xsl:param name="ParameterDocumentPath" />
	<xsl:template match="/"><XmlToolAdapter><xsl:for-each select="document($ParameterDocumentPath)//ref"><File path="{@href}" /></xsl:for-each></XmlToolAdapter></xsl:template>
</xsl:stylesheet>
