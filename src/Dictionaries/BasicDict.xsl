<?xml version="1.0" encoding="utf-8"?>
<!-- The entry document of a BasicDict dictionary (root w, after EnhanceXml) to the HTML of the lookup pane. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="no"/>

  <xsl:template match="w">
    <div class="entry"><xsl:apply-templates/></div>
  </xsl:template>

  <!-- A sense, its HanDeDict categories first -->
  <xsl:template match="s">
    <div class="sense">
      <xsl:apply-templates select="category"/>
      <xsl:apply-templates select="node()[not(self::category)]"/>
    </div>
  </xsl:template>

  <xsl:template match="category">
    <i class="category"><xsl:value-of select="."/></i>
    <xsl:text> </xsl:text>
  </xsl:template>

  <xsl:template match="ex">
    <div class="example">
      <xsl:apply-templates/>
      <xsl:if test="@audio"> <a href="app://play?{@audio}">&#x266A;</a></xsl:if>
    </div>
  </xsl:template>

  <xsl:template match="img|STR">
    <img src="{@src}"/>
  </xsl:template>

  <xsl:template match="audio">
    <a href="app://play?{@src}">&#x266A;</a>
  </xsl:template>

  <!-- DDB and CJKVE similar words: a level 2 section that app://toggle?ddb_similar or cjkve_similar opens and closes -->
  <xsl:template match="ddb_similar_list|cjkve_similar_list">
    <xsl:variable name="id" select="substring-before(local-name(), '_list')"/>
    <div id="{$id}_header">
      <a class="h2 header" href="app://toggle?{$id}">
        <div id="{$id}_symbol_off" class="h2 symbol off">+</div>
        <div id="{$id}_symbol_on" class="h2 symbol on">-</div>
        <xsl:value-of select="concat(@title, ' (', @num, ')')"/>
      </a>
    </div>
    <div id="{$id}_content" class="h2 content {$id}">
      <xsl:apply-templates select="similar"/>
    </div>
  </xsl:template>

  <xsl:template match="similar">
    <div>
      <a href="{@link}"><xsl:value-of select="@zh"/></a>
      <xsl:value-of select="concat(' ', @pinyin, ' ', @meaning)"/>
    </div>
  </xsl:template>
</xsl:stylesheet>
