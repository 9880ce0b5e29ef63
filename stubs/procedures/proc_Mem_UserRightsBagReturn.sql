-- proc_Mem_UserRightsBagReturn, the stand-in's version: takes back the @Count newest packages (Member_RightsBag.ProId = @ProId) the member got with order @OrderCode: deletes those Member_UserRightsBags rows, their Member_UserRights and their unused Member_UserVouchers (no UseOrder); use records and used vouchers stay as history. @msg when the order gave the member no such package.
SET @uids = (
    SELECT json_group_array(BagUid) FROM (
        SELECT ub.BagUid FROM Member_UserRightsBags ub JOIN Member_RightsBag b ON b.Id = ub.BagId
        WHERE ub.MemberId = @MemberId AND ub.SourceOrder = @OrderCode AND b.ProId = @ProId
        ORDER BY ub.Id DESC LIMIT @Count)
);
SET @msg = CASE WHEN json_array_length(@uids) > 0 THEN NULL ELSE '未找到该订单的礼包' END;
DELETE FROM Member_UserRights WHERE MemberId = @MemberId AND BagUid IN (SELECT value FROM json_each(@uids));
DELETE FROM Member_UserVouchers WHERE MemberId = @MemberId AND COALESCE(UseOrder, '') = '' AND BagUid IN (SELECT value FROM json_each(@uids));
DELETE FROM Member_UserRightsBags WHERE MemberId = @MemberId AND BagUid IN (SELECT value FROM json_each(@uids));
