/*
 * Shows the diaries of the user's connected partner as an endless list, and handles inviting a
 * partner. On construction it asks the server whether a mutual connection exists, and if so stores
 * the partner's ID and loads the first page. Pages come through GetMoreDiary. It reads from the
 * local SQLite cache when the cursor _timeIndex is at or before the cache time from GetLastTime,
 * and otherwise asks the server, whose results are written back into the cache. A busy flag and a
 * pending-rerun flag serialise page loads. Refresh, the close message and new connections reset
 * the cursor and the list.
 */
using Dev.Common.Android.Helpers;
using Dev.YT.Common;
using Dev.YT.YTDiary.Common;
using Dev.YT.YTDiary.Common.Models;
using Dev.YT.YTDiary.Helpers;
using Dev.YT.YTDiary.ViewModels.MetaData;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Globalization;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.ViewModels
{
    public class DiariesConnectionViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Paging cursor in the form TimeFormateHelper.GetTime produces; each page starts from it,
        /// and after each page it moves to the day before the oldest item returned.
        /// </summary>
        private int _timeIndex = TimeFormateHelper.GetTime(DateTime.Now);
        /// <summary>
        /// Used as the page size for cache reads and default server requests, and as the day
        /// threshold that chooses a full server page or a partial one.
        /// </summary>
        private readonly int _pageSize = 10;

        public ObservableCollection<NotifyDiary> NotifyDiarys { get; } = new ObservableCollection<NotifyDiary>();

        /// <summary>
        /// 该时间之前有更多日记
        /// </summary>
        private bool _hasMoreSqlItems = true;

        /// <summary>
        /// Cache time for the current AnotherID, read by SetLocalLastTime; compared with _timeIndex
        /// to choose between cache and server.
        /// </summary>
        private int _localLastTime;

        private bool _haveConnected = false;
        /// <summary>
        /// SetLocalLastTime runs before Load, while AnotherID is still 0; Load reads the cache time
        /// again once the partner's ID is known.
        /// </summary>
        public DiariesConnectionViewModel()
        {
            SetLocalLastTime();
            Load();

            // ConnectionDetailViewModel sends this after the connection has been deleted on the
            // server.
            Messenger.Default.Register<object>(this, "CloseDiariesConnection", CloseDiariesConnection);
        }

        public bool HasLogIn
        {
            get { return true; }
        }

        public bool HaveConnected
        {
            get { return _haveConnected; }
            set { Set(ref _haveConnected, value); }
        }

        public bool HasMoreSqlItems { get => _hasMoreSqlItems; set => Set(ref _hasMoreSqlItems, value); }

        private bool _isRefreshing;

        public bool IsRefreshing { get => _isRefreshing; set => Set(ref _isRefreshing, value); }

        private int _anotherID;

        public int AnotherID { get => _anotherID; set => Set(ref _anotherID, value); }

        #region 发送邀请

        private string _sendAccount = "";

        public string SendAccount { get => _sendAccount; set => Set(ref _sendAccount, value); }

        private bool _isSendingInvitation = false;

        public bool IsSendingInvitation { get => _isSendingInvitation; set => Set(ref _isSendingInvitation, value); }

        #endregion

        /// <summary>
        /// Returns the page to its unconnected state: the cache time is reread with AnotherID 0,
        /// and the cursor goes back to now, so a later connection starts from the newest diaries.
        /// </summary>
        private void CloseDiariesConnection(object obj)
        {
            HaveConnected = false;
            AnotherID = 0;
            NotifyDiarys.Clear();
            SetLocalLastTime();

            HasMoreSqlItems = true;
            _timeIndex = TimeFormateHelper.GetTime(DateTime.Now);
        }

        /// <summary>
        /// A value of 0 means no mutual connection. On failure the error is shown and logged, and
        /// the page stays unconnected.
        /// </summary>
        private async void Load()
        {
            try
            {
                var anotherResult = await DiaryApi.ExistDiaryConnectionTogether();
                if (anotherResult.Success)
                {
                    if (anotherResult.Value == 0)
                    {
                        AnotherID = 0;
                        return;
                    }

                    // Any nonzero value is the partner's user ID.
                    await Load(anotherResult.Value);
                }
                else
                {
                    AnotherID = 0;
                    // An unsuccessful result is sent to the catch, so it gets the same dialog and
                    // log entry as a network exception.
                    throw new Exception();
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("错误", "网络连接错误", "关闭");
                LogHelper.Instance.Log(ex, "Load");
            }
        }

        /// <summary>
        /// AnotherID must be set before SetLocalLastTime so the cache time is read for this
        /// partner, and both must be set before GetMoreDiary uses them. Called from the startup
        /// check and when an invitation finds that the other side has already invited back.
        /// </summary>
        private async Task Load(int anotherID)
        {
            AnotherID = anotherID;
            SetLocalLastTime();
            HaveConnected = true;

            await GetMoreDiary();
        }

        private RelayCommand _refresh;
        public ICommand Refresh => _refresh ?? (_refresh = new RelayCommand(RefreshExecute, CanRefreshExecute));

        private bool CanRefreshExecute()
        {
            // Also stops the refresh spinner, because a disabled command never reaches
            // RefreshExecute to clear it.
            if (UserHelper.LogInUser == null || AnotherID == 0)
            {
                IsRefreshing = false;
                return false;
            }

            return true;
        }

        private async void RefreshExecute()
        {
            try
            {
                _timeIndex = int.Parse(DateTime.Now.ToString("yyMMdd", CultureInfo.InvariantCulture));
                NotifyDiarys.Clear();
                // Restoring HasMoreSqlItems lets GetDiariesFromServer ask the server again after
                // the end had been reached.
                HasMoreSqlItems = true;

                await GetMoreDiary();

                IsRefreshing = false;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("刷新失败", "网络连接错误", "关闭");
                LogHelper.Instance.Log(ex, "刷新错误");
            }
        }

        /// <summary>
        /// Reads the cache time for whatever AnotherID holds now, so it has to be called again
        /// after AnotherID changes.
        /// </summary>
        public void SetLocalLastTime()
        {
            using (SQLiteDiariesHelper db = new SQLiteDiariesHelper())
            {
                _localLastTime = db.GetLastTime(AnotherID);
            }
        }

        private bool _isGetDiariesBusy;

        public bool IsGetDiariesBusy { get => _isGetDiariesBusy; set => Set(ref _isGetDiariesBusy, value); }

        private bool _hasGetDiariesWait;

        private async Task GetMoreDiary()
        {
            // An overlapping call does not queue on its own: it only sets a flag, and the running
            // call reruns once in its finally, so any number of overlapping calls collapse into
            // one extra load.
            if (IsGetDiariesBusy)
            {
                _hasGetDiariesWait = true;
                return;
            }

            IsGetDiariesBusy = true;

            try
            {
                // Snapshot of the cursor, compared after the awaits to detect a refresh or close
                // that moved it.
                var timeIndex = _timeIndex;
                List<Diary> items;

                if (_localLastTime >= _timeIndex)
                {
                    using (var db = new SQLiteDiariesHelper())
                    {
                        // When the cursor is at or before the cache time, the page comes from
                        // SQLite for this partner; an empty result falls back to the server.
                        items = db.GetDiaries(_timeIndex, _pageSize, AnotherID);
                    }

                    if (items.Count == 0)
                    {
                        items = await GetDiariesFromServer();
                    }
                }
                else
                {
                    var dateInterval = TimeFormateHelper.GetDateTime(_timeIndex) - TimeFormateHelper.GetDateTime(_localLastTime);
                    // When the cursor is newer than the cache time, the gap decides how much to
                    // ask for. A 12-day gap gives 12 + 1 = 13 ≥ 10, so a full page of 10 is
                    // requested. A 3-day gap gives 4 < 10, so 3 diaries are requested.
                    if (dateInterval.Days + 1 >= _pageSize)
                    {
                        //全部从服务器获得
                        items = await GetDiariesFromServer();
                    }
                    else
                    {
                        items = await GetDiariesFromServer(dateInterval.Days);
                    }
                }

                // A pull to refresh moved the cursor back to today while this page loaded, so the
                // page is stale; the rerun that the refresh asked for loads the first page.
                if (_timeIndex != timeIndex)
                {
                    HasMoreSqlItems = true;
                    return;
                }

                // An empty page leaves the cursor where it is.
                if (items.Count > 0)
                {
                    // Assumes items come newest first, so the last item is the oldest; the next
                    // page starts the day before it.
                    _timeIndex = TimeFormateHelper.GetTime(TimeFormateHelper.GetDateTime(items[items.Count - 1].Time).AddDays(-1));
                }

                foreach (var diary in items)
                {
                    NotifyDiarys.Add(new NotifyDiary(diary));
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("错误", "网络连接错误", "关闭");
                LogHelper.Instance.Log(ex, "GetMoreDiary");
            }
            finally
            {
                // Runs after success, a stale result and an error alike, so the flag is released
                // before the pending rerun starts.
                IsGetDiariesBusy = false;

                if (_hasGetDiariesWait)
                {
                    _hasGetDiariesWait = false;
                    // The rerun uses the cursor as it stands now, for example today's after a
                    // refresh.
                    await GetMoreDiary();
                }
            }
        }

        /// <summary>
        /// 需要自锁
        /// </summary>
        private async Task<List<Diary>> GetDiariesFromServer(int count = -1)
        {
            // After the server has returned a short page, no more requests are made until a
            // refresh or the close message sets HasMoreSqlItems back to true. Only GetMoreDiary
            // calls this, and it holds IsGetDiariesBusy.
            if (!HasMoreSqlItems)
            {
                return new List<Diary>();
            }

            if (count == -1)
            {
                count = _pageSize;
            }

            // A failed result throws, so GetMoreDiary shows its error dialog and adds nothing to
            // the list.
            var result = await DiaryApi.GetConnectionDiaries(AnotherID, _timeIndex, count);
            if (!result.Success)
            {
                throw new Exception();
            }

            var items = result.Value;
            if (items.Count > 0)
            {
                using (var db = new SQLiteDiariesHelper())
                {
                    // Server results are stored in the SQLite cache before they are shown.
                    db.InsertOrReplace(items);
                }
            }

            // A page shorter than requested means the server has nothing older: asking for 10 and
            // getting 7 sets HasMoreSqlItems to false.
            if (items.Count < count)
            {
                HasMoreSqlItems = false;
            }

            return items;
        }

        private RelayCommand<ItemVisibilityEventArgs> _itemAppearing;
        public ICommand ItemAppearing => _itemAppearing ?? (_itemAppearing = new RelayCommand<ItemVisibilityEventArgs>(async (args) =>
        {
            // The next page loads only when the last item in the list scrolls into view; the
            // can-execute delegate stops this once HasMoreSqlItems is false.
            if (args.Item == NotifyDiarys[NotifyDiarys.Count - 1])
            {
                await GetMoreDiary();
            }
        }, (args) => HasMoreSqlItems));

        private RelayCommand<ItemTappedEventArgs> _itemTapped;
        public ICommand ItemTapped => _itemTapped ?? (_itemTapped = new RelayCommand<ItemTappedEventArgs>((args) =>
        {
            App.CurrentPage.Navigation.PushAsync(new Views.WritePage(args.Item as NotifyDiary));
        }));

        private RelayCommand _sendInvitation;
        public ICommand SendInvitation => _sendInvitation ?? (_sendInvitation = new RelayCommand(async () =>
        {
            // Blocks double taps while a request is in flight; the finally clears the flag on
            // every exit, including the early returns.
            if (IsSendingInvitation)
            {
                return;
            }

            IsSendingInvitation = true;

            try
            {
                // The trimmed account must be an email or a phone number; isEmail also picks the
                // wording of the later messages.
                var isEmail = UserHelper.IsEmail(SendAccount.Trim());
                var isPhoneNumber = UserHelper.IsPhoneNumber(SendAccount.Trim());
                if (!isEmail && !isPhoneNumber)
                {
                    PopupHelper.ShowError("格式不正确");
                    return;
                }

                // Compared with both the logged-in user's email and phone number.
                if (SendAccount.Trim() == UserHelper.LogInUser.Email || SendAccount.Trim() == UserHelper.LogInUser.PhoneNumber)
                {
                    PopupHelper.ShowError("不能邀请自己");
                    return;
                }

                var result = await DiaryApi.AddDiaryConnection(SendAccount.Trim());

                if (result.Success)
                {
                    // 0 means the invitation was recorded but the other side has not invited back;
                    // the user may then have the server send an email or SMS notice.
                    if (result.Value == 0)
                    {
                        var isSendNotify = await Application.Current.MainPage.DisplayAlert("邀请成功", "希望同时以" + (isEmail ? "邮件" : "短信") + "的形式通知对方吗？", "通知", "不通知");
                        if (isSendNotify)
                        {
                            await DiaryApi.SendShareNotify(SendAccount.Trim());
                            if (isEmail)
                            {
                                await Application.Current.MainPage.DisplayAlert("发送成功", "已向对方发送了邮件通知，如果对方也向您发起邀请，则打开“平行时空”。如果没收到邮件，请检查垃圾箱", "确定");
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("发送成功", "已向对方发送了短信通知，如果对方也向您发起邀请，则打开“平行时空”", "确定");
                            }
                        }

                        SendAccount = "";
                        return;
                    }
                    else
                    {
                        SendAccount = "";

                        // A nonzero value is the partner's ID, meaning both sides have invited
                        // each other, so the page switches straight to the connected state.
                        await Load(result.Value);
                        return;
                    }
                }

                // -3 is the server's answer for an account that does not exist; any other failure
                // reaches the catch as a connection error.
                if (result.Code == -3)
                {
                    await Application.Current.MainPage.DisplayAlert("邀请失败", "不存在该" + (isEmail ? "邮箱" : "手机") + "账号。", "确定");
                    return;
                }

                throw new Exception(result.Message);
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert("邀请失败", "服务器连接失败", "确定");
            }
            finally
            {
                IsSendingInvitation = false;
            }
        }));

        private RelayCommand _moreCommand;
        public ICommand MoreCommand => _moreCommand ?? (_moreCommand = new RelayCommand(() =>
        {
            if (!HaveConnected)
            {
                return;
            }

            // Opens the partner detail page, whose close action sends the message this class
            // listens for.
            App.CurrentPage.Navigation.PushAsync(new Views.ConnectionDetailPage(AnotherID));
        }));
    }
}
