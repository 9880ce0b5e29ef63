-- proc_Mem_GetPaySetting (stand-in's version): the company's payment settings (AppId, AppSecret, MchId, Key), its latest WX_PaySetting row.
SELECT AppId, AppSecret, MchId, [Key]
FROM dbo.WX_PaySetting
WHERE CompanyCode = @CompanyCode
ORDER BY Id DESC
LIMIT 1;
