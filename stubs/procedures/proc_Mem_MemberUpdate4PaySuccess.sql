-- proc_Mem_MemberUpdate4PaySuccess, the stand-in's version: after a paid order, finds the company's member by card @CardNo (else phone @Phone, earliest first), adds the order to its money, count and points (and to its Member_InShopDetail row for @ShopId, made when missing, with the last consumer date),
-- records it in Member_ConsumeHistory and its lines (@OrderDetails, the JSON array of MemberPointRule: ProId, ProName, ProCount, ProPrice1, Brand, CategoryId, CategoryName, RootCateId, SNCode, Point)
-- in Member_ConsumeDetail, and returns the member's Id, OpenId, KFId, NickName. Lines MemberPointRule.GetOrderPoint already saved for the order (MemberId 0) are given the member instead of saved again.
-- No member: @msg, nothing written, and one row of NULLs (the caller reads the first row whenever a table comes back).
SET @MemberId = (
    SELECT m.Id FROM Member m
    WHERE m.CompanyCode = @CompanyCode AND (m.Phone = @Phone OR (COALESCE(@CardNo, '') <> '' AND m.VipCardNum = @CardNo))
    ORDER BY COALESCE(@CardNo, '') <> '' AND m.VipCardNum = @CardNo DESC, m.Id
    LIMIT 1
);
SET @msg = CASE WHEN @MemberId IS NULL THEN '会员不存在' END;
UPDATE Member
SET TotalOrderMoney = COALESCE(TotalOrderMoney, 0) + @OrderMoney,
    TotalOrderCount = COALESCE(TotalOrderCount, 0) + 1,
    Points = COALESCE(Points, 0) + @Points
WHERE Id = @MemberId;
INSERT INTO Member_InShopDetail (DateAdded, CompanyCode, MemberId, ShopId, ShopName, Points, TotalOrderCount, TotalOrderMoney)
SELECT GETDATE(), @CompanyCode, @MemberId, @ShopId, @ShopName, 0, 0, 0
WHERE @MemberId IS NOT NULL AND NOT EXISTS (SELECT 1 FROM Member_InShopDetail d WHERE d.MemberId = @MemberId AND d.ShopId = @ShopId);
UPDATE Member_InShopDetail
SET TotalOrderMoney = COALESCE(TotalOrderMoney, 0) + @OrderMoney,
    TotalOrderCount = COALESCE(TotalOrderCount, 0) + 1,
    Points = COALESCE(Points, 0) + @Points,
    LastConsumerDate = @OrderDate
WHERE MemberId = @MemberId AND ShopId = @ShopId;
INSERT INTO Member_ConsumeHistory (DateAdded, CompanyCode, Points, OrderCode, OrderDate, Source, MemberId, Details, OrderMoney, Phone, VipCardNum,
    UserIdAdded, UserNameAdded, ShopId, ShopName, Status, Discount, VoucherDiscount, VipDiscount)
SELECT GETDATE(), @CompanyCode, @Points, @OrderCode, @OrderDate, @Source, m.Id, @OrderDetails, @OrderMoney, m.Phone, COALESCE(NULLIF(@CardNo, ''), m.VipCardNum),
    @UserIdAdded, @UserNameAdded, @ShopId, @ShopName, 1, @VoucherDiscount + @VipDiscount, @VoucherDiscount, @VipDiscount
FROM Member m
WHERE m.Id = @MemberId;
UPDATE Member_ConsumeDetail
SET MemberId = @MemberId
WHERE @MemberId IS NOT NULL AND CompanyCode = @CompanyCode AND OrderCode = @OrderCode AND COALESCE(MemberId, 0) = 0;
INSERT INTO Member_ConsumeDetail (DateAdded, CompanyCode, OrderCode, Brand, CategoryId, MemberId, CategoryName, RootCateId, ProPrice, ProPoints, ProId, ProName,
    ProCount, ProPrice1, Status, SNCode)
SELECT GETDATE(), @CompanyCode, @OrderCode, json_extract(j.value, '$.Brand'), json_extract(j.value, '$.CategoryId'), @MemberId,
    json_extract(j.value, '$.CategoryName'), json_extract(j.value, '$.RootCateId'), json_extract(j.value, '$.ProPrice1'),
    COALESCE(json_extract(j.value, '$.Point'), 0), json_extract(j.value, '$.ProId'), json_extract(j.value, '$.ProName'),
    json_extract(j.value, '$.ProCount'), json_extract(j.value, '$.ProPrice1'), 2, json_extract(j.value, '$.SNCode')
FROM json_each(CASE WHEN json_valid(@OrderDetails) THEN @OrderDetails ELSE '[]' END) j
WHERE @MemberId IS NOT NULL
    AND NOT EXISTS (SELECT 1 FROM Member_ConsumeDetail d WHERE d.CompanyCode = @CompanyCode AND d.OrderCode = @OrderCode);
SELECT m.Id, m.OpenId, m.KFId, m.NickName
FROM (SELECT 1) one
LEFT JOIN Member m ON m.Id = @MemberId
