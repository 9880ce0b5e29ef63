-- proc_Mem_MemberSearch4App_InShopDetail, the stand-in's version: as proc_Mem_MemberSearch4App under access control, where membership is kept per shop in Member_InShopDetail:
-- @Role 1 (head office) the whole company, 2 and 3 the members with a Member_InShopDetail row of shop @BranchId, shown with that shop's spending and id.
-- @Condition and @Sort are unused, the calling code does not show what their values mean; @UserId too. No table holds an enterprise-WeChat external contact id, so corp_external_user_id is NULL.
SET @TotalMemberCount = (
    SELECT COUNT(*) FROM Member m
    WHERE m.CompanyCode = @CompanyCode AND (CAST(@Role AS INTEGER) = 1 OR EXISTS (SELECT 1 FROM Member_InShopDetail s WHERE s.MemberId = m.Id AND s.ShopId = @BranchId))
);
SET @Ids = (
    SELECT json_group_array(Id) FROM (
        SELECT m.Id FROM Member m
        WHERE m.CompanyCode = @CompanyCode AND (CAST(@Role AS INTEGER) = 1 OR EXISTS (SELECT 1 FROM Member_InShopDetail s WHERE s.MemberId = m.Id AND s.ShopId = @BranchId))
            AND (COALESCE(@Keys, '') = '' OR m.Phone LIKE '%' || @Keys || '%' OR m.RealName LIKE '%' || @Keys || '%'
                OR m.NickName LIKE '%' || @Keys || '%' OR m.VipCardNum LIKE '%' || @Keys || '%')
        ORDER BY m.DateAdded DESC, m.Id DESC
    )
);
SET @TotalRows = json_array_length(@Ids);
SET @TotalPages = (@TotalRows + @PageSize - 1) / @PageSize;
SELECT m.Id, m.Phone, m.RealName, m.DateAdded, COALESCE(s.TotalOrderMoney, m.TotalOrderMoney) AS TotalOrderMoney, m.AvatarUrl,
    COALESCE(s.ShopId, m.ShopId) AS ShopId, m.corp_user_id, NULL AS corp_external_user_id
FROM json_each(@Ids) j
JOIN Member m ON m.Id = j.value
LEFT JOIN Member_InShopDetail s ON s.MemberId = m.Id AND s.ShopId = @BranchId AND CAST(@Role AS INTEGER) <> 1
ORDER BY j.key
LIMIT @PageSize OFFSET (@PageIndex - 1) * @PageSize
