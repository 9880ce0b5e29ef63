-- proc_Mem_SearchCondition (stand-in's version): the company's member-search options: tags, brands bought (consumption details), levels, rights bags.
SELECT Id, Name FROM dbo.Member_Tag WHERE CompanyCode = @CompanyCode ORDER BY Id;
SELECT DISTINCT Brand FROM dbo.Member_ConsumeDetail WHERE CompanyCode = @CompanyCode AND Brand <> '' ORDER BY Brand;
SELECT Id, Name FROM dbo.Member_Level WHERE CompanyCode = @CompanyCode ORDER BY Level, Id;
SELECT Id, Name FROM dbo.Member_RightsBag WHERE CompanyCode = @CompanyCode ORDER BY Id
