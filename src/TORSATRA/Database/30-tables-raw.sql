-- TORSATRA database schema, part 3: tables that the raw SQL and the stored procedures use and that no EF
-- context maps. The EF entity Transaction (table [Transaction]) is the view of tblTransaction defined with
-- the transaction procedures.

CREATE TABLE [tblUserInfo] (
    [UserInfoId] int NOT NULL IDENTITY,
    [UserId] nvarchar(450) NOT NULL,
    [Name] nvarchar(100) NULL,
    [LastName] nvarchar(100) NULL,
    [Mobile] bigint NULL,
    [YearOfBirth] int NULL,
    [Score] int NOT NULL DEFAULT (0),
    [IsActive] bit NOT NULL DEFAULT (1),
    [IsActiveCredit] bit NOT NULL DEFAULT (0),
    [CanBuyB2B] bit NOT NULL DEFAULT (0),
    [B2BPassword] nvarchar(100) NULL,
    [FirebaseToken] nvarchar(max) NULL,
    [IntroducerUserId] nvarchar(450) NULL,
    [Credit] bigint NOT NULL DEFAULT (0),
    [DateAdded] datetime2 NOT NULL DEFAULT (getdate()),
    CONSTRAINT [PK_tblUserInfo] PRIMARY KEY ([UserInfoId]),
    CONSTRAINT [FK_tblUserInfo_AspNetUsers_UserId] FOREIGN KEY ([UserId]) REFERENCES [AspNetUsers] ([Id]) ON DELETE CASCADE
);
GO

CREATE UNIQUE INDEX [IX_tblUserInfo_UserId] ON [tblUserInfo] ([UserId]);
GO

CREATE TABLE [tblTransaction] (
    [TransactionId] bigint NOT NULL IDENTITY,
    [UserId] nvarchar(450) NULL,
    [Amount] bigint NOT NULL DEFAULT (0),
    [ExtraAmount] bigint NOT NULL DEFAULT (0),
    [ExtraAmountTitle] nvarchar(200) NULL,
    [TransactionProductTypeId] int NULL,
    [TransactionTypeId] int NULL,
    [TransactionBankAndTerminalId] int NULL,
    [SKUId] bigint NULL,
    [FromPhoneNumber] bigint NULL,
    [ToPhoneNumber] bigint NULL,
    [IsNet] bit NULL,
    [OpratorId] int NULL,
    [SimTypeId] int NULL,
    [PaymentStatus] int NOT NULL DEFAULT (0),
    [ProductStatus] int NOT NULL DEFAULT (0),
    [Product_CartId] bigint NULL,
    [ReferenceNumber] nvarchar(100) NULL,
    [TraceNumber] nvarchar(100) NULL,
    [WorkFlowRunId] bigint NULL,
    [DateAdded] datetime2 NOT NULL DEFAULT (getdate()),
    [ResponseDate] datetime2 NULL,
    CONSTRAINT [PK_tblTransaction] PRIMARY KEY ([TransactionId]),
    CONSTRAINT [FK_tblTransaction_tblTransactionProductType] FOREIGN KEY ([TransactionProductTypeId]) REFERENCES [tblTransactionProductType] ([TransactionProductTypeId]),
    CONSTRAINT [FK_tblTransaction_tblTransactionType] FOREIGN KEY ([TransactionTypeId]) REFERENCES [tblTransactionType] ([TransactionTypeId]),
    CONSTRAINT [FK_tblTransaction_tblTransactionBankAndTerminal] FOREIGN KEY ([TransactionBankAndTerminalId]) REFERENCES [tblTransactionBankAndTerminal] ([BankAndTerminalId])
);
GO

CREATE INDEX [IX_tblTransaction_UserId] ON [tblTransaction] ([UserId]);
GO
