-- proc_Mem_GetDiscountByMemberId (stand-in's version): the DiscountRules (JSON arrays) of the member's rights bags that have not expired.
SET @msg = CASE WHEN EXISTS (SELECT 1 FROM dbo.Member WHERE Id = @MemberId AND CompanyCode = @CompanyCode) THEN NULL ELSE '会员不存在' END;
SELECT b.DiscountRules
FROM dbo.Member_UserRightsBags ub
JOIN dbo.Member_RightsBag b ON b.Id = ub.BagId
WHERE ub.MemberId = @MemberId AND ub.CompanyCode = @CompanyCode
    AND (ub.ExpireDate IS NULL OR date(ub.ExpireDate) >= date('now', 'localtime'))
    AND CASE WHEN json_valid(b.DiscountRules) THEN json_type(b.DiscountRules) END = 'array'
ORDER BY ub.Id
