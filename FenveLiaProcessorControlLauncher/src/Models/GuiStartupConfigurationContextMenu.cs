/*
 * Builds and opens a right-click menu for one unit in the list, choosing entries from its current
 * State: Edit, Remove, Start Control GUI and Start Web GUI. Each entry is a MenuItem bound to a
 * ReactiveCommand whose subscription runs the action. The menu opens only when at least one entry
 * applies.
 */
using System.Diagnostics;
using System.Windows.Controls;
using Reactive.Bindings;

namespace FenveLia.ProcessorControl.Launcher.Models
{
    public static class GuiStartupConfigurationContextMenu
    {
        public static void Show(ReactiveCollection<GuiStartupConfiguration> list,
            GuiStartupConfiguration current, GuiConfigurationComplex info,
            System.Action editAction)
        {
            // No selected row means no menu.
            if (current == null)
                return;
            var menu = new ContextMenu();
            var editItem = CreateEditMenu(current, editAction);
            if (editItem != null)
                menu.Items.Add(editItem);
            var removeItem = CreateRemoveMenu(list, current);
            if (removeItem != null)
                menu.Items.Add(removeItem);
            var runItem = CreateRunMenu(current, info);
            if (runItem != null)
                menu.Items.Add(runItem);
            var runWebItem = CreateRunWebMenu(current);
            if (runWebItem != null)
                menu.Items.Add(runWebItem);
            if (menu.Items.Count > 0)
                menu.IsOpen = true;
        }

        private static MenuItem CreateEditMenu(GuiStartupConfiguration current, System.Action action)
        {
            var cmd = new ReactiveCommand();
            cmd.Subscribe(action);
            // Edit is offered in every state except GuiOpen.
            return current.State == UnitState.GuiOpen
                ? null
                : new MenuItem {Command = cmd, Header = "Edit"};
        }

        private static MenuItem CreateRemoveMenu(ReactiveCollection<GuiStartupConfiguration> list,
            GuiStartupConfiguration current)
        {
            // Remove is offered only for units that are not answering, that is NoResponse or
            // Searching.
            if ((current.State != UnitState.NoResponse) && (current.State != UnitState.Searching))
                return null;
            var cmd = new ReactiveCommand();
            cmd.Subscribe(_ =>
            {
                RemoveCommand(list, current);
            });
            return new MenuItem
            {
                Command = cmd,
                Header = "Remove",
            };
        }

        private static void RemoveCommand(ReactiveCollection<GuiStartupConfiguration> list,
            GuiStartupConfiguration current)
        {
            // RemoveOnScheduler takes the item out on the collection's scheduler; disposing it
            // afterwards stops its polling loop.
            list.RemoveOnScheduler(current);
            current.Dispose();
        }

        private static MenuItem CreateRunWebMenu(GuiStartupConfiguration current)
        {
            // A web GUI needs a reachable unit, Active or GuiOpen, and a HasWebControl flag that
            // the unit's remote config did not turn off.
            if ((current.State != UnitState.Active) && (current.State != UnitState.GuiOpen))
                return null;
            if (!current.HasWebControl)
                return null;
            var cmd = new ReactiveCommand();
            cmd.Subscribe(_ => { RunWebCommand(current.Address); });
            return new MenuItem {Header = "Start Web GUI", Command = cmd};
        }

        private static void RunWebCommand(System.Net.IPAddress address)
        {
            Process.Start(string.Format("http://{0}", address));
        }

        private static MenuItem CreateRunMenu(GuiStartupConfiguration current, GuiConfigurationComplex info)
        {
            // Launching needs an Active unit and at least one installed GUI registered for both
            // its unit id and its protocol; otherwise there is no entry.
            if (current.State != UnitState.Active)
                return null;

            if (!info.ConfigurationDictionary.ContainsKey(current.Id))
                return null;
            var protocols = info.ConfigurationDictionary[current.Id];
            if (!protocols.ContainsKey(current.Protocol))
                return null;
            var list = protocols[current.Protocol];
            // One typed command serves every version item. CommandParameter carries the chosen
            // GuiConfiguration, whose ExePath and ArgVersion go to RunExe.RunCommand along with
            // the unit.
            var cmd = new ReactiveCommand<GuiConfiguration>();
            cmd.Subscribe(gui =>
            {
                RunExe.RunCommand(gui.ExePath, current, gui.ArgVersion);
            });
            var topItem = new MenuItem {Header = "Start Control GUI"};
            // Submenu entries follow the list's order, which was sorted by GuiVersionCompare when
            // the complex was built; each is labelled like ver.1.2.0.0.
            list.ForEach(item =>
            {
                var newMenu = new MenuItem
                {
                    Command = cmd,
                    CommandParameter = item,
                    Header = $"ver.{item.GuiVersion}"
                };
                topItem.Items.Add(newMenu);
            });
            return topItem;
        }
    }
}
