-- proc_Mem_GetCouponByOpenId (stand-in's version): the follower's WeChat cards (WX_FansCard rows of @OpenId) with the company's WX_Card definitions, newest first.
SELECT c.Title, c.CardId, c.ReduceCost, fc.UserCardCode, date(c.EndDate) AS ExpireDate, c.CardType
FROM dbo.WX_FansCard fc
JOIN dbo.WX_Card c ON c.CardId = fc.CardId AND c.CompanyCode = @CompanyCode
WHERE fc.OpenId = @OpenId
ORDER BY fc.DateAdded DESC, fc.Id DESC
