-- proc_Mem_IndexChartData, the stand-in's version: home-page chart series of the company (shop @ShopId when > 0) for the days @BeginDate to @EndDate:
-- @Type 1 = new members (Status 1) per day (Member.DateAdded) and per opening account (UserIdAdded) in MemberCount; other types = spending per day (Member_ConsumeHistory.OrderDate) and per sales account (UserIdAdded) in TotalMoney.
-- Both result sets carry MemberCount and TotalMoney so the caller finds its column whichever @Type it sent; @msg when the range is reversed.
SET @msg = CASE WHEN date(@BeginDate) > date(@EndDate) THEN '开始日期不能晚于结束日期' END;
WITH r AS (
    SELECT date(m.DateAdded) AS d, 1 AS n, NULL AS money, m.UserIdAdded, m.UserNameAdded
    FROM Member m
    WHERE CAST(@Type AS INTEGER) = 1 AND m.Status = 1 AND m.CompanyCode = @CompanyCode AND (CAST(@ShopId AS INTEGER) <= 0 OR m.ShopId = @ShopId)
    UNION ALL
    SELECT date(h.OrderDate), NULL, h.OrderMoney, h.UserIdAdded, h.UserNameAdded
    FROM Member_ConsumeHistory h
    WHERE CAST(@Type AS INTEGER) <> 1 AND h.CompanyCode = @CompanyCode AND (CAST(@ShopId AS INTEGER) <= 0 OR h.ShopId = @ShopId)
)
SELECT SUM(r.n) AS MemberCount, SUM(r.money) AS TotalMoney, r.d AS DateAdded
FROM r
WHERE r.d BETWEEN date(@BeginDate) AND date(@EndDate)
GROUP BY r.d
ORDER BY r.d;
WITH r AS (
    SELECT date(m.DateAdded) AS d, 1 AS n, NULL AS money, m.UserIdAdded, m.UserNameAdded
    FROM Member m
    WHERE CAST(@Type AS INTEGER) = 1 AND m.Status = 1 AND m.CompanyCode = @CompanyCode AND (CAST(@ShopId AS INTEGER) <= 0 OR m.ShopId = @ShopId)
    UNION ALL
    SELECT date(h.OrderDate), NULL, h.OrderMoney, h.UserIdAdded, h.UserNameAdded
    FROM Member_ConsumeHistory h
    WHERE CAST(@Type AS INTEGER) <> 1 AND h.CompanyCode = @CompanyCode AND (CAST(@ShopId AS INTEGER) <= 0 OR h.ShopId = @ShopId)
)
SELECT SUM(r.n) AS MemberCount, SUM(r.money) AS TotalMoney, r.UserIdAdded, MAX(r.UserNameAdded) AS UserNameAdded
FROM r
WHERE r.d BETWEEN date(@BeginDate) AND date(@EndDate)
GROUP BY r.UserIdAdded
ORDER BY COALESCE(SUM(r.n), SUM(r.money)) DESC, r.UserIdAdded
