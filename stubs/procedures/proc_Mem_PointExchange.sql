-- proc_Mem_PointExchange, the stand-in's version: records exchange order @OrderCode in Member_ExchangeOrder and takes @Points off the member's Points; @msg (and nothing written) when the member is not the company's or has too few points.
-- @ShopId and @ShopName stay unused: Member_ExchangeOrder has no shop column (v_MemberExchangeOrder takes the branch from the member).
SET @msg = (
    SELECT CASE WHEN m.Id IS NULL THEN '会员不存在'
        WHEN COALESCE(m.Points, 0) < CAST(@Points AS INTEGER) THEN '积分不足，当前积分：' || CAST(COALESCE(m.Points, 0) AS INTEGER)
    END
    FROM (SELECT 1) LEFT JOIN Member m ON m.Id = @MemberId AND m.CompanyCode = @CompanyCode
);
INSERT INTO Member_ExchangeOrder (DateAdded, CompanyCode, Points, OrderCode, MemberId, Details, OrderMoney, UserIdAdded, UserNameAdded, Remark)
SELECT GETDATE(), @CompanyCode, @Points, @OrderCode, @MemberId, @Details, @OrderMoney, @UserIdAdded, @UserNameAdded, @Remark
WHERE @msg IS NULL;
UPDATE Member SET Points = COALESCE(Points, 0) - @Points WHERE Id = @MemberId AND @msg IS NULL;
