-- The till's own database (SQL Server). Run once against an empty database, for example:
--   sqlcmd -S .\SQLEXPRESS -Q "CREATE DATABASE dorsaTo"
--   sqlcmd -S .\SQLEXPRESS -d dorsaTo -i dorsato.sql

-- Invoice numbers: Invoice.getInvoiceNumber adds one to INVOICE_REF of the row with PRIME='1'.
CREATE TABLE CONTROL (
    PRIME       char(1) NOT NULL PRIMARY KEY,
    INVOICE_REF int     NOT NULL
);
INSERT INTO CONTROL (PRIME, INVOICE_REF) VALUES ('1', 0);

-- Other codes for a stock code, such as the barcodes copied from the accounts data.
CREATE TABLE Alt_stock_codes (
    altlookup  nvarchar(60) NOT NULL,
    stock_code nvarchar(30) NOT NULL,
    catalogue  nvarchar(30) NULL
);

-- One row per discount stage (Price_list, Generic_discount, Product_Qty_Matrix, Group_Matrix);
-- NETT_flag Y stops the later stages for a line. No row means N.
CREATE TABLE Discount_control (
    Discount_type nvarchar(30) NOT NULL PRIMARY KEY,
    NETT_flag     char(1)      NOT NULL DEFAULT 'N'
);

-- Group discounts of an account, or of a default matrix when ACCOUNT_NUMBER is _A to _Z.
CREATE TABLE GroupDiscount (
    THIS_RECORD          int IDENTITY(1,1) PRIMARY KEY,
    ACCOUNT_NUMBER       nvarchar(30) NOT NULL,
    DISCOUNT1            float NOT NULL DEFAULT 0,
    DISCOUNT2            float NOT NULL DEFAULT 0,
    DISCOUNT3            float NOT NULL DEFAULT 0,
    DISCOUNT4            float NOT NULL DEFAULT 0,
    DISCOUNT5            float NOT NULL DEFAULT 0,
    DISCOUNT6            float NOT NULL DEFAULT 0,
    DISCOUNT7            float NOT NULL DEFAULT 0,
    DISCOUNT8            float NOT NULL DEFAULT 0,
    DISCOUNT9            float NOT NULL DEFAULT 0,
    DISCOUNT10           float NOT NULL DEFAULT 0,
    DISCOUNT_TYPE        char(1) NOT NULL,
    GROUP_OR_ITEM_FLAG   char(1) NOT NULL,
    GROUP_OR_ITEM_NUMBER nvarchar(30) NOT NULL,
    QUANTITY_BREAK1      int NOT NULL DEFAULT 0,
    QUANTITY_BREAK2      int NOT NULL DEFAULT 0,
    QUANTITY_BREAK3      int NOT NULL DEFAULT 0,
    QUANTITY_BREAK4      int NOT NULL DEFAULT 0,
    QUANTITY_BREAK5      int NOT NULL DEFAULT 0,
    QUANTITY_BREAK6      int NOT NULL DEFAULT 0,
    QUANTITY_BREAK7      int NOT NULL DEFAULT 0,
    QUANTITY_BREAK8      int NOT NULL DEFAULT 0,
    QUANTITY_BREAK9      int NOT NULL DEFAULT 0,
    QUANTITY_BREAK10     int NOT NULL DEFAULT 0
);

-- The stock category tree; GroupID is the accounts data's STOCK_CAT.NUMBER, 0 is the root.
CREATE TABLE Groups (
    GroupID     int NOT NULL PRIMARY KEY,
    ParentGroup int NULL DEFAULT 0
);

-- Flags are Y or N.
CREATE TABLE Users (
    user_id         int           NOT NULL PRIMARY KEY,
    username        nvarchar(30)  NOT NULL,
    password        nvarchar(50)  NOT NULL,
    FullName        nvarchar(60)  NULL,
    IsManager       char(1)       NOT NULL DEFAULT 'N',
    IsAdministrator char(1)       NOT NULL DEFAULT 'N',
    CanCredit       char(1)       NOT NULL DEFAULT 'N',
    CanDiscount     char(1)       NOT NULL DEFAULT 'N',
    CanPriceChange  char(1)       NOT NULL DEFAULT 'N'
);

CREATE TABLE Tills (
    TILL_ID    int          NOT NULL PRIMARY KEY,
    NOMINAL    nvarchar(10) NULL,
    DEPARTMENT int          NOT NULL DEFAULT 0,
    DISPLAY    nvarchar(30) NULL,
    DRAWER     nvarchar(30) NULL
);

-- Money in and out of a till drawer: FLOAT, CASH, CHEQUE, CREDIT_CARD, CHANGE.
CREATE TABLE TILL_TRNS (
    THIS_RECORD int IDENTITY(1,1) PRIMARY KEY,
    REF         int          NOT NULL,
    TILL_ID     int          NOT NULL,
    VALUE       float        NOT NULL,
    TYPE        nvarchar(20) NOT NULL,
    USR         nvarchar(30) NULL,
    ZREADING    char(1)      NOT NULL DEFAULT 'N'
);

-- One row for the sale (SI/SC) and one for each payment (SA/SP) of an invoice number.
CREATE TABLE LIVE_HEADERS (
    INVOICE_NUMBER         int          NOT NULL,
    INVOICE_OR_CREDIT      nvarchar(2)  NOT NULL,
    INVOICE_DATE           datetime     NOT NULL,
    ACCOUNT_REF            nvarchar(30) NULL,
    NAME                   nvarchar(60) NULL,
    ADDRESS_1              nvarchar(60) NULL,
    ADDRESS_2              nvarchar(60) NULL,
    ADDRESS_3              nvarchar(60) NULL,
    ADDRESS_4              nvarchar(60) NULL,
    ADDRESS_5              nvarchar(60) NULL,
    DEL_ADDRESS_1          nvarchar(60) NULL,
    DEL_ADDRESS_2          nvarchar(60) NULL,
    DEL_ADDRESS_3          nvarchar(60) NULL,
    DEL_ADDRESS_4          nvarchar(60) NULL,
    DEL_ADDRESS_5          nvarchar(60) NULL,
    TAKEN_BY               nvarchar(30) NULL,
    GLOBAL_NOM_CODE        nvarchar(10) NULL,
    GLOBAL_TAX_CODE        nvarchar(5)  NULL,
    GLOBAL_DEPT_NUMBER     int          NULL,
    INVOICE_NET            float        NULL,
    INVOICE_TAX            float        NULL,
    INVOICE_GROSS          float        NULL,
    SETTLEMENT_DUE_DAYS    float        NULL,
    SETTLEMENT_DISC_RATE   float        NULL,
    SETTLEMENT_DISC_AMOUNT float        NULL,
    SETTLEMENT_TOTAL       float        NULL,
    PAYMENT_REF            nvarchar(30) NULL,
    PAYMENT_TYPE           nvarchar(20) NULL,
    BANK_REF               nvarchar(10) NULL,
    TILL                   int          NOT NULL,
    ZREADING               char(1)      NOT NULL DEFAULT 'N'
);

CREATE TABLE LIVE_DETAILS (
    INVOICE_NUMBER  int          NOT NULL,
    STOCK_CODE      nvarchar(30) NOT NULL,
    ITEM_NUMBER     int          NOT NULL,
    DESCRIPTION     nvarchar(60) NULL,
    QUANTITY        int          NOT NULL,
    UNIT_PRICE      float        NOT NULL,
    DISCOUNT_AMOUNT float        NOT NULL,
    TAX_CODE        nvarchar(5)  NULL,
    NET_AMOUNT      float        NOT NULL,
    TAX_AMOUNT      float        NOT NULL,
    GROSS_AMOUNT    float        NOT NULL
);

-- Carts saved for a customer until they are loaded back.
CREATE TABLE Cart (
    CUST_REF  nvarchar(30) NOT NULL,
    ITEM_CODE nvarchar(30) NOT NULL,
    QTY       int          NOT NULL
);
