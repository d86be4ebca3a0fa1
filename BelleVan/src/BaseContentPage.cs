/*
 * Provides a base page for screens that work with one Bluetooth device: it holds the device and
 * its sensor settings, tracks a child page and a child edit page, and pushes pages onto the
 * navigation stack with logging. NavigationPushAsync<T> creates a child, initializes it with this
 * page's device and settings or with a caller's callback, records it and pushes it. When this page
 * appears again, or is disposed, any recorded child is disposed and dropped. That clearing is what
 * allows the generic push to create another child later.
 */
using System;
using System.Threading.Tasks;
using BelleVan.Classes;
using MauiLibrary.Logs;
using JalroLio;
using JalroLio.Devices;
using JalroLio.Events;
using JalroLioPages;

namespace BelleVan
{
    public class BaseContentPage : ContentPage, IDisposable, IBaseBlePage
    {
        /// <summary>
        /// Set by the first Dispose call, so later calls do no further work.
        /// </summary>
        protected bool _disposable = false;
        protected bool _isAppearing = false;
        /// <summary>
        /// Base code only initializes this flag; subclasses such as ConfigurationPage update it
        /// from connection events.
        /// </summary>
        protected bool _isConnect = true;
        protected BaseContentPage _childPage;
        protected BaseEditPage _childEditPage;
        protected BaseDeviceBle _deviceBle;
        protected IndividualSensorSettings _individualSensorSettings;



        public BaseDeviceBle DeviceBlePage
        {
            get { return _deviceBle; }
        }

        /// <summary>
        /// Stores the device and settings that this page and any child created by
        /// NavigationPushAsync&lt;T&gt; without a callback share.
        /// </summary>
        internal virtual void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings)
        {
            _deviceBle = deviceBle;
            _individualSensorSettings = individualSensorSettings;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            _isAppearing = true;
            // Returning to this page after a child was shown disposes and forgets that child,
            // which re-enables the guarded push in NavigationPushAsync<T>.
            ClearChildPage();
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _isAppearing = false;
        }


        protected virtual void ClearChildPage()
        {
            if (_childPage != null)
            {
                _childPage.Dispose();
                // Logging uses the child's type name and runs before the field is nulled.
                LogUtility.NavigationLogging(_childPage.GetType().Name, this, ChangeUiActionType.ClearChild);
                _childPage = null;
            }
            if (_childEditPage != null)
            {
                _childEditPage.Dispose();
                LogUtility.NavigationLogging(_childEditPage.GetType().Name, this, ChangeUiActionType.ClearChild);
                _childEditPage = null;
            }
        }


        public virtual void Dispose()
        {
            if (!_disposable)
            {
                _disposable = true;
                ClearChildPage();
            }
        }


        protected void NavigationPushAsync(Page contentPage)
        {
            // The push is not awaited; the continuation runs on the synchronization context
            // captured here and logs either the failure message or a success entry.
            Navigation
                .PushAsync(contentPage)
                .ContinueWith
                (
                    resPush =>
                    {
                        AggregateException ex = resPush.Exception;
                        if (ex != null)
                        {
                            LogUtility.NavigationLogging(contentPage.GetType().Name, this, ChangeUiActionType.Push, ex.Message);
                        }
                        else
                        {
                            // Pages that do not implement IBaseBlePage give null here, so the
                            // device name is logged as null.
                            IBaseBlePage page = contentPage as IBaseBlePage;
                            LogUtility.NavigationLogging(contentPage.GetType().Name, this, ChangeUiActionType.Push, page?.DeviceBlePage.NameLLS, LogCommentType.Info);
                        }
                    },
                    TaskScheduler.FromCurrentSynchronizationContext()
                );
        }


        protected void NavigationPushAsync<T>(Action<T>? init = null) where T : BaseContentPage, new()
        {
            // While a child is recorded, further calls do nothing, which ignores repeated taps.
            if (_childPage == null)
            {
                T page = new T();
                if (init != null)
                {
                    // A supplied callback replaces the default Init entirely, so it must set up
                    // the page itself.
                    init(page);
                }
                else
                {
                    page.Init(_deviceBle, _individualSensorSettings);
                }
                _childPage = page;
                NavigationPushAsync(page);
            }
        }
    }
}
