-- TORSATRA database schema: the transaction pages (TransactionsController). The view [Transaction] that the EF
-- entity Transaction maps, the request log that LoggerInfo reads, and the procedures of the search, the log, the
-- pivots, the workflow trace by phone and one transaction's details.
-- tblTransaction.PaymentStatus / ProductStatus: 1 = done (paid / delivered), 0 = not done; any other code is shown
-- as its number. A to-date with no time of day takes in that whole day.

CREATE VIEW [Transaction] AS
SELECT t.[TransactionId], t.[Amount], t.[ExtraAmount], t.[ExtraAmountTitle], b.[Title] AS [BankAndTerminal],
    t.[DateAdded], t.[ResponseDate], t.[FromPhoneNumber], t.[ToPhoneNumber], t.[IsNet], t.[OpratorId], t.[SimTypeId],
    CAST(CASE t.[PaymentStatus] WHEN 1 THEN N'پرداخت‌شده' WHEN 0 THEN N'پرداخت‌نشده' ELSE CONCAT(N'', t.[PaymentStatus]) END AS nvarchar(50)) AS [PaymentStatus],
    CAST(CASE t.[ProductStatus] WHEN 1 THEN N'تحویل‌شده' WHEN 0 THEN N'تحویل‌نشده' ELSE CONCAT(N'', t.[ProductStatus]) END AS nvarchar(50)) AS [ProductStatus],
    p.[Title] AS [ProductType], t.[Product_CartId], t.[ReferenceNumber], t.[TraceNumber], tt.[Title] AS [TransactionType],
    t.[WorkFlowRunId], u.[UserName], u.[Email], i.[Name], i.[LastName]
FROM [tblTransaction] t
LEFT JOIN [tblTransactionBankAndTerminal] b ON b.[BankAndTerminalId] = t.[TransactionBankAndTerminalId]
LEFT JOIN [tblTransactionProductType] p ON p.[TransactionProductTypeId] = t.[TransactionProductTypeId]
LEFT JOIN [tblTransactionType] tt ON tt.[TransactionTypeId] = t.[TransactionTypeId]
LEFT JOIN [AspNetUsers] u ON u.[Id] = t.[UserId]
LEFT JOIN [tblUserInfo] i ON i.[UserId] = t.[UserId];
GO

CREATE TABLE [tblLogger] (
    [LoggerId] bigint NOT NULL IDENTITY,
    [ExceptionMessage] nvarchar(max) NULL,
    [ExceptionStackTrace] nvarchar(max) NULL,
    [Url] nvarchar(2000) NULL,
    [LogTime] datetime2 NULL,
    [PostedParam] nvarchar(max) NULL,
    [Username] nvarchar(256) NULL,
    [DateAdded] datetime2 NOT NULL DEFAULT (getdate()),
    [IP] nvarchar(50) NULL,
    [OS] nvarchar(100) NULL,
    [Browser] nvarchar(200) NULL,
    CONSTRAINT [PK_tblLogger] PRIMARY KEY ([LoggerId])
);
GO

CREATE INDEX [IX_tblLogger_DateAdded] ON [tblLogger] ([DateAdded]);
GO

CREATE INDEX [IX_tblTransaction_DateAdded] ON [tblTransaction] ([DateAdded]);
GO

-- The search: the newest @cnt matching rows, then one row of totals over every match. @typeOfTransaction:
-- -1 any, 1 successful (paid and delivered), 0 not successful.
CREATE PROCEDURE [dbo].[sp_GetTransactionData]
    @transactionid bigint = NULL, @productId int = NULL, @transationtypeid int = NULL, @mobile bigint = NULL,
    @userid nvarchar(450) = NULL, @fromDate datetime = NULL, @todate datetime = NULL, @typeOfTransaction int = -1,
    @cnt nvarchar(20) = N'5'
AS
BEGIN
    SET NOCOUNT ON;
    IF @cnt IS NULL OR LTRIM(RTRIM(@cnt)) = N''
    BEGIN
        SET @cnt = N'5';
    END
    DECLARE @top int = CAST(@cnt AS int);
    IF @top < 1
    BEGIN
        SET @top = 5;
    END
    DECLARE @toEnd datetime2 = NULL;
    IF @todate IS NOT NULL
    BEGIN
        SET @toEnd = IIF(DATEPART(HOUR, @todate) = 0 AND DATEPART(MINUTE, @todate) = 0 AND DATEPART(SECOND, @todate) = 0,
            DATEADD(DAY, 1, @todate), DATEADD(SECOND, 1, @todate));
    END
    IF @userid = N''
    BEGIN
        SET @userid = NULL;
    END

    SELECT TOP (@top) t.[TransactionId], t.[Amount], t.[ExtraAmount], t.[ExtraAmountTitle], v.[BankAndTerminal],
        t.[DateAdded], t.[ResponseDate], t.[FromPhoneNumber], t.[ToPhoneNumber], t.[IsNet], t.[OpratorId], t.[SimTypeId],
        v.[PaymentStatus], v.[ProductStatus], v.[ProductType], t.[Product_CartId], t.[ReferenceNumber], t.[TraceNumber],
        v.[TransactionType], t.[WorkFlowRunId], v.[UserName], v.[Email], v.[Name], v.[LastName]
    FROM [tblTransaction] t
    INNER JOIN [Transaction] v ON v.[TransactionId] = t.[TransactionId]
    WHERE (@transactionid IS NULL OR t.[TransactionId] = @transactionid)
        AND (@productId IS NULL OR t.[TransactionProductTypeId] = @productId)
        AND (@transationtypeid IS NULL OR t.[TransactionTypeId] = @transationtypeid)
        AND (@mobile IS NULL OR t.[FromPhoneNumber] = @mobile OR t.[ToPhoneNumber] = @mobile)
        AND (@userid IS NULL OR t.[UserId] = @userid)
        AND (@fromDate IS NULL OR t.[DateAdded] >= @fromDate)
        AND (@toEnd IS NULL OR t.[DateAdded] < @toEnd)
        AND (@typeOfTransaction = -1
            OR (@typeOfTransaction = 1 AND t.[PaymentStatus] = 1 AND t.[ProductStatus] = 1)
            OR (@typeOfTransaction = 0 AND (t.[PaymentStatus] <> 1 OR t.[ProductStatus] <> 1)))
    ORDER BY t.[TransactionId] DESC;

    SELECT CAST(COUNT_BIG(*) AS bigint) AS [تعداد],
        CAST(ISNULL(SUM(t.[Amount]), 0) AS bigint) AS [جمع مبلغ],
        CAST(ISNULL(SUM(t.[ExtraAmount]), 0) AS bigint) AS [جمع مبلغ اضافه],
        CAST(ISNULL(SUM(CASE WHEN t.[PaymentStatus] = 1 AND t.[ProductStatus] = 1 THEN 1 ELSE 0 END), 0) AS bigint) AS [تعداد موفق],
        CAST(ISNULL(SUM(CASE WHEN t.[PaymentStatus] = 1 AND t.[ProductStatus] = 1 THEN t.[Amount] ELSE 0 END), 0) AS bigint) AS [جمع مبلغ موفق]
    FROM [tblTransaction] t
    WHERE (@transactionid IS NULL OR t.[TransactionId] = @transactionid)
        AND (@productId IS NULL OR t.[TransactionProductTypeId] = @productId)
        AND (@transationtypeid IS NULL OR t.[TransactionTypeId] = @transationtypeid)
        AND (@mobile IS NULL OR t.[FromPhoneNumber] = @mobile OR t.[ToPhoneNumber] = @mobile)
        AND (@userid IS NULL OR t.[UserId] = @userid)
        AND (@fromDate IS NULL OR t.[DateAdded] >= @fromDate)
        AND (@toEnd IS NULL OR t.[DateAdded] < @toEnd)
        AND (@typeOfTransaction = -1
            OR (@typeOfTransaction = 1 AND t.[PaymentStatus] = 1 AND t.[ProductStatus] = 1)
            OR (@typeOfTransaction = 0 AND (t.[PaymentStatus] <> 1 OR t.[ProductStatus] <> 1)));
END
GO

-- The request log, newest first (at most 1000 rows); @OnlyErr keeps the rows that carry an exception.
CREATE PROCEDURE [dbo].[sp_getUserLogger]
    @fromDate datetime = NULL, @todate datetime = NULL, @username nvarchar(256) = NULL, @url nvarchar(2000) = NULL,
    @OnlyErr bit = 0
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @toEnd datetime2 = NULL;
    IF @todate IS NOT NULL
    BEGIN
        SET @toEnd = IIF(DATEPART(HOUR, @todate) = 0 AND DATEPART(MINUTE, @todate) = 0 AND DATEPART(SECOND, @todate) = 0,
            DATEADD(DAY, 1, @todate), DATEADD(SECOND, 1, @todate));
    END
    SELECT TOP (1000) [LoggerId], [Browser], [OS], [Url], [Username], [DateAdded], [ExceptionMessage],
        [ExceptionStackTrace], [LogTime], [IP], [PostedParam]
    FROM [tblLogger]
    WHERE (@fromDate IS NULL OR [DateAdded] >= @fromDate)
        AND (@toEnd IS NULL OR [DateAdded] < @toEnd)
        AND (@username IS NULL OR [Username] = @username)
        AND (@url IS NULL OR [Url] LIKE CONCAT(N'%', @url, N'%'))
        AND (@OnlyErr = 0 OR ([ExceptionMessage] IS NOT NULL AND [ExceptionMessage] <> N''))
    ORDER BY [LoggerId] DESC;
END
GO

-- Counts and amounts by product type x transaction type x bank terminal. A status of -1 matches any.
CREATE PROCEDURE [dbo].[sp_getTransactionPivot]
    @fromDate datetime = NULL, @todate datetime = NULL, @productStatus int = -1, @paymentStatus int = -1
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @toEnd datetime2 = NULL;
    IF @todate IS NOT NULL
    BEGIN
        SET @toEnd = IIF(DATEPART(HOUR, @todate) = 0 AND DATEPART(MINUTE, @todate) = 0 AND DATEPART(SECOND, @todate) = 0,
            DATEADD(DAY, 1, @todate), DATEADD(SECOND, 1, @todate));
    END
    SELECT CAST(SUM(t.[Amount]) AS bigint) AS [sumAmount],
        CAST(t.[TransactionProductTypeId] AS int) AS [TransactionProductTypeId],
        CAST(t.[TransactionTypeId] AS int) AS [TransactionTypeId],
        CAST(t.[TransactionBankAndTerminalId] AS int) AS [TransactionBankAndTerminalId],
        CAST(COUNT_BIG(*) AS bigint) AS [cnt_all]
    FROM [tblTransaction] t
    WHERE (@fromDate IS NULL OR t.[DateAdded] >= @fromDate)
        AND (@toEnd IS NULL OR t.[DateAdded] < @toEnd)
        AND (@productStatus = -1 OR t.[ProductStatus] = @productStatus)
        AND (@paymentStatus = -1 OR t.[PaymentStatus] = @paymentStatus)
    GROUP BY t.[TransactionProductTypeId], t.[TransactionTypeId], t.[TransactionBankAndTerminalId]
    ORDER BY t.[TransactionProductTypeId], t.[TransactionTypeId], t.[TransactionBankAndTerminalId];
END
GO

-- The same report, one row per SKU as well.
CREATE PROCEDURE [dbo].[sp_getTransactionPivotWithSKU]
    @fromDate datetime = NULL, @todate datetime = NULL, @productStatus int = -1, @paymentStatus int = -1
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @toEnd datetime2 = NULL;
    IF @todate IS NOT NULL
    BEGIN
        SET @toEnd = IIF(DATEPART(HOUR, @todate) = 0 AND DATEPART(MINUTE, @todate) = 0 AND DATEPART(SECOND, @todate) = 0,
            DATEADD(DAY, 1, @todate), DATEADD(SECOND, 1, @todate));
    END
    SELECT CAST(SUM(t.[Amount]) AS bigint) AS [sumAmount],
        CAST(t.[TransactionProductTypeId] AS int) AS [TransactionProductTypeId],
        CAST(t.[TransactionTypeId] AS int) AS [TransactionTypeId],
        CAST(t.[TransactionBankAndTerminalId] AS int) AS [TransactionBankAndTerminalId],
        CAST(t.[SKUId] AS bigint) AS [sku],
        CAST(MAX(s.[Title]) AS nvarchar(max)) AS [SKUTitle],
        CAST(COUNT_BIG(*) AS bigint) AS [cnt_all]
    FROM [tblTransaction] t
    LEFT JOIN [tblSKU] s ON s.[SKUId] = t.[SKUId]
    WHERE (@fromDate IS NULL OR t.[DateAdded] >= @fromDate)
        AND (@toEnd IS NULL OR t.[DateAdded] < @toEnd)
        AND (@productStatus = -1 OR t.[ProductStatus] = @productStatus)
        AND (@paymentStatus = -1 OR t.[PaymentStatus] = @paymentStatus)
    GROUP BY t.[TransactionProductTypeId], t.[TransactionTypeId], t.[TransactionBankAndTerminalId], t.[SKUId]
    ORDER BY t.[TransactionProductTypeId], t.[SKUId], t.[TransactionTypeId], t.[TransactionBankAndTerminalId];
END
GO

-- The workflow runs of the transactions from or to a phone, or of the user whose mobile it is.
CREATE PROCEDURE [dbo].[sp_getWFRIDFromPhone]
    @phone bigint
AS
BEGIN
    SET NOCOUNT ON;
    SELECT DISTINCT CAST(t.[WorkFlowRunId] AS bigint) AS [WorkFlowRunId]
    FROM [tblTransaction] t
    WHERE t.[WorkFlowRunId] IS NOT NULL
        AND (t.[FromPhoneNumber] = @phone OR t.[ToPhoneNumber] = @phone
            OR t.[UserId] IN (SELECT i.[UserId] FROM [tblUserInfo] i WHERE i.[Mobile] = @phone));
END
GO

-- One transaction with every detail, under Persian column names (the Index page shows them as labels).
CREATE PROCEDURE [dbo].[sp_getTransactionDetails]
    @tid bigint
AS
BEGIN
    SET NOCOUNT ON;
    SELECT t.[TransactionId] AS [شناسه], v.[TransactionType] AS [نوع تراکنش], v.[ProductType] AS [نوع محصول],
        c.[Name] AS [شرکت], s.[Title] AS [SKU], v.[BankAndTerminal] AS [بانک و ترمینال], t.[Amount] AS [مبلغ],
        t.[ExtraAmount] AS [مبلغ اضافه], t.[ExtraAmountTitle] AS [عنوان مبلغ اضافه],
        t.[FromPhoneNumber] AS [از شماره], t.[ToPhoneNumber] AS [به شماره], t.[IsNet] AS [اینترنتی],
        t.[OpratorId] AS [اپراتور], t.[SimTypeId] AS [نوع سیم‌کارت], v.[PaymentStatus] AS [وضعیت پرداخت],
        v.[ProductStatus] AS [وضعیت محصول], t.[Product_CartId] AS [سبد خرید], t.[ReferenceNumber] AS [شماره مرجع],
        t.[TraceNumber] AS [شماره پیگیری], t.[WorkFlowRunId] AS [اجرای گردش کار], t.[DateAdded] AS [تاریخ ثبت],
        t.[ResponseDate] AS [تاریخ پاسخ], v.[UserName] AS [کاربر], v.[Email] AS [ایمیل], v.[Name] AS [نام],
        v.[LastName] AS [نام خانوادگی], i.[Mobile] AS [موبایل کاربر]
    FROM [tblTransaction] t
    INNER JOIN [Transaction] v ON v.[TransactionId] = t.[TransactionId]
    LEFT JOIN [tblSKU] s ON s.[SKUId] = t.[SKUId]
    LEFT JOIN [tblTransactionProductType] p ON p.[TransactionProductTypeId] = t.[TransactionProductTypeId]
    LEFT JOIN [tblCompany] c ON c.[CompanyId] = p.[CompanyId]
    LEFT JOIN [tblUserInfo] i ON i.[UserId] = t.[UserId]
    WHERE t.[TransactionId] = @tid;
END
GO
