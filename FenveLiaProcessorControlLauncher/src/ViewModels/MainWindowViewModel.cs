/*
 * Drives the launcher's main window: it loads saved units into a bindable list, polls them, and
 * wires menu and mouse commands to dialogs, the unit editor and program start. Every add or remove
 * renumbers the list and saves it through AppDataAccess, and edits and imports save as well. The
 * EnablePolling flag decides whether units that are new, edited or imported start polling.
 * Double-clicking looks up a GUI program by unit Id and then Protocol and starts it through
 * RunExe. Closing is refused while any unit still has its GUI open.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows;
using EnumAlias;
using FenveLia.ProcessorControl.Launcher.Models;
using FenveLia.ProcessorControl.Launcher.Notifications;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace FenveLia.ProcessorControl.Launcher.ViewModels
{
	public class MainWindowViewModel : IDisposable
	{
		public MainWindowViewModel() : this(new DialogService(null)) { }

		private CompositeDisposable Disposable { get; } = new CompositeDisposable();

        /// <summary>
        /// True while polling runs; PollingStart and PollingStop set it, and EnablePollingInverse
        /// mirrors its negation for the view.
        /// </summary>
        public ReactiveProperty<bool> EnablePolling { get; set; } = new ReactiveProperty<bool>(mode: ReactivePropertyMode.Default);
        
        private GuiConfigurationComplex GuiConfigurationComplex { get; } = new GuiConfigurationComplex();

        private AppDataAccess AppData { get; } = new AppDataAccess();

        //メニュー		
		public ReactiveCommand PollingStartCommand { get; } = new ReactiveCommand();
        public ReactiveCommand PollingStopCommand { get; } = new ReactiveCommand();
        public ReactiveCommand RightClickCommand { get; } = new ReactiveCommand();
        public ReactiveCommand DoubleClickCommand { get; } = new ReactiveCommand();
        public ReactiveCommand AddUnitCommand { get; } = new ReactiveCommand();
        public ReactiveCommand<CancelEventArgs> ClosingCommand { get; } = new ReactiveCommand<CancelEventArgs>();

        public ReactiveCommand ImportCommand { get; } = new ReactiveCommand();
        public ReactiveCommand ExportCommand { get; } = new ReactiveCommand();
        public ReactiveCommand AboutCommand { get; } = new ReactiveCommand();

		#region コンストラクタ

	    private IDialogService DialogService { get; }

        //コンストラクタ
	    public MainWindowViewModel(IDialogService dialogService)
	    {
		    DialogService = dialogService;
		    
		    //バージョン
		    Title = ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute))).Title ?? "";

		    //リストプロパティ初期化
            GuiStartupConfigurationCollection = new ReactiveCollection<GuiStartupConfiguration>();

            //保存済みのユニット情報を展開
            GuiStartupConfigurationCollection.AddRange(AppData.Initialize());
            
            //ユニットリスト削除に対する採番
            GuiStartupConfigurationCollection.ObserveRemoveChanged().Subscribe(_ => ReIndex());
            // These subscriptions come after the initial AddRange, so loading the saved units
            // neither renumbers nor saves them again; only later changes do.
            GuiStartupConfigurationCollection.ObserveAddChanged().Subscribe(_ => ReIndex());
            
            //ボタンにコマンド接続
            PollingStartCommand.Subscribe(PollingStart);
            PollingStopCommand.Subscribe(PollingStop);
            // The context menu receives the list, the selected row and the GUI table, plus the
            // edit callback so it can open the unit editor.
            RightClickCommand.Subscribe(_ => GuiStartupConfigurationContextMenu.Show(
				    GuiStartupConfigurationCollection, CurrentRowItem, GuiConfigurationComplex,
				    EditUnitNotificationExecute)
			    );
            DoubleClickCommand.Subscribe(DoubleClick);
            AddUnitCommand.Subscribe(AddUnitNotificationExecute);

            ClosingCommand.Subscribe(e =>
            {
				// While any unit has GUI open, closing is cancelled and an error box is shown;
				// otherwise polling stops, marking all units DisConnect, before the list is saved
				// on exit.
				if (GuiStartupConfigurationCollection.Any(item => item.State == UnitState.GuiOpen))
				{
					e.Cancel = true;
					ErrorMessageBoxShow();
					return;
				}

				PollingStop();
				AppData.ApplicationExit(GuiStartupConfigurationCollection);
			});

			//色設定
			EnablePollingInverse = EnablePolling.Select(val => !val)
				.ToReadOnlyReactiveProperty();

			//ユニットリスト呼び出し
			ImportCommand.Subscribe(_ =>
			{
				var response = AppDataAccess.ImportFromFile();
					
				// A null result leaves the current list, its polling and its saved copy untouched.
				if (response == null) return;
					
				// Import replaces the whole list: the old units stop polling and are cleared, then the
				// new ones are added and polled if polling is enabled. Clearing and adding fire the
				// renumbering handlers, and the result is saved again at the end.
				GuiStartupConfigurationCollection.ForEach(item => item.Dispose());
				GuiStartupConfigurationCollection.ClearOnScheduler();
				GuiStartupConfigurationCollection.AddRangeOnScheduler(response);
				if (EnablePolling.Value) response.ForEach(item => item.StartPolling());
				AppData.RestoreCollection(GuiStartupConfigurationCollection);
			});

			//ユニットリスト保存
			ExportCommand.Subscribe(_ =>
			{
				AppData.ExportList(GuiStartupConfigurationCollection);
			});

			//About表示要求
			AboutCommand.Subscribe(AboutRequestExecute);

			//ポーリングスタート
			PollingStart();
	    }

	    #endregion

		#region コマンド実行関数
	    
	    /// <summary>
	    /// Only Active and GuiOpen units react; any other state, such as DisConnect, makes a
	    /// double-click do nothing.
	    /// </summary>
	    private void DoubleClick()
        {
	        if (CurrentRowItem == null) return;
	        
	        switch(CurrentRowItem.State)
	        {
		        case UnitState.Active:
		        {
			        if (!GuiConfigurationComplex.ConfigurationDictionary.ContainsKey(CurrentRowItem.Id))
			        {
				        DialogService.ShowDialog("NotifyMessageBox", new DialogParameters
				        {
					        {"title", "Warning"},
					        {"icon", MessageBoxImage.Exclamation},
					        {"content", "Not found GUI corresponding to target unit."},
					        {"button", ButtonResult.OK}
				        }, _ => { });
				        
				        return;
			        }
                    
			        // The table is keyed first by unit Id and then by Protocol; for example Id 3
			        // with Protocol 2 needs both keys, and either miss shows its own warning.
			        var protocols = GuiConfigurationComplex.ConfigurationDictionary[CurrentRowItem.Id];
			         
			        if (!protocols.ContainsKey(CurrentRowItem.Protocol))
			        {
				        DialogService.ShowDialog("NotifyMessageBox", new DialogParameters
				        {
					        {"title", "Warning"},
					        {"icon", MessageBoxImage.Exclamation},
					        {"content", "Not found GUI corresponding to target version."},
					        {"button", ButtonResult.OK}
				        }, _ => { });
				        
				        return;
			        }

			        // When several GUIs are listed for one Id and Protocol, the first entry wins.
			        var gui = protocols[CurrentRowItem.Protocol][0];

			        RunExe.RunCommand(gui.ExePath, CurrentRowItem, gui.ArgVersion);
			        break;
		        }
		        case UnitState.GuiOpen:
					DialogService.ShowDialog("NotifyMessageBox", new DialogParameters
					{
						{"title", "Warning"},
						{"icon", MessageBoxImage.Exclamation},
						{"content", "GUI is already opened."},
						{"button", ButtonResult.OK}
					}, _ => { });
					
			        break;
	        }
        }
        

        //採番
        private void ReIndex()
        {
            // Numbers are 1-based and follow list order: three units get 1, 2, 3, and after the
            // middle one is removed the rest become 1, 2. An empty list removes the saved
            // temporary data instead of saving.
            if (GuiStartupConfigurationCollection.Count > 0)
            {
                GuiStartupConfigurationCollection.ForEach((item, index) => item.ListNumber = index + 1);
                AppData.RestoreCollection(GuiStartupConfigurationCollection);
            }
            else if (GuiStartupConfigurationCollection.Count == 0)
            {
                AppData.RemoveTemporary();
            }
        }

        /// <summary>
        /// The flag is set before polling starts, so a unit added from here on also starts polling.
        /// </summary>
        private void PollingStart()
        {
            EnablePolling.Value = true;
            foreach(var item in GuiStartupConfigurationCollection)
            {
	            item.StartPolling();
            }
        }

        /// <summary>
        /// Each unit's state is forced to DisConnect, and only then is the flag cleared.
        /// </summary>
        private void PollingStop()
        {
	        GuiStartupConfigurationCollection.ForEach(info =>
	        {
		        info.StopPolling();
		        info.State = UnitState.DisConnect;
	        });

	        EnablePolling.Value = false;
        }
        
        /// <summary>
        /// The editor gets the whole list as AddressList; a unit is added only on OK with a
        /// "result" parameter, and the add triggers renumbering and saving.
        /// </summary>
        private void AddUnitNotificationExecute()
        {
	        DialogService.ShowDialog("UnitEditor", new DialogParameters
	        {
		        { "title", EnumAliasHelper.GetAlias(EditMode.Add) },
		        { "config", new UnitConfiguration
		        {
			        AddressList = GuiStartupConfigurationCollection,
			        Mode = EditMode.Add
		        }}
	        }, result =>
	        {
		        if (result.Result != ButtonResult.OK) return;
				if (!result.Parameters.TryGetValue("result", out GuiStartupConfiguration response)) return;
				
		        GuiStartupConfigurationCollection.AddOnScheduler(response);
                
		        if (EnablePolling.Value)
		        {
			        response.StartPolling();
		        }
	        });
        }
        
        /// <summary>
        /// Polling on the selected unit stops while its editor is open; the callback reads
        /// CurrentRowItem as it is when the callback runs.
        /// </summary>
        private void EditUnitNotificationExecute()
        {
	        CurrentRowItem.StopPolling();
	        
	        DialogService.ShowDialog("UnitEditor", new DialogParameters
	        {
		        { "title", EnumAliasHelper.GetAlias(EditMode.Edit) },
		        { "config", new UnitConfiguration
		        {
			        AddressList = GuiStartupConfigurationCollection,
			        Mode = EditMode.Edit,
			        Current = CurrentRowItem
		        }}
	        }, result =>
	        {
		        // On cancel, or with no result, the unit is left as it was and polled again if
		        // polling is enabled.
		        if (result.Result != ButtonResult.OK || !result.Parameters.TryGetValue("result", out GuiStartupConfiguration response))
		        {
			        if (EnablePolling.Value) CurrentRowItem.StartPolling();
			        return;
		        }

		        // Only these five fields are copied onto the existing unit, so it keeps its
		        // identity and place in the list; the list is then saved.
		        CurrentRowItem.Address = response.Address;
		        CurrentRowItem.DisplayName = response.DisplayName;
		        CurrentRowItem.UsePort = response.UsePort;
		        CurrentRowItem.HttpPort = response.HttpPort;
		        CurrentRowItem.ControlPort = response.ControlPort;
		        
		        AppData.RestoreCollection(GuiStartupConfigurationCollection);

		        if (!EnablePolling.Value) return;
		        CurrentRowItem.StartPolling();
	        });
        }

        /// <summary>
        /// Shown when closing is refused because a GUI program is still running.
        /// </summary>
        private void ErrorMessageBoxShow()
        {
	        DialogService.ShowDialog("NotifyMessageBox", new DialogParameters
	        {
		        {"title", "GUI Close Error"},
		        {"icon", MessageBoxImage.Error},
		        {"content", "Please finish all GUI programs."},
		        {"button", ButtonResult.OK}
	        }, _ => {});
        }

        private void AboutRequestExecute()
        {
	        DialogService.ShowDialog("About", new DialogParameters(), _ => { });
        }
	    #endregion
        
        public void Dispose() => Disposable?.Dispose();

        public ReactiveCollection<GuiStartupConfiguration> GuiStartupConfigurationCollection { get; }

        public GuiStartupConfiguration CurrentRowItem { get; set; }
        public ReadOnlyReactiveProperty<bool> EnablePollingInverse { get; }
	    
	    public string Title { get; }    //タイトル
    }
}
