-- TORSATRA database schema, part 1: the tables of ApplicationDbContext (ASP.NET Core Identity) and of
-- TORSATRADbContext, with their keys, foreign keys and indexes. A method's parameters and a step's default
-- values go with their owner on delete (ON DELETE CASCADE), as the pages delete only the owner row.

CREATE TABLE [AspNetRoles] (
    [Id] nvarchar(450) NOT NULL,
    [Name] nvarchar(256) NULL,
    [NormalizedName] nvarchar(256) NULL,
    [ConcurrencyStamp] nvarchar(max) NULL,
    CONSTRAINT [PK_AspNetRoles] PRIMARY KEY ([Id])
);
GO

CREATE TABLE [AspNetUsers] (
    [Id] nvarchar(450) NOT NULL,
    [UserName] nvarchar(256) NULL,
    [NormalizedUserName] nvarchar(256) NULL,
    [Email] nvarchar(256) NULL,
    [NormalizedEmail] nvarchar(256) NULL,
    [EmailConfirmed] bit NOT NULL,
    [PasswordHash] nvarchar(max) NULL,
    [SecurityStamp] nvarchar(max) NULL,
    [ConcurrencyStamp] nvarchar(max) NULL,
    [PhoneNumber] nvarchar(max) NULL,
    [PhoneNumberConfirmed] bit NOT NULL,
    [TwoFactorEnabled] bit NOT NULL,
    [LockoutEnd] datetimeoffset NULL,
    [LockoutEnabled] bit NOT NULL,
    [AccessFailedCount] int NOT NULL,
    CONSTRAINT [PK_AspNetUsers] PRIMARY KEY ([Id])
);
GO

CREATE TABLE [AspNetRoleClaims] (
    [Id] int NOT NULL IDENTITY,
    [RoleId] nvarchar(450) NOT NULL,
    [ClaimType] nvarchar(max) NULL,
    [ClaimValue] nvarchar(max) NULL,
    CONSTRAINT [PK_AspNetRoleClaims] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_AspNetRoleClaims_AspNetRoles_RoleId] FOREIGN KEY ([RoleId]) REFERENCES [AspNetRoles] ([Id]) ON DELETE CASCADE
);
GO

CREATE TABLE [AspNetUserClaims] (
    [Id] int NOT NULL IDENTITY,
    [UserId] nvarchar(450) NOT NULL,
    [ClaimType] nvarchar(max) NULL,
    [ClaimValue] nvarchar(max) NULL,
    CONSTRAINT [PK_AspNetUserClaims] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_AspNetUserClaims_AspNetUsers_UserId] FOREIGN KEY ([UserId]) REFERENCES [AspNetUsers] ([Id]) ON DELETE CASCADE
);
GO

CREATE TABLE [AspNetUserLogins] (
    [LoginProvider] nvarchar(450) NOT NULL,
    [ProviderKey] nvarchar(450) NOT NULL,
    [ProviderDisplayName] nvarchar(max) NULL,
    [UserId] nvarchar(450) NOT NULL,
    CONSTRAINT [PK_AspNetUserLogins] PRIMARY KEY ([LoginProvider], [ProviderKey]),
    CONSTRAINT [FK_AspNetUserLogins_AspNetUsers_UserId] FOREIGN KEY ([UserId]) REFERENCES [AspNetUsers] ([Id]) ON DELETE CASCADE
);
GO

CREATE TABLE [AspNetUserRoles] (
    [UserId] nvarchar(450) NOT NULL,
    [RoleId] nvarchar(450) NOT NULL,
    CONSTRAINT [PK_AspNetUserRoles] PRIMARY KEY ([UserId], [RoleId]),
    CONSTRAINT [FK_AspNetUserRoles_AspNetRoles_RoleId] FOREIGN KEY ([RoleId]) REFERENCES [AspNetRoles] ([Id]) ON DELETE CASCADE,
    CONSTRAINT [FK_AspNetUserRoles_AspNetUsers_UserId] FOREIGN KEY ([UserId]) REFERENCES [AspNetUsers] ([Id]) ON DELETE CASCADE
);
GO

CREATE TABLE [AspNetUserTokens] (
    [UserId] nvarchar(450) NOT NULL,
    [LoginProvider] nvarchar(450) NOT NULL,
    [Name] nvarchar(450) NOT NULL,
    [Value] nvarchar(max) NULL,
    CONSTRAINT [PK_AspNetUserTokens] PRIMARY KEY ([UserId], [LoginProvider], [Name]),
    CONSTRAINT [FK_AspNetUserTokens_AspNetUsers_UserId] FOREIGN KEY ([UserId]) REFERENCES [AspNetUsers] ([Id]) ON DELETE CASCADE
);
GO

CREATE INDEX [IX_AspNetRoleClaims_RoleId] ON [AspNetRoleClaims] ([RoleId]);
GO

CREATE UNIQUE INDEX [RoleNameIndex] ON [AspNetRoles] ([NormalizedName]) WHERE [NormalizedName] IS NOT NULL;
GO

CREATE INDEX [IX_AspNetUserClaims_UserId] ON [AspNetUserClaims] ([UserId]);
GO

CREATE INDEX [IX_AspNetUserLogins_UserId] ON [AspNetUserLogins] ([UserId]);
GO

CREATE INDEX [IX_AspNetUserRoles_RoleId] ON [AspNetUserRoles] ([RoleId]);
GO

CREATE INDEX [EmailIndex] ON [AspNetUsers] ([NormalizedEmail]);
GO

CREATE UNIQUE INDEX [UserNameIndex] ON [AspNetUsers] ([NormalizedUserName]) WHERE [NormalizedUserName] IS NOT NULL;
GO

CREATE TABLE [tblAcademyAparat] (
    [AcademyAparatId] int NOT NULL IDENTITY,
    CONSTRAINT [PK_tblAcademyAparat] PRIMARY KEY ([AcademyAparatId])
);
GO

CREATE TABLE [tblAcademyDoc] (
    [AcademyDocId] int NOT NULL IDENTITY,
    CONSTRAINT [PK_tblAcademyDoc] PRIMARY KEY ([AcademyDocId])
);
GO

CREATE TABLE [tblAcademyExam] (
    [AcademyExamId] int NOT NULL IDENTITY,
    CONSTRAINT [PK_tblAcademyExam] PRIMARY KEY ([AcademyExamId])
);
GO

CREATE TABLE [tblAdvertising] (
    [AdvertisingId] int NOT NULL IDENTITY,
    CONSTRAINT [PK_tblAdvertising] PRIMARY KEY ([AdvertisingId])
);
GO

CREATE TABLE [tblCommandParameterType] (
    [CommandParameterTypeId] int NOT NULL IDENTITY,
    [Title] nvarchar(100) NULL,
    CONSTRAINT [PK_tblCommandParameterType] PRIMARY KEY ([CommandParameterTypeId])
);
GO

CREATE TABLE [tblCommandType] (
    [CommandTypeId] int NOT NULL IDENTITY,
    [Title] nvarchar(50) NULL,
    CONSTRAINT [PK_tblCommandType] PRIMARY KEY ([CommandTypeId])
);
GO

CREATE TABLE [tblCompany] (
    [CompanyId] int NOT NULL IDENTITY,
    [Name] nvarchar(max) NULL,
    CONSTRAINT [PK_tblCompany] PRIMARY KEY ([CompanyId])
);
GO

CREATE TABLE [tblDatabaseObject] (
    [DatabaseObjectId] int NOT NULL IDENTITY,
    [ConnectionString] nvarchar(4000) NULL,
    [Name] nvarchar(100) NULL,
    CONSTRAINT [PK_tblDatabaseObject] PRIMARY KEY ([DatabaseObjectId])
);
GO

CREATE TABLE [tblIncomeGeneration] (
    [IncomeGenerationId] int NOT NULL IDENTITY,
    CONSTRAINT [PK_tblIncomeGeneration] PRIMARY KEY ([IncomeGenerationId])
);
GO

CREATE TABLE [tblMakeIncomePlan] (
    [MakeIncomePlanId] int NOT NULL IDENTITY,
    CONSTRAINT [PK_tblMakeIncomePlan] PRIMARY KEY ([MakeIncomePlanId])
);
GO

CREATE TABLE [tblMLMPlan] (
    [MLMPlanId] int NOT NULL IDENTITY,
    [LayerLevel] int NULL,
    [MinimumAmountSale] bigint NULL,
    [MinimumAmountSaleGift] bigint NULL,
    [TransactionTypeId] int NULL,
    [TransactionProductTypeId] int NULL,
    [Commission] float NULL,
    [FromDate] datetime2 NULL,
    [ToDate] datetime2 NULL,
    [ToUserId] nvarchar(450) NULL,
    [ChildTreshhold] int NOT NULL,
    [ChildTreshholdGift] bigint NOT NULL,
    [ChildMinimumAmountOfSale] bigint NOT NULL,
    CONSTRAINT [PK_tblMLMPlan] PRIMARY KEY ([MLMPlanId])
);
GO

CREATE TABLE [tblMLMSubscribePackage] (
    [MLMSubscribePackageId] int NOT NULL IDENTITY,
    [Amount] bigint NOT NULL,
    [TotalDays] int NOT NULL,
    [Title] nvarchar(150) NULL,
    [PackageDetails] nvarchar(1000) NULL,
    [ThresholdAmount] bigint NOT NULL,
    CONSTRAINT [PK_tblMLMSubscribePackage] PRIMARY KEY ([MLMSubscribePackageId])
);
GO

CREATE TABLE [tblMobileSessionData] (
    [Id] int NOT NULL IDENTITY,
    [DateAdded] datetime2 NULL DEFAULT (getdate()),
    [IsDeleted] bit NOT NULL,
    [UserId] nvarchar(36) NULL,
    [Token] uniqueidentifier NOT NULL,
    [ExpDate] datetime2 NOT NULL,
    CONSTRAINT [PK_tblMobileSessionData] PRIMARY KEY ([Id])
);
GO

CREATE TABLE [tblNews] (
    [NewsId] int NOT NULL IDENTITY,
    CONSTRAINT [PK_tblNews] PRIMARY KEY ([NewsId])
);
GO

CREATE TABLE [tblParamType] (
    [ParamTypeId] int NOT NULL IDENTITY,
    [Title] nvarchar(max) NULL,
    CONSTRAINT [PK_tblParamType] PRIMARY KEY ([ParamTypeId])
);
GO

CREATE TABLE [tblPartnerCompanies] (
    [PartnerCompaniesId] int NOT NULL IDENTITY,
    CONSTRAINT [PK_tblPartnerCompanies] PRIMARY KEY ([PartnerCompaniesId])
);
GO

CREATE TABLE [tblRoutConfig] (
    [RoutConfigId] int NOT NULL IDENTITY,
    [FromUrl] nvarchar(max) NULL,
    [ToUrl] nvarchar(max) NULL,
    CONSTRAINT [PK_tblRoutConfig] PRIMARY KEY ([RoutConfigId])
);
GO

CREATE TABLE [tblShoppingPageType] (
    [ShoppingPageTypeId] int NOT NULL IDENTITY,
    [Title] nvarchar(max) NULL,
    CONSTRAINT [PK_tblShoppingPageType] PRIMARY KEY ([ShoppingPageTypeId])
);
GO

CREATE TABLE [tblSiteMap] (
    [SiteMapId] int NOT NULL IDENTITY,
    CONSTRAINT [PK_tblSiteMap] PRIMARY KEY ([SiteMapId])
);
GO

CREATE TABLE [tblSiteSettings] (
    [SiteSettingId] int NOT NULL IDENTITY,
    [SiteTitle] nvarchar(max) NULL,
    [Keywords] nvarchar(max) NULL,
    [description] nvarchar(max) NULL,
    [AdminEmail] nvarchar(max) NULL,
    [InstaUser] nvarchar(max) NULL,
    [InstaPass] nvarchar(max) NULL,
    [TelegramBot] nvarchar(max) NULL,
    [TelegramChannel] nvarchar(max) NULL,
    CONSTRAINT [PK_tblSiteSettings] PRIMARY KEY ([SiteSettingId])
);
GO

CREATE TABLE [tblSiteSettings_History] (
    [SiteSettings_HistoryID] int NOT NULL IDENTITY,
    [SiteSettingId] int NOT NULL,
    [SiteTitle] nvarchar(250) NULL,
    [Keywords] nvarchar(4000) NULL,
    [description] nvarchar(4000) NULL,
    [AdminEmail] nvarchar(4000) NULL,
    [AffiliateText] nvarchar(4000) NULL,
    [CanAffiliateTextSendBySMS] bit NOT NULL,
    [IntroduceDepth] int NULL,
    [RememberEmailLeftShoppingCart] int NULL,
    [InstaUser] nvarchar(100) NULL,
    [InstaPass] nvarchar(100) NULL,
    [Action] nvarchar(20) NULL,
    [HistoryDate] datetime2 NULL,
    CONSTRAINT [PK_tblSiteSettings_History] PRIMARY KEY ([SiteSettings_HistoryID])
);
GO

CREATE TABLE [tblSocialMedia] (
    [SocialMediaId] bigint NOT NULL IDENTITY,
    [ImagesPath] nvarchar(1000) NULL,
    [ThumbnailPath] nvarchar(1000) NULL,
    [VideoPath] nvarchar(1000) NULL,
    [Text] nvarchar(4000) NULL,
    [SendToInsta] bit NOT NULL,
    [SendToTelegram] bit NOT NULL,
    [DateAdded] datetime2 NOT NULL DEFAULT (getdate()),
    CONSTRAINT [PK_tblSocialMedia] PRIMARY KEY ([SocialMediaId])
);
GO

CREATE TABLE [tblSurvey] (
    [SurveyId] int NOT NULL IDENTITY,
    [Name] nvarchar(4000) NULL,
    [StartDate] datetime2 NULL,
    [EndDate] datetime2 NULL,
    [IsActive] bit NOT NULL,
    [SurveyGiftAmount] bigint NULL,
    CONSTRAINT [PK_tblSurvey] PRIMARY KEY ([SurveyId])
);
GO

CREATE TABLE [tblTemplateMessage] (
    [TemplateMessageId] int NOT NULL IDENTITY,
    CONSTRAINT [PK_tblTemplateMessage] PRIMARY KEY ([TemplateMessageId])
);
GO

CREATE TABLE [tblTransactionBankAndTerminal] (
    [BankAndTerminalId] int NOT NULL IDENTITY,
    [Title] nvarchar(max) NULL,
    CONSTRAINT [PK_tblTransactionBankAndTerminal] PRIMARY KEY ([BankAndTerminalId])
);
GO

CREATE TABLE [tblTransactionType] (
    [TransactionTypeId] int NOT NULL IDENTITY,
    [Title] nvarchar(max) NULL,
    CONSTRAINT [PK_tblTransactionType] PRIMARY KEY ([TransactionTypeId])
);
GO

CREATE TABLE [tblUnregisterCustomer] (
    [UnregisterCustomerId] int NOT NULL IDENTITY,
    [PhoneNumber] bigint NOT NULL,
    [Name] nvarchar(500) NULL,
    [Family] nvarchar(500) NULL,
    [IsMan] bit NULL,
    [Age] int NULL,
    [DateAdded] datetime2 NOT NULL DEFAULT (getdate()),
    CONSTRAINT [PK_tblUnregisterCustomer] PRIMARY KEY ([UnregisterCustomerId])
);
GO

CREATE TABLE [tblVoucherStatus] (
    [VoucherStatusId] int NOT NULL IDENTITY,
    [Title] nvarchar(max) NULL,
    CONSTRAINT [PK_tblVoucherStatus] PRIMARY KEY ([VoucherStatusId])
);
GO

CREATE TABLE [tblVoucherType] (
    [VoucherTypeId] int NOT NULL,
    [Title] nvarchar(max) NULL,
    [OrderNumber] int NULL,
    [IsActive] bit NOT NULL,
    CONSTRAINT [PK_tblVoucherType] PRIMARY KEY ([VoucherTypeId])
);
GO

CREATE TABLE [tblWalletRequestCredit] (
    [WalletRequestCreditId] bigint NOT NULL IDENTITY,
    [RequestAmount] bigint NULL,
    [UserId] nvarchar(36) NULL,
    [DateAdded] datetime2 NOT NULL DEFAULT (getdate()),
    [ReferenceId] nvarchar(50) NULL,
    [Desc] nvarchar(4000) NULL,
    [ResponseDate] datetime2 NULL,
    [AccountCartNumber] nvarchar(30) NULL,
    [AccountIBAN] nvarchar(30) NULL,
    CONSTRAINT [PK_tblWalletRequestCredit] PRIMARY KEY ([WalletRequestCreditId])
);
GO

CREATE TABLE [tblWebServiceMethodType] (
    [WebServiceMethodTypeId] int NOT NULL IDENTITY,
    [Title] nvarchar(max) NULL,
    CONSTRAINT [PK_tblWebServiceMethodType] PRIMARY KEY ([WebServiceMethodTypeId])
);
GO

CREATE TABLE [tblWebServiceType] (
    [WebServiceTypeId] int NOT NULL IDENTITY,
    [Title] nvarchar(max) NULL,
    CONSTRAINT [PK_tblWebServiceType] PRIMARY KEY ([WebServiceTypeId])
);
GO

CREATE TABLE [tblWorkFlow] (
    [WorkFlowId] int NOT NULL IDENTITY,
    [Name] nvarchar(max) NULL,
    [CreateDate] datetime2 NULL,
    [ForB2B] bit NOT NULL,
    [CreatorId] nvarchar(max) NULL,
    CONSTRAINT [PK_tblWorkFlow] PRIMARY KEY ([WorkFlowId])
);
GO

CREATE TABLE [tblWorkFlowOprarteType] (
    [WorkFlowOprarteTypeId] int NOT NULL IDENTITY,
    [Title] nvarchar(max) NULL,
    CONSTRAINT [PK_tblWorkFlowOprarteType] PRIMARY KEY ([WorkFlowOprarteTypeId])
);
GO

CREATE TABLE [tblWorkFlowType] (
    [WorkFlowTypeId] int NOT NULL IDENTITY,
    [Title] nvarchar(max) NULL,
    CONSTRAINT [PK_tblWorkFlowType] PRIMARY KEY ([WorkFlowTypeId])
);
GO

CREATE TABLE [tblPageAndRole] (
    [PageAndRoleId] int NOT NULL IDENTITY,
    [RoleId] nvarchar(450) NULL,
    CONSTRAINT [PK_tblPageAndRole] PRIMARY KEY ([PageAndRoleId]),
    CONSTRAINT [FK_tblPageAndRole_AspNetRoles_RoleId] FOREIGN KEY ([RoleId]) REFERENCES [AspNetRoles] ([Id])
);
GO

CREATE TABLE [tblTransactionProductType] (
    [TransactionProductTypeId] int NOT NULL IDENTITY,
    [Title] nvarchar(max) NULL,
    [CompanyId] int NULL,
    [Profit] float NULL,
    CONSTRAINT [PK_tblTransactionProductType] PRIMARY KEY ([TransactionProductTypeId]),
    CONSTRAINT [FK_tblTransactionProductType_tblCompany_CompanyId] FOREIGN KEY ([CompanyId]) REFERENCES [tblCompany] ([CompanyId])
);
GO

CREATE TABLE [tblCommand] (
    [CommandId] int NOT NULL IDENTITY,
    [CommandText] nvarchar(4000) NULL,
    [CommandName] nvarchar(150) NULL,
    [CommandTypeId] int NOT NULL,
    [DatabaseId] int NOT NULL,
    CONSTRAINT [PK_tblCommand] PRIMARY KEY ([CommandId]),
    CONSTRAINT [FK_tblCommand_tblCommandType_CommandTypeId] FOREIGN KEY ([CommandTypeId]) REFERENCES [tblCommandType] ([CommandTypeId]) ON DELETE CASCADE,
    CONSTRAINT [FK_tblCommand_tblDatabaseObject_DatabaseId] FOREIGN KEY ([DatabaseId]) REFERENCES [tblDatabaseObject] ([DatabaseObjectId]) ON DELETE CASCADE
);
GO

CREATE TABLE [tblShoppingPage] (
    [ShoppingPageId] int NOT NULL IDENTITY,
    [ShoppingPageTypeId] int NULL,
    [RelativeAddress] nvarchar(max) NULL,
    [Name] nvarchar(max) NULL,
    [IsActive] bit NOT NULL,
    CONSTRAINT [PK_tblShoppingPage] PRIMARY KEY ([ShoppingPageId]),
    CONSTRAINT [FK_tblShoppingPage_tblShoppingPageType_ShoppingPageTypeId] FOREIGN KEY ([ShoppingPageTypeId]) REFERENCES [tblShoppingPageType] ([ShoppingPageTypeId])
);
GO

CREATE TABLE [tblSurveyQuastion] (
    [SurveyQuastionId] int NOT NULL IDENTITY,
    [SurveyId] int NOT NULL,
    [SurveyQuastionTitle] nvarchar(4000) NULL,
    [SurveyOption] nvarchar(4000) NULL,
    [SurveyOption2] nvarchar(4000) NULL,
    [SurveyOption3] nvarchar(4000) NULL,
    [SurveyOption4] nvarchar(4000) NULL,
    [SurveyOption5] nvarchar(4000) NULL,
    CONSTRAINT [PK_tblSurveyQuastion] PRIMARY KEY ([SurveyQuastionId]),
    CONSTRAINT [FK_tblSurveyQuastion_tblSurvey_SurveyId] FOREIGN KEY ([SurveyId]) REFERENCES [tblSurvey] ([SurveyId]) ON DELETE CASCADE
);
GO

CREATE TABLE [tblMessage] (
    [MessageId] bigint NOT NULL IDENTITY,
    [TemplateMessageId] int NULL,
    [Title] nvarchar(max) NULL,
    [Subject] nvarchar(max) NULL,
    [Body] nvarchar(max) NULL,
    [From] nvarchar(max) NULL,
    [To] nvarchar(max) NULL,
    [IsEmail] bit NOT NULL,
    [IsSMS] bit NOT NULL,
    [IsAppNotification] bit NOT NULL,
    [EmailCount] int NULL,
    [SmsCount] int NULL,
    [NotifCount] int NULL,
    CONSTRAINT [PK_tblMessage] PRIMARY KEY ([MessageId]),
    CONSTRAINT [FK_tblMessage_tblTemplateMessage_TemplateMessageId] FOREIGN KEY ([TemplateMessageId]) REFERENCES [tblTemplateMessage] ([TemplateMessageId])
);
GO

CREATE TABLE [tblUnregisterCustomerAssign] (
    [UnregisterCustomerAssignId] int NOT NULL IDENTITY,
    [UnregisterCustomerId] int NOT NULL,
    [ToUserId] nvarchar(36) NULL,
    [DateAdded] datetime2 NOT NULL DEFAULT (getdate()),
    CONSTRAINT [PK_tblUnregisterCustomerAssign] PRIMARY KEY ([UnregisterCustomerAssignId]),
    CONSTRAINT [FK_tblUnregisterCustomerAssign_tblUnregisterCustomer_UnregisterCustomerId] FOREIGN KEY ([UnregisterCustomerId]) REFERENCES [tblUnregisterCustomer] ([UnregisterCustomerId]) ON DELETE CASCADE
);
GO

CREATE TABLE [tblVoucher] (
    [VoucherId] bigint NOT NULL IDENTITY,
    [VoucherStatusId] int NULL,
    [VoucherTypeId] int NULL,
    CONSTRAINT [PK_tblVoucher] PRIMARY KEY ([VoucherId]),
    CONSTRAINT [FK_tblVoucher_tblVoucherStatus_VoucherStatusId] FOREIGN KEY ([VoucherStatusId]) REFERENCES [tblVoucherStatus] ([VoucherStatusId]),
    CONSTRAINT [FK_tblVoucher_tblVoucherType_VoucherTypeId] FOREIGN KEY ([VoucherTypeId]) REFERENCES [tblVoucherType] ([VoucherTypeId])
);
GO

CREATE TABLE [tblWebService] (
    [WebServiceId] int NOT NULL IDENTITY,
    [Name] nvarchar(100) NULL,
    [Url] nvarchar(4000) NULL,
    [WebServiceTypeId] int NULL,
    [CreatorUserId] nvarchar(max) NULL,
    [CreateDate] datetime2 NOT NULL,
    CONSTRAINT [PK_tblWebService] PRIMARY KEY ([WebServiceId]),
    CONSTRAINT [FK_tblWebService_tblWebServiceType_WebServiceTypeId] FOREIGN KEY ([WebServiceTypeId]) REFERENCES [tblWebServiceType] ([WebServiceTypeId])
);
GO

CREATE TABLE [tblWorkFlowRunLog] (
    [WorkFlowRunLogId] bigint NOT NULL IDENTITY,
    [WorkFlowId] int NULL,
    [CreateDate] datetime2 NULL,
    [ResposeDate] datetime2 NULL,
    [UserId] nvarchar(max) NULL,
    CONSTRAINT [PK_tblWorkFlowRunLog] PRIMARY KEY ([WorkFlowRunLogId]),
    CONSTRAINT [FK_tblWorkFlowRunLog_tblWorkFlow_WorkFlowId] FOREIGN KEY ([WorkFlowId]) REFERENCES [tblWorkFlow] ([WorkFlowId])
);
GO

CREATE TABLE [tblB2BDiscountPlan] (
    [B2BDiscountPlanId] int NOT NULL IDENTITY,
    [DiscountPercent] float NOT NULL,
    [B2BUserId] nvarchar(36) NULL,
    [DateAdded] datetime2 NOT NULL DEFAULT (getdate()),
    [ProductTypeId] int NOT NULL,
    [WorkflowId] int NOT NULL,
    [AccessFromDate] datetime2 NOT NULL,
    [AccessToDate] datetime2 NOT NULL,
    CONSTRAINT [PK_tblB2BDiscountPlan] PRIMARY KEY ([B2BDiscountPlanId]),
    CONSTRAINT [FK_tblB2BDiscountPlan_tblTransactionProductType_ProductTypeId] FOREIGN KEY ([ProductTypeId]) REFERENCES [tblTransactionProductType] ([TransactionProductTypeId]) ON DELETE CASCADE,
    CONSTRAINT [FK_tblB2BDiscountPlan_tblWorkFlow_WorkflowId] FOREIGN KEY ([WorkflowId]) REFERENCES [tblWorkFlow] ([WorkFlowId]) ON DELETE CASCADE
);
GO

CREATE TABLE [tblDiscountPlan] (
    [DiscountPlanId] int NOT NULL IDENTITY,
    [FromDate] datetime2 NOT NULL,
    [ToDate] datetime2 NOT NULL,
    [DiscountPercent] float NOT NULL,
    [UpToAmount] bigint NOT NULL,
    [IsGeneral] bit NOT NULL,
    [TransactionTypeId] int NOT NULL,
    [TransactionProductTypeId] int NOT NULL,
    [EachUserMaxUsed] int NOT NULL,
    [DiscountCode] nvarchar(50) NULL,
    [DateAdded] datetime2 NOT NULL DEFAULT (getdate()),
    CONSTRAINT [PK_tblDiscountPlan] PRIMARY KEY ([DiscountPlanId]),
    CONSTRAINT [FK_tblDiscountPlan_tblTransactionProductType_TransactionProductTypeId] FOREIGN KEY ([TransactionProductTypeId]) REFERENCES [tblTransactionProductType] ([TransactionProductTypeId]) ON DELETE CASCADE,
    CONSTRAINT [FK_tblDiscountPlan_tblTransactionType_TransactionTypeId] FOREIGN KEY ([TransactionTypeId]) REFERENCES [tblTransactionType] ([TransactionTypeId]) ON DELETE CASCADE
);
GO

CREATE TABLE [tblRoleThreshold] (
    [RoleThresholdId] int NOT NULL IDENTITY,
    [RoleId] nvarchar(450) NULL,
    [TransactionProductTypeId] int NOT NULL,
    [CountOfProduct] int NOT NULL,
    [DateAdded] datetime2 NOT NULL DEFAULT (getdate()),
    [IsActive] bit NOT NULL,
    CONSTRAINT [PK_tblRoleThreshold] PRIMARY KEY ([RoleThresholdId]),
    CONSTRAINT [FK_tblRoleThreshold_AspNetRoles_RoleId] FOREIGN KEY ([RoleId]) REFERENCES [AspNetRoles] ([Id]),
    CONSTRAINT [FK_tblRoleThreshold_tblTransactionProductType_TransactionProductTypeId] FOREIGN KEY ([TransactionProductTypeId]) REFERENCES [tblTransactionProductType] ([TransactionProductTypeId]) ON DELETE CASCADE
);
GO

CREATE TABLE [tblSKU] (
    [SKUId] bigint NOT NULL IDENTITY,
    [Title] nvarchar(max) NULL,
    [TransactionTypeId] int NULL,
    [TransactionProductTypeId] int NULL,
    CONSTRAINT [PK_tblSKU] PRIMARY KEY ([SKUId]),
    CONSTRAINT [FK_tblSKU_tblTransactionProductType_TransactionProductTypeId] FOREIGN KEY ([TransactionProductTypeId]) REFERENCES [tblTransactionProductType] ([TransactionProductTypeId]),
    CONSTRAINT [FK_tblSKU_tblTransactionType_TransactionTypeId] FOREIGN KEY ([TransactionTypeId]) REFERENCES [tblTransactionType] ([TransactionTypeId])
);
GO

CREATE TABLE [tblCommandParameter] (
    [CommandParameterId] int NOT NULL IDENTITY,
    [Name] nvarchar(100) NULL,
    [CommandParamterTypeId] int NOT NULL,
    [CommandId] int NOT NULL,
    [DefaultValue] nvarchar(500) NULL,
    [IsInput] bit NOT NULL,
    CONSTRAINT [PK_tblCommandParameter] PRIMARY KEY ([CommandParameterId]),
    CONSTRAINT [FK_tblCommandParameter_tblCommandParameterType_CommandParamterTypeId] FOREIGN KEY ([CommandParamterTypeId]) REFERENCES [tblCommandParameterType] ([CommandParameterTypeId]) ON DELETE CASCADE,
    CONSTRAINT [FK_tblCommandParameter_tblCommand_CommandId] FOREIGN KEY ([CommandId]) REFERENCES [tblCommand] ([CommandId]) ON DELETE CASCADE
);
GO

CREATE TABLE [tblMessageDetails] (
    [MessageDetailsId] bigint NOT NULL IDENTITY,
    [MessageId] bigint NULL,
    [Title] nvarchar(max) NULL,
    [Body] nvarchar(max) NULL,
    [IsEmail] bit NOT NULL,
    [IsSMS] bit NOT NULL,
    [IsNotif] bit NOT NULL,
    [ToUserId] nvarchar(450) NULL,
    [CreatorUserId] nvarchar(450) NULL,
    [Deliverd] bit NOT NULL DEFAULT (0),
    [DateAdded] datetime2 NOT NULL DEFAULT (getdate()),
    CONSTRAINT [PK_tblMessageDetails] PRIMARY KEY ([MessageDetailsId]),
    CONSTRAINT [FK_tblMessageDetails_tblMessage_MessageId] FOREIGN KEY ([MessageId]) REFERENCES [tblMessage] ([MessageId])
);
GO

CREATE TABLE [tblMessageUser] (
    [MessageUserId] bigint NOT NULL IDENTITY,
    [MessageId] bigint NULL,
    [UserId] nvarchar(max) NULL,
    CONSTRAINT [PK_tblMessageUser] PRIMARY KEY ([MessageUserId]),
    CONSTRAINT [FK_tblMessageUser_tblMessage_MessageId] FOREIGN KEY ([MessageId]) REFERENCES [tblMessage] ([MessageId])
);
GO

CREATE TABLE [tblWebServiceMethod] (
    [WebServiceMethodId] int NOT NULL IDENTITY,
    [WebServiceId] int NULL,
    [MethodName] nvarchar(max) NULL,
    [Url] nvarchar(max) NULL,
    [WebServiceMethodTypeId] int NULL,
    [InputTextSample] nvarchar(max) NULL,
    [OutputTextSample] nvarchar(max) NULL,
    [BasicAutenticationUserAndPass] nvarchar(250) NULL,
    [BasicAutenticationBasicWord] nvarchar(50) NULL,
    [NeedToBase64] bit NOT NULL,
    CONSTRAINT [PK_tblWebServiceMethod] PRIMARY KEY ([WebServiceMethodId]),
    CONSTRAINT [FK_tblWebServiceMethod_tblWebServiceMethodType_WebServiceMethodTypeId] FOREIGN KEY ([WebServiceMethodTypeId]) REFERENCES [tblWebServiceMethodType] ([WebServiceMethodTypeId]),
    CONSTRAINT [FK_tblWebServiceMethod_tblWebService_WebServiceId] FOREIGN KEY ([WebServiceId]) REFERENCES [tblWebService] ([WebServiceId])
);
GO

CREATE TABLE [tblDatabaseRunLog] (
    [DatabaseRunLogId] bigint NOT NULL IDENTITY,
    [DatabaseId] int NULL,
    [CommandId] int NULL,
    [CreateDate] datetime2 NULL,
    [ResponseDate] datetime2 NULL,
    [WorkFlowRunLogId] bigint NULL,
    CONSTRAINT [PK_tblDatabaseRunLog] PRIMARY KEY ([DatabaseRunLogId]),
    CONSTRAINT [FK_tblDatabaseRunLog_tblCommand_CommandId] FOREIGN KEY ([CommandId]) REFERENCES [tblCommand] ([CommandId]),
    CONSTRAINT [FK_tblDatabaseRunLog_tblDatabaseObject_DatabaseId] FOREIGN KEY ([DatabaseId]) REFERENCES [tblDatabaseObject] ([DatabaseObjectId]),
    CONSTRAINT [FK_tblDatabaseRunLog_tblWorkFlowRunLog_WorkFlowRunLogId] FOREIGN KEY ([WorkFlowRunLogId]) REFERENCES [tblWorkFlowRunLog] ([WorkFlowRunLogId])
);
GO

CREATE TABLE [tblShoppingPageRunLog] (
    [ShoppingPageRunLogId] bigint NOT NULL IDENTITY,
    [ShoppingPageId] int NULL,
    [CreateDate] datetime2 NULL,
    [ResponseDate] datetime2 NULL,
    [WorkFlowRunLogId] bigint NULL,
    CONSTRAINT [PK_tblShoppingPageRunLog] PRIMARY KEY ([ShoppingPageRunLogId]),
    CONSTRAINT [FK_tblShoppingPageRunLog_tblWorkFlowRunLog_WorkFlowRunLogId] FOREIGN KEY ([WorkFlowRunLogId]) REFERENCES [tblWorkFlowRunLog] ([WorkFlowRunLogId])
);
GO

CREATE TABLE [tblDiscountPlanUser] (
    [DiscountPlanUserId] int NOT NULL IDENTITY,
    [DiscountPlanId] int NOT NULL,
    [UserId] nvarchar(50) NULL,
    [DateAdded] datetime2 NOT NULL DEFAULT (getdate()),
    CONSTRAINT [PK_tblDiscountPlanUser] PRIMARY KEY ([DiscountPlanUserId]),
    CONSTRAINT [FK_tblDiscountPlanUser_tblDiscountPlan_DiscountPlanId] FOREIGN KEY ([DiscountPlanId]) REFERENCES [tblDiscountPlan] ([DiscountPlanId]) ON DELETE CASCADE
);
GO

CREATE TABLE [tblWebServiceParam] (
    [WebServiceParamId] int NOT NULL IDENTITY,
    [WebServiceMethodId] int NULL,
    [ParamTypeId] int NULL,
    [IsInput] bit NOT NULL,
    [IsBodyParam] bit NOT NULL,
    [ParamName] nvarchar(max) NULL,
    [DefaultValue] nvarchar(max) NULL,
    [IsArray] bit NOT NULL,
    CONSTRAINT [PK_tblWebServiceParam] PRIMARY KEY ([WebServiceParamId]),
    CONSTRAINT [FK_tblWebServiceParam_tblParamType_ParamTypeId] FOREIGN KEY ([ParamTypeId]) REFERENCES [tblParamType] ([ParamTypeId]),
    CONSTRAINT [FK_tblWebServiceParam_tblWebServiceMethod_WebServiceMethodId] FOREIGN KEY ([WebServiceMethodId]) REFERENCES [tblWebServiceMethod] ([WebServiceMethodId]) ON DELETE CASCADE
);
GO

CREATE TABLE [tblWebServiceRunLog] (
    [WebServiceRunLogId] bigint NOT NULL IDENTITY,
    [WebServiceId] int NULL,
    [WebServiceMethodId] int NULL,
    [CreateDate] datetime2 NULL,
    [ResponseDate] datetime2 NULL,
    [WorkFlowRunLogId] bigint NULL,
    CONSTRAINT [PK_tblWebServiceRunLog] PRIMARY KEY ([WebServiceRunLogId]),
    CONSTRAINT [FK_tblWebServiceRunLog_tblWebServiceMethod_WebServiceMethodId] FOREIGN KEY ([WebServiceMethodId]) REFERENCES [tblWebServiceMethod] ([WebServiceMethodId]),
    CONSTRAINT [FK_tblWebServiceRunLog_tblWebService_WebServiceId] FOREIGN KEY ([WebServiceId]) REFERENCES [tblWebService] ([WebServiceId]),
    CONSTRAINT [FK_tblWebServiceRunLog_tblWorkFlowRunLog_WorkFlowRunLogId] FOREIGN KEY ([WorkFlowRunLogId]) REFERENCES [tblWorkFlowRunLog] ([WorkFlowRunLogId])
);
GO

CREATE TABLE [tblWorkFlowDetails] (
    [WorkFlowDetailsId] int NOT NULL IDENTITY,
    [WorkFlowId] int NULL,
    [Name] nvarchar(max) NULL,
    [WorkFlowTypeId] int NULL,
    [BeforeWorkFlowDetailsId] int NULL,
    [WebServiceMethodId] int NULL,
    [CommandId] int NULL,
    [ShoopingPageId] int NULL,
    [OrderInWorkFlow] int NULL,
    [BeforeConditionStatus] nvarchar(max) NULL,
    CONSTRAINT [PK_tblWorkFlowDetails] PRIMARY KEY ([WorkFlowDetailsId]),
    CONSTRAINT [FK_tblWorkFlowDetails_tblCommand_CommandId] FOREIGN KEY ([CommandId]) REFERENCES [tblCommand] ([CommandId]),
    CONSTRAINT [FK_tblWorkFlowDetails_tblShoppingPage_ShoopingPageId] FOREIGN KEY ([ShoopingPageId]) REFERENCES [tblShoppingPage] ([ShoppingPageId]),
    CONSTRAINT [FK_tblWorkFlowDetails_tblWebServiceMethod_WebServiceMethodId] FOREIGN KEY ([WebServiceMethodId]) REFERENCES [tblWebServiceMethod] ([WebServiceMethodId]),
    CONSTRAINT [FK_tblWorkFlowDetails_tblWorkFlowDetails_BeforeWorkFlowDetailsId] FOREIGN KEY ([BeforeWorkFlowDetailsId]) REFERENCES [tblWorkFlowDetails] ([WorkFlowDetailsId]),
    CONSTRAINT [FK_tblWorkFlowDetails_tblWorkFlowType_WorkFlowTypeId] FOREIGN KEY ([WorkFlowTypeId]) REFERENCES [tblWorkFlowType] ([WorkFlowTypeId]),
    CONSTRAINT [FK_tblWorkFlowDetails_tblWorkFlow_WorkFlowId] FOREIGN KEY ([WorkFlowId]) REFERENCES [tblWorkFlow] ([WorkFlowId])
);
GO

CREATE TABLE [tblWorkFlowDetailsCondition] (
    [WorkFlowDetailsConditionId] int NOT NULL IDENTITY,
    [WorkFlowDetailsId] int NULL,
    [BeforeConditionParameterId] int NULL,
    [BeforeConditionCommandParameterId] int NULL,
    [BeforeConditionShoppingParameterName] nvarchar(50) NULL,
    [WorkFlowOperateTypeId] int NULL,
    [BeforeConditionParameterValue] nvarchar(4000) NULL,
    [FalseConditionMessage] nvarchar(4000) NULL,
    CONSTRAINT [PK_tblWorkFlowDetailsCondition] PRIMARY KEY ([WorkFlowDetailsConditionId]),
    CONSTRAINT [FK_tblWorkFlowDetailsCondition_tblCommandParameter_BeforeConditionCommandParameterId] FOREIGN KEY ([BeforeConditionCommandParameterId]) REFERENCES [tblCommandParameter] ([CommandParameterId]),
    CONSTRAINT [FK_tblWorkFlowDetailsCondition_tblWebServiceParam_BeforeConditionParameterId] FOREIGN KEY ([BeforeConditionParameterId]) REFERENCES [tblWebServiceParam] ([WebServiceParamId]),
    CONSTRAINT [FK_tblWorkFlowDetailsCondition_tblWorkFlowDetails_WorkFlowDetailsId] FOREIGN KEY ([WorkFlowDetailsId]) REFERENCES [tblWorkFlowDetails] ([WorkFlowDetailsId]),
    CONSTRAINT [FK_tblWorkFlowDetailsCondition_tblWorkFlowOprarteType_WorkFlowOperateTypeId] FOREIGN KEY ([WorkFlowOperateTypeId]) REFERENCES [tblWorkFlowOprarteType] ([WorkFlowOprarteTypeId])
);
GO

CREATE TABLE [tblWorkFlowDetailsDefaultParameter] (
    [WorkFlowDetailsDefaultParameterId] int NOT NULL IDENTITY,
    [WorkFlowDetailsId] int NULL,
    [WebServiceParameterId] int NULL,
    [CommandParameterId] int NULL,
    [Value] nvarchar(max) NULL,
    CONSTRAINT [PK_tblWorkFlowDetailsDefaultParameter] PRIMARY KEY ([WorkFlowDetailsDefaultParameterId]),
    CONSTRAINT [FK_tblWorkFlowDetailsDefaultParameter_tblCommandParameter_CommandParameterId] FOREIGN KEY ([CommandParameterId]) REFERENCES [tblCommandParameter] ([CommandParameterId]),
    CONSTRAINT [FK_tblWorkFlowDetailsDefaultParameter_tblWebServiceParam_WebServiceParameterId] FOREIGN KEY ([WebServiceParameterId]) REFERENCES [tblWebServiceParam] ([WebServiceParamId]),
    CONSTRAINT [FK_tblWorkFlowDetailsDefaultParameter_tblWorkFlowDetails_WorkFlowDetailsId] FOREIGN KEY ([WorkFlowDetailsId]) REFERENCES [tblWorkFlowDetails] ([WorkFlowDetailsId]) ON DELETE CASCADE
);
GO

CREATE TABLE [tblWorkflowErrorData] (
    [WorkflowErrorDataId] int NOT NULL IDENTITY,
    [DateAdded] datetime2 NULL DEFAULT (getdate()),
    [WorkflowDetailId] int NOT NULL,
    [ResultParamName] nvarchar(4000) NULL,
    [ResultParamName2] nvarchar(4000) NULL,
    [ResultParamName3] nvarchar(4000) NULL,
    [ResultParamName4] nvarchar(4000) NULL,
    CONSTRAINT [PK_tblWorkflowErrorData] PRIMARY KEY ([WorkflowErrorDataId]),
    CONSTRAINT [FK_tblWorkflowErrorData_tblWorkFlowDetails_WorkflowDetailId] FOREIGN KEY ([WorkflowDetailId]) REFERENCES [tblWorkFlowDetails] ([WorkFlowDetailsId]) ON DELETE CASCADE
);
GO

CREATE TABLE [tblWorkFlowInOutRelation] (
    [WorkFlowInOutRelationId] int NOT NULL IDENTITY,
    [WorkFlowDetailsId] int NULL,
    [InCommandParameterId] int NULL,
    [InWebServiceParamId] int NULL,
    [InShoppingParamName] nvarchar(50) NULL,
    [OutCommandParameterId] int NULL,
    [OutWebServiceParamId] int NULL,
    [OutShoppingParamName] nvarchar(50) NULL,
    [DefualtValue] nvarchar(max) NULL,
    [IsList] bit NOT NULL,
    CONSTRAINT [PK_tblWorkFlowInOutRelation] PRIMARY KEY ([WorkFlowInOutRelationId]),
    CONSTRAINT [FK_tblWorkFlowInOutRelation_tblCommandParameter_InCommandParameterId] FOREIGN KEY ([InCommandParameterId]) REFERENCES [tblCommandParameter] ([CommandParameterId]),
    CONSTRAINT [FK_tblWorkFlowInOutRelation_tblCommandParameter_OutCommandParameterId] FOREIGN KEY ([OutCommandParameterId]) REFERENCES [tblCommandParameter] ([CommandParameterId]),
    CONSTRAINT [FK_tblWorkFlowInOutRelation_tblWebServiceParam_InWebServiceParamId] FOREIGN KEY ([InWebServiceParamId]) REFERENCES [tblWebServiceParam] ([WebServiceParamId]),
    CONSTRAINT [FK_tblWorkFlowInOutRelation_tblWebServiceParam_OutWebServiceParamId] FOREIGN KEY ([OutWebServiceParamId]) REFERENCES [tblWebServiceParam] ([WebServiceParamId]),
    CONSTRAINT [FK_tblWorkFlowInOutRelation_tblWorkFlowDetails_WorkFlowDetailsId] FOREIGN KEY ([WorkFlowDetailsId]) REFERENCES [tblWorkFlowDetails] ([WorkFlowDetailsId])
);
GO

CREATE TABLE [tblWorkFlowRunLogDetails] (
    [WorkFlowRunLogDetailsId] bigint NOT NULL IDENTITY,
    [WorkFlowRunLogId] bigint NULL,
    [WorkFlowDetailsId] int NULL,
    [CreateDate] datetime2 NULL,
    [UserIdRunner] nvarchar(max) NULL,
    [ResposeDate] datetime2 NULL,
    CONSTRAINT [PK_tblWorkFlowRunLogDetails] PRIMARY KEY ([WorkFlowRunLogDetailsId]),
    CONSTRAINT [FK_tblWorkFlowRunLogDetails_tblWorkFlowDetails_WorkFlowDetailsId] FOREIGN KEY ([WorkFlowDetailsId]) REFERENCES [tblWorkFlowDetails] ([WorkFlowDetailsId]),
    CONSTRAINT [FK_tblWorkFlowRunLogDetails_tblWorkFlowRunLog_WorkFlowRunLogId] FOREIGN KEY ([WorkFlowRunLogId]) REFERENCES [tblWorkFlowRunLog] ([WorkFlowRunLogId])
);
GO

CREATE TABLE [tblDatabaseRunLogDetails] (
    [DatabaseRunLogDetailsId] bigint NOT NULL IDENTITY,
    [DatabaseRunLogId] bigint NULL,
    [InputData] nvarchar(max) NULL,
    [ResultData] nvarchar(max) NULL,
    [Status] nvarchar(max) NULL,
    [CommandTypeId] int NULL,
    [WorkFlowRunLogDetailsId] bigint NULL,
    [BeforeCallDatabase] datetime2 NULL,
    [AfterCallDatabase] datetime2 NULL,
    CONSTRAINT [PK_tblDatabaseRunLogDetails] PRIMARY KEY ([DatabaseRunLogDetailsId]),
    CONSTRAINT [FK_tblDatabaseRunLogDetails_tblCommandType_CommandTypeId] FOREIGN KEY ([CommandTypeId]) REFERENCES [tblCommandType] ([CommandTypeId]),
    CONSTRAINT [FK_tblDatabaseRunLogDetails_tblDatabaseRunLog_DatabaseRunLogId] FOREIGN KEY ([DatabaseRunLogId]) REFERENCES [tblDatabaseRunLog] ([DatabaseRunLogId]),
    CONSTRAINT [FK_tblDatabaseRunLogDetails_tblWorkFlowRunLogDetails_WorkFlowRunLogDetailsId] FOREIGN KEY ([WorkFlowRunLogDetailsId]) REFERENCES [tblWorkFlowRunLogDetails] ([WorkFlowRunLogDetailsId])
);
GO

CREATE TABLE [tblShoppingPageRunLogDetails] (
    [ShoppingPageRunLogDetailsId] bigint NOT NULL IDENTITY,
    [ShoppingPageRunLogId] bigint NULL,
    [ShoppingPageId] int NULL,
    [InputData] nvarchar(max) NULL,
    [ResultData] nvarchar(max) NULL,
    [Status] nvarchar(max) NULL,
    [BeforeCallShoppingPage] datetime2 NULL,
    [AfterCallShoppingPage] datetime2 NULL,
    [WorkFlowRunLogDetailsId] bigint NULL,
    CONSTRAINT [PK_tblShoppingPageRunLogDetails] PRIMARY KEY ([ShoppingPageRunLogDetailsId]),
    CONSTRAINT [FK_tblShoppingPageRunLogDetails_tblShoppingPageRunLog_ShoppingPageRunLogId] FOREIGN KEY ([ShoppingPageRunLogId]) REFERENCES [tblShoppingPageRunLog] ([ShoppingPageRunLogId]),
    CONSTRAINT [FK_tblShoppingPageRunLogDetails_tblShoppingPage_ShoppingPageId] FOREIGN KEY ([ShoppingPageId]) REFERENCES [tblShoppingPage] ([ShoppingPageId]),
    CONSTRAINT [FK_tblShoppingPageRunLogDetails_tblWorkFlowRunLogDetails_WorkFlowRunLogDetailsId] FOREIGN KEY ([WorkFlowRunLogDetailsId]) REFERENCES [tblWorkFlowRunLogDetails] ([WorkFlowRunLogDetailsId])
);
GO

CREATE TABLE [tblWebServiceRunLogDetails] (
    [WebServiceRunLogDetailsId] bigint NOT NULL IDENTITY,
    [WebServiceRunLogId] bigint NULL,
    [InputData] nvarchar(max) NULL,
    [ResultData] nvarchar(max) NULL,
    [Status] nvarchar(max) NULL,
    [WebServiceMethodTypeId] int NULL,
    [WorkFlowRunLogDetailsId] bigint NULL,
    [BeforeCallWebService] datetime2 NULL,
    [AfterCallWebService] datetime2 NULL,
    CONSTRAINT [PK_tblWebServiceRunLogDetails] PRIMARY KEY ([WebServiceRunLogDetailsId]),
    CONSTRAINT [FK_tblWebServiceRunLogDetails_tblWebServiceMethodType_WebServiceMethodTypeId] FOREIGN KEY ([WebServiceMethodTypeId]) REFERENCES [tblWebServiceMethodType] ([WebServiceMethodTypeId]),
    CONSTRAINT [FK_tblWebServiceRunLogDetails_tblWebServiceRunLog_WebServiceRunLogId] FOREIGN KEY ([WebServiceRunLogId]) REFERENCES [tblWebServiceRunLog] ([WebServiceRunLogId]),
    CONSTRAINT [FK_tblWebServiceRunLogDetails_tblWorkFlowRunLogDetails_WorkFlowRunLogDetailsId] FOREIGN KEY ([WorkFlowRunLogDetailsId]) REFERENCES [tblWorkFlowRunLogDetails] ([WorkFlowRunLogDetailsId])
);
GO

CREATE TABLE [tblWorkFlowDetailsRunCondition] (
    [WorkFlowDetailsRunConditionId] bigint NOT NULL IDENTITY,
    [WorkFlowDetailsConditionId] int NULL,
    [WorkFlowRunLogDetailsId] bigint NULL,
    [Result] bit NOT NULL,
    [FalseConditionMessage] nvarchar(4000) NULL,
    [BeforeCheckCondtionCall] datetime2 NULL,
    [AfterCheckCondtionCall] datetime2 NULL,
    CONSTRAINT [PK_tblWorkFlowDetailsRunCondition] PRIMARY KEY ([WorkFlowDetailsRunConditionId]),
    CONSTRAINT [FK_tblWorkFlowDetailsRunCondition_tblWorkFlowDetailsCondition_WorkFlowDetailsConditionId] FOREIGN KEY ([WorkFlowDetailsConditionId]) REFERENCES [tblWorkFlowDetailsCondition] ([WorkFlowDetailsConditionId]),
    CONSTRAINT [FK_tblWorkFlowDetailsRunCondition_tblWorkFlowRunLogDetails_WorkFlowRunLogDetailsId] FOREIGN KEY ([WorkFlowRunLogDetailsId]) REFERENCES [tblWorkFlowRunLogDetails] ([WorkFlowRunLogDetailsId])
);
GO

CREATE INDEX [IX_tblB2BDiscountPlan_ProductTypeId] ON [tblB2BDiscountPlan] ([ProductTypeId]);
GO

CREATE INDEX [IX_tblB2BDiscountPlan_WorkflowId] ON [tblB2BDiscountPlan] ([WorkflowId]);
GO

CREATE INDEX [IX_tblCommand_CommandTypeId] ON [tblCommand] ([CommandTypeId]);
GO

CREATE INDEX [IX_tblCommand_DatabaseId] ON [tblCommand] ([DatabaseId]);
GO

CREATE INDEX [IX_tblCommandParameter_CommandId] ON [tblCommandParameter] ([CommandId]);
GO

CREATE INDEX [IX_tblCommandParameter_CommandParamterTypeId] ON [tblCommandParameter] ([CommandParamterTypeId]);
GO

CREATE INDEX [IX_tblDatabaseRunLog_CommandId] ON [tblDatabaseRunLog] ([CommandId]);
GO

CREATE INDEX [IX_tblDatabaseRunLog_DatabaseId] ON [tblDatabaseRunLog] ([DatabaseId]);
GO

CREATE INDEX [IX_tblDatabaseRunLog_WorkFlowRunLogId] ON [tblDatabaseRunLog] ([WorkFlowRunLogId]);
GO

CREATE INDEX [IX_tblDatabaseRunLogDetails_CommandTypeId] ON [tblDatabaseRunLogDetails] ([CommandTypeId]);
GO

CREATE INDEX [IX_tblDatabaseRunLogDetails_DatabaseRunLogId] ON [tblDatabaseRunLogDetails] ([DatabaseRunLogId]);
GO

CREATE INDEX [IX_tblDatabaseRunLogDetails_WorkFlowRunLogDetailsId] ON [tblDatabaseRunLogDetails] ([WorkFlowRunLogDetailsId]);
GO

CREATE INDEX [IX_tblDiscountPlan_TransactionProductTypeId] ON [tblDiscountPlan] ([TransactionProductTypeId]);
GO

CREATE INDEX [IX_tblDiscountPlan_TransactionTypeId] ON [tblDiscountPlan] ([TransactionTypeId]);
GO

CREATE INDEX [IX_tblDiscountPlanUser_DiscountPlanId] ON [tblDiscountPlanUser] ([DiscountPlanId]);
GO

CREATE INDEX [IX_tblMessage_TemplateMessageId] ON [tblMessage] ([TemplateMessageId]);
GO

CREATE INDEX [IX_tblMessageDetails_MessageId] ON [tblMessageDetails] ([MessageId]);
GO

CREATE INDEX [IX_tblMessageUser_MessageId] ON [tblMessageUser] ([MessageId]);
GO

CREATE INDEX [IX_tblPageAndRole_RoleId] ON [tblPageAndRole] ([RoleId]);
GO

CREATE INDEX [IX_tblRoleThreshold_RoleId] ON [tblRoleThreshold] ([RoleId]);
GO

CREATE INDEX [IX_tblRoleThreshold_TransactionProductTypeId] ON [tblRoleThreshold] ([TransactionProductTypeId]);
GO

CREATE INDEX [IX_tblShoppingPage_ShoppingPageTypeId] ON [tblShoppingPage] ([ShoppingPageTypeId]);
GO

CREATE INDEX [IX_tblShoppingPageRunLog_WorkFlowRunLogId] ON [tblShoppingPageRunLog] ([WorkFlowRunLogId]);
GO

CREATE INDEX [IX_tblShoppingPageRunLogDetails_ShoppingPageId] ON [tblShoppingPageRunLogDetails] ([ShoppingPageId]);
GO

CREATE INDEX [IX_tblShoppingPageRunLogDetails_ShoppingPageRunLogId] ON [tblShoppingPageRunLogDetails] ([ShoppingPageRunLogId]);
GO

CREATE INDEX [IX_tblShoppingPageRunLogDetails_WorkFlowRunLogDetailsId] ON [tblShoppingPageRunLogDetails] ([WorkFlowRunLogDetailsId]);
GO

CREATE INDEX [IX_tblSKU_TransactionProductTypeId] ON [tblSKU] ([TransactionProductTypeId]);
GO

CREATE INDEX [IX_tblSKU_TransactionTypeId] ON [tblSKU] ([TransactionTypeId]);
GO

CREATE INDEX [IX_tblSurveyQuastion_SurveyId] ON [tblSurveyQuastion] ([SurveyId]);
GO

CREATE INDEX [IX_tblTransactionProductType_CompanyId] ON [tblTransactionProductType] ([CompanyId]);
GO

CREATE INDEX [IX_tblUnregisterCustomerAssign_UnregisterCustomerId] ON [tblUnregisterCustomerAssign] ([UnregisterCustomerId]);
GO

CREATE INDEX [IX_tblVoucher_VoucherStatusId] ON [tblVoucher] ([VoucherStatusId]);
GO

CREATE INDEX [IX_tblVoucher_VoucherTypeId] ON [tblVoucher] ([VoucherTypeId]);
GO

CREATE INDEX [IX_tblWebService_WebServiceTypeId] ON [tblWebService] ([WebServiceTypeId]);
GO

CREATE INDEX [IX_tblWebServiceMethod_WebServiceId] ON [tblWebServiceMethod] ([WebServiceId]);
GO

CREATE INDEX [IX_tblWebServiceMethod_WebServiceMethodTypeId] ON [tblWebServiceMethod] ([WebServiceMethodTypeId]);
GO

CREATE INDEX [IX_tblWebServiceParam_ParamTypeId] ON [tblWebServiceParam] ([ParamTypeId]);
GO

CREATE INDEX [IX_tblWebServiceParam_WebServiceMethodId] ON [tblWebServiceParam] ([WebServiceMethodId]);
GO

CREATE INDEX [IX_tblWebServiceRunLog_WebServiceId] ON [tblWebServiceRunLog] ([WebServiceId]);
GO

CREATE INDEX [IX_tblWebServiceRunLog_WebServiceMethodId] ON [tblWebServiceRunLog] ([WebServiceMethodId]);
GO

CREATE INDEX [IX_tblWebServiceRunLog_WorkFlowRunLogId] ON [tblWebServiceRunLog] ([WorkFlowRunLogId]);
GO

CREATE INDEX [IX_tblWebServiceRunLogDetails_WebServiceMethodTypeId] ON [tblWebServiceRunLogDetails] ([WebServiceMethodTypeId]);
GO

CREATE INDEX [IX_tblWebServiceRunLogDetails_WebServiceRunLogId] ON [tblWebServiceRunLogDetails] ([WebServiceRunLogId]);
GO

CREATE INDEX [IX_tblWebServiceRunLogDetails_WorkFlowRunLogDetailsId] ON [tblWebServiceRunLogDetails] ([WorkFlowRunLogDetailsId]);
GO

CREATE INDEX [IX_tblWorkFlowDetails_BeforeWorkFlowDetailsId] ON [tblWorkFlowDetails] ([BeforeWorkFlowDetailsId]);
GO

CREATE INDEX [IX_tblWorkFlowDetails_CommandId] ON [tblWorkFlowDetails] ([CommandId]);
GO

CREATE INDEX [IX_tblWorkFlowDetails_ShoopingPageId] ON [tblWorkFlowDetails] ([ShoopingPageId]);
GO

CREATE INDEX [IX_tblWorkFlowDetails_WebServiceMethodId] ON [tblWorkFlowDetails] ([WebServiceMethodId]);
GO

CREATE INDEX [IX_tblWorkFlowDetails_WorkFlowId] ON [tblWorkFlowDetails] ([WorkFlowId]);
GO

CREATE INDEX [IX_tblWorkFlowDetails_WorkFlowTypeId] ON [tblWorkFlowDetails] ([WorkFlowTypeId]);
GO

CREATE INDEX [IX_tblWorkFlowDetailsCondition_BeforeConditionCommandParameterId] ON [tblWorkFlowDetailsCondition] ([BeforeConditionCommandParameterId]);
GO

CREATE INDEX [IX_tblWorkFlowDetailsCondition_BeforeConditionParameterId] ON [tblWorkFlowDetailsCondition] ([BeforeConditionParameterId]);
GO

CREATE INDEX [IX_tblWorkFlowDetailsCondition_WorkFlowDetailsId] ON [tblWorkFlowDetailsCondition] ([WorkFlowDetailsId]);
GO

CREATE INDEX [IX_tblWorkFlowDetailsCondition_WorkFlowOperateTypeId] ON [tblWorkFlowDetailsCondition] ([WorkFlowOperateTypeId]);
GO

CREATE INDEX [IX_tblWorkFlowDetailsDefaultParameter_CommandParameterId] ON [tblWorkFlowDetailsDefaultParameter] ([CommandParameterId]);
GO

CREATE INDEX [IX_tblWorkFlowDetailsDefaultParameter_WebServiceParameterId] ON [tblWorkFlowDetailsDefaultParameter] ([WebServiceParameterId]);
GO

CREATE INDEX [IX_tblWorkFlowDetailsDefaultParameter_WorkFlowDetailsId] ON [tblWorkFlowDetailsDefaultParameter] ([WorkFlowDetailsId]);
GO

CREATE INDEX [IX_tblWorkFlowDetailsRunCondition_WorkFlowDetailsConditionId] ON [tblWorkFlowDetailsRunCondition] ([WorkFlowDetailsConditionId]);
GO

CREATE INDEX [IX_tblWorkFlowDetailsRunCondition_WorkFlowRunLogDetailsId] ON [tblWorkFlowDetailsRunCondition] ([WorkFlowRunLogDetailsId]);
GO

CREATE INDEX [IX_tblWorkflowErrorData_WorkflowDetailId] ON [tblWorkflowErrorData] ([WorkflowDetailId]);
GO

CREATE INDEX [IX_tblWorkFlowInOutRelation_InCommandParameterId] ON [tblWorkFlowInOutRelation] ([InCommandParameterId]);
GO

CREATE INDEX [IX_tblWorkFlowInOutRelation_InWebServiceParamId] ON [tblWorkFlowInOutRelation] ([InWebServiceParamId]);
GO

CREATE INDEX [IX_tblWorkFlowInOutRelation_OutCommandParameterId] ON [tblWorkFlowInOutRelation] ([OutCommandParameterId]);
GO

CREATE INDEX [IX_tblWorkFlowInOutRelation_OutWebServiceParamId] ON [tblWorkFlowInOutRelation] ([OutWebServiceParamId]);
GO

CREATE INDEX [IX_tblWorkFlowInOutRelation_WorkFlowDetailsId] ON [tblWorkFlowInOutRelation] ([WorkFlowDetailsId]);
GO

CREATE INDEX [IX_tblWorkFlowRunLog_WorkFlowId] ON [tblWorkFlowRunLog] ([WorkFlowId]);
GO

CREATE INDEX [IX_tblWorkFlowRunLogDetails_WorkFlowDetailsId] ON [tblWorkFlowRunLogDetails] ([WorkFlowDetailsId]);
GO

CREATE INDEX [IX_tblWorkFlowRunLogDetails_WorkFlowRunLogId] ON [tblWorkFlowRunLogDetails] ([WorkFlowRunLogId]);
GO
