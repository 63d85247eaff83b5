-- The part of the HX invoice database (skfpdb.db or cc3268.dll) that ModelData reads:
-- KPRQ is the issue date-time as 'yyyy-MM-dd HH:mm:ss', BSZT is 0 until the invoice is uploaded.
CREATE TABLE FP (
    FPDM TEXT,
    FPHM TEXT,
    KPRQ TEXT NOT NULL,
    BSZT INTEGER NOT NULL DEFAULT 0
);
