-- proc_Mem_GetCouponByMemberId (stand-in's version): the member's WeChat cards (WX_FansCard rows of the member's OpenId) with their WX_Card definitions, newest first.
SET @msg = CASE WHEN EXISTS (SELECT 1 FROM dbo.Member WHERE Id = @MemberId AND CompanyCode = @CompanyCode) THEN NULL ELSE '会员不存在' END;
SELECT c.Type, c.UseLimit, c.Title, c.CardId, c.LeastCost, c.ReduceCost, fc.UserCardCode, c.StartDate, c.EndDate
FROM dbo.Member m
JOIN dbo.WX_FansCard fc ON fc.OpenId = m.OpenId
JOIN dbo.WX_Card c ON c.CardId = fc.CardId AND c.CompanyCode = m.CompanyCode
WHERE m.Id = @MemberId AND m.CompanyCode = @CompanyCode AND m.OpenId <> ''
ORDER BY fc.DateAdded DESC, fc.Id DESC
