-- proc_Mem_MemberSearch (stand-in's version): pages the company's members matching the message-sending filters (-1, 0 and '' = no filter), newest first, with the totals.
-- Comma lists: @Tags = tag ids, @Favors = brands bought, @Levels = level ids, @TelPhones = phones, @BagIds = rights-bag ids (any one matches).
-- @BranchId = the member's shop; @SalerId = the follow-up person (KFId); join days = whole days since DateAdded; @BirthdayBegin/@BirthdayEnd = month*100+day of BirthDay (as proc_Mem_MemberList);
-- last consumption = the latest Member_ConsumeHistory.OrderDate; subscribe date = the member's WX_Fans.subscribe_time (Unix seconds, as WeChat gives it).
-- @FansType: unused, the calling code does not show what its values mean.
SET @Ids = (
    SELECT json_group_array(Id) FROM (
        SELECT m.Id
        FROM dbo.Member m
        LEFT JOIN dbo.WX_Fans f ON f.Id = (SELECT MAX(f2.Id) FROM dbo.WX_Fans f2 WHERE f2.CompanyCode = m.CompanyCode AND f2.openid = m.OpenId)
        WHERE m.CompanyCode = @CompanyCode
            AND (@Tags = '' OR EXISTS (SELECT 1 FROM dbo.Member_UserTags ut WHERE ut.MemberId = m.Id AND instr(',' || @Tags || ',', ',' || ut.TagId || ',') > 0))
            AND (@Favors = '' OR EXISTS (SELECT 1 FROM dbo.Member_ConsumeDetail d WHERE d.MemberId = m.Id AND instr(',' || @Favors || ',', ',' || d.Brand || ',') > 0))
            AND (@Levels = '' OR instr(',' || @Levels || ',', ',' || m.LevelId || ',') > 0)
            AND (@TelPhones = '' OR instr(',' || @TelPhones || ',', ',' || m.Phone || ',') > 0)
            AND (CAST(@MoneyBegin AS REAL) <= 0 OR m.TotalOrderMoney >= CAST(@MoneyBegin AS REAL))
            AND (CAST(@MoneyEnd AS REAL) <= 0 OR m.TotalOrderMoney <= CAST(@MoneyEnd AS REAL))
            AND (CAST(@JoinDaysBegin AS INTEGER) <= 0 OR julianday(date('now', 'localtime')) - julianday(date(m.DateAdded)) >= CAST(@JoinDaysBegin AS INTEGER))
            AND (CAST(@JoinDaysEnd AS INTEGER) <= 0 OR julianday(date('now', 'localtime')) - julianday(date(m.DateAdded)) <= CAST(@JoinDaysEnd AS INTEGER))
            AND (CAST(@BranchId AS INTEGER) = 0 OR m.ShopId = @BranchId)
            AND (CAST(@SalerId AS INTEGER) = 0 OR m.KFId = @SalerId)
            AND (CAST(@BirthdayBegin AS INTEGER) = 0 OR CAST(strftime('%m%d', m.BirthDay) AS INTEGER) >= @BirthdayBegin)
            AND (CAST(@BirthdayEnd AS INTEGER) = 0 OR CAST(strftime('%m%d', m.BirthDay) AS INTEGER) <= @BirthdayEnd)
            AND (@BagIds = '' OR EXISTS (SELECT 1 FROM dbo.Member_UserRightsBags ub WHERE ub.MemberId = m.Id AND instr(',' || @BagIds || ',', ',' || ub.BagId || ',') > 0))
            AND (CAST(@Gender AS INTEGER) = -1 OR m.Gender = @Gender)
            AND (CAST(@OrderCountBegin AS INTEGER) = -1 OR m.TotalOrderCount >= @OrderCountBegin)
            AND (CAST(@OrderCountEnd AS INTEGER) = -1 OR m.TotalOrderCount <= @OrderCountEnd)
            AND (@LastConsumerDateBegin = '' OR (SELECT date(MAX(h.OrderDate)) FROM dbo.Member_ConsumeHistory h WHERE h.MemberId = m.Id) >= date(@LastConsumerDateBegin))
            AND (@LastConsumerDateEnd = '' OR (SELECT date(MAX(h.OrderDate)) FROM dbo.Member_ConsumeHistory h WHERE h.MemberId = m.Id) <= date(@LastConsumerDateEnd))
            AND (@SubscribeDateBegin = '' OR date(f.subscribe_time, 'unixepoch', 'localtime') >= date(@SubscribeDateBegin))
            AND (@SubscribeDateEnd = '' OR date(f.subscribe_time, 'unixepoch', 'localtime') <= date(@SubscribeDateEnd))
        ORDER BY m.DateAdded DESC, m.Id DESC
    )
);
SET @TotalRows = json_array_length(@Ids);
SET @TotalPages = (@TotalRows + @PageSize - 1) / @PageSize;
SELECT m.OpenId, m.Phone, m.RealName, m.NickName, m.ShopName, m.UserNameAdded
FROM json_each(@Ids) j
JOIN dbo.Member m ON m.Id = j.value
ORDER BY j.key
LIMIT @PageSize OFFSET (@PageIndex - 1) * @PageSize
