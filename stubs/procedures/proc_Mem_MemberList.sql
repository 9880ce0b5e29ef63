-- proc_Mem_MemberList, the stand-in's version: pages the company's members matching the member-list filters (-1, 0 and '' = no filter) in the chosen order, with the totals before paging.
-- Comma lists (any one matches): @Favors = brands bought (Member_ConsumeDetail), @Levels = level ids, @Tags = tag ids (Member_UserTags), @BagIds = rights-bag ids (Member_UserRightsBags).
-- @BranchId and @ShopId = the member's shop; @SalerId = the follow-up person (KFId); @UserIdAdded = the account that added the member; join days = whole days since DateAdded;
-- @BirthMonth = month of BirthDay; @BirthdayBegin/@BirthdayEnd = month*100+day of BirthDay (e.g. 501 to 531); @SortField = a Member column (DateAdded when empty or unknown), @SortType 1 = descending, else ascending (no field: newest first).
SET @msg = CASE WHEN CAST(@PageIndex AS INTEGER) < 1 OR CAST(@PageSize AS INTEGER) < 1 THEN '分页参数错误' END;
SET @Ids = (
    SELECT json_group_array(Id) FROM (
        SELECT m.Id
        FROM Member m
        WHERE m.CompanyCode = @CompanyCode
            AND (COALESCE(@Favors, '') = '' OR EXISTS (SELECT 1 FROM Member_ConsumeDetail d WHERE d.MemberId = m.Id AND instr(',' || @Favors || ',', ',' || d.Brand || ',') > 0))
            AND (COALESCE(@Levels, '') = '' OR instr(',' || @Levels || ',', ',' || m.LevelId || ',') > 0)
            AND (CAST(@MoneyBegin AS REAL) <= 0 OR m.TotalOrderMoney >= CAST(@MoneyBegin AS REAL))
            AND (CAST(@MoneyEnd AS REAL) <= 0 OR m.TotalOrderMoney <= CAST(@MoneyEnd AS REAL))
            AND (CAST(@JoinDaysBegin AS REAL) < 0 OR julianday(date(GETDATE())) - julianday(date(m.DateAdded)) >= CAST(@JoinDaysBegin AS REAL))
            AND (CAST(@JoinDaysEnd AS REAL) < 0 OR julianday(date(GETDATE())) - julianday(date(m.DateAdded)) <= CAST(@JoinDaysEnd AS REAL))
            AND (CAST(@BranchId AS INTEGER) = 0 OR m.ShopId = @BranchId)
            AND (CAST(@SalerId AS INTEGER) = 0 OR m.KFId = @SalerId)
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
                CASE @SortField WHEN 'TotalOrderMoney' THEN m.TotalOrderMoney WHEN 'TotalOrderCount' THEN m.TotalOrderCount
                    WHEN 'Points' THEN m.Points WHEN 'Balance' THEN m.Balance WHEN 'Age' THEN m.Age WHEN 'BirthDay' THEN m.BirthDay
                    WHEN 'RealName' THEN m.RealName WHEN 'LevelId' THEN m.LevelId ELSE m.DateAdded END END DESC,
            CASE WHEN COALESCE(@SortField, '') <> '' AND CAST(@SortType AS INTEGER) <> 1 THEN
                CASE @SortField WHEN 'TotalOrderMoney' THEN m.TotalOrderMoney WHEN 'TotalOrderCount' THEN m.TotalOrderCount
                    WHEN 'Points' THEN m.Points WHEN 'Balance' THEN m.Balance WHEN 'Age' THEN m.Age WHEN 'BirthDay' THEN m.BirthDay
                    WHEN 'RealName' THEN m.RealName WHEN 'LevelId' THEN m.LevelId ELSE m.DateAdded END END ASC,
            m.Id DESC
    )
);
SET @TotalRows = json_array_length(@Ids);
SET @TotalPages = CASE WHEN CAST(@PageSize AS INTEGER) > 0 THEN (@TotalRows + @PageSize - 1) / @PageSize ELSE 0 END;
SELECT m.Id, m.DateAdded, m.CompanyCode, m.AvatarUrl, m.RealName, m.Gender, m.NickName, m.OpenId, m.Phone, m.BirthDay,
    m.Status, m.Points, m.ShopId, m.ShopName, m.Remark, m.Age, m.TotalOrderMoney, m.TotalOrderCount, m.UserIdAdded,
    m.UserNameAdded, m.LevelId, m.LevelName, m.Tags, m.Balance, m.VipCardNum, m.Source, m.KFId, m.KFName, m.IDCard
FROM json_each(@Ids) j
JOIN Member m ON m.Id = j.value
ORDER BY j.key
LIMIT @PageSize OFFSET (@PageIndex - 1) * @PageSize
