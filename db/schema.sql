-- CydeDex member back office: tables and views used by src/*.cs (SQL Server).
-- Columns are the model properties (CydeDex.Model) plus the columns each DAL mapper reads.

-- 会员 (Member: MemberInfo)
CREATE TABLE dbo.Member (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    AvatarUrl NVARCHAR(500),
    RealName NVARCHAR(200),
    Gender INT,
    NickName NVARCHAR(200),
    OpenId NVARCHAR(200),
    Phone NVARCHAR(50),
    BirthDay NVARCHAR(50),
    Status INT,
    Points DECIMAL(18,2),
    ShopId INT,
    ShopName NVARCHAR(200),
    Remark NVARCHAR(500),
    Age INT,
    TotalOrderMoney DECIMAL(18,2),
    TotalOrderCount INT,
    UserIdAdded INT,
    UserNameAdded NVARCHAR(200),
    LevelId INT,
    LevelName NVARCHAR(200),
    Tags NVARCHAR(500),
    Balance DECIMAL(18,2),
    VipCardNum NVARCHAR(50),
    Source INT,
    KFId INT,
    KFName NVARCHAR(100),
    ServicePoints DECIMAL(18,2),
    corp_user_id NVARCHAR(100),
    IDCard NVARCHAR(50)
);

-- 会员等级 (MemberLevel: MemberLevelInfo)
CREATE TABLE dbo.Member_Level (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    Name NVARCHAR(200),
    Level INT,
    Remark NVARCHAR(500),
    ReachMoney DECIMAL(18,2)
);

-- 会员标签 (MemberTag: MemberTagsInfo)
CREATE TABLE dbo.Member_Tag (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    Name NVARCHAR(200),
    Color NVARCHAR(50),
    IsAuto INT,
    AutoValue DECIMAL(18,2),
    IsShowApp INT,
    AutoCondition INT,
    IsSystem INT,
    SystemType INT,
    Weight INT,
    corp_tag_id NVARCHAR(100)
);

-- 会员标签关系 (MemberUserTags: MemberUserTagsInfo)
CREATE TABLE dbo.Member_UserTags (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    MemberId INT,
    TagId INT,
    TagName NVARCHAR(200),
    TagColor NVARCHAR(200)
);

-- 会员变更历史 (MemberUpdateHistory: MemberUpdateHistoryInfo)
CREATE TABLE dbo.Member_UpdateHistory (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    UpdateContent NVARCHAR(MAX),
    MemberId INT,
    UserIdAdded INT,
    UserNameAdded NVARCHAR(200)
);

-- 会员状态变更日志 (MemberStateChangeLog: MemberStateChangeLogInfo)
CREATE TABLE dbo.Member_StateChangeLog (
    Id INT IDENTITY(1,1) PRIMARY KEY
);

-- 会员门店明细 (MemberInShopDetail: MemberInShopDetailInfo)
CREATE TABLE dbo.Member_InShopDetail (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    MemberId INT,
    ShopId INT,
    ShopName NVARCHAR(200),
    KFId INT,
    KFName NVARCHAR(100),
    UserIdAdded INT,
    UserNameAdded NVARCHAR(200),
    Points INT,
    ServicePoints INT,
    TotalOrderCount INT,
    TotalOrderMoney DECIMAL(18,2),
    LastConsumerDate DATETIME
);

-- 会员消费记录 (MemberConsumeHistory: MemberConsumeHistoryInfo)
CREATE TABLE dbo.Member_ConsumeHistory (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    Points INT,
    ServicePoints INT,
    OrderCode NVARCHAR(50),
    OrderDate DATETIME,
    Source INT,
    MemberId INT,
    Details NVARCHAR(MAX),
    OrderMoney DECIMAL(18,2),
    Phone NVARCHAR(50),
    VipCardNum NVARCHAR(50),
    UserIdAdded INT,
    UserNameAdded NVARCHAR(200),
    ShopId INT,
    ShopName NVARCHAR(200),
    Status INT,
    DepositMoney DECIMAL(18,2),
    Discount DECIMAL(18,2),
    VoucherDiscount DECIMAL(18,2),
    VipDiscount DECIMAL(18,2),
    Remark NVARCHAR(500),
    MemberStatus INT
);

-- 会员消费明细 (MemberConsumeDetail: MemberConsumeDetailInfo)
CREATE TABLE dbo.Member_ConsumeDetail (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    OrderCode NVARCHAR(50),
    Brand NVARCHAR(200),
    CategoryId INT,
    MemberId INT,
    CategoryName NVARCHAR(200),
    RootCateId INT,
    ProPrice DECIMAL(18,2),
    ProPoints INT,
    ProId INT,
    ProName NVARCHAR(200),
    ProCount INT,
    ProPrice1 DECIMAL(18,2),
    Status INT,
    SNCode NVARCHAR(100),
    ReturnCount INT,
    ReturnPoints INT
);

-- 会员订单凭证 (MemberOrderProof: MemberOrderProofInfo)
CREATE TABLE dbo.Member_OrderProof (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    OrderCode NVARCHAR(50),
    OrderDate DATETIME,
    Source INT,
    MemberId INT,
    Details NVARCHAR(MAX),
    OrderMoney DECIMAL(18,2),
    Phone NVARCHAR(50),
    VipCardNum NVARCHAR(50),
    UserIdAdded INT,
    UserNameAdded NVARCHAR(200),
    ShopId INT,
    ShopName NVARCHAR(200),
    DepositMoney DECIMAL(18,2)
);

-- 会员积分规则 (MemberPointRule: MemberPointRuleInfo)
CREATE TABLE dbo.Member_PointRule (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    PointsGive INT,
    ReachMoney DECIMAL(18,2),
    CateId INT,
    CateName NVARCHAR(200),
    Cates NVARCHAR(MAX),
    Remark NVARCHAR(500),
    PointsGiveUpperLimit INT
);

-- 会员服务积分配置 (MemberServicePointsConfig: MemberServicePointsConfigInfo)
CREATE TABLE dbo.Member_ServicePointsConfig (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    ServiceType NVARCHAR(50),
    ServicePoints INT
);

-- 会员积分兑换订单 (MemberExchangeOrder: MemberExchangeOrderInfo)
CREATE TABLE dbo.Member_ExchangeOrder (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    Points INT,
    ServicePoints INT,
    OrderCode NVARCHAR(50),
    MemberId INT,
    Details NVARCHAR(MAX),
    OrderMoney DECIMAL(18,2),
    PartnerId INT,
    UserIdAdded INT,
    UserNameAdded NVARCHAR(200),
    PayType INT,
    Supplier NVARCHAR(200),
    Remark NVARCHAR(500)
);

-- 会员权益礼包 (MemberRightsBag: MemberRightsBagInfo)
CREATE TABLE dbo.Member_RightsBag (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    Name NVARCHAR(200),
    Remark NVARCHAR(500),
    Services NVARCHAR(MAX),
    PointRules NVARCHAR(MAX),
    DiscountRules NVARCHAR(MAX),
    Vouchers NVARCHAR(MAX),
    ProId INT,
    ValidDate INT,
    Price DECIMAL(18,2),
    IsVisible INT,
    OtherServices NVARCHAR(MAX),
    GzhBuyLimit INT
);

-- 会员权益礼包二维码 (MemberRightsBagQRCode: MemberRightsBagQRCodeInfo)
CREATE TABLE dbo.Member_RightsBagQRCode (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    QRCode1496 NVARCHAR(500),
    QRCode1884 NVARCHAR(500),
    QRCode4092 NVARCHAR(500),
    QRCode540 NVARCHAR(500)
);

-- 会员已购权益礼包 (MemberUserRightsBags: MemberUserRightsBagsInfo)
CREATE TABLE dbo.Member_UserRightsBags (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    BagId INT,
    MemberId INT,
    ExpireDate DATETIME,
    Source INT,
    BagName NVARCHAR(200),
    SourceOrder NVARCHAR(50),
    BagUid NVARCHAR(50),
    ShopId INT,
    ShopName NVARCHAR(200)
);

-- 会员权益服务 (MemberUserRights: MemberUserRightsInfo)
CREATE TABLE dbo.Member_UserRights (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    BagId INT,
    MemberId INT,
    RestCount INT,
    TotalCount INT,
    ProId INT,
    ProName NVARCHAR(200),
    ExpireDate DATETIME,
    SourceOrder NVARCHAR(50),
    BagUid NVARCHAR(50)
);

-- 会员权益使用记录 (MemberRightsUseRecord: MemberRightsUseRecordInfo)
CREATE TABLE dbo.Member_RightsUseRecord (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    BagId INT,
    MemberId INT,
    ProId INT,
    ExchangeCount INT,
    Remark NVARCHAR(500),
    UserIdAdded INT,
    UserNameAdded NVARCHAR(200),
    BranchId INT,
    BranchName NVARCHAR(200),
    ExchangeOrder NVARCHAR(50),
    BagUid NVARCHAR(50)
);

-- 代金券 (MemberVouchers: MemberVouchersInfo)
CREATE TABLE dbo.Member_Vouchers (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    Name NVARCHAR(200),
    Remark NVARCHAR(500),
    BagId INT,
    BagName NVARCHAR(200),
    CateId INT,
    CateName NVARCHAR(200),
    FaceValue INT
);

-- 会员代金券 (MemberUserVouchers: MemberUserVouchersInfo); ExpireDate and BagUid are written by MemberUserRights.RightsBagBuy.
CREATE TABLE dbo.Member_UserVouchers (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    BagId INT,
    MemberId INT,
    VoucherId INT,
    VoucherNum NVARCHAR(100),
    Status INT,
    SendType INT,
    UseOrder NVARCHAR(50),
    UseDate DATETIME,
    BagName NVARCHAR(200),
    VoucherName NVARCHAR(200),
    SourceOrder NVARCHAR(50),
    ExpireDate DATETIME,
    BagUid NVARCHAR(50)
);

-- 会员IM聊天记录 (ImMsgRecord: ImMsgRecordInfo)
CREATE TABLE dbo.Member_ImMsgRecord (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    fromUserId NVARCHAR(100),
    toUserId NVARCHAR(100),
    msgUID NVARCHAR(100),
    objectName NVARCHAR(100),
    content NVARCHAR(MAX),
    channelType NVARCHAR(100),
    sensitiveType NVARCHAR(100),
    source INT,
    msgTimestamp BIGINT,
    FromId NVARCHAR(100),
    ToId NVARCHAR(100)
);

-- 接口日志 (SysLog: SysLogInfo)
CREATE TABLE dbo.Member_SysLog (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    ApiUrl NVARCHAR(500),
    IP NVARCHAR(50),
    Para NVARCHAR(MAX),
    Result NVARCHAR(MAX),
    Token NVARCHAR(500),
    Type INT
);

-- 登录用户二维码 (UserQRCode: UserQRCodeInfo)
CREATE TABLE dbo.Member_LoginUser_QRCode (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    QRCode NVARCHAR(500),
    RealName NVARCHAR(200),
    Phone NVARCHAR(50),
    UserId INT
);

-- 公司扩展配置 (CompanyExtendedConfig: CompanyExtendedConfigInfo)
CREATE TABLE dbo.CompanyExtendedConfig (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    ChangeKFWithOrder INT,
    AccessControl INT,
    FixedLevel INT
);

-- 企业文章素材 (CorpArticleMaterial: CorpArticleMaterialInfo); read through the BUSINESS connection string
CREATE TABLE dbo.corp_article_material (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    title NVARCHAR(200),
    author NVARCHAR(200),
    content NVARCHAR(MAX),
    cover_pic NVARCHAR(500),
    forward_times INT
);

-- 订单 (Order: OrderInfo)
CREATE TABLE dbo.Copartner_Order (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    OrderCode NVARCHAR(50),
    BatchId BIGINT,
    CustomerId INT,
    CustomerName NVARCHAR(200),
    PartnerId INT,
    PartnerName NVARCHAR(200),
    OrderMoney DECIMAL(18,2),
    TransFee DECIMAL(18,2),
    FinalMoney DECIMAL(18,2),
    Commission DECIMAL(18,2),
    OrderStatus INT,
    Message NVARCHAR(500),
    Receiver NVARCHAR(200),
    Phone NVARCHAR(50),
    Address NVARCHAR(500),
    PayType INT,
    OtherPayType INT,
    ExpressName NVARCHAR(200),
    ExpressNum NVARCHAR(100),
    ExpressTracks NVARCHAR(MAX),
    ExpressDate DATETIME,
    LiquidatedStatus INT,
    PrePayId NVARCHAR(100),
    IsPartnerOrder INT
);

-- 订单明细 (OrderDetail: OrderDetailInfo)
CREATE TABLE dbo.Copartner_OrderDetail (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    OrderCode NVARCHAR(50),
    SKUId INT,
    SKUName NVARCHAR(200),
    ShortDesc NVARCHAR(500),
    StandardId INT,
    StandardName NVARCHAR(200),
    StandardImage NVARCHAR(500),
    StandardPrice DECIMAL(18,2),
    StandardPrice1 DECIMAL(18,2),
    StandardCount INT,
    StandardSendCount INT,
    SubPrice DECIMAL(18,2),
    Commission DECIMAL(18,2),
    SubCommission DECIMAL(18,2),
    Category NVARCHAR(200),
    Brand NVARCHAR(200)
);

-- 套餐订单明细 (OrderDetailPackage: OrderDetailPackageInfo)
CREATE TABLE dbo.Copartner_OrderDetail_4Package (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    OrderCode NVARCHAR(50),
    SKUId INT,
    StandardId INT,
    StandardCount INT,
    ZGJProId INT,
    ZGJProName NVARCHAR(200),
    ZGJProPrice DECIMAL(18,2),
    ZGJProPrice1 DECIMAL(18,2),
    ZGJProCount INT,
    ZGJProSendCount INT
);

-- 订单支付明细 (OrderPayDetail: OrderPayDetailInfo)
CREATE TABLE dbo.Copartner_Order_PayDetail (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    OrderCode NVARCHAR(50),
    Amount INT,
    PayType INT,
    Proof NVARCHAR(200),
    PayDesc NVARCHAR(500)
);

-- 订单结算 (OrderSettlement: OrderSettlementInfo)
CREATE TABLE dbo.Copartner_Order_Settlement (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    OrderCode NVARCHAR(50),
    PartnerId INT,
    PartnerName NVARCHAR(200),
    DateOfOrder DATETIME,
    DateOfWxPay DATETIME,
    TransactionIdOfWxPay NVARCHAR(100),
    DeadLineOfSettlement DATETIME,
    AmountOfMoney4Order DECIMAL(18,2),
    AmountOfMoney4Settlement DECIMAL(18,2),
    AmountOfMoney4Commission DECIMAL(18,2)
);

-- 订单状态流转 (OrderStatusFlow: OrderStatusFlowInfo)
CREATE TABLE dbo.Copartner_Order_StatusFlow (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    OrderCode NVARCHAR(50),
    OrderStatus INT,
    FlowDesc NVARCHAR(500)
);

-- 公众号授权信息 (AuthorizeInfo: AuthorizeInfoInfo)
CREATE TABLE dbo.WX_AuthorizeInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    AppId NVARCHAR(50),
    AccessToken NVARCHAR(500),
    RefreshToken NVARCHAR(500),
    TokenExpiresIn INT,
    Alias NVARCHAR(200),
    BusinessInfo NVARCHAR(MAX),
    FuncInfo NVARCHAR(MAX),
    HeadImg NVARCHAR(500),
    MiniProgramInfo NVARCHAR(MAX),
    NickName NVARCHAR(200),
    PrincipalName NVARCHAR(200),
    QrCodeUrl NVARCHAR(500),
    ServiceTypeInfo NVARCHAR(MAX),
    Signature NVARCHAR(500),
    UserName NVARCHAR(200),
    VerifyTypeInfo NVARCHAR(MAX),
    Status INT
);

-- 授权方信息 (WxResponseAuthorizerInfoDAL, WXAuth: WxResponseAuthorizerInfo, WXAuthInfo), one table for both.
-- Type defaults to 0: WXAuth's mapper int.Parses it, and rows saved through WxResponseAuthorizerInfo never set it.
CREATE TABLE dbo.WX_ResponseAuthorizerInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    nick_name NVARCHAR(200),
    service_type_info NVARCHAR(MAX),
    verify_type_info NVARCHAR(MAX),
    user_name NVARCHAR(200),
    principal_name NVARCHAR(200),
    business_info NVARCHAR(MAX),
    alias NVARCHAR(200),
    qrcode_url NVARCHAR(500),
    authorization_appid NVARCHAR(50),
    signature NVARCHAR(500),
    miniprograminfo NVARCHAR(MAX),
    func_info NVARCHAR(MAX),
    is_codeapps INT,
    Type INT DEFAULT 0
);

-- 授权方令牌 (WxResponseAuthorizerTokenDAL: WxResponseAuthorizerToken)
CREATE TABLE dbo.WX_ResponseAuthorizerToken (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    authorizer_appid NVARCHAR(50),
    authorizer_access_token NVARCHAR(500),
    expires_in INT,
    authorizer_refresh_token NVARCHAR(500),
    IsDefault INT,
    IsStatus INT,
    is_code_apps INT
);

-- 第三方平台令牌 (WxResponseComponentTokenDAL: WxResponseComponentToken)
CREATE TABLE dbo.WX_ResponseComponentToken (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    component_access_token NVARCHAR(500),
    expires_in INT,
    AppId NVARCHAR(50)
);

-- 授权事件推送 (WxResponseAuthEventReceiveMSGDAL: WxResponseAuthEventReceiveMSG)
CREATE TABLE dbo.WX_ResponseAuthEventReceiveMSG (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    AppId NVARCHAR(50),
    CreateTime INT,
    InfoType NVARCHAR(50),
    ComponentVerifyTicket NVARCHAR(500),
    AuthorizerAppid NVARCHAR(50)
);

-- 公众号粉丝 (WxFans: WxFansInfo); Phone is not in the model but MemberTag.FansListByCondition filters on it.
CREATE TABLE dbo.WX_Fans (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    author_appid NVARCHAR(50),
    subscribe INT,
    openid NVARCHAR(100),
    nickname NVARCHAR(200),
    sex INT,
    city NVARCHAR(200),
    country NVARCHAR(200),
    province NVARCHAR(200),
    language NVARCHAR(50),
    headimgurl NVARCHAR(500),
    subscribe_time NVARCHAR(50),
    unionid NVARCHAR(100),
    remark NVARCHAR(500),
    groupid NVARCHAR(50),
    tagid_list NVARCHAR(500),
    subscribe_scene NVARCHAR(50),
    qr_scene NVARCHAR(200),
    qr_scene_str NVARCHAR(200),
    Phone NVARCHAR(50)
);

-- 粉丝卡券 (WXCards: WXCardsInfo)
CREATE TABLE dbo.WX_FansCard (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CardId NVARCHAR(100),
    UserCardCode NVARCHAR(100),
    OpenId NVARCHAR(100)
);

-- 群发消息历史 (MsgSend: MsgSendHistoryInfo)
CREATE TABLE dbo.WX_MsgSendHistory (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    Title NVARCHAR(200),
    MsgType NVARCHAR(50),
    MediaId NVARCHAR(200),
    Result NVARCHAR(MAX),
    SentCount INT,
    MsgId BIGINT,
    ErrorCount INT,
    SentContent NVARCHAR(MAX)
);

-- 群发消息 (WxSendMsgDAL: WxSendMsg)
CREATE TABLE dbo.WX_SendMsg (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    author_appid NVARCHAR(50),
    is_to_all NVARCHAR(50),
    tag_id NVARCHAR(50),
    touser NVARCHAR(MAX),
    type NVARCHAR(50),
    msg_id NVARCHAR(50),
    msg_data_id NVARCHAR(50),
    msg_content NVARCHAR(MAX),
    msg_preview_content NVARCHAR(MAX),
    msg_status INT,
    target_type NVARCHAR(50),
    errcode NVARCHAR(50),
    errmsg NVARCHAR(500),
    msg_send_status INT,
    msg_local_media_id INT
);

-- 群发结果事件 (WxSendMsgResultDAL: WxSendMsgResult)
CREATE TABLE dbo.WX_SendMsgResult (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    author_appid NVARCHAR(50),
    ToUserName NVARCHAR(200),
    FromUserName NVARCHAR(200),
    CreateTime NVARCHAR(50),
    MsgType NVARCHAR(50),
    Event NVARCHAR(50),
    MsgID NVARCHAR(50),
    Status NVARCHAR(50),
    TotalCount INT,
    FilterCount INT,
    SentCount INT,
    ErrorCount INT,
    ResultList NVARCHAR(MAX),
    ArticleIdx NVARCHAR(50),
    UserDeclareState NVARCHAR(50),
    AuditState NVARCHAR(50),
    OriginalArticleUrl NVARCHAR(500),
    OriginalArticleType NVARCHAR(50),
    CanReprint NVARCHAR(50),
    NeedReplaceContent NVARCHAR(50),
    NeedShowReprintSource NVARCHAR(50),
    CheckState NVARCHAR(50)
);

-- 用户增减数据 (WxUserVolumeInfoDAL: WxUserVolumeInfo)
CREATE TABLE dbo.WX_UserVolumeInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    author_appid NVARCHAR(50),
    ref_date DATETIME,
    user_source NVARCHAR(50),
    new_user INT,
    cancel_user INT,
    cumulate_user INT
);

-- 永久素材 (WxMaterial: WxMaterialInfo)
CREATE TABLE dbo.WX_Material (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    MediaId NVARCHAR(200),
    LocalUrl NVARCHAR(500),
    WxUrl NVARCHAR(500)
);

-- 图文素材 (WxMaterialDetailDAL: WxMaterialDetail)
CREATE TABLE dbo.WX_MaterialDetail (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    author_appid NVARCHAR(50),
    title NVARCHAR(200),
    thumb_media_id NVARCHAR(200),
    author NVARCHAR(200),
    digest NVARCHAR(500),
    show_cover_pic INT,
    content NVARCHAR(MAX),
    content_source_url NVARCHAR(500),
    media_id NVARCHAR(200),
    url NVARCHAR(500),
    thumb_url NVARCHAR(500),
    need_open_comment INT,
    only_fans_can_comment INT
);

-- 平台媒体文件 (WxMediaDAL: WxMedia)
CREATE TABLE dbo.WX_Media (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    author_appid NVARCHAR(50),
    media_type NVARCHAR(50),
    media_id NVARCHAR(200),
    url NVARCHAR(500),
    file_name NVARCHAR(200),
    width BIGINT,
    height BIGINT,
    size BIGINT,
    time_len NVARCHAR(50)
);

-- 本地媒体文件 (WxLocalMediaDAL: WxLocalMedia)
CREATE TABLE dbo.WX_LocalMedia (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    author_appid NVARCHAR(50),
    group_uuid NVARCHAR(100),
    media_uuid NVARCHAR(100),
    media_type NVARCHAR(50),
    url NVARCHAR(500),
    file_name NVARCHAR(200),
    file_local_name NVARCHAR(200),
    file_relative_path NVARCHAR(500),
    width BIGINT,
    height BIGINT,
    size BIGINT,
    time_len NVARCHAR(50),
    media_id NVARCHAR(200)
);

-- 本地媒体分组 (WxLocalMediaGroupDAL: WxLocalMediaGroup)
CREATE TABLE dbo.WX_LocalMediaGroup (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    author_appid NVARCHAR(50),
    group_name NVARCHAR(200),
    group_uuid NVARCHAR(100),
    group_type NVARCHAR(50)
);

-- 本地素材与平台media_id对应 (WxLocalMediaIDDAL: WxLocalMediaID)
CREATE TABLE dbo.WX_LocalMediaID (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    author_appid NVARCHAR(50),
    material_uuid NVARCHAR(100),
    media_id NVARCHAR(200),
    media_type NVARCHAR(50)
);

-- ZOL素材 (WxZOLMaterialDAL: WxZOLMaterial)
CREATE TABLE dbo.WX_ZOLMaterial (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    author_appid NVARCHAR(50),
    zol_doc_id NVARCHAR(100),
    material_uuid NVARCHAR(100),
    create_time DATETIME,
    update_time DATETIME
);

-- ZOL图文素材 (WxZOLMaterialDetailDAL: WxZOLMaterialDetail); the mapper also reads material_uuid.
CREATE TABLE dbo.WX_ZOLMaterialDetail (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    author_appid NVARCHAR(50),
    title NVARCHAR(200),
    author NVARCHAR(200),
    digest NVARCHAR(500),
    show_cover_pic INT,
    content NVARCHAR(MAX),
    content_source_url NVARCHAR(500),
    zol_short_title NVARCHAR(200),
    zol_firstImg NVARCHAR(500),
    article_index INT,
    material_uuid NVARCHAR(100)
);

-- ZOL素材与平台media_id对应 (WxZOLMaterialIDDAL: WxZOLMaterialID)
CREATE TABLE dbo.WX_ZOLMaterialID (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    author_appid NVARCHAR(50),
    zol_doc_id NVARCHAR(100),
    material_uuid NVARCHAR(100),
    media_id NVARCHAR(200)
);

-- 小程序代码提交 (WxCodeAppsDAL: WxCodeApps)
CREATE TABLE dbo.WX_CodeApps (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    author_appid NVARCHAR(50),
    template_id NVARCHAR(50),
    ext_json NVARCHAR(MAX),
    user_version NVARCHAR(50),
    user_desc NVARCHAR(200),
    commit_json NVARCHAR(MAX),
    auditid NVARCHAR(50),
    audit_json NVARCHAR(MAX),
    is_audit_status INT
);

-- 小程序代码提交扩展 (WxCodeAppsExtDAL: WxCodeAppsExt)
CREATE TABLE dbo.WX_CodeApps_Ext (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    author_appid NVARCHAR(50),
    template_id NVARCHAR(50),
    ext_json NVARCHAR(MAX),
    user_version NVARCHAR(50),
    user_desc NVARCHAR(200),
    commit_json NVARCHAR(MAX),
    auditid NVARCHAR(50),
    audit_json NVARCHAR(MAX),
    is_audit_status INT
);

-- 小程序审核结果事件 (WxCodeAppsResultDAL: WxCodeAppsResult)
CREATE TABLE dbo.WX_CodeAppsResult (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    author_appid NVARCHAR(50),
    ToUserName NVARCHAR(200),
    FromUserName NVARCHAR(200),
    CreateTime NVARCHAR(50),
    MsgType NVARCHAR(50),
    Event NVARCHAR(50),
    SuccTime NVARCHAR(50),
    Reason NVARCHAR(500),
    FailTime NVARCHAR(50),
    codeapps_auditid NVARCHAR(50),
    codeapps_audit_status INT
);

-- 会员权益礼包视图 (VMemberUserRightsBags): purchased packages with the member's name/phone and the package price
CREATE VIEW dbo.v_MemberUserRightsBags AS
SELECT ub.Id, ub.DateAdded, ub.CompanyCode, ub.BagId, ub.MemberId, m.RealName, m.Phone,
    ub.ExpireDate, ub.Source, ub.BagName, b.Price, ub.SourceOrder, ub.BagUid
FROM dbo.Member_UserRightsBags ub
LEFT JOIN dbo.Member m ON m.Id = ub.MemberId
LEFT JOIN dbo.Member_RightsBag b ON b.Id = ub.BagId;

-- 会员代金券视图 (VMemberUserVouchers): member vouchers with the voucher's face value
CREATE VIEW dbo.v_MemberUserVouchers AS
SELECT uv.Id, uv.DateAdded, uv.CompanyCode, uv.BagId, uv.MemberId, uv.VoucherId, uv.VoucherName,
    uv.VoucherNum, uv.Status, uv.SendType, uv.UseOrder, uv.UseDate, uv.ExpireDate, v.FaceValue
FROM dbo.Member_UserVouchers uv
LEFT JOIN dbo.Member_Vouchers v ON v.Id = uv.VoucherId;

-- 积分兑换订单视图 (vMemberExchangeOrder): exchange orders with the member's card, join date, level and shop (branch)
CREATE VIEW dbo.v_MemberExchangeOrder AS
SELECT o.Id, o.DateAdded, o.CompanyCode, o.Points, o.OrderCode, o.MemberId, o.Details, o.PartnerId,
    m.Phone, m.RealName, m.VipCardNum AS VIPCardNum, m.DateAdded AS JoinDate,
    o.UserIdAdded, o.UserNameAdded, m.LevelName, o.Remark,
    m.ShopId AS BranchId, m.ShopName AS BranchName
FROM dbo.Member_ExchangeOrder o
LEFT JOIN dbo.Member m ON m.Id = o.MemberId;

-- 支付配置 (proc_Mem_GetPaySetting): a company's WeChat Pay settings
CREATE TABLE dbo.WX_PaySetting (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    AppId NVARCHAR(50),
    AppSecret NVARCHAR(100),
    MchId NVARCHAR(50),
    [Key] NVARCHAR(100)
);

-- 卡券定义 (proc_Mem_GetCouponByMemberId, proc_Mem_GetCouponByOpenId): a company's WeChat card; amounts in hundredths,
-- Type 1/3: UseLimit = JSON array of {Id} categories, Type 2: UseLimit = one category id; CardType = WeChat card_type
CREATE TABLE dbo.WX_Card (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    CardId NVARCHAR(100),
    CardType NVARCHAR(50),
    Type INT,
    Title NVARCHAR(200),
    LeastCost INT,
    ReduceCost INT,
    UseLimit NVARCHAR(MAX),
    StartDate DATETIME,
    EndDate DATETIME
);

-- 订单评价 (the report procedures proc_Mem_Report4MemData*_V2): a rating of one order, Score 1-5 stars
CREATE TABLE dbo.Member_OrderEvaluation (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    OrderCode NVARCHAR(50),
    Score INT
);

-- 会员流失记录 (the report procedures proc_Mem_Report4MemData*_V2): a member lost on a channel at DateAdded,
-- Channel 1 公众号 (unfollowed the official account), 2 企业微信 (removed the WeCom contact)
CREATE TABLE dbo.Member_LostRecord (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    MemberId INT,
    Channel INT
);

-- 手机验证码 (proc_Mem_GetVerifyCode, Member.CheckVerifyCode): codes sent to a phone of a company
CREATE TABLE dbo.Member_VerifyCode (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DateAdded DATETIME,
    CompanyCode NVARCHAR(50),
    Phone NVARCHAR(50),
    Code NVARCHAR(20)
);
