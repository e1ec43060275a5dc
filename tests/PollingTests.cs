using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FenveLia.ProcessorControl.Launcher.Models;
using Xunit;

namespace Tests
{
    public class PollingTests
    {
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts the stand-in unit; it reports id 3, control port 56000, protocol P2 and the rest.
        /// </summary>
        internal static HttpListener StartUnit(int httpPort, string web = "false") => global::Unit.Program.Listen(new[]
        {
            "--http", httpPort.ToString(), "--id", "3", "--port", "56000", "--protocol", "P2", "--version", "2.1",
            "--name", "Unit A", "--arguments", "say \"hi\"", "--web", web,
        });

        internal static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(15)) Thread.Sleep(50);
            Assert.True(condition());
        }

        private static GuiStartupConfiguration Polled(int httpPort, bool useNat) => new GuiStartupConfiguration
        {
            Address = IPAddress.Loopback,
            UsePort = useNat,
            HttpPort = httpPort,
            ControlPort = 57000,
        };

        [Fact]
        public void UnitBehindNatBecomesActiveWithWhatItReports()
        {
            var port = FreePort();
            using (var unit = StartUnit(port))
            using (var polled = Polled(port, true))
            {
                polled.StartPolling();
                WaitFor(() => polled.State == UnitState.Active);

                Assert.Equal("Unit A", polled.UnitName);
                Assert.Equal("2.1", polled.UnitVersion);
                Assert.Equal("P2", polled.Protocol);
                Assert.Equal((UnitId)3, polled.Id);
                Assert.Equal("say \"hi\"", polled.Arguments);
                Assert.False(polled.HasWebControl);
                Assert.Equal(57000, polled.ControlPort);
                Assert.Equal("Active", polled.StateString);

                // A loop still running would find the unit gone and go back to Searching.
                polled.StopPolling();
                polled.State = UnitState.DisConnect;
                unit.Close();
                Thread.Sleep(2500);
                Assert.Equal(UnitState.DisConnect, polled.State);
            }
        }

        [Fact]
        public void UnitWithoutNatGivesItsControlPort()
        {
            // Without NAT the unit is asked on the default HTTP port.
            using (var unit = StartUnit(80))
            using (var polled = Polled(55000, false))
            {
                polled.StartPolling();
                WaitFor(() => polled.State == UnitState.Active);

                Assert.Equal(56000, polled.ControlPort);
            }
        }

        [Fact]
        public void HttpErrorGivesConfigNotFoundAndNoAnswerStaysSearching()
        {
            var port = FreePort();
            var other = new HttpListener();
            // Only another path is served, so remoteconfig.cgi gets 404.
            other.Prefixes.Add($"http://127.0.0.1:{port}/other/");
            other.Start();
            using (other)
            using (var answering = Polled(port, true))
            using (var silent = Polled(FreePort(), true))
            using (var unpingable = Polled(FreePort(), true))
            {
                answering.StartPolling();
                silent.StartPolling();
                unpingable.Address = IPAddress.IPv6Loopback;
                unpingable.StartPolling();
                WaitFor(() => answering.State == UnitState.ConfigNotFound);

                Assert.Equal(UnitState.Searching, silent.State);

                // Mono's ping throws for an IPv6 address, as Windows' does with no network: that is
                // no answer, and polling goes on, so a unit that was Active goes back to Searching.
                WaitFor(() => unpingable.State == UnitState.Searching);
                unpingable.State = UnitState.Active;
                WaitFor(() => unpingable.State == UnitState.Searching);
            }
        }
    }
}
