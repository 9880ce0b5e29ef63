-- proc_Mem_SystemMemTagUserCount, the stand-in's version: counts the company's members for the built-in tags; with @ShopId > 0 only members with a Member_InShopDetail row of that shop, judged on that shop's spending, and fans = those members whose OpenId is a WX_Fans openid.
SET @c = (
    WITH s AS (
        SELECT m.Id, m.OpenId, m.BirthDay, m.DateAdded,
            CASE WHEN CAST(@ShopId AS INTEGER) > 0 THEN d.TotalOrderMoney ELSE m.TotalOrderMoney END AS TotalOrderMoney
        FROM Member m
        LEFT JOIN Member_InShopDetail d ON d.MemberId = m.Id AND d.ShopId = @ShopId
        WHERE m.CompanyCode = @CompanyCode AND (CAST(@ShopId AS INTEGER) <= 0 OR d.Id IS NOT NULL)
    )
    SELECT json_object(
        'members', COUNT(*),
        'fans', CASE WHEN CAST(@ShopId AS INTEGER) > 0
            THEN COALESCE(SUM(s.OpenId IN (SELECT f.openid FROM WX_Fans f WHERE f.CompanyCode = @CompanyCode)), 0)
            ELSE (SELECT COUNT(*) FROM WX_Fans f WHERE f.CompanyCode = @CompanyCode) END,
        'birth', COALESCE(SUM(strftime('%m', s.BirthDay) = strftime('%m', GETDATE())), 0),
        'noConsume', COALESCE(SUM(COALESCE(s.TotalOrderMoney, 0) = 0), 0),
        'thisMonth', COALESCE(SUM(strftime('%Y-%m', s.DateAdded) = strftime('%Y-%m', GETDATE())), 0))
    FROM s
);
SET @MemberCount = json_extract(@c, '$.members');
SET @FansCount = json_extract(@c, '$.fans');
SET @ThisMonthBirthCount = json_extract(@c, '$.birth');
SET @NoConsumeCount = json_extract(@c, '$.noConsume');
SET @ThisMonthCount = json_extract(@c, '$.thisMonth');
