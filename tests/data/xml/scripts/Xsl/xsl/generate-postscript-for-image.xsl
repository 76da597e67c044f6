<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:msxsl="urn:schemas-microsoft-com:xslt" xmlns:f="urn:test">
	<xsl:include href="wwxmladapter:scripts/Xsl/xsl/write.xsl" />
	<xsl:param name="ParameterPostScriptPath" />
	<xsl:param name="ParameterXmlParamsPath" />
	<xsl:variable name="params" select="document($ParameterXmlParamsPath)" />
	<xsl:variable name="svg" select="document($params//*[*=&apos;image-path&apos;]/*[2])/*" />
	<xsl:template match="/"><xsl:value-of select="f:write($ParameterPostScriptPath, concat(normalize-space($params), &apos;|&apos;, $svg/@width, &apos;x&apos;, $svg/@height))" /></xsl:template>
</xsl:stylesheet>
