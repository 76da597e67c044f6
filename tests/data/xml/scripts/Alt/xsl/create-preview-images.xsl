<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:msxsl="urn:schemas-microsoft-com:xslt" xmlns:f="urn:test">
	<xsl:include href="wwxmladapter:scripts/Xsl/xsl/write.xsl" />
	<xsl:template match="/"><xsl:message terminate="yes">broken stylesheet</xsl:message></xsl:template>
</xsl:stylesheet>
