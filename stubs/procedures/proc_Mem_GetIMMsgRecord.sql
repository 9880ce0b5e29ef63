-- proc_Mem_GetIMMsgRecord (stand-in's version): pages the company's IM messages between @MemberUser and @KFUser (IM user ids, either direction; '' = any) added from @StartDate to @EndDate (dates, '' = open), newest first, with the totals.
SET @TotalRows = (
    SELECT COUNT(*) FROM dbo.Member_ImMsgRecord
    WHERE CompanyCode = @CompanyCode
        AND (@MemberUser = '' OR fromUserId = @MemberUser OR toUserId = @MemberUser)
        AND (@KFUser = '' OR fromUserId = @KFUser OR toUserId = @KFUser)
        AND (@StartDate = '' OR date(DateAdded) >= date(@StartDate))
        AND (@EndDate = '' OR date(DateAdded) <= date(@EndDate))
);
SET @TotalPages = (@TotalRows + @PageSize - 1) / @PageSize;
SELECT fromUserId, toUserId, objectName, content, DateAdded, msgTimestamp
FROM dbo.Member_ImMsgRecord
WHERE CompanyCode = @CompanyCode
    AND (@MemberUser = '' OR fromUserId = @MemberUser OR toUserId = @MemberUser)
    AND (@KFUser = '' OR fromUserId = @KFUser OR toUserId = @KFUser)
    AND (@StartDate = '' OR date(DateAdded) >= date(@StartDate))
    AND (@EndDate = '' OR date(DateAdded) <= date(@EndDate))
ORDER BY DateAdded DESC, Id DESC
LIMIT @PageSize OFFSET (@PageIndex - 1) * @PageSize
