namespace DorreTor.lang {
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;
    using System.Runtime.CompilerServices;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AppResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal AppResource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DorreTor.lang.AppResource", typeof(AppResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AboutTag {
            get {
                return ResourceManager.GetString("AboutTag", resourceCulture);
            }
        }
        
        public static string AddFocus {
            get {
                return ResourceManager.GetString("AddFocus", resourceCulture);
            }
        }
        
        public static string AddTag {
            get {
                return ResourceManager.GetString("AddTag", resourceCulture);
            }
        }
        
        public static string AllDel {
            get {
                return ResourceManager.GetString("AllDel", resourceCulture);
            }
        }
        
        public static string AllDown {
            get {
                return ResourceManager.GetString("AllDown", resourceCulture);
            }
        }
        
        public static string AllPauss {
            get {
                return ResourceManager.GetString("AllPauss", resourceCulture);
            }
        }
        
        public static string AppError {
            get {
                return ResourceManager.GetString("AppError", resourceCulture);
            }
        }
        
        public static string AppLoading {
            get {
                return ResourceManager.GetString("AppLoading", resourceCulture);
            }
        }
        
        public static string AppLove {
            get {
                return ResourceManager.GetString("AppLove", resourceCulture);
            }
        }
        
        public static string AppTitle {
            get {
                return ResourceManager.GetString("AppTitle", resourceCulture);
            }
        }
        
        public static string AppWaiting {
            get {
                return ResourceManager.GetString("AppWaiting", resourceCulture);
            }
        }
        
        public static string AppWallpaper {
            get {
                return ResourceManager.GetString("AppWallpaper", resourceCulture);
            }
        }
        
        public static string BackDown {
            get {
                return ResourceManager.GetString("BackDown", resourceCulture);
            }
        }
        
        public static string BarBack {
            get {
                return ResourceManager.GetString("BarBack", resourceCulture);
            }
        }
        
        public static string BarColors {
            get {
                return ResourceManager.GetString("BarColors", resourceCulture);
            }
        }
        
        public static string BarDownload {
            get {
                return ResourceManager.GetString("BarDownload", resourceCulture);
            }
        }
        
        public static string BarFinaish {
            get {
                return ResourceManager.GetString("BarFinaish", resourceCulture);
            }
        }
        
        public static string BarGood {
            get {
                return ResourceManager.GetString("BarGood", resourceCulture);
            }
        }
        
        public static string BarHome {
            get {
                return ResourceManager.GetString("BarHome", resourceCulture);
            }
        }
        
        public static string BarIdSearch {
            get {
                return ResourceManager.GetString("BarIdSearch", resourceCulture);
            }
        }
        
        public static string BarInfo {
            get {
                return ResourceManager.GetString("BarInfo", resourceCulture);
            }
        }
        
        public static string BarLock {
            get {
                return ResourceManager.GetString("BarLock", resourceCulture);
            }
        }
        
        public static string BarLove {
            get {
                return ResourceManager.GetString("BarLove", resourceCulture);
            }
        }
        
        public static string BarReflash {
            get {
                return ResourceManager.GetString("BarReflash", resourceCulture);
            }
        }
        
        public static string BarRetry {
            get {
                return ResourceManager.GetString("BarRetry", resourceCulture);
            }
        }
        
        public static string BarSearch {
            get {
                return ResourceManager.GetString("BarSearch", resourceCulture);
            }
        }
        
        public static string BarSend {
            get {
                return ResourceManager.GetString("BarSend", resourceCulture);
            }
        }
        
        public static string BarSubscribe {
            get {
                return ResourceManager.GetString("BarSubscribe", resourceCulture);
            }
        }
        
        public static string BarSync {
            get {
                return ResourceManager.GetString("BarSync", resourceCulture);
            }
        }
        
        public static string BarTop {
            get {
                return ResourceManager.GetString("BarTop", resourceCulture);
            }
        }
        
        public static string BarUpload {
            get {
                return ResourceManager.GetString("BarUpload", resourceCulture);
            }
        }
        
        public static string BarView {
            get {
                return ResourceManager.GetString("BarView", resourceCulture);
            }
        }
        
        public static string BestTime {
            get {
                return ResourceManager.GetString("BestTime", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CancelAll {
            get {
                return ResourceManager.GetString("CancelAll", resourceCulture);
            }
        }
        
        public static string CancelFocus {
            get {
                return ResourceManager.GetString("CancelFocus", resourceCulture);
            }
        }
        
        public static string ChangeBack {
            get {
                return ResourceManager.GetString("ChangeBack", resourceCulture);
            }
        }
        
        public static string ChangeType {
            get {
                return ResourceManager.GetString("ChangeType", resourceCulture);
            }
        }
        
        public static string ChooseType {
            get {
                return ResourceManager.GetString("ChooseType", resourceCulture);
            }
        }
        
        public static string ClearCache {
            get {
                return ResourceManager.GetString("ClearCache", resourceCulture);
            }
        }
        
        public static string ClearNow {
            get {
                return ResourceManager.GetString("ClearNow", resourceCulture);
            }
        }
        
        public static string ClearSuccess {
            get {
                return ResourceManager.GetString("ClearSuccess", resourceCulture);
            }
        }
        
        public static string CloseEveryWhere {
            get {
                return ResourceManager.GetString("CloseEveryWhere", resourceCulture);
            }
        }
        
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        public static string DataComputer {
            get {
                return ResourceManager.GetString("DataComputer", resourceCulture);
            }
        }
        
        public static string DataFirst {
            get {
                return ResourceManager.GetString("DataFirst", resourceCulture);
            }
        }
        
        public static string DelLog {
            get {
                return ResourceManager.GetString("DelLog", resourceCulture);
            }
        }
        
        public static string DetailDownloading {
            get {
                return ResourceManager.GetString("DetailDownloading", resourceCulture);
            }
        }
        
        public static string DetailDownloadPercent {
            get {
                return ResourceManager.GetString("DetailDownloadPercent", resourceCulture);
            }
        }
        
        public static string DetailExists {
            get {
                return ResourceManager.GetString("DetailExists", resourceCulture);
            }
        }
        
        public static string DetailFailed {
            get {
                return ResourceManager.GetString("DetailFailed", resourceCulture);
            }
        }
        
        public static string DetailFailText {
            get {
                return ResourceManager.GetString("DetailFailText", resourceCulture);
            }
        }
        
        public static string DetailImgNum {
            get {
                return ResourceManager.GetString("DetailImgNum", resourceCulture);
            }
        }
        
        public static string DetailInfo {
            get {
                return ResourceManager.GetString("DetailInfo", resourceCulture);
            }
        }
        
        public static string DetailOriainal {
            get {
                return ResourceManager.GetString("DetailOriainal", resourceCulture);
            }
        }
        
        public static string DetailSave {
            get {
                return ResourceManager.GetString("DetailSave", resourceCulture);
            }
        }
        
        public static string DetailSucceeded {
            get {
                return ResourceManager.GetString("DetailSucceeded", resourceCulture);
            }
        }
        
        public static string DetailSucceedText {
            get {
                return ResourceManager.GetString("DetailSucceedText", resourceCulture);
            }
        }
        
        public static string DetailTags {
            get {
                return ResourceManager.GetString("DetailTags", resourceCulture);
            }
        }
        
        public static string DetailUploadFailed {
            get {
                return ResourceManager.GetString("DetailUploadFailed", resourceCulture);
            }
        }
        
        public static string DetailUploading {
            get {
                return ResourceManager.GetString("DetailUploading", resourceCulture);
            }
        }
        
        public static string DetailUploadPercent {
            get {
                return ResourceManager.GetString("DetailUploadPercent", resourceCulture);
            }
        }
        
        public static string DetailUploadSucceeded {
            get {
                return ResourceManager.GetString("DetailUploadSucceeded", resourceCulture);
            }
        }
        
        public static string DetailUploadToSkydrive {
            get {
                return ResourceManager.GetString("DetailUploadToSkydrive", resourceCulture);
            }
        }
        
        public static string DownLever {
            get {
                return ResourceManager.GetString("DownLever", resourceCulture);
            }
        }
        
        public static string Etc3G {
            get {
                return ResourceManager.GetString("Etc3G", resourceCulture);
            }
        }
        
        public static string EtcAboutCompany {
            get {
                return ResourceManager.GetString("EtcAboutCompany", resourceCulture);
            }
        }
        
        public static string EtcAboutContent {
            get {
                return ResourceManager.GetString("EtcAboutContent", resourceCulture);
            }
        }
        
        public static string EtcAboutShare {
            get {
                return ResourceManager.GetString("EtcAboutShare", resourceCulture);
            }
        }
        
        public static string EtcAboutVersion {
            get {
                return ResourceManager.GetString("EtcAboutVersion", resourceCulture);
            }
        }
        
        public static string EtcFeedClear {
            get {
                return ResourceManager.GetString("EtcFeedClear", resourceCulture);
            }
        }
        
        public static string EtcFeedContact {
            get {
                return ResourceManager.GetString("EtcFeedContact", resourceCulture);
            }
        }
        
        public static string EtcFeedEmpty {
            get {
                return ResourceManager.GetString("EtcFeedEmpty", resourceCulture);
            }
        }
        
        public static string EtcFeedFailed {
            get {
                return ResourceManager.GetString("EtcFeedFailed", resourceCulture);
            }
        }
        
        public static string EtcFeeding {
            get {
                return ResourceManager.GetString("EtcFeeding", resourceCulture);
            }
        }
        
        public static string EtcFeedSucceed {
            get {
                return ResourceManager.GetString("EtcFeedSucceed", resourceCulture);
            }
        }
        
        public static string EtcFeedTitle {
            get {
                return ResourceManager.GetString("EtcFeedTitle", resourceCulture);
            }
        }
        
        public static string EtcFeedWords {
            get {
                return ResourceManager.GetString("EtcFeedWords", resourceCulture);
            }
        }
        
        public static string EtcInvertTime {
            get {
                return ResourceManager.GetString("EtcInvertTime", resourceCulture);
            }
        }
        
        public static string EtcKeyEmpty {
            get {
                return ResourceManager.GetString("EtcKeyEmpty", resourceCulture);
            }
        }
        
        public static string EtcLastTime {
            get {
                return ResourceManager.GetString("EtcLastTime", resourceCulture);
            }
        }
        
        public static string EtcReviews {
            get {
                return ResourceManager.GetString("EtcReviews", resourceCulture);
            }
        }
        
        public static string EtcReviewsTips {
            get {
                return ResourceManager.GetString("EtcReviewsTips", resourceCulture);
            }
        }
        
        public static string EtcSearch {
            get {
                return ResourceManager.GetString("EtcSearch", resourceCulture);
            }
        }
        
        public static string EtcSearchEmpty {
            get {
                return ResourceManager.GetString("EtcSearchEmpty", resourceCulture);
            }
        }
        
        public static string EtcSetupMetroIcon {
            get {
                return ResourceManager.GetString("EtcSetupMetroIcon", resourceCulture);
            }
        }
        
        public static string EtcSetupOff {
            get {
                return ResourceManager.GetString("EtcSetupOff", resourceCulture);
            }
        }
        
        public static string EtcSetupOn {
            get {
                return ResourceManager.GetString("EtcSetupOn", resourceCulture);
            }
        }
        
        public static string EtcSetupToast {
            get {
                return ResourceManager.GetString("EtcSetupToast", resourceCulture);
            }
        }
        
        public static string EtcShare {
            get {
                return ResourceManager.GetString("EtcShare", resourceCulture);
            }
        }
        
        public static string EtcShareText {
            get {
                return ResourceManager.GetString("EtcShareText", resourceCulture);
            }
        }
        
        public static string EverFocus {
            get {
                return ResourceManager.GetString("EverFocus", resourceCulture);
            }
        }
        
        public static string Exchange {
            get {
                return ResourceManager.GetString("Exchange", resourceCulture);
            }
        }
        
        public static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }
        
        public static string ExitTure {
            get {
                return ResourceManager.GetString("ExitTure", resourceCulture);
            }
        }
        
        public static string Fans {
            get {
                return ResourceManager.GetString("Fans", resourceCulture);
            }
        }
        
        public static string FilterDiy {
            get {
                return ResourceManager.GetString("FilterDiy", resourceCulture);
            }
        }
        
        public static string Focus {
            get {
                return ResourceManager.GetString("Focus", resourceCulture);
            }
        }
        
        public static string GoTop {
            get {
                return ResourceManager.GetString("GoTop", resourceCulture);
            }
        }
        
        public static string Guess {
            get {
                return ResourceManager.GetString("Guess", resourceCulture);
            }
        }
        
        public static string GuessTry {
            get {
                return ResourceManager.GetString("GuessTry", resourceCulture);
            }
        }
        
        public static string HasClear {
            get {
                return ResourceManager.GetString("HasClear", resourceCulture);
            }
        }
        
        public static string HasDownload {
            get {
                return ResourceManager.GetString("HasDownload", resourceCulture);
            }
        }
        
        public static string HasFocus {
            get {
                return ResourceManager.GetString("HasFocus", resourceCulture);
            }
        }
        
        public static string HasNoDownload {
            get {
                return ResourceManager.GetString("HasNoDownload", resourceCulture);
            }
        }
        
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        public static string Huarong {
            get {
                return ResourceManager.GetString("Huarong", resourceCulture);
            }
        }
        
        public static string IeView {
            get {
                return ResourceManager.GetString("IeView", resourceCulture);
            }
        }
        
        public static string InputKeywords {
            get {
                return ResourceManager.GetString("InputKeywords", resourceCulture);
            }
        }
        
        public static string IstrueClearCache {
            get {
                return ResourceManager.GetString("IstrueClearCache", resourceCulture);
            }
        }
        
        public static string JiChu {
            get {
                return ResourceManager.GetString("JiChu", resourceCulture);
            }
        }
        
        public static string JutFeedHostory {
            get {
                return ResourceManager.GetString("JutFeedHostory", resourceCulture);
            }
        }
        
        public static string JutFeedQing {
            get {
                return ResourceManager.GetString("JutFeedQing", resourceCulture);
            }
        }
        
        public static string JutIsCompute {
            get {
                return ResourceManager.GetString("JutIsCompute", resourceCulture);
            }
        }
        
        public static string JutMsgContent {
            get {
                return ResourceManager.GetString("JutMsgContent", resourceCulture);
            }
        }
        
        public static string JutNotFeedMsg {
            get {
                return ResourceManager.GetString("JutNotFeedMsg", resourceCulture);
            }
        }
        
        public static string JutRefashSuccess {
            get {
                return ResourceManager.GetString("JutRefashSuccess", resourceCulture);
            }
        }
        
        public static string JutRequestChat {
            get {
                return ResourceManager.GetString("JutRequestChat", resourceCulture);
            }
        }
        
        public static string JutRequestImg {
            get {
                return ResourceManager.GetString("JutRequestImg", resourceCulture);
            }
        }
        
        public static string KeyAll {
            get {
                return ResourceManager.GetString("KeyAll", resourceCulture);
            }
        }
        
        public static string KeyNoPic {
            get {
                return ResourceManager.GetString("KeyNoPic", resourceCulture);
            }
        }
        
        public static string KeySee {
            get {
                return ResourceManager.GetString("KeySee", resourceCulture);
            }
        }
        
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        
        public static string ListCategory {
            get {
                return ResourceManager.GetString("ListCategory", resourceCulture);
            }
        }
        
        public static string ListColors {
            get {
                return ResourceManager.GetString("ListColors", resourceCulture);
            }
        }
        
        public static string ListColorsEmpty {
            get {
                return ResourceManager.GetString("ListColorsEmpty", resourceCulture);
            }
        }
        
        public static string ListDownload {
            get {
                return ResourceManager.GetString("ListDownload", resourceCulture);
            }
        }
        
        public static string ListLove {
            get {
                return ResourceManager.GetString("ListLove", resourceCulture);
            }
        }
        
        public static string ListNewest {
            get {
                return ResourceManager.GetString("ListNewest", resourceCulture);
            }
        }
        
        public static string ListPuzzle {
            get {
                return ResourceManager.GetString("ListPuzzle", resourceCulture);
            }
        }
        
        public static string ListShare {
            get {
                return ResourceManager.GetString("ListShare", resourceCulture);
            }
        }
        
        public static string ListTops {
            get {
                return ResourceManager.GetString("ListTops", resourceCulture);
            }
        }
        
        public static string LoadingNextPage {
            get {
                return ResourceManager.GetString("LoadingNextPage", resourceCulture);
            }
        }
        
        public static string LocalSet {
            get {
                return ResourceManager.GetString("LocalSet", resourceCulture);
            }
        }
        
        public static string LockSuccess {
            get {
                return ResourceManager.GetString("LockSuccess", resourceCulture);
            }
        }
        
        public static string LoginUser {
            get {
                return ResourceManager.GetString("LoginUser", resourceCulture);
            }
        }
        
        public static string LookLog {
            get {
                return ResourceManager.GetString("LookLog", resourceCulture);
            }
        }
        
        public static string LoveCancel {
            get {
                return ResourceManager.GetString("LoveCancel", resourceCulture);
            }
        }
        
        public static string LoveSuccess {
            get {
                return ResourceManager.GetString("LoveSuccess", resourceCulture);
            }
        }
        
        public static string Magic {
            get {
                return ResourceManager.GetString("Magic", resourceCulture);
            }
        }
        
        public static string MainBrowse {
            get {
                return ResourceManager.GetString("MainBrowse", resourceCulture);
            }
        }
        
        public static string MainCategory {
            get {
                return ResourceManager.GetString("MainCategory", resourceCulture);
            }
        }
        
        public static string MainEtc {
            get {
                return ResourceManager.GetString("MainEtc", resourceCulture);
            }
        }
        
        public static string MainEtcAbout {
            get {
                return ResourceManager.GetString("MainEtcAbout", resourceCulture);
            }
        }
        
        public static string MainEtcApps {
            get {
                return ResourceManager.GetString("MainEtcApps", resourceCulture);
            }
        }
        
        public static string MainEtcHelper {
            get {
                return ResourceManager.GetString("MainEtcHelper", resourceCulture);
            }
        }
        
        public static string MainEtcLogin {
            get {
                return ResourceManager.GetString("MainEtcLogin", resourceCulture);
            }
        }
        
        public static string MainEtcLove {
            get {
                return ResourceManager.GetString("MainEtcLove", resourceCulture);
            }
        }
        
        public static string MainEtcLucky {
            get {
                return ResourceManager.GetString("MainEtcLucky", resourceCulture);
            }
        }
        
        public static string MainEtcRegist {
            get {
                return ResourceManager.GetString("MainEtcRegist", resourceCulture);
            }
        }
        
        public static string MainEtcRequestImg {
            get {
                return ResourceManager.GetString("MainEtcRequestImg", resourceCulture);
            }
        }
        
        public static string MainEtcReviews {
            get {
                return ResourceManager.GetString("MainEtcReviews", resourceCulture);
            }
        }
        
        public static string MainEtcSettings {
            get {
                return ResourceManager.GetString("MainEtcSettings", resourceCulture);
            }
        }
        
        public static string MainEtcTags {
            get {
                return ResourceManager.GetString("MainEtcTags", resourceCulture);
            }
        }
        
        public static string MainEtcTops {
            get {
                return ResourceManager.GetString("MainEtcTops", resourceCulture);
            }
        }
        
        public static string MainEveryDay {
            get {
                return ResourceManager.GetString("MainEveryDay", resourceCulture);
            }
        }
        
        public static string MainEveryDayUnit {
            get {
                return ResourceManager.GetString("MainEveryDayUnit", resourceCulture);
            }
        }
        
        public static string MainExit {
            get {
                return ResourceManager.GetString("MainExit", resourceCulture);
            }
        }
        
        public static string MainFeedback {
            get {
                return ResourceManager.GetString("MainFeedback", resourceCulture);
            }
        }
        
        public static string MainRecommend {
            get {
                return ResourceManager.GetString("MainRecommend", resourceCulture);
            }
        }
        
        public static string MainSpecial {
            get {
                return ResourceManager.GetString("MainSpecial", resourceCulture);
            }
        }
        
        public static string MainTryLucky {
            get {
                return ResourceManager.GetString("MainTryLucky", resourceCulture);
            }
        }
        
        public static string MDown {
            get {
                return ResourceManager.GetString("MDown", resourceCulture);
            }
        }
        
        public static string MemDown {
            get {
                return ResourceManager.GetString("MemDown", resourceCulture);
            }
        }
        
        public static string MemoryType {
            get {
                return ResourceManager.GetString("MemoryType", resourceCulture);
            }
        }
        
        public static string MemTip {
            get {
                return ResourceManager.GetString("MemTip", resourceCulture);
            }
        }
        
        public static string MenuShare {
            get {
                return ResourceManager.GetString("MenuShare", resourceCulture);
            }
        }
        
        public static string Minute {
            get {
                return ResourceManager.GetString("Minute", resourceCulture);
            }
        }
        
        public static string MLove {
            get {
                return ResourceManager.GetString("MLove", resourceCulture);
            }
        }
        
        public static string MPuzzle {
            get {
                return ResourceManager.GetString("MPuzzle", resourceCulture);
            }
        }
        
        public static string MsgCenter {
            get {
                return ResourceManager.GetString("MsgCenter", resourceCulture);
            }
        }
        
        public static string MShare {
            get {
                return ResourceManager.GetString("MShare", resourceCulture);
            }
        }
        
        public static string MVip {
            get {
                return ResourceManager.GetString("MVip", resourceCulture);
            }
        }
        
        public static string MyFocus {
            get {
                return ResourceManager.GetString("MyFocus", resourceCulture);
            }
        }
        
        public static string MyPrivacy {
            get {
                return ResourceManager.GetString("MyPrivacy", resourceCulture);
            }
        }
        
        public static string MyTag {
            get {
                return ResourceManager.GetString("MyTag", resourceCulture);
            }
        }
        
        public static string MyVip {
            get {
                return ResourceManager.GetString("MyVip", resourceCulture);
            }
        }
        
        public static string NewVesion {
            get {
                return ResourceManager.GetString("NewVesion", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string NoDownPic {
            get {
                return ResourceManager.GetString("NoDownPic", resourceCulture);
            }
        }
        
        public static string NoHeartPic {
            get {
                return ResourceManager.GetString("NoHeartPic", resourceCulture);
            }
        }
        
        public static string NoMsg {
            get {
                return ResourceManager.GetString("NoMsg", resourceCulture);
            }
        }
        
        public static string NoPicture {
            get {
                return ResourceManager.GetString("NoPicture", resourceCulture);
            }
        }
        
        public static string NoPuzzlePic {
            get {
                return ResourceManager.GetString("NoPuzzlePic", resourceCulture);
            }
        }
        
        public static string NoSharePic {
            get {
                return ResourceManager.GetString("NoSharePic", resourceCulture);
            }
        }
        
        public static string NoTagFocus {
            get {
                return ResourceManager.GetString("NoTagFocus", resourceCulture);
            }
        }
        
        public static string NoUserFocus {
            get {
                return ResourceManager.GetString("NoUserFocus", resourceCulture);
            }
        }
        
        public static string NoVip {
            get {
                return ResourceManager.GetString("NoVip", resourceCulture);
            }
        }
        
        public static string NoVipTips {
            get {
                return ResourceManager.GetString("NoVipTips", resourceCulture);
            }
        }
        
        public static string OauthClick {
            get {
                return ResourceManager.GetString("OauthClick", resourceCulture);
            }
        }
        
        public static string OauthExit {
            get {
                return ResourceManager.GetString("OauthExit", resourceCulture);
            }
        }
        
        public static string OauthHelp {
            get {
                return ResourceManager.GetString("OauthHelp", resourceCulture);
            }
        }
        
        public static string OauthLogin {
            get {
                return ResourceManager.GetString("OauthLogin", resourceCulture);
            }
        }
        
        public static string OauthLoveHelp {
            get {
                return ResourceManager.GetString("OauthLoveHelp", resourceCulture);
            }
        }
        
        public static string OauthRegister {
            get {
                return ResourceManager.GetString("OauthRegister", resourceCulture);
            }
        }
        
        public static string OauthSet {
            get {
                return ResourceManager.GetString("OauthSet", resourceCulture);
            }
        }
        
        public static string OauthShare {
            get {
                return ResourceManager.GetString("OauthShare", resourceCulture);
            }
        }
        
        public static string PersonPassed {
            get {
                return ResourceManager.GetString("PersonPassed", resourceCulture);
            }
        }
        
        public static string PicDical {
            get {
                return ResourceManager.GetString("PicDical", resourceCulture);
            }
        }
        
        public static string PicId {
            get {
                return ResourceManager.GetString("PicId", resourceCulture);
            }
        }
        
        public static string PicNumber {
            get {
                return ResourceManager.GetString("PicNumber", resourceCulture);
            }
        }
        
        public static string PleaseLogin {
            get {
                return ResourceManager.GetString("PleaseLogin", resourceCulture);
            }
        }
        
        public static string Progress {
            get {
                return ResourceManager.GetString("Progress", resourceCulture);
            }
        }
        
        public static string Puzzle {
            get {
                return ResourceManager.GetString("Puzzle", resourceCulture);
            }
        }
        
        public static string PuzzleDetial {
            get {
                return ResourceManager.GetString("PuzzleDetial", resourceCulture);
            }
        }
        
        public static string PuzzleGame {
            get {
                return ResourceManager.GetString("PuzzleGame", resourceCulture);
            }
        }
        
        public static string QieLanguage {
            get {
                return ResourceManager.GetString("QieLanguage", resourceCulture);
            }
        }
        
        public static string Rank {
            get {
                return ResourceManager.GetString("Rank", resourceCulture);
            }
        }
        
        public static string RequestFirst {
            get {
                return ResourceManager.GetString("RequestFirst", resourceCulture);
            }
        }
        
        public static string RequestIndex {
            get {
                return ResourceManager.GetString("RequestIndex", resourceCulture);
            }
        }
        
        public static string RequestMData {
            get {
                return ResourceManager.GetString("RequestMData", resourceCulture);
            }
        }
        
        public static string Retry {
            get {
                return ResourceManager.GetString("Retry", resourceCulture);
            }
        }
        
        public static string RetryBegin {
            get {
                return ResourceManager.GetString("RetryBegin", resourceCulture);
            }
        }
        
        public static string ReviewContent {
            get {
                return ResourceManager.GetString("ReviewContent", resourceCulture);
            }
        }
        
        public static string ReviewMarket {
            get {
                return ResourceManager.GetString("ReviewMarket", resourceCulture);
            }
        }
        
        public static string ReviewNext {
            get {
                return ResourceManager.GetString("ReviewNext", resourceCulture);
            }
        }
        
        public static string ReviewNone {
            get {
                return ResourceManager.GetString("ReviewNone", resourceCulture);
            }
        }
        
        public static string ReviewTitle {
            get {
                return ResourceManager.GetString("ReviewTitle", resourceCulture);
            }
        }
        
        public static string RightStep {
            get {
                return ResourceManager.GetString("RightStep", resourceCulture);
            }
        }
        
        public static string RoundSilder {
            get {
                return ResourceManager.GetString("RoundSilder", resourceCulture);
            }
        }
        
        public static string SchClosed {
            get {
                return ResourceManager.GetString("SchClosed", resourceCulture);
            }
        }
        
        public static string SchFeed {
            get {
                return ResourceManager.GetString("SchFeed", resourceCulture);
            }
        }
        
        public static string SchFeedHelper {
            get {
                return ResourceManager.GetString("SchFeedHelper", resourceCulture);
            }
        }
        
        public static string SchHelper {
            get {
                return ResourceManager.GetString("SchHelper", resourceCulture);
            }
        }
        
        public static string SchKefu {
            get {
                return ResourceManager.GetString("SchKefu", resourceCulture);
            }
        }
        
        public static string SchNewMsg {
            get {
                return ResourceManager.GetString("SchNewMsg", resourceCulture);
            }
        }
        
        public static string SchNotEmpty {
            get {
                return ResourceManager.GetString("SchNotEmpty", resourceCulture);
            }
        }
        
        public static string SchNotFind {
            get {
                return ResourceManager.GetString("SchNotFind", resourceCulture);
            }
        }
        
        public static string SchNumber {
            get {
                return ResourceManager.GetString("SchNumber", resourceCulture);
            }
        }
        
        public static string SchRefSuccess {
            get {
                return ResourceManager.GetString("SchRefSuccess", resourceCulture);
            }
        }
        
        public static string SchSendSuccess {
            get {
                return ResourceManager.GetString("SchSendSuccess", resourceCulture);
            }
        }
        
        public static string Second {
            get {
                return ResourceManager.GetString("Second", resourceCulture);
            }
        }
        
        public static string SeeAll {
            get {
                return ResourceManager.GetString("SeeAll", resourceCulture);
            }
        }
        
        public static string SeeMore {
            get {
                return ResourceManager.GetString("SeeMore", resourceCulture);
            }
        }
        
        public static string SetLockScreen {
            get {
                return ResourceManager.GetString("SetLockScreen", resourceCulture);
            }
        }
        
        public static string ShareContent {
            get {
                return ResourceManager.GetString("ShareContent", resourceCulture);
            }
        }
        
        public static string SilderAuto {
            get {
                return ResourceManager.GetString("SilderAuto", resourceCulture);
            }
        }
        
        public static string SilderTimer {
            get {
                return ResourceManager.GetString("SilderTimer", resourceCulture);
            }
        }
        
        public static string StartSilder {
            get {
                return ResourceManager.GetString("StartSilder", resourceCulture);
            }
        }
        
        public static string Step {
            get {
                return ResourceManager.GetString("Step", resourceCulture);
            }
        }
        
        public static string StepUsed {
            get {
                return ResourceManager.GetString("StepUsed", resourceCulture);
            }
        }
        
        public static string SuccessTips {
            get {
                return ResourceManager.GetString("SuccessTips", resourceCulture);
            }
        }
        
        public static string TagiAdv {
            get {
                return ResourceManager.GetString("TagiAdv", resourceCulture);
            }
        }
        
        public static string TagiImg {
            get {
                return ResourceManager.GetString("TagiImg", resourceCulture);
            }
        }
        
        public static string TileExists {
            get {
                return ResourceManager.GetString("TileExists", resourceCulture);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string Tip {
            get {
                return ResourceManager.GetString("Tip", resourceCulture);
            }
        }
        
        public static string Tips {
            get {
                return ResourceManager.GetString("Tips", resourceCulture);
            }
        }
        
        public static string UpdateTile {
            get {
                return ResourceManager.GetString("UpdateTile", resourceCulture);
            }
        }
        
        public static string UpdifyFace {
            get {
                return ResourceManager.GetString("UpdifyFace", resourceCulture);
            }
        }
        
        public static string UpImage {
            get {
                return ResourceManager.GetString("UpImage", resourceCulture);
            }
        }
        
        public static string UserCaption {
            get {
                return ResourceManager.GetString("UserCaption", resourceCulture);
            }
        }
        
        public static string UserCenter {
            get {
                return ResourceManager.GetString("UserCenter", resourceCulture);
            }
        }
        
        public static string UserMyLove {
            get {
                return ResourceManager.GetString("UserMyLove", resourceCulture);
            }
        }
        
        public static string UserOrder {
            get {
                return ResourceManager.GetString("UserOrder", resourceCulture);
            }
        }
        
        public static string UserShare {
            get {
                return ResourceManager.GetString("UserShare", resourceCulture);
            }
        }
        
        public static string UserTip {
            get {
                return ResourceManager.GetString("UserTip", resourceCulture);
            }
        }
        
        public static string UseSet {
            get {
                return ResourceManager.GetString("UseSet", resourceCulture);
            }
        }
        
        public static string VIP {
            get {
                return ResourceManager.GetString("VIP", resourceCulture);
            }
        }
        
        public static string Wait {
            get {
                return ResourceManager.GetString("Wait", resourceCulture);
            }
        }
        
        public static string WelcomeLoading {
            get {
                return ResourceManager.GetString("WelcomeLoading", resourceCulture);
            }
        }
        
        public static string WelcomeTip {
            get {
                return ResourceManager.GetString("WelcomeTip", resourceCulture);
            }
        }
        
        public static string WelMore {
            get {
                return ResourceManager.GetString("WelMore", resourceCulture);
            }
        }
        
        public static string WelNetError {
            get {
                return ResourceManager.GetString("WelNetError", resourceCulture);
            }
        }
        
        public static string WelTip {
            get {
                return ResourceManager.GetString("WelTip", resourceCulture);
            }
        }
        
        public static string WelTips {
            get {
                return ResourceManager.GetString("WelTips", resourceCulture);
            }
        }
        
        public static string WP8Change {
            get {
                return ResourceManager.GetString("WP8Change", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
