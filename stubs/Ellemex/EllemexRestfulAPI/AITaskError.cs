// Stand-in for the AI service client's AITaskError: an error of the AI service layer and the UI error code it stands for.

using EllemexRestfulAPI.NET.NativeLayer;
using EllemexRestfulAPI.NET.UIError;

namespace EllemexRestfulAPI.NET.AI.Executer
{
    public struct AITaskError
    {
        public AITaskError(AINativeWrapper.ErrorType type)
        {
            Type = type;
        }

        public AINativeWrapper.ErrorType Type;

        public UIErrorCode ToUIErrorCode()
        {
            switch (Type)
            {
                case AINativeWrapper.ErrorType.Unauthorized:
                    return UIErrorCode.UnAuthorized;
                case AINativeWrapper.ErrorType.ServiceUnavailable:
                    return UIErrorCode.HttpServerUnderMaintenance;
                default:
                    return UIErrorCode.Unknown;
            }
        }
    }
}
