-- proc_Mem_TagUserCount_InShop, the stand-in's version: counts the company's members carrying tag @TagId (Member_UserTags) who have a Member_InShopDetail row of shop @ShopId (every shop when @ShopId <= 0); @msg when the company has no such tag.
SET @msg = CASE WHEN EXISTS (SELECT 1 FROM Member_Tag g WHERE g.Id = @TagId AND g.CompanyCode = @CompanyCode) THEN NULL ELSE '标签不存在' END;
SET @MemberCount = (
    SELECT COUNT(DISTINCT m.Id)
    FROM Member m
    JOIN Member_UserTags u ON u.MemberId = m.Id AND u.TagId = @TagId
    WHERE m.CompanyCode = @CompanyCode
        AND (CAST(@ShopId AS INTEGER) <= 0 OR EXISTS (SELECT 1 FROM Member_InShopDetail d WHERE d.MemberId = m.Id AND d.ShopId = @ShopId))
);
