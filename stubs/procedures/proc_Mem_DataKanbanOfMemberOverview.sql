-- proc_Mem_DataKanbanOfMemberOverview, the stand-in's version: the dashboard's member overview of the company (members and customers of shop @ShopId when > 0), counted as the report procedures count them:
-- members = Member rows with Status 1; fans = WX_Fans rows subscribed (no shop); customers = every Member row (members and temporary customers) plus the walk-in buyers
-- (Member_ConsumeHistory rows without a member, one per phone, per order without one); lost members = members with a Member_LostRecord row; lost fans = WX_Fans rows unsubscribed.
SET @MemberCount = (SELECT COUNT(*) FROM Member m WHERE m.CompanyCode = @CompanyCode AND m.Status = 1 AND (CAST(@ShopId AS INTEGER) <= 0 OR m.ShopId = @ShopId));
SET @FansCount = (SELECT COUNT(*) FROM WX_Fans f WHERE f.CompanyCode = @CompanyCode AND f.subscribe = 1);
SET @CustomerCount = (SELECT COUNT(*) FROM Member m WHERE m.CompanyCode = @CompanyCode AND (CAST(@ShopId AS INTEGER) <= 0 OR m.ShopId = @ShopId))
    + (SELECT COUNT(DISTINCT COALESCE(NULLIF(h.Phone, ''), h.OrderCode)) FROM Member_ConsumeHistory h
        WHERE h.CompanyCode = @CompanyCode AND COALESCE(h.MemberId, 0) = 0 AND (CAST(@ShopId AS INTEGER) <= 0 OR h.ShopId = @ShopId));
SET @LostMemberCount = (
    SELECT COUNT(*) FROM Member m
    WHERE m.CompanyCode = @CompanyCode AND (CAST(@ShopId AS INTEGER) <= 0 OR m.ShopId = @ShopId)
        AND EXISTS (SELECT 1 FROM Member_LostRecord l WHERE l.MemberId = m.Id)
);
SET @LostFansCount = (SELECT COUNT(*) FROM WX_Fans f WHERE f.CompanyCode = @CompanyCode AND f.subscribe = 0)
