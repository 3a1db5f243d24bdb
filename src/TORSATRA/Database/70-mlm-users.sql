-- TORSATRA database schema, part 7: MLM (referral commission) runs and gifts, the prospects' import,
-- and the procedures of the MLM, MLMPlans, UserInfo, WalletRequestCredits and UnregisterCustomers pages.
-- tblUserInfo (IntroducerUserId, Credit) and tblTransaction are defined in 30-tables-raw.sql.

-- One row per run of CalcMLM: the transaction ids it covered (ToTransactionId is NULL when nothing was new).
CREATE TABLE [tblMLMRunner] (
    [MLMRunnerId] bigint NOT NULL IDENTITY,
    [FromTransactionId] bigint NULL,
    [ToTransactionId] bigint NULL,
    [DateAdded] datetime2 NOT NULL DEFAULT (getdate()),
    [FinishDate] datetime2 NULL,
    CONSTRAINT [PK_tblMLMRunner] PRIMARY KEY ([MLMRunnerId])
);
GO

-- The gifts of a run: one row per plan, transaction and receiving introducer (UserId).
CREATE TABLE [tblMLMGiftData] (
    [MLMGiftDataId] bigint NOT NULL IDENTITY,
    [MLMRunnerId] bigint NOT NULL,
    [MLMPlanId] int NOT NULL,
    [TransactionId] bigint NOT NULL,
    [UserId] nvarchar(450) NULL,
    [Gift] bigint NOT NULL,
    CONSTRAINT [PK_tblMLMGiftData] PRIMARY KEY ([MLMGiftDataId]),
    CONSTRAINT [FK_tblMLMGiftData_tblMLMRunner] FOREIGN KEY ([MLMRunnerId]) REFERENCES [tblMLMRunner] ([MLMRunnerId]) ON DELETE CASCADE
);
GO

CREATE INDEX [IX_tblMLMGiftData_UserId] ON [tblMLMGiftData] ([UserId]);
GO

-- One import of prospects and its rows with the outcome of each.
CREATE TABLE [tblUnregisterCustomerImport] (
    [UnregisterCustomerImportId] bigint NOT NULL IDENTITY,
    [DateAdded] datetime2 NOT NULL DEFAULT (getdate()),
    CONSTRAINT [PK_tblUnregisterCustomerImport] PRIMARY KEY ([UnregisterCustomerImportId])
);
GO

CREATE TABLE [tblUnregisterCustomerImportRow] (
    [UnregisterCustomerImportRowId] bigint NOT NULL IDENTITY,
    [UnregisterCustomerImportId] bigint NOT NULL,
    [Row] int NOT NULL,
    [Name] nvarchar(500) NULL,
    [Family] nvarchar(500) NULL,
    [PhoneNumber] bigint NOT NULL,
    [Age] int NULL,
    [IsMan] bit NULL,
    [Result] nvarchar(200) NOT NULL,
    CONSTRAINT [PK_tblUnregisterCustomerImportRow] PRIMARY KEY ([UnregisterCustomerImportRowId]),
    CONSTRAINT [FK_tblUnregisterCustomerImportRow_Import] FOREIGN KEY ([UnregisterCustomerImportId]) REFERENCES [tblUnregisterCustomerImport] ([UnregisterCustomerImportId]) ON DELETE CASCADE
);
GO

-- MLM/Plan: every plan, typed as MLMController reads it.
CREATE PROCEDURE [dbo].[sp_GetMLMPlan]
AS
BEGIN
    SET NOCOUNT ON;
    SELECT [MLMPlanId], [LayerLevel], [MinimumAmountSale], [MinimumAmountSaleGift], [TransactionTypeId],
        [TransactionProductTypeId], [Commission], [FromDate], [ToDate], [ToUserId], [ChildTreshhold],
        [ChildTreshholdGift], [ChildMinimumAmountOfSale]
    FROM [tblMLMPlan]
    ORDER BY [MLMPlanId] DESC;
END
GO

-- MLM/RunMLMNow: covers the transactions after the last run's ToTransactionId. For each plan, each paid and
-- delivered transaction (PaymentStatus = 1 and ProductStatus = 1) of the plan's transaction type and product type
-- (NULL = any), made within the plan's dates (NULL = open), gives FLOOR(Amount * Commission) to the buyer's
-- introducer at the plan's layer (1 = the buyer's own introducer, 2 = that one's introducer, ...); a plan with a
-- ToUserId pays only that user. The gifts are recorded per plan, transaction and receiver, added to the
-- receivers' tblUserInfo.Credit; the run is one tblMLMRunner row.
CREATE PROCEDURE [dbo].[CalcMLM]
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @from bigint;
    DECLARE @to bigint;
    DECLARE @run bigint;
    DECLARE @plan int = 0;
    DECLARE @layer int;
    DECLARE @commission float;
    DECLARE @typeId int;
    DECLARE @productId int;
    DECLARE @fromDate datetime2;
    DECLARE @toDate datetime2;
    DECLARE @toUser nvarchar(450);
    DECLARE @i int;

    SET @from = (SELECT ISNULL(MAX([ToTransactionId]), 0) FROM [tblMLMRunner]) + 1;
    SET @to = (SELECT MAX([TransactionId]) FROM [tblTransaction] WHERE [TransactionId] >= @from);
    INSERT INTO [tblMLMRunner] ([FromTransactionId], [ToTransactionId], [DateAdded]) VALUES (@from, @to, GETDATE());
    SET @run = SCOPE_IDENTITY();

    IF @to IS NOT NULL
    BEGIN
        WHILE 1 = 1
        BEGIN
            SET @plan = (SELECT MIN([MLMPlanId]) FROM [tblMLMPlan] WHERE [MLMPlanId] > @plan);
            IF @plan IS NULL
            BEGIN
                BREAK;
            END
            SELECT @layer = ISNULL([LayerLevel], 1), @commission = ISNULL([Commission], 0), @typeId = [TransactionTypeId],
                @productId = [TransactionProductTypeId], @fromDate = [FromDate], @toDate = [ToDate], @toUser = [ToUserId]
            FROM [tblMLMPlan] WHERE [MLMPlanId] = @plan;
            IF @layer >= 1 AND @commission > 0
            BEGIN
                INSERT INTO [tblMLMGiftData] ([MLMRunnerId], [MLMPlanId], [TransactionId], [UserId], [Gift])
                SELECT @run, @plan, t.[TransactionId], u.[IntroducerUserId], CAST(FLOOR(t.[Amount] * @commission) AS bigint)
                FROM [tblTransaction] t INNER JOIN [tblUserInfo] u ON u.[UserId] = t.[UserId]
                WHERE t.[TransactionId] BETWEEN @from AND @to AND t.[PaymentStatus] = 1 AND t.[ProductStatus] = 1
                    AND u.[IntroducerUserId] IS NOT NULL
                    AND (@typeId IS NULL OR t.[TransactionTypeId] = @typeId)
                    AND (@productId IS NULL OR t.[TransactionProductTypeId] = @productId)
                    AND (@fromDate IS NULL OR t.[DateAdded] >= @fromDate)
                    AND (@toDate IS NULL OR t.[DateAdded] <= @toDate);
                -- Walk up one introducer per layer above the first; chains that end early get nothing.
                SET @i = 1;
                WHILE @i < @layer
                BEGIN
                    UPDATE [tblMLMGiftData] SET [UserId] = (SELECT u.[IntroducerUserId] FROM [tblUserInfo] u WHERE u.[UserId] = [tblMLMGiftData].[UserId])
                    WHERE [MLMRunnerId] = @run AND [MLMPlanId] = @plan;
                    DELETE FROM [tblMLMGiftData] WHERE [MLMRunnerId] = @run AND [MLMPlanId] = @plan AND [UserId] IS NULL;
                    SET @i = @i + 1;
                END
                IF @toUser IS NOT NULL
                BEGIN
                    DELETE FROM [tblMLMGiftData] WHERE [MLMRunnerId] = @run AND [MLMPlanId] = @plan AND [UserId] <> @toUser;
                END
                DELETE FROM [tblMLMGiftData] WHERE [MLMRunnerId] = @run AND [MLMPlanId] = @plan AND [Gift] <= 0;
            END
        END

        -- Receivers without a profile row get one, so that the credit has a place.
        INSERT INTO [tblUserInfo] ([UserId])
        SELECT DISTINCT g.[UserId] FROM [tblMLMGiftData] g
        WHERE g.[MLMRunnerId] = @run AND EXISTS (SELECT 1 FROM [AspNetUsers] a WHERE a.[Id] = g.[UserId])
            AND NOT EXISTS (SELECT 1 FROM [tblUserInfo] x WHERE x.[UserId] = g.[UserId]);
        UPDATE [tblUserInfo] SET [Credit] = [Credit] + (SELECT SUM(g.[Gift]) FROM [tblMLMGiftData] g WHERE g.[MLMRunnerId] = @run AND g.[UserId] = [tblUserInfo].[UserId])
        WHERE [UserId] IN (SELECT g.[UserId] FROM [tblMLMGiftData] g WHERE g.[MLMRunnerId] = @run);
    END
    UPDATE [tblMLMRunner] SET [FinishDate] = GETDATE() WHERE [MLMRunnerId] = @run;
END
GO

-- MLM/Runner: the runs, newest first, one row per run and plan with the plan's total gift and receivers
-- (a run that gave nothing has one row with MLMPlanId NULL).
CREATE PROCEDURE [dbo].[sp_GetMLMRunner]
AS
BEGIN
    SET NOCOUNT ON;
    SELECT CAST(r.[MLMRunnerId] AS bigint) AS [MLMRunner], r.[FromTransactionId], r.[ToTransactionId], r.[DateAdded],
        r.[FinishDate], CAST(ISNULL(SUM(g.[Gift]), 0) AS bigint) AS [SumCredit],
        CAST(COUNT_BIG(DISTINCT g.[UserId]) AS bigint) AS [SumPerson], g.[MLMPlanId]
    FROM [tblMLMRunner] r LEFT JOIN [tblMLMGiftData] g ON g.[MLMRunnerId] = r.[MLMRunnerId]
    GROUP BY r.[MLMRunnerId], r.[FromTransactionId], r.[ToTransactionId], r.[DateAdded], r.[FinishDate], g.[MLMPlanId]
    ORDER BY r.[MLMRunnerId] DESC, g.[MLMPlanId];
END
GO

-- MLM/Introducer: the introducer's user name and e-mail of one user (no row when there is none).
CREATE PROCEDURE [dbo].[sp_getCurrentUserIntroducer] @userid nvarchar(450)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT a.[UserName], a.[Email]
    FROM [tblUserInfo] u INNER JOIN [AspNetUsers] a ON a.[Id] = u.[IntroducerUserId]
    WHERE u.[UserId] = @userid;
END
GO

-- MLM/Introducer: every user that has an introducer: user name, introducer's user name, and how many users
-- the user has introduced.
CREATE PROCEDURE [dbo].[sp_GetIntroduceData]
AS
BEGIN
    SET NOCOUNT ON;
    SELECT a.[UserName], i.[UserName] AS [IntroducerUserName],
        CAST((SELECT COUNT(*) FROM [tblUserInfo] c WHERE c.[IntroducerUserId] = u.[UserId]) AS int) AS [IntroducedCount]
    FROM [tblUserInfo] u
        INNER JOIN [AspNetUsers] a ON a.[Id] = u.[UserId]
        INNER JOIN [AspNetUsers] i ON i.[Id] = u.[IntroducerUserId]
    ORDER BY u.[UserInfoId] DESC;
END
GO

-- May @UserInfo (user name or e-mail) become the introducer of @userid? -1 no such user, -4 the user himself,
-- -3 the user already has an introducer, -2 the introducer is in the user's downline, 1 yes.
CREATE PROCEDURE [dbo].[sp_getValidationOfIntroduceSomeBody_forAdmin] @UserInfo nvarchar(256) = NULL, @userid nvarchar(450) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @introducerId nvarchar(450);
    DECLARE @cur nvarchar(450);
    DECLARE @steps int = 0;
    SET @introducerId = (SELECT TOP (1) [Id] FROM [AspNetUsers]
        WHERE [NormalizedUserName] = UPPER(LTRIM(RTRIM(@UserInfo))) OR [NormalizedEmail] = UPPER(LTRIM(RTRIM(@UserInfo))));
    IF @introducerId IS NULL
    BEGIN
        SELECT CAST(-1 AS int) AS [Result];
        RETURN;
    END
    IF @introducerId = @userid
    BEGIN
        SELECT CAST(-4 AS int) AS [Result];
        RETURN;
    END
    IF EXISTS (SELECT 1 FROM [tblUserInfo] WHERE [UserId] = @userid AND [IntroducerUserId] IS NOT NULL)
    BEGIN
        SELECT CAST(-3 AS int) AS [Result];
        RETURN;
    END
    SET @cur = @introducerId;
    WHILE @cur IS NOT NULL AND @steps < 100000
    BEGIN
        SET @cur = (SELECT [IntroducerUserId] FROM [tblUserInfo] WHERE [UserId] = @cur);
        IF @cur = @userid
        BEGIN
            SELECT CAST(-2 AS int) AS [Result];
            RETURN;
        END
        SET @steps = @steps + 1;
    END
    SELECT CAST(1 AS int) AS [Result];
END
GO

-- Sets @introducerId (user name or e-mail, as typed) as the introducer of @userid, once; the page validates first.
CREATE PROCEDURE [dbo].[sp_SubmitIntroducer_forAdmin] @userid nvarchar(450), @introducerId nvarchar(256)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @id nvarchar(450);
    SET @id = (SELECT TOP (1) [Id] FROM [AspNetUsers]
        WHERE [NormalizedUserName] = UPPER(LTRIM(RTRIM(@introducerId))) OR [NormalizedEmail] = UPPER(LTRIM(RTRIM(@introducerId))));
    IF @id IS NULL OR @id = @userid
    BEGIN
        RETURN;
    END
    IF NOT EXISTS (SELECT 1 FROM [tblUserInfo] WHERE [UserId] = @userid)
    BEGIN
        INSERT INTO [tblUserInfo] ([UserId]) SELECT [Id] FROM [AspNetUsers] WHERE [Id] = @userid;
    END
    UPDATE [tblUserInfo] SET [IntroducerUserId] = @id WHERE [UserId] = @userid AND [IntroducerUserId] IS NULL;
END
GO

-- MLMPlans.PercentIsValid: @Commission is a fraction (0.05 = 5%). It must be above 0, and with the other plans
-- that can pay on the same transactions (same or unset product and transaction type; @id, the plan being
-- edited, left out) the total may not pass 100%. @UserId (the admin asking) is not needed.
CREATE PROCEDURE [dbo].[sp_MLMPlanValidatation] @ProductId int = NULL, @TransActionType int = NULL, @Commission float = NULL,
    @id int = NULL, @UserId nvarchar(450) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @others float;
    IF @Commission IS NULL OR @Commission <= 0 OR @Commission > 1
    BEGIN
        SELECT CAST(0 AS bit) AS [isValid], CAST(N'درصد پورسانت باید بیشتر از صفر و حداکثر ۱۰۰٪ باشد.' AS nvarchar(400)) AS [ErrorDetails];
        RETURN;
    END
    SET @others = (SELECT ISNULL(SUM([Commission]), 0) FROM [tblMLMPlan]
        WHERE (@id IS NULL OR [MLMPlanId] <> @id)
            AND ([TransactionProductTypeId] IS NULL OR @ProductId IS NULL OR [TransactionProductTypeId] = @ProductId)
            AND ([TransactionTypeId] IS NULL OR @TransActionType IS NULL OR [TransactionTypeId] = @TransActionType));
    IF @others + @Commission > 1.0000001
    BEGIN
        SELECT CAST(0 AS bit) AS [isValid],
            CAST(CONCAT(N'مجموع پورسانت طرح‌های این محصول و نوع تراکنش از ۱۰۰٪ بیشتر می‌شود. درصد باقی‌مانده: ',
                CAST(FLOOR((1 - @others) * 100 + 0.0000001) AS int), N'%') AS nvarchar(400)) AS [ErrorDetails];
        RETURN;
    END
    SELECT CAST(1 AS bit) AS [isValid], CAST(N'' AS nvarchar(400)) AS [ErrorDetails];
END
GO

-- UserInfo/Index: every user's profile, newest first (@userId, the admin asking, is not needed).
CREATE PROCEDURE [dbo].[sp_getUserInfo] @userId nvarchar(450) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    SELECT u.[UserInfoId], u.[UserId], a.[UserName], a.[Email], u.[Mobile], u.[Name], u.[LastName], u.[YearOfBirth],
        u.[Score], u.[IsActive], u.[IsActiveCredit], u.[CanBuyB2B], u.[FirebaseToken]
    FROM [tblUserInfo] u INNER JOIN [AspNetUsers] a ON a.[Id] = u.[UserId]
    ORDER BY u.[UserInfoId] DESC;
END
GO

-- UserInfo/EditPhoneEmail: sets the given (non-NULL) e-mail, mobile and B2B password (an MD5 hex) of one profile.
-- -1 the e-mail is another user's, -2 the mobile is another user's, 0 no such profile, 1 saved.
CREATE PROCEDURE [dbo].[sp_EditUserEmailAndPhone] @userId nvarchar(450) = NULL, @userInfoId int, @Email nvarchar(256) = NULL,
    @Phone bigint = NULL, @b2bPassword nvarchar(100) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @target nvarchar(450);
    SET @target = (SELECT [UserId] FROM [tblUserInfo] WHERE [UserInfoId] = @userInfoId);
    IF @target IS NULL
    BEGIN
        SELECT CAST(0 AS int) AS [Result];
        RETURN;
    END
    IF @Email IS NOT NULL AND EXISTS (SELECT 1 FROM [AspNetUsers] WHERE [NormalizedEmail] = UPPER(LTRIM(RTRIM(@Email))) AND [Id] <> @target)
    BEGIN
        SELECT CAST(-1 AS int) AS [Result];
        RETURN;
    END
    IF @Phone IS NOT NULL AND EXISTS (SELECT 1 FROM [tblUserInfo] WHERE [Mobile] = @Phone AND [UserInfoId] <> @userInfoId)
    BEGIN
        SELECT CAST(-2 AS int) AS [Result];
        RETURN;
    END
    IF @Email IS NOT NULL
    BEGIN
        UPDATE [AspNetUsers] SET [Email] = LTRIM(RTRIM(@Email)), [NormalizedEmail] = UPPER(LTRIM(RTRIM(@Email))) WHERE [Id] = @target;
    END
    IF @Phone IS NOT NULL
    BEGIN
        UPDATE [tblUserInfo] SET [Mobile] = @Phone WHERE [UserInfoId] = @userInfoId;
    END
    IF @b2bPassword IS NOT NULL
    BEGIN
        UPDATE [tblUserInfo] SET [B2BPassword] = @b2bPassword WHERE [UserInfoId] = @userInfoId;
    END
    SELECT CAST(1 AS int) AS [Result];
END
GO

-- WalletRequestCredits: clears the MLM gift rows that were calculated for @userid.
CREATE PROCEDURE [dbo].[sp_DeleteAllUserMLMGiftCalcData] @userid nvarchar(450)
AS
BEGIN
    SET NOCOUNT ON;
    DELETE FROM [tblMLMGiftData] WHERE [UserId] = @userid;
END
GO

-- WalletRequestCredits: moves @amount of credit from @userid to @touserid (an id, user name or e-mail).
-- Returns -1 amount not positive, -2 no such receiver or the sender himself, -3 not enough credit, 1 done.
CREATE PROCEDURE [dbo].[sp_SendCreditToUser] @userid nvarchar(450), @touserid nvarchar(450), @amount bigint
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @to nvarchar(450);
    IF @amount IS NULL OR @amount <= 0
    BEGIN
        RETURN -1;
    END
    SET @to = (SELECT TOP (1) [Id] FROM [AspNetUsers]
        WHERE [Id] = LTRIM(RTRIM(@touserid)) OR [NormalizedUserName] = UPPER(LTRIM(RTRIM(@touserid))) OR [NormalizedEmail] = UPPER(LTRIM(RTRIM(@touserid))));
    IF @to IS NULL OR @to = @userid
    BEGIN
        RETURN -2;
    END
    IF ISNULL((SELECT [Credit] FROM [tblUserInfo] WHERE [UserId] = @userid), 0) < @amount
    BEGIN
        RETURN -3;
    END
    IF NOT EXISTS (SELECT 1 FROM [tblUserInfo] WHERE [UserId] = @to)
    BEGIN
        INSERT INTO [tblUserInfo] ([UserId]) VALUES (@to);
    END
    UPDATE [tblUserInfo] SET [Credit] = [Credit] - @amount WHERE [UserId] = @userid;
    UPDATE [tblUserInfo] SET [Credit] = [Credit] + @amount WHERE [UserId] = @to;
    RETURN 1;
END
GO

-- UnregisterCustomers/FromExcel: @dataStrCsv is flat CSV, six fields a record and no line breaks:
-- Row,Name,Family,PhoneNumber,Age,IsMan,Row,... (PhoneNumber 0 = invalid; Age and IsMan may be empty; IsMan is
-- True or False). New phones are added to tblUnregisterCustomer; the result has one row per record with its outcome.
CREATE PROCEDURE [dbo].[sp_addUnregisterCustomerCsv] @dataStrCsv nvarchar(max)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @s nvarchar(max);
    DECLARE @len int;
    DECLARE @pos int = 1;
    DECLARE @next int;
    DECLARE @f int = 0;
    DECLARE @v nvarchar(max);
    DECLARE @row int;
    DECLARE @name nvarchar(500);
    DECLARE @family nvarchar(500);
    DECLARE @phone bigint;
    DECLARE @age int;
    DECLARE @isMan bit;
    DECLARE @result nvarchar(200);
    DECLARE @import bigint;

    INSERT INTO [tblUnregisterCustomerImport] ([DateAdded]) VALUES (GETDATE());
    SET @import = SCOPE_IDENTITY();
    SET @s = CONCAT(ISNULL(@dataStrCsv, N''), N',');
    SET @len = LEN(@s);
    WHILE @pos <= @len
    BEGIN
        SET @next = CHARINDEX(N',', @s, @pos);
        SET @v = LTRIM(RTRIM(SUBSTRING(@s, @pos, @next - @pos)));
        SET @pos = @next + 1;
        IF @f = 0
        BEGIN
            SET @row = CAST(@v AS int);
        END
        IF @f = 1
        BEGIN
            SET @name = CASE WHEN LEN(@v) = 0 THEN NULL ELSE @v END;
        END
        IF @f = 2
        BEGIN
            SET @family = CASE WHEN LEN(@v) = 0 THEN NULL ELSE @v END;
        END
        IF @f = 3
        BEGIN
            SET @phone = CASE WHEN LEN(@v) = 0 THEN 0 ELSE CAST(@v AS bigint) END;
        END
        IF @f = 4
        BEGIN
            SET @age = CASE WHEN LEN(@v) = 0 THEN NULL ELSE CAST(@v AS int) END;
        END
        IF @f = 5
        BEGIN
            SET @isMan = CASE WHEN @v = N'True' THEN CAST(1 AS bit) WHEN @v = N'False' THEN CAST(0 AS bit) ELSE NULL END;
            IF @phone <= 0
            BEGIN
                SET @result = N'شماره موبایل نامعتبر است';
            END
            ELSE
            BEGIN
                IF EXISTS (SELECT 1 FROM [tblUnregisterCustomer] WHERE [PhoneNumber] = @phone)
                BEGIN
                    SET @result = N'تکراری';
                END
                ELSE
                BEGIN
                    IF EXISTS (SELECT 1 FROM [tblUserInfo] WHERE [Mobile] = @phone)
                    BEGIN
                        SET @result = N'کاربر ثبت‌نام‌شده';
                    END
                    ELSE
                    BEGIN
                        INSERT INTO [tblUnregisterCustomer] ([PhoneNumber], [Name], [Family], [IsMan], [Age])
                        VALUES (@phone, @name, @family, @isMan, @age);
                        SET @result = N'ثبت شد';
                    END
                END
            END
            INSERT INTO [tblUnregisterCustomerImportRow] ([UnregisterCustomerImportId], [Row], [Name], [Family], [PhoneNumber], [Age], [IsMan], [Result])
            VALUES (@import, @row, @name, @family, @phone, @age, @isMan, @result);
            SET @f = -1;
        END
        SET @f = @f + 1;
    END
    SELECT [Row] AS [ردیف], [Name] AS [نام], [Family] AS [نام خانوادگی], [PhoneNumber] AS [موبایل], [Age] AS [سن],
        CAST(CASE WHEN [IsMan] = 1 THEN N'مرد' WHEN [IsMan] = 0 THEN N'زن' ELSE N'' END AS nvarchar(10)) AS [جنسیت],
        [Result] AS [نتیجه]
    FROM [tblUnregisterCustomerImportRow]
    WHERE [UnregisterCustomerImportId] = @import
    ORDER BY [Row];
END
GO
