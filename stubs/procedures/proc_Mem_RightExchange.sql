-- proc_Mem_RightExchange, the stand-in's version: uses @ExchangeCount of service @ProId in the member's package @BagUid (Member_UserRights.RestCount) and records the use in Member_RightsUseRecord; @msg (and nothing written) when the service is missing, expired or has too few uses left.
-- @OrderDetails stays unused: Member_RightsUseRecord has no column for it.
SET @msg = (
    SELECT CASE WHEN r.Id IS NULL THEN '未找到该权益'
        WHEN r.ExpireDate < GETDATE() THEN '权益已过期'
        WHEN r.RestCount < @ExchangeCount THEN '剩余次数不足，剩余：' || r.RestCount
    END
    FROM (SELECT 1) LEFT JOIN Member_UserRights r
        ON r.MemberId = @MemberId AND r.BagUid = @BagUid AND r.ProId = @ProId AND r.CompanyCode = @CompanyCode
);
UPDATE Member_UserRights SET RestCount = RestCount - @ExchangeCount
WHERE MemberId = @MemberId AND BagUid = @BagUid AND ProId = @ProId AND CompanyCode = @CompanyCode AND @msg IS NULL;
INSERT INTO Member_RightsUseRecord (DateAdded, CompanyCode, BagId, MemberId, ProId, ExchangeCount, Remark, UserIdAdded, UserNameAdded, BranchId, BranchName, ExchangeOrder, BagUid)
SELECT GETDATE(), @CompanyCode, @BagId, @MemberId, @ProId, @ExchangeCount, @Remark, @UserIdAdded, @UserNameAdded, @BranchId, @BranchName, @ExchangeOrder, @BagUid
WHERE @msg IS NULL;
