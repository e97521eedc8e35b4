// Stand-in for the NMTTranscoder COM type library: the callback the transcoder calls when a target file can't be written.
namespace NMTTranscoderLib
{
    public interface INMTCallbackTargetFileError
    {
        void OnTargetFileError(NMT_ErrorCode eErrorCode, string bstrSourceFile, string bstrCurrTargetFile, out NMT_TranscoderAction peAction, out string pbstrNewTargetFile);
    }
}
