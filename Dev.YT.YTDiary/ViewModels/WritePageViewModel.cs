/*
 * Backs a page that shows or edits one diary entry per day. GetDiary fetches the entry for a
 * yyMMdd day number from DiaryApi, caches it in the local SQLite store and hands it to SetDiary,
 * which copies its fields into bindable properties and keeps a snapshot for change detection.
 * OpenWrite and ShowMore drive CalcShow, which recomputes which fields and controls are visible,
 * while UseMarkdown converts the text into HTML for display. Save encodes the text, sends it to
 * DiaryApi, caches the result and broadcasts it on the "WriteFinish" token; Delete removes the
 * entry remotely and locally and broadcasts its ID on "DeleteDiary". Save and GetDiary raise
 * IsBusy while they run, and Save and Delete refuse to start while it is set. HasEdited compares
 * the current fields with the snapshot so DateChanged and Back can offer to save before the edits
 * are lost.
 */
using System;
using System.Text;
using System.Windows.Input;
using Dev.YT.YTDiary.Common.Models;
using Xamarin.Forms;
using System.Threading.Tasks;
using Dev.Common.Android.Helpers;
using Dev.Common.Models;
using Dev.YT.Common.Models;
using Dev.YT.Common;
using Xamarin.Essentials;
using GalaSoft.MvvmLight.Messaging;
using Dev.YT.YTDiary.ViewModels.MetaData;
using Dev.YT.YTDiary.Common;
using System.Net.Http;
using GalaSoft.MvvmLight.Command;
using Dev.YT.YTDiary.Helpers;
using Dev.Common;
using Android;
using System.Net.Http.Headers;
using System.Globalization;

namespace Dev.YT.YTDiary.ViewModels
{
    public class WritePageViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Snapshot stored by SetDiary of the entry as it was loaded; HasEdited dereferences it, so
        /// SetDiary must have run before DateChanged or Back is used.
        /// </summary>
        private NotifyDiary _beforeDiary;

        /// <summary>
        /// 是否已经删除了
        /// </summary>
        private bool _hasDeleted = false;

        /// <summary>
        /// 是否已经保存了
        /// </summary>
        private bool _hasSaved = false;

        /// <summary>
        /// Raised by Save and GetDiary for their whole run; Save returns null and Delete returns at
        /// once while it is set.
        /// </summary>
        private bool _isBusy = false;

        /// <summary>
        /// 日记ID,0是未保存的
        /// </summary>
        public int DiaryID { get; set; } = 0;

        public bool IsBusy
        {
            get { return _isBusy; }
            set { Set(ref _isBusy, value); }
        }

        /// <summary>
        /// 用户ID
        /// </summary>
        private int _userID = 0;

        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserID
        {
            get { return _userID; }
            set { Set(ref _userID, value); }
        }

        /// <summary>
        /// 标题
        /// </summary>
        private string _title = "";

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { Set(ref _title, value); }
        }

        /// <summary>
        /// Day key as an int formatted yyMMdd, so leading zeros are lost: a day in 2009 becomes
        /// five digits, e.g. 91231, while later years give six.
        /// </summary>
        private int _time = 0;

        public int Time
        {
            get { return _time; }
            set
            {
                Set(ref _time, value);
            }
        }

        private string _diaryContentStr = "";

        /// <summary>
        /// Editable text of the entry; its setter does not re-run TransMarkdown, so the HTML only
        /// refreshes when TransMarkdown is called explicitly.
        /// </summary>
        public string DiaryContentStr
        {
            get { return _diaryContentStr; }
            set
            {
                Set(ref _diaryContentStr, value);
            }
        }

        /// <summary>
        /// 是否正在写日记
        /// </summary>
        private bool _openWrite = false;

        /// <summary>
        /// True while the entry is being edited; every change re-runs CalcShow so all visibility
        /// flags follow the mode.
        /// </summary>
        public bool OpenWrite
        {
            get { return _openWrite; }
            set
            {
                Set(ref _openWrite, value);
                CalcShow();
            }
        }

        /// <summary>
        /// 是否显示更多按钮
        /// </summary>
        private bool _showMore = false;

        /// <summary>
        /// 是否显示更多按钮
        /// </summary>
        public bool ShowMore
        {
            get { return _showMore; }
            set
            {
                Set(ref _showMore, value);
                CalcShow();
            }
        }

        private RelayCommand _showMoreCommand;

        /// <summary>
        /// Toggling ShowMore goes through its setter, which re-runs CalcShow.
        /// </summary>
        public ICommand ShowMoreCommand => _showMoreCommand ?? (_showMoreCommand = new RelayCommand(() => ShowMore = !ShowMore));

        /// <summary>
        /// 日记展示用Html
        /// </summary>
        private string _diaryContentHtml = "";

        /// <summary>
        /// 日记展示用Html
        /// </summary>
        public string DiaryContentHtml
        {
            get { return _diaryContentHtml; }
            set { Set(ref _diaryContentHtml, value); }
        }

        /// <summary>
        /// 显示Html
        /// </summary>
        private bool _showHtml = false;

        /// <summary>
        /// 显示Html
        /// </summary>
        public bool ShowHtml
        {
            get { return _showHtml; }
            set
            {
                Set(ref _showHtml, value);
            }
        }

        /// <summary>
        /// HTML is shown for reading and for Markdown editing; only plain-text editing hides it.
        /// </summary>
        private void CalcShowHtml()
        {
            if (UseMarkdown || (!OpenWrite))
            {
                ShowHtml = true;
                return;
            }
            ShowHtml = false;
        }

        /// <summary>
        /// 是否使用Markdown
        /// </summary>
        private bool _useMarkdown = false;

        /// <summary>
        /// 是否使用Markdown
        /// </summary>
        public bool UseMarkdown
        {
            get { return _useMarkdown; }
            set
            {
                Set(ref _useMarkdown, value);
                // Converts before recomputing visibility so the HTML is ready when it appears.
                // Turning Markdown off leaves the last HTML in place because TransMarkdown does
                // nothing then.
                TransMarkdown();
                CalcShowHtml();
            }
        }

        /// <summary>
        /// 显示Markdown选择
        /// </summary>
        private bool _showMarkdownSelected = false;

        /// <summary>
        /// 显示Markdown选择
        /// </summary>
        public bool ShowMarkdownSelected
        {
            get { return _showMarkdownSelected; }
            set
            {
                Set(ref _showMarkdownSelected, value);
                // Because CalcShow calls CalcShowMarkdownSelected last, this setter makes
                // CalcShowHtml run a second time at the end of each CalcShow.
                CalcShowHtml();
            }
        }

        /// <summary>
        /// 计算显示Markdown
        /// </summary>
        private void CalcShowMarkdownSelected()
        {
            // The Markdown option is offered only while editing with the extra panel open.
            if (OpenWrite && ShowMore)
            {
                ShowMarkdownSelected = true;
                return;
            }
            ShowMarkdownSelected = false;
        }

        /// <summary>
        /// 将Markdown转换成Html
        /// </summary>
        public void TransMarkdown()
        {
            if (UseMarkdown)
            {
                // A new converter is created on each call and its output replaces DiaryContentHtml
                // entirely.
                HeyRed.MarkdownSharp.Markdown md = new HeyRed.MarkdownSharp.Markdown();
                DiaryContentHtml = md.Transform(DiaryContentStr);
            }
        }

        /// <summary>
        /// 是否显示时间选择
        /// </summary>
        private bool _showSelectTime = false;

        /// <summary>
        /// 是否显示时间选择
        /// </summary>
        public bool ShowSelectTime
        {
            get { return _showSelectTime; }
            set { Set(ref _showSelectTime, value); }
        }

        /// <summary>
        /// Hidden only while editing with ShowMore off; in reading mode the picker is always
        /// visible.
        /// </summary>
        private void CalcShowSelectTime()
        {
            if (!OpenWrite)
            {
                ShowSelectTime = true;
                return;
            }
            if (OpenWrite && ShowMore)
            {
                ShowSelectTime = true;
                return;
            }
            ShowSelectTime = false;
        }

        /// <summary>
        /// 日期选择变更
        /// </summary>
        private RelayCommand<DateChangedEventArgs> _dateChanged;

        /// <summary>
        /// 日期选择变更
        /// </summary>
        public ICommand DateChanged => _dateChanged ?? (_dateChanged = new RelayCommand<DateChangedEventArgs>(async (args) =>
        {
            // Formats the picked day the same way as Time so the two can be compared as integers.
            int newTime = int.Parse(args.NewDate.ToString("yyMMdd", CultureInfo.InvariantCulture));
            //如果日期没变就不管了
            if (newTime == Time)
            {
                return;
            }
            //返回前询问是否保存
            if (HasEdited())
            {
                // The save prompt comes before the range check, so edits may be saved even when
                // the new day is then rejected.
                bool answer = await Application.Current.MainPage.DisplayAlert("未保存", "检测到日记已修改但未保存，是否保存？", "保存", "不保存");
                if (answer)
                {
                    // Save returns null both on failure and when another save is already running.
                    Diary newDiary = await Save();
                    if (newDiary == null)
                    {
                        await Application.Current.MainPage.DisplayAlert("保存失败", "保存失败", "关闭");
                        // Raising the change without changing Time makes the binding re-read the
                        // old value.
                        RaisePropertyChanged(nameof(Time)); //将日期选择器退回之前的值
                        return;
                    }
                }
            }
            //检验日期范围
            if (newTime > int.Parse(DateTime.Now.ToString("yyMMdd", CultureInfo.InvariantCulture)) || newTime < 100101)
            {
                // Rejects days later than today or below 100101, the yyMMdd form of the 2010/1/1
                // bound in the message; a 2009 day such as 91231 falls below it.
                await Application.Current.MainPage.DisplayAlert("日期范围错误", "日期范围为" + DateTime.Parse("2010/1/1").ToString("d") + " - " + DateTime.Now.ToString("d") + "（今天）。", "关闭");
                RaisePropertyChanged(nameof(Time));//将日期选择器退回之前的值
                return;
            }
            // On success GetDiary replaces every field through SetDiary, so edits the user chose
            // not to save are dropped here.
            await GetDiary(newTime); //再获取日记
        }));

        /// <summary>
        /// 天气
        /// </summary>
        private string _weather = "";

        /// <summary>
        /// 天气
        /// </summary>
        public string Weather
        {
            get { return _weather; }
            set
            {
                Set(ref _weather, value);
            }
        }

        /// <summary>
        /// 正在获取天气
        /// </summary>
        private bool _isGettingWeather = false;

        /// <summary>
        /// 正在获取天气
        /// </summary>
        public bool IsGettingWeather
        {
            get { return _isGettingWeather; }
            set { Set(ref _isGettingWeather, value); }
        }

        private bool _showWeather = false;

        public bool ShowWeather
        {
            get { return _showWeather; }
            set { Set(ref _showWeather, value); }
        }

        /// <summary>
        /// While editing this follows ShowMore; while reading it is shown only when there is a
        /// value. Weather's setter does not call this, so a new value affects visibility only at
        /// the next CalcShow.
        /// </summary>
        private void CalcShowWeather()
        {
            if (OpenWrite)
            {
                if (ShowMore)
                {
                    ShowWeather = true;
                    return;
                }
                ShowWeather = false;
                return;
            }
            //未打开编辑
            if (String.IsNullOrEmpty(Weather))
            {
                ShowWeather = false;
                return;
            }
            ShowWeather = true;
        }

        private RelayCommand _getWeather;

        /// <summary>
        /// 获取天气
        /// </summary>
        public ICommand GetWeather => _getWeather ?? (_getWeather = new RelayCommand(async () =>
        {
            // The flag blocks a second lookup while one is in flight; the outer finally clears it,
            // including after the early return on success.
            if (IsGettingWeather)
            {
                return;
            }
            IsGettingWeather = true;
            try
            {
                try
                {
                    // A medium-accuracy device position is sent to DiaryApi as longitude then
                    // latitude, and the returned text becomes Weather.
                    GeolocationRequest request = new GeolocationRequest(GeolocationAccuracy.Medium);
                    Location location = await Geolocation.GetLocationAsync(request);
                    if (location != null)
                    {
                        ApiResult<string> apiResult = await DiaryApi.GetWeather(location.Longitude, location.Latitude);
                        if (!apiResult.Success)
                        {
                            throw new Exception(apiResult.Message);
                        }
                        Weather = apiResult.Value;
                        return; //如果成功那么就终止执行
                    }
                    else
                    {
                        // No position is treated as a failure so the general catch shows its
                        // alert.
                        throw new Exception();
                    }
                }
                catch (FeatureNotSupportedException)
                {
                    // Specific exceptions are caught before the general one, so each case shows
                    // its own message and the general alert covers API and null-position failures.
                    await Application.Current.MainPage.DisplayAlert("获取失败", "不支持获取位置。", "关闭");
                }
                catch (PermissionException)
                {
                    await Application.Current.MainPage.DisplayAlert("获取失败", "未获得定位权限。", "关闭");
                }
                catch (Exception)
                {
                    await Application.Current.MainPage.DisplayAlert("获取失败", "获取失败。" , "关闭");
                }
            }
            finally
            {
                IsGettingWeather = false;
            }
        }));

        /// <summary>
        /// 地点
        /// </summary>
        private string _location = "";

        /// <summary>
        /// 地点
        /// </summary>
        public string Location
        {
            get { return _location; }
            set { Set(ref _location, value); }
        }

        /// <summary>
        /// 正在获取地点
        /// </summary>
        private bool _isGettingLocation = false;

        /// <summary>
        /// 正在获取地点
        /// </summary>
        public bool IsGettingLocation
        {
            get { return _isGettingLocation; }
            set { Set(ref _isGettingLocation, value); }
        }

        private bool _showLocation = false;

        public bool ShowLocation
        {
            get { return _showLocation; }
            set { Set(ref _showLocation, value); }
        }

        /// <summary>
        /// Same rule as CalcShowWeather, applied to Location.
        /// </summary>
        private void CalcShowLocation()
        {
            if (OpenWrite)
            {
                if (ShowMore)
                {
                    ShowLocation = true;
                    return;
                }
                ShowLocation = false;
                return;
            }
            //未打开编辑
            if (String.IsNullOrEmpty(Location))
            {
                ShowLocation = false;
                return;
            }
            ShowLocation = true;
        }

        private RelayCommand _getLocation;

        /// <summary>
        /// 获取地点
        /// </summary>
        public ICommand GetLocation => _getLocation ?? (_getLocation = new RelayCommand(async () =>
        {
            // Mirrors GetWeather with its own flag, so a weather lookup and a place lookup can run
            // at the same time.
            if (IsGettingLocation)
            {
                return;
            }
            IsGettingLocation = true;
            try
            {
                try
                {
                    GeolocationRequest request = new GeolocationRequest(GeolocationAccuracy.Medium);
                    Location location = await Geolocation.GetLocationAsync(request);
                    if (location != null)
                    {
                        ApiResult<string> apiResult = await DiaryApi.GetLocation(location.Longitude, location.Latitude);
                        if (!apiResult.Success)
                        {
                            throw new Exception(apiResult.Message);
                        }
                        // Overwrites any place the user typed by hand.
                        Location = apiResult.Value;
                        return; //如果成功那么就终止执行
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                catch (FeatureNotSupportedException)
                {
                    await Application.Current.MainPage.DisplayAlert("获取失败", "不支持获取位置。", "关闭");
                }
                catch (PermissionException)
                {
                    await Application.Current.MainPage.DisplayAlert("获取失败", "未获得定位权限。", "关闭");
                }
                catch (Exception)
                {
                    await Application.Current.MainPage.DisplayAlert("获取失败", "获取失败。" , "关闭");
                }
            }
            finally{
                IsGettingLocation = false;
            }
        }));

        /// <summary>
        /// 感想
        /// </summary>
        private string _feelings = "";

        /// <summary>
        /// 感想
        /// </summary>
        public string Feelings
        {
            get { return _feelings; }
            set { Set(ref _feelings, value); }
        }

        private bool _showFeelings = false;

        public bool ShowFeelings
        {
            get { return _showFeelings; }
            set { Set(ref _showFeelings, value); }
        }

        /// <summary>
        /// Same rule as CalcShowWeather, applied to Feelings.
        /// </summary>
        private void CalcShowFeelings()
        {
            if (OpenWrite)
            {
                if (ShowMore)
                {
                    ShowFeelings = true;
                    return;
                }
                ShowFeelings = false;
                return;
            }
            //未打开编辑
            if (String.IsNullOrEmpty(Feelings))
            {
                ShowFeelings = false;
                return;
            }
            ShowFeelings = true;
        }

        /// <summary>
        /// 重新计算显示元素
        /// </summary>
        private void CalcShow()
        {
            // Each flag depends on OpenWrite and ShowMore, and the reading-mode flags also read
            // the current field values, so all are recomputed together whenever either switch
            // changes.
            CalcShowHtml();
            CalcShowFeelings();
            CalcShowLocation();
            CalcShowSelectTime();
            CalcShowWeather();
            CalcShowMarkdownSelected();
        }

        private RelayCommand _saveOrEdit;

        public ICommand SaveOrEdit => _saveOrEdit ?? (_saveOrEdit = new RelayCommand(async () =>
        {
            if (OpenWrite)
            {
                // In edit mode the same button saves and leaves the page only if the save
                // succeeded; on failure the page stays open with the edits intact.
                Diary newDiary = await Save();
                if (newDiary == null)
                {
                    await Application.Current.MainPage.DisplayAlert("错误", "保存失败", "关闭");
                    return;
                }
                //直接返回
                await App.CurrentPage.Navigation.PopAsync();
            }
            else
            {
                //进入编辑模式
                OpenWrite = true;
            }
        }));

        /// <summary>
        /// 保存日记
        /// </summary>
        private async Task<Diary> Save()
        {
            // Returns null without an alert when busy; callers treat that the same as a failed
            // save.
            if (IsBusy)
            {
                return null;
            }
            IsBusy = true;
            PopupHelper.ShowLoading(true, "正在保存");
            try
            {
                byte[] bytes;
                if (UseMarkdown)
                {
                    // Markdown text is stored as UTF-16 and plain text as UTF-8; NotifyDiary.Fill
                    // decodes with the same choice, so the two must change together.
                    bytes = Encoding.Unicode.GetBytes(DiaryContentStr);
                }
                else
                {
                    bytes = Encoding.UTF8.GetBytes(DiaryContentStr);
                }
                // ID is DiaryID, 0 for an entry never saved; UserID comes from the logged-in user
                // rather than the UserID property, and null strings are sent as empty.
                Diary newDiary = new Diary
                {
                    ID = DiaryID,
                    DiaryContent = bytes,
                    Feelings = Feelings ?? string.Empty,
                    LastEditTime = DateTime.Now,
                    Location = Location ?? string.Empty,
                    Time = Time,
                    Title = Title ?? string.Empty,
                    UseMarkdown = UseMarkdown,
                    UserID = UserHelper.LogInUser.ID,
                    Weather = Weather ?? string.Empty
                };
                ApiResult<int> addOrEditDiary = await DiaryApi.AddOrEditDiary(newDiary);
                if (!addOrEditDiary.Success)
                {
                    // Any server failure goes to the catch below, which alerts, logs and returns
                    // null.
                    throw new Exception(); //异常
                }
                //设置新日记的ID
                newDiary.ID = addOrEditDiary.Value;
                //更新本地数据库
                using (SQLiteDiariesHelper sqliteHelper = new SQLiteDiariesHelper())
                {
                    // The server-assigned ID is put on the saved object before caching it; the
                    // DiaryID property of this view model is not changed here.
                    sqliteHelper.InsertOrReplace(newDiary);
                }
                //完成写日记发送消息
                _hasSaved = true;
                // _hasSaved is set just above so Back will not prompt again; listeners on the
                // "WriteFinish" token receive the saved Diary.
                Messenger.Default.Send(newDiary, "WriteFinish");
                return newDiary;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("保存失败", "服务器连接错误", "关闭");
                LogHelper.Instance.Log(ex, "Save");
                return null;
            }
            finally
            {
                // Runs after success and after the catch's return alike, releasing the busy flag
                // and hiding the loading popup.
                IsBusy = false;
                PopupHelper.ShowLoading(false, "正在加载");
            }
        }

        /// <summary>
        /// 获取日记，如果未找到就创建新日记 天气、经纬度、感想也要初始化
        /// </summary>
        public async Task GetDiary(int time)
        {
            // Does not check IsBusy itself; raising it keeps Save and Delete from starting during
            // the load.
            IsBusy = true;
            PopupHelper.ShowLoading(true, "正在加载");
            try
            {
                ApiResult<Diary> apiResult = await DiaryApi.GetDiary(time);
                if (apiResult.Success)
                {
                    using (SQLiteDiariesHelper sqliteHelper = new SQLiteDiariesHelper())
                    {
                        // Entries found on the server are cached locally before they are
                        // displayed.
                        sqliteHelper.InsertOrReplace(apiResult.Value);
                    }
                    SetDiary(new NotifyDiary(apiResult.Value));
                    return;
                }
                else if (apiResult.Code == -2)//未找到信息（没写日记）
                {
                    // Code -2 means no entry for that day; a blank Diary carrying only the day is
                    // shown, and its ID of 0 makes SetDiary open it for writing.
                    SetDiary(new NotifyDiary(new Diary() { Time = time }));
                    return;
                }
                else
                {
                    throw new Exception(apiResult.Message);
                }
            }
            catch (Exception ex)
            {
                // After a failed load the previously shown entry stays in the fields.
                await Application.Current.MainPage.DisplayAlert("获取日记失败", "服务器连接错误", "关闭");
                LogHelper.Instance.Log(ex, "GetDiary");
            }
            finally
            {
                PopupHelper.ShowLoading(false, "正在加载");
                IsBusy = false;
            }
        }

        /// <summary>
        /// 删除日记
        /// </summary>
        private RelayCommand _delete;

        /// <summary>
        /// 删除日记
        /// </summary>
        public ICommand Delete => _delete ?? (_delete = new RelayCommand(async () =>
        {
            // Ignored while busy or while editing, so deletion is only possible from the read
            // view.
            if (IsBusy)
            {
                return;
            }
            if (OpenWrite)
            {
                return;
            }
            try
            {
                bool answer = await Application.Current.MainPage.DisplayAlert("确认删除", "确认删除该日记吗？该操作不可恢复！", "确认", "点错了");
                if (!answer)
                {
                    return;
                }
                //到这里有两种情况，一种是找到了删除   另一种是未找到就不管了
                if (DiaryID != 0)
                {
                    // Entries with ID 0 skip the server and the local store and just close the
                    // page. The server delete runs first, so if it fails the local copy is kept.
                    ApiResult deleteResult = await DiaryApi.DeleteDiary(DiaryID);
                    if (!deleteResult.Success)
                    {
                        throw new Exception(deleteResult.Message);
                    }
                    //删除本地的
                    using (SQLiteDiariesHelper sqliteHelper = new SQLiteDiariesHelper())
                    {
                        sqliteHelper.Delete(DiaryID);
                    }
                }
                //通知详情页PopAsync
                _hasDeleted = true;
                // _hasDeleted is set before the page closes so Back skips the save prompt.
                await App.CurrentPage.Navigation.PopAsync();
                if (DiaryID != 0)
                {
                    //主页通知删除
                    Messenger.Default.Send(DiaryID, "DeleteDiary"); //只有已保存的才通知
                }
            }
            catch (Exception ex)
            {
                // Failures from the server call or the local delete are logged; the page stays
                // open.
                await Application.Current.MainPage.DisplayAlert("删除失败", "服务器连接错误", "关闭");
                LogHelper.Instance.Log(ex, "删除日记错误");
            }
        }));

        /// <summary>
        /// 设置日记内容
        /// </summary>
        public async void SetDiary(NotifyDiary notifyDiary)
        {
            //如果为null
            if (notifyDiary == null)
            {
                //说明没有找到文件
                //那么创建当天的日记
                await GetDiary(TimeFormateHelper.GetTime(DateTime.Now));
                // GetDiary ends by calling SetDiary again with a real entry for today, so nothing
                // more is done here.
                return;
            }
            // A wrapper without a Diary is treated as an empty entry, which gets ID 0 below.
            if (notifyDiary.Diary == null)
            {
                notifyDiary.Diary = new Diary();
            }
            // Order matters: UseMarkdown's setter runs TransMarkdown against the old
            // DiaryContentStr before the new text is assigned, which is why the HTML is reset and
            // rebuilt below.
            UserID = notifyDiary.Diary.UserID;
            DiaryID = notifyDiary.Diary.ID;
            Title = notifyDiary.Diary.Title;
            Time = notifyDiary.Diary.Time;
            UseMarkdown = notifyDiary.Diary.UseMarkdown;
            Weather = notifyDiary.Diary.Weather;
            Location = notifyDiary.Diary.Location;
            Feelings = notifyDiary.Diary.Feelings;
            DiaryContentStr = notifyDiary.DiaryContentStr;
            //将正文转换成Html
            DiaryContentHtml = "";
            // Only saved entries with content get HTML; new entries keep the empty string.
            if (DiaryID > 0)
            {
                if (notifyDiary.Diary.DiaryContent != null && notifyDiary.Diary.DiaryContent.Length != 0)
                {
                    if (notifyDiary.Diary.UseMarkdown)
                    {
                        //如果是markdown，则TransMarkdown
                        TransMarkdown();
                    }
                    else
                    {
                        // Plain entries are UTF-8; content that starts with an RTF header at
                        // position 0 is converted to HTML.
                        string html = Encoding.UTF8.GetString(notifyDiary.Diary.DiaryContent);
                        if (html.IndexOf(@"{\rtf") == 0)
                        {
                            DiaryContentHtml = RtfPipe.Rtf.ToHtml(html);
                        }
                        else
                        {
                            // The newline-then-carriage-return pair is replaced first so it yields
                            // a single break; e.g. "a" followed by that pair and "b" becomes "a<br
                            // />b".
                            DiaryContentHtml = html.Replace("\n\r", "<br />").Replace("\n", "<br />");
                        }
                    }
                }
            }

            //初始化
            _beforeDiary = notifyDiary;
            // The fresh snapshot and cleared flags make HasEdited and Back measure edits from this
            // point.
            _hasDeleted = false;
            _hasSaved = false;
            //如果写新日记
            if (DiaryID == 0)
            {
                // New entries open in edit mode and saved ones in read mode.
                OpenWrite = true;
            }
            else
            {
                OpenWrite = false;
            }
            // Each of these setters runs CalcShow, so visibility ends up reflecting the new field
            // values and both final switch states.
            ShowMore = false;
        }

        /// <summary>
        /// 是否有编辑
        /// </summary>
        private bool HasEdited()
        {
            // Time is not compared, so changing the day alone is not an edit. The text is compared
            // with the snapshot's decoded text, so for an RTF entry its plain-text form is the
            // baseline.
            if (DiaryContentStr != _beforeDiary.DiaryContentStr)
            {
                return true;
            }
            if (Title != _beforeDiary.Diary.Title)
            {
                return true;
            }
            if (UseMarkdown != _beforeDiary.Diary.UseMarkdown)
            {
                return true;
            }
            if (Weather != _beforeDiary.Diary.Weather)
            {
                return true;
            }
            if (Location != _beforeDiary.Diary.Location)
            {
                return true;
            }
            if (Feelings != _beforeDiary.Diary.Feelings)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 返回按钮
        /// </summary>
        public async void Back(Page page)
        {
            // Prompts only when there are edits and the entry was neither saved nor deleted on
            // this page.
            if (!HasEdited())
            {
                return;
            }
            if (_hasDeleted || _hasSaved)
            {
                return;
            }
            bool answer = await Application.Current.MainPage.DisplayAlert("未保存", "检测到日记已修改但未保存，是否保存？", "保存", "不保存");
            if (answer)
            {
                Diary newDiary = await Save();
                if (newDiary == null)
                {
                    // If saving fails, the given page is pushed again so the user is taken back to
                    // it; declining the prompt leaves the navigation as it is.
                    await App.CurrentPage.Navigation.PushAsync(page);
                }
            }
        }
    }

    namespace MetaData
    {
        /// <summary>
        /// Pairs a raw Diary with its decoded text for editing; Title and Time are copied into
        /// properties that raise change notifications.
        /// </summary>
        public class NotifyDiary : GalaSoft.MvvmLight.ObservableObject
        {
            public Diary Diary { get; set; }

            /// <summary>
            /// 标题
            /// </summary>
            private string _title = string.Empty;

            public NotifyDiary(Diary diary)
            {
                // Fill dereferences its argument, so the constructor requires a non-null Diary.
                Fill(diary);
            }

            /// <summary>
            /// 从日记填充实例
            /// </summary>
            public void Fill(Diary diary)
            {
                Diary = diary;
                Title = diary.Title;
                Time = diary.Time;
                //如果是markdown，那么需要转换一下
                if (diary.UseMarkdown)
                {
                    // Markdown bytes are read as UTF-16, matching Save.
                    DiaryContentStr = Encoding.Unicode.GetString(diary.DiaryContent);
                }
                else
                {
                    // Other bytes are read as UTF-8; RTF, detected by its header at position 0, is
                    // reduced to plain text for editing, so saving afterwards stores that plain
                    // text as UTF-8 instead of the RTF.
                    string str = Encoding.UTF8.GetString(diary.DiaryContent);
                    //判断是否含RTF
                    if (str.IndexOf(@"{\rtf") == 0)
                    {
                        DiaryContentStr = RtfPipe.Rtf.ToText(str);
                    }
                    else
                    {
                        DiaryContentStr = str;
                    }
                }
            }

            /// <summary>
            /// 标题
            /// </summary>
            public string Title
            {
                get { return _title; }
                set { Set(ref _title, value); }
            }

            /// <summary>
            /// 时间
            /// </summary>
            private int _time;

            public int Time
            {
                get { return _time; }
                set { Set(ref _time, value); }
            }

            private string _diaryContentStr = string.Empty;

            public string DiaryContentStr
            {
                get { return _diaryContentStr; }
                set { Set(ref _diaryContentStr, value); }
            }
        }
    }
}
