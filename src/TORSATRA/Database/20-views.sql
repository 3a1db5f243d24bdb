-- TORSATRA database schema, part 2: the views that the admin pages read with FromSqlRaw. Each returns every
-- column that its entity maps.

CREATE VIEW [viewFortblDatabaseRunLogDetails] AS
SELECT [DatabaseRunLogDetailsId], [DatabaseRunLogId], [InputData], [ResultData], [Status], [CommandTypeId],
    [WorkFlowRunLogDetailsId], [BeforeCallDatabase], [AfterCallDatabase]
FROM [tblDatabaseRunLogDetails];
GO

CREATE VIEW [viewFortblShoppingPageRunLogDetails] AS
SELECT [ShoppingPageRunLogDetailsId], [ShoppingPageRunLogId], [ShoppingPageId], [InputData], [ResultData], [Status],
    [BeforeCallShoppingPage], [AfterCallShoppingPage], [WorkFlowRunLogDetailsId]
FROM [tblShoppingPageRunLogDetails];
GO

CREATE VIEW [ViewForTblWorkFlowDetails] AS
SELECT [WorkFlowDetailsId], [WorkFlowId], [Name], [WorkFlowTypeId], [BeforeWorkFlowDetailsId], [WebServiceMethodId],
    [CommandId], [ShoopingPageId], [OrderInWorkFlow], [BeforeConditionStatus]
FROM [tblWorkFlowDetails];
GO
