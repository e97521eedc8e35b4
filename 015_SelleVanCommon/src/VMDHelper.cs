/*
 * Works out how a video frame of a given size, flagged as 4:3 or 16:9, really displays. It uses a
 * fixed table that maps a frame size plus flag to a pixel aspect ratio. HasOverScan and
 * GetRealDisplayAspectRatio both find the pair through TryGetSampleSize. The first reports whether
 * the listed pixel shape makes the frame differ from its flag, and the second returns the
 * corrected ratio or falls back when the pair is not listed. The table is only read, and no state
 * is kept between calls.
 */
namespace SelleVan.Common
{
    public static class VMDHelper
    {
        /// <summary>
        /// Returns true only when the flag is 4:3 or 16:9, the pair is listed, and width × pixel
        /// width ÷ (height × pixel height) is not judged close to the flagged ratio by
        /// DoubleUtilities.AreClose. Example: 720×576 at 4:3 with pixel 12:11 gives 8640 ÷ 6336 ≈
        /// 1.364 against 1.333, so the result is true. Example: 1280×720 at 16:9 with pixel 1:1
        /// gives exactly 16/9, so the result is false. Unflagged or unlisted pairs return false.
        /// </summary>
        public static bool HasOverScan( VMDResolution res, VMDAspectRatio dar )
        {
            if ( dar.Is16x9 || dar.Is4x3 )
            {
                VMDResolution pixel;
                if ( !TryGetSampleSize( res, dar, out pixel ) )
                {
                    return false;
                }

                // Casting the first factor makes the quotient floating-point, so pixel ratios like
                // 12:11 aren't truncated.
                double realDar = (double)res.Width * pixel.Width / ( res.Height * pixel.Height );
                double advertisedDar = dar.Is16x9 ? ( 16d / 9d ) : ( 4d / 3d );
                if ( DoubleUtilities.AreClose( advertisedDar, realDar ) )
                {
                    return false;   //in this case, it's a square pixel sources
                }
                else
                {
                    return true;    //overscan case
                }
            }
            return false;
        }

        /// <summary>
        /// A listed pair returns the pixel-corrected ratio. A flagged but unlisted pair returns
        /// dar.DoubleValue. Anything else returns the raw width ÷ height. Example: 720×480 at 16:9
        /// with pixel 40:33 gives 28800 ÷ 15840 ≈ 1.818. Example: an unflagged 1000×500 frame gives
        /// 2.0.
        /// </summary>
        public static double GetRealDisplayAspectRatio( VMDResolution res, VMDAspectRatio dar )
        {
            if ( dar.Is16x9 || dar.Is4x3 )
            {
                VMDResolution pixel;
                if ( TryGetSampleSize( res, dar, out pixel ) )
                {
                    //we can prorately calculate pixel aspect ratio, though it's not perfectly true
                    return (double)res.Width * pixel.Width / ( res.Height * pixel.Height );
                }
            }

            // The initial 1 is always overwritten. The repeated flag test is true here only for
            // flagged pairs missing from the table. A zero height gives infinity or NaN from this
            // floating division rather than an exception.
            double realdar = 1d;
            if ( dar.Is16x9 || dar.Is4x3 )
            {
                realdar = dar.DoubleValue;
            }
            else
            {
                realdar = (double)res.Width / res.Height;
            }

            return realdar;
        }

        /// <summary>
        /// Scans the table in order and returns the first entry whose frame size and flag both
        /// compare equal, so entry order decides the winner if a key is ever listed twice. On a
        /// miss it leaves pixel at 1:1 and returns false, and both callers then use their own
        /// fallback instead of that 1:1.
        /// </summary>
        private static bool TryGetSampleSize( VMDResolution res, VMDAspectRatio ar, out VMDResolution pixel )
        {
            pixel = VMDResolution.FromInt( 1, 1 );
            foreach ( OverScanItem item in OverScanDict )
            {
                if ( item.res == res && item.ar == ar )
                {
                    pixel = item.pixel;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The same frame size can appear under both flags with different pixel shapes. For
        /// example, 720×576 maps to 12:11 at 4:3 and to 16:11 at 16:9, so a lookup must match the
        /// flag as well as the size. The square-pixel entries make HasOverScan return false for
        /// those sizes.
        /// </summary>
        private static OverScanItem[] OverScanDict = new OverScanItem[]{
            //square pixel
	        new OverScanItem(VMDResolution.FromInt(  1280,  720 ), VMDAspectRatio.From16x9(),  VMDResolution.FromInt(  1,  1 ) ),
	        new OverScanItem(VMDResolution.FromInt(  1920, 1080 ), VMDAspectRatio.From16x9(),  VMDResolution.FromInt(  1,  1 ) ),
	        new OverScanItem(VMDResolution.FromInt(   640,  480 ), VMDAspectRatio.From4x3(),  VMDResolution.FromInt(  1,  1 ) ),

	        new OverScanItem(VMDResolution.FromInt(   720,  576 ), VMDAspectRatio.From4x3(),  VMDResolution.FromInt( 12, 11 ) ),//PAL 4:3
	        new OverScanItem(VMDResolution.FromInt(   352,  288 ), VMDAspectRatio.From4x3(),  VMDResolution.FromInt( 12, 11 ) ),
	        new OverScanItem(VMDResolution.FromInt(   720,  480 ), VMDAspectRatio.From4x3(),  VMDResolution.FromInt( 10, 11 ) ),//NTSC 4:3
	        new OverScanItem(VMDResolution.FromInt(   352,  240 ), VMDAspectRatio.From4x3(),  VMDResolution.FromInt( 10, 11 ) ),

	        //PAL 16:9
	        new OverScanItem(VMDResolution.FromInt(   720,  576 ), VMDAspectRatio.From16x9(), VMDResolution.FromInt( 16, 11 ) ),
	        new OverScanItem(VMDResolution.FromInt(   528,  576 ), VMDAspectRatio.From4x3(),  VMDResolution.FromInt( 16, 11 ) ),

	        //NTSC 16:9
	        new OverScanItem(VMDResolution.FromInt(   720,  480 ), VMDAspectRatio.From16x9(), VMDResolution.FromInt( 40, 33 ) ),
	        new OverScanItem(VMDResolution.FromInt(   528,  480 ), VMDAspectRatio.From4x3(),  VMDResolution.FromInt( 40, 33 ) ),

	        //PAL half resolution
	        new OverScanItem(VMDResolution.FromInt(   352,  576 ), VMDAspectRatio.From4x3(),  VMDResolution.FromInt( 24, 11 ) ),
	        new OverScanItem(VMDResolution.FromInt(   480,  576 ), VMDAspectRatio.From16x9(), VMDResolution.FromInt( 24, 11 ) ),

	        //NTSC half resolution
	        new OverScanItem(VMDResolution.FromInt(   352,  480 ), VMDAspectRatio.From4x3(),  VMDResolution.FromInt( 20, 11 ) ),
	        new OverScanItem(VMDResolution.FromInt(   480,  480 ), VMDAspectRatio.From16x9(), VMDResolution.FromInt( 20, 11 ) ),

	        //PAL quarter resolution
	        new OverScanItem(VMDResolution.FromInt(   352,  576 ), VMDAspectRatio.From16x9(), VMDResolution.FromInt( 32, 11 ) ),

	        //NTSC quarter resolution
	        new OverScanItem(VMDResolution.FromInt(   352,  480 ), VMDAspectRatio.From16x9(), VMDResolution.FromInt( 80, 33 ) ),

	        //Anamorphic 4:3
	        new OverScanItem(VMDResolution.FromInt(   480,  576 ), VMDAspectRatio.From4x3(),  VMDResolution.FromInt( 18, 11 ) ),//PAL 16:9
	        new OverScanItem(VMDResolution.FromInt(   480,  480 ), VMDAspectRatio.From4x3(),  VMDResolution.FromInt( 15, 11 ) ),//NTSC 16:9

	        //Anamorphic 16:9
	        new OverScanItem(VMDResolution.FromInt(   528,  576 ), VMDAspectRatio.From16x9(), VMDResolution.FromInt( 64, 33 ) ),
	        new OverScanItem(VMDResolution.FromInt(   528,  480 ), VMDAspectRatio.From16x9(), VMDResolution.FromInt(160, 99 ) ),

	        //HD 4:3 anamorphic
	        new OverScanItem(VMDResolution.FromInt(  1440, 1080 ), VMDAspectRatio.From16x9(), VMDResolution.FromInt(  4,  3 ) ),

	        //HD 3:2 anamorphic
	        new OverScanItem(VMDResolution.FromInt(  1280, 1080 ), VMDAspectRatio.From16x9(), VMDResolution.FromInt(  3,  2 ) ),

	        //HD 2:1 anamorphic
	        new OverScanItem(VMDResolution.FromInt(   960, 1080 ), VMDAspectRatio.From16x9(), VMDResolution.FromInt(  2,  1 ) ),
        };

        //based on NeeSurface28's rule table, elimicate all duplicated and conflicted rules
        private class OverScanItem
        {
            /// <summary>
            /// res is the coded frame size, while pixel reuses the resolution type only as a
            /// width:height ratio pair, not as a size.
            /// </summary>
            public VMDResolution res;
            public VMDAspectRatio ar;   //display aspect ratio
            public VMDResolution pixel; //pixel aspect ratio
            public OverScanItem( VMDResolution res, VMDAspectRatio ar, VMDResolution pixel )
            {
                this.res = res;
                this.ar = ar;
                this.pixel = pixel;
            }
        }
    }
}
