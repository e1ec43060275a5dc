/*
 * Keeps a list of GuiStartupConfiguration entries as JSON under the user's application data
 * folder, and also exports and imports such lists through file dialogs. During a session the
 * working copy is unitlist.json.tmp: Initialize reads the temporary file if present, otherwise the
 * main file. RestoreCollection rewrites the temporary file. ApplicationExit reconciles the two
 * files, so the main file ends up holding the latest list. Every read maps the stored IpListItem
 * records to configurations and sorts them with GuiStartupConfigurationCompare.
 */
using Microsoft.Win32;
using Prism.Ioc;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenveLia.ProcessorControl.Launcher.Compares;
using System.Reflection;
using System.Security.Cryptography;
using Utf8Json;
using System.Text;
using System.Net;

namespace FenveLia.ProcessorControl.Launcher.Models
{
    public class AppDataAccess
    {
        /// <summary>
        /// The folder is created up front so that later writes of the temporary file do not fail on
        /// a missing directory.
        /// </summary>
        public AppDataAccess()
        {
            if (!Directory.Exists(RootPath))
            {
                Directory.CreateDirectory(RootPath);
            }
        }

        private static string AppDataPath
            => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        /// <summary>
        /// Company and title come from the executing assembly's attributes, so the storage folder
        /// follows the assembly metadata.
        /// </summary>
        private static string CompanyName
            => ((AssemblyCompanyAttribute) Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute))).Company;

        private static string ProductName
            => ((AssemblyTitleAttribute) Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute))).Title;

        public static string RootPath => AppDataPath + "\\" + CompanyName + "\\" + ProductName;

        private static string UnitListPath => RootPath + "\\unitlist.json";

        private static string UnitListTemporaryPath => UnitListPath + ".tmp";

        public IEnumerable<GuiStartupConfiguration> Initialize()
        {
            var settings = new List<GuiStartupConfiguration>();
            // The temporary file wins over the main file because it holds writes made after the
            // main file was last updated.
            if (File.Exists(UnitListTemporaryPath))
            {
                settings.AddRange(GetList(UnitListTemporaryPath));
            }
            else if (File.Exists(UnitListPath))
            {
                settings.AddRange(GetList(UnitListPath));
                // When only the main file exists, its contents are copied into the temporary file,
                // so edits during the session go there. An empty result, as from a malformed file,
                // is not copied, so exit leaves the main file as it is.
                if (settings.Count > 0) RestoreCollection(settings);
            }

            return settings;
        }

        /// <summary>
        /// Any failure, such as a missing file or malformed JSON, yields an empty list rather than
        /// an exception, so callers cannot tell a broken file from an empty one.
        /// </summary>
        private static IEnumerable<GuiStartupConfiguration> GetList(string path)
        {
            try
            {
                var list = JsonSerializer.Deserialize<IEnumerable<IpListItem>>(File.ReadAllBytes(path))
                    .Select(item =>
                        new GuiStartupConfiguration
                        {
                            Address = item.Address,
                            DisplayName = item.Name,
                            ListNumber = item.Number,
                            UsePort = item.UsePort,
                            ControlPort = item.ControlPort,
                            HttpPort = item.HttpPort,
                        })
                    .ToList();
                list.Sort(new GuiStartupConfigurationCompare());
                return list;
            }
            catch
            {
                return new List<GuiStartupConfiguration>();
            }
        }

        /// <summary>
        /// There are three cases. If both files exist, the temporary file is copied over the main
        /// file and then removed. If only the temporary file exists, it is renamed to the main
        /// file. If neither exists, the in-memory list is written and then renamed.
        /// </summary>
        public void ApplicationExit(ReactiveCollection<GuiStartupConfiguration> list)
        {
            if (File.Exists(UnitListPath))
            {
                if (File.Exists(UnitListTemporaryPath))
                {
                    // The copy must come before the delete, or the session's changes would be
                    // lost.
                    CopyBackup();
                    File.Delete(UnitListTemporaryPath);
                }
            }
            else
            {
                if (File.Exists(UnitListTemporaryPath))
                {
                    RestoreBackup();
                }
                else
                {
                    RestoreCollection(list);
                    RestoreBackup();
                }
            }
        }

        /// <summary>
        /// File.Move throws if the destination exists, and this is only reached on paths where the
        /// main file is absent.
        /// </summary>
        private void RestoreBackup() => File.Move(UnitListTemporaryPath, UnitListPath);

        private void CopyBackup()
        {
            // The hashes are compared so that the main file is rewritten only when the contents
            // actually differ.
            if (!GetMd5(UnitListPath).Equals(GetMd5(UnitListTemporaryPath)))
            {
                File.Copy(UnitListTemporaryPath, UnitListPath, true);
            }
        }

        /// <summary>
        /// This overwrites the temporary file with the whole list in pretty-printed UTF-8 JSON,
        /// mapping each configuration back to the stored IpListItem field names.
        /// </summary>
        public void RestoreCollection(IEnumerable<GuiStartupConfiguration> list)
        {
            var json = JsonSerializer.PrettyPrint(JsonSerializer.Serialize(list.Select(item => new IpListItem
            {
                Address = item.Address,
                Name = item.DisplayName,
                Number = item.ListNumber,
                UsePort = item.UsePort,
                HttpPort = item.HttpPort,
                ControlPort = item.ControlPort,
            })));

            File.WriteAllText(UnitListTemporaryPath, json, Encoding.UTF8);
        }

        public void ExportList(IEnumerable<GuiStartupConfiguration> list)
        {
            var dialog = new SaveFileDialog
            {
                Title = "Export",
                FileName = "AddressList.json",
                Filter = "address list file (*.json)|*.json",
            };
            // Nothing is written unless the user confirms the dialog.
            if (dialog.ShowDialog() == true)
            {
                var json = JsonSerializer.PrettyPrint(JsonSerializer.Serialize(list.Select(item => new IpListItem
                {
                    Address = item.Address,
                    Name = item.DisplayName,
                    Number = item.ListNumber,
                    UsePort = item.UsePort,
                    HttpPort = item.HttpPort,
                    ControlPort = item.ControlPort,
                })));

                File.WriteAllText(dialog.FileName, json, Encoding.UTF8);
            }
        }

        public void RemoveTemporary()
        {
            // The file is emptied but kept. A later read of it then returns an empty list, and on
            // exit, if the main file exists, this empty content is copied over it.
            File.WriteAllText(UnitListTemporaryPath, "", Encoding.UTF8);
        }

        private static string GetMd5(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var provider = new MD5CryptoServiceProvider())
            {
                // The result is a hyphen-separated hex string such as "0A-1B-…", which is compared
                // as plain text.
                return BitConverter.ToString(provider.ComputeHash(stream));
            }
        }

        /// <summary>
        /// Returns null when the dialog is cancelled, when the file is not a JSON array, or when no
        /// entry survives parsing.
        /// </summary>
        public static IEnumerable<GuiStartupConfiguration> ImportFromFile()
        {
            var dialog = new OpenFileDialog
            {
                Title = "Select List Data",
                CheckFileExists = true,
                CheckPathExists = true,
                Filter = "Address List(*.json)|*.json",
            };

            if (dialog.ShowDialog() == true)
            {
                List<dynamic> json;
                try
                {
                    json = JsonSerializer.Deserialize<List<dynamic>>(File.ReadAllBytes(dialog.FileName));
                }
                catch
                {
                    return null;
                }
                bool isRemoteIpAddress;
                try
                {
                    // Two key spellings are accepted. If the first element has "RemoteIpAddress",
                    // the capitalised set (Name, RemoteIpAddress, Id) is used; otherwise the
                    // lowercase set is used. An empty array throws here, selects lowercase, and
                    // ends with null.
                    var _ = json[0]["RemoteIpAddress"];
                    isRemoteIpAddress = true;
                }
                catch
                {
                    isRemoteIpAddress = false;
                }
                var nameAttribute = isRemoteIpAddress ? "Name" : "name";
                var addressAttribute = isRemoteIpAddress ? "RemoteIpAddress" : "address";
                var idAttribute = isRemoteIpAddress ? "Id" : "number";
                var list = json.Select(item =>
                {
                    try
                    {
                        var name = item[nameAttribute];
                        // An invalid address or a missing key throws, and the outer catch drops
                        // that entry.
                        var address = IPAddress.Parse(item[addressAttribute]);
                        int id = (int)item[idAttribute];
                        var usePort = false;
                        // These defaults stay for any fields that were not read. Assignments run
                        // in order, so if controlPort parses but httpPort fails, the parsed
                        // control port is kept and httpPort stays 55000.
                        var controlPort = 57000;
                        var httpPort = 55000;
                        try
                        {
                            usePort = item["useport"];
                            controlPort = int.Parse(item["controlPort"].ToString());
                            httpPort = int.Parse(item["httpPort"].ToString());
                        }
                        catch
                        {

                        }

                        return new GuiStartupConfiguration
                        {
                            Address = address,
                            DisplayName = name,
                            ListNumber = id,
                            UsePort = usePort,
                            HttpPort = httpPort,
                            ControlPort = controlPort,
                        };
                    }
                    catch
                    {
                        return null;
                    }
                }).Where(item => item != null).ToList();
                list.Sort(new GuiStartupConfigurationCompare());
                if (list.Count > 0)
                {
                    // After sorting, list numbers are replaced by position, so imported numbers 5,
                    // 9 and 12 become 1, 2 and 3.
                    list.ForEach((item, index) => { item.ListNumber = index + 1; });

                    return list;
                }
            }

            return null;
        }
    }
}
