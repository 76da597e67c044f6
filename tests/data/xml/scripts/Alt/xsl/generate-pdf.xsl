<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:f="urn:test">
	<xsl:include href="-//Test//XSL Write//EN" />
	<xsl:param name="ParameterPdfFilePath" />
	<xsl:template match="/"><xsl:value-of select="f:write($ParameterPdfFilePath, &apos;Alt&apos;)" /></xsl:template>
</xsl:stylesheet>
