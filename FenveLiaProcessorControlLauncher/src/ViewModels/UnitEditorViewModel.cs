/*
 * Backs the dialog that adds or edits one unit's connection settings: address, display name, NAT
 * flag and two ports. When it opens, it takes a UnitConfiguration from the "config" parameter and
 * either resets the fields or loads the unit being edited. OkCommand can run only while Validation
 * accepts the address and, in NAT mode, the control port. Running it checks the address list for a
 * duplicate. If one exists, an error is shown through the NotifyMessageBox dialog and the editor
 * stays open. Otherwise the dialog closes with a new GuiStartupConfiguration under the "result"
 * key.
 */
using FenveLia.ProcessorControl.Launcher.Notifications;
using FenveLia.ProcessorControl.Launcher.Models;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using System;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using System.Windows;

namespace FenveLia.ProcessorControl.Launcher.ViewModels
{
    public class UnitEditorViewModel : BindableBase, IDialogAware
    {
        public string? Title { get; private set; }

        public event Action<IDialogResult>? RequestClose;

        public UnitEditorViewModel() : this(new DialogService(null!)) { }

        public ReactiveProperty<string> Address { get; } = new();
        public ReactiveProperty<string> Name { get; } = new();
        public ReactiveProperty<bool> IsNat { get; } = new();
        /// <summary>
        /// The ports are held as decimals and converted to int only when the result is built.
        /// SetInitialValue restores the same defaults of 55000 and 57000.
        /// </summary>
        public IReactiveProperty<decimal> HttpPort { get; } = new ReactivePropertySlim<decimal>(55000);
        public IReactiveProperty<decimal> ControlPort { get; } = new ReactivePropertySlim<decimal>(57000);

        public ReactiveCommand CancelCommand { get; } = new();
        public ReactiveCommand IsNatCommand { get; } = new();

        public UnitEditorViewModel(IDialogService dialogService)
        {
            DialogService = dialogService;
            CancelCommand.WithSubscribe(Cancel);

            // CombineLatest re-runs Validation whenever the address text, the NAT flag or the
            // control port changes, and the resulting stream of bools decides whether OkCommand
            // can execute. HttpPort is not part of this check.
            OkCommand = Address.CombineLatest(IsNat, ControlPort, Validation).ToReactiveCommand()!;
            OkCommand.WithSubscribe(Ok);

            IsNatCommand.WithSubscribe((_) =>
            {
                // Toggling IsNat also re-evaluates Validation, because IsNat feeds the
                // CombineLatest above.
                IsNat.Value = !IsNat.Value;
            });
        }

        private IDialogService DialogService { get; }
        private UnitConfiguration Configuration { get; set; } = null!;
        public ReactiveCommand OkCommand { get; }

        private void Ok()
        {
            // Any mode other than Add or Edit does nothing, so the dialog stays open.
            switch (Configuration.Mode)
            {
                case EditMode.Add:
                    AddUnit();
                    break;
                case EditMode.Edit:
                    EditUnit();
                    break;
            }
        }

        private void Cancel()
        {
            RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel));
        }

        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {
            
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters.TryGetValue("title", out string? title))
            {
                Title = title;
            }

            // Configuration starts unassigned, so a "config" parameter must be supplied for the
            // mode check below to work.
            if (parameters.TryGetValue("config", out UnitConfiguration config))
            {
                Configuration = config;
            }

            if (Configuration.Mode == EditMode.Edit)
            {
                SetEditValue(Configuration.Current);
            }
            else
            {
                SetInitialValue();   
            }
        }

        private void SetInitialValue()
        {
            Address.Value = string.Empty;
            Name.Value = string.Empty;
            IsNat.Value = false;
            HttpPort.Value = 55000;
            ControlPort.Value = 57000;
        }

        private void SetEditValue(GuiStartupConfiguration config)
        {
            SetInitialValue();
            
            Address.Value = config.Address.ToString();
            Name.Value = config.DisplayName;
            IsNat.Value = config.UsePort;
            HttpPort.Value = config.HttpPort;
            ControlPort.Value = config.ControlPort;
        }

        private bool SameAddress(string address, int port)
        {
            if (IsNat.Value)
            {
                return Address.Value.Equals(address) && ControlPort.Value.Equals(port);
            }
            else
            {
                return Address.Value.Equals(address);
            }
        }

        private void EditUnit()
        {
            // A clash blocks saving only when the editor's values no longer match the unit being
            // edited. Saving a unit whose address is unchanged therefore passes, even though that
            // unit is itself in the list.
            if (Configuration.AddressList.Any(item => SameAddress(item.Address.ToString(), item.ControlPort))
                && !SameAddress(Configuration.Current.Address.ToString(), Configuration.Current.ControlPort))
            {
                ExMessageBoxShow();
                return;
            }

            OkClose();
        }

        private void AddUnit()
        {
            // In add mode, any clash with a listed unit blocks saving.
            if (Configuration.AddressList.Any(item => SameAddress(item.Address.ToString(), item.ControlPort)))
            {
                ExMessageBoxShow();
                return;
            }

            OkClose();
        }

        private void OkClose()
        {
            // IPAddress.Parse depends on Validation having accepted Address.Value, since OkCommand
            // can run only then. The new entry always starts in the DisConnect state, and
            // Convert.ToInt32 rounds a fractional port to a whole number.
            RequestClose?.Invoke(new DialogResult(
                ButtonResult.OK,
                new DialogParameters
                {
                    { "result", new GuiStartupConfiguration
                        {
                            Address = IPAddress.Parse(Address.Value),
                            DisplayName = Name.Value,
                            UsePort = IsNat.Value,
                            HttpPort = Convert.ToInt32(HttpPort.Value),
                            ControlPort = Convert.ToInt32(ControlPort.Value),
                            State = UnitState.DisConnect
                        }
                    }
                })
            );
        }

        private static bool Validation(string source, bool isNat, decimal port)
        {
            var check = IPAddress.TryParse(source, out var ret);
            check = check && source.Equals(ret.ToString());
            
            // The range of 1 to 65535 is checked only in NAT mode, which is the only mode where
            // SameAddress also compares the control port.
            if (isNat)
            {
                uint uPort = Convert.ToUInt32(port);
                return check && (1 <= uPort && uPort <= 65535);
            }
            else
            {
                return check;
            }
        }

        private void ExMessageBoxShow()
        {
            // These keys match the ones NotifyMessageBoxViewModel reads. The callback ignores the
            // result and the editor stays open, so the user can change the address and try again.
            DialogService.ShowDialog("NotifyMessageBox",
                new DialogParameters
                {
                    {"title", "Error"},
                    {"icon", MessageBoxImage.Error},
                    {"content", "This IP Address is already registration."},
                    {"button", ButtonResult.OK}
                },
                _ =>  { }
            );
        }
    }
}
