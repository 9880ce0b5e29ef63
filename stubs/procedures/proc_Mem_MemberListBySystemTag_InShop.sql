-- proc_Mem_MemberListBySystemTag_InShop, the stand-in's version: pages the members of shop @ShopId (Member_InShopDetail rows, with that shop's points, spending and KF) under built-in rule @SystemType (1 all, 2 fans, 3 fans without phone, 6 birthday this month, 7 no spending, 8 added in the last 30 days), newest first.
SET @msg = CASE WHEN @SystemType IN (1, 2, 3, 6, 7, 8) THEN NULL ELSE '未知的系统标签类型：' || @SystemType END;
SET @TotalRows = (
    SELECT COUNT(*)
    FROM Member m
    JOIN Member_InShopDetail d ON d.MemberId = m.Id AND d.ShopId = @ShopId
    WHERE m.CompanyCode = @CompanyCode
        AND (CAST(@SystemType AS INTEGER) = 1
            OR @SystemType IN (2, 3) AND m.OpenId IN (SELECT f.openid FROM WX_Fans f WHERE f.CompanyCode = @CompanyCode)
                AND (CAST(@SystemType AS INTEGER) = 2 OR COALESCE(m.Phone, '') = '')
            OR CAST(@SystemType AS INTEGER) = 6 AND strftime('%m', m.BirthDay) = strftime('%m', GETDATE())
            OR CAST(@SystemType AS INTEGER) = 7 AND COALESCE(d.TotalOrderMoney, 0) = 0
            OR CAST(@SystemType AS INTEGER) = 8 AND m.DateAdded > datetime(GETDATE(), '-30 days'))
);
SET @TotalPages = (@TotalRows + @PageSize - 1) / @PageSize;
SELECT m.Id, m.DateAdded, m.CompanyCode, m.AvatarUrl, m.RealName, m.Gender, m.NickName, m.OpenId, m.Phone, m.BirthDay,
    m.Status, d.Points, d.ShopId, d.ShopName, m.Remark, m.Age, d.TotalOrderMoney, d.TotalOrderCount, m.UserIdAdded,
    m.UserNameAdded, m.LevelId, m.LevelName, m.Tags, m.Balance, d.KFId, d.KFName, m.IDCard, d.ServicePoints, m.Source, m.VipCardNum
FROM Member m
JOIN Member_InShopDetail d ON d.MemberId = m.Id AND d.ShopId = @ShopId
WHERE m.CompanyCode = @CompanyCode
    AND (CAST(@SystemType AS INTEGER) = 1
        OR @SystemType IN (2, 3) AND m.OpenId IN (SELECT f.openid FROM WX_Fans f WHERE f.CompanyCode = @CompanyCode)
            AND (CAST(@SystemType AS INTEGER) = 2 OR COALESCE(m.Phone, '') = '')
        OR CAST(@SystemType AS INTEGER) = 6 AND strftime('%m', m.BirthDay) = strftime('%m', GETDATE())
        OR CAST(@SystemType AS INTEGER) = 7 AND COALESCE(d.TotalOrderMoney, 0) = 0
        OR CAST(@SystemType AS INTEGER) = 8 AND m.DateAdded > datetime(GETDATE(), '-30 days'))
ORDER BY m.DateAdded DESC, m.Id DESC
LIMIT @PageSize OFFSET (@PageIndex - 1) * @PageSize;
