-- proc_Mem_MemberInfo, the stand-in's version: the profile of member @Id in six result sets: base info (with JoinDays and the usable coupons of shop @ShopId), last order, tags, rights bags, vouchers, spending per brand; @msg when the member does not exist.
-- T2-T4 (tags, rights bags, vouchers) are not read by Member.MemberInfo. A coupon counts when it is a Member_UserVouchers row with Status 1 (issued, unused) that has not expired; with @ShopId > 0 only those from a rights bag bought in that shop.
SET @msg = CASE WHEN NOT EXISTS (SELECT 1 FROM Member WHERE Id = @Id) THEN '会员不存在' END;
SELECT m.Phone, m.RealName, m.OpenId, m.NickName, m.AvatarUrl, m.Gender, m.BirthDay, m.Points, m.Balance, m.DateAdded,
    m.LevelName, m.KFId, m.KFName, m.VipCardNum, m.IDCard,
    CAST(julianday(date(GETDATE())) - julianday(date(m.DateAdded)) AS INTEGER) AS JoinDays,
    (SELECT COUNT(*) FROM Member_UserVouchers v
        WHERE v.MemberId = m.Id AND v.Status = 1 AND (v.ExpireDate IS NULL OR v.ExpireDate > GETDATE())
            AND (CAST(@ShopId AS INTEGER) <= 0 OR EXISTS (SELECT 1 FROM Member_UserRightsBags b WHERE b.BagUid = v.BagUid AND b.ShopId = @ShopId))) AS CouponsCount,
    m.Source, m.CompanyCode, m.TotalOrderMoney, COALESCE(m.TotalOrderCount, 0) AS TotalOrderCount
FROM Member m
WHERE m.Id = @Id;
SELECT h.OrderCode, h.OrderMoney, h.OrderDate, h.ShopId, h.ShopName
FROM Member_ConsumeHistory h
WHERE h.MemberId = @Id
ORDER BY h.OrderDate DESC, h.Id DESC
LIMIT 1;
SELECT t.TagId, t.TagName, t.TagColor FROM Member_UserTags t WHERE t.MemberId = @Id;
SELECT b.BagId, b.BagName, b.ExpireDate, b.ShopId, b.ShopName FROM Member_UserRightsBags b WHERE b.MemberId = @Id;
SELECT v.VoucherId, v.VoucherName, v.VoucherNum, v.Status, v.ExpireDate FROM Member_UserVouchers v WHERE v.MemberId = @Id;
SELECT d.Brand, ROUND(SUM(d.ProPrice1 * (d.ProCount - COALESCE(d.ReturnCount, 0))), 2) AS BrandTotal,
    (SELECT m.TotalOrderMoney FROM Member m WHERE m.Id = @Id) AS TotalMoney
FROM Member_ConsumeDetail d
WHERE d.MemberId = @Id AND COALESCE(d.Brand, '') <> ''
GROUP BY d.Brand
ORDER BY BrandTotal DESC
