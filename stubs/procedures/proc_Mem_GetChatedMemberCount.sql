-- proc_Mem_GetChatedMemberCount (stand-in's version): for each service user id in @KFUser ("3,7"; an agent's IM user id is its user id), the number of distinct IM users it exchanged messages with in the company.
SELECT k.value AS KFID,
    (SELECT COUNT(DISTINCT CASE WHEN r.fromUserId = CAST(k.value AS TEXT) THEN r.toUserId ELSE r.fromUserId END)
     FROM dbo.Member_ImMsgRecord r
     WHERE r.CompanyCode = @CompanyCode AND (r.fromUserId = CAST(k.value AS TEXT) OR r.toUserId = CAST(k.value AS TEXT))) AS MemberCount
FROM json_each('[' || @KFUser || ']') k
ORDER BY k.key
