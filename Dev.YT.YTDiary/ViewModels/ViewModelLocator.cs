/*
 * Sets up MVVM Light's SimpleIoc container as the service locator and exposes each view model
 * through it. The static constructor runs before the first instance is made or a static member is
 * used. It points ServiceLocator at SimpleIoc.Default and registers all fifteen view model types.
 * Each property asks the container for its type without a key, so every read returns the same
 * shared instance, created on first request. Unregister removes the same fifteen types, and
 * Register must run again before the properties are used, since the container then no longer knows
 * those types.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace Dev.YT.YTDiary.ViewModels
{
    public class ViewModelLocator
    {
        static ViewModelLocator()
        {
            // Set before Register so code that resolves through ServiceLocator.Current uses this
            // same container.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            Register();
        }

        /// <summary>
        /// Registers each view model type without a factory, so the container builds it with its
        /// constructor when it is first requested. Being public, it can restore the registrations
        /// after Unregister.
        /// </summary>
        public static void Register()
        {
            SimpleIoc.Default.Register<MainPageViewModel>();
            SimpleIoc.Default.Register<LoginViewModel>();
            // DiariesViewModel subscribes to its messages in its constructor. It therefore hears
            // nothing until this registration is first resolved, for example through the Diaries
            // property.
            SimpleIoc.Default.Register<DiariesViewModel>();
            SimpleIoc.Default.Register<WritePageViewModel>();
            SimpleIoc.Default.Register<MenuPageViewModel>();
            SimpleIoc.Default.Register<UserInfoViewModel>();
            SimpleIoc.Default.Register<EditUserNameViewModel>();
            SimpleIoc.Default.Register<EditEmailViewModel>();
            SimpleIoc.Default.Register<EditPhoneNumberViewModel>();
            SimpleIoc.Default.Register<DiariesConnectionViewModel>();
            SimpleIoc.Default.Register<EditPasswordViewModel>();
            SimpleIoc.Default.Register<EditAvatarViewModel>();
            SimpleIoc.Default.Register<AboutViewModel>();
            SimpleIoc.Default.Register<SignupViewModel>();
            SimpleIoc.Default.Register<ConnectionDetailViewModel>();
        }

        /// <summary>
        /// Drops each registration together with the instance the container cached for it, in the
        /// same order as Register.
        /// </summary>
        public static void Unregister()
        {
            SimpleIoc.Default.Unregister<MainPageViewModel>();
            SimpleIoc.Default.Unregister<LoginViewModel>();
            SimpleIoc.Default.Unregister<DiariesViewModel>();
            SimpleIoc.Default.Unregister<WritePageViewModel>();
            SimpleIoc.Default.Unregister<MenuPageViewModel>();
            SimpleIoc.Default.Unregister<UserInfoViewModel>();
            SimpleIoc.Default.Unregister<EditUserNameViewModel>();
            SimpleIoc.Default.Unregister<EditEmailViewModel>();
            SimpleIoc.Default.Unregister<EditPhoneNumberViewModel>();
            SimpleIoc.Default.Unregister<DiariesConnectionViewModel>();
            SimpleIoc.Default.Unregister<EditPasswordViewModel>();
            SimpleIoc.Default.Unregister<EditAvatarViewModel>();
            SimpleIoc.Default.Unregister<AboutViewModel>();
            SimpleIoc.Default.Unregister<SignupViewModel>();
            SimpleIoc.Default.Unregister<ConnectionDetailViewModel>();
        }

        public MainPageViewModel MainPage
        {
            get
            {
                return SimpleIoc.Default.GetInstance<MainPageViewModel>();
            }
        }
        public LoginViewModel Login
        {
            get
            {
                return SimpleIoc.Default.GetInstance<LoginViewModel>();
            }
        }
        /// <summary>
        /// The diary list and paging cursor live in this shared instance, so they persist across
        /// reads of the property until Unregister removes it.
        /// </summary>
        public DiariesViewModel Diaries
        {
            get
            {
                return SimpleIoc.Default.GetInstance<DiariesViewModel>();
            }
        }
        public WritePageViewModel Write
        {
            get
            {
                return SimpleIoc.Default.GetInstance<WritePageViewModel>();
            }
        }
        public MenuPageViewModel MenuPage
        {
            get
            {
                return SimpleIoc.Default.GetInstance<MenuPageViewModel>();
            }
        }
        public UserInfoViewModel UserInfo
        {
            get
            {
                return SimpleIoc.Default.GetInstance<UserInfoViewModel>();
            }
        }
        public EditUserNameViewModel EditUserName
        {
            get
            {
                return SimpleIoc.Default.GetInstance<EditUserNameViewModel>();
            }
        }
        public EditEmailViewModel EditEmail
        {
            get
            {
                return SimpleIoc.Default.GetInstance<EditEmailViewModel>();
            }
        }
        public EditPhoneNumberViewModel EditPhoneNumber
        {
            get
            {
                return SimpleIoc.Default.GetInstance<EditPhoneNumberViewModel>();
            }
        }
        public DiariesConnectionViewModel DiariesConnection
        {
            get
            {
                return SimpleIoc.Default.GetInstance<DiariesConnectionViewModel>();
            }
        }
        public EditPasswordViewModel EditPassword
        {
            get
            {
                return SimpleIoc.Default.GetInstance<EditPasswordViewModel>();
            }
        }
        public EditAvatarViewModel EditAvatar
        {
            get
            {
                return SimpleIoc.Default.GetInstance<EditAvatarViewModel>();
            }
        }
        public AboutViewModel About
        {
            get
            {
                return SimpleIoc.Default.GetInstance<AboutViewModel>();
            }
        }
        public SignupViewModel Signup
        {
            get
            {
                return SimpleIoc.Default.GetInstance<SignupViewModel>();
            }
        }
        public ConnectionDetailViewModel ConnectionDetail
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ConnectionDetailViewModel>();
            }
        }
    }
}
