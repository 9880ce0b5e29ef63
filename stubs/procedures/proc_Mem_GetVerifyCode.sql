-- proc_Mem_GetVerifyCode, the stand-in's version: the stored verification codes (Member_VerifyCode) equal to @Code for phone @Phone of company @CompanyCode; a row means the code is valid.
SELECT v.Id, v.Phone, v.Code, v.DateAdded
FROM Member_VerifyCode v
WHERE v.CompanyCode = @CompanyCode AND v.Phone = @Phone AND v.Code = @Code
