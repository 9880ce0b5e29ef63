-- proc_Mem_IndexData, the stand-in's version: home-page figures of the company (shop @ShopId when > 0) for this week (from Monday), last week, today and yesterday: cashier money, new members, new fans and customer-service sessions, plus the member and fan totals.
-- Money = Member_ConsumeHistory.OrderMoney by OrderDate (and ShopId); members = Member rows with Status 1 (as the report procedures count them) by DateAdded (and ShopId);
-- fans = WX_Fans rows of the company (subscribe 1 / 0; no shop) by subscribe_time (Unix seconds); sessions = distinct members ('wx_<company>_<member id>' side of Member_ImMsgRecord) chatting in the period, by DateAdded.
SET @Today = date(GETDATE());
SET @Monday = date(GETDATE(), 'weekday 0', '-6 days');
SET @LastMonday = date(@Monday, '-7 days');
SET @Money = (
    SELECT json_object(
        'thisWeek', COALESCE(SUM(CASE WHEN date(h.OrderDate) >= @Monday THEN h.OrderMoney END), 0),
        'lastWeek', COALESCE(SUM(CASE WHEN date(h.OrderDate) >= @LastMonday AND date(h.OrderDate) < @Monday THEN h.OrderMoney END), 0),
        'today', COALESCE(SUM(CASE WHEN date(h.OrderDate) = @Today THEN h.OrderMoney END), 0),
        'lastDay', COALESCE(SUM(CASE WHEN date(h.OrderDate) = date(@Today, '-1 day') THEN h.OrderMoney END), 0))
    FROM Member_ConsumeHistory h
    WHERE h.CompanyCode = @CompanyCode AND (CAST(@ShopId AS INTEGER) <= 0 OR h.ShopId = @ShopId)
);
SET @Members = (
    SELECT json_object(
        'total', COALESCE(SUM(m.Status = 1), 0),
        'thisWeek', COALESCE(SUM(m.Status = 1 AND date(m.DateAdded) >= @Monday), 0),
        'lastWeek', COALESCE(SUM(m.Status = 1 AND date(m.DateAdded) >= @LastMonday AND date(m.DateAdded) < @Monday), 0),
        'today', COALESCE(SUM(m.Status = 1 AND date(m.DateAdded) = @Today), 0),
        'lastDay', COALESCE(SUM(m.Status = 1 AND date(m.DateAdded) = date(@Today, '-1 day')), 0))
    FROM Member m
    WHERE m.CompanyCode = @CompanyCode AND (CAST(@ShopId AS INTEGER) <= 0 OR m.ShopId = @ShopId)
);
SET @Fans = (
    SELECT json_object(
        'total', COALESCE(SUM(f.subscribe = 1), 0),
        'unsubscribed', COALESCE(SUM(f.subscribe = 0), 0),
        'thisWeek', COALESCE(SUM(f.subscribe = 1 AND f.d >= @Monday), 0),
        'lastWeek', COALESCE(SUM(f.subscribe = 1 AND f.d >= @LastMonday AND f.d < @Monday), 0),
        'today', COALESCE(SUM(f.subscribe = 1 AND f.d = @Today), 0),
        'lastDay', COALESCE(SUM(f.subscribe = 1 AND f.d = date(@Today, '-1 day')), 0))
    FROM (SELECT subscribe, date(CAST(subscribe_time AS INTEGER), 'unixepoch', 'localtime') AS d FROM WX_Fans WHERE CompanyCode = @CompanyCode) f
);
SET @Service = (
    WITH s AS (
        SELECT date(r.DateAdded) AS d,
            CASE WHEN substr(r.fromUserId, 1, length('wx_' || @CompanyCode || '_')) = 'wx_' || @CompanyCode || '_' THEN r.fromUserId ELSE r.toUserId END AS MemUser
        FROM Member_ImMsgRecord r
        WHERE r.CompanyCode = @CompanyCode
    )
    SELECT json_object(
        'thisWeek', COUNT(DISTINCT CASE WHEN s.d >= @Monday THEN s.MemUser END),
        'lastWeek', COUNT(DISTINCT CASE WHEN s.d >= @LastMonday AND s.d < @Monday THEN s.MemUser END),
        'today', COUNT(DISTINCT CASE WHEN s.d = @Today THEN s.MemUser END),
        'lastDay', COUNT(DISTINCT CASE WHEN s.d = date(@Today, '-1 day') THEN s.MemUser END))
    FROM s
    JOIN Member m ON 'wx_' || @CompanyCode || '_' || m.Id = s.MemUser
    WHERE CAST(@ShopId AS INTEGER) <= 0 OR m.ShopId = @ShopId
);
SET @TotalMemberCount = json_extract(@Members, '$.total');
SET @TotalFansCount = json_extract(@Fans, '$.total');
SET @TotalUnSubscribeFansCount = json_extract(@Fans, '$.unsubscribed');
SET @TotalMoneyOfThisWeek = json_extract(@Money, '$.thisWeek');
SET @TotalMoneyOfLastWeek = json_extract(@Money, '$.lastWeek');
SET @TotalMoneyOfToday = json_extract(@Money, '$.today');
SET @TotalMoneyOfLastDay = json_extract(@Money, '$.lastDay');
SET @MemberCountOfThisWeek = json_extract(@Members, '$.thisWeek');
SET @MemberCountOfLastWeek = json_extract(@Members, '$.lastWeek');
SET @MemberCountOfToday = json_extract(@Members, '$.today');
SET @MemberCountOfLastDay = json_extract(@Members, '$.lastDay');
SET @FansCountOfThisWeek = json_extract(@Fans, '$.thisWeek');
SET @FansCountOfLastWeek = json_extract(@Fans, '$.lastWeek');
SET @FansCountOfToday = json_extract(@Fans, '$.today');
SET @FansCountOfLastDay = json_extract(@Fans, '$.lastDay');
SET @ServiceCountOfThisWeek = json_extract(@Service, '$.thisWeek');
SET @ServiceCountOfLastWeek = json_extract(@Service, '$.lastWeek');
SET @ServiceCountOfToday = json_extract(@Service, '$.today');
SET @ServiceCountOfLastDay = json_extract(@Service, '$.lastDay')
