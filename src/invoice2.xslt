<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the invoice XML written by MainWindow.xmlout into an HTML page. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>

  <xsl:template match="/INVOICE">
    <html>
      <head>
        <title>Invoice <xsl:value-of select="INVOICE_NUMBER"/></title>
      </head>
      <body>
        <xsl:apply-templates select="COMPANY"/>
        <h1>
          <xsl:choose>
            <xsl:when test="TYPE = 'SC'">Credit note</xsl:when>
            <xsl:otherwise>Invoice</xsl:otherwise>
          </xsl:choose>
          <xsl:text> </xsl:text>
          <xsl:value-of select="INVOICE_NUMBER"/>
        </h1>
        <p>
          Date: <xsl:value-of select="INVOICE_DATE"/><br/>
          Type: <xsl:value-of select="TYPE"/><br/>
          Till: <xsl:value-of select="TILL"/><br/>
          Served by: <xsl:value-of select="User"/><br/>
          Payment days: <xsl:value-of select="PAYMENT_DAYS"/>
        </p>
        <xsl:apply-templates select="CUSTOMER"/>
        <xsl:apply-templates select="ITEMS"/>
        <table>
          <tr><td>Nett total</td><td><xsl:value-of select="NETT_TOTAL"/></td></tr>
          <tr><td>VAT</td><td><xsl:value-of select="VAT"/></td></tr>
          <tr><td>Gross total</td><td><xsl:value-of select="GROSS_TOTAL"/></td></tr>
          <tr><td>Discount</td><td><xsl:value-of select="DISCOUNT"/></td></tr>
          <tr><td>Settlement discount</td><td><xsl:value-of select="SETTLEMENT_AMOUNT"/></td></tr>
          <tr><td>Settlement days</td><td><xsl:value-of select="SETTLEMENT_DAYS"/></td></tr>
        </table>
        <xsl:apply-templates select="PAYMENT"/>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="COMPANY">
    <h2><xsl:value-of select="NAME"/></h2>
    <p>
      <xsl:apply-templates select="ADDRESS/*"/>
      Telephone: <xsl:value-of select="TELEPHONE"/><br/>
      Fax: <xsl:value-of select="FAX"/><br/>
      E-mail: <xsl:value-of select="EMAIL"/><br/>
      Web: <xsl:value-of select="WEB"/><br/>
      VAT registration: <xsl:value-of select="VAT_REG_NUMBER"/>
    </p>
  </xsl:template>

  <xsl:template match="CUSTOMER">
    <h3>Customer <xsl:value-of select="ACCOUNT_REF"/></h3>
    <table>
      <tr>
        <th>Invoice address</th>
        <th>Delivery address</th>
      </tr>
      <tr>
        <td>
          <xsl:value-of select="ACCOUNT_NAME"/><br/>
          <xsl:apply-templates select="ADDRESS/*"/>
        </td>
        <td>
          <xsl:apply-templates select="DEL_ADDRESS/*"/>
        </td>
      </tr>
    </table>
  </xsl:template>

  <!-- One line of an address; empty lines are left out. -->
  <xsl:template match="ADDRESS/* | DEL_ADDRESS/*">
    <xsl:if test="normalize-space(.) != ''">
      <xsl:value-of select="."/><br/>
    </xsl:if>
  </xsl:template>

  <xsl:template match="ITEMS">
    <table border="1">
      <tr>
        <th>Code</th>
        <th>Description</th>
        <th>Qty</th>
        <th>Price</th>
        <th>Discount</th>
        <th>VAT %</th>
        <th>Total</th>
        <th>Nett</th>
      </tr>
      <xsl:for-each select="ITEM">
        <tr>
          <td><xsl:value-of select="CODE"/></td>
          <td><xsl:value-of select="DESCRIPTION"/></td>
          <td><xsl:value-of select="QTY"/></td>
          <td><xsl:value-of select="VALUE"/></td>
          <td><xsl:value-of select="DISCOUNT"/></td>
          <td><xsl:value-of select="VAT"/></td>
          <td><xsl:value-of select="LINE_TOTAL"/></td>
          <td><xsl:value-of select="NETT"/></td>
        </tr>
      </xsl:for-each>
    </table>
  </xsl:template>

  <xsl:template match="PAYMENT">
    <h3>Payment</h3>
    <table>
      <tr><td>Cash</td><td><xsl:value-of select="CASH"/></td></tr>
      <tr><td>Cheque</td><td><xsl:value-of select="CHEQUE"/></td></tr>
      <tr><td>Credit card</td><td><xsl:value-of select="CREDIT_CARD"/></td></tr>
      <tr><td>On account</td><td><xsl:value-of select="ON_ACCOUNT"/></td></tr>
    </table>
  </xsl:template>
</xsl:stylesheet>
