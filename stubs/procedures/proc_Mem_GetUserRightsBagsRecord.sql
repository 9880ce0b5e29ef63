-- proc_Mem_GetUserRightsBagsRecord, the stand-in's version: pages the company's purchased packages (Member_UserRightsBags with the member's name/phone and the package price), newest first, filtered by shop, exact phone, package, source and the purchase day range (@ShopId/@BagId/@Source 0 and "" mean no filter).
SET @TotalRows = (
    SELECT COUNT(*)
    FROM Member_UserRightsBags ub
    LEFT JOIN Member m ON m.Id = ub.MemberId
    WHERE ub.CompanyCode = @CompanyCode
        AND (CAST(@ShopId AS INTEGER) <= 0 OR ub.ShopId = @ShopId)
        AND (@Phone = '' OR m.Phone = @Phone)
        AND (CAST(@BagId AS INTEGER) <= 0 OR ub.BagId = @BagId)
        AND (CAST(@Source AS INTEGER) <= 0 OR ub.Source = @Source)
        AND (@StartDate = '' OR date(ub.DateAdded) >= date(@StartDate))
        AND (@EndDate = '' OR date(ub.DateAdded) <= date(@EndDate))
);
SET @TotalPages = (@TotalRows + @PageSize - 1) / @PageSize;
SELECT ub.Id, ub.BagId, ub.BagName, b.Price, ub.MemberId, ub.CompanyCode, m.RealName, m.Phone,
    ub.DateAdded, ub.ExpireDate, ub.SourceOrder, ub.Source, ub.BagUid
FROM Member_UserRightsBags ub
LEFT JOIN Member m ON m.Id = ub.MemberId
LEFT JOIN Member_RightsBag b ON b.Id = ub.BagId
WHERE ub.CompanyCode = @CompanyCode
    AND (CAST(@ShopId AS INTEGER) <= 0 OR ub.ShopId = @ShopId)
    AND (@Phone = '' OR m.Phone = @Phone)
    AND (CAST(@BagId AS INTEGER) <= 0 OR ub.BagId = @BagId)
    AND (CAST(@Source AS INTEGER) <= 0 OR ub.Source = @Source)
    AND (@StartDate = '' OR date(ub.DateAdded) >= date(@StartDate))
    AND (@EndDate = '' OR date(ub.DateAdded) <= date(@EndDate))
ORDER BY ub.DateAdded DESC, ub.Id DESC
LIMIT @PageSize OFFSET (@PageIndex - 1) * @PageSize;
