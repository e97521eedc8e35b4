/*
 * Runs cloud speech-to-subtitle jobs. RunAsync initializes the service once per process, builds a
 * subtitle task for an audio file, executes it and maps the outcome to a SpeechRecognitionResult
 * holding a kind and timed subtitle entries. The executer from the latest run is kept so that
 * RetryAsync and Cancel act on it. Progress is folded into one clamped 0–100 value on
 * ProgressChanged: the upload fills 33 to 66, server task progress fills 66 to 99, and
 * ReportProgress passes a caller's own value through the same clamp.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EllemexRestfulAPI.NET;
using EllemexRestfulAPI.NET.AI;
using EllemexRestfulAPI.NET.AI.Executer;
using EllemexRestfulAPI.NET.AI.Task;
using EllemexRestfulAPI.NET.AI.Task.Generator;
using EllemexRestfulAPI.NET.NativeLayer;
using MigratedAS = SelleVan.Common.AppSolution;
using NVCommon = SelleVan.Common;

namespace SelleVan.EditingUI
{
    public class SpeechSubtitleEntry
    {
        /// <summary>
        /// Times are in milliseconds, copied from the task item's Begin_Time and End_Time;
        /// Translate is copied from the item as is.
        /// </summary>
        public long BeginMs;
        public long EndMs;
        public string Subtitle;
        public string Translate;
    }

    public class SpeechRecognitionResult
    {
        public SpeechResultKind Kind;
        /// <summary>
        /// Created empty so callers can iterate it for every kind; it is only filled on Success.
        /// </summary>
        public List<SpeechSubtitleEntry> Entries = new List<SpeechSubtitleEntry>();
    }

    public class SpeechRecognitionRunner
    {
        public const string ClientId = "nv2027-win";
        public const string AudioFormat = "ogg";

        private const string EllemexStartSettingsKey = "UseTestServer";

        /// <summary>
        /// Per-user settings file read by UseTestService; a parseable boolean under UseTestServer
        /// there overrides the application's debug setting.
        /// </summary>
        private static readonly string EllemexStartSettingsPath = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "Ellemex", "Ellemex Start", "EllemexStartSettings.json");

        /// <summary>
        /// Process-wide flag: once it is set, later calls to EnsureInitialized do nothing, so the
        /// test-server choice is fixed for the life of the process.
        /// </summary>
        private static bool _initialized;

        private SubtitleTaskExecuter _executer;

        public static bool UseTestService
        {
            get
            {
                bool? fromStart = GetUseTestServerFromEllemexStart();
                if (fromStart.HasValue)
                    return fromStart.Value;

                return NVCommon.AppSolution.Configuration.Debug.UseTestServer;
            }
        }

        private static bool? GetUseTestServerFromEllemexStart()
        {
            try
            {
                // Any failure (a missing file, unreadable JSON or a value that isn't a boolean)
                // gives null, so the caller falls back to the configuration. A JSON true arrives
                // as a bool whose ToString is "True", and a string "true" also parses.
                if (!System.IO.File.Exists(EllemexStartSettingsPath))
                    return null;

                var json = System.IO.File.ReadAllText(EllemexStartSettingsPath);
                var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                var dict = serializer.Deserialize<Dictionary<string, object>>(json);
                if (dict != null && dict.TryGetValue(EllemexStartSettingsKey, out object value) && value != null)
                {
                    if (bool.TryParse(value.ToString(), out bool result))
                        return result;
                }
            }
            catch { }
            return null;
        }

        public event EventHandler<int> ProgressChanged;

        public static void EnsureInitialized()
        {
            if (!_initialized)
            {
                bool useTest = UseTestService;
                if (useTest)
                {
                    // The license check is switched to its test server before the AI layer is
                    // initialized with the same choice.
                    SASLicenseCheck.SASLicenseCheckProxy.SAS_UseTestServer();
                }
                GlobalInitializer.Initialize(new AINativeWrapper.GLOBALCONFIG
                {
                    LogFolder = NVCommon.AppData.AppDataFolder,
                    UseTestService = useTest,
                    AutoDetectService = true
                });
                _initialized = true;
            }
        }

        public string UploadUrl
        {
            get
            {
                // The base address is prefixed directly, so it must end with a slash for the path
                // to join correctly.
                return string.Format("{0}api/v2/file/upload?k=sub_title&t=upload", GlobalInitializer.CurrentConfig.AIBaseAddress);
            }
        }
        public async Task<SpeechRecognitionResult> RunAsync(
            string audioPath,
            string audioDir,
            string token,
            string language,
            string translateLang,
            int audioRate,
            int durationMs)
        {
            EnsureInitialized();

            var generator = new SubtitleTaskGenerator(
                ClientId,
                token,
                AudioFormat,
                language,
                translateLang,
                0,
                audioRate,
                durationMs, "", "", null);

            // Each run replaces the stored executer, so RetryAsync and Cancel always refer to the
            // latest run.
            _executer = new SubtitleTaskExecuter(generator, audioPath, UploadUrl, audioDir);
            _executer.OnProgressChanged += Executer_OnProgressChanged;
            _executer.OnTaskStatusChanged += Executer_OnTaskStatusChanged;

            ExecutionResult taskResult = await _executer.RunAsync();

            return MapResult(taskResult);
        }

        public async Task<SpeechRecognitionResult> RetryAsync()
        {
            // Without a prior RunAsync there is nothing to retry, so the result is Failed.
            if (_executer == null)
                return new SpeechRecognitionResult { Kind = SpeechResultKind.Failed };

            _executer.PrepareForRetry();
            ExecutionResult taskResult = await _executer.RunAsync();

            return MapResult(taskResult);
        }

        public void Cancel()
        {
            if (_executer != null)
                _executer.Cancel();
        }

        public void ReportProgress(int value)
        {
            RaiseProgress(value);
        }

        private void Executer_OnProgressChanged(object sender, ExecuterEventArgs e)
        {
            // Only upload-step events with a known total are used; the result lies between 33 and
            // 66.
            if (e.ProgressSection.TotalBytes > 0 && e.ExecutionStep == ExecutionStep.Upload)
            {
                // 33% + upload-progress (33%).
                int uploadPercent = 33 + (int)((e.ProgressSection.CompletedBytes / e.ProgressSection.TotalBytes) * 33);
                RaiseProgress(uploadPercent);
            }
        }

        private void Executer_OnTaskStatusChanged(object sender, TaskStatusEventArgs e)
        {
            if (e.DefaultTaskResult != null)
            {
                // Server progress is scaled to a third and added after the upload band: Progress
                // 50 gives 66 + 16.67, truncated to 82, and 100 gives 99.
                int progress = 66 + (int)(e.DefaultTaskResult.Progress / 3d);
                RaiseProgress(progress);
            }
        }

        private void RaiseProgress(int value)
        {
            EventHandler<int> handler = this.ProgressChanged;
            if (handler != null)
                handler(this, Math.Min(100, Math.Max(0, value)));
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins. For example, a failure during
        /// upload that also carries an UnAuthorized error is reported as Unauthorized, not Network.
        /// </summary>
        private SpeechRecognitionResult MapResult(ExecutionResult taskResult)
        {
            var result = new SpeechRecognitionResult();
            var soResult = taskResult as SubtitleExecutionResult;
            // Any result that is not a SubtitleExecutionResult, including null, is treated as a
            // cancellation.
            if (soResult == null)
            {
                result.Kind = SpeechResultKind.Canceled;
                return result;
            }

            if (soResult.IsSuccessful)
            {
                result.Kind = SpeechResultKind.Success;
                // A successful run with no subtitle list still returns Success, with no entries.
                if (soResult.SubtitleInfoList != null)
                {
                    foreach (var item in soResult.SubtitleInfoList)
                    {
                        result.Entries.Add(new SpeechSubtitleEntry
                        {
                            BeginMs = item.Begin_Time,
                            EndMs = item.End_Time,
                            Subtitle = item.Subtitle,
                            Translate = item.Translate
                        });
                    }
                }
                return result;
            }

            if (soResult.ResultType == ExecutionResultType.Canceled)
            {
                result.Kind = SpeechResultKind.Canceled;
                return result;
            }

            // Without an inner AI error, aiError is Unknown, which matches none of the error
            // checks below.
            var aiError = soResult.InnerAITaskError.HasValue
                ? soResult.InnerAITaskError.Value.ToUIErrorCode()
                : EllemexRestfulAPI.NET.UIError.UIErrorCode.Unknown;

            if (soResult.HasDeprecatedApi ||
                aiError == EllemexRestfulAPI.NET.UIError.UIErrorCode.TaskApiDeprecated)
            {
                result.Kind = SpeechResultKind.ApiDeprecated;
            }
            else if (aiError == EllemexRestfulAPI.NET.UIError.UIErrorCode.UnAuthorized)
            {
                result.Kind = SpeechResultKind.Unauthorized;
            }
            else if (aiError == EllemexRestfulAPI.NET.UIError.UIErrorCode.HttpServerBusy ||
                     aiError == EllemexRestfulAPI.NET.UIError.UIErrorCode.HttpServerUnderMaintenance)
            {
                result.Kind = SpeechResultKind.ServiceUnavailable;
            }
            else if (soResult.EngineError.Error != null && soResult.EngineError.Code == "1208")
            {
                result.Kind = SpeechResultKind.NoSpeech;
            }
            else if (soResult.EngineError.Error != null &&
                     (soResult.EngineError.Code == "1361" || soResult.EngineError.Code == "1362"))
            {
                result.Kind = SpeechResultKind.LanguageDetectionFailed;
            }
            else if (soResult.Step == ExecutionStep.Upload ||
                     (soResult.InnerAITaskError.HasValue &&
                      soResult.InnerAITaskError.Value.Type == EllemexRestfulAPI.NET.NativeLayer.AINativeWrapper.ErrorType.NetworkRequestFailed))
            {
                result.Kind = SpeechResultKind.Network;
            }
            else
            {
                result.Kind = SpeechResultKind.Failed;
            }

            return result;
        }
    }
}
