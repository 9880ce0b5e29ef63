-- proc_Mem_MemberList_InShopDetail, the stand-in's version: as proc_Mem_MemberList, but only members with a Member_InShopDetail row of shop @BranchId, judged and shown with that shop's points, spending, follow-up person (KFId) and shop.
-- Filters as in proc_Mem_MemberList: comma lists @Favors (brands bought), @Levels (level ids), @Tags (tag ids), @BagIds (rights-bag ids); @ShopId = the member's opening shop; @SalerId = the shop's KFId;
-- @BirthMonth = month of BirthDay; @BirthdayBegin/@BirthdayEnd = month*100+day; @SortField = a column (DateAdded when empty or unknown), @SortType 1 = descending, else ascending (no field: newest first).
SET @msg = CASE WHEN CAST(@PageIndex AS INTEGER) < 1 OR CAST(@PageSize AS INTEGER) < 1 THEN '分页参数错误' END;
SET @Ids = (
    SELECT json_group_array(Id) FROM (
        SELECT m.Id
        FROM Member m
        JOIN Member_InShopDetail s ON s.MemberId = m.Id AND s.ShopId = @BranchId
        WHERE m.CompanyCode = @CompanyCode
            AND (COALESCE(@Favors, '') = '' OR EXISTS (SELECT 1 FROM Member_ConsumeDetail d WHERE d.MemberId = m.Id AND instr(',' || @Favors || ',', ',' || d.Brand || ',') > 0))
            AND (COALESCE(@Levels, '') = '' OR instr(',' || @Levels || ',', ',' || m.LevelId || ',') > 0)
            AND (CAST(@MoneyBegin AS REAL) <= 0 OR s.TotalOrderMoney >= CAST(@MoneyBegin AS REAL))
            AND (CAST(@MoneyEnd AS REAL) <= 0 OR s.TotalOrderMoney <= CAST(@MoneyEnd AS REAL))
            AND (CAST(@JoinDaysBegin AS REAL) < 0 OR julianday(date(GETDATE())) - julianday(date(m.DateAdded)) >= CAST(@JoinDaysBegin AS REAL))
            AND (CAST(@JoinDaysEnd AS REAL) < 0 OR julianday(date(GETDATE())) - julianday(date(m.DateAdded)) <= CAST(@JoinDaysEnd AS REAL))
            AND (CAST(@SalerId AS INTEGER) = 0 OR s.KFId = @SalerId)
            AND (COALESCE(@Keys, '') = '' OR m.Phone LIKE '%' || @Keys || '%' OR m.RealName LIKE '%' || @Keys || '%'
                OR m.NickName LIKE '%' || @Keys || '%' OR m.VipCardNum LIKE '%' || @Keys || '%')
            AND (COALESCE(@VIPCardNum, '') = '' OR m.VipCardNum = @VIPCardNum)
            AND (COALESCE(@LevelId, '0') IN ('', '0') OR m.LevelId = CAST(@LevelId AS INTEGER))
            AND (COALESCE(@Tags, '') = '' OR EXISTS (SELECT 1 FROM Member_UserTags t WHERE t.MemberId = m.Id AND instr(',' || @Tags || ',', ',' || t.TagId || ',') > 0))
            AND (CAST(@ShopId AS INTEGER) = 0 OR m.ShopId = @ShopId)
            AND (CAST(@UserIdAdded AS INTEGER) = 0 OR m.UserIdAdded = @UserIdAdded)
            AND (COALESCE(@BirthMonth, '') = '' OR CAST(strftime('%m', m.BirthDay) AS INTEGER) = CAST(@BirthMonth AS INTEGER))
            AND (CAST(@BirthdayBegin AS INTEGER) = 0 OR CAST(strftime('%m%d', m.BirthDay) AS INTEGER) >= @BirthdayBegin)
            AND (CAST(@BirthdayEnd AS INTEGER) = 0 OR CAST(strftime('%m%d', m.BirthDay) AS INTEGER) <= @BirthdayEnd)
            AND (COALESCE(@BagIds, '') = '' OR EXISTS (SELECT 1 FROM Member_UserRightsBags b WHERE b.MemberId = m.Id AND instr(',' || @BagIds || ',', ',' || b.BagId || ',') > 0))
            AND (CAST(@Gender AS INTEGER) = -1 OR m.Gender = @Gender)
        ORDER BY
            CASE WHEN COALESCE(@SortField, '') = '' OR CAST(@SortType AS INTEGER) = 1 THEN
                CASE @SortField WHEN 'TotalOrderMoney' THEN s.TotalOrderMoney WHEN 'TotalOrderCount' THEN s.TotalOrderCount
                    WHEN 'Points' THEN s.Points WHEN 'Balance' THEN m.Balance WHEN 'Age' THEN m.Age WHEN 'BirthDay' THEN m.BirthDay
                    WHEN 'RealName' THEN m.RealName WHEN 'LevelId' THEN m.LevelId ELSE m.DateAdded END END DESC,
            CASE WHEN COALESCE(@SortField, '') <> '' AND CAST(@SortType AS INTEGER) <> 1 THEN
                CASE @SortField WHEN 'TotalOrderMoney' THEN s.TotalOrderMoney WHEN 'TotalOrderCount' THEN s.TotalOrderCount
                    WHEN 'Points' THEN s.Points WHEN 'Balance' THEN m.Balance WHEN 'Age' THEN m.Age WHEN 'BirthDay' THEN m.BirthDay
                    WHEN 'RealName' THEN m.RealName WHEN 'LevelId' THEN m.LevelId ELSE m.DateAdded END END ASC,
            m.Id DESC
    )
);
SET @TotalRows = json_array_length(@Ids);
SET @TotalPages = CASE WHEN CAST(@PageSize AS INTEGER) > 0 THEN (@TotalRows + @PageSize - 1) / @PageSize ELSE 0 END;
SELECT m.Id, m.DateAdded, m.CompanyCode, m.AvatarUrl, m.RealName, m.Gender, m.NickName, m.OpenId, m.Phone, m.BirthDay,
    m.Status, s.Points, s.ShopId, s.ShopName, m.Remark, m.Age, s.TotalOrderMoney, s.TotalOrderCount, m.UserIdAdded,
    m.UserNameAdded, m.LevelId, m.LevelName, m.Tags, m.Balance, m.VipCardNum, m.Source, s.KFId, s.KFName, m.IDCard
FROM json_each(@Ids) j
JOIN Member m ON m.Id = j.value
JOIN Member_InShopDetail s ON s.MemberId = m.Id AND s.ShopId = @BranchId
ORDER BY j.key
LIMIT @PageSize OFFSET (@PageIndex - 1) * @PageSize
