-- proc_Mem_Report4MemData_V2, the SQL stand-in's version: the member report of a company over a date range, one row per shop (@Type 1) or per staff user (other types).
-- The plain V2 serves a company without access control: every member belongs to one shop (Member.ShopId, 0 = the platform itself)
-- and has one customer-service agent (Member.KFId) and one staff account that added it (Member.UserIdAdded), all read from Member.
-- The _InShopDetail procedures serve access control, where membership is kept per shop in Member_InShopDetail.
-- Rules, where the code does not tell them, from the plainest reading of the names:
--   the range is whole days, StartDate to EndDate both included
--   会员 member = a member row with Status 1, 临时客户 temporary customer = a member row with any other status (a customer kept without membership)
--   零散客户 walk-in customer = the buyer of an order that has no member, one per phone (per order without a phone)
--   客户总数 all customers = 零散 + 临时 + members, each counted up to the end date, 新增 new = first seen within the range
--   公众号 (GZH) member = one with an OpenId, 企业微信 (QYWX) member = one with a corp_user_id
--   流失 lost = a Member_LostRecord row within the range (Channel 1 公众号, 2 企业微信)
--   orders and money = Member_ConsumeHistory rows dated within the range, counted at the shop of the order (Copartner_Order has no shop)
--   staff rows: @Type 2 (客服账号) groups the members by their agent (KFId, KFName), any other type by the staff account that added them
--   (UserIdAdded, UserNameAdded); ShopName lists the shops of those members
--   MemberFans = those members whose OpenId followed within the range (WX_Fans.subscribe_time, Unix seconds as WeChat gives it)
--   ChatMemberCount = those members with a Member_ImMsgRecord between them and the user (FromId, ToId) within the range
--   their orders are the orders of those members, evaluations the Member_OrderEvaluation rows of those orders (average score to 2 places)
-- The caller totals all rows and pages them in memory, so every row comes back and @PageIndex is unused.
SET @TotalRows = CASE WHEN CAST(@Type AS INTEGER) = 1
    THEN (SELECT COUNT(*) FROM (SELECT COALESCE(ShopId, 0) FROM Member WHERE CompanyCode = @CompanyCode
        UNION SELECT COALESCE(ShopId, 0) FROM Member_ConsumeHistory WHERE CompanyCode = @CompanyCode))
    ELSE (SELECT COUNT(DISTINCT CASE WHEN CAST(@Type AS INTEGER) = 2 THEN KFId ELSE UserIdAdded END) FROM Member
        WHERE CompanyCode = @CompanyCode AND CASE WHEN CAST(@Type AS INTEGER) = 2 THEN KFId ELSE UserIdAdded END > 0) END;
SET @TotalPages = (@TotalRows + @PageSize - 1) / @PageSize;
WITH r AS (SELECT date(@StartDate) AS d0, date(@EndDate) AS d1),
u AS (
    SELECT Id AS MemberId, COALESCE(ShopId, 0) AS ShopId, ShopName, date(DateAdded) AS Day, COALESCE(Status, 0) AS Status,
        COALESCE(OpenId, '') AS OpenId, COALESCE(corp_user_id, '') AS CorpUserId,
        CASE WHEN CAST(@Type AS INTEGER) = 2 THEN KFId ELSE UserIdAdded END AS UserId,
        CASE WHEN CAST(@Type AS INTEGER) = 2 THEN KFName ELSE UserNameAdded END AS UserName
    FROM Member WHERE CompanyCode = @CompanyCode
),
o AS (
    SELECT COALESCE(MemberId, 0) AS MemberId, COALESCE(ShopId, 0) AS ShopId, ShopName, OrderCode, OrderMoney,
        COALESCE(NULLIF(Phone, ''), OrderCode) AS Buyer, date(OrderDate) AS Day
    FROM Member_ConsumeHistory WHERE CompanyCode = @CompanyCode
),
ro AS (SELECT o.* FROM o, r WHERE o.Day BETWEEN r.d0 AND r.d1),
uo AS (SELECT u.UserId, ro.OrderCode, ro.OrderMoney FROM ro JOIN u ON u.MemberId = ro.MemberId),
lost AS (
    SELECT DISTINCT l.MemberId, l.Channel FROM Member_LostRecord l, r
    WHERE l.CompanyCode = @CompanyCode AND date(l.DateAdded) BETWEEN r.d0 AND r.d1
),
walkin AS (SELECT ShopId, Buyer, MIN(Day) AS FirstDay FROM o WHERE MemberId = 0 GROUP BY ShopId, Buyer),
shop AS (SELECT ShopId, MAX(ShopName) AS ShopName FROM (SELECT ShopId, ShopName FROM u UNION ALL SELECT ShopId, ShopName FROM o) GROUP BY ShopId),
st AS (
    SELECT s.ShopId, s.ShopName,
        (SELECT COUNT(*) FROM walkin w WHERE w.ShopId = s.ShopId AND w.FirstDay <= r.d1) AS TotalLingSan,
        (SELECT COUNT(*) FROM walkin w WHERE w.ShopId = s.ShopId AND w.FirstDay BETWEEN r.d0 AND r.d1) AS NewLingSan,
        (SELECT COUNT(*) FROM u WHERE u.ShopId = s.ShopId AND u.Status <> 1 AND u.Day <= r.d1) AS TotalLinShi,
        (SELECT COUNT(*) FROM u WHERE u.ShopId = s.ShopId AND u.Status <> 1 AND u.Day BETWEEN r.d0 AND r.d1) AS NewLinShi,
        (SELECT COUNT(*) FROM u WHERE u.ShopId = s.ShopId AND u.Status = 1 AND u.Day <= r.d1) AS TotalMembers,
        (SELECT COUNT(*) FROM u WHERE u.ShopId = s.ShopId AND u.Status = 1 AND u.Day BETWEEN r.d0 AND r.d1) AS NewMemberNum,
        (SELECT COUNT(*) FROM u WHERE u.ShopId = s.ShopId AND u.Status = 1 AND u.Day BETWEEN r.d0 AND r.d1 AND u.OpenId <> '') AS NewGZHMemberNum,
        (SELECT COUNT(*) FROM u WHERE u.ShopId = s.ShopId AND u.Status = 1 AND u.Day BETWEEN r.d0 AND r.d1 AND u.CorpUserId <> '') AS NewQYWXMemberNum,
        (SELECT COUNT(DISTINCT u.MemberId) FROM u JOIN lost l ON l.MemberId = u.MemberId WHERE u.ShopId = s.ShopId) AS LostMemberNum,
        (SELECT COUNT(*) FROM u JOIN lost l ON l.MemberId = u.MemberId WHERE u.ShopId = s.ShopId AND l.Channel = 1) AS LostGZHMemberNum,
        (SELECT COUNT(*) FROM u JOIN lost l ON l.MemberId = u.MemberId WHERE u.ShopId = s.ShopId AND l.Channel = 2) AS LostQYWXMemberNum,
        (SELECT COUNT(*) FROM ro WHERE ro.ShopId = s.ShopId) AS OrderCount,
        (SELECT ROUND(COALESCE(SUM(ro.OrderMoney), 0), 2) FROM ro WHERE ro.ShopId = s.ShopId) AS OrderMoney
    FROM shop s, r
),
usr AS (
    SELECT UserId, MAX(UserName) AS UserName, group_concat(DISTINCT NULLIF(ShopName, '')) AS ShopName
    FROM u WHERE UserId > 0 GROUP BY UserId
),
ut AS (
    SELECT g.UserId, g.UserName, g.ShopName,
        (SELECT COUNT(*) FROM u WHERE u.UserId = g.UserId AND u.Status = 1 AND u.Day <= r.d1) AS TotalMembers,
        (SELECT COUNT(*) FROM u WHERE u.UserId = g.UserId AND u.Status = 1 AND u.Day BETWEEN r.d0 AND r.d1) AS Members,
        (SELECT COUNT(*) FROM u WHERE u.UserId = g.UserId AND u.OpenId <> '' AND EXISTS (
            SELECT 1 FROM WX_Fans f WHERE f.CompanyCode = @CompanyCode AND f.openid = u.OpenId AND f.subscribe = 1
            AND date(CAST(f.subscribe_time AS INTEGER), 'unixepoch', 'localtime') BETWEEN r.d0 AND r.d1)) AS MemberFans,
        (SELECT COUNT(*) FROM u WHERE u.UserId = g.UserId AND EXISTS (
            SELECT 1 FROM Member_ImMsgRecord m WHERE m.CompanyCode = @CompanyCode AND date(m.DateAdded) BETWEEN r.d0 AND r.d1
            AND ((m.FromId = CAST(u.MemberId AS TEXT) AND m.ToId = CAST(g.UserId AS TEXT))
                OR (m.FromId = CAST(g.UserId AS TEXT) AND m.ToId = CAST(u.MemberId AS TEXT))))) AS ChatMemberCount,
        (SELECT COUNT(*) FROM uo WHERE uo.UserId = g.UserId) AS OrderCount,
        (SELECT ROUND(COALESCE(SUM(uo.OrderMoney), 0), 2) FROM uo WHERE uo.UserId = g.UserId) AS OrderMoney,
        (SELECT COUNT(DISTINCT uo.OrderCode) FROM uo JOIN Member_OrderEvaluation e ON e.CompanyCode = @CompanyCode AND e.OrderCode = uo.OrderCode
            WHERE uo.UserId = g.UserId) AS OrderEvaluationCount,
        (SELECT ROUND(AVG(e.Score), 2) FROM uo JOIN Member_OrderEvaluation e ON e.CompanyCode = @CompanyCode AND e.OrderCode = uo.OrderCode
            WHERE uo.UserId = g.UserId) AS OrderEvaluationAvgScore
    FROM usr g, r
)
-- One result set for every type: the shop columns for @Type 1, the staff columns otherwise (the other half stays NULL).
SELECT ShopId, CASE WHEN ShopId = 0 THEN '0' ELSE ShopName END AS ShopName,
    TotalLingSan + TotalLinShi + TotalMembers AS TotalCustomer, TotalLingSan, NewLingSan, TotalLinShi, NewLinShi,
    TotalMembers, NewMemberNum, NewGZHMemberNum, NewQYWXMemberNum, LostMemberNum, LostGZHMemberNum, LostQYWXMemberNum,
    OrderCount, OrderMoney,
    NULL AS UserIdAdded, NULL AS UserNameAdded, NULL AS Members, NULL AS MemberFans, NULL AS ChatMemberCount,
    NULL AS OrderEvaluationCount, NULL AS OrderEvaluationAvgScore
FROM st WHERE CAST(@Type AS INTEGER) = 1
UNION ALL
SELECT NULL, ShopName,
    NULL, NULL, NULL, NULL, NULL,
    TotalMembers, NULL, NULL, NULL, NULL, NULL, NULL,
    OrderCount, OrderMoney,
    UserId, UserName, Members, MemberFans, ChatMemberCount,
    OrderEvaluationCount, OrderEvaluationAvgScore
FROM ut WHERE CAST(@Type AS INTEGER) <> 1
ORDER BY ShopId, UserIdAdded;
