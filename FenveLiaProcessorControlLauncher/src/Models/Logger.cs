/*
 * Wraps log4net in a single shared logger that writes to date-and-size rolling files in a log
 * folder under the application root path. The instance is built once, on first use of GetLogger,
 * and adds its own appender to a named log4net logger at level All. If the root folder is missing,
 * no logger is made and every method does nothing. Each method is marked Conditional("DEBUG"), so
 * callers compiled without DEBUG drop the call entirely.
 */
using System.Diagnostics;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using HierarchyLogger = log4net.Repository.Hierarchy.Logger;

namespace FenveLia.ProcessorControl.Launcher.Models
{
    public class Logger
    {
        private readonly ILog _logger;

        /// <summary>
        /// The folder must already exist; otherwise the method returns early, _logger stays null,
        /// and the ?. calls below turn every log request into a no-op.
        /// </summary>
        private Logger(string directory)
        {
            if (Directory.Exists(directory) == false) return;

            //ログ出力を実行する
            _logger = LogManager.GetLogger("RollingFileAppenderLogger");

            //ログファイルの設定
            var rollingAppender = new RollingFileAppender
            {
                Name = "RollingFileAppender",
                File = directory + "\\log\\",            //ログファイルの保存先
                AppendToFile = true,
            
                // ローリング方式の指定(日付とサイズの複合)
                RollingStyle = RollingFileAppender.RollingMode.Composite,
            
                //バックアップファイル数・・・10個を過ぎると、古いファイルから上書きされる
                MaxSizeRollBackups = 10,
            
                //一つのファイルサイズの最大値・・・ファイルサイズ超過で、新規ファイル作成
                MaximumFileSize = "100KB",
            
                //ファイル名固定指定・・・固定せず、日付を付けたファイル名にする
                StaticLogFileName = false,
            
                //ファイル名変更用の文字列・・・日付をファイル名に追加し、日付が変わると新規ファイル作成
                DatePattern = "yyyy-MM-dd\".log\"",
            
                //出力フォーマット
                //[日時] [スレッド] [ログの種類] [ログ出力元] [任意の値] - [メッセージ] [改行]
                Layout = new PatternLayout("%date [%thread] %-5level %logger " +
                                           "[%property{NDC}] - %message%newline"),
            };
            
            // log4net applies the file, rolling and layout settings only here, so this call must
            // come after they are set and before the appender is attached to the logger.
            rollingAppender.ActivateOptions();

            ((HierarchyLogger) _logger.Logger).Level = Level.All;
            ((HierarchyLogger)_logger.Logger).AddAppender(rollingAppender);
            ((HierarchyLogger)_logger.Logger).Hierarchy.Configured = true;
            
            _logger.Info("Logging Start");
        }

        /// <summary>
        /// Under Conditional, the call and its argument evaluation vanish from callers built
        /// without DEBUG, so release builds write nothing at any level, Fatal included; the
        /// exception overload is used only when one is passed.
        /// </summary>
        [Conditional("DEBUG")]
        public void Debug(object message, System.Exception exception = null)
        {
            if (exception == null) _logger?.Debug(message);
            else _logger?.Debug(message, exception);
        }

        [Conditional("DEBUG")]
        public void Error(object message, System.Exception exception = null)
        {
            if (exception == null) _logger?.Error(message);
            else _logger?.Error(message, exception);
        }

        [Conditional("DEBUG")]
        public void Fatal(object message, System.Exception exception = null)
        {
            if (exception == null) _logger?.Fatal(message);
            else _logger?.Fatal(message, exception);
        }

        [Conditional("DEBUG")]
        public void Warn(object message, System.Exception exception = null)
        {
            if (exception == null) _logger?.Warn(message);
            else _logger?.Warn(message, exception);
        }

        [Conditional("DEBUG")]
        public void Info(object message, System.Exception exception = null)
        {
            if (exception == null) _logger?.Info(message);
            else _logger?.Info(message, exception);
        }
        
        /// <summary>
        /// RootPath is read once, when this static is first initialised, so later changes to it do
        /// not move the log.
        /// </summary>
        public static Logger GetLogger { get; } = new Logger(AppDataAccess.RootPath);
    }
}
