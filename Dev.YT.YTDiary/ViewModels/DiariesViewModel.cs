/*
 * Keeps the logged-in user's diary list for a paged, newest-first view, and loads it one page at a
 * time going back from today. A yyMMdd integer cursor, _timeIndex, marks the next day to load.
 * Pages at or before the newest locally stored date come from SQLite, and later ones come from the
 * server and are then cached locally. Messenger tokens for login, a finished write and a deletion
 * update the list in place, and pull to refresh wipes the local copy and starts again from today.
 * IncreaseDiaries is the single loader: it lets one load run at a time and queues at most one
 * rerun, while HasMoreSqlItems stops paging once the server runs out.
 */
using Dev.Common.Android.Helpers;
using Dev.YT.YTDiary.Common;
using Dev.YT.Common;
using Dev.YT.YTDiary.Common.Models;
using Dev.YT.YTDiary.Helpers;
using Dev.YT.YTDiary.ViewModels.MetaData;
using Dev.YT.YTDiary.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Globalization;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.ViewModels
{
    public class DiariesViewModel : ViewModelBase
    {
        /// <summary>
        /// Latest diary date stored in SQLite for the logged-in user, as a yyMMdd integer;
        /// SetLocalLastTime sets it, and GetMoreDiaries compares it with the cursor to choose local
        /// or server reads.
        /// </summary>
        int _localLastTime;

        private int _timeIndex = int.Parse(DateTime.Now.ToString("yyMMdd", CultureInfo.InvariantCulture)); // 不会随数据添加而改变
        private readonly int _pageSize = 10;

        private ObservableCollection<NotifyDiary> _notifyDiarys = new ObservableCollection<NotifyDiary>();
        public ObservableCollection<NotifyDiary> NotifyDiarys
        {
            get { return _notifyDiarys; }
            set { Set(ref _notifyDiarys, value); }
        }
        /// <summary>
        /// Cleared once the server returns fewer diaries than were asked for. While false, loads
        /// stop and the item-appearing command cannot run; refresh sets it back to true.
        /// </summary>
        private bool _hasMoreSqlItems = true;
        public bool HasMoreSqlItems
        {
            get { return _hasMoreSqlItems; }
            set { Set(ref _hasMoreSqlItems, value); }
        }

        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { Set(ref _isRefreshing, value); }
        }

        private bool _hasLogIn;
        public bool HasLogIn
        {
            get { return _hasLogIn; }
            set { Set(ref _hasLogIn, value); }
        }

        public DiariesViewModel()
        {
            // Handlers are tied to this instance, so they only receive messages sent after
            // construction with the same token and payload type.
            Messenger.Default.Register<object>(this, "LoginSuccess", LoginSuccess);
            Messenger.Default.Register<Diary>(this, "WriteFinish", WriteFinish);
            Messenger.Default.Register<int>(this, "DeleteDiary", DeleteDiary);
        }

        /// <summary>
        /// Removes the first listed diary with the given ID. An ID of 0 is ignored, and an unknown
        /// ID leaves the list unchanged.
        /// </summary>
        private void DeleteDiary(int deleteID)
        {
            if (deleteID == 0)
            {
                return;
            }

            var deleted = NotifyDiarys.Where(diary => diary.Diary.ID == deleteID).FirstOrDefault();
            if (deleted != null)
            {
                NotifyDiarys.Remove(deleted);
            }
        }

        /// <summary>
        /// Merges a saved diary into the list. An existing ID is refilled in place. A diary newer
        /// than some listed one goes before the first older entry, which keeps the newest-first
        /// order. One older than everything shown is appended only when no pages remain, so it
        /// never sits ahead of pages not yet loaded.
        /// </summary>
        private void WriteFinish(Diary newDiary)
        {
            if (NotifyDiarys.Count == 0)
            {
                NotifyDiarys.Add(new NotifyDiary(newDiary));
            }
            else
            {
                var existing = NotifyDiarys.Where(diary => diary.Diary.ID == newDiary.ID);
                if (existing.Count() > 0)
                {
                    existing.First().Fill(newDiary);
                }
                else if (NotifyDiarys.Where(diary => diary.Diary.Time < newDiary.Time).Count() > 0)
                {
                    // insert
                    foreach (NotifyDiary diary in NotifyDiarys)
                    {
                        if (diary.Diary.Time < newDiary.Time)
                        {
                            var index = NotifyDiarys.IndexOf(diary);
                            // Break right after the insert: continuing the foreach over the
                            // changed ObservableCollection would throw.
                            NotifyDiarys.Insert(index, new NotifyDiary(newDiary));
                            break;
                        }
                    }
                }
                else
                {
                    if (HasMoreSqlItems == false)
                    {
                        NotifyDiarys.Add(new NotifyDiary(newDiary));
                    }
                }
            }
        }

        /// <summary>
        /// SetLocalLastTime must run before the first load, because GetMoreDiaries chooses between
        /// SQLite and the server by _localLastTime.
        /// </summary>
        private async void LoginSuccess(object obj)
        {
            HasLogIn = true;
            SetLocalLastTime();
            await IncreaseDiaries();
        }

        public ICommand Refresh
        {
            get { return _refresh = _refresh ?? new RelayCommand(RefreshExecute, CanRefreshExecute); }
        }

        /// <summary>
        /// Besides blocking refresh when no user is logged in, clears IsRefreshing so the pull
        /// indicator does not stay on.
        /// </summary>
        private bool CanRefreshExecute()
        {
            if (UserHelper.LogInUser == null)
            {
                IsRefreshing = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resets the cursor and the list and removes the user's local diaries so everything is
        /// fetched again, then loads the first page. If a load is already running, the
        /// IncreaseDiaries call returns at once after queuing a rerun.
        /// </summary>
        private async void RefreshExecute()
        {
            try
            {
                _timeIndex = int.Parse(DateTime.Now.ToString("yyMMdd", CultureInfo.InvariantCulture));

                NotifyDiarys.Clear();
                HasMoreSqlItems = true;
                using (var helper = new SQLiteDiariesHelper())
                {
                    helper.DeleteAll(UserHelper.LogInUser.ID);
                }
                await IncreaseDiaries();
                IsRefreshing = false;
            }
            catch (Exception ex)
            {
                // Load errors are handled inside IncreaseDiaries, so this catch only sees failures
                // of the earlier steps.
                IsRefreshing = false;
                await Application.Current.MainPage.DisplayAlert("刷新失败", "网络连接错误", "关闭");
                LogHelper.Instance.Log(ex, "刷新错误");
            }
        }

        /// <summary>
        /// Requires a logged-in user; reads the newest stored date for that user into
        /// _localLastTime.
        /// </summary>
        public void SetLocalLastTime()
        {
            using (SQLiteDiariesHelper dHelper = new SQLiteDiariesHelper())
            {
                _localLastTime = dHelper.GetLastTime(UserHelper.LogInUser.ID);
            }
        }

        private bool _isGetDiariesBusy;
        private bool _hasGetDiariesWait;
        public bool IsGetDiariesBusy
        {
            get { return _isGetDiariesBusy; }
            set { Set(ref _isGetDiariesBusy, value); }
        }

        /// <summary>
        /// Appends the next page to the list. A call made while a load runs only sets
        /// _hasGetDiariesWait, so any number of such calls collapse into one rerun after the
        /// current load finishes.
        /// </summary>
        private async Task IncreaseDiaries()
        {
            if (IsGetDiariesBusy)
            {
                _hasGetDiariesWait = true;
                return;
            }

            if (HasMoreSqlItems == false)
            {
                return;
            }

            IsGetDiariesBusy = true;
            try
            {
                var timeIndex = _timeIndex;
                var diaries = await GetMoreDiaries();
                // A pull to refresh moved the cursor back to today while this page loaded, so the
                // page is stale; the rerun that the refresh asked for loads the first page.
                if (_timeIndex != timeIndex)
                {
                    HasMoreSqlItems = true;
                    return;
                }

                if (diaries.Count > 0)
                {
                    // Moves the cursor to the day before the oldest diary received, so the next
                    // page starts after it. For example, 240310 becomes 240309 and 240301 becomes 240229.
                    _timeIndex = TimeFormateHelper.GetTime(TimeFormateHelper.GetDateTime(diaries[diaries.Count - 1].Time).AddDays(-1));
                }

                foreach (var diary in diaries)// 完成数据的显示
                {
                    NotifyDiarys.Add(new NotifyDiary(diary));
                }
            }
            catch (Exception ex)
            {
                PopupHelper.ShowError(ex, "IncreaseDiaries");
                LogHelper.Instance.Log(ex, "IncreaseDiaries");
            }
            finally
            {
                // The busy flag is cleared before the rerun; otherwise the rerun would see it set
                // and only queue itself again.
                IsGetDiariesBusy = false;
                if (_hasGetDiariesWait)
                {
                    _hasGetDiariesWait = false;
                    await IncreaseDiaries();
                }
            }
        }

        /// <summary>
        /// Picks the source for the next page from the cursor and _localLastTime and returns the
        /// diaries without moving the cursor; IncreaseDiaries moves it.
        /// </summary>
        private async Task<List<Diary>> GetMoreDiaries()
        {
            List<Diary> diaries;
            if (_localLastTime >= _timeIndex)
            {
                // 显示在SQLite中的数据，显示数据数量与_pageSize相同
                using (SQLiteDiariesHelper dHelper = new SQLiteDiariesHelper())
                {
                    diaries = dHelper.GetDiaries(_timeIndex, _pageSize, UserHelper.LogInUser.ID);
                }
                if (diaries.Count == 0)
                {
                    // 如果SQLite中没有数据，可能是存在服务器日记没有上传至本地，直接从服务器上拉取
                    diaries = await GetDiariesFromServer();
                }
            }
            else
            {
                // 当前时间索引晚于本地存储的最后时间，这段时间的日记需要从服务器拉取
                var deltaTime = TimeFormateHelper.GetDateTime(_timeIndex) - TimeFormateHelper.GetDateTime(_localLastTime);
                // For example, a cursor of 240310 and a local last time of 240305 differ by 5
                // days, and 5 + 1 is below the page size of 10, so only 5 diaries are requested.
                // At 240314 the difference is 9 days and 9 + 1 reaches 10, so a full page is
                // requested.
                if (deltaTime.Days + 1 >= _pageSize)
                {
                    // 相差的天数足够一页，直接从服务器拉取一页
                    diaries = await GetDiariesFromServer();
                }
                else
                {
                    // 只从服务器拉取相差天数内的日记
                    diaries = await GetDiariesFromServer(deltaTime.Days);
                }
            }

            return diaries;
        }

        /// <summary>
        /// A count of -1, the default, means one full page. A failed API result becomes an
        /// exception, which IncreaseDiaries catches.
        /// </summary>
        private async Task<List<Diary>> GetDiariesFromServer(int count = -1)
        {
            // 先检查是否还有未获取的日记
            if (HasMoreSqlItems == false)
            {
                return new List<Diary>();
            }

            if (count == -1)
            {
                count = _pageSize;
            }
            var result = await DiaryApi.GetDiaries(_timeIndex, count);
            if (!result.Success)
            {
                throw new Exception(result.Message);
            }

            var diaries = result.Value;
            if (diaries.Count > 0)
            {
                using (SQLiteDiariesHelper dHelper = new SQLiteDiariesHelper())
                {
                    dHelper.InsertOrReplace(diaries);
                }
            }

            // A short page means the server has no older diaries, which ends paging. For example,
            // asking for 10 and receiving 7 sets HasMoreSqlItems to false.
            if (diaries.Count < count)
            {
                HasMoreSqlItems = false;
            }

            return diaries;
        }

        private RelayCommand<ItemVisibilityEventArgs> _itemAppearing;
        public ICommand ItemAppearing
        {
            get
            {
                // Loads the next page when the last listed item appears, matching the item by
                // reference. The can-execute check stops loading once the end is reached.
                return _itemAppearing = _itemAppearing ?? new RelayCommand<ItemVisibilityEventArgs>(
                    async args =>
                    {
                        if (args.Item == NotifyDiarys[NotifyDiarys.Count - 1])
                        {
                            await IncreaseDiaries();
                        }
                    },
                    args =>
                    {
                        return (HasMoreSqlItems);
                    });
            }
        }

        /// <summary>
        /// Created lazily by the Refresh getter.
        /// </summary>
        private RelayCommand _refresh;
        private RelayCommand _add;
        public ICommand Add
        {
            get
            {
                // Ignored before login. If the first listed diary is dated today in yyMMdd form,
                // for example 240310, that diary opens for editing; otherwise the page opens with
                // null for a new entry.
                return _add = _add ?? new RelayCommand(() =>
                {
                    if (HasLogIn == false)
                    {
                        return;
                    }
                    if (NotifyDiarys.Count > 0 && NotifyDiarys[0].Time.ToString() == DateTime.Now.ToString("yyMMdd", CultureInfo.InvariantCulture))
                    {
                        App.CurrentPage.Navigation.PushAsync(new WritePage(NotifyDiarys[0]));
                    }
                    else
                    {
                        App.CurrentPage.Navigation.PushAsync(new WritePage(null));
                    }
                });
            }
        }

        private RelayCommand<ItemTappedEventArgs> _itemTapped;
        public ICommand ItemTapped
        {
            get
            {
                return _itemTapped = _itemTapped ?? new RelayCommand<ItemTappedEventArgs>(
                    args =>
                    {
                        // An item that is not a NotifyDiary gives null, the same argument Add
                        // passes for a new entry.
                        NotifyDiary notifyDiary = args.Item as NotifyDiary;
                        App.CurrentPage.Navigation.PushAsync(new WritePage(notifyDiary));
                    });
            }
        }
    }
}
