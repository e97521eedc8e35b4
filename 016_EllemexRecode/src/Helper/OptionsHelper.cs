using System;
using Ellemex.Recode.CommonContracts;
using NMTTranscoderLib;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Reads and writes the transcoder options of an item or a run, each found by its option id.
    /// An option the transcoder does not offer is skipped.
    /// </summary>
    public static class OptionsHelper
    {
        public const string OrderOption = "NMT.Option.Order";
        public const string GenericProfileOption = "NMT.Option.GenericProfile..{0C4FC8A3-7271-4791-99D7-197377058D9D}";
        public const string RangeOption = "NMT.Option.Range..{90A21290-3F23-4786-A246-3D4C8E64AB30}";
        public const string CropOption = "NMT.Option.Crop..{7CC64DC8-AA47-4825-9231-72CAD6B82E2A}";
        public const string EstimatedSizeOption = "NMT.Option.EstimatedSize";
        public const string AudioOnlyOption = "NMT.Option.AudioOnly";
        public const string OutputFileNameOption = "NMT.Option.OutputFileName";
        public const string CallbackRegistryOption = "NMT.Option.CallbackRegistry..{14D14527-AE75-4DC2-ABC0-08B0FAC0DED7}";
        public const string ErrorCodeOption = "NMT.Option.ErrorCode";

        public static bool IsOptionSupported(INMTranscoderOptions options, string optionId)
        {
            return options != null && options.IsOptionSupported(optionId);
        }

        /// <summary>
        /// The option as T, or null when the options don't offer it.
        /// </summary>
        public static T GetSafeOption<T>(INMTranscoderOptions options, string optionId) where T : class
        {
            if (!IsOptionSupported(options, optionId))
            {
                return null;
            }
            return options.GetOption(optionId) as T;
        }

        private static T GetValue<T>(INMTranscoderOptions options, string optionId, T defaultValue)
        {
            if (!IsOptionSupported(options, optionId))
            {
                return defaultValue;
            }
            object value = options.GetOption(optionId);
            return value is T ? (T)value : defaultValue;
        }

        private static void SetValue(INMTranscoderOptions options, string optionId, object value)
        {
            INMProfilePropertyContainer container = GetSafeOption<INMProfilePropertyContainer>(options, optionId);
            if (container != null)
            {
                container.set_PropertyValue(optionId, value);
            }
        }

        public static int GetOrder(INMTranscoderOptions options)
        {
            return GetValue(options, OrderOption, 0);
        }

        public static void SetOrder(INMTranscoderOptions options, int order)
        {
            SetValue(options, OrderOption, order);
        }

        public static void SetGenericProfile(INMTranscoderOptions options, INMTranscoderProfileGeneric profile)
        {
            SetValue(options, GenericProfileOption, profile);
        }

        public static void GetRange(INMTranscoderOptions options, ref long start, ref long end)
        {
            long[] range = GetValue<long[]>(options, RangeOption, null);
            if (range != null && range.Length == 2)
            {
                start = range[0];
                end = range[1];
            }
        }

        public static void SetRange(INMTranscoderOptions options, long start, long end)
        {
            SetValue(options, RangeOption, new[] { start, end });
        }

        public static void GetCrop(INMTranscoderOptions options, ref CropRect rect)
        {
            int[] crop = GetValue<int[]>(options, CropOption, null);
            if (crop != null && crop.Length == 4)
            {
                rect = new CropRect(crop[0], crop[1], crop[2], crop[3]);
            }
        }

        public static void SetCrop(INMTranscoderOptions options, CropRect rect)
        {
            if (rect != null)
            {
                SetValue(options, CropOption, new[] { rect.Left, rect.Top, rect.Right, rect.Bottom });
            }
        }

        public static long GetEstimatedSize(INMTranscoderOptions options)
        {
            return GetValue(options, EstimatedSizeOption, 0L);
        }

        public static void SetAudioOnly(this INMTranscoderOptions options, bool audioOnly)
        {
            SetValue(options, AudioOnlyOption, audioOnly);
        }

        public static void SetOutputFileName(INMTranscoderOptions options, string fileName, bool overwrite)
        {
            SetValue(options, OutputFileNameOption, fileName);
        }

        /// <summary>
        /// Registers the callback; -1 when the options have no callback registry.
        /// </summary>
        public static int RegisterForCallbackRegistry(INMTranscoderOptions options, object callback)
        {
            INMTranscoderOptionCallbackRegistry registry = GetSafeOption<INMTranscoderOptionCallbackRegistry>(options, CallbackRegistryOption);
            return registry != null ? registry.Register(callback) : -1;
        }

        public static void UnregisterFromCallbackRegistry(this INMTranscoderOptions options, int callbackId)
        {
            if (callbackId < 0)
            {
                return;
            }
            INMTranscoderOptionCallbackRegistry registry = GetSafeOption<INMTranscoderOptionCallbackRegistry>(options, CallbackRegistryOption);
            if (registry != null)
            {
                registry.Unregister(callbackId);
            }
        }

        public static NMT_ErrorCode GetErrorCode(INMTranscoderOptions options)
        {
            return GetValue(options, ErrorCodeOption, NMT_ErrorCode.NMT_Err_None);
        }
    }
}
