/*
 * Builds every endpoint URL string the client uses, fresh on each read, by joining a host with a
 * relative path through Path.Combine. Most paths hang off the main API host from the private
 * ApiServer getter. Each read of that getter also writes the certificate name, product name and
 * file host into VConst. File-center paths use FileServer, cloud-disk paths use a per-user host
 * from VContext.User.nextCloudIp, and ticket paths use VContext.ticketSystemIp. Nothing is cached,
 * so the host values present at the moment of a read decide the URL, and the per-user and ticket
 * hosts must be filled in before those members are read.
 */
using System.IO;

namespace pelriLin
{
    /// <summary>
    /// Has only static members and no instance state, so callers read ApiUri.Member directly; an
    /// instance would expose nothing.
    /// </summary>
    public class ApiUri
    {
        /// <summary>
        /// Returns the fixed API base URL, which ends in '/'; Path.Combine can then append a
        /// relative path without adding a separator of its own. Before returning, every read
        /// overwrites VConst.Certification, VConst.ProductName and VConst.FileServer. A value
        /// placed in those fields by other code is therefore replaced the next time any API-based
        /// URL is built.
        /// </summary>
        static string ApiServer
        {
            get
            {
                // The assignments come before the return, so by the time the first API URL string
                // exists the file host is already stored for FileServer to pick up.
                VConst.Certification = "release.cer";
                VConst.ProductName = "双子星";
                // The trailing slash on this file host matters as much as on the API base, because
                // file-center paths are combined against it directly with no separator inserted.
                VConst.FileServer = "http://files.cloudservice.example:9090/";
                return "https://api.cloudservice.example/";
            }
        }
        /// <summary>
        /// The null-coalescing operator reads VConst.FileServer first. While it is still null, the
        /// API base is returned instead, and that same ApiServer call then stores the file host, so
        /// later reads return the file host. Once the field is non-null, ApiServer is not called
        /// here at all, and its side effects do not run.
        /// </summary>
        public static string FileServer => VConst.FileServer ?? ApiServer;
        public static string IPServer => ApiServer.Replace("https://", "").Replace("http://", "").Trim('/').Replace(":8087", "").Replace(":8011", "");
        /// <summary>
        /// Strips the scheme and trailing slashes as IPServer does but removes no ports. Only when
        /// the base contains one particular private-network literal is ":7000" appended; for every
        /// other base, including the current one, the bare host is returned unchanged.
        /// </summary>
        public static string WSServer => ApiServer.Contains("192.168.31.163") ? ApiServer.Replace("https://", "").Replace("http://", "").Trim('/') + ":7000" : ApiServer.Replace("https://", "").Replace("http://", "").Trim('/');
        /// <summary>
        /// The uri must be relative. If it begins with '/' or '\', Path.Combine treats it as rooted
        /// and returns it alone, which drops the host. Because the base ends in '/',
        /// ApiCombine("api/user/v1/client/login") yields the base immediately followed by
        /// api/user/v1/client/login, with exactly one slash between them and no backslash on
        /// Windows.
        /// </summary>
        public static string ApiCombine(string uri) => Path.Combine(ApiServer, uri);
        static string ApiCombine(string ip, string uri) => Path.Combine(ip, uri);

        /// <summary>
        /// The file-center endpoints resolve against FileServer rather than the API base. They only
        /// yield the file host after VConst.FileServer has been set, either by a prior ApiServer
        /// read or by other code.
        /// </summary>
        public static string FileServerUpload => ApiCombine(FileServer, "file-center/fileOperate/uploadFile");
        public static string FileServerDownload => ApiCombine(FileServer, "file-center/fileOperate/downloadFile");
        /// <summary>
        /// Joins any caller-supplied relative path onto the file host. A null uri makes
        /// Path.Combine throw ArgumentNullException, and a path with a leading slash replaces the
        /// host entirely.
        /// </summary>
        public static string GetFileServer(string uri) => ApiCombine(FileServer, uri);
        public static string FileServerPreview => ApiCombine(FileServer, "file-center/fileOperate/im/previewPicture");

        /// <summary>
        /// The query string travels inside the relative path; Path.Combine passes '?' and '='
        /// through untouched, so the final URL ends in ?os=windows.
        /// </summary>
        public static string GetUpgradeVerison =>
            ApiCombine("api/upgrade/v1/client/upgrade/version?os=windows");

        public static string DownloadUpgrade =>
            ApiCombine("api/upgrade/v1/client/upgrade/down?os=windows");

        public static string VisitReport => ApiCombine("api/user/v1/operate/user/visit");

        /// <summary>
        /// Resolves to the same URL as CPhoneUpdateName; editing one path does not change the
        /// other.
        /// </summary>
        public static string CPhoneListGet => ApiCombine("api/user/v1/client/disk/info");
        public static string CPhoneSingleGet => ApiCombine("api/user/v1/client/disk/info/userCard/single");
        public static string CPhoneCardTrial => ApiCombine("api/user/v1/user/card/trial");
        public static string CPhoneCardTrialX => ApiCombine("api/user/v1/card/trial");
        public static string CPhoneOrderList => ApiCombine("api/user/v1/order/info");
        public static string CPhoneReset => ApiCombine("api/wsi/v1/config/reset");
        public static string CPhoneReboot => ApiCombine("api/wsi/v1/config/reboot");
        /// <summary>
        /// This path starts with "zuul/" rather than "api/", so it resolves under a different
        /// top-level prefix on the same API host.
        /// </summary>
        public static string CPhoneUplaodFile => ApiCombine("zuul/api/wsi/v1/android/upload");
        public static string CPhoneShareON => ApiCombine("api/game/wsi/v1/cloudGame/share/start");
        public static string CPhoneShareOFF => ApiCombine("api/game/wsi/v1/cloudGame/share/stop");
        public static string CPhoneUplaodRecord => ApiCombine("api/wsi/v1/android/info");

        /// <summary>
        /// Identical path to CPhoneListGet.
        /// </summary>
        public static string CPhoneUpdateName => ApiCombine("api/user/v1/client/disk/info");

        public static string CPhoneRefresh => ApiCombine("api/wsi/v1/config/refresh");

        public static string CPhoneConfigCopy => ApiCombine("api/wsi/v1/config/cut");

        public static string CPhoneGetMealInfo => ApiCombine("api/user/v1/meal/info");

        public static string CPhoneGetMealInfoV3 => ApiCombine("api/user/v2/meal/info");

        /// <summary>
        /// These cloud-disk meal and capacity paths use v2 of the user service, unlike the v1 paths
        /// around them.
        /// </summary>
        public static string CDiskGetMealInfo => ApiCombine("api/user/v2/cloudDiskClient/info/findCloudDiskMealInfo");
        public static string CDiskGetMealRenewByIdInfo => ApiCombine("api/user/v2/cloudMeal/info/getCloudDiskMealRenewById");
        public static string CDiskOrderCreate => ApiCombine("api/user/v2/cloudDiskClient/info/findUserCloudDCapacityDetailsById");

        /// <summary>
        /// string.Format with only a format string and no placeholders returns the text unchanged,
        /// so this URL equals CPhoneGetMealInfoV3. Adding braces without arguments would make it
        /// throw FormatException.
        /// </summary>
        public static string CPhoneGetMealInfo1 => ApiCombine(string.Format("api/user/v2/meal/info"));
        /// <summary>
        /// CPhoneOrderCreate, CPhoneGetPayResult, CPhoneWeChatPay and CPhoneAliPay share their
        /// paths with MoneyOrderCreate, MoneyOrderResult, MoneyWechatPay and MoneyAlipayPay; each
        /// pair is kept as two separate strings.
        /// </summary>
        public static string CPhoneOrderCreate => ApiCombine("api/user/v1/order/create");
        public static string CPhoneGetPayResult => ApiCombine("api/user/v1/order/result");
        public static string CPhoneWeChatPay => ApiCombine("api/user/v1/wxpay/pc/spend");
        public static string CPhoneAliPay => ApiCombine("api/user/v1/alipay/pc/spend");
        public static string CPhoneWalletPay => ApiCombine("api/user/v1/money/spend");
        /// <summary>
        /// Uses the v2 starcoin spend path, whereas StarcoinSpend uses the v1 path.
        /// </summary>
        public static string CPhoneStarcoin => ApiCombine("api/user/v2/starcoin/spend");
            
        public static string CPhoneGetRbd => ApiCombine("api/storage/v1/cardStatus/getRbd");

        public static string CPhonePromote => ApiCombine("api/user/v1/promote");

        public static string CPhoneCusUrl => ApiCombine("api/public/v1/custom/cusUrl");

        public static string CPhoneGetAuthRecordList => ApiCombine("api/user/v1/client/phoneAuth");
        public static string CPhoneGetAuthRecordDetails => ApiCombine("api/user/v1/client/phoneAuth/details");
        /// <summary>
        /// Same URL as CPhoneGetAuthRecordDetails, and CPhoneGetAuth shares its URL with
        /// CPhoneGetAuthRecordList.
        /// </summary>
        public static string CPhoneGetAuthCancel => ApiCombine("api/user/v1/client/phoneAuth/details");
        public static string CPhoneGetAuthList => ApiCombine("api/user/v1/client/phoneAuth/bySubUser");
        public static string CPhoneGetAuth => ApiCombine("api/user/v1/client/phoneAuth");
        public static string CPhoneSetAuth => ApiCombine("api/user/v1/client/phoneAuth/setAuth");
        public static string CPhoneGetAuthLim => ApiCombine("api/user/v1/client/phoneAuth/getAuth");
        public static string CPhoneReGetAuthLim => ApiCombine("api/user/v1/client/phoneAuth/reGetAuth");
        public static string CPhoneUploadAuthState => ApiCombine("api/user/v1/detection/phoneAuth");

        public static string CPhoneGetBackUpsList => ApiCombine("api/storage/v1/starDisk/backup/list");
        public static string CPhoneRecovery => ApiCombine("api/storage/v1/starDisk/recovery");
        public static string CPhoneBackUp => ApiCombine("api/storage/v1/starDisk/backup");
        public static string CPhoneRecoveryState => ApiCombine("api/storage/v1/starDisk/recovery/status");
        public static string CPhoneHasAuthorization => ApiCombine("api/storage/v1/starDisk/hasAuthorization");

        public static string SigninStatus => ApiCombine("api/user/v1/sign/move/status");
        public static string SigninClick => ApiCombine("api/user/v1/sign/move/click");
        public static string SigninQuery => ApiCombine("api/user/v1/sign/move/query");

        public static string BannerActivityShow => ApiCombine("api/user/v1/banner/get/activity");
        /// <summary>
        /// Points to an HTML page under h5/ on the API host rather than to an api/ endpoint.
        /// </summary>
        public static string BannerJumpAddress => ApiCombine("h5/microserviceUserH5/vcloud/invite.html");
        public static string BannerGet => ApiCombine("api/user/v1/banner/get/banner");
        public static string BannerDownImage => ApiCombine("api/user/v1/banner/downImage");

        public static string ActivityAllInfo => ApiCombine("api/user/v1/evant/information/all/evant");
        public static string ActivityGetInfos => ApiCombine("api/user/v1/evant/information/get/evant");
        public static string ActivityInfoCheck => ApiCombine("api/user/v1/evant/information/evant/check");
        public static string ActivityInfoRead => ApiCombine("api/user/v1/evant/information/read/evant");
        public static string ActivityDownloadImage => ApiCombine("api/user/v1/evant/information/download");

        /// <summary>
        /// Same URL as CustomerShowImg.
        /// </summary>
        public static string CustomShowImg => ApiCombine("api/public/v1/custom/showImg");

        public static string VCodePhone => ApiCombine("api/user/v1/phone/v_code/send");
        public static string VCodeEmail => ApiCombine("api/user/v1/email/v_code/send");
        public static string VCodePhoneCheck => ApiCombine("api/user/v1/phone/v_code/check");
        public static string VCodeBangPhone => ApiCombine("api/user/v1/client/Wechat/pc/second");
        public static string VCodeEmailCheck => ApiCombine("api/user/v1/email/v_code/check");

        public static string UserArgument => ApiCombine("api/user/argument");
        public static string UserArgumentPrivacy => ApiCombine("api/user/argument/privacy");
        public static string WebHelp => ApiCombine("api/user/v1/promote/webHelp");

        public static string UserRegist => ApiCombine("api/user/v1/client/regist");
        public static string UserRegistEncryption => ApiCombine("api/user/v1/client/regist/encryption");
        public static string UserPassword => ApiCombine("api/user/v1/client/password");
        public static string UserPasswordEncryption => ApiCombine("api/user/v1/client/login/update/passwordEncryption");
        public static string UserPasswordNew => ApiCombine("api/user/v1/client/password/new");
        public static string UserPasswordBack => ApiCombine("api/user/v1/client/passwd_back");
        public static string UserPasswordThirdPartyEncryption => ApiCombine("api/user/v1/client/login/set/EncryptionPassword");
        public static string UserPasswordBackEncryption => ApiCombine("api/user/v1/client/passwd_back/new");
        public static string UserLogin => ApiCombine("api/user/v1/client/login");

        public static string UserInfo => ApiCombine("api/user/v1/client/personal_info");
        public static string UserNotify => ApiCombine("api/user/v1/client/notify");
        public static string UserHeadImg => ApiCombine("api/user/v1/client/head/img");
        public static string UserHeadImgGet => ApiCombine("api/user/v1/client/head/img/get");
        public static string UserHeadImgUpload => ApiCombine("api/user/v1/client/head/img/upload");

        public static string AnnounceCount => ApiCombine("api/public/v1/announce/count");
       

        public static string AnnounceCountpc => ApiCombine("api/public/v1/announce/count/pc");

        public static string AnnouncePublish => ApiCombine("api/public/v1/announce/publish");
        public static string AnnounceDetail => ApiCombine("api/public/v1/announce/detail");
        public static string AnnounceSoftDel => ApiCombine("api/public/v1/announce/softDel");

        public static string NoticeMessageAll => ApiCombine("api/public/v1/message/notice/all");
        public static string CustomerInfo => ApiCombine("api/public/v1/custom/info");
        public static string NoticeMessageSoftDel => ApiCombine("api/public/v1/message/notice/delete/message");
        public static string NoticeMessageAlreadyRead => ApiCombine("api/public/v1/message/notice/already/read");
        public static string NoticeMessageGetUnread => ApiCombine("api/public/v1/message/notice/get/unread");
        public static string CustomerShowImg => ApiCombine("api/public/v1/custom/showImg");

        public static string MoneyValue => ApiCombine("api/user/v1/money/value");
        public static string MoneyRecord => ApiCombine("api/user/v1/money/record");
        public static string MoneyRules => ApiCombine("api/user/v1/rules/money");
            
        /// <summary>
        /// Duplicates the CPhone order and payment paths, so both groups hit the same endpoints.
        /// </summary>
        public static string MoneyOrderCreate => ApiCombine("api/user/v1/order/create");
        public static string MoneyWechatPay => ApiCombine("api/user/v1/wxpay/pc/spend");
        public static string MoneyAlipayPay => ApiCombine("api/user/v1/alipay/pc/spend");
        public static string MoneyOrderResult => ApiCombine("api/user/v1/order/result");

        public static string StarcoinCount => ApiCombine("api/user/v1/starcoin/value");
        public static string StarcoinRecord => ApiCombine("api/user/v1/starcoin/record");
        public static string StarcoinRecord2 => ApiCombine("api/user/v1/starcoin/record/page");
        public static string StarcoinActivation => ApiCombine("api/user/v1/activation");
        public static string StarcoinBuyInfoList => ApiCombine("api/user/v1/star/info");
        public static string StarcoinSpend => ApiCombine("api/user/v1/starcoin/spend");

        public static string StarcoinBuy2InfoList => ApiCombine("api/user/v1/starcoins/info/selectStarCoinsSetMealS");
        public static string StarcoinRecord3 => ApiCombine("api/user/v1/starcoins/info/selectStarCoinsBuyDeatils");
        public static string StarcoinRecord4 => ApiCombine("api/user/v1/starcoins/info/selectStarCoinsObtainRecode");
        public static string StarcoinRecord5 => ApiCombine("api/user/v1/starcoins/info/selectStarCoinsBuyRecode");
        /// <summary>
        /// The "_1" variants append "/page" to the matching base path, e.g. StarcoinRecordGet_1 is
        /// StarcoinRecordGet's path plus "/page".
        /// </summary>
        public static string StarcoinRecord5_1 => ApiCombine("api/user/v1/starcoins/info/selectStarCoinsBuyRecode/page");
        public static string StarcoinRecordGet => ApiCombine("api/user/v1/starcoins/notice/get/coin");
        public static string StarcoinRecordGet_1 => ApiCombine("api/user/v1/starcoins/notice/get/coin/page");
        public static string StarcoinRecordUse => ApiCombine("api/user/v1/starcoins/notice/use/coin");
        public static string StarcoinRecordUse_1 => ApiCombine("api/user/v1/starcoins/notice/use/coin/page");
        public static string StarcoinRecordDelete => ApiCombine("api/user/v1/starcoins/notice/delete/coin");
        public static string StarcoinRecordBuyDelete => ApiCombine("api/user/v1/starcoins/notice/delete/starcoin/buyrecord");
        public static string ThreePartiesLogin => ApiCombine("api/user/v1/client/login/thirdParty/login");

        public static string wxLogin => ApiCombine("api/user/v1/client/Wechat/pc/first"); //微信二维码
        public static string wxLoginPage => ApiCombine("api/user/v1/client/Wechat/wxLoginPage"); //微信二维码
        public static string QQLoginPage => ApiCombine("api/user/v1/client/QQ/qqLoginPage"); //QQ小程序二维码
        public static string WxjianT => ApiCombine("api/user/v1/client/Wechat/getInfoJson"); //微信js获取是否存在
        public static string QQjianT => ApiCombine("api/user/v1/client/QQ/getInfoJson"); //QQ js获取是否存在

        /// <summary>
        /// NextCloud Server
        /// </summary>


        public static string GetCloudServerPath(string url) => ApiCombine("http://" + VContext.User.nextCloudIp + "/", url);

        public static string GetCloundList =>
            ApiCombine($"http://{VContext.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v2/files/list");//目录列表
        public static string SearchCloundFile =>
            ApiCombine($"http://{VContext.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v2/files/search");//搜索
        public static string CloundDirectory =>
            ApiCombine($"http://{VContext.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v1/files/directory");//新建目录
        /// <summary>
        /// CloundFile, DownCloundFile, UploadCloundFile and ImUploadFile all resolve to the same
        /// WebDAV files root on the per-user host.
        /// </summary>
        public static string CloundFile =>
            ApiCombine($"http://{VContext.User.nextCloudIp}/", "nextcloud/remote.php/dav/files");//文件目录访问
        public static string DeleteCloundFile =>
            ApiCombine($"http://{VContext.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v1/files/delete");//删除
        public static string ModifyCloundFile =>
            ApiCombine($"http://{VContext.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v1/files/rename");//重命名
        public static string GetDiskVolume =>
            ApiCombine($"http://{VContext.User.nextCloudIp}/", "nextcloud/ocs/v1.php/cloud/user");//获取空间大小
        public static string GetTest =>
            ApiCombine($"http://{VContext.User.nextCloudIp}/", "nextcloud/test.php");
        public static string CloundFileOCC =>
            ApiCombine($"http://{VContext.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v1/files/occ");//OCC Api
        public static string MoveCloundFile =>
            ApiCombine($"http://{VContext.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v1/files/move");//移动

        public static string DownCloundFile =>
            ApiCombine($"http://{VContext.User.nextCloudIp}/", "nextcloud/remote.php/dav/files");//下载移动

        public static string UploadCloundFile =>
            ApiCombine($"http://{VContext.User.nextCloudIp}/", "nextcloud/remote.php/dav/files");//上传文件

        /// <summary>
        /// Unlike the ocs and dav paths, this upload goes through nextcloud/index.php on the
        /// per-user host.
        /// </summary>
        public static string CloundUploadFile =>
            ApiCombine($"http://{VContext.User.nextCloudIp}/", "nextcloud/index.php/apps/rcapi/ajax/upload.php");//上传文件
        public static string DiskActivity =>
            ApiCombine($"http://{VContext.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v2/files/activity");//动态
        /// <summary>
        /// DiskLastRecord and AddDiskRecord share one URL.
        /// </summary>
        public static string DiskLastRecord =>
            ApiCombine($"http://{VContext.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v2/open/record");//最近播放
        public static string AddDiskRecord =>
            ApiCombine($"http://{VContext.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v2/open/record");//添加最近播放

        public static string StarDiskGetBuyRbdDetails =>
            ApiCombine("api/user/v1/client/starDiskRule/getBuyRbdDetails");//获取规则配置

        public static string StarDiskGetDetails =>
            ApiCombine("api/user/v1/client/starDiskRule");//获取星星盘大小

        public static string StarDiskRenewDiskRule =>
            ApiCombine("api/user/v1/client/renewDiskRule");//续费

        /// <summary>
        /// Same URL as CPhoneDiskSpaceDetails.
        /// </summary>
        public static string DiskCapacityPcBuyList =>
            ApiCombine("api/user/v2/cloudDiskClient/info/findUserCloudCapacityPcBuyList");//超级云盘空间包数据

        public static string CPhoneDiskSpaceDetails =>
            ApiCombine("api/user/v2/cloudDiskClient/info/findUserCloudCapacityPcBuyList");//超级云盘--我的空间列表
        public static string CPhoneDiskDetails =>
            ApiCombine("api/user/v2/cloudDiskClient/info/findUserCloudCapacityDetails");//超级云盘--明细

        public static string CPhoneDiskVolum =>
            ApiCombine("api/user/v2/cloudDiskClient/info/findUserCloudCapacity");//超级云盘--空间大小

        /// <summary>
        /// These three site-switch paths belong to the user service, while the list, start, suspend
        /// and delete paths below belong to the storage service.
        /// </summary>
        public static string GetSite => ApiCombine("api/user/v1/site/switch/get/area");//获取地区
        public static string GetAllSite => ApiCombine("api/user/v1/site/switch/get/allArea");//获取地区数量
        public static string CancelSwitchSite => ApiCombine("api/user/v1/site/switch/cancel/switch");//取消地区切换

        public static string GetAreaSiteList => ApiCombine("api/storage/v1/site/switch/area/list");

        public static string AreaSiteSwitchStart => ApiCombine("api/storage/v1/site/switch/start");

        public static string AreaSiteSwitchSuspend => ApiCombine("api/storage/v1/site/switch/suspend");

        public static string AreaSiteSwitchSuspenddel => ApiCombine("api/storage/v1/site/switch/delete");


        //图标刷新
        public static string Getrefresh => ApiCombine("api/wsi/v1/config/refresh");

        //图标刷新--太阳
        public static string GetreadImg => ApiCombine("api/wsi/v1/config/readImg");

        //图标刷新--断点续传
        public static string DuanDianXuchuan => ApiCombine("api/wsi/v1/android/break/upload");

        //图标刷新--断点续传--文件类型
        public static string DuanDianXuchuan2 => ApiCombine(FileServer, "file-center/fileOrigin/break/upload");

        //图标刷新--断点续传--gerSize
        public static string DuanDianXuchuanGetsize => ApiCombine("api/wsi/v1/android/get/size");

        //图标刷新--断点续传--gerSize--文件类型
        public static string DuanDianXuchuanGetsize2 => ApiCombine(FileServer, "file-center/fileOrigin/get/size");

        //所有消息
        public static string AllFriendInfo => ApiCombine("api/push/v3/msg/info");

        //delFriendRecodeById
        public static string delFriendRecodeById => ApiCombine("api/push/v3/msg/delFriendRecodeById");

        //findUserMsgById
        public static string findUserMsgById => ApiCombine("api/push/v3/msg/findUserMsgById");

        //findUserAllMsgById
        public static string findUserMsgALLById => ApiCombine("api/push/v3/msg/findUserAllMsgById");

        //好友列表
        public static string findUserMailList => ApiCombine("api/push/v3/friend/findUserMailList");

        //新朋友
        public static string findNewFriends => ApiCombine("api/push/v3/friend/findNewFriends");

        //好友详情
        public static string findFriendDetails => ApiCombine("api/push/v3/friend/findFriendDetails");

        //删除好友
        public static string delFriend => ApiCombine("api/push/v3/friend/delFriend");

        //清空聊天
        public static string delFriendRecode => ApiCombine("api/push/v3/friend/delFriendRecode");

        //查询通讯录
        public static string findPhoneFriend => ApiCombine("api/push/v3/friend/findPhoneFriend");

        //findFriendByPhone
        public static string findFriendByPhone => ApiCombine("api/push/v3/friend/findFriendByPhone");

        //addFriend
        public static string addFriend => ApiCombine("api/push/v3/friend/addFriend");

        //sendStarCoins
        public static string sendStarCoins => ApiCombine("api/push/v3/msg/sendStarCoins");

        //申请好友
        public static string applyAddFriend => ApiCombine("api/push/v3/friend/applyAddFriend");

        //同意好友
        public static string agreeFriendApply => ApiCombine("api/push/v3/friend/agreeFriendApply");

        //设为已读
        public static string delMsgByIds => ApiCombine("api/push/v3/msg/delMsgByIds");

        //刪除誌
        public static string delJlu => ApiCombine("api/wsi/v1/android/del");

        public static string findWhetherFriend => ApiCombine("api/push/v3/friend/findWhetherFriend");

        //断续上次
        public static string uploadLocal => ApiCombine("api/push/v3/file/uploadLocal"); //上传

        //断续下载
        public static string downloadLocalFile => ApiCombine("api/push/v3/file/downloadLocalFileByte");

        //断续困档
        public static string cloudFileUpload => ApiCombine("api/push/v3/file/cloudFileUpload");

        //断续下载完成
        public static string saveFileReachCloud => ApiCombine("api/push/v3/file/saveFileReachCloud");

        //oneKeyRead
        public static string oneKeyRead => ApiCombine("api/push/v3/msg/oneKeyRead");

        //消息数和新朋友数
        public static string findMsgAndNewFriendCount => ApiCombine("api/push/v3/msg/findMsgCountAndNewFriendCount");

        //按名称查找好友
        public static string selectFriendListByName => ApiCombine("api/push/v3/friend/selectFriendListByName");

        //文件列表
        public static string GetFileList =>
            ApiCombine($"http://{VContext.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v2/im/list");//文件列表

        //头像
        public static string Headphoto => ApiCombine("api/user/v1/client/head/img/im");

        //文件照片
        public static string photo => ApiCombine("api/push/v3/file/previewPicture");

        //转发分享
        public static string getImPromoteUrl => ApiCombine("api/user/v1/promote/getImPromoteUrl");

        //备注修改
        public static string updateRemark => ApiCombine("api/push/v3/friend/updateRemark");

        //获取网盘剩余空间
        public static string selectCloudDiskSpace => ApiCombine("api/push/v3/friend/selectCloudDiskSpace");

        //转发到网盘
        public static string cloudDiskFileSend => ApiCombine(FileServer, "file-center/v1/im/cloudDiskFileSend");

        //转发发送
        public static string sendFile => ApiCombine(FileServer, "file-center/v1/im/sendFile");

        //即时通讯上传
        public static string ImUploadFile => ApiCombine($"http://{VContext.User.nextCloudIp}/", "nextcloud/remote.php/dav/files");

        public static string getEffectiveCoupon =>
            ApiCombine("api/user/v3/invitation/client/getEffectiveCoupon"); //用获取有效优惠券

        public static string getInvalidCoupon =>
            ApiCombine("api/user/v3/invitation/client/getInvalidCoupon"); //获取失效的优惠券

        public static string getCoupon => ApiCombine("api/user/v1/client/coupon"); //领取优惠券
        /// <summary>
        /// Unlike the two coupon lists above, which use v3 invitation paths, this and getCoupon sit
        /// under the v1 client coupon path.
        /// </summary>
        public static string getUserCouponSort => ApiCombine("api/user/v1/client/coupon/getUserCouponSort");

        public static string ExchangeActivationCode => ApiCombine("api/user/v1/activation/exchangeActivationCode");

        //检查域名接口
        public static string checkApi => ApiCombine("api/user/v1/checkApi");

        public static string CloudPhoneAddSyncConfig => ApiCombine("api/push/v3/sync/addSyncConfig");
        /// <summary>
        /// Same path as DuanDianXuchuan on the API host; the file-center break-upload variant uses
        /// FileServer instead.
        /// </summary>
        public static string CloudPhoneUploadFile => ApiCombine("api/wsi/v1/android/break/upload");//上传文件
        public static string ApplyLogoutUser => ApiCombine("api/user/logout/applyLogoutUser");
        public static string CloudPhoneLeftSpace => ApiCombine("api/wsi/v1/android/space");

        //用户统计
        public static string OperationVisitDetailed => ApiCombine("api/user/v1/designjet/user/operationVisitDetailed");
        public static string GetUserStarNote => ApiCombine("api/push/v1/give/starNote/getUserStarNote");
        public static string SystemConfigSwitch => ApiCombine("api/public/v4/system/config/switch");
        public static string UserAddBehaviorInfo => ApiCombine("api/user/v1/designjet/user/addBehaviorInfo");

        public static string DataReporting => ApiCombine("api/public/v4/access/user/burialSiteLog");

        public static string ServiceIP => ApiCombine("api/public/v1/mappingInfo/service/ip");

        /// <summary>
        /// Same URL as FileServerUpload.
        /// </summary>
        public static string FeedBackUpImg => ApiCombine(FileServer, "file-center/fileOperate/uploadFile");
        public static string FeedBack => ApiCombine("api/public/v4/problem/feedback");
        public static string Feedbacktype => ApiCombine("api/public/v4/problem/feedback/type");
        /// <summary>
        /// Built against FileServer, so it removes uploaded feedback images from the file host
        /// rather than the API host.
        /// </summary>
        public static string FeedBackDelImg => ApiCombine(FileServer, "file-center/fileOperate/deleteFile/array/idList");

        public static string PayPageReport => ApiCombine("api/public/v4/access/user/statistics");

        public static string Agreement => ApiCombine("api/public/v4/agreement/content");

        public static string RSAPublic => ApiCombine("api/user/v1/client/getPbKey");

        public static string GetSlogan => ApiCombine("api/public/v1/custom/getSlogan");

        public static string NetworkQuality => ApiCombine("api/storage/v1/networkQuality/addNetworkQualityLog");

        /// <summary>
        /// The ticket base is VContext.ticketSystemIp followed by "/". No scheme is added, so that
        /// value must carry its own scheme to produce a usable URL. If it already ends in '/', the
        /// base ends in "//" and Path.Combine keeps both slashes. If it is null or empty, the
        /// result is just "/api/ticket/v1/category" with no host.
        /// </summary>
        public static string QuestionList => ApiCombine($"{VContext.ticketSystemIp}/", "api/ticket/v1/category");
        public static string UploadImg => ApiCombine($"{VContext.ticketSystemIp}/", "api/ticket/v1/image/upload");
        public static string CreateQuestion => ApiCombine($"{VContext.ticketSystemIp}/", "api/ticket/v1/create");
        /// <summary>
        /// The trailing "/1" is a fixed part of the path, so a different value there would need a
        /// separate property.
        /// </summary>
        public static string TicketList => ApiCombine($"{VContext.ticketSystemIp}/", "api/ticket/v1/list/1");

        public static string NoticeNum => ApiCombine($"{VContext.ticketSystemIp}/", "api/ticket/v1/notice");
        public static string DeleteQu => ApiCombine($"{VContext.ticketSystemIp}/", "api/ticket/v1/delete");
        public static string CopyQu => ApiCombine($"{VContext.ticketSystemIp}/", "api/ticket/v1/duplicate");
        public static string CloseQu => ApiCombine($"{VContext.ticketSystemIp}/", "api/ticket/v1/closure");
        public static string Increase => ApiCombine($"{VContext.ticketSystemIp}/", "api/ticket/v1/increase");
        /// <summary>
        /// Uses v2 of the ticket API, while the other ticket paths use v1.
        /// </summary>
        public static string Details => ApiCombine($"{VContext.ticketSystemIp}/", "api/ticket/v2/details");
        /// <summary>
        /// Sits on the ticket host but under api/file instead of api/ticket.
        /// </summary>
        public static string DelImg => ApiCombine($"{VContext.ticketSystemIp}/", "api/file/v1/picture");
    }
}
