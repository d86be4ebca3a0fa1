/*
 * Builds the application's flyout shell: a side menu whose commands open settings, firmware and
 * info pages, plus the dialogs driven by NFC sensor events. The constructor fills MainMenuItems,
 * binds the list to it, and registers a listening callback that swaps the NFC item between enabled
 * and disabled. When NFC is supported, it also attaches the event handlers. A GetEepromGaltevio
 * read stores the sensor's serial name, eight-digit serial and saved individual settings, and the
 * later write-result and password-error handlers and their dialog callbacks act on those fields.
 * Menu pages open one at a time through ShowMenuPage, which disables the flyout until the page
 * disappears.
 */
using Acr.UserDialogs;
using BelleVan.Classes;
using BelleVan.MainMenu;
using BelleVan.Pages.PopupPages;
using BelleVan.Resources.Strings;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using MauiLibrary;
using MauiLibraryNfc.CoreGaltevio;
using JalroLio;
using JalroLioPages;
using System.Collections.ObjectModel;

namespace BelleVan;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AppShell : Shell
{
	/// <summary>
	/// Index 0 is the NFC entry. The constructor and the listening callback replace that slot with
	/// a new item rather than editing it, so moving the NFC item elsewhere in the list would break
	/// its enable and disable handling.
	/// </summary>
	public ObservableCollection<MainMenuItem> MainMenuItems { get; set; }
	/// <summary>
	/// Page opened from the menu, or null. While it is set, ShowMenuPage ignores further menu taps.
	/// </summary>
	private ContentPage _lastCallPage = null;

	//Nfc
	private IndividualSensorSettings _individualSettingsNfc;
	/// <summary>
	/// Non-null only while the reset-password popup is open, so a second forgot-password tap does
	/// not open another one.
	/// </summary>
	private ResetPassworNfcPage _resetPassworNfcPage = null;
	private string _serialNameNfc;
	private string _serialNumber8DigitNfc;

	/// <summary>
	/// Returned by NfcGaltevioService.Init. Its IsSupported value decides whether the NFC handlers
	/// are attached at all.
	/// </summary>
	private readonly ManagerNfcEvent _managerNfcEvent;

	public AppShell()
	{
		{		
			InitializeComponent();

			Color textColor = Colors.White;
			Color nfcDisable = Colors.White;

			// Without application resources both colours stay white.
			if (Application.Current?.Resources is ResourceDictionary d)
			{
				// These casts throw if either key is missing or does not hold a Color.
				textColor = (Color)d["TextColor"];
				nfcDisable = (Color)d["NfcDisable"];
			}

			// This one command object is reused every time the NFC item is rebuilt. If Start
			// returns false, a toast asks the user to activate NFC.
			var commandNfc = new Command(() =>
			{
				if (!NfcGaltevioService.Start())
				{
					PrineraUtility.ShowToast(AGResources.StringActivateNFC);
				}
			});

			ImageSource imageSourceNfc = "menu_nfc.png";

			//Set list of 'side' menu items
			this.MainMenuItems = new()
			{
				new MainMenuItem(imageSourceNfc, AGResources.StringSensorActivationNfc.ToUpper(),
				textColor, commandNfc),

				new MainMenuItem("menu_type_devices.png", AGResources.StringTypeOfDevices.ToUpper(),
				textColor, new Command(() =>
				{
					var editCheckListPage = new EditCheckListPage();
					editCheckListPage.Init(PRINERAStringConst.ArrayTypeDevices,
						(int)SettingsClass.GetTypeDevicesList(), AGResources.StringTypeOfDevices,
						AGResources.StringSelectTypeDeviceComment);

					editCheckListPage.changeCheckItem = new EditCheckListPage.ChangeCheckItem(check =>
					{
						SettingsClass.SaveTypeDevicesList((TypeDevicesList)check.Tag);
					});

					ShowMenuPage(editCheckListPage);
				})),

				new MainMenuItem("menu_download_fws.png", AGResources.StringDownloadFwCell.ToUpper(), textColor,
				new Command(() =>
				{
					var loaderFwPage = new LoaderFwPage();
					loaderFwPage.Init();
					ShowMenuPage(loaderFwPage);

				})),

				new MainMenuItem("menu_settings.png", AGResources.StringSettings.ToUpper(), textColor,
				new Command(() =>
				{
					var settingsPage = new SettingsPage();
					settingsPage.Init();
					ShowMenuPage(settingsPage);

				})),

				new MainMenuItem("menu_support.png", AGResources.StringSupport.ToUpper(), textColor,
				new Command(() => { this.ShowMenuPage(new SupportPage()); })),

				new MainMenuItem("menu_about.png", AGResources.StringAbout.ToUpper(), textColor,
				new Command(() => { this.ShowMenuPage(new AboutPage()); }))
			};

			// Binding the list to the shell makes MainMenuItems its item source.
			list.BindingContext = this;

			//Регистрация событий NFC
			_managerNfcEvent = NfcGaltevioService.Init((isListening) =>
			{
				// While a scan is listening, the NFC item is replaced by a disabled copy in the
				// disable colour, so list_SelectionChanged skips its command until listening
				// stops.
				if (isListening)
				{
					//Блокирует кнопку NFC
					MainMenuItems[0] = new MainMenuItem(imageSourceNfc, AGResources.StringSensorActivationNfc.ToUpper(),
					enable: false, nfcDisable, commandNfc);

					// прячет выезжающее меню
					Shell.Current.FlyoutIsPresented = false;
				}
				else
				{
					//Разблокирует кнопку NFC
					MainMenuItems[0] = new MainMenuItem(imageSourceNfc, AGResources.StringSensorActivationNfc.ToUpper(),
					enable: true, textColor, commandNfc);
				}
			});

			if (_managerNfcEvent.IsSupported)
			{
				_managerNfcEvent.UpdateNfcGaltevioEeprom += ManagerNfcEvent_UpdateNfcGaltevioEeprom;
				_managerNfcEvent.ResultWriteConfig += ManagerNfcEvent_ResultWriteConfig;
				_managerNfcEvent.ErrorPasswordConfig += ManagerNfcEvent_ErrorPasswordConfig;
				_managerNfcEvent.TagOperationError += ManagerNfcEvent_TagOperationError;
				_managerNfcEvent.ParsePacketError += ManagerNfcEvent_ParsePacketError;
			}
			else
			{
				// Without NFC support the item stays disabled for good and no NFC handlers are
				// attached.
				MainMenuItems[0] = new MainMenuItem(imageSourceNfc, AGResources.StringSensorActivationNfc.ToUpper(),
					enable: false, nfcDisable, commandNfc);
			}
		}
	}

	/// <summary>
	/// Runs the tapped item's command only if the item is enabled. Whenever something was selected,
	/// the selection is then cleared, so tapping the same item again raises a new change.
	/// </summary>
	private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		if(e.CurrentSelection.Count > 0)
		{
			if (e.CurrentSelection[0] is MainMenuItem item)
			{
				if (item.Enable)
				{
					// The item is passed as the command parameter, though the menu lambdas ignore
					// it.
					item.Command.Execute(item);
				}
			}

			(sender as CollectionView)!.SelectedItem = null;
		}
	}

	//Показат страницу меню
	private void ShowMenuPage(ContentPage contentPage)
	{
		// Only one menu page at a time: the guard is cleared again by that page's Disappearing
		// handler.
		if (_lastCallPage is null)
		{
			// The opened page's title is broadcast through the messenger before navigation starts.
			WeakReferenceMessenger.Default.Send(new MessageCallItemMainMenu(contentPage.Title));
			_lastCallPage = contentPage;
			// When the page disappears it is disposed if it is IDisposable, the guard is released
			// and the flyout is enabled again.
			contentPage.Disappearing += (s, e) =>
			{
				(s as IDisposable)?.Dispose();
				_lastCallPage = null;

				Shell.Current.FlyoutBehavior = FlyoutBehavior.Flyout;
			};

			Shell.Current.FlyoutBehavior = FlyoutBehavior.Disabled;

			// прячет выезжающее меню
			Shell.Current.FlyoutIsPresented = false;

			// The push is not awaited. A fault is logged in a continuation that runs on the UI
			// context, so it does not surface to the caller.
			Navigation.PushAsync(contentPage).ContinueWith((resPush) =>
			{
				var resEx = resPush?.Exception;
				if (resEx != null)
				{
					App.LoggingService.Error(resEx.Message);
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}
	}

	//Событие ошибки разбора пакета NFC
	private void ManagerNfcEvent_ParsePacketError(object sender, PacketErrorArgs e)
	{
		// The only detail shown is the loader command name from the event.
		ManagerUserDialogs.UserDialogsInstanceAlert(e.ELoaderCmd.ToString(), AGResources.StringError);
	}

	//Событие неуспешной попытки записи EEPROM NFC
	private void ManagerNfcEvent_TagOperationError(object sender, NfcGaltevioArgs e)
	{
		App.LoggingService.Error($"TagOperationError: {e.MessageError}");
		// Asks whether to retry after a failed tag operation. Only a yes answer calls
		// NfcGaltevioService.Repeat.
		ManagerUserDialogs.GetConfirmConfig(AGResources.StringFailedAttempt, AGResources.StringRepeat + "?", AGResources.StringYes,
			AGResources.StringCancel, new Action<bool>((isOk) =>
			{
				if (isOk)
				{
					NfcGaltevioService.Repeat();
				}
			}));
	}

	//Событие ошибки записи пароля
	private void ManagerNfcEvent_ErrorPasswordConfig(object sender, NfcGaltevioArgs e)
	{
		// MaxLength 8 together with the minimum-length checks below means a prompt accepts exactly
		// eight characters: for example "abc12345" passes while "abc" is rejected as short.
		var dialogParam = new DialogPasswordParam()
		{
			OkText = AGResources.StringOK,
			CancelText = AGResources.StringCancel,
			Text = string.Empty,
			ForgotPassword = AGResources.StringLostYourPassword,
			ShowPassword = SettingsClass.GetShowDialogPassword(),
			MaxLength = 8,
		};

		// On success the sensor's current password is read back. If it is the default "testtest",
		// the user must pick a new one; otherwise the read value is saved as the stored password.
		if (e.IsSuccess)
		{
			var p = e.NfcDeviceParam;
			var str_password = p.CurrentPass;

			if (str_password == "testtest")
			{
				dialogParam.Title = AGResources.StringChangePassword;

				ManagerUserDialogs.GetPromptConfigPassword(dialogParam,
					new Action<bool, string>((Ok, str_password) =>
					{
						if (Ok)
						{
							// Here str_password is the text typed into the prompt. It is checked
							// against the eight-digit serial taken from the last EEPROM read.
							var password = PrineraUtility.CheckValidPasswordParam(str_password, _serialNumber8DigitNfc);
							if (password.IsOk)
							{
								// Запись пароля в сенсор
								NfcGaltevioService.WritePasswordMode(str_password, p.StateAirSensor);
							}
							else
							{
								ManagerUserDialogs.UserDialogsInstanceAlert(password.ErrorMessage, AGResources.StringError);
							}
						}
					}), null, ChangeShowPassword);
			}
			else
			{
				//Сохранить пароль
				_individualSettingsNfc.password = str_password;
				// Settings are saved under the serial name of the last sensor read.
				SettingsClass.SaveIndividualSensorSettings(_serialNameNfc, _individualSettingsNfc);
			}
		}
		else
		{
			//Сохранить пароль
			_individualSettingsNfc.password = "testtest";
			// On failure the stored password falls back to the default before prompting.
			// ResultWriteConfig saves a password only after a successful WritePasswordMode.
			SettingsClass.SaveIndividualSensorSettings(_serialNameNfc, _individualSettingsNfc);

			dialogParam.Title = AGResources.StringEnterSensorPassword;
			ManagerUserDialogs.GetPromptConfigPassword(dialogParam,
				new Action<bool, string>((isOk, text) =>
				{
					if (isOk)
					{
						var password = text;
						// Null, empty or shorter than eight characters is rejected before any
						// write.
						if (string.IsNullOrEmpty(password) || password.Length < 8)
						{
							ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringShortPassword,
								AGResources.StringError); return;
						}

						// The default password is refused as a new value.
						if (password == "testtest")
						{
							ManagerUserDialogs.UserDialogsInstanceAlert(
								AGResources.StringTesttestPasswordCannotBeUsed, AGResources.StringError);
							return;
						}

						//Повторная попытка записи
						NfcGaltevioService.WriteMode(password, e.NfcDeviceParam.StateAirSensor);
					}
				}),
				new Action(() =>
				{
					// The forgot-password action opens the reset popup only if none is already
					// open.
					if (_resetPassworNfcPage is null)
					{
						try
						{
							_resetPassworNfcPage = new ResetPassworNfcPage();
							_resetPassworNfcPage.Init(_serialNameNfc, _individualSettingsNfc);
							// Closing the popup disposes it and clears the field, which allows
							// another one to open later.
							_resetPassworNfcPage.Closed += (_sender, _e) =>
							{
								_resetPassworNfcPage.Dispose();
								_resetPassworNfcPage = null;
							};

							// Showing the popup is not awaited. If the task faults, the popup is
							// disposed, the field is cleared and the error is logged.
							PopupExtensions.ShowPopupAsync<ResetPassworNfcPage>(this, _resetPassworNfcPage)
							.ContinueWith((resPush) =>
							{
								var resEx = resPush?.Exception;
								if (resEx != null)
								{
									_resetPassworNfcPage.Dispose();
									_resetPassworNfcPage = null;
									App.LoggingService.Error($"ResetPassworNfcPage: {resEx.Message}");
								}
							}, TaskScheduler.FromCurrentSynchronizationContext());
						}
						catch (Exception exPopupPage)
						{
							// Covers exceptions thrown synchronously while constructing,
							// initialising or showing the popup.
							_resetPassworNfcPage?.Dispose();
							_resetPassworNfcPage = null;
							App.LoggingService.Error($"ResetPassworNfcPage: {exPopupPage.Message}");
						}
					}
				}), ChangeShowPassword);
		}
	}

	//Событие результата записи EEPROM NFC
	private void ManagerNfcEvent_ResultWriteConfig(object sender, NfcGaltevioArgs e)
	{
		if (e.IsSuccess)
		{
			// Only the two write commands are handled; any other command type returns without
			// action.
			switch (e.TypeCommnad)
			{
				case NfcTkwIlteration.WritePasswordMode:
					//Сохранить пароль
					_individualSettingsNfc.password = e.NfcDeviceParam.NewPassStr;
					// The new password reported by the sensor becomes the stored password for this
					// serial name.
					SettingsClass.SaveIndividualSensorSettings(_serialNameNfc, _individualSettingsNfc);

					// The configure-success message is sent only when the target state is
					// configure; for other states the password is just stored.
					if (e.NfcDeviceParam.StateAirSensor == PrineraConsts.StatusWirelessSensor.DstConfigure)
					{
						//Назначить на Ble соединение с сенсором
						WeakReferenceMessenger.Default.Send(new MessageSuccessConfigureNfc(
						_serialNameNfc));
					}
				break;
				case NfcTkwIlteration.WriteMode:
					// WriteMode stores nothing here and only sends the message for the configure
					// state.
					if (e.NfcDeviceParam.StateAirSensor == PrineraConsts.StatusWirelessSensor.DstConfigure)
					{
						//Назначить на Ble соединение с сенсором
						WeakReferenceMessenger.Default.Send(new MessageSuccessConfigureNfc(
						_serialNameNfc));
					}
				break;
				default:
				return;
			}
		}
		else
		{
			// Any failed write, whatever its command type, shows the same saving-error alert.
			ManagerUserDialogs.UserDialogsInstanceAlert(
				AGResources.StringAnErrorOccuredWhenSavingSettings,
				AGResources.StringSavingParameters);
		}
	}

	//Событие обновления EEPROM NFC
	private void ManagerNfcEvent_UpdateNfcGaltevioEeprom(object sender, NfcGaltevioEeprom e)
	{
		// Every EEPROM event is logged before it is handled.
		App.LoggingService.Info(e.ToString());

		// Only a GetEepromGaltevio read refreshes the sensor fields and opens the state dialogs.
		// Any other command just shows its name in an alert.
		if (e.ELoaderCmd == PrineraConsts.ELoaderCmd.GetEepromGaltevio)
		{
			_serialNameNfc = e.SerialName;
			_serialNumber8DigitNfc = string.Format("{0:d8}", e.Serial);
			// These three fields are shared by every later NFC handler and dialog callback; they
			// are only refreshed by a GetEepromGaltevio read, so all other events act on the last
			// sensor read.
			_individualSettingsNfc = SettingsClass.GetIndividualSensorSettings(_serialNameNfc);

			// A deactivated sensor gets the default password stored, then a prompt for a new one,
			// which is written together with the configure state. This prompt has no
			// forgot-password link.
			if (e.State == PrineraConsts.StatusWirelessSensor.DstDeactivate)
			{
				//Записать пароль по умолчанию
				_individualSettingsNfc.password = "testtest";
				SettingsClass.SaveIndividualSensorSettings(_serialNameNfc, _individualSettingsNfc);

				var dialogParam = new DialogPasswordParam()
				{
					Title = $"{_serialNameNfc}. {AGResources.StringChangePassword}",
					OkText = AGResources.StringOK,
					CancelText = AGResources.StringCancel,
					Text = string.Empty,
					ForgotPassword = string.Empty,
					ShowPassword = SettingsClass.GetShowDialogPassword(),
					MaxLength = 8,
				};

				ManagerUserDialogs.GetPromptConfigPassword(dialogParam,
				new Action<bool, string>((bool Ok, string str_password) =>
				{
					if (Ok)
					{
						if (string.IsNullOrEmpty(str_password) ||
						str_password.Length < 8)
						{
							ManagerUserDialogs.UserDialogsInstanceAlert(
								AGResources.StringShortPassword, AGResources.StringError);
							return;
						}

						if (str_password == "testtest")
						{
							ManagerUserDialogs.UserDialogsInstanceAlert(
								AGResources.StringTesttestPasswordCannotBeUsed, AGResources.StringError);
							return;
						}

						//Переход в режим конфигурации с паролем
						NfcGaltevioService.WritePasswordMode(str_password, PrineraConsts.StatusWirelessSensor.DstConfigure);
					}
				}), null, ChangeShowPassword
				);
			}
			else if(e.State == PrineraConsts.StatusWirelessSensor.DstWork)
			{
				// With CheckingOptimizedNFC true, a working sensor offers a connect confirmation
				// if it is connectable, or else only the configuration option. Otherwise both the
				// configuration and storage options are offered.
				if (e.CheckingOptimizedNFC())
				{
					if (e.IsConnectable)
					{
						ManagerUserDialogs.GetConfirmConfig(_serialNameNfc, AGResources.StringDeviceIsActivatedConnect,
							AGResources.StringOK, AGResources.StringCancel, new Action<bool>((isOk) =>
							{
								if (isOk)
								{
									WeakReferenceMessenger.Default.Send(new MessageSuccessConfigureNfc(
									_serialNameNfc));
								}
							}));
						return;
					}

					var items = new List<ActionSheetOption>
					{
						new ActionSheetOption(AGResources.StringPutSensorConfigurationMode, new Action(() =>
							{
								// The closure reads _individualSettingsNfc when the option is
								// tapped, not when the sheet is built, so a newer tag read in
								// between changes which password is sent.
								NfcGaltevioService.WriteMode(_individualSettingsNfc.password,
								PrineraConsts.StatusWirelessSensor.DstConfigure);
							}))
					};

					var popupPage = new ActionSheetPopupPage($"{_serialNameNfc}. {AGResources.StringSensorInOperationMode}",
					AGResources.StringCancel, items);

					PopupExtensions.ShowPopupAsync<ActionSheetPopupPage>(this, popupPage);
				}
				else
				{
					var items = new List<ActionSheetOption>
					{
						new ActionSheetOption(AGResources.StringPutSensorConfigurationMode, new Action(() =>
							{
								NfcGaltevioService.WriteMode(_individualSettingsNfc.password,
								PrineraConsts.StatusWirelessSensor.DstConfigure);
							})),

						new ActionSheetOption(AGResources.StringPutSensorStorageMode, new Action(() =>
							{
								NfcGaltevioService.WriteMode(_individualSettingsNfc.password,
								PrineraConsts.StatusWirelessSensor.DstOff);
							}))
					};

					var popupPage = new ActionSheetPopupPage($"{_serialNameNfc}. {AGResources.StringSensorInOperationMode}",
					AGResources.StringCancel, items);

					PopupExtensions.ShowPopupAsync<ActionSheetPopupPage>(this, popupPage);
				}
			}
			else if (e.State == PrineraConsts.StatusWirelessSensor.DstOff)
			{
				// In storage mode, an optimized sensor goes straight to the connect confirmation
				// without checking IsConnectable.
				if (e.CheckingOptimizedNFC())
				{
					ManagerUserDialogs.GetConfirmConfig(_serialNameNfc, AGResources.StringDeviceIsActivatedConnect,
						AGResources.StringOK, AGResources.StringCancel, new Action<bool>((isOk) =>
						{
							if (isOk)
							{
								WeakReferenceMessenger.Default.Send(new MessageSuccessConfigureNfc(
								_serialNameNfc));
							}
						}));
					return;
				}

				var items = new List<ActionSheetOption>
				{
					new ActionSheetOption(AGResources.StringPutSensorOperationMode, new Action(() =>
						{
							NfcGaltevioService.WriteMode(_individualSettingsNfc.password,
							PrineraConsts.StatusWirelessSensor.DstWork);
						})),

					new ActionSheetOption(AGResources.StringPutSensorConfigurationMode, new Action(() =>
						{
							NfcGaltevioService.WriteMode(_individualSettingsNfc.password,
							PrineraConsts.StatusWirelessSensor.DstConfigure);
						}))
				};

				var popupPage = new ActionSheetPopupPage($"{_serialNameNfc}. {AGResources.StringSensorInStorageMode}",
				AGResources.StringCancel, items);

				PopupExtensions.ShowPopupAsync<ActionSheetPopupPage>(this, popupPage);
			}
			else if (e.State == PrineraConsts.StatusWirelessSensor.DstConfigure)
			{
				// Configure mode follows the same pattern: the connect confirmation if optimized,
				// otherwise options to switch to operation or storage mode.
				if (e.CheckingOptimizedNFC())
				{
					ManagerUserDialogs.GetConfirmConfig(_serialNameNfc, AGResources.StringDeviceIsActivatedConnect,
						AGResources.StringOK, AGResources.StringCancel, new Action<bool>((isOk) =>
						{
							if (isOk)
							{
								WeakReferenceMessenger.Default.Send(new MessageSuccessConfigureNfc(
								_serialNameNfc));
							}
						}));
					return;
				}

				var items = new List<ActionSheetOption>
				{
					new ActionSheetOption(AGResources.StringPutSensorOperationMode, new Action(() =>
						{
							NfcGaltevioService.WriteMode(_individualSettingsNfc.password,
							PrineraConsts.StatusWirelessSensor.DstWork);
						})),

					new ActionSheetOption(AGResources.StringPutSensorStorageMode, new Action(() =>
						{
							NfcGaltevioService.WriteMode(_individualSettingsNfc.password,
							PrineraConsts.StatusWirelessSensor.DstOff);
						}))
				};

				var popupPage = new ActionSheetPopupPage($"{_serialNameNfc}. {AGResources.StringSensorInConfigurationMode}",
				AGResources.StringCancel, items);

				PopupExtensions.ShowPopupAsync<ActionSheetPopupPage>(this, popupPage);
			}
			else
			{
				// Any other state value is shown by its name.
				ManagerUserDialogs.UserDialogsInstanceAlert(e.State.ToString());
			}
		}
		else
		{
			ManagerUserDialogs.UserDialogsInstanceAlert(e.ELoaderCmd.ToString());
		}
	}

	/// <summary>
	/// Passed to every password prompt as its show-password toggle callback. The saved choice
	/// becomes ShowPassword for the next prompt.
	/// </summary>
	private void ChangeShowPassword(bool show)
	{
		SettingsClass.SaveShowDialogPassword(show);
	}
}
