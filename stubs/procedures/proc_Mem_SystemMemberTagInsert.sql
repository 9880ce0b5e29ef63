-- proc_Mem_SystemMemberTagInsert, the stand-in's version: adds the company's built-in tags (IsSystem = 1, SystemType = the rule number of MemberTag.MemberListByCondition/FansListByCondition) it does not have yet.
WITH t(SystemType, Name) AS (
    VALUES (1, '全部会员'), (2, '全部粉丝'), (3, '未绑定手机的粉丝'), (6, '本月生日'), (7, '无消费会员'), (8, '近30天新增会员')
)
INSERT INTO Member_Tag (DateAdded, CompanyCode, Name, Color, IsAuto, AutoValue, IsShowApp, AutoCondition, IsSystem, SystemType, Weight, corp_tag_id)
SELECT GETDATE(), @CompanyCode, t.Name, '', 0, 0, 0, 0, 1, t.SystemType, t.SystemType, ''
FROM t
WHERE NOT EXISTS (SELECT 1 FROM Member_Tag g WHERE g.CompanyCode = @CompanyCode AND g.IsSystem = 1 AND g.SystemType = t.SystemType);
