using System.Collections.Generic;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Encoding.PTT.Helpers;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// What a deep analysis of a video file found: interlacing, telecine, field order, the black
    /// borders to crop and the chapters.
    /// </summary>
    public class FileAnalysis
    {
        public FileAnalysis()
        {
            Chapters = new List<ChaptersHelper.Chapter>();
        }

        public bool IsInterlaced { get; set; }
        public bool IsTelecined { get; set; }
        public bool IsTopFieldFirst { get; set; }
        public CropRect CropRectangle { get; set; }
        public List<ChaptersHelper.Chapter> Chapters { get; set; }
    }
}
