/*
 * Kinds of query or prompt, from asset deletion and setting changes to mode switches, battery and
 * export warnings; Unknown is the default.
 */
namespace SelleVan.EditingUI
{
    public enum QueryType
    {
        Unknown,
        DeleteAsset,
        TimelineSettingChanged,
        ProjectSettingChanged,
        TLSettingNotCompatible,
        PreviewFailed,
        AdvModeToExpressMode,
        OpenExpandWarnningInEasyMode,
        OpenExpandWarnningInAdvancedMode,
        BatteryWarning,
        MultiExport,
        MultiExportWarning,
        AdCombineWarning
    }
}
