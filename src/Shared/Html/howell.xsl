<?xml version="1.0" encoding="utf-8"?>
<!-- Howell characters to HTML: each c links its character w to @link, and lists the
     phonosemantic (p) and semantic (s) series it belongs to. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" omit-xml-declaration="yes" indent="no"/>

  <xsl:template match="/*">
    <div class="howell">
      <xsl:apply-templates select="c"/>
    </div>
  </xsl:template>

  <xsl:template match="c">
    <div style="display:inline-block; margin:0 1em .5em 0;">
      <a href="{@link}" style="font-family:{@FontFamily}; font-size:1.5em;"><xsl:value-of select="@w"/></a>
      <xsl:for-each select="p">
        <a href="app://show_series?type=howell_series&amp;phonosem={@p}" style="font-size:.8em; color:gray;" title="Phonosemantic"> P<xsl:value-of select="@p"/></a>
      </xsl:for-each>
      <xsl:for-each select="s">
        <a href="app://show_series?type=howell_series&amp;semantic={@s}" style="font-size:.8em; color:gray;" title="Semantic"> S<xsl:value-of select="@s"/></a>
      </xsl:for-each>
    </div>
  </xsl:template>
</xsl:stylesheet>
