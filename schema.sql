-- The table that the update reads and writes, in its plainest form.
-- POS_TYPE is the POS type that the programs check; CURRENTVERSION is text such as 1.0.0.1.
CREATE TABLE POS (
    POS_ID varchar(20) PRIMARY KEY,
    POS_TYPE int NOT NULL,
    CURRENTVERSION varchar(20)
);

-- The tables that the queue display watches and reads. SALEDATE is an 8-digit date (20261214) and
-- CHECK_NO a 5-digit number (00012), both as text; SALE_H.CHECK_LINK is the two joined.
-- BUSI_TYPE is the service type: D, T, E, R, C or A.
CREATE TABLE ORDER_H (
    SALEDATE varchar(8),
    CHECK_NO varchar(5),
    BUSI_TYPE varchar(1),
    TAB_CODE varchar(10),
    FIRST_DATE timestamp
);

CREATE TABLE SALE_H (
    CHECK_LINK varchar(13),
    SALETYPE varchar(10),
    BUSI_TYPE varchar(1),
    TAB_CODE varchar(10),
    FIRST_DATE timestamp
);

CREATE TABLE ORDER_READY (
    ID serial PRIMARY KEY,
    SALEDATE varchar(8),
    CHECK_NO varchar(5),
    RegDate timestamp
);

CREATE TABLE ORDER_CANCEL (
    SALEDATE varchar(8),
    CHECK_NO varchar(5)
);

CREATE TABLE TAB (
    TAB_CODE varchar(10),
    NAME varchar(50)
);
