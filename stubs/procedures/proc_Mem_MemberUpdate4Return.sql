-- proc_Mem_MemberUpdate4Return, the stand-in's version: applies a return of the company's order @OrderCode (its Member_ConsumeHistory row): takes @ReturnMoney and @ReturnPoints off the member's totals and its Member_InShopDetail row of the order's shop
-- (and the order off its count when @AllReturn = 1, which also marks every line returned), sets the order's Status to @ReturnStatus, and returns the member, order, shop, the order lines (Details, a JSON array)
-- and UseWechatPayCoupon = 1 when the order used vouchers (VoucherDiscount > 0), so the caller hands their rights back. @msg when the order does not exist; nothing is written then.
-- @Phone, @OrderMoney, @UserIdAdded and @UserNameAdded are unused: the order row already names its member and money, and no table records who took the return.
SET @HistoryId = (SELECT MAX(h.Id) FROM Member_ConsumeHistory h WHERE h.CompanyCode = @CompanyCode AND h.OrderCode = @OrderCode);
SET @msg = CASE WHEN @HistoryId IS NULL THEN '订单不存在' END;
UPDATE Member
SET TotalOrderMoney = COALESCE(TotalOrderMoney, 0) - @ReturnMoney,
    TotalOrderCount = COALESCE(TotalOrderCount, 0) - CASE WHEN CAST(@AllReturn AS INTEGER) = 1 THEN 1 ELSE 0 END,
    Points = COALESCE(Points, 0) - @ReturnPoints
WHERE Id = (SELECT h.MemberId FROM Member_ConsumeHistory h WHERE h.Id = @HistoryId);
UPDATE Member_InShopDetail
SET TotalOrderMoney = COALESCE(TotalOrderMoney, 0) - @ReturnMoney,
    TotalOrderCount = COALESCE(TotalOrderCount, 0) - CASE WHEN CAST(@AllReturn AS INTEGER) = 1 THEN 1 ELSE 0 END,
    Points = COALESCE(Points, 0) - @ReturnPoints
WHERE EXISTS (SELECT 1 FROM Member_ConsumeHistory h WHERE h.Id = @HistoryId AND h.MemberId = Member_InShopDetail.MemberId AND h.ShopId = Member_InShopDetail.ShopId);
UPDATE Member_ConsumeHistory SET Status = @ReturnStatus WHERE Id = @HistoryId;
UPDATE Member_ConsumeDetail
SET ReturnCount = ProCount, ReturnPoints = ProPoints, Status = @ReturnStatus
WHERE @HistoryId IS NOT NULL AND CAST(@AllReturn AS INTEGER) = 1 AND CompanyCode = @CompanyCode AND OrderCode = @OrderCode;
SELECT h.MemberId, h.OrderCode, h.ShopId,
    CASE WHEN json_valid(h.Details) AND json_type(h.Details) = 'array' THEN h.Details ELSE '[]' END AS Details,
    CASE WHEN COALESCE(h.VoucherDiscount, 0) > 0 THEN 1 ELSE 0 END AS UseWechatPayCoupon
FROM Member_ConsumeHistory h
WHERE h.Id = @HistoryId
