/*
 * Shows a titled list of settings items with an optional action button under it, and tracks at
 * most one child page opened from it. Init fills the bound collection and sets up the button,
 * whose callback receives this page so the caller can push children or update values. Tapping a
 * row clears the selection and passes the item to ItemTapped. NavigationPushAsync records the
 * pushed page so connection changes reach it through UpdateConnect, and when this page appears
 * again the recorded child is disposed and cleared, which allows the next push.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace JalroLioPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigurationSubPage : BaseEditPage
    {
        public ObservableCollection<ConfigurationCellItem> SubConfigurationCellItems { get; set; }

        /// <summary>
        /// Public delegate field; while it is null, row taps do nothing beyond clearing the
        /// selection.
        /// </summary>
        public Action<ConfigurationCellItem> ItemTapped;
        public ConfigurationSubPage()
        {
            InitializeComponent();
            SubConfigurationCellItems = new ObservableCollection<ConfigurationCellItem>();
        }

        BaseEditPage _childPage;
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reappearing means the user came back from the child, so it is released here and the
            // slot is freed for NavigationPushAsync.
            if (_childPage != null)
            {
                _childPage.Dispose();
                _childPage = null;
            }
        }

        public override void UpdateConnect(bool isConnect)
        {
            _childPage?.UpdateConnect(isConnect);
        }



        /// <summary>
        /// Items are appended, not replaced, so calling Init twice leaves both lists' entries in
        /// the collection.
        /// </summary>
        public void Init(string title, IList<ConfigurationCellItem> list, string textButton, Action<BaseEditPage> clickButton)
        {
            if (list != null)
            { 
                for (int i = 0; i < list.Count; i++)
                {
                    SubConfigurationCellItems.Add(list[i]);
                }
            }

            listView.BindingContext = this;

            Title = title;
            if (clickButton != null)
            {
                abAction.IsVisible = true;
                abAction.TextButton = textButton;
                abAction.callback =  () =>
                {
                    clickButton(this);
                };
                // A 60-unit row shows the button; the else branch collapses the row to height 0 as
                // well as hiding the button.
                rButtonAction.Height = new GridLength(60);
            }
            else
            {
                abAction.IsVisible = false;
                rButtonAction.Height = new GridLength(0);
            }
        }

        public void Init(string title, IList<ConfigurationCellItem> list)
        {
            Init(title, list, string.Empty, null);
        }

        public ConfigurationCellItem UpdateValueCell(ConfigurationCellItem configurationCell, string valueCell)
        {
            return ConfigurationCellItem.UpdateValueCell(SubConfigurationCellItems, configurationCell, valueCell);
        }

        public ConfigurationCellItem UpdateValueCell(ConfigurationCellItem configurationCell, string valueCell, bool isValid)
        {
            return ConfigurationCellItem.UpdateValueCell(SubConfigurationCellItems, configurationCell, valueCell, isValid);
        }

        public void NavigationPushAsync(BaseEditPage contentPage)
        {
            // A push while a child is still recorded is ignored, so it guards against opening two
            // children; the slot is cleared only in OnAppearing.
            if (_childPage == null)
            {
                _childPage = contentPage;
                // PushAsync is not awaited, so this method returns before the navigation finishes.
                this.Navigation.PushAsync(_childPage);
            }
        }

        public void ShowAlertDialog(string message, string title)
        {
            MauiLibrary.ManagerUserDialogs.UserDialogsInstanceAlert(message, title);
        }
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Resetting the selection keeps the row from staying highlighted and lets the same row
            // be tapped again.
            listView.SelectedItem = null;
            if (e.Item is ConfigurationCellItem configurationCellItem)
            {
                ItemTapped?.Invoke(configurationCellItem);
            }
        }
    }
}
