/*
 * Holds one unit in the launcher's list and keeps its state current by polling it in the
 * background. StartPolling starts a loop on the thread pool that pings the unit every round. Once
 * the unit answers, the loop fetches remoteconfig.cgi over HTTP and copies the reported id, name,
 * version, port, protocol and arguments into bindable properties. IsDataGot limits that fetch to
 * once per reachable period: a failed ping clears it, so the next answer triggers a new fetch.
 * StopPolling or Dispose cancels the token, which ends the loop at its next await.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using EnumAlias;
using Prism.Mvvm;
using Reactive.Bindings.Extensions;
using Utf8Json;

namespace FenveLia.ProcessorControl.Launcher.Models
{
    public class GuiStartupConfiguration : BindableBase, IDisposable
    {
        private int _listNumber;
        private string _displayName;
        private string _displayUseNat;
        private string _unitName;
        private IPAddress _address;
        private bool _usePort;
        private int _controlPort;
        private int _httpPort;
        private string _unitVersion;
        private UnitState _state;
        private bool _hasWebControl = true;
        private string _protocol;
        private UnitId _id;
        private string _arguments;

        public GuiStartupConfiguration()
        {
            // The true argument pushes the current value at once, so DisplayUseNat starts as an
            // empty string and reads NAT whenever UsePort is on.
            this.ObserveProperty(m => m.UsePort, true)
                .Subscribe(val => { DisplayUseNat = (val) ? "NAT" : ""; });
        }

        public int ListNumber
        {
            get => _listNumber;
            set => SetProperty(ref _listNumber, value);
        }

        public string DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        public string DisplayUseNat
        {
            get => _displayUseNat;
            set => SetProperty(ref _displayUseNat, value);
        }

        public string UnitName
        {
            get => _unitName;
            set => SetProperty(ref _unitName, value);
        }

        public IPAddress Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }

        public bool UsePort
        {
            get => _usePort;
            set => SetProperty(ref _usePort, value);
        }

        public int ControlPort
        {
            get => _controlPort;
            set => SetProperty(ref _controlPort, value);
        }

        public int HttpPort
        {
            get => _httpPort;
            set => SetProperty(ref _httpPort, value);
        }

        public string UnitVersion
        {
            get => _unitVersion;
            set => SetProperty(ref _unitVersion, value);
        }

        public UnitState State
        {
            get => _state;
            set
            {
                // StateString is derived from _state, so its change is raised only when the state
                // really changed.
                if (SetProperty(ref _state, value))
                    RaisePropertyChanged(nameof(StateString));
            }
        }

        public bool HasWebControl
        {
            get => _hasWebControl;
            private set => SetProperty(ref _hasWebControl, value);
        }

        public string Protocol
        {
            get => _protocol;
            private set => SetProperty(ref _protocol, value);
        }

        public UnitId Id
        {
            get => _id;
            private set => SetProperty(ref _id, value);
        }

        public string Arguments
        {
            get => _arguments;
            private set => SetProperty(ref _arguments, value);
        }

        private async Task PingSuccess(string uri, bool useNat, int natPort, CancellationToken token)
        {
            // Data was already fetched for this reachable period; nothing to do until a failed
            // ping clears the flag.
            if (IsDataGot) return;
            try
            {
                var res = await HttpClientInstance.Get.Client.GetAsync(uri, token);
                if (!res.IsSuccessStatusCode)
                {
                    // The unit answers but gives no config; the flag stops further requests, so
                    // ConfigNotFound stays until the unit stops answering pings.
                    State = UnitState.ConfigNotFound;
                    IsDataGot = true;
                    return;
                }

                var item = JsonSerializer.Deserialize<UnitConfig>(await res.Content.ReadAsByteArrayAsync());
                // A non-positive port leaves IsDataGot false, so the request is repeated next
                // round.
                if (item.Port <= 0)
                    return;
                Id = item.Id;
                UnitName = item.Name;
                UnitVersion = item.Version;
                // Behind NAT the configured port is kept: with UsePort on, a configured 57000 and
                // a reported 50000, ControlPort stays 57000.
                ControlPort = useNat ? natPort : item.Port;
                Protocol = item.Protocol;
                Arguments = item.Arguments;
                HasWebControl = item.HasWebControl;
                IsDataGot = true;
                // Only Searching moves to Active; any other state, such as GuiOpen or
                // ConfigNotFound, is left as it is.
                if (State == UnitState.Searching)
                    State = UnitState.Active;
            }
            catch (Exception)
            {
                // Network or JSON errors put the unit back to Searching, but not when the failure
                // came from cancellation by StopPolling.
                if (!token.IsCancellationRequested)
                    State = UnitState.Searching;
            }
        }

        private async Task ResolveUnitConfigData(IPAddress address, string uri, bool useNat, int port,
            CancellationToken token)
        {
            var pingSuccess = false;
            // Sends up to three pings with a 500 ms timeout each; the first success ends the
            // attempts.
            for (var count = 0; count < 3; count++)
            {
                using (var ping = new Ping())
                {
                    // A ping that throws, e.g. with no network, counts as unanswered.
                    PingReply reply;
                    try
                    {
                        reply = await ping.SendPingAsync(address, 500);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    if (reply.Status != IPStatus.Success) continue;
                    pingSuccess = true;
                    break;
                }
            }

            if (pingSuccess)
            {
                await PingSuccess(uri, useNat, port, token);
            }
            else
            {
                // An unreachable unit shows Searching, except while its state is GuiOpen. Clearing
                // IsDataGot makes the next successful ping fetch the config again.
                if (State != UnitState.GuiOpen && State != UnitState.Searching)
                    State = UnitState.Searching;
                IsDataGot = false;
            }

            // Keeps rounds at least one second apart; once cancelled, this throws
            // TaskCanceledException, which ends the loop in PollingAsync.
            await Task.Delay(1000, token);
        }

        private async Task PollingAsync(CancellationToken token)
        {
            await Task.Run(async () =>
            {
                try
                {
                    // The URI is built once per StartPolling, so changes to Address, UsePort or
                    // HttpPort apply only after polling restarts. With UsePort on and HttpPort
                    // 55000, it ends in :55000/remoteconfig.cgi.
                    var address = UsePort
                        ? $"{Address}:{HttpPort}"
                        : $"{Address}";
                    var uri = "http://" + address + "/remoteconfig.cgi";
                    State = UnitState.Searching;
                    while (true)
                    {
                        await ResolveUnitConfigData(Address, uri, UsePort, ControlPort, token);
                    }
                }
                catch (TaskCanceledException)
                {
                }
            }, token);
        }

        /// <summary>
        /// Being async void lets StartPolling return at once. The empty catch keeps any exception,
        /// such as Task.Run refusing an already cancelled token, from reaching the caller.
        /// </summary>
        private async void CallAsyncMethod(CancellationToken token)
        {
            try
            {
                await PollingAsync(token);
            }
            catch (Exception)
            {
            }
        }

        public void StartPolling()
        {
            TokenSource = new CancellationTokenSource();
            IsDataGot = false;
            CallAsyncMethod(TokenSource.Token);
        }

        public void StopPolling()
        {
            TokenSource?.Cancel();
            IsDataGot = false;
        }

        public string StateString => _state.GetAlias();

        private CancellationTokenSource TokenSource { get; set; }
        private bool IsDataGot { get; set; }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                TokenSource?.Dispose();
            }
        }

        /// <summary>
        /// StopPolling runs before Dispose(true), so the token is cancelled before its source is
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            StopPolling();
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
