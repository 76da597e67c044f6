<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:msxsl="urn:schemas-microsoft-com:xslt" xmlns:f="urn:test">
	<xsl:include href="wwxmladapter:scripts/Xsl/xsl/write.xsl" />
	<xsl:param name="ParameterDuplicateDocumentPath" />
	<xsl:param name="ParameterXmlParamsPath" />
	<xsl:param name="ParameterType" />
	<xsl:template match="/"><xsl:value-of select="f:write($ParameterDuplicateDocumentPath, concat(normalize-space(document($ParameterXmlParamsPath)), &apos;|&apos;, $ParameterType))" /></xsl:template>
</xsl:stylesheet>
