-- TORSATRA database schema, seed rows: the lookup ids that the enums in SharedLogic.cs name, the system
-- transaction types 1-6, one product type, the admin role that AdminRoleNeedeController checks and one admin account
-- (admin@torsatra.local, password Admin#12345; change it after the first sign-in).

SET IDENTITY_INSERT [tblParamType] ON;
INSERT INTO [tblParamType] ([ParamTypeId], [Title]) VALUES (1, N'Number (#)');
INSERT INTO [tblParamType] ([ParamTypeId], [Title]) VALUES (2, N'string ($)');
SET IDENTITY_INSERT [tblParamType] OFF;
GO

SET IDENTITY_INSERT [tblWebServiceType] ON;
INSERT INTO [tblWebServiceType] ([WebServiceTypeId], [Title]) VALUES (1, N'Soap_xml');
INSERT INTO [tblWebServiceType] ([WebServiceTypeId], [Title]) VALUES (2, N'Rest_Post_json');
INSERT INTO [tblWebServiceType] ([WebServiceTypeId], [Title]) VALUES (3, N'Rest_Get');
INSERT INTO [tblWebServiceType] ([WebServiceTypeId], [Title]) VALUES (4, N'Rest_Post_formdata');
SET IDENTITY_INSERT [tblWebServiceType] OFF;
GO

SET IDENTITY_INSERT [tblWebServiceMethodType] ON;
INSERT INTO [tblWebServiceMethodType] ([WebServiceMethodTypeId], [Title]) VALUES (1, N'Soap_xml');
INSERT INTO [tblWebServiceMethodType] ([WebServiceMethodTypeId], [Title]) VALUES (2, N'Post_json');
INSERT INTO [tblWebServiceMethodType] ([WebServiceMethodTypeId], [Title]) VALUES (3, N'Get');
INSERT INTO [tblWebServiceMethodType] ([WebServiceMethodTypeId], [Title]) VALUES (4, N'Post_formdata');
INSERT INTO [tblWebServiceMethodType] ([WebServiceMethodTypeId], [Title]) VALUES (5, N'Put');
INSERT INTO [tblWebServiceMethodType] ([WebServiceMethodTypeId], [Title]) VALUES (6, N'Delete');
INSERT INTO [tblWebServiceMethodType] ([WebServiceMethodTypeId], [Title]) VALUES (7, N'post_xml_text');
INSERT INTO [tblWebServiceMethodType] ([WebServiceMethodTypeId], [Title]) VALUES (8, N'post_xml_application');
INSERT INTO [tblWebServiceMethodType] ([WebServiceMethodTypeId], [Title]) VALUES (9, N'Post_form_urlencode');
SET IDENTITY_INSERT [tblWebServiceMethodType] OFF;
GO

SET IDENTITY_INSERT [tblCommandParameterType] ON;
INSERT INTO [tblCommandParameterType] ([CommandParameterTypeId], [Title]) VALUES (1, N'string');
INSERT INTO [tblCommandParameterType] ([CommandParameterTypeId], [Title]) VALUES (2, N'number');
INSERT INTO [tblCommandParameterType] ([CommandParameterTypeId], [Title]) VALUES (3, N'datetime');
INSERT INTO [tblCommandParameterType] ([CommandParameterTypeId], [Title]) VALUES (4, N'Bool');
SET IDENTITY_INSERT [tblCommandParameterType] OFF;
GO

SET IDENTITY_INSERT [tblWorkFlowOprarteType] ON;
INSERT INTO [tblWorkFlowOprarteType] ([WorkFlowOprarteTypeId], [Title]) VALUES (1, N'Equal');
INSERT INTO [tblWorkFlowOprarteType] ([WorkFlowOprarteTypeId], [Title]) VALUES (2, N'Greater_than');
INSERT INTO [tblWorkFlowOprarteType] ([WorkFlowOprarteTypeId], [Title]) VALUES (3, N'Less_than');
INSERT INTO [tblWorkFlowOprarteType] ([WorkFlowOprarteTypeId], [Title]) VALUES (4, N'Contains');
INSERT INTO [tblWorkFlowOprarteType] ([WorkFlowOprarteTypeId], [Title]) VALUES (5, N'Like');
INSERT INTO [tblWorkFlowOprarteType] ([WorkFlowOprarteTypeId], [Title]) VALUES (6, N'Equal_or_greater_than');
INSERT INTO [tblWorkFlowOprarteType] ([WorkFlowOprarteTypeId], [Title]) VALUES (7, N'Equal_or_less_than');
INSERT INTO [tblWorkFlowOprarteType] ([WorkFlowOprarteTypeId], [Title]) VALUES (8, N'Others_function');
INSERT INTO [tblWorkFlowOprarteType] ([WorkFlowOprarteTypeId], [Title]) VALUES (9, N'NotEqual');
INSERT INTO [tblWorkFlowOprarteType] ([WorkFlowOprarteTypeId], [Title]) VALUES (10, N'NotContains');
SET IDENTITY_INSERT [tblWorkFlowOprarteType] OFF;
GO

SET IDENTITY_INSERT [tblWorkFlowType] ON;
INSERT INTO [tblWorkFlowType] ([WorkFlowTypeId], [Title]) VALUES (1, N'Start');
INSERT INTO [tblWorkFlowType] ([WorkFlowTypeId], [Title]) VALUES (2, N'Webservice');
INSERT INTO [tblWorkFlowType] ([WorkFlowTypeId], [Title]) VALUES (3, N'End');
INSERT INTO [tblWorkFlowType] ([WorkFlowTypeId], [Title]) VALUES (4, N'Database_object');
INSERT INTO [tblWorkFlowType] ([WorkFlowTypeId], [Title]) VALUES (5, N'ShoppingPage');
SET IDENTITY_INSERT [tblWorkFlowType] OFF;
GO

SET IDENTITY_INSERT [tblShoppingPageType] ON;
INSERT INTO [tblShoppingPageType] ([ShoppingPageTypeId], [Title]) VALUES (1, N'NetAndCharge');
INSERT INTO [tblShoppingPageType] ([ShoppingPageTypeId], [Title]) VALUES (2, N'Voucher');
INSERT INTO [tblShoppingPageType] ([ShoppingPageTypeId], [Title]) VALUES (3, N'Customization');
INSERT INTO [tblShoppingPageType] ([ShoppingPageTypeId], [Title]) VALUES (4, N'Payement');
INSERT INTO [tblShoppingPageType] ([ShoppingPageTypeId], [Title]) VALUES (5, N'Travis');
INSERT INTO [tblShoppingPageType] ([ShoppingPageTypeId], [Title]) VALUES (6, N'b2bpage');
INSERT INTO [tblShoppingPageType] ([ShoppingPageTypeId], [Title]) VALUES (7, N'b2bCreditPage');
SET IDENTITY_INSERT [tblShoppingPageType] OFF;
GO

SET IDENTITY_INSERT [tblCommandType] ON;
INSERT INTO [tblCommandType] ([CommandTypeId], [Title]) VALUES (1, N'text');
INSERT INTO [tblCommandType] ([CommandTypeId], [Title]) VALUES (2, N'store_procedure');
INSERT INTO [tblCommandType] ([CommandTypeId], [Title]) VALUES (3, N'none_query');
SET IDENTITY_INSERT [tblCommandType] OFF;
GO

SET IDENTITY_INSERT [tblTransactionType] ON;
INSERT INTO [tblTransactionType] ([TransactionTypeId], [Title]) VALUES (1, N'شارژ');
INSERT INTO [tblTransactionType] ([TransactionTypeId], [Title]) VALUES (2, N'بسته اینترنت');
INSERT INTO [tblTransactionType] ([TransactionTypeId], [Title]) VALUES (3, N'ووچر');
INSERT INTO [tblTransactionType] ([TransactionTypeId], [Title]) VALUES (4, N'پرداخت');
INSERT INTO [tblTransactionType] ([TransactionTypeId], [Title]) VALUES (5, N'افزایش اعتبار');
INSERT INTO [tblTransactionType] ([TransactionTypeId], [Title]) VALUES (6, N'خرید B2B');
SET IDENTITY_INSERT [tblTransactionType] OFF;
GO

-- One product type, so that the pages that list product types (MLM plans) have one to offer.
INSERT INTO [tblTransactionProductType] ([Title]) VALUES (N'شارژ');
GO

INSERT INTO [AspNetRoles] ([Id], [Name], [NormalizedName], [ConcurrencyStamp])
VALUES (N'6a1f0d1e-0b4c-4f59-9a39-2f1c6c1f0a01', N'Admin', N'ADMIN', N'6a1f0d1e-0b4c-4f59-9a39-2f1c6c1f0a02');
INSERT INTO [AspNetUsers] ([Id], [UserName], [NormalizedUserName], [Email], [NormalizedEmail], [EmailConfirmed],
    [PasswordHash], [SecurityStamp], [ConcurrencyStamp], [PhoneNumber], [PhoneNumberConfirmed], [TwoFactorEnabled],
    [LockoutEnd], [LockoutEnabled], [AccessFailedCount])
VALUES (N'0f8fad5b-d9cb-469f-a165-70867728950e', N'admin@torsatra.local', N'ADMIN@TORSATRA.LOCAL', N'admin@torsatra.local',
    N'ADMIN@TORSATRA.LOCAL', 1, N'AQAAAAIAAYagAAAAEEVk479tTtYfWfO5B6nmy6SyvCKzr83SuOzUNaxgsj2ukb5Shw9S02sJ94cA7w4zsQ==',
    N'JX3V6ZJ4Q3LQXGQO6V2K5QZ7S2D4N6FJ', N'7c9e6679-7425-40de-944b-e07fc1f90ae7', NULL, 0, 0, NULL, 1, 0);
INSERT INTO [AspNetUserRoles] ([UserId], [RoleId])
VALUES (N'0f8fad5b-d9cb-469f-a165-70867728950e', N'6a1f0d1e-0b4c-4f59-9a39-2f1c6c1f0a01');
GO
