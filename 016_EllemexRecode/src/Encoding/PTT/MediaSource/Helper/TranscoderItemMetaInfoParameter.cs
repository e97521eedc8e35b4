namespace Ellemex.Recode.Encoding.PTT.MediaSource.Helper
{
    /// <summary>
    /// Keys and values of the meta information the transcoder gives for the items of a disc.
    /// </summary>
    public static class TranscoderItemMetaInfoParameter
    {
        public static class ItemMetaInfo
        {
            /// <summary>
            /// Blu-ray/AVCHD items: the type key and its values.
            /// </summary>
            public static class BD
            {
                public const string Type = "BdItem.MetaData.Type";
                public const string TypeBd = "BdItem.Type.Bd";
                public const string TypeTitle = "BdItem.Type.Title";
                public const string TypeTitleMultiAngle = "BdItem.Type.TitleMultiAngle";
                public const string TypeAngle = "BdItem.Type.Angle";
                public const string TypeStreamVideo = "BdItem.Type.StreamVideo";
                public const string TypeStreamAudio = "BdItem.Type.StreamAudio";
            }
        }
    }
}
