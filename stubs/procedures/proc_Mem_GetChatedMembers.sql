-- proc_Mem_GetChatedMembers (stand-in's version): the members the agent @KFUser (IM user id) exchanged messages with: the member's Id (FromId/ToId on the member's side), IM user id, last message time and profile, latest first.
WITH c AS (
    SELECT CASE WHEN fromUserId = @KFUser THEN toUserId ELSE fromUserId END AS member,
        CASE WHEN fromUserId = @KFUser THEN ToId ELSE FromId END AS MemberId,
        DateAdded
    FROM dbo.Member_ImMsgRecord
    WHERE CompanyCode = @CompanyCode AND (fromUserId = @KFUser OR toUserId = @KFUser)
), g AS (
    SELECT member, MAX(MemberId) AS MemberId, MAX(DateAdded) AS DateAdded FROM c GROUP BY member
)
SELECT m.Id, g.member, g.DateAdded, m.RealName, m.NickName, m.AvatarUrl
FROM g
LEFT JOIN dbo.Member m ON m.Id = g.MemberId AND m.CompanyCode = @CompanyCode
ORDER BY g.DateAdded DESC
