-- proc_Mem_IndexData_V2, the stand-in's version: home-page fans and members of the company (members of shop @ShopId when > 0) per channel: current ones, new today and lost today.
-- Channels, from the columns (as the report procedures read them): a member is a Member row with Status 1; GZH (official account) member = one with an OpenId, QYWX (enterprise WeChat) member = one with a corp_user_id.
-- GZH fans = the company's WX_Fans rows (subscribe 1; new = subscribe_time, Unix seconds, today; lost = subscribe 0, all of them, as no unfollow date is stored; fans have no shop).
-- QYWX fans = Member rows of any status with a corp_user_id (external contacts of that staff account; new = DateAdded today).
-- Lost today = Member_LostRecord rows dated today, Channel 1 GZH, 2 QYWX (QYWX lost fans: any such contact, lost members: those with Status 1).
SET @Today = date(GETDATE());
SET @Gzh = (
    SELECT json_object(
        'fans', COALESCE(SUM(f.subscribe = 1), 0),
        'newFans', COALESCE(SUM(f.subscribe = 1 AND date(CAST(f.subscribe_time AS INTEGER), 'unixepoch', 'localtime') = @Today), 0),
        'lostFans', COALESCE(SUM(f.subscribe = 0), 0))
    FROM WX_Fans f
    WHERE f.CompanyCode = @CompanyCode
);
SET @Members = (
    SELECT json_object(
        'gzhMembers', COALESCE(SUM(m.Status = 1 AND COALESCE(m.OpenId, '') <> ''), 0),
        'gzhNewMembers', COALESCE(SUM(m.Status = 1 AND COALESCE(m.OpenId, '') <> '' AND date(m.DateAdded) = @Today), 0),
        'gzhLostMembers', COALESCE(SUM(EXISTS (SELECT 1 FROM Member_LostRecord l WHERE l.MemberId = m.Id AND l.Channel = 1 AND date(l.DateAdded) = @Today)), 0),
        'qywxFans', COALESCE(SUM(COALESCE(m.corp_user_id, '') <> ''), 0),
        'qywxNewFans', COALESCE(SUM(COALESCE(m.corp_user_id, '') <> '' AND date(m.DateAdded) = @Today), 0),
        'qywxMembers', COALESCE(SUM(m.Status = 1 AND COALESCE(m.corp_user_id, '') <> ''), 0),
        'qywxNewMembers', COALESCE(SUM(m.Status = 1 AND COALESCE(m.corp_user_id, '') <> '' AND date(m.DateAdded) = @Today), 0),
        'qywxLost', COALESCE(SUM(EXISTS (SELECT 1 FROM Member_LostRecord l WHERE l.MemberId = m.Id AND l.Channel = 2 AND date(l.DateAdded) = @Today)), 0),
        'qywxLostMembers', COALESCE(SUM(m.Status = 1 AND EXISTS (SELECT 1 FROM Member_LostRecord l WHERE l.MemberId = m.Id AND l.Channel = 2 AND date(l.DateAdded) = @Today)), 0))
    FROM Member m
    WHERE m.CompanyCode = @CompanyCode AND (CAST(@ShopId AS INTEGER) <= 0 OR m.ShopId = @ShopId)
);
SET @QYWXFansNum = json_extract(@Members, '$.qywxFans');
SET @QYWXMemberNum = json_extract(@Members, '$.qywxMembers');
SET @QYWXNewFansNum = json_extract(@Members, '$.qywxNewFans');
SET @QYWXLostFansNum = json_extract(@Members, '$.qywxLost');
SET @QYWXNewMemberNum = json_extract(@Members, '$.qywxNewMembers');
SET @QYWXLostMemberNum = json_extract(@Members, '$.qywxLostMembers');
SET @GZHFansNum = json_extract(@Gzh, '$.fans');
SET @GZHMemberNum = json_extract(@Members, '$.gzhMembers');
SET @GZHNewFansNum = json_extract(@Gzh, '$.newFans');
SET @GZHLostFansNum = json_extract(@Gzh, '$.lostFans');
SET @GZHNewMemberNum = json_extract(@Members, '$.gzhNewMembers');
SET @GZHLostMemberNum = json_extract(@Members, '$.gzhLostMembers')
