namespace MetroNote {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class MetroNoteResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MetroNoteResources() {
        }
        
        /// <summary>
        ///   このクラスによって使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MetroNote.MetroNoteResources", typeof(MetroNoteResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   long[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string AboutCreatedBy {
            get {
                return ResourceManager.GetString("AboutCreatedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   email[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string AboutEmailFeedback {
            get {
                return ResourceManager.GetString("AboutEmailFeedback", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MetroNote[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string AboutPageName {
            get {
                return ResourceManager.GetString("AboutPageName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   購入[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string AboutPurchase {
            get {
                return ResourceManager.GetString("AboutPurchase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   評価・レビュー[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string AboutRateAndReview {
            get {
                return ResourceManager.GetString("AboutRateAndReview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   2013/08/12[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string AboutReleaseDate {
            get {
                return ResourceManager.GetString("AboutReleaseDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ありがとう[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string AboutThanks {
            get {
                return ResourceManager.GetString("AboutThanks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   バージョン[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string AboutVersion {
            get {
                return ResourceManager.GetString("AboutVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MetroNote[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string AppName {
            get {
                return ResourceManager.GetString("AppName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   いいえ[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string AppNo {
            get {
                return ResourceManager.GetString("AppNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   以下を確認してください[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string AppPleaseConfirm {
            get {
                return ResourceManager.GetString("AppPleaseConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   はい[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string AppYes {
            get {
                return ResourceManager.GetString("AppYes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ユーザー名づパスワードが見つかりません [] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string CredentialsUsernameAndPasswordNotFound {
            get {
                return ResourceManager.GetString("CredentialsUsernameAndPasswordNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   無効なトークンが見つかりました[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string CredentialsValidTokenFound {
            get {
                return ResourceManager.GetString("CredentialsValidTokenFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   作成日[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DetailsCreateDate {
            get {
                return ResourceManager.GetString("DetailsCreateDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   削除済[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DetailsDeleted {
            get {
                return ResourceManager.GetString("DetailsDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   キー[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DetailsKey {
            get {
                return ResourceManager.GetString("DetailsKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   最小バージョン[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DetailsMinVersion {
            get {
                return ResourceManager.GetString("DetailsMinVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   修正日[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DetailsModifyDate {
            get {
                return ResourceManager.GetString("DetailsModifyDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ノートの詳細[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DetailsPageName {
            get {
                return ResourceManager.GetString("DetailsPageName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   最前面の表示[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DetailsPinned {
            get {
                return ResourceManager.GetString("DetailsPinned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   公開キー[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DetailsPublishKey {
            get {
                return ResourceManager.GetString("DetailsPublishKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   共有キー[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DetailsShareKey {
            get {
                return ResourceManager.GetString("DetailsShareKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サイズ[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DetailsSize {
            get {
                return ResourceManager.GetString("DetailsSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   同期回数[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DetailsSyncNum {
            get {
                return ResourceManager.GetString("DetailsSyncNum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   同期状態[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DetailsSyncState {
            get {
                return ResourceManager.GetString("DetailsSyncState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   システムタグ[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DetailsSystemTags {
            get {
                return ResourceManager.GetString("DetailsSystemTags", resourceCulture);
            }
        }
        
        /// <summary>
        ///   タグ[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DetailsTags {
            get {
                return ResourceManager.GetString("DetailsTags", resourceCulture);
            }
        }
        
        /// <summary>
        ///   タイトル[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DetailsTitle {
            get {
                return ResourceManager.GetString("DetailsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   未保存の編集[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DetailsUnsavedEdits {
            get {
                return ResourceManager.GetString("DetailsUnsavedEdits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   バージョン[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DetailsVersion {
            get {
                return ResourceManager.GetString("DetailsVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   削除してもいいですか? のノート「%1」[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string EditDeletePrompt {
            get {
                return ResourceManager.GetString("EditDeletePrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   バックアップ[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string EditMenuBackup {
            get {
                return ResourceManager.GetString("EditMenuBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   詳細[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string EditMenuDetails {
            get {
                return ResourceManager.GetString("EditMenuDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   完了[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string EditMenuDone {
            get {
                return ResourceManager.GetString("EditMenuDone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   編集[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string EditMenuEdit {
            get {
                return ResourceManager.GetString("EditMenuEdit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   E メール[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string EditMenuEmail {
            get {
                return ResourceManager.GetString("EditMenuEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   最前面に表示[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string EditMenuPin {
            get {
                return ResourceManager.GetString("EditMenuPin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   復元[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string EditMenuRestore {
            get {
                return ResourceManager.GetString("EditMenuRestore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SMS[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string EditMenuSMS {
            get {
                return ResourceManager.GetString("EditMenuSMS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   タグ付け[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string EditMenuTags {
            get {
                return ResourceManager.GetString("EditMenuTags", resourceCulture);
            }
        }
        
        /// <summary>
        ///   削除済[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string EditMenuTrash {
            get {
                return ResourceManager.GetString("EditMenuTrash", resourceCulture);
            }
        }
        
        /// <summary>
        ///   復元[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string EditMenuUntrash {
            get {
                return ResourceManager.GetString("EditMenuUntrash", resourceCulture);
            }
        }
        
        /// <summary>
        ///   表示[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string EditMenuView {
            get {
                return ResourceManager.GetString("EditMenuView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   成功。ノート ストレージは復元されました。アプリケーションが再起動されます[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IndexBackedUp {
            get {
                return ResourceManager.GetString("IndexBackedUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   バックアップが存在していません[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IndexNoBackupExists {
            get {
                return ResourceManager.GetString("IndexNoBackupExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アカウントや追加機能メニューのログイン操作を確認します[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IndexNotLoggedIn {
            get {
                return ResourceManager.GetString("IndexNotLoggedIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   成功。ノート ストレージは復元されました。アプリケーションが再起動されます[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IndexRestored {
            get {
                return ResourceManager.GetString("IndexRestored", resourceCulture);
            }
        }
        
        /// <summary>
        ///   同期エラー[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IndexSyncFailed {
            get {
                return ResourceManager.GetString("IndexSyncFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   同期終了[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IndexSyncFinished {
            get {
                return ResourceManager.GetString("IndexSyncFinished", resourceCulture);
            }
        }
        
        /// <summary>
        ///   同期が進行中[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IndexSyncInProgress {
            get {
                return ResourceManager.GetString("IndexSyncInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   同期の準備ができています[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IndexSyncOK {
            get {
                return ResourceManager.GetString("IndexSyncOK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   同期開始[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IndexSyncStarting {
            get {
                return ResourceManager.GetString("IndexSyncStarting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   （アプリ情報をお読みください）[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IntroAbout {
            get {
                return ResourceManager.GetString("IntroAbout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   （評価を評価お願いします）[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IntroFeedback {
            get {
                return ResourceManager.GetString("IntroFeedback", resourceCulture);
            }
        }
        
        /// <summary>
        ///   このアプリ MetroNote はオープンソースのノートアプリです。ソースは GitHub で入手できます。
        ///新しいノート、クリック アイコン + し、ノートを上下にスワイプすると、さらに多くのオプションが表示されます..システム開発の必要性に焦点を与えるを削除します。以外は削除すると、いくつか当初の無料版と同期できます。右側の分岐を参照してください。 詳細不足をメールアイコンを使用して常時および手動でフィードバックを共有できますが解決するが内容が有効な編集どちらを使用して行うのには編集および表示バックアップ[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IntroOverview {
            get {
                return ResourceManager.GetString("IntroOverview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   （同期機能の紹介）[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IntroSyncing {
            get {
                return ResourceManager.GetString("IntroSyncing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   （アカウントによる追加機能）[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IntroTipsAccount {
            get {
                return ResourceManager.GetString("IntroTipsAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   （ストレージの紹介）[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IntroTipsIndex {
            get {
                return ResourceManager.GetString("IntroTipsIndex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   （タグの使い方の説明）[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IntroTipsTags {
            get {
                return ResourceManager.GetString("IntroTipsTags", resourceCulture);
            }
        }
        
        /// <summary>
        ///   （閲覧に関するヒント）[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IntroTipsViewer {
            get {
                return ResourceManager.GetString("IntroTipsViewer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   （閲覧バックアップの紹介）[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IntroTipsViewerBackup {
            get {
                return ResourceManager.GetString("IntroTipsViewerBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   （Eメールビューアの紹介）[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IntroTipsViewerEmail {
            get {
                return ResourceManager.GetString("IntroTipsViewerEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   （ビューアーのマークダウンの程度が表示）[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IntroTipsViewerMarkdown {
            get {
                return ResourceManager.GetString("IntroTipsViewerMarkdown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   メールアドレス[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LoginEmail {
            get {
                return ResourceManager.GetString("LoginEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   メールアドレスよりパスワードをご入力ください。=[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LoginEnterEmail {
            get {
                return ResourceManager.GetString("LoginEnterEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   メールアプリケーションを開くには、Simplenote アカウントでログインしてください。アカウントをお持ちでない場合は、[登録] をタップして新規アカウントの作成を開始してください。MetroNote は完全無料です。いくつかの魅力的な追加機能も用意されています[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LoginHelpContent {
            get {
                return ResourceManager.GetString("LoginHelpContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   mail とともに行われる多くの機能[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LoginHelpTitle {
            get {
                return ResourceManager.GetString("LoginHelpTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ログイン[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LoginLogin {
            get {
                return ResourceManager.GetString("LoginLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ヘルプ[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LoginMenuHelp {
            get {
                return ResourceManager.GetString("LoginMenuHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   期限を更新します[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LoginMenuRefreshToken {
            get {
                return ResourceManager.GetString("LoginMenuRefreshToken", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サインアウト[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LoginMenuSignOut {
            get {
                return ResourceManager.GetString("LoginMenuSignOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ログイン プロンプトを停止します[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LoginMenuStopLoginPrompts {
            get {
                return ResourceManager.GetString("LoginMenuStopLoginPrompts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   今はない[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LoginNotNow {
            get {
                return ResourceManager.GetString("LoginNotNow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ログイン[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LoginPageName {
            get {
                return ResourceManager.GetString("LoginPageName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   パスワード[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LoginPassword {
            get {
                return ResourceManager.GetString("LoginPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   登録[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LoginRegister {
            get {
                return ResourceManager.GetString("LoginRegister", resourceCulture);
            }
        }
        
        /// <summary>
        ///   フィードバックのプロンプトを開きますか?[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MainFeedbackPrompt {
            get {
                return ResourceManager.GetString("MainFeedbackPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アップデート[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MainFeedbackTitle {
            get {
                return ResourceManager.GetString("MainFeedbackTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MetroNote とは[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MainMenuAbout {
            get {
                return ResourceManager.GetString("MainMenuAbout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アカウント[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MainMenuAccount {
            get {
                return ResourceManager.GetString("MainMenuAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   新規作成[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MainMenuCreate {
            get {
                return ResourceManager.GetString("MainMenuCreate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   検索[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MainMenuSearch {
            get {
                return ResourceManager.GetString("MainMenuSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   設定[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MainMenuSettings {
            get {
                return ResourceManager.GetString("MainMenuSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   同期[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MainMenuSync {
            get {
                return ResourceManager.GetString("MainMenuSync", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アドは追加機能を表示します。MetroNote を購入しますか?[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MainPurchasePrompt {
            get {
                return ResourceManager.GetString("MainPurchasePrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   広告削除購入の確認[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MainPurchaseTitle {
            get {
                return ResourceManager.GetString("MainPurchaseTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   フォントサイズ[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsFontSizeHeader {
            get {
                return ResourceManager.GetString("SettingsFontSizeHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   大きな[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsFontSizeLarge {
            get {
                return ResourceManager.GetString("SettingsFontSizeLarge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   半ば[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsFontSizeMedium {
            get {
                return ResourceManager.GetString("SettingsFontSizeMedium", resourceCulture);
            }
        }
        
        /// <summary>
        ///   小さい[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsFontSizeSmall {
            get {
                return ResourceManager.GetString("SettingsFontSizeSmall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   基本設定[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsPageName {
            get {
                return ResourceManager.GetString("SettingsPageName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ノート ストレージをリセット[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsReset {
            get {
                return ResourceManager.GetString("SettingsReset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   削除してもいいですか?ストレージのノート。アプリケーションは、削除後に再起動されます。すべてのノートはサーバーから入力内容を自動的に再同期します[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsResetPrompt {
            get {
                return ResourceManager.GetString("SettingsResetPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ストレージをリセット[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsResetTitle {
            get {
                return ResourceManager.GetString("SettingsResetTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   起動時に同期[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsSyncOnStartHeader {
            get {
                return ResourceManager.GetString("SettingsSyncOnStartHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   オフ[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsSyncOnStartOff {
            get {
                return ResourceManager.GetString("SettingsSyncOnStartOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プラス[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsSyncOnStartOn {
            get {
                return ResourceManager.GetString("SettingsSyncOnStartOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   15分[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsSyncPeriod15 {
            get {
                return ResourceManager.GetString("SettingsSyncPeriod15", resourceCulture);
            }
        }
        
        /// <summary>
        ///   30分[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsSyncPeriod30 {
            get {
                return ResourceManager.GetString("SettingsSyncPeriod30", resourceCulture);
            }
        }
        
        /// <summary>
        ///   オート[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsSyncPeriodAutomatic {
            get {
                return ResourceManager.GetString("SettingsSyncPeriodAutomatic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   次回のバックアップと同期[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsSyncPeriodHeader {
            get {
                return ResourceManager.GetString("SettingsSyncPeriodHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   毎時[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsSyncPeriodHourly {
            get {
                return ResourceManager.GetString("SettingsSyncPeriodHourly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   マニュアル[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsSyncPeriodManual {
            get {
                return ResourceManager.GetString("SettingsSyncPeriodManual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   黒[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsViewerBackgroundColorBlack {
            get {
                return ResourceManager.GetString("SettingsViewerBackgroundColorBlack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   白[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsViewerBackgroundColorWhite {
            get {
                return ResourceManager.GetString("SettingsViewerBackgroundColorWhite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ビューアの色[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsViewerBackgroundHeader {
            get {
                return ResourceManager.GetString("SettingsViewerBackgroundHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   編集者はデフォルトで[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsViewerOrEditorFirstEditor {
            get {
                return ResourceManager.GetString("SettingsViewerOrEditorFirstEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   エディターかビューアーがデフォルトを表示[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsViewerOrEditorFirstHeader {
            get {
                return ResourceManager.GetString("SettingsViewerOrEditorFirstHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ビューアーはデフォルトで表示[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsViewerOrEditorFirstViewer {
            get {
                return ResourceManager.GetString("SettingsViewerOrEditorFirstViewer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   有効にする[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsVisibleNotesActive {
            get {
                return ResourceManager.GetString("SettingsVisibleNotesActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   すべて[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsVisibleNotesAll {
            get {
                return ResourceManager.GetString("SettingsVisibleNotesAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   削除済[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsVisibleNotesDeleted {
            get {
                return ResourceManager.GetString("SettingsVisibleNotesDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ノートの表示に含める[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsVisibleNotesHeader {
            get {
                return ResourceManager.GetString("SettingsVisibleNotesHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Horror ストーリー[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string TagExampleOne {
            get {
                return ResourceManager.GetString("TagExampleOne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   空っぽのライフボート[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string TagExampleTwo {
            get {
                return ResourceManager.GetString("TagExampleTwo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   削除[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string TagsContextMenuDelete {
            get {
                return ResourceManager.GetString("TagsContextMenuDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   編集[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string TagsContextMenuEdit {
            get {
                return ResourceManager.GetString("TagsContextMenuEdit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   複数の同じ名前のタグはノートに許可されません[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string TagsDuplicateTagsNotAllowed {
            get {
                return ResourceManager.GetString("TagsDuplicateTagsNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   作成方法[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string TagsMenuCreate {
            get {
                return ResourceManager.GetString("TagsMenuCreate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ヘルプ[] に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string TagsMenuHelp {
            get {
                return ResourceManager.GetString("TagsMenuHelp", resourceCulture);
            }
        }
    }
}
