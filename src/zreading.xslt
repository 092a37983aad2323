<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the X or Z reading XML written by MainWindow.zreading_xmlout into an HTML page. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>

  <xsl:template match="/READING">
    <html>
      <head>
        <title><xsl:value-of select="TYPE"/></title>
      </head>
      <body>
        <h1><xsl:value-of select="TYPE"/></h1>
        <h2>Sales</h2>
        <xsl:for-each select="TILL_SALES/TILL">
          <h3>Till <xsl:value-of select="TRNS[1]/TILL_ID"/></h3>
          <table border="1">
            <tr>
              <th>Invoice</th>
              <th>Date</th>
              <th>Customer</th>
              <th>Nett</th>
              <th>VAT</th>
              <th>Gross</th>
            </tr>
            <xsl:for-each select="TRNS">
              <tr>
                <td><xsl:value-of select="INV_NO"/></td>
                <td><xsl:value-of select="DATE"/></td>
                <td><xsl:value-of select="CUSTOMER"/></td>
                <td><xsl:value-of select="TOTAL_NETT"/></td>
                <td><xsl:value-of select="VAT"/></td>
                <td><xsl:value-of select="TOTAL_GROSS"/></td>
              </tr>
            </xsl:for-each>
          </table>
          <xsl:apply-templates select="TOTALS"/>
        </xsl:for-each>
        <h3>All tills</h3>
        <xsl:apply-templates select="TILL_SALES/TOTALS"/>

        <h2>Payments</h2>
        <xsl:for-each select="TILL_PAYMENTS/TILL">
          <h3>Till <xsl:value-of select="TRNS[1]/TILL"/></h3>
          <table border="1">
            <tr>
              <th>Invoice</th>
              <th>Type</th>
              <th>Amount</th>
            </tr>
            <xsl:for-each select="TRNS">
              <tr>
                <td><xsl:value-of select="INV_NO"/></td>
                <td><xsl:value-of select="PAYMENT_TYPE"/></td>
                <td><xsl:value-of select="AMOUNT"/></td>
              </tr>
            </xsl:for-each>
          </table>
          <xsl:apply-templates select="TOTALS"/>
        </xsl:for-each>
        <h3>All tills</h3>
        <xsl:apply-templates select="TILL_PAYMENTS/TOTALS"/>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="TOTALS">
    <table>
      <xsl:for-each select="*">
        <tr>
          <td>
            <xsl:choose>
              <xsl:when test="local-name() = 'SALES_TOTAL'">Sales total</xsl:when>
              <xsl:when test="local-name() = 'VAT_TOTAL'">VAT total</xsl:when>
              <xsl:when test="local-name() = 'CASH_TOTAL'">Cash total</xsl:when>
              <xsl:when test="local-name() = 'CHEQUE_TOTAL'">Cheque total</xsl:when>
              <xsl:otherwise>Credit card total</xsl:otherwise>
            </xsl:choose>
          </td>
          <td><xsl:value-of select="."/></td>
        </tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
