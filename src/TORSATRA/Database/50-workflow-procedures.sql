-- TORSATRA database schema: stored procedures of the workflow pages.

-- Numbers the steps of workflow @wfi along the chain of BeforeWorkFlowDetailsId: the step with no previous step
-- gets 1, the step whose previous step is that one gets 2, and so on. Steps off the chain get NULL.
CREATE PROCEDURE [dbo].[sp_setWorkflowDetailsOrder] @wfi int = NULL
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @current int;
    DECLARE @order int = 0;
    IF @wfi IS NULL
    BEGIN
        RETURN;
    END
    UPDATE [tblWorkFlowDetails] SET [OrderInWorkFlow] = NULL WHERE [WorkFlowId] = @wfi;
    SELECT @current = MIN([WorkFlowDetailsId]) FROM [tblWorkFlowDetails]
    WHERE [WorkFlowId] = @wfi AND [BeforeWorkFlowDetailsId] IS NULL;
    WHILE @current IS NOT NULL
    BEGIN
        SET @order = @order + 1;
        UPDATE [tblWorkFlowDetails] SET [OrderInWorkFlow] = @order WHERE [WorkFlowDetailsId] = @current;
        -- A step already numbered is not taken again, so a loop in the chain ends the walk.
        SET @current = (SELECT MIN([WorkFlowDetailsId]) FROM [tblWorkFlowDetails]
            WHERE [WorkFlowId] = @wfi AND [BeforeWorkFlowDetailsId] = @current AND [OrderInWorkFlow] IS NULL);
    END
END
GO
