-- Stand-in for the accounts package's data, which the till reads over ODBC (Globals.L50string):
-- its tables with only the columns the till reads, and a few rows of sample data. Loaded into
-- PostgreSQL by .ci/run and read through unixODBC with the PostgreSQL Unicode driver.

CREATE TABLE COMPANY (
    NAME           varchar(60),
    ADDRESS_1      varchar(60),
    ADDRESS_2      varchar(60),
    ADDRESS_3      varchar(60),
    ADDRESS_4      varchar(60),
    ADDRESS_5      varchar(60),
    TELEPHONE      varchar(30),
    FAX            varchar(30),
    E_MAIL         varchar(60),
    WEB_ADDRESS    varchar(60),
    VAT_REG_NUMBER varchar(20)
);

CREATE TABLE SALES_LEDGER (
    ACCOUNT_REF          varchar(8) PRIMARY KEY,
    NAME                 varchar(60),
    ADDRESS_1            varchar(60),
    ADDRESS_2            varchar(60),
    ADDRESS_3            varchar(60),
    ADDRESS_4            varchar(60),
    ADDRESS_5            varchar(60),
    CONTACT_NAME         varchar(30),
    TELEPHONE            varchar(30),
    E_MAIL               varchar(60),
    DEL_NAME             varchar(60),
    DEL_ADDRESS_1        varchar(60),
    DEL_CONTACT_NAME     varchar(30),
    ANALYSIS_1           varchar(30),
    ANALYSIS_2           varchar(30),
    ANALYSIS_3           varchar(30),
    DISCOUNT_TYPE        integer NOT NULL DEFAULT 0,
    DISCOUNT_RATE        double precision NOT NULL DEFAULT 0,
    PRICING_REF          varchar(8),
    SETTLEMENT_DISC_RATE double precision NOT NULL DEFAULT 0,
    SETTLEMENT_DUE_DAYS  integer NOT NULL DEFAULT 0,
    PAYMENT_DUE_DAYS     integer NOT NULL DEFAULT 30,
    CREDIT_LIMIT         double precision NOT NULL DEFAULT 0,
    BALANCE              double precision NOT NULL DEFAULT 0,
    ACCOUNT_ON_HOLD      boolean NOT NULL DEFAULT false,
    CAN_CHARGE           boolean NOT NULL DEFAULT false
);

CREATE TABLE SALES_DEL_ADDR (
    ACCOUNT_REF  varchar(8),
    DESCRIPTION  varchar(60),
    ADDRESS_1    varchar(60),
    ADDRESS_2    varchar(60),
    ADDRESS_3    varchar(60),
    ADDRESS_4    varchar(60),
    ADDRESS_5    varchar(60),
    CONTACT_NAME varchar(30),
    TELEPHONE    varchar(30),
    E_MAIL       varchar(60)
);

CREATE TABLE TAX_CODE (
    TAX_CODE varchar(5) PRIMARY KEY,
    TAX_RATE double precision NOT NULL
);

CREATE TABLE STOCK_CAT (
    NUMBER integer PRIMARY KEY,
    NAME   varchar(60)
);

-- Discount bands A to E, ten levels each, are added below as DISC_x_LEVEL_n_QTY and _RATE.
CREATE TABLE STOCK (
    STOCK_CODE   varchar(30) PRIMARY KEY,
    DESCRIPTION  varchar(60),
    SALES_PRICE  double precision NOT NULL DEFAULT 0,
    TAX_CODE     varchar(5),
    STOCK_CAT    integer NOT NULL DEFAULT 0,
    QTY_IN_STOCK double precision NOT NULL DEFAULT 0,
    BARCODE      varchar(30)
);
DO $$
DECLARE
    band char;
BEGIN
    FOREACH band IN ARRAY ARRAY['A', 'B', 'C', 'D', 'E'] LOOP
        FOR level IN 1..10 LOOP
            EXECUTE format('ALTER TABLE STOCK ADD COLUMN DISC_%s_LEVEL_%s_QTY double precision NOT NULL DEFAULT 0', band, level);
            EXECUTE format('ALTER TABLE STOCK ADD COLUMN DISC_%s_LEVEL_%s_RATE double precision NOT NULL DEFAULT 0', band, level);
        END LOOP;
    END LOOP;
END $$;

CREATE TABLE PRICE (
    STOCK_CODE   varchar(30),
    PRICING_REF  varchar(8),
    STORED_PRICE double precision NOT NULL
);

-- Invoices already posted to the ledger.
CREATE TABLE AUDIT_HEADER (
    INV_REF varchar(30)
);

CREATE TABLE STOCK_TRAN (
    STOCK_CODE varchar(30),
    REFERENCE  varchar(30),
    QUANTITY   double precision
);

INSERT INTO COMPANY VALUES ('Counter Supplies Ltd', '1 Yard Lane', 'Eastside', 'Townham', '', 'TH1 1AA',
    '01234 567890', '01234 567891', 'sales@counter.example', 'www.counter.example', 'GB123456789');

INSERT INTO SALES_LEDGER (ACCOUNT_REF, NAME, ADDRESS_1, ADDRESS_2, ADDRESS_3, ADDRESS_4, ADDRESS_5, CONTACT_NAME,
    TELEPHONE, E_MAIL, DISCOUNT_TYPE, DISCOUNT_RATE, PRICING_REF, SETTLEMENT_DISC_RATE, CREDIT_LIMIT, BALANCE)
VALUES
    ('ABB001', 'Abbey Builders', '4 Mill Road', 'Townham', '', '', 'TH2 4BB', 'Ann Abbey', '01234 111111',
     'ann@abbey.example', 3, 5, 'TRADE', 2.5, 500, 120),
    ('BRO001', 'Brook Joinery', '9 Canal Street', 'Townham', '', '', 'TH3 9CC', 'Ben Brook', '01234 222222',
     'ben@brook.example', 0, 0, '', 0, 1000, 0),
    ('CASH', 'Cash Sales', '', '', '', '', '', '', '', '', 0, 0, '', 0, 0, 0);

INSERT INTO SALES_DEL_ADDR VALUES
    ('ABB001', 'Site 1', 'Plot 7 Meadow Way', 'Townham', '', '', 'TH5 7DD', 'Site office', '07700 900001', 'site1@abbey.example'),
    ('ABB001', 'Site 2', 'Old School', 'Hillbury', '', '', 'HB1 2EE', 'Foreman', '07700 900002', 'site2@abbey.example');

INSERT INTO TAX_CODE VALUES ('T0', 0), ('T1', 20), ('T5', 5);

INSERT INTO STOCK_CAT VALUES (1, 'Timber'), (2, 'Fixings'), (3, 'Screws'), (4, '');

INSERT INTO STOCK (STOCK_CODE, DESCRIPTION, SALES_PRICE, TAX_CODE, STOCK_CAT, QTY_IN_STOCK, BARCODE,
    DISC_B_LEVEL_1_QTY, DISC_B_LEVEL_2_QTY, DISC_B_LEVEL_3_QTY, DISC_B_LEVEL_1_RATE, DISC_B_LEVEL_2_RATE, DISC_B_LEVEL_3_RATE,
    DISC_B_LEVEL_10_QTY, DISC_B_LEVEL_10_RATE)
VALUES
    ('SCR4X40', 'Wood screws 4x40 box of 200', 8.50, 'T1', 3, 120, '5012345678900', 1, 5, 10, 2, 5, 7.5, 100, 15),
    ('PSE2X4', 'Planed timber 2x4 2.4m', 6.20, 'T1', 1, 300, '5012345678917', 0, 0, 0, 0, 0, 0, 0, 0),
    ('PLUG6', 'Wall plugs 6mm bag of 100', 2.10, 'T1', 2, 80, '', 0, 0, 0, 0, 0, 0, 0, 0);

INSERT INTO PRICE VALUES ('SCR4X40', 'TRADE', 7.95), ('SCR4X40', 'ABB001', 7.60);

INSERT INTO AUDIT_HEADER VALUES ('1001');

INSERT INTO STOCK_TRAN VALUES ('SCR4X40', '1001', -2);
