// Stand-in for the NMTTranscoder COM type library: the transcoder's error codes.
namespace NMTTranscoderLib
{
    public enum NMT_ErrorCode
    {
        NMT_Err_None = 0,
        NMT_Err_Unexpected = 1,
        NMT_Err_User_Abort = 2,
        NMT_Err_Cannot_Encode = 3,
        NMT_Err_Cannot_Find_Audio_Stream = 4,
        NMT_Err_Cannot_Find_Video_Stream = 5,
        NMT_Err_Cannot_Load_Encoder_Interface = 6,
        NMT_Err_Cannot_Query_Hardware_Encoder = 7,
        NMT_Err_File_Already_Exists = 8,
        NMT_Err_Limitation = 9,
        NMT_Err_MP3HD_Format_Limit = 10,
        NMT_Err_Not_Enough_Resource = 11,
        NMT_Err_Not_Enough_Space = 12,
        NMT_Err_Not_Valid_CD = 13,
        NMT_Err_Not_Valid_Driver = 14,
        NMT_Err_Not_Valid_Profile = 15,
        NMT_Err_Not_Valid_Source = 16,
        NMT_Err_Not_Valid_Source_File = 17,
        NMT_Err_Not_Valid_Target = 18,
    }
}
