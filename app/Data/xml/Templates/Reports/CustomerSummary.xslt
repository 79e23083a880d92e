<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>
  <xsl:param name="Title" select="'Customer summary'"/>
  <xsl:param name="Discount"/>
  <xsl:template match="/">
    <html>
      <body>
        <h1><xsl:value-of select="$Title"/></h1>
        <p>Discount: <xsl:value-of select="$Discount"/></p>
        <ul>
          <xsl:for-each select="//Customer">
            <li><xsl:value-of select="Name"/></li>
          </xsl:for-each>
        </ul>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
