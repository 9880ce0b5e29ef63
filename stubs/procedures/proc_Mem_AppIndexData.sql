-- proc_Mem_AppIndexData, the stand-in's version: the app home page's member count (Member rows with Status 1) and those added today, within the role's scope:
-- @Role 1 (head office) the whole company, 2 (branch company) and 3 (shop) the members of shop @BranchId (no table maps a branch company to its shops). @UserId is unused: the calling code does not show a per-user scope.
SET @MembersTotal = (
    SELECT COUNT(*) FROM Member m
    WHERE m.CompanyCode = @CompanyCode AND m.Status = 1 AND (CAST(@Role AS INTEGER) = 1 OR m.ShopId = @BranchId)
);
SET @MembersToday = (
    SELECT COUNT(*) FROM Member m
    WHERE m.CompanyCode = @CompanyCode AND m.Status = 1 AND (CAST(@Role AS INTEGER) = 1 OR m.ShopId = @BranchId) AND date(m.DateAdded) = date(GETDATE())
)
