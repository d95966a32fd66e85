-- The table that the update reads and writes, in its plainest form.
-- POS_TYPE is the POS type that the programs check; CURRENTVERSION is text such as 1.0.0.1.
CREATE TABLE POS (
    POS_ID varchar(20) PRIMARY KEY,
    POS_TYPE int NOT NULL,
    CURRENTVERSION varchar(20)
);
