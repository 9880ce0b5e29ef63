-- proc_Mem_MemberSearch4App, the stand-in's version: pages the members within the role's scope whose phone, name, nickname or card number contains @Keys ('' = all), newest first;
-- @TotalMemberCount = all members in scope, @TotalRows/@TotalPages = the matches before paging. Scope: @Role 1 (head office) the company, 2 and 3 the members of shop @BranchId (Member.ShopId).
-- @Condition and @Sort are unused, the calling code does not show what their values mean; @UserId too. No table holds an enterprise-WeChat external contact id, so corp_external_user_id is NULL.
SET @TotalMemberCount = (SELECT COUNT(*) FROM Member m WHERE m.CompanyCode = @CompanyCode AND (CAST(@Role AS INTEGER) = 1 OR m.ShopId = @BranchId));
SET @Ids = (
    SELECT json_group_array(Id) FROM (
        SELECT m.Id FROM Member m
        WHERE m.CompanyCode = @CompanyCode AND (CAST(@Role AS INTEGER) = 1 OR m.ShopId = @BranchId)
            AND (COALESCE(@Keys, '') = '' OR m.Phone LIKE '%' || @Keys || '%' OR m.RealName LIKE '%' || @Keys || '%'
                OR m.NickName LIKE '%' || @Keys || '%' OR m.VipCardNum LIKE '%' || @Keys || '%')
        ORDER BY m.DateAdded DESC, m.Id DESC
    )
);
SET @TotalRows = json_array_length(@Ids);
SET @TotalPages = (@TotalRows + @PageSize - 1) / @PageSize;
SELECT m.Id, m.Phone, m.RealName, m.DateAdded, m.TotalOrderMoney, m.AvatarUrl, m.ShopId, m.corp_user_id, NULL AS corp_external_user_id
FROM json_each(@Ids) j
JOIN Member m ON m.Id = j.value
ORDER BY j.key
LIMIT @PageSize OFFSET (@PageIndex - 1) * @PageSize
