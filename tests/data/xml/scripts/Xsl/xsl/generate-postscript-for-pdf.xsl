<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:msxsl="urn:schemas-microsoft-com:xslt" xmlns:f="urn:test">
	<xsl:include href="wwxmladapter:scripts/Xsl/xsl/write.xsl" />
	<xsl:param name="ParameterPostscriptFilePath" />
	<xsl:param name="ParameterSingleFile" />
	<xsl:template match="/"><xsl:if test="$ParameterSingleFile = &apos;True&apos;"><xsl:value-of select="f:write($ParameterPostscriptFilePath, &apos;%!PS&apos;)" /></xsl:if></xsl:template>
</xsl:stylesheet>
