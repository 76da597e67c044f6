<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:msxsl="urn:schemas-microsoft-com:xslt" xmlns:f="urn:test">
	<xsl:include href="wwxmladapter:scripts/Xsl/xsl/write.xsl" />
	<xsl:param name="ParameterFileListPath" />
	<xsl:param name="ParameterResultPath" />
	<xsl:variable name="result">
		<XmlToolAdapter>
			<mVariables><xsl:for-each select="document(document($ParameterFileListPath)//@path)//var"><E><Key><xsl:value-of select="@name" /></Key><Value><xsl:value-of select="." /></Value></E></xsl:for-each></mVariables>
			<mXRefs><xsl:for-each select="document(document($ParameterFileListPath)//@path)//xref"><E><Key><xsl:value-of select="@name" /></Key><Value><xsl:value-of select="." /></Value></E></xsl:for-each></mXRefs>
		</XmlToolAdapter>
	</xsl:variable>
	<xsl:template match="/"><xsl:value-of select="f:save($ParameterResultPath, msxsl:node-set($result))" /></xsl:template>
</xsl:stylesheet>
